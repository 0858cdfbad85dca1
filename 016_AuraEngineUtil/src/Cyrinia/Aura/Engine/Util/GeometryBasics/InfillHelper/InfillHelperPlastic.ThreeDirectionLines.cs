using System;
using System.Collections.Generic;
using System.Linq;
using MSClipperLib;
using Cyrinia.Aura.Engine.Util.TreeBuilder;
using static Cyrinia.EntityFiller.SupportHelper;
using Polygon = System.Collections.Generic.List<MSClipperLib.IntPoint>;
using Polygons = System.Collections.Generic.List<System.Collections.Generic.List<MSClipperLib.IntPoint>>;


namespace Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper
{
    public partial class InfillHelperPlastic
    {
        /// <summary>
        /// Creates a three-direction infill pattern with 60-degree angular separation
        /// and converts the resulting lines into segment polylines.
        /// </summary>
        /// <param name="outlinePoints">Polygon representing the infill contour boundaries</param>
        /// <param name="polygons">Additional polygons used when clipping the lines</param>
        /// <param name="lineWidth">Distance between adjacent parallel lines (density)</param>
        /// <param name="infillPercentage">Percentage for density control (0-100)</param>
        /// <param name="baseAngleRadians">Base angle in radians; three directions at (angle, angle+60°, angle+120°)</param>
        /// <param name="xyOffset">Margin kept from the left and right bounds of the aligned area</param>
        /// <returns>Collection of segment polylines representing the infill pattern</returns>
        private List<List<Segment>> BuildInfillSegments(
            Polygon outlinePoints, 
            Polygons polygons, 
            long lineWidth, 
            int infillPercentage, 
            double baseAngleRadians, 
            long xyOffset)
        {
            List<List<Segment>> result = new();

            try
            {
                // STEP 1: Calculate diagonal directions (0, 60, 120 degrees)
                double[] directions = { baseAngleRadians, baseAngleRadians + Math.PI / 3, baseAngleRadians + 2 * Math.PI / 3 };

                // STEP 2: Calculate density scaling
                double densityScaling = Math.Max(infillPercentage / 100.0, 0.0001) / directions.Length;
                if (densityScaling <= 0.0001 || densityScaling > 1.0)
                {
                    densityScaling = Math.Max(0.0001, Math.Min(1.0, densityScaling));
                }

                long scaledLineWidth = (long)(lineWidth / densityScaling);

                // STEP 3: Get origin and boundaries
                var (bbox, origin) = GeometryUtils.GetGlobalAlignmentParameters(outlinePoints, scaledLineWidth);

                Polygons lines = new Polygons();

                // STEP 4: Generate lines in the three directions
                for (int dirIdx = 0; dirIdx < directions.Length; dirIdx++)
                {
                    double direction = directions[dirIdx];

                    long shellOffset = GetSpacingOffset(dirIdx, scaledLineWidth);
                    Polygons innerRepeatingShells = GenerateInnerShells(
                        outlinePoints, polygons, direction, scaledLineWidth, shellOffset, xyOffset, bbox, origin);

                    if (innerRepeatingShells.Count > 0)
                    {
                        lines.AddRange(innerRepeatingShells);
                    }
                }

                // STEP 5: Convert lines to segment polylines
                foreach (var line in lines)
                {
                    if (line.Count >= 2)
                    {
                        List<Segment> segments = GeometryUtils.ConvertPolylineToSegmentPolygon(line);
                        if (segments != null && segments.Any())
                        {
                            result.Add(segments);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Calculate the spacing offset for a direction index.
        /// </summary>
        private long GetSpacingOffset(int directionIndex, long lineWidth)
        {
            return directionIndex switch
            {
                0 => 0,
                1 => lineWidth / 3,
                2 => lineWidth * 2 / 3,
                _ => 0,
            };
        }

        /// <summary>
        /// Generate the infill lines for one direction: the geometry is rotated around the origin,
        /// vertical lines are generated on the aligned grid and the result is rotated back.
        /// </summary>
        private Polygons GenerateInnerShells(
            Polygon outlinePoints,
            Polygons sourcePolygons,
            double direction,
            long lineWidth,
            long shellOffset,
            long xyOffset,
            (long, long, long, long) bbox,
            IntPoint origin)
        {
            Polygons result = new();

            try
            {
                Func<IntPoint, IntPoint> toGrid = pt =>
                {
                    double dx = pt.X - origin.X;
                    double dy = pt.Y - origin.Y;
                    double cos = Math.Cos(-direction);
                    double sin = Math.Sin(-direction);
                    return new IntPoint(origin.X + (long)Math.Round(dx * cos - dy * sin), origin.Y + (long)Math.Round(dx * sin + dy * cos), 0);
                };
                Func<IntPoint, IntPoint> fromGrid = pt =>
                {
                    double dx = pt.X - origin.X;
                    double dy = pt.Y - origin.Y;
                    double cos = Math.Cos(direction);
                    double sin = Math.Sin(direction);
                    return new IntPoint(origin.X + (long)Math.Round(dx * cos - dy * sin), origin.Y + (long)Math.Round(dx * sin + dy * cos), 0);
                };

                Polygon rotatedOutline = outlinePoints.Select(pt => toGrid(pt)).ToList();
                var alignedBounds = GeometryUtils.AlignBoundingBoxToGlobalGrid(GeometryUtils.GetBoundingBox(rotatedOutline), bbox, lineWidth, shellOffset, origin, direction);
                var expandedBounds = (alignedBounds.Item1 - lineWidth * 2, alignedBounds.Item2 - lineWidth * 2, alignedBounds.Item3 + lineWidth * 2, alignedBounds.Item4 + lineWidth * 2);
                Polygons rotatedPolygons = new Polygons(sourcePolygons.Select(poly => poly.Select(toGrid).ToList()));

                result = new Polygons(GenerateVerticalLines(expandedBounds, lineWidth, xyOffset, rotatedOutline, rotatedPolygons)
                    .Select(line => line.Select(fromGrid).ToList()));
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Generate vertical lines across the bounding box and clip them to the polygon.
        /// Lines closer than the xy offset to the left or right bound are skipped.
        /// </summary>
        private Polygons GenerateVerticalLines(
            (long, long, long, long) bbox,
            long lineWidth,
            long xyOffset,
            Polygon outlinePoints,
            Polygons sourcePolygons)
        {
            Polygons result = new();

            try
            {
                long margin = xyOffset;
                long startX = bbox.Item1;
                long toleranceOffset = Math.Max(lineWidth / 1000, 1);
                long minX = bbox.Item1 + margin;
                long maxX = bbox.Item3 - margin;

                for (long x = startX; x <= bbox.Item3; x += lineWidth)
                {
                    if (x < minX || x > maxX)
                    {
                        continue;
                    }

                    var vLine = new Polygon { new IntPoint(x, bbox.Item2 - toleranceOffset, 0), new IntPoint(x, bbox.Item4 + toleranceOffset, 0) };

                    // Clip and generate lines
                    var clippedLines = GeometryUtils.ClipPolylineToPolygonComplete(vLine, outlinePoints, sourcePolygons);

                    foreach (var line in clippedLines)
                    {
                        if (line.Count >= 2 && GeometryUtils.GetDistance(line[0], line[line.Count - 1]) > toleranceOffset)
                        {
                            result.Add(line);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        // Custom Structs
        private readonly struct ConnectorKey : IEquatable<ConnectorKey>
        {
            private readonly double Position;
            private readonly long Index;
            private readonly int Hash;

            public ConnectorKey(double direction, long lineWidth)
            {
                Position = direction;
                Index = lineWidth;
                int hash = 17;
                hash = hash * 23 + Position.GetHashCode();
                hash = hash * 23 + Index.GetHashCode();
                Hash = hash;
            }

            public bool Equals(ConnectorKey other) => Math.Abs(Position - other.Position) < 1e-6 && Index == other.Index;

            public override bool Equals(object? obj) => obj is ConnectorKey other && Equals(other);

            public override int GetHashCode() => Hash;
        }

        private struct ConnectorPaths
        {
            public long Left;
            public long Bottom;
            public long Right;
            public long Top;
            public long StepX;
            public long StepY;
            public long Count;
            public IntPoint Pivot;
            public long Min;
            public long Max;
            public double Tolerance;
        }
    }
}
