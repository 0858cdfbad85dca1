using System;
using System.Collections.Generic;
using System.Linq;
using MSClipperLib;
using Cyrinia.Aura.Engine.Util.GeometryBasics;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        public static partial class GeometryUtils
        {
            #region Enhanced Geometry Utilities for Component Integration

            /// <summary>
            /// Check if a point is on the boundary of an ExPolygon (contour or holes)
            /// </summary>
            /// <param name="point">Point to check</param>
            /// <param name="island">ExPolygon to check against</param>
            /// <param name="toleranceMicrons">Tolerance for boundary detection in microns</param>
            /// <returns>True if point is on boundary</returns>
            public static bool IsPointOnIslandBoundary(Point2D point, ExPolygon island, long toleranceMicrons = 100)
            {
                if (island == null || island.IsEmpty())
                    return false;

                try
                {
                    // Check against outer contour
                    if (IsPointOnPolygonBoundary(point, island.contour, toleranceMicrons))
                        return true;

                    // Check against holes
                    if (island.holes != null && island.holes.Count > 0)
                    {
                        foreach (var hole in island.holes)
                        {
                            if (hole != null && hole.Count >= 3)
                            {
                                if (IsPointOnPolygonBoundary(point, hole, toleranceMicrons))
                                    return true;
                            }
                        }
                    }

                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            /// <summary>
            /// Check if a point is inside or on the boundary of an ExPolygon
            /// </summary>
            /// <param name="point">Point to check</param>
            /// <param name="island">ExPolygon to check against</param>
            /// <param name="toleranceMicrons">Tolerance for boundary detection in microns</param>
            /// <returns>True if point is inside or on boundary</returns>
            public static bool IsPointInOrOnIsland(Point2D point, ExPolygon island, long toleranceMicrons = 100)
            {
                if (island == null || island.IsEmpty())
                    return false;

                try
                {
                    return IsPointInIsland(point, island) || IsPointOnIslandBoundary(point, island, toleranceMicrons);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            /// <summary>
            /// Get the minimum distance from a point to an ExPolygon boundary
            /// </summary>
            /// <param name="point">Point to measure from</param>
            /// <param name="island">ExPolygon to measure to</param>
            /// <returns>Distance in microns (0 if point is inside, >0 if outside)</returns>
            public static double DistanceToIsland(Point2D point, ExPolygon island)
            {
                if (island == null || island.IsEmpty())
                    return double.MaxValue;

                try
                {
                    // If point is inside the island, distance is 0
                    if (IsPointInIsland(point, island))
                        return 0;

                    // Find closest point on island boundary
                    var closestPoint = ClosestPointOnExPolygon(point, island);
                    return Distance(point, closestPoint);
                }
                catch (Exception)
                {
                    return double.MaxValue;
                }
            }

            /// <summary>
            /// Get the minimum distance from a point to any island in an ExPolygons collection
            /// </summary>
            /// <param name="point">Point to measure from</param>
            /// <param name="islands">Collection of ExPolygons to measure to</param>
            /// <returns>Minimum distance in microns (0 if point is inside any island, MaxValue if no islands)</returns>
            public static double DistanceToIslands(Point2D point, ExPolygons islands)
            {
                if (islands == null || islands.Count == 0)
                    return double.MaxValue;

                try
                {
                    double minDistance = double.MaxValue;

                    foreach (var island in islands)
                    {
                        if (island != null && !island.IsEmpty())
                        {
                            var distance = DistanceToIsland(point, island);
                            if (distance < minDistance)
                            {
                                minDistance = distance;
                                // Early termination if we find a point inside an island
                                if (distance == 0)
                                    break;
                            }
                        }
                    }

                    return minDistance;
                }
                catch (Exception)
                {
                    return double.MaxValue;
                }
            }

            /// <summary>
            /// Filter points that are inside any island in the ExPolygons collection
            /// </summary>
            /// <param name="points">List of points to filter</param>
            /// <param name="islands">ExPolygons collection to filter against</param>
            /// <returns>List of points that are inside islands</returns>
            public static List<Point2D> FilterPointsInsideIslands(List<Point2D> points, ExPolygons islands)
            {
                var result = new List<Point2D>();

                if (points == null || points.Count == 0 || islands == null || islands.Count == 0)
                    return result;

                try
                {
                    foreach (var point in points)
                    {
                        if (IsPointInIslands(point, islands))
                        {
                            result.Add(point);
                        }
                    }
                }
                catch (Exception)
                {
                }

                return result;
            }

            /// <summary>
            /// Filter points that are outside all islands in the ExPolygons collection
            /// </summary>
            /// <param name="points">List of points to filter</param>
            /// <param name="islands">ExPolygons collection to filter against</param>
            /// <returns>List of points that are outside all islands</returns>
            public static List<Point2D> FilterPointsOutsideIslands(List<Point2D> points, ExPolygons islands)
            {
                var result = new List<Point2D>();

                if (points == null || points.Count == 0)
                    return result;

                if (islands == null || islands.Count == 0)
                    return new List<Point2D>(points); // All points are outside if no islands

                try
                {
                    foreach (var point in points)
                    {
                        if (!IsPointInIslands(point, islands))
                        {
                            result.Add(point);
                        }
                    }
                }
                catch (Exception)
                {
                }

                return result;
            }

            /// <summary>
            /// Check if a line segment intersects with any polygon
            /// </summary>
            /// <param name="start">Line segment start point</param>
            /// <param name="end">Line segment end point</param>
            /// <param name="polygons">List of polygons to check against</param>
            /// <returns>True if line intersects any polygon</returns>
            public static bool LineIntersectsPolygons(Point2D start, Point2D end, List<List<IntPoint>> polygons)
            {
                if (polygons == null || polygons.Count == 0)
                    return false;

                var p1 = new IntPoint(start.X, start.Y);
                var p2 = new IntPoint(end.X, end.Y);

                foreach (var polygon in polygons)
                {
                    if (polygon == null || polygon.Count < 2)
                        continue;

                    // Check intersection with each edge of the polygon
                    for (int i = 0; i < polygon.Count; i++)
                    {
                        var p3 = polygon[i];
                        var p4 = polygon[(i + 1) % polygon.Count];

                        if (SegmentsIntersect(p1, p2, p3, p4))
                            return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Check if two line segments intersect
            /// </summary>
            private static bool SegmentsIntersect(IntPoint a, IntPoint b, IntPoint c, IntPoint d)
            {
                // Calculate cross products
                long cross1 = CrossProduct(c, d, a);
                long cross2 = CrossProduct(c, d, b);
                long cross3 = CrossProduct(a, b, c);
                long cross4 = CrossProduct(a, b, d);

                // Check if segments intersect
                if (((cross1 > 0 && cross2 < 0) || (cross1 < 0 && cross2 > 0)) &&
                    ((cross3 > 0 && cross4 < 0) || (cross3 < 0 && cross4 > 0)))
                    return true;

                // Check for collinear intersections
                if (cross1 == 0 && IsPointOnSegment(c, d, a)) return true;
                if (cross2 == 0 && IsPointOnSegment(c, d, b)) return true;
                if (cross3 == 0 && IsPointOnSegment(a, b, c)) return true;
                if (cross4 == 0 && IsPointOnSegment(a, b, d)) return true;

                return false;
            }

            /// <summary>
            /// Calculate cross product of three points
            /// </summary>
            private static long CrossProduct(IntPoint a, IntPoint b, IntPoint c)
            {
                return (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
            }

            /// <summary>
            /// Check if point c lies on segment ab
            /// </summary>
            private static bool IsPointOnSegment(IntPoint a, IntPoint b, IntPoint c)
            {
                return Math.Min(a.X, b.X) <= c.X && c.X <= Math.Max(a.X, b.X) &&
                       Math.Min(a.Y, b.Y) <= c.Y && c.Y <= Math.Max(a.Y, b.Y);
            }

            /// <summary>
            /// Calculate distance between two points in micrometers, converted to mm
            /// </summary>
            /// <param name="a">First point</param>
            /// <param name="b">Second point</param>
            /// <returns>Distance in millimeters (converted from internal microns)</returns>
            public static double DistanceMicronsMM(Point2D a, Point2D b)
            {
                long dx = a.X - b.X;
                long dy = a.Y - b.Y;
                return Math.Sqrt(dx * dx + dy * dy) / 1000; // Convert microns to mm
            }

            /// <summary>
            /// Convert ExPolygon to list of polygons for clipper operations
            /// </summary>
            /// <param name="expolygon">ExPolygon to convert</param>
            /// <returns>List of polygons (outer + holes)</returns>
            public static Polygons ExPolygonToPolygons(ExPolygon expolygon)
            {
                var polygons = new Polygons { expolygon.contour };
                polygons.AddRange(expolygon.holes);
                return polygons;
            }

            /// <summary>
            /// Convert ExPolygons to list of polygons for clipper operations
            /// </summary>
            /// <param name="expolygons">ExPolygons to convert</param>
            /// <returns>List of polygons (outer + holes)</returns>
            public static Polygons ExPolygonsToPolygons(ExPolygons expolygons)
            {
                var polygons = new Polygons();
                foreach (var expolygon in expolygons)
                {
                    polygons.Add(expolygon.contour);
                    polygons.AddRange(expolygon.holes);
                }

                return polygons;
            }

            public static List<List<Segment>> ExPolygonsToSegmentPolygons(ExPolygons expolygons)
            {
                var polygons = new List<List<Segment>>();
                foreach (var expolygon in expolygons)
                {
                    var segmentPolygons = ExPolygonToSegmentPolygons(expolygon);
                    polygons.AddRange(segmentPolygons);
                }
                return polygons;
            }
            public static List<List<Segment>> ExPolygonToSegmentPolygons(ExPolygon expolygon)
            {
                var polygons = new List<List<Segment>>();
                var contourSegments = PolygonToSegmentPolygon(expolygon.contour);
                polygons.Add(contourSegments);
                foreach (var hole in expolygon.holes)
                {
                    var holeSegments = PolygonToSegmentPolygon(hole);
                    polygons.Add(holeSegments);
                }

                return polygons;
            }


            public static List<List<Segment>> PolygonsToSegmentPolygons(Polygons polygons)
            {
                var segmentPolygons = new List<List<Segment>>();
                foreach (var polygon in polygons)
                {
                    var segments = PolygonToSegmentPolygon(polygon);
                    segmentPolygons.Add(segments);
                }

                return segmentPolygons;
            }

            public static List<Segment> PolygonToSegmentPolygon(List<IntPoint> points)
            {
                var polygon = new List<Segment>();
                for (int i = 0; i < points.Count; i++)
                {
                    IntPoint start = points[i];
                    IntPoint end = points[(i + 1) % points.Count];
                    var segment = new Segment { StartPoint = start, EndPoint = end };
                    polygon.Add(segment);
                }
                return polygon;
            }

            /// <summary>
            /// Apply double offset operation to ExPolygons (useful for clearances)
            /// </summary>
            /// <param name="expolygons">ExPolygons to offset</param>
            /// <param name="delta1">First offset distance in microns</param>
            /// <param name="delta2">Second offset distance in microns</param>
            /// <param name="joinType">Join type for corners</param>
            /// <param name="miterLimit">Miter limit for joins</param>
            /// <returns>Offset ExPolygons</returns>
            public static ExPolygons DoubleOffset(ExPolygons expolygons, float delta1, float delta2,
                JoinType joinType, double miterLimit)
            {
                var paths = ExPolygonsOffset(expolygons, delta1, joinType, miterLimit);
                var secondOffset = OffsetPaths(paths, delta2, joinType, miterLimit);
                return PolyTreeToExPolygons(secondOffset);
            }

            /// <summary>
            /// Convert PolyTree to ExPolygons collection
            /// </summary>
            /// <param name="polytree">PolyTree to convert</param>
            /// <returns>ExPolygons collection</returns>
            public static ExPolygons PolyTreeToExPolygons2(PolyTree polytree)
            {
                var nExPolygons = 0;
                for (int i = 0; i < polytree.ChildCount; ++i)
                    nExPolygons += PolyTreeCountExPolygons(polytree.Childs[i]);
                var expolygons = new ExPolygons();
                expolygons.expolygons.Capacity = nExPolygons;
                for (int i = 0; i < polytree.ChildCount; ++i)
                    PolyTreeToExPolygonsRecursive(polytree.Childs[i], expolygons);
                return expolygons;
            }

            /// <summary>
            /// Count the number of ExPolygons in a PolyNode
            /// </summary>
            /// <param name="polynode">PolyNode to count</param>
            /// <returns>Number of ExPolygons</returns>
            public static int PolyTreeCountExPolygons(PolyNode polynode)
            {
                int cnt = 1;
                for (int i = 0; i < polynode.ChildCount; i++)
                    for (int j = 0; j < polynode.Childs[i].ChildCount; j++)
                        cnt += PolyTreeCountExPolygons(polynode.Childs[i].Childs[j]);
                return cnt;
            }

            #endregion

        }
    }
}
