/*
 * Provides integer-point geometry helpers: clipping a line segment to a region with holes,
 * rotating and translating contours and polylines, building bounding boxes, Cohen–Sutherland
 * region codes and rescaling a vector. Clipping splits a segment at its crossings with the
 * contours and keeps the pieces whose midpoints test inside. All rotations turn about the origin,
 * so another pivot needs a translate before and after. Most rotation and copy helpers return new
 * lists, while the translate methods change the given lists in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MSClipperLib;
using Polygons = Cyrinia.Aura.Engine.Util.GeometryBasics.Polygons;
using BoundingBox = Cyrinia.Aura.Engine.Util.GeometryBasics.BoundingBox;

namespace Cyrinia.EntityFiller;

public static partial class SupportHelper
{
    public static partial class GeometryUtils
    {
        private static readonly JoinType DefaultJoinType = JoinType.jtRound;

        /// <summary>
        /// Returns the pieces of segment p1–p2 that IsPointInPolygonWithHoles places inside the
        /// region. Each piece is a two-point list, and the pieces are ordered from p1 toward p2. An
        /// empty result means no part of the segment was kept.
        /// </summary>
        public static List<List<IntPoint>> ClipLineSegmentToPolygonComplete(IntPoint p1, IntPoint p2, List<IntPoint> outerContour, Polygons holes)
        {
            List<List<IntPoint>> result = new List<List<IntPoint>>();

            try
            {
                bool p1Inside = IsPointInPolygonWithHoles(p1, outerContour, holes);
                bool p2Inside = IsPointInPolygonWithHoles(p2, outerContour, holes);

                // Fast path: segment is entirely inside
                if (p1Inside && p2Inside)
                {
                    result.Add(new List<IntPoint> { p1, p2 });
                    return result;
                }

                // Find all intersections with the polygon and holes
                List<(IntPoint point, double distance)> intersections =
                    GetLineSegmentIntersections(p1, p2, outerContour, holes);

                // If there are no intersections, the segment is entirely outside
                if (intersections.Count == 0)
                {
                    return result;
                }

                // Sort intersections by distance from p1
                List<(IntPoint point, double distance)> allPoints =
                    new List<(IntPoint, double)> { (p1, 0) };
                // p1 and p2 enter at parameters 0 and 1, so the intersection distances are sorted
                // on that same scale. The loop below then covers the whole segment as consecutive
                // pieces.
                allPoints.AddRange(intersections);
                allPoints.Add((p2, 1));
                allPoints.Sort((a, b) => a.distance.CompareTo(b.distance));

                // Create segments between consecutive points, checking if midpoint is inside
                for (int i = 0; i < allPoints.Count - 1; i++)
                {
                    var current = allPoints[i];
                    var next = allPoints[i + 1];

                    // Each piece is classified by its middle point only. With crossings at 0.3 and
                    // 0.7 the pieces are [0,0.3], [0.3,0.7] and [0.7,1], and the tested points sit
                    // at 0.15, 0.5 and 0.85.
                    double midT = (current.distance + next.distance) / 2.0;
                    IntPoint midpoint = InterpolatePoint(p1, p2, midT);

                    if (IsPointInPolygonWithHoles(midpoint, outerContour, holes))
                    {
                        // Pieces whose GetDistance is 1.0 or less are dropped, such as the piece
                        // between two crossings at the same spot.
                        if (GetDistance(current.point, next.point) > 1.0)
                        {
                            result.Add(new List<IntPoint>
                            {
                                current.point,
                                next.point
                            });
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // After any exception, the pieces collected before it are still returned.
            return result;
        }

        /// <summary>
        /// Linear interpolation by parameter t, with each coordinate truncated toward zero by the
        /// cast. t = 0.5 between (0,0) and (3,5) gives (1,2). A t outside 0..1 extrapolates along
        /// the line.
        /// </summary>
        public static IntPoint InterpolatePoint(IntPoint p1, IntPoint p2, double t)
        {
            return new IntPoint(
                (long)(p1.X + t * (p2.X - p1.X)),
                (long)(p1.Y + t * (p2.Y - p1.Y))
            );
        }

        /// <summary>
        /// Returns a new list holding a point rebuilt from each X and Y, so the input list is not
        /// changed.
        /// </summary>
        public static List<IntPoint> ConvertToClipperPath(List<IntPoint> path)
        {
            return path.Select(p => new IntPoint(p.X, p.Y)).ToList();
        }

        /// <summary>
        /// Same per-point rebuild as ConvertToClipperPath, giving a separate list.
        /// </summary>
        public static List<IntPoint> ConvertFromClipperPath(List<IntPoint> path)
        {
            return path.Select(p => new IntPoint(p.X, p.Y)).ToList();
        }

        public static IntPoint ConvertToClipperPoint(IntPoint point)
        {
            return new IntPoint(point.X, point.Y);
        }

        /// <summary>
        /// Rotates every contour about the origin by angle radians, truncating each result toward
        /// zero. For angles under 1e-6 in magnitude the input list itself is returned, so changes
        /// to the result then also reach the caller's island.
        /// </summary>
        public static List<List<IntPoint>> RotateIsland(List<List<IntPoint>> island, double angle)
        {
            if (Math.Abs(angle) < 1e-6)
            {
                return island; // No rotation needed
            }

            List<List<IntPoint>> rotatedIsland = new List<List<IntPoint>>();
            double cosAngle = Math.Cos(angle);
            double sinAngle = Math.Sin(angle);

            // Rotate each point in the island
            foreach (var contour in island)
            {
                List<IntPoint> rotatedContour = new List<IntPoint>(contour.Count);

                foreach (var point in contour)
                {
                    // Truncation differs from the rounding in RotatePaths: a rotated x of 2.7
                    // becomes 2 here but 3 there.
                    long x = (long)(point.X * cosAngle - point.Y * sinAngle);
                    long y = (long)(point.X * sinAngle + point.Y * cosAngle);
                    rotatedContour.Add(new IntPoint(x, y));
                }

                rotatedIsland.Add(rotatedContour);
            }

            return rotatedIsland;
        }

        /// <summary>
        /// Differences go to double before squaring, so squaring large coordinates cannot overflow
        /// long. (0,0) to (3,4) gives 5.
        /// </summary>
        public static double InternalGetDistance(IntPoint p1, IntPoint p2)
        {
            double dx = p1.X - p2.X;
            double dy = p1.Y - p2.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Copies the island into a new outer list and a new list per contour. Adding or removing
        /// points in the result therefore leaves the input's lists unchanged.
        /// </summary>
        public static List<List<IntPoint>> NormalizeRegion(List<List<IntPoint>> island)
        {
            List<List<IntPoint>> normalizedIsland = new List<List<IntPoint>>();

            foreach (var contour in island)
            {
                normalizedIsland.Add(new List<IntPoint>(contour));
            }

            return normalizedIsland;
        }

        /// <summary>
        /// Cohen–Sutherland outcode of pt against the box: bits 1 and 2 mark left and right, bits 4
        /// and 8 mark below and above. The code is 0 inside or on an edge, since the comparisons
        /// are strict. A point left of and above the box gives 1|8 = 9. bounds is only read.
        /// </summary>
        internal static int ComputeRegionCode(IntPoint pt, ref BoundsStruct bounds)
        {
            int location = 0;

            if (pt.X < bounds.Bounds.Min.X) location |= 1; // Left
            if (pt.X > bounds.Bounds.Max.X) location |= 2; // Right
            if (pt.Y < bounds.Bounds.Min.Y) location |= 4; // Bottom
            if (pt.Y > bounds.Bounds.Max.Y) location |= 8; // Top

            return location;
        }

        /// <summary>
        /// Min/max scan over every point of every path. With no points at all, from an empty list
        /// or only empty paths, it returns a zero-size box at the origin.
        /// </summary>
        public static BoundingBox GetPathsBBox2(List<List<IntPoint>> paths)
        {
            long minX = long.MaxValue, minY = long.MaxValue;
            long maxX = long.MinValue, maxY = long.MinValue;
            foreach (var point in paths.SelectMany(a => a))
            {
                if (point.X < minX) minX = point.X;
                if (point.Y < minY) minY = point.Y;
                if (point.X > maxX) maxX = point.X;
                if (point.Y > maxY) maxY = point.Y;
            }
            // minX keeps its start value only when the loop saw no point.
            if (minX == long.MaxValue)
            {
                return new BoundingBox(new IntPoint(), new IntPoint());
            }
            return new BoundingBox(new IntPoint(minX, minY), new IntPoint(maxX, maxY));
        }

        /// <summary>
        /// Rotates each path about the origin and rounds each coordinate with Math.Round, whose
        /// default midpoint rule goes to even: 2.5 becomes 2 and 3.5 becomes 4. It returns new
        /// lists and leaves the input untouched.
        /// </summary>
        public static List<List<IntPoint>> RotatePaths(List<List<IntPoint>> paths, double radians)
        {
            double cosA = Math.Cos(radians);
            double sinA = Math.Sin(radians);
            var rotated = new List<List<IntPoint>>(paths.Count);
            foreach (var poly in paths)
            {
                var newPoly = new List<IntPoint>(poly.Count);
                foreach (var p in poly)
                {
                    long newX = (long)System.Math.Round(p.X * cosA - p.Y * sinA);
                    long newY = (long)System.Math.Round(p.X * sinA + p.Y * cosA);
                    newPoly.Add(new IntPoint(newX, newY));
                }
                rotated.Add(newPoly);
            }
            return rotated;
        }

        /// <summary>
        /// Single-polyline form of RotatePaths, using the same rounding.
        /// </summary>
        public static List<IntPoint> RotatePolyline(List<IntPoint> pl, double radians)
        {
            double cosA = Math.Cos(radians);
            double sinA = Math.Sin(radians);
            var rotated = new List<IntPoint>(pl.Count);
            foreach (var p in pl)
            {
                long newX = (long)Math.Round(p.X * cosA - p.Y * sinA);
                long newY = (long)Math.Round(p.X * sinA + p.Y * cosA);
                rotated.Add(new IntPoint(newX, newY));
            }
            return rotated;
        }

        /// <summary>
        /// Shifts each point in place by (dx, dy). The caller's list is changed and nothing is
        /// returned.
        /// </summary>
        public static void TranslatePolyline(List<IntPoint> pl, long dx, long dy)
        {
            for (int i = 0; i < pl.Count; i++)
            {
                pl[i] = new IntPoint(pl[i].X + dx, pl[i].Y + dy);
            }
        }

        /// <summary>
        /// Same min/max scan as GetPathsBBox2 for one list. Null or empty input gives a zero-size
        /// box at the origin.
        /// </summary>
        public static BoundingBox GetBoundingBox2(List<IntPoint> points)
        {
            if (points == null || !points.Any())
            {
                return new BoundingBox(new IntPoint(), new IntPoint());
            }
            long minX = long.MaxValue, minY = long.MaxValue;
            long maxX = long.MinValue, maxY = long.MinValue;
            foreach (var p in points)
            {
                if (p.X < minX) minX = p.X;
                if (p.Y < minY) minY = p.Y;
                if (p.X > maxX) maxX = p.X;
                if (p.Y > maxY) maxY = p.Y;
            }
            return new BoundingBox(new IntPoint(minX, minY), new IntPoint(maxX, maxY));
        }

        /// <summary>
        /// Island form of the scan: null or empty contours are skipped. A null or empty island, or
        /// one with no points left, returns the zero-size box.
        /// </summary>
        public static BoundingBox GetBoundingBox3(List<List<IntPoint>> island)
        {
            if (island == null || !island.Any())
            {
                return new BoundingBox(new IntPoint(), new IntPoint());
            }
                
            long minX = long.MaxValue, minY = long.MaxValue;
            long maxX = long.MinValue, maxY = long.MinValue;

            foreach (var contour in island)
            {
                if (contour == null || !contour.Any()) continue;
                foreach (var point in contour)
                {
                    if (point.X < minX) minX = point.X;
                    if (point.Y < minY) minY = point.Y;
                    if (point.X > maxX) maxX = point.X;
                    if (point.Y > maxY) maxY = point.Y;
                }
            }

            if (minX == long.MaxValue || maxX == long.MinValue)
            {
                return new BoundingBox(new IntPoint(), new IntPoint());
            }
            return new BoundingBox(new IntPoint(minX, minY), new IntPoint(maxX, maxY));
        }

        private static readonly Dictionary<string, System.Diagnostics.Stopwatch> StopwatchByName = new();

        /// <summary>
        /// Applies TranslatePolyline to each polyline, so every list in the outer list is changed
        /// in place.
        /// </summary>
        public static void TranslatePolylines(List<List<IntPoint>> polylines, long dx, long dy)
        {
            foreach (var pl in polylines)
            {
                TranslatePolyline(pl, dx, dy);
            }
        }

        /// <summary>
        /// Rescales direction to about targetLength, rounding each component: (3,4) with a target
        /// of 10 gives scale 2 and (6,8). A vector shorter than 1e-9 returns Point2D.Zero rather
        /// than dividing by nearly zero. A negative target reverses the direction.
        /// </summary>
        public static SupportHelper.Point2D NormalizeToLength(SupportHelper.Point2D direction, double targetLength)
        {
            double currentLength = System.Math.Sqrt((double)direction.X * direction.X + (double)direction.Y * direction.Y);
            if (currentLength < 1e-9) return SupportHelper.Point2D.Zero;
            double scale = targetLength / currentLength;
            return new SupportHelper.Point2D(
                (long)System.Math.Round(direction.X * scale),
                (long)System.Math.Round(direction.Y * scale)
            );
        }
    }
}
