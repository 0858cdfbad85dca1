/*
 * Tests whether a circle fits inside a region with holes, and smooths clipper-style integer
 * polygons in two ways. The circle test checks each contour and hole edge with
 * PointToSegmentDistance and compares the result with the radius after MMToMicrons conversion. The
 * first smoothing method removes vertices that stray from their neighbours by less than a distance
 * threshold (SmoothPolygonByDistance). The second cuts corners with a fixed factor over repeated
 * passes (SmoothPolygon). Each method has list, island and ExPolygons wrappers that skip null or
 * degenerate rings, and no method keeps state between calls.
 */
using MSClipperLib;
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Engine.Util.GeometryBasics;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        public static partial class GeometryUtils
        {
            /// <summary>
            /// Returns true only when the center is inside the outer contour, outside every hole,
            /// and no contour or hole edge is closer than the radius. A distance exactly equal to
            /// the radius still counts as inside.
            /// </summary>
            public static bool IsCircleCompletelyInsideExPolygon(Point2D center, double radiusMM, ExPolygon expoly)
            {
                if (expoly == null || expoly.IsEmpty()) return false;

                long radiusMicrons = MMToMicrons(radiusMM);

                // 中心点が外周内にあり、外周から半径分離れているか
                if (!IsPointInPolygon(center, expoly.contour)) return false;

                // The index wraps with modulo, so the closing edge from the last vertex back to
                // the first is checked too.
                for (int i = 0; i < expoly.contour.Count; i++)
                {
                    var p1 = new Point2D(expoly.contour[i]);
                    var p2 = new Point2D(expoly.contour[(i + 1) % expoly.contour.Count]);
                    if (PointToSegmentDistance(center, p1, p2) < radiusMicrons)
                        return false;
                }

                // 穴内にないか＆穴との距離チェック
                if (expoly.holes != null)
                {
                    foreach (var hole in expoly.holes)
                    {
                        // A center inside a hole lies outside the material, even if it is far from
                        // the hole's edges.
                        if (IsPointInPolygon(center, hole))
                            return false;
                        for (int i = 0; i < hole.Count; i++)
                        {
                            var p1 = new Point2D(hole[i]);
                            var p2 = new Point2D(hole[(i + 1) % hole.Count]);
                            if (PointToSegmentDistance(center, p1, p2) < radiusMicrons)
                                return false;
                        }
                    }
                }

                return true;
            }

            /// <summary>
            /// The circle must fit within a single ExPolygon. A circle that straddles two touching
            /// regions returns false, even when their union would contain it.
            /// </summary>
            public static bool IsCircleCompletelyInsideExPolygons(Point2D center, double radiusMM, ExPolygons expolygons)
            {
                if (expolygons == null || expolygons.Count == 0) return false;

                foreach (var expoly in expolygons)
                {
                    if (IsCircleCompletelyInsideExPolygon(center, radiusMM, expoly))
                        return true; // 複数のexPolygonのどれかに完全に含まれていればOK
                }
                return false;
            }

            /// <summary>
            /// Projects the point onto the segment's line with t = dot/len, clamps t to [0,1] to
            /// stay on the segment, and measures to that closest point. Example: for point (5,5)
            /// and segment (0,0)-(10,0), dot is 50 and len is 100, so t is 0.5, the closest point
            /// is (5,0) and the distance is 5.
            /// </summary>
            public static double PointToSegmentDistance(Point2D point, Point2D segStart, Point2D segEnd)
            {
                Point2D closest;
                long dx = point.X - segStart.X;
                long dy = point.Y - segStart.Y;
                long ex = segEnd.X - segStart.X;
                long ey = segEnd.Y - segStart.Y;
                long dot = dx * ex + dy * ey;
                long len = ex * ex + ey * ey;
                // A zero-length segment falls back to the distance from its start point, which
                // avoids dividing by zero.
                if (len == 0)
                    closest = segStart;
                else
                {
                    double t = (double)dot / len;
                    if (t < 0) closest = segStart;
                    else if (t > 1) closest = segEnd;
                    else closest = Point2D.FromMicrons(segStart.X + (long)(t * ex), segStart.Y + (long)(t * ey));
                }
                return Distance(point, closest);
            }

            /// <summary>
            /// Drops vertices that stray from the segment between the last kept vertex and the next
            /// input vertex by less than the threshold. Comparisons use squared distances, so no
            /// square roots are needed.
            /// </summary>
            public static List<IntPoint> SmoothPolygonByDistance(List<IntPoint> polygon, long distanceThresholdMicrons)
            {
                // Inputs with fewer than three points come back as the same instance, not a copy.
                // A null input becomes a new empty list.
                if (polygon == null || polygon.Count < 3)
                    return polygon ?? new List<IntPoint>();

                // A non-positive threshold keeps every vertex but still returns a copy.
                if (distanceThresholdMicrons <= 0)
                    return new List<IntPoint>(polygon);

                var result = new List<IntPoint>();
                long thresholdSquared = distanceThresholdMicrons * distanceThresholdMicrons;
                for (int i = 0; i < polygon.Count; i++)
                {
                    var current = polygon[i];
                    // Measuring from the last kept vertex, not the original predecessor, lets
                    // deviation build up across removed points, so a slow drift is eventually
                    // kept. Until a vertex has been kept, the wrapped predecessor in the input is
                    // used.
                    var prev = result.Count > 0 ? result[result.Count - 1] : polygon[(i - 1 + polygon.Count) % polygon.Count];
                    var next = polygon[(i + 1) % polygon.Count];

                    long dxPrev = current.X - prev.X;
                    long dyPrev = current.Y - prev.Y;
                    long distPrevSquared = dxPrev * dxPrev + dyPrev * dyPrev;
                    long dxNext = next.X - current.X;
                    long dyNext = next.Y - current.Y;
                    long distNextSquared = dxNext * dxNext + dyNext * dyNext;
                    // A vertex closer than the threshold to both neighbours is removed without the
                    // deviation test.
                    if (distPrevSquared < thresholdSquared && distNextSquared < thresholdSquared)
                        continue;

                    long segX = next.X - prev.X;
                    long segY = next.Y - prev.Y;
                    long segLenSquared = segX * segX + segY * segY;
                    // If prev and next coincide, the deviation test is skipped and the vertex is
                    // kept.
                    if (segLenSquared > 0)
                    {
                        // Clamping t measures the offset to the nearest point on the prev-next
                        // segment, not on its infinite line. Example with threshold 100: prev
                        // (0,0), current (500,50) and next (1000,0) give t = 0.5 and projection
                        // (500,0). The offset is 50, so the vertex is dropped.
                        double t = (double)((current.X - prev.X) * segX + (current.Y - prev.Y) * segY) / segLenSquared;
                        t = Math.Max(0.0, Math.Min(1.0, t));
                        double projX = prev.X + t * segX;
                        double projY = prev.Y + t * segY;
                        double offX = current.X - projX;
                        double offY = current.Y - projY;
                        if (offX * offX + offY * offY < thresholdSquared)
                            continue;
                    }

                    result.Add(current);
                }
                // If fewer than three vertices survive, the original list instance is returned
                // unchanged.
                return result.Count >= 3 ? result : polygon;
            }

            /// <summary>
            /// Null rings and rings with fewer than three points are dropped, not passed through.
            /// An int literal passed as the threshold binds to the iterations overload below,
            /// because int matches int exactly, so pass a long to reach this method.
            /// </summary>
            public static List<List<IntPoint>> SmoothPolygons(List<List<IntPoint>> polygons, long distanceThresholdMicrons)
            {
                if (polygons == null || polygons.Count == 0)
                    return polygons ?? new List<List<IntPoint>>();

                var r = new List<List<IntPoint>>();
                foreach (var p in polygons)
                    if (p != null && p.Count >= 3)
                    {
                        var sp = SmoothPolygonByDistance(p, distanceThresholdMicrons);
                        if (sp.Count >= 3)
                            r.Add(sp);
                    }
                return r;
            }

            public static List<List<IntPoint>> SmoothPolygonsMM(List<List<IntPoint>> polygons, double distanceThresholdMM)
            {
                return SmoothPolygons(polygons, MMToMicrons(distanceThresholdMM));
            }

            public static List<List<IntPoint>> SmoothIsland(List<List<IntPoint>> island, long distanceThresholdMicrons)
            {
                return SmoothPolygons(island, distanceThresholdMicrons);
            }

            public static List<List<IntPoint>> SmoothIslandMM(List<List<IntPoint>> island, double distanceThresholdMM)
            {
                return SmoothPolygons(island, MMToMicrons(distanceThresholdMM));
            }

            public static ExPolygons SmoothExPolygons(ExPolygons expolygons, long distanceThresholdMicrons)
            {
                if (expolygons == null || expolygons.Count == 0)
                    return new ExPolygons();

                var r = new ExPolygons();
                foreach (var e in expolygons)
                    if (e != null && !e.IsEmpty())
                    {
                        // SmoothPolygonByDistance falls back to its input when too few vertices
                        // survive. So this count check only drops contours that already had fewer
                        // than three points, and such a region loses its holes too.
                        var se = new ExPolygon { contour = SmoothPolygonByDistance(e.contour, distanceThresholdMicrons) };
                        if (se.contour.Count >= 3)
                        {
                            if (e.holes != null)
                                foreach (var h in e.holes)
                                    if (h != null && h.Count >= 3)
                                    {
                                        var sh = SmoothPolygonByDistance(h, distanceThresholdMicrons);
                                        if (sh.Count >= 3) se.holes.Add(sh);
                                    }
                            r.Add(se);
                        }
                    }
                return r;
            }

            public static ExPolygons SmoothExPolygonsMM(ExPolygons expolygons, double distanceThresholdMM)
            {
                return SmoothExPolygons(expolygons, MMToMicrons(distanceThresholdMM));
            }

            // 既存の各座標比によるスムージング
            public static List<IntPoint> SmoothPolygon(List<IntPoint> polygon, int iterations = 1, double smoothingFactor = 0.25)
            {
                // Degenerate input and zero iterations return the same instance.
                if (polygon == null || polygon.Count < 3 || iterations <= 0)
                    return polygon ?? new List<IntPoint>();

                var c = new List<IntPoint>(polygon);
                for (int i = 0; i < iterations; i++)
                {
                    var n = new List<IntPoint>();
                    for (int j = 0; j < c.Count; j++)
                    {
                        var p = c[j];
                        var nt = c[(j + 1) % c.Count];
                        // The long casts truncate toward zero, so each pass can shift points by up
                        // to one unit.
                        var p1 = new IntPoint((long)(p.X + smoothingFactor * (nt.X - p.X)), (long)(p.Y + smoothingFactor * (nt.Y - p.Y)), 0);
                        var p2 = new IntPoint((long)(p.X + (1 - smoothingFactor) * (nt.X - p.X)), (long)(p.Y + (1 - smoothingFactor) * (nt.Y - p.Y)), 0);
                        n.Add(p1);
                        n.Add(p2);
                    }
                    c = n;
                }
                return c;
            }

            /// <summary>
            /// The results are not count-checked here, because corner cutting only grows the point
            /// count.
            /// </summary>
            public static List<List<IntPoint>> SmoothPolygons(List<List<IntPoint>> polygons, int iterations = 1, double smoothingFactor = 0.25)
            {
                if (polygons == null || polygons.Count == 0)
                    return polygons ?? new List<List<IntPoint>>();

                var r = new List<List<IntPoint>>();
                foreach (var p in polygons)
                    if (p != null && p.Count >= 3)
                        r.Add(SmoothPolygon(p, iterations, smoothingFactor));
                return r;
            }

            /// <summary>
            /// An int second argument selects this corner-cutting variant, not the distance one.
            /// </summary>
            public static List<List<IntPoint>> SmoothIsland(List<List<IntPoint>> island, int iterations = 1, double smoothingFactor = 0.25)
            {
                return SmoothPolygons(island, iterations, smoothingFactor);
            }

            public static ExPolygons SmoothExPolygons(ExPolygons expolygons, int iterations = 1, double smoothingFactor = 0.25)
            {
                if (expolygons == null || expolygons.Count == 0)
                    return new ExPolygons();

                var r = new ExPolygons();
                foreach (var e in expolygons)
                    if (e != null && !e.IsEmpty())
                    {
                        // The contour is kept even with fewer than three points, because
                        // SmoothPolygon returns such input unchanged and no count check follows.
                        var se = new ExPolygon { contour = SmoothPolygon(e.contour, iterations, smoothingFactor) };
                        if (e.holes != null)
                            foreach (var h in e.holes)
                                if (h != null && h.Count >= 3)
                                    se.holes.Add(SmoothPolygon(h, iterations, smoothingFactor));
                        r.Add(se);
                    }
                return r;
            }
        }
    }
}
