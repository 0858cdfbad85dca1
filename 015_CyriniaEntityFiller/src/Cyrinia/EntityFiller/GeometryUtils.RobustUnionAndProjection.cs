/*
 * Polygon helpers over integer Clipper paths, with unit conversions that treat one coordinate unit
 * as a micron (1000 per millimetre). UnionPolygons merges paths in a single nonzero-fill Clipper
 * union and then cleans the output with RemoveDegeneratePolygons. UnionPolygonsSafe reaches the
 * same goal by calling UnionPolygons once per added polygon. OffsetPolygonsRobust grows or shrinks
 * paths in several smaller offset passes, and ProjectionOntoRobust snaps a point to the nearest
 * boundary using ProjectToSegment and DistanceSq. Several methods catch exceptions and return
 * their input, or a filtered copy of it, instead of throwing. All members are static and share no
 * state.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using PointD = Clipper2Lib.PointD;
using System;
using System.Collections.Generic;
using System.Linq;
using MSClipperLib;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        public static partial class GeometryUtils
        {
            // ================ 几何计算工具 ================
            /// <summary>
            /// 清理多边形并移除退化的多边形
            /// </summary>
            private static List<List<IntPoint>> RemoveDegeneratePolygons(List<List<IntPoint>> polygons, int tolerance = 10, bool option = false)
            {
                // A zero tolerance skips cleaning entirely, so even paths with fewer than three
                // points come back untouched.
                if (tolerance == 0)
                    return polygons;

                try
                {
                    var result = new List<List<IntPoint>>();
                    foreach (var polygon in polygons)
                    {
                        if (polygon == null || polygon.Count < 3)
                            continue;

                        // Clipper gets half the tolerance as its vertex-merge distance, so the
                        // default of 10 merges vertices within about 5 units of each other.
                        var cleaned = Clipper.CleanPolygon(polygon, tolerance / 2.0, true);
                        if (cleaned != null && cleaned.Count >= 3)
                            result.Add(cleaned);
                    }

                    // 清理后没有剩余多边形时返回原始多边形
                    return result.Count > 0 ? result : polygons;
                }
                catch (Exception)
                {
                    // Any exception from cleaning hands back the untouched input list rather than
                    // a partially built result.
                    return polygons;
                }
            }

            /// <summary>
            /// 合并多边形集合 - 安全版
            /// </summary>
            public static List<List<IntPoint>> UnionPolygons(List<List<IntPoint>> polygons)
            {
                if (polygons == null || !polygons.Any())
                    return new List<List<IntPoint>>();

                // 如果只有一个多边形，直接返回
                if (polygons.Count == 1)
                {
                    // A lone polygon is returned as is, without going through Clipper or
                    // degenerate cleanup, so a self-intersecting input stays self-intersecting.
                    var singlePoly = polygons[0];
                    return (singlePoly != null && singlePoly.Count >= 3)
                        ? new List<List<IntPoint>> { singlePoly }
                        : new List<List<IntPoint>>();
                }

                try
                {
                    // 过滤掉无效的多边形（顶点数少于3或null）
                    var validPolygons = polygons.Where(p => p != null && p.Count >= 3).ToList();
                    if (!validPolygons.Any())
                        return new List<List<IntPoint>>();

                    // 如果过滤后只有一个多边形，直接返回
                    if (validPolygons.Count == 1)
                        return validPolygons;

                    var clipper = new Clipper();


                    // All paths go in as closed subjects with no clip paths, and the nonzero fill
                    // rule below treats every point with a nonzero winding count as filled.
                    // Clipper's flat output can therefore mix outer paths and hole paths.
                    clipper.AddPaths(validPolygons, PolyType.ptSubject, true);

                    var result = new List<List<IntPoint>>();

                    // 执行联合操作
                    bool success = clipper.Execute(ClipType.ctUnion, result,
                        PolyFillType.pftNonZero, PolyFillType.pftNonZero);

                    // A failed union falls back to the filtered inputs, not merged.
                    if (!success)
                    {
                        // 如果联合失败，返回原始多边形（过滤后的）
                        return validPolygons;
                    }

                    // 清理结果
                    var cleanedResult = RemoveDegeneratePolygons(result);

                    // 过滤掉面积太小的结果
                    var finalResult = cleanedResult.Where(p => p != null && p.Count >= 3).ToList();

                    // Every fallback here returns the filtered inputs, so the result is non-empty
                    // whenever at least one input had three or more points.
                    if (!finalResult.Any())
                        return validPolygons;

                    return finalResult;
                }
                catch (Exception)
                {
                    // 出错时返回过滤后的多边形
                    return polygons.Where(p => p != null && p.Count >= 3).ToList();
                }
            }

            /// <summary>
            /// 判断多边形是否是孔洞（通过面积符号）
            /// </summary>
            public static bool IsHole(List<IntPoint> polygon) { return CalculateSignedPolygonArea(polygon) < 0; }

            /// <summary>
            /// Both overloads treat a negative signed area as a hole. A zero-area path, such as a
            /// collinear one, is not a hole.
            /// </summary>
            public static bool IsHole(List<PointD> polygon) { return CalculateSignedPolygonArea(polygon) < 0; }

            /// <summary>
            /// Integer points are copied into Point2D so CalculateAreaMM can do the millimetre
            /// conversion. Paths with fewer than three points count as zero area.
            /// </summary>
            public static double CalculatePolygonAreaMM(List<IntPoint> polygon)
            {
                if (polygon == null || polygon.Count < 3)
                    return 0;
                return CalculateAreaMM(polygon.Select(p => new Point2D(p.X, p.Y)).ToList());
            }


            /// <summary>
            /// The result is the longer side of the contour's bounding box in millimetres. For a
            /// box 12 mm wide and 30 mm high it returns 30, and it returns 0 when no box can be
            /// computed.
            /// </summary>
            public static double CalculateMaxDistanceToSupport(List<List<IntPoint>> contour, List<List<List<IntPoint>>> supportContours)
            {
                var contourBounds = CalculateBoundingBox(contour);
                if (contourBounds == null) return 0;
                return Math.Max(contourBounds.WidthMM, contourBounds.HeightMM);
            }

            /// <summary>
            /// Same bounding-box measure as the list overload, taken on a Polygons value.
            /// </summary>
            public static double CalculateMaxDistanceToSupport(Polygons contour, List<Polygons> supportContours)
            {
                var contourBounds = CalculateBoundingBox(contour);
                if (contourBounds == null) return 0;
                return Math.Max(contourBounds.WidthMM, contourBounds.HeightMM);
            }

            /// <summary>
            /// 判断轮廓是否与图层中的任一轮廓重叠
            /// </summary>
            public static bool HasOverlapWithLayer(List<List<IntPoint>> contour, List<List<List<IntPoint>>> layerContours, double expandMM)
            {
                // 计算轮廓的边界
                var bounds = CalculateBoundingBox(contour);
                // With no bounding box the answer is false. Otherwise the method reports true as
                // soon as DoesRectangleContour_appear_in_anylayer holds for any layer contour, and
                // an empty layer list gives false.
                if (bounds == null) return false;

                // 检查与图层中每个轮廓的距离
                return layerContours.Any(layerContour =>
                        DoesRectangleContour_appear_in_anylayer(contour, layerContour));
            }

            /// <summary>
            /// 平方微米转换为平方毫米
            /// </summary>
            public static double SquareMicronsToSquareMM(double squareMicrons) { return squareMicrons * 0.001 * 0.001; }

            /// <summary>
            /// 检查两个ExPolygon区域是否重叠
            /// </summary>
            public static bool Overlaps(ExPolygons expolygons1, ExPolygons expolygons2)
            {
                // Either side being null or empty means no overlap.
                if (expolygons1 == null || expolygons1.Count == 0 ||
                   expolygons2 == null || expolygons2.Count == 0)
                    return false;

                // 检查每个区域的轮廓是否与另一个区域相交

                foreach (var expoly1 in expolygons1)
                foreach (var expoly2 in expolygons2)
                {
                    // 检查expoly1的轮廓点是否在expoly2内
                    if ((expoly1.ContainsPoint(new IntPoint((int)expoly2.contour[0].X, (int)expoly2.contour[0].Y)) ||
                         expoly2.ContainsPoint(new IntPoint((int)expoly1.contour[0].X, (int)expoly1.contour[0].Y))))
                        return true;

                    // 检查两个轮廓的边是否相交
                    var c1 = expoly1.contour;
                    var c2 = expoly2.contour;
                    // Every edge of one outer contour, including the closing edge from the last
                    // vertex back to the first, is tested against every edge of the other. This
                    // catches partial overlaps where neither first vertex lies inside the other
                    // region.
                    for (int i = 0; i < c1.Count; i++)
                    {
                        var a = c1[i];
                        var b = c1[(i + 1) % c1.Count];
                        for (int j = 0; j < c2.Count; j++)
                        {
                            var c = c2[j];
                            var d = c2[(j + 1) % c2.Count];
                            if (SegmentsCross(a.X, a.Y, b.X, b.Y, c.X, c.Y, d.X, d.Y)) return true;
                        }
                    }

                    // 另外，一个 ExPolygon 可能完全位于另一个的孔内——检查孔洞内部的点。
                    foreach (var hole in expoly2.holes)
                    {
                        // A region lying inside a hole of expoly2 is caught by testing whether the
                        // first vertex of each hole falls inside expoly1. Coordinates are
                        // truncated to int before every containment test.
                        if (expoly1.ContainsPoint(new IntPoint((int)hole[0].X, (int)hole[0].Y))) return true;
                    }
                }

                return false;
            }


            /// <summary>
            /// d1 and d2 give the sides of a and b relative to line cd, and d3 and d4 give the
            /// sides of c and d relative to line ab. The segments cross only when both pairs have
            /// opposite signs.
            /// </summary>
            private static bool SegmentsCross(double ax, double ay, double bx, double by, double cx, double cy, double dx, double dy)
            {
                double d1 = (dx - cx) * (ay - cy) - (dy - cy) * (ax - cx);
                double d2 = (dx - cx) * (by - cy) - (dy - cy) * (bx - cx);
                double d3 = (bx - ax) * (cy - ay) - (by - ay) * (cx - ax);
                double d4 = (bx - ax) * (dy - ay) - (by - ay) * (dx - ax);
                // Strict inequalities mean that touching at an endpoint or overlapping collinearly
                // does not count as crossing. For example, (0,0)-(10,0) and (10,0)-(10,5) give
                // false.
                return ((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) &&
                       ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0));
            }

            public static double Square(double value) { return value * value;}

            /// <summary>
            /// 对多边形进行偏移（带重试机制，更稳健） Translation: Offset polygon (with retry mechanism for more robustness)
            /// </summary>
            public static List<List<IntPoint>> OffsetPolygonsRobust(List<List<IntPoint>> polygons, long delta, int iterations = 1)
            {
                // Null or empty input yields a new empty list, not the argument.
                if (polygons == null || polygons.Count == 0)
                    return new List<List<IntPoint>>();

                try
                {
                    
                    // 逐步偏移，分多次执行较小的偏移

                    var result = CleanPolygons(polygons, 0.001);
                    // Integer division truncates toward zero, so a delta of 1005 with 2 iterations
                    // offsets 502 per step. An iterations value of 0 throws here, and the catch
                    // then returns the input.
                    long stepDelta = delta / iterations;

                    for (int i = 0; i < iterations; i++)
                    {
                        var co = new ClipperOffset();
                        co.MiterLimit = 2.0;
                        // Arc tolerance is based on the full delta, not on the step size. A delta
                        // of 2000 gives an arc tolerance of 10 units on every pass.
                        co.ArcTolerance = Math.Abs(delta) * 0.005; // 更严格的弧线近似

                        foreach (var poly in result)
                        {
                            // Paths that dropped below three points in an earlier pass are left
                            // out of the next one.
                            if (poly.Count >= 3)
                            {
                                co.AddPath(poly, JoinType.jtRound, EndType.etClosedPolygon);
                            }
                        }

                        var stepResult = new List<List<IntPoint>>();
                        // Each pass offsets the output of the previous pass, so rounding compounds
                        // across iterations and a negative delta shrinks step by step.
                        co.Execute(ref stepResult, stepDelta);
                        result = stepResult;
                    }

                            
                    // 清理和验证
                    result = CleanPolygons(result, 0.001);

                    // 过滤掉面积太小的结果
                    result = result.Where(p => p != null && p.Count >= 3).ToList();

                    return result;
                }
                catch (Exception)
                {
                    // On failure the caller gets the original, uncleaned and unoffset polygons.
                    return polygons;  // 出错时返回原始多边形
                }
            }

            /// <summary>
            /// 计算点到多边形边界的投影点（稳健版本）
            /// Translation: Calculate projection point of a point to the polygon boundary (robust version)
            /// </summary>
            public static Point2D ProjectionOntoRobust(List<List<IntPoint>> polygons, Point2D point)
            {
                // With no polygons the point itself is returned.
                if (polygons == null || polygons.Count == 0)
                    return point;

                Point2D bestProjection = point;
                double bestDistanceSq = double.MaxValue;
                bool foundValidPolygon = false;

                // 优先考虑包含点的多边形内部边界，确保返回的点位于外接轮廓的内部或边界上
                foreach (var polygon in polygons)
                {
                    if (polygon.Count < 3) continue;

                    // In Clipper, PointInPolygon returns 0 only for points strictly outside.
                    // Points on the boundary count as contained, and any containing path counts,
                    // hole paths included.
                    if (Clipper.PointInPolygon(new IntPoint(point.X, point.Y), polygon) == 0)
                        continue;

                    foundValidPolygon = true;

                    // 仅在多边形边上寻找投影点，不允许延长线
                    for (int i = 0; i < polygon.Count; i++)
                    {
                        var p1 = polygon[i];
                        var p2 = polygon[(i + 1) % polygon.Count];

                        var projection = ProjectToSegment(point, p1, p2);
                        var distSq = DistanceSq(point, projection);

                        // Strict less-than keeps the first edge found when two edges are equally
                        // near. For a square from 0 to 100 and the point (10,50), the nearest
                        // projection is (0,50) with a squared distance of 100.
                        if (distSq < bestDistanceSq)
                        {
                            bestDistanceSq = distSq;
                            bestProjection = projection;
                        }
                    }
                }

                // 当且仅当没有任何多边形包含该点（即点在最外树的外部）时，退回到考虑所有多边形的投影
                if (!foundValidPolygon)
                {
                    // This pass runs only when no path contains the point. It then searches every
                    // edge of every path, without the three-point filter.
                    foreach (var polygon in polygons)
                    {
                        for (int i = 0; i < polygon.Count; i++)
                        {
                            var p1 = polygon[i];
                            var p2 = polygon[(i + 1) % polygon.Count];

                            var projection = ProjectToSegment(point, p1, p2);
                            var distSq = DistanceSq(point, projection);

                            if (distSq < bestDistanceSq)
                            {
                                bestDistanceSq = distSq;
                                bestProjection = projection;
                            }
                        }
                    }
                }

                // If every path is empty, this is still the input point.
                return bestProjection;
            }
            
            /// <summary>
            /// 计算点到线段的投影
            /// </summary>
            public static Point2D ProjectToSegment(Point2D point, IntPoint segStart, IntPoint segEnd)
            {
                long dx = segEnd.X - segStart.X;
                long dy = segEnd.Y - segStart.Y;

                // Integer deltas make this the same as a zero-length segment, which projects to
                // its start point.
                if (Math.Abs(dx) < 0.001 && Math.Abs(dy) < 0.001)
                    return new Point2D(segStart.X, segStart.Y);

                // t is the position of the point along the segment, from 0 at segStart to 1 at
                // segEnd. For the segment (0,0)-(100,0) and the point (150,20), t is 1.5.
                double t = (double)((point.X - segStart.X) * dx + (point.Y - segStart.Y) * dy) / (dx * dx + dy * dy);
                // Clamping keeps the projection on the segment, so the t of 1.5 above becomes 1
                // and the result is (100,0).
                t = Math.Max(0, Math.Min(1, t));

                // The offsets are truncated toward zero, so the projection can land up to one unit
                // short of the exact foot point.
                return new Point2D(segStart.X + (long)(t * dx), segStart.Y + (long)(t * dy));
            }
            
            /// <summary>
            /// 计算距离的平方
            /// </summary>
            public static double DistanceSq(Point2D p1, Point2D p2)
            {
                long dx = p2.X - p1.X;
                long dy = p2.Y - p1.Y;
                // The squared components are summed as long and converted to double only on
                // return.
                return dx * dx + dy * dy;
            }

            /// <summary>
            /// 合并多边形列表（安全版本）
            /// </summary>
            public static List<List<IntPoint>> UnionPolygonsSafe(List<List<IntPoint>> polygons)
            {
                // Same filtering rules as UnionPolygons, applied before any Clipper call.
                if (polygons == null || polygons.Count == 0)
                    return new List<List<IntPoint>>();

                // 过滤无效多边形
                var validPolygons = polygons.Where(p => p != null && p.Count >= 3).ToList();
                if (validPolygons.Count == 0)
                    return new List<List<IntPoint>>();

                // 如果只有一个多边形，直接返回
                if (validPolygons.Count == 1)
                    return validPolygons;

                // 使用多步并集避免Clipper的问题
                var result = new List<List<IntPoint>> { validPolygons[0] };

                // The accumulated result is unioned with one new polygon at a time, so Clipper
                // only ever merges the running union with a single extra path.
                for (int i = 1; i < validPolygons.Count; i++)
                {
                    // A new list is built each step, so earlier results and the caller's list are
                    // not changed.
                    var toUnion = new List<List<IntPoint>>(result) { validPolygons[i] };
                    var unionResult = UnionPolygons(toUnion);
                    if (unionResult.Count > 0)
                        result = unionResult;
                }

                // The result is the running union. It falls back to the filtered inputs only if
                // that union ended up empty.
                return result.Count > 0 ? result : validPolygons;
            }

            /// <summary>
            /// 转换为整数（根据单位转换）
            /// </summary>
            public static long MMToMicrons(double mm) { return (long)(mm * 1000); }

            /// <summary>
            /// 转换回毫米
            /// </summary>
            public static double MicronsToMM(long microns) { return microns * 0.001; }
        }
    }
}
