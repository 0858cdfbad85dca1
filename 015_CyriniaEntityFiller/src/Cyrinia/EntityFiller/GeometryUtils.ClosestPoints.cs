/*
 * Answers point-in-region and nearest-boundary queries on Clipper integer polygons grouped as
 * islands. An island is an outer contour (index 0, or `contour`) plus optional holes (later
 * entries, or `holes`). Membership tests run IsPointInPolygon on the outer contour and then rule
 * out points lying in any hole. Nearest-point queries project the point onto every edge with
 * ClosestPointOnSegment, keep the smallest Distance, and then keep the smallest across holes and
 * islands. Most methods catch any exception and return a fallback: false, the input point,
 * double.MaxValue, or the points collected so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.EntityFiller;
using MSClipperLib;
using NLog;

namespace Cyrinia.EntityFiller {
    public static partial class SupportHelper {
        public static partial class GeometryUtils {
            /// <summary>
            /// Returns true as soon as any island contains the point, so later islands are not
            /// tested; a null or empty set gives false.
            /// </summary>
            public static bool IsPointInIslands(Point2D point, ExPolygons islands) {
                if (islands == null || islands.Count == 0) return false;

                try {
                    foreach (var island in islands) {
                        if (IsPointInIsland(point, island)) return true;
                    }
                    return false;
                }
                catch (Exception) {
                    return false;
                }
            }

            /// <summary>
            /// Index 0 is the outer contour and every later entry is a hole. An outer contour with
            /// fewer than 3 points counts as no area, so the result is false. Null or under-3-point
            /// holes are skipped, and a point inside any valid hole is outside the island.
            /// </summary>
            public static bool IsPointInIsland(Point2D point, List<List<IntPoint>> island) {
                if (island == null || island.Count == 0) return false;

                try {
                    var contour = island[0];
                    if (contour == null || contour.Count < 3) return false;
                    if (!IsPointInPolygon(point, contour)) return false;

                    if (island.Count > 1) {
                        for (int i = 1; i < island.Count; i++) {
                            var hole = island[i];
                            if (hole != null && hole.Count >= 3) {
                                if (IsPointInPolygon(point, hole)) return false;
                            }
                        }
                    }
                    return true;
                }
                catch (Exception) {
                    return false;
                }
            }

            /// <summary>
            /// Uses the same rule as IsPointInIsland: the list is one contour plus holes, not
            /// independent polygons. A point inside polygons[1] but outside polygons[0] therefore
            /// gives false.
            /// </summary>
            public static bool IsPointInPolygons(Point2D point, List<List<IntPoint>> polygons) {
                if (polygons == null || polygons.Count == 0) return false;

                try {
                    var contour = polygons[0];
                    if (contour == null || contour.Count < 3) return false;
                    if (!IsPointInPolygon(point, contour)) return false;

                    if (polygons.Count > 1) {
                        for (int i = 1; i < polygons.Count; i++) {
                            var hole = polygons[i];
                            if (hole != null && hole.Count >= 3) {
                                if (IsPointInPolygon(point, hole)) return false;
                            }
                        }
                    }
                    return true;
                }
                catch (Exception) {
                    return false;
                }
            }

            /// <summary>
            /// Same search as the ExPolygons overload, but each island is a raw contour-plus-holes
            /// list.
            /// </summary>
            public static bool IsPointInIslands(Point2D point, List<List<List<IntPoint>>> islands) {
                if (islands == null || islands.Count == 0) return false;

                try {
                    foreach (var island in islands) {
                        if (IsPointInIsland(point, island)) return true;
                    }
                    return false;
                }
                catch (Exception) {
                    return false;
                }
            }

            /// <summary>
            /// Finds the nearest boundary point whether the input is inside or outside, so for an
            /// interior point the answer may lie on a hole edge. Holes need 3 or more points, but
            /// the outer contour is not size-checked. If island[0] is empty, ClosestPointOnPolygon
            /// returns the point itself, minDistance becomes 0, and no hole can beat it.
            /// </summary>
            public static Point2D ClosestPointOnIsland(Point2D point, List<List<IntPoint>> island) {
                if (island == null || island.Count == 0) return point;

                try {
                    Point2D closestPoint = ClosestPointOnPolygon(point, island[0]);
                    double minDistance = Distance(point, closestPoint);

                    for (int i = 1; i < island.Count; i++) {
                        var hole = island[i];
                        if (hole != null && hole.Count >= 3) {
                            var holeClosest = ClosestPointOnPolygon(point, hole);
                            var holeDistance = Distance(point, holeClosest);
                            if (holeDistance < minDistance) {
                                minDistance = holeDistance;
                                closestPoint = holeClosest;
                            }
                        }
                    }
                    return closestPoint;
                }
                catch (Exception) {
                    return point;
                }
            }

            /// <summary>
            /// Points inside the island report 0 rather than their distance to the edge.
            /// double.MaxValue marks an empty island or a failure, so callers comparing distances
            /// never pick it.
            /// </summary>
            public static double DistanceToIsland(Point2D point, List<List<IntPoint>> island) {
                if (island == null || island.Count == 0) return double.MaxValue;

                try {
                    if (IsPointInIsland(point, island)) return 0.0;
                    var closestPoint = ClosestPointOnIsland(point, island);
                    return Distance(point, closestPoint);
                }
                catch (Exception) {
                    return double.MaxValue;
                }
            }

            /// <summary>
            /// The micron tolerance is passed unchanged to the boundary test of each ring. The
            /// outer contour is checked first and without the 3-point rule applied to holes.
            /// </summary>
            public static bool IsPointOnIslandBoundary(Point2D point, List<List<IntPoint>> island, long toleranceMicrons = 100) {
                if (island == null || island.Count == 0) return false;

                try {
                    if (IsPointOnPolygonBoundary(point, island[0], toleranceMicrons)) return true;

                    for (int i = 1; i < island.Count; i++) {
                        var hole = island[i];
                        if (hole != null && hole.Count >= 3) {
                            if (IsPointOnPolygonBoundary(point, hole, toleranceMicrons)) return true;
                        }
                    }
                    return false;
                }
                catch (Exception) {
                    return false;
                }
            }

            public static bool IsPointInOrOnIsland(Point2D point, List<List<IntPoint>> island, long toleranceMicrons = 100) {
                if (island == null || island.Count == 0) return false;

                try {
                    // The boundary test runs only when the strict inside test fails. Points within
                    // tolerance just outside the contour, or just inside a hole, are therefore
                    // still accepted.
                    return IsPointInIsland(point, island) || IsPointOnIslandBoundary(point, island, toleranceMicrons);
                }
                catch (Exception) {
                    return false;
                }
            }

            /// <summary>
            /// Keeps input order. With no islands, nothing can be inside, so the result is empty.
            /// If an exception occurs, the points gathered before it are returned.
            /// </summary>
            public static List<Point2D> FilterPointsInsideIslands(List<Point2D> points, List<List<List<IntPoint>>> islands) {
                var filteredPoints = new List<Point2D>();
                if (points == null || points.Count == 0 || islands == null || islands.Count == 0) return filteredPoints;

                try {
                    foreach (var point in points) {
                        if (IsPointInIslands(point, islands)) {
                            filteredPoints.Add(point);
                        }
                    }
                }
                catch (Exception) { }
                return filteredPoints;
            }

            public static List<Point2D> FilterPointsOutsideIslands(List<Point2D> points, List<List<List<IntPoint>>> islands) {
                var filteredPoints = new List<Point2D>();
                if (points == null || points.Count == 0) return filteredPoints;
                // With no islands every point is outside, so a new list with all points is
                // returned and the caller's list is left untouched.
                if (islands == null || islands.Count == 0) return new List<Point2D>(points);

                try {
                    foreach (var point in points) {
                        if (!IsPointInIslands(point, islands)) {
                            filteredPoints.Add(point);
                        }
                    }
                }
                catch (Exception) { }
                return filteredPoints;
            }

            /// <summary>
            /// Projects the point onto the segment's line as a fraction t of the segment, clamped
            /// to [0,1] so the result stays between the endpoints. For example, with point (5,5)
            /// and segment (0,0)-(10,0): dx=10, dy=0, t=50/100=0.5, giving (5,0). For point (15,3),
            /// t=1.5 is clamped to 1, giving (10,0).
            /// </summary>
            public static Point2D ClosestPointOnSegment(Point2D point, Point2D segStart, Point2D segEnd) {
                try {
                    double dx = segEnd.X - segStart.X;
                    double dy = segEnd.Y - segStart.Y;

                    // A zero-length segment would divide by zero below, so its start point is
                    // returned instead.
                    if (Math.Abs(dx) < 1e-10 && Math.Abs(dy) < 1e-10) return new Point2D(segStart.X, segStart.Y);

                    double t = ((point.X - segStart.X) * dx + (point.Y - segStart.Y) * dy) / (dx * dx + dy * dy);
                    t = Math.Max(0, Math.Min(1, t));

                    // The long cast truncates toward zero, so the result can sit up to one unit
                    // short of the exact projection.
                    long closestX = (long)(segStart.X + t * dx);
                    long closestY = (long)(segStart.Y + t * dy);

                    return new Point2D(closestX, closestY);
                }
                catch (Exception) {
                    return segStart;
                }
            }

            /// <summary>
            /// Converts the Clipper endpoints and reuses the Point2D projection.
            /// </summary>
            public static Point2D ClosestPointOnSegment(Point2D point, IntPoint segStart, IntPoint segEnd) {
                return ClosestPointOnSegment(point, new Point2D(segStart), new Point2D(segEnd));
            }

            /// <summary>
            /// Starts from the first vertex, then tests every edge. The modulo turns the last index
            /// into an edge back to vertex 0, closing the ring. A one-vertex polygon gives a
            /// zero-length edge and returns that vertex.
            /// </summary>
            public static Point2D ClosestPointOnPolygon(Point2D point, List<IntPoint> polygon) {
                if (polygon == null || polygon.Count == 0) return point;

                try {
                    Point2D closestPoint = new Point2D(polygon[0]);
                    double minDistance = Distance(point, closestPoint);

                    for (int i = 0; i < polygon.Count; i++) {
                        Point2D segStart = new Point2D(polygon[i]);
                        Point2D segEnd = new Point2D(polygon[(i + 1) % polygon.Count]);
                        Point2D closestOnSegment = ClosestPointOnSegment(point, segStart, segEnd);
                        double distance = Distance(point, closestOnSegment);

                        if (distance < minDistance) {
                            minDistance = distance;
                            closestPoint = closestOnSegment;
                        }
                    }
                    return closestPoint;
                }
                catch (Exception) {
                    return point;
                }
            }

            /// <summary>
            /// Same nearest-edge search as ClosestPointOnIsland, but reads the contour and holes
            /// fields of an ExPolygon. Null or under-3-point holes are ignored.
            /// </summary>
            public static Point2D ClosestPointOnExPolygon(Point2D point, ExPolygon expoly) {
                if (expoly == null || expoly.IsEmpty()) return point;

                try {
                    Point2D closestPoint = ClosestPointOnPolygon(point, expoly.contour);
                    double minDistance = Distance(point, closestPoint);

                    if (expoly.holes != null && expoly.holes.Count > 0) {
                        foreach (var hole in expoly.holes) {
                            if (hole != null && hole.Count >= 3) {
                                Point2D holeClosest = ClosestPointOnPolygon(point, hole);
                                double holeDistance = Distance(point, holeClosest);
                                if (holeDistance < minDistance) {
                                    minDistance = holeDistance;
                                    closestPoint = holeClosest;
                                }
                            }
                        }
                    }
                    return closestPoint;
                }
                catch (Exception) {
                    return point;
                }
            }

            /// <summary>
            /// Because the minimum starts at double.MaxValue, the first non-empty island always
            /// sets a candidate. If every island is null or empty, the input point is returned. On
            /// equal distances the earlier island is kept, since only a strictly smaller distance
            /// replaces it.
            /// </summary>
            public static Point2D ClosestPointOnIslands(Point2D point, ExPolygons islands) {
                if (islands == null || islands.Count == 0) return point;

                try {
                    Point2D closestPoint = point;
                    double minDistance = double.MaxValue;

                    foreach (var island in islands) {
                        if (island != null && !island.IsEmpty()) {
                            Point2D islandClosest = ClosestPointOnExPolygon(point, island);
                            double islandDistance = Distance(point, islandClosest);
                            if (islandDistance < minDistance) {
                                minDistance = islandDistance;
                                closestPoint = islandClosest;
                            }
                        }
                    }
                    return closestPoint;
                }
                catch (Exception) {
                    return point;
                }
            }
        }
    }
}
