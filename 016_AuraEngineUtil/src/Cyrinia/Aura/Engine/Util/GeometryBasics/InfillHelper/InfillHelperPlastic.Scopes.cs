using System;
using System.Collections.Generic;
using System.Linq;
using MSClipperLib;
using static Cyrinia.EntityFiller.SupportHelper;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper
{
    public partial class InfillHelperPlastic
    {
        /// <summary>Moves contours so that the pivot (the centre of the pattern) lies at the origin.</summary>
        private sealed class ContourScope
        {
            public IntPoint Pivot { get; set; }

            public IntPoint ShiftPoint(IntPoint point)
            {
                return new IntPoint(point.X - Pivot.X, point.Y - Pivot.Y, 0);
            }

            public List<IntPoint> ShiftContour(List<IntPoint> contour)
            {
                return contour.Select(ShiftPoint).ToList();
            }
        }

        /// <summary>Picks the holes that lie inside the contour (their first point does).</summary>
        private sealed class ContourFilter
        {
            public List<IntPoint> Vertices { get; set; }

            public bool IsInside(List<IntPoint> hole)
            {
                return hole != null && hole.Count > 0 && Vertices != null && Clipper.PointInPolygon(hole[0], Vertices) != 0;
            }
        }

        /// <summary>Picks the holes that lie inside the contour (their first point does).</summary>
        private sealed class EdgeScope
        {
            public List<IntPoint> Edge { get; set; }

            public bool IsInside(List<IntPoint> hole)
            {
                return hole != null && hole.Count > 0 && Edge != null && Clipper.PointInPolygon(hole[0], Edge) != 0;
            }
        }

        /// <summary>Turns pattern paths by the angle (radians, counter-clockwise) about the probe point.</summary>
        private sealed class AngleContext
        {
            public double Angle { get; set; }

            public IntPoint Probe { get; set; }

            public List<IntPoint> RotatePath(List<IntPoint> path)
            {
                return path.Select(point => GeometryUtils.RotatePoint(point, Angle, Probe)).ToList();
            }
        }

        /// <summary>
        /// The bounding box (minX, minY, maxX, maxY) in the frame of a pattern turned by the angle (radians)
        /// about the pivot, its minimum put on the pattern's grid; the pattern's lines are made in that frame
        /// and turned back by the angle.
        /// </summary>
        private (long, long, long, long) RotateBounds((long, long, long, long) box, ConnectorPaths values, double angle, IntPoint pivot)
        {
            return GetOctagramSpiralBoundingBox(box, values, -angle, pivot);
        }

        /// <summary>
        /// One direction of the cubic infill: lines across the contour at the angle (radians), lineSpacing
        /// apart on the global grid moved by offset, clipped to the contour without its holes and run on by
        /// extendDistance at both ends into the perimeters.
        /// </summary>
        private List<List<IntPoint>> GetCubicInfillLines(List<IntPoint> contour, List<List<IntPoint>> holes, double angle,
            long lineSpacing, long offset, long extendDistance)
        {
            var result = new List<List<IntPoint>>();
            if (contour == null || contour.Count < 3 || lineSpacing <= 0)
                return result;

            var rotatedContour = GeometryUtils.RotatePolyline(contour, -angle);
            var rotatedHoles = (holes ?? new List<List<IntPoint>>()).Select(hole => GeometryUtils.RotatePolyline(hole, -angle)).ToList();
            var (minX, minY, maxX, maxY) = GeometryUtils.GetBoundingBox(rotatedContour);

            var shift = offset % lineSpacing;
            if (shift < 0)
                shift += lineSpacing;
            var y = (long)Math.Floor((double)(minY - shift) / lineSpacing) * lineSpacing + shift;

            var lines = new List<List<IntPoint>>();
            for (; y <= maxY; y += lineSpacing)
            {
                if (y < minY)
                    continue;
                lines.Add(new List<IntPoint> { new IntPoint(minX - lineSpacing, y, 0), new IntPoint(maxX + lineSpacing, y, 0) });
            }

            foreach (var line in GeometryUtils.ClipPolylinesToPolygon2(lines, rotatedContour, rotatedHoles))
            {
                if (line.Count < 2)
                    continue;

                var first = line[0];
                var last = line[^1];
                var direction = first.X <= last.X ? 1 : -1;
                line[0] = new IntPoint(first.X - direction * extendDistance, first.Y, 0);
                line[^1] = new IntPoint(last.X + direction * extendDistance, last.Y, 0);
                result.Add(GeometryUtils.RotatePolyline(line, angle));
            }

            return result;
        }
    }
}
