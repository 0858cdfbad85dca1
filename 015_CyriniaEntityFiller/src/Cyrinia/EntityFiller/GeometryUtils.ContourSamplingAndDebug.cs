/*
 * Geometry helpers for integer-coordinate contours and islands (lists of IntPoint lists), with
 * distances given in millimetres and converted by MMToMicrons and MicronsToMM. The helpers cover
 * debug printing, named stopwatches, cleanup and orientation of polygons, finding a point by arc
 * length along a closed contour, even sampling, nearest-point and gap queries, and Clipper
 * offsetting. Sampling runs from SamplePointsOnContour through InterpolateOnContourByRatio to the
 * three-argument InterpolateOnContour. Gap queries run from FindClosestDistance through
 * FindClosestPoint to FindClosestPointOnPolygon. ShrinkIsland and ExpandIsland both reach
 * ClipperOffset through IslandOffset, and expansion adds a union step. The timers share the
 * StopwatchByName dictionary keyed by name.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using MSClipperLib;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.EntityFiller.MicroLayer;
using NLog;
using Unity;
using ClipperException = MSClipperLib.ClipperException;

namespace Cyrinia.EntityFiller
{
    /// <summary>
    /// Support结构生成的核心类
    /// 包含所有几何计算和Support处理的功能
    /// </summary>
    public static partial class SupportHelper
    {
        /// <summary>
        /// 几何工具类
        /// </summary>
        public static partial class GeometryUtils
        {
            #region 基础几何计算函数

            /// <summary>
            /// 打印岛屿调试信息
            /// </summary>
            /// <param name="island">岛屿数据</param>
            /// <param name="name">岛屿名称</param>
            public static void PrintIslandInfo(List<List<IntPoint>> island, string name = "Island")
            {
                if (island == null)
                {
                    return;
                }
                            
                // Each contour is printed under a suffixed name, so contour 2 of the default name
                // is labelled "Island_Contour_2".
                for (int i = 0; i < island.Count; i++)
                {
                    var contour = island[i];
                    string contourName = $"{name}_Contour_{i}";
                    
                    // 复用PrintPolygonInfo函数
                    PrintPolygonInfo(contour, contourName);
                }
            }
            
            /// <summary>
            /// 打印ExPolygons结构调试信息
            /// </summary>
            /// <param name="expolygons">ExPolygons数据</param>
            /// <param name="name">结构名称</param>
            public static void PrintExPolygonsInfo(ExPolygons expolygons, string name = "ExPolygons")
            {
                if (expolygons == null)
                {
                    return;
                }
                            
                for (int i = 0; i < expolygons.Count; i++)
                {
                    var expolygon = expolygons[i];
                }
            }
            /// <summary>
            /// 开始计时器
            /// </summary>
            /// <param name="name">计时器名称</param>
            public static void StartTimer(string name)
            {
                // The stopwatch is created the first time a name is used, and it is reused after
                // that.
                if (!StopwatchByName.ContainsKey(name))
                {
                    StopwatchByName[name] = new Stopwatch();
                }
                // Restart sets elapsed time back to zero, so each Start/Stop pair measures one
                // span and does not add to the previous one.
                StopwatchByName[name].Restart();
            }

            /// <summary>
            /// 停止计时器
            /// </summary>
            /// <param name="name">计时器名称</param>
            public static void StopTimer(string name)
            {
                // Stopping a name that was never started does nothing, and it throws no error.
                if (StopwatchByName.ContainsKey(name))
                {
                    StopwatchByName[name].Stop();
                }
            }

            /// <summary>
            /// 获取计时器时间
            /// </summary>
            /// <param name="name">计时器名称</param>
            /// <returns>执行时间（毫秒）</returns>
            public static long GetTimerMs(string name)
            {
                // An unknown name reads as 0 ms. A running timer reports the time elapsed so far,
                // because it is read without being stopped.
                return StopwatchByName.ContainsKey(name) ? StopwatchByName[name].ElapsedMilliseconds : 0;
            }

            /// <summary>
            /// 验证并修复多边形
            /// </summary>
            /// <param name="polygon">输入多边形</param>
            /// <param name="ensureCCW">确保逆时针方向</param>
            /// <returns>修复后的多边形</returns>
            public static List<IntPoint> ValidateAndFixPolygon(List<IntPoint> polygon, bool ensureCCW = true)
            {
                // Degenerate input gives an empty list rather than null, so callers only need to
                // check Count.
                if (polygon == null || polygon.Count < 3)
                {
                    return new List<IntPoint>();
                }

                // 清理重复和共线点
                var cleaned = CleanPolygon(polygon, 0.01);
                
                // Cleaning can merge duplicate or collinear vertices, so a polygon that had three
                // points on entry can fall below three here and must be checked again.
                if (cleaned.Count < 3)
                {
                    return new List<IntPoint>();
                }

                // 确保正确的方向
                if (ensureCCW)
                {
                    // The orientation step runs after cleaning, so it works on the reduced vertex
                    // set.
                    cleaned = EnsureCounterClockwise(cleaned);
                }

                return cleaned;
            }

            /// <summary>
            /// 验证并修复多个多边形
            /// </summary>
            /// <param name="polygons">输入多边形集合</param>
            /// <param name="ensureCCW">确保逆时针方向</param>
            /// <returns>修复后的多边形集合</returns>
            public static List<List<IntPoint>> ValidateAndFixPolygons(List<List<IntPoint>> polygons, bool ensureCCW = true)
            {
                if (polygons == null)
                {
                    return new List<List<IntPoint>>();
                }

                var result = new List<List<IntPoint>>();
                
                // Each polygon is fixed on its own, and any that collapse are dropped. The output
                // can be shorter than the input, so its indexes need not match the input's.
                foreach (var polygon in polygons)
                {
                    var fixedPolygon = ValidateAndFixPolygon(polygon, ensureCCW);
                    if (fixedPolygon.Count >= 3)
                    {
                        result.Add(fixedPolygon);
                    }
                }

                return result;
            }

            /// <summary>
            /// 在轮廓上插值点（按距离）
            /// </summary>
            /// <param name="contour">轮廓</param>
            /// <param name="distanceMM">距离（毫米）</param>
            /// <returns>插值点</returns>
            public static Point2D InterpolateOnContour(List<IntPoint> contour, double distanceMM)
            {
                // Called with two arguments, C# binds to this overload rather than the one with
                // the optional bool, because this one needs no default filled in.
                if (contour == null || contour.Count < 2)
                {
                    return new Point2D(0, 0);
                }

                double distanceMicrons = MMToMicrons(distanceMM);
                
                // 计算总长度
                double totalLength = 0;
                // The sum includes the closing segment from the last vertex back to the first, so
                // the contour is treated as closed.
                for (int i = 0; i < contour.Count; i++)
                {
                    var current = contour[i];
                    var next = contour[(i + 1) % contour.Count];
                    totalLength += Math.Sqrt(Math.Pow(next.X - current.X, 2) + Math.Pow(next.Y - current.Y, 2));
                }

                // This is reached only when every vertex is the same point, and it returns that
                // point.
                if (totalLength <= 0)
                {
                    return new Point2D(contour[0].X, contour[0].Y);
                }

                // 处理超出范围的情况（取模）
                distanceMicrons = distanceMicrons % totalLength;
                if (distanceMicrons < 0)
                {
                    distanceMicrons += totalLength;
                }

                double accumulatedLength = 0;
                for (int i = 0; i < contour.Count; i++)
                {
                    var current = contour[i];
                    var next = contour[(i + 1) % contour.Count];
                    double segmentLength = Math.Sqrt(Math.Pow(next.X - current.X, 2) + Math.Pow(next.Y - current.Y, 2));

                    // Zero-length segments are skipped so that t is never computed by dividing by
                    // zero.
                    if (segmentLength < 1e-6)
                    {
                        continue;
                    }

                    // The first segment whose end reaches the target holds the point. For example,
                    // with 4000 accumulated, a 2000-long segment and a target of 5000, t is 0.5
                    // and the result is the segment midpoint.
                    if (accumulatedLength + segmentLength >= distanceMicrons)
                    {
                        // 在这个线段上插值
                        double t = (distanceMicrons - accumulatedLength) / segmentLength;
                        double x = current.X + t * (next.X - current.X);
                        double y = current.Y + t * (next.Y - current.Y);
                        
                        // The coordinates are rounded to the nearest integer here, whereas the
                        // other overload truncates.
                        return new Point2D((long)Math.Round(x), (long)Math.Round(y));
                    }

                    accumulatedLength += segmentLength;
                }

                // 回到起始点
                return new Point2D(contour[0].X, contour[0].Y);
            }
            
            /// <summary>
            /// 在轮廓上插值点（按距离，支持从指定方向开始）
            /// </summary>
            /// <param name="contour">轮廓</param>
            /// <param name="distance">距离（毫米）</param>
            /// <param name="startFromBeginning">是否从轮廓开头开始计算距离</param>
            /// <returns>插值点</returns>
            public static Point2D InterpolateOnContour(List<IntPoint> contour, double distance, bool startFromBeginning = true)
            {
                if (contour == null || contour.Count < 2)
                {
                    return new Point2D(0, 0);
                }

                // The distance is not wrapped, so a target beyond the perimeter falls through to
                // the fallback below instead of looping round.
                long distanceMicrons = MMToMicrons(distance);
                
                double accumulated = 0;
                // In reverse mode the walk starts at the last vertex and moves toward lower
                // indexes, and the first step runs along the segment from the last vertex to the
                // one before it.
                int startIndex = startFromBeginning ? 0 : contour.Count - 1;
                int direction = startFromBeginning ? 1 : -1;
                
                for (int step = 0; step < contour.Count; step++)
                {
                    // Adding Count before the modulo keeps the index non-negative when direction
                    // is -1.
                    int currentIdx = (startIndex + step * direction + contour.Count) % contour.Count;
                    var current = contour[currentIdx];
                    
                    // In forward mode, the last step goes from the last vertex to index 0, so the
                    // closing segment is walked as well.
                    int nextIdx = (currentIdx + direction + contour.Count) % contour.Count;
                    var next = contour[nextIdx];
                    
                    // 计算线段长度
                    double segmentLength = Math.Sqrt(
                        (next.X - current.X) * (next.X - current.X) + 
                        (next.Y - current.Y) * (next.Y - current.Y)
                    );

                    // Degenerate segments are skipped here for the same reason as in the other
                    // overload, to avoid dividing by zero when ratio is computed.
                    if (segmentLength < 1e-6)
                    {
                        continue;
                    }

                    // 如果线段长度超过距离，在线段内插值
                    if (accumulated + segmentLength >= distanceMicrons)
                    {
                        // Ratio is the fraction of this segment still to cover. For example, 3000
                        // accumulated, a segment of 4000 and a target of 5000 give a ratio of 0.5.
                        double ratio = (distanceMicrons - accumulated) / segmentLength;
                        
                        // The casts truncate toward zero instead of rounding, and the result is
                        // built with Point2D.FromMicrons rather than the plain constructor.
                        long x = (long)(current.X + ratio * (next.X - current.X));
                        long y = (long)(current.Y + ratio * (next.Y - current.Y));
                        
                        return Point2D.FromMicrons(x, y);
                    }
                    
                    accumulated += segmentLength;
                }

                // 如果距离超过轮廓总长度，返回最后一个点
                return new Point2D(contour[contour.Count - 1]);
            }

            /// <summary>
            /// 在轮廓上插值点（按比例）
            /// </summary>
            /// <param name="contour">轮廓</param>
            /// <param name="ratio">比例 [0,1]</param>
            /// <returns>插值点</returns>
            public static Point2D InterpolateOnContourByRatio(List<IntPoint> contour, double ratio)
            {
                if (contour == null || contour.Count < 2)
                {
                    return new Point2D(0, 0);
                }

                // 限制比例范围
                ratio = Clamp(ratio, 0.0, 1.0);

                // 计算轮廓总长度
                double totalLength = 0;
                for (int i = 0; i < contour.Count; i++)
                {
                    var current = contour[i];
                    var next = contour[(i + 1) % contour.Count];
                    // The total includes the closing segment, so a ratio of 1.0 targets the end of
                    // that segment, which is the first vertex again, unless conversion rounding
                    // pushes it to the fallback.
                    totalLength += Math.Sqrt((next.X - current.X) * (next.X - current.X) + 
                                           (next.Y - current.Y) * (next.Y - current.Y));
                }

                // 目标距离
                double targetDistance = totalLength * ratio;
                
                // 转换为距离并插值
                double distanceMM = MicronsToMM((long)targetDistance);
                // The explicit true selects the three-argument overload, which walks forward and
                // does not wrap.
                return InterpolateOnContour(contour, distanceMM, true);
            }

            /// <summary>
            /// 在轮廓上采样多个点
            /// </summary>
            /// <param name="contour">轮廓</param>
            /// <param name="count">采样点数</param>
            /// <returns>采样点列表</returns>
            public static List<Point2D> SamplePointsOnContour(List<IntPoint> contour, int count)
            {
                var points = new List<Point2D>();
                
                if (contour == null || contour.Count < 2 || count <= 0)
                {
                    return points;
                }

                // Ratios are i/count, so 1.0 is never reached and the start point is not repeated.
                // For example, count 4 samples at 0, 0.25, 0.5 and 0.75 of the perimeter. Each
                // call measures the perimeter again, so the cost grows with count times the vertex
                // count.
                for (int i = 0; i < count; i++)
                {
                    double ratio = (double)i / count;
                    var point = InterpolateOnContourByRatio(contour, ratio);
                    points.Add(point);
                }

                return points;
            }

            /// <summary>
            /// 找到多边形上最近的点
            /// </summary>
            /// <param name="polygon">多边形</param>
            /// <param name="point">参考点</param>
            /// <returns>最近的点</returns>
            public static Point2D FindClosestPoint(List<IntPoint> polygon, Point2D point)
            {
                // An empty or null polygon returns the query point unchanged, which callers see as
                // a distance of zero.
                if (polygon == null || polygon.Count == 0)
                {
                    return point;
                }

                return new Point2D(FindClosestPointOnPolygon(polygon, point));
            }

            /// <summary>
            /// 找到岛屿上最近的点
            /// </summary>
            /// <param name="island">岛屿</param>
            /// <param name="point">参考点</param>
            /// <returns>最近的点</returns>
            public static Point2D FindClosestPoint(List<List<IntPoint>> island, Point2D point)
            {
                // As with a single polygon, a null or empty island returns the query point itself.
                if (island == null || island.Count == 0)
                {
                    return point;
                }

                return new Point2D(FindClosestPointOnIsland(island, point));
            }

            /// <summary>
            /// 找到ExPolygons上最近的点
            /// </summary>
            /// <param name="expolygons">ExPolygons容器</param>
            /// <param name="point">参考点</param>
            /// <returns>最近的点</returns>
            public static Point2D FindClosestPoint(ExPolygons expolygons, Point2D point)
            {
                if (expolygons == null || expolygons.Count == 0)
                {
                    return point;
                }

                Point2D closestPoint = point;
                double minDistanceSquared = double.MaxValue;

                foreach (var expolygon in expolygons)
                {
                    // Null and empty entries are skipped, and if every entry is skipped the query
                    // point itself is returned.
                    if (expolygon != null && !expolygon.IsEmpty())
                    {
                        // 在外轮廓上查找最近点
                        var candidate = FindClosestPoint(expolygon.contour, point);
                        
                        // 比较距离的平方
                        double distanceSquared = DistanceSquared(point,candidate);
                        
                        if (distanceSquared < minDistanceSquared)
                        {
                            minDistanceSquared = distanceSquared;
                            closestPoint = candidate;
                        }

                    }
                }

                return closestPoint;
            }

            /// <summary>
            /// 计算两个多边形之间的最小距离
            /// </summary>
            /// <param name="polygon1">多边形1</param>
            /// <param name="polygon2">多边形2</param>
            /// <returns>最小距离</returns>
            public static double FindClosestDistance(List<IntPoint> polygon1, List<IntPoint> polygon2)
            {
                // An empty or null input returns double.MaxValue as raw, not converted to
                // millimetres.
                if (polygon1 == null || polygon2 == null || polygon1.Count == 0 || polygon2.Count == 0)
                {
                    return double.MaxValue;
                }

                double minDistance = double.MaxValue;

                // Both directions are checked, because the nearest approach may run from a vertex
                // of either polygon to an edge of the other. One pass alone would miss the case
                // where only the second polygon's vertex is the closest.
                foreach (var point in polygon1)
                {
                    var closestOnPolygon2 = FindClosestPoint(polygon2, new Point2D(point));
                    double distance = Distance(new Point2D(point), closestOnPolygon2);
                    minDistance = Math.Min(minDistance, distance);
                }

                foreach (var point in polygon2)
                {
                    var closestOnPolygon1 = FindClosestPoint(polygon1, new Point2D(point));
                    double distance = Distance(new Point2D(point), closestOnPolygon1);
                    minDistance = Math.Min(minDistance, distance);
                }

                // The minimum is truncated to a long before MicronsToMM, so any fractional part is
                // lost before the conversion.
                return MicronsToMM((long)minDistance);
            }

            #endregion

            #region 几何内核操作函数

            /// <summary>
            /// 多边形偏移操作
            /// </summary>
            /// <param name="island">输入岛屿</param>
            /// <param name="delta">偏移距离（毫米）</param>
            /// <param name="joinType">连接类型</param>
            /// <param name="miterLimit">斜接限制</param>
            /// <returns>偏移后的岛屿</returns>
            public static List<List<IntPoint>> IslandOffset(List<List<IntPoint>> island, double delta, JoinType joinType = JoinType.jtSquare, double miterLimit = 2.0)
            {
                if (island == null || island.Count == 0)
                {
                    return new List<List<IntPoint>>();
                }
                
                
                try
                {
                    // The constructor sets a default miter limit of 2.0 and arc tolerance of 0.25,
                    // and one of these is overwritten just below according to the join type.
                    var clipperOffset = new ClipperOffset(2.0, 0.25);
                    // For round joins the miterLimit argument is used as the ArcTolerance, and for
                    // other joins it sets MiterLimit, so one parameter serves both roles.
                    if (joinType == JoinType.jtRound)
                    {
                        clipperOffset.ArcTolerance = miterLimit;
                    }
                    else
                    {
                        clipperOffset.MiterLimit = miterLimit;
                    }
                    
                    // The paths are offset as closed polygons, so Clipper treats hole orientation
                    // as part of the island.
                    clipperOffset.AddPaths(island, joinType, EndType.etClosedPolygon);
                    
                    var result = new List<List<IntPoint>>();
                    
                    // The millimetre delta is converted before Execute. A negative value erodes
                    // the island, and a positive value grows it.
                    clipperOffset.Execute(ref result, MMToMicrons(delta));
                    
                    // 过滤空结果
                    return result.Where(poly => poly != null && poly.Count >= 3).ToList();
                }
                catch (Exception)
                {
                    // 如果偏移失败，返回空结果
                    return new List<List<IntPoint>>();
                }
            }

            /// <summary>
            /// 启用合并的岛屿偏移操作
            /// 当delta>0时强制合并结果，适用于膨胀操作
            /// </summary>
            /// <param name="island">输入岛屿</param>
            /// <param name="delta">偏移距离（毫米）</param>
            /// <param name="joinType">连接类型</param>
            /// <param name="miterLimit">斜接限制</param>
            /// <returns>偏移后的岛屿（合并的）</returns>
            public static List<List<IntPoint>> IslandOffsetWithUnion(List<List<IntPoint>> island, double delta, JoinType joinType = JoinType.jtSquare, double miterLimit = 2.0)
            {
                if (island == null || island.Count == 0)
                {
                    return new List<List<IntPoint>>();
                }

                // An empty result from the offset, including one caused by a swallowed exception,
                // also returns an empty list here.
                var result = IslandOffset(island, delta, joinType, miterLimit);
                
                if (result == null || result.Count == 0)
                {
                    return new List<List<IntPoint>>();
                }
                
                // 如果是膨胀操作(delta>0)，强制执行合并以避免重叠问题
                if (delta > 0 && result.Count > 1)
                {
                    return UnionPolygons(result);
                }
                
                return result;
            }

            /// <summary>
            /// 内缩岛屿（核心的内缩算法）
            /// </summary>
            /// <param name="island">输入岛屿</param>
            /// <param name="shrinkDistance">内缩距离（毫米）</param>
            /// <returns>内缩后的岛屿</returns>
            public static List<List<IntPoint>> ShrinkIsland(List<List<IntPoint>> island, double shrinkDistance)
            {
                if (island == null || island.Count == 0)
                {
                    return new List<List<IntPoint>>();
                }

                // Math.Abs forces a shrink whatever the sign passed in, so 1.5 and -1.5 both
                // shrink by 1.5 mm. Round joins are used, with 2.0 passed as the arc tolerance.
                return IslandOffset(island, -Math.Abs(shrinkDistance), JoinType.jtRound, 2.0);
            }
            
            // 基础数学辅助函数
            public static long SQ(long value) => value * value;
            /// <summary>
            /// These square a value. The long overload keeps squared coordinate differences in
            /// integer arithmetic.
            /// </summary>
            public static double SQ(double value) => value * value;
            /// <summary>
            /// 膨胀岛屿（核心的膨胀算法）
            /// </summary>
            /// <param name="island">输入岛屿</param>
            /// <param name="expandDistance">膨胀距离（毫米）</param>
            /// <returns>膨胀后的岛屿</returns>
            public static List<List<IntPoint>> ExpandIsland(List<List<IntPoint>> island, double expandDistance)
            {
                if (island == null || island.Count == 0)
                {
                    return new List<List<IntPoint>>();
                }

                // Math.Abs forces growth whatever the sign passed in, and going through
                // IslandOffsetWithUnion merges any pieces that come to overlap after growing.
                return IslandOffsetWithUnion(island, Math.Abs(expandDistance), JoinType.jtRound, 2.0);
            }

            #endregion
        }
    }
}
