/*
 * Geometry helpers that work on integer polygon points (IntPoint) and return Point2D values built
 * with Point2D.FromMicrons. They find the nearest boundary point of an island, set ring
 * orientation with Clipper, and compute centers in several ways: area-weighted shoelace centroids,
 * plain vertex means, hole-adjusted centroids of ExPolygons, area-weighted blends of several
 * ExPolygons, and bounding-box midpoints. Boundary sampling walks a closed ring at a fixed
 * spacing. Scalar helpers and Point2D vector math follow. Nothing is cached between calls, so the
 * methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using MSClipperLib;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        public static partial class GeometryUtils
        {
            // 查找岛屿上距指定点最近的点
            public static IntPoint FindClosestPointOnIsland(List<List<IntPoint>> island, Point2D point)
            {
                // A null or empty island has no boundary to search, so the query point itself is
                // returned as an IntPoint.
                if (island == null || !island.Any())
                    return new IntPoint(point.X, point.Y);

                // The query point is also the fallback result when every ring in the island is
                // skipped.
                IntPoint closestPoint = new IntPoint(point.X, point.Y);
                double minDistSq = double.MaxValue;

                foreach (var polygon in island)
                {
                    // Rings with fewer than two points have no edge, so FindClosestPointOnPolygon
                    // is never called on them.
                    if (polygon == null || polygon.Count < 2)
                        continue;

                    IntPoint p = FindClosestPointOnPolygon(polygon, point);
                    // Squared distance ranks candidates without a square root. The strict
                    // less-than keeps the first ring's point when two rings tie.
                    double distSq = DistanceSquaredIntPoint(point, p);
                    if (distSq < minDistSq)
                    {
                        minDistSq = distSq;
                        closestPoint = p;
                    }
                }

                return closestPoint;
            }


            // 确保多边形为逆时针方向
            public static List<IntPoint> EnsureCounterClockwise(List<IntPoint> polygon)
            {
                // Rings with fewer than three points have no orientation, so they are returned as
                // they are, including null.
                if (polygon == null || polygon.Count < 3)
                    return polygon;

                // 检测是否为顺时针
                if (!Clipper.Orientation(polygon))
                {
                    // 如果是顺时针，则反转
                    return ReversePolygon(polygon);
                }

                // An already counter-clockwise ring comes back as the same list instance, and only
                // a reversed ring is a new list. Callers that change the result may therefore be
                // changing their input.
                return polygon;
            }

            // 确保多边形为顺时针方向
            public static List<IntPoint> EnsureClockwise(List<IntPoint> polygon)
            {
                // Works the same way as EnsureCounterClockwise with the test inverted: short or
                // null rings pass through unchanged.
                if (polygon == null || polygon.Count < 3)
                    return polygon;

                // 检测是否为逆时针
                if (Clipper.Orientation(polygon))
                {
                    // 如果是逆时针，则反转
                    return ReversePolygon(polygon);
                }

                // As in EnsureCounterClockwise, a ring that needs no change is returned as the
                // caller's own list.
                return polygon;
            }

            // 反转多边形点的顺序
            public static List<IntPoint> ReversePolygon(List<IntPoint> polygon)
            {
                if (polygon == null)
                    return polygon;
                    
                // The points are copied first, so the caller's list keeps its order and only the
                // new list is reversed.
                var result = new List<IntPoint>(polygon);
                result.Reverse();
                return result;
            }

            /// <summary>
            /// 计算轮廓的中心点(centroid)
            /// </summary>
            /// <param name="contour">轮廓点列表</param>
            /// <returns>轮廓的中心点</returns>
            // 计算轮廓中心点
            public static Point2D CalculateCentroid(List<IntPoint> contour)
            {
                // This overload does nothing itself and passes the ring to the shoelace routine in
                // CalculatePolygonCentroid.
                return CalculatePolygonCentroid(contour);
            }

            // 计算轮廓中心点 (使用Point2D类型)
            public static Point2D CalculateCentroid(List<Point2D> contour)
            {
                // An empty or null contour maps to the origin, and a single point is its own
                // center.
                if (contour == null || contour.Count == 0)
                    return new Point2D(0, 0);
                    
                if (contour.Count == 1)
                    return contour[0];
                
                // 使用多边形中心点算法
                long sumArea = 0;
                long sumX = 0;
                long sumY = 0;
                
                // Shoelace pass: each edge's cross product is twice the signed area of the
                // triangle it forms with the origin. sumArea ends as 2A, and sumX and sumY hold
                // the edge midpoints weighted by those areas. Both windings work because the sign
                // cancels in the division below.
                for (int i = 0; i < contour.Count; i++)
                {
                    var current = contour[i];
                    var next = contour[(i + 1) % contour.Count];
                    
                    // 使用叉积计算面积
                    long cross = (long)current.X * next.Y - (long)next.X * current.Y;
                    
                    // 累加面积
                    sumArea += cross;
                    
                    // 加权坐标计算
                    sumX += ((long)current.X + next.X) * cross;
                    sumY += ((long)current.Y + next.Y) * cross;
                }
                
                // 检查面积是否为零（可能是线段）
                if (sumArea == 0)
                {
                    // 计算几何中心作为退化情况
                    long sumPosX = 0, sumPosY = 0;
                    // A zero-area input has no area centroid. Two points, collinear points or a
                    // ring that cancels itself fall back to the vertex mean, truncated by integer
                    // division.
                    foreach (var point in contour)
                    {
                        sumPosX += point.X;
                        sumPosY += point.Y;
                    }
                    return Point2D.FromMicrons(sumPosX / contour.Count, sumPosY / contour.Count);
                }
                
                // 除以6A得到中心点
                long centroidX = sumX / (3 * sumArea);
                long centroidY = sumY / (3 * sumArea);
                
                return Point2D.FromMicrons(centroidX, centroidY);
            }

            /// <summary>
            /// 计算多边形中心(centroid，或称为质心/重心)
            /// </summary>
            /// <param name="polygon">多边形点列表</param>
            /// <returns>多边形中心点</returns>
            // 计算多边形中心 用Shoelace公式
            public static Point2D CalculatePolygonCentroid(List<IntPoint> polygon)
            {
                // Same shoelace centroid as the Point2D overload, but for IntPoint rings. It also
                // handles two points explicitly with a midpoint instead of relying on the
                // zero-area fallback.
                if (polygon == null || polygon.Count == 0)
                    return new Point2D(0, 0);
                    
                if (polygon.Count == 1)
                    return new Point2D(polygon[0]);
                    
                if (polygon.Count == 2)
                {
                    // 返回两点的中点
                    return Point2D.FromMicrons(
                        (polygon[0].X + polygon[1].X) / 2,
                        (polygon[0].Y + polygon[1].Y) / 2);
                }
                
                // 使用多边形中心点算法
                long sumArea = 0;
                long sumX = 0;
                long sumY = 0;
                
                // Summed over a closed ring, sumArea is twice the signed area and sumX and sumY
                // are the edge-weighted coordinate sums. The loop wraps from the last vertex back
                // to the first through the modulo.
                for (int i = 0; i < polygon.Count; i++)
                {
                    var current = polygon[i];
                    var next = polygon[(i + 1) % polygon.Count];
                    
                    // 使用叉积计算面积
                    long cross = (long)current.X * next.Y - (long)next.X * current.Y;
                    
                    // 累加面积
                    sumArea += cross;
                    
                    // 加权坐标计算
                    sumX += ((long)current.X + next.X) * cross;
                    sumY += ((long)current.Y + next.Y) * cross;
                }
                
                // 检查面积是否为零（可能是线段）
                if (sumArea == 0)
                {
                    // 计算几何中心
                    long sumPosX = 0, sumPosY = 0;
                    // Zero signed area, for example when all points are collinear, has no area
                    // centroid, so the vertex mean is used.
                    foreach (var point in polygon)
                    {
                        sumPosX += point.X;
                        sumPosY += point.Y;
                    }
                    return Point2D.FromMicrons(sumPosX / polygon.Count, sumPosY / polygon.Count);
                }
                
                // 除以6A得到中心点
                long centroidX = sumX / (3 * sumArea);
                long centroidY = sumY / (3 * sumArea);
                
                return Point2D.FromMicrons(centroidX, centroidY);
            }

            /// <summary>
            /// 计算多边形的算术中心(简单平均点)
            /// </summary>
            /// <param name="polygon">多边形点列表</param>
            /// <returns>算术中心点</returns>
            // 计算轮廓算术中心
            public static Point2D CalculateArithmeticCenter(List<IntPoint> polygon)
            {
                // This alias passes straight through to the vertex-mean calculation.
                return CalculatePolygonArithmeticCenter(polygon);
            }

            // 计算多边形算术中心
            public static Point2D CalculatePolygonArithmeticCenter(List<IntPoint> polygon)
            {
                // Unlike the shoelace centroid, the plain vertex average is pulled toward places
                // with many vertices. For (0,0),(10,0),(10,10) it gives 20/3=6 and 10/3=3 after
                // truncation, while the area centroid is (6,3) only by coincidence of that
                // triangle.
                if (polygon == null || polygon.Count == 0)
                    return new Point2D(0, 0);
                
                long sumX = 0;
                long sumY = 0;
                
                foreach (var point in polygon)
                {
                    sumX += point.X;
                    sumY += point.Y;
                }
                
                // The sums are divided by the vertex count using integer division, so the
                // fractional part is dropped.
                return Point2D.FromMicrons(sumX / polygon.Count, sumY / polygon.Count);
            }

            /// <summary>
            /// 计算包含孔洞的多边形物体的中心点
            /// </summary>
            /// <param name="expoly">包含外轮廓和孔洞的多边形结构</param>
            /// <returns>多边形中心点</returns>
            // 计算带孔多边形中心 (使用ExPolygon结构)
            public static Point2D CalculateCentroid(ExPolygon expoly)
            {
                // An empty ExPolygon has no contour to measure, so the origin is returned.
                if (expoly == null || expoly.IsEmpty())
                    return new Point2D(0, 0);
                    
                // 计算外轮廓的中心
                Point2D outerCenter = CalculatePolygonCentroid(expoly.contour);
                // The area is taken as an absolute value, so the outer ring's winding does not
                // change the weighting.
                double outerArea = Math.Abs(CalculatePolygonArea(expoly.contour));
                
                // 如果没有孔洞，直接返回外轮廓中心
                if (expoly.holes == null || expoly.holes.Count == 0)
                    return outerCenter;
                    
                // 计算加权中心
                long sumX = (long)(outerCenter.X * outerArea);
                long sumY = (long)(outerCenter.Y * outerArea);
                double sumArea = outerArea;
                
                // 计算每个孔洞的中心，作为负权重
                foreach (var hole in expoly.holes)
                {
                    // Hole rings with fewer than three points have no area and are skipped rather
                    // than subtracted.
                    if (hole == null || hole.Count < 3)
                        continue;
                        
                    Point2D holeCenter = CalculatePolygonCentroid(hole);
                    double holeArea = Math.Abs(CalculatePolygonArea(hole));
                    
                    // 从总面积中减去孔洞区域
                    sumX -= (long)(holeCenter.X * holeArea);
                    sumY -= (long)(holeCenter.Y * holeArea);
                    sumArea -= holeArea;
                }
                
                // 如果结果为负或零，返回外轮廓中心
                if (sumArea <= 0)
                    return outerCenter;
                    
                // 返回加权平均中心
                return Point2D.FromMicrons((long)(sumX / sumArea), (long)(sumY / sumArea));
            }

            /// <summary>
            /// 计算岛屿的中心点
            /// </summary>
            /// <param name="island">封闭island数据</param>
            /// <returns>island中心点</returns>
            // 计算岛屿中心
            public static Point2D CalculateCentroid(List<List<IntPoint>> island)
            {
                // This alias forwards to CalculateIslandCenter.
                return CalculateIslandCenter(island);
            }

            // 计算岛屿中心 (使用List<List<IntPoint>>类型)
            public static Point2D CalculateIslandCenter(List<List<IntPoint>> island)
            {
                // A null or empty island returns the origin.
                if (island == null || island.Count == 0)
                    return new Point2D(0, 0);
                    
                // Only the first ring is treated as the outline, and every later ring in the
                // island, such as a hole, does not move the center.
                if (island[0] != null && island[0].Count > 0)
                {
                    // 计算外轮廓中心
                    Point2D outerCenter = CalculatePolygonCentroid(island[0]);
                    return outerCenter;
                }
                
                // A null or empty first ring also gives the origin, even if later rings have
                // points.
                return new Point2D(0, 0);
            }

            /// <summary>
            /// 计算多个ExPolygon组成的复合几何体的中心点
            /// </summary>
            /// <param name="expolygons">多个ExPolygon</param>
            /// <returns>复合几何体中心点</returns>
            // 计算多个多边形的整体中心
            public static Point2D CalculateCentroid(ExPolygons expolygons)
            {
                // Blends the hole-adjusted centroid of each ExPolygon, weighted by its outer
                // contour area (holes are not subtracted from the weight). Two equal squares
                // centered at 0 and 10000 give 5000.
                if (expolygons == null || expolygons.Count == 0)
                    return new Point2D(0, 0);
                    
                // 计算加权中心点
                long totalX = 0;
                long totalY = 0;
                double totalArea = 0;
                
                foreach (var expoly in expolygons)
                {
                    if (expoly == null || expoly.IsEmpty())
                        continue;
                        
                    // 计算每个ExPolygon的中心
                    Point2D center = CalculateCentroid(expoly);
                    
                    // 计算外轮廓面积
                    double area = Math.Abs(CalculatePolygonArea(expoly.contour));

                    // The negated test skips zero areas and also NaN, because NaN > 0 is false.
                    if (!(area > 0))
                        continue;
                    
                    // 累加加权中心
                    totalX += (long)(center.X * area);
                    totalY += (long)(center.Y * area);
                    totalArea += area;
                }
                
                // 如果总面积为零，返回第一个有效ExPolygon的中心
                if (totalArea <= 0)
                {
                    // When no ExPolygon has positive area, the shoelace centroid of the first
                    // non-empty outer contour is used. The origin is returned if there is none.
                    foreach (var expoly in expolygons)
                    {
                        if (expoly == null || expoly.IsEmpty())
                            continue;
                            
                        return CalculatePolygonCentroid(expoly.contour);
                    }
                    
                    return new Point2D(0, 0);
                }
                
                // 返回加权平均中心
                return Point2D.FromMicrons((long)(totalX / totalArea), (long)(totalY / totalArea));
            }

            /// <summary>
            /// 计算边界框的中心点
            /// </summary>
            /// <param name="bbox">边界框</param>
            /// <returns>边界框中心点</returns>
            // 计算边界框中心
            public static Point2D CalculateCentroid(BoundingBox bbox)
            {
                // A null box returns the origin. Otherwise the result is the integer midpoint of
                // its Min and Max corners, truncated toward zero.
                if (bbox == null)
                    return new Point2D(0, 0);
                    
                return Point2D.FromMicrons(
                    (bbox.Min.X + bbox.Max.X) / 2,
                    (bbox.Min.Y + bbox.Max.Y) / 2
                );
            }

            // 将多边形边界采样
            public static List<Point2D> SamplePointsOnPolygon(List<IntPoint> polygon, double spacingMM)
            {
                var result = new List<Point2D>();
                // Null input, fewer than two points, or a spacing that is not positive all give an
                // empty list.
                if (polygon == null || polygon.Count < 2 || spacingMM <= 0)
                    return result;

                long spacing = MMToMicrons(spacingMM);
                // The distance carries over across vertices, so samples stay evenly spaced along
                // the whole perimeter and not per edge.
                double accumulated = 0; // 自上个采样点起累计的距离

                // The ring is treated as closed: the last pass walks the edge from the final point
                // back to polygon[0].
                for (int i = 0; i < polygon.Count; i++)
                {
                    var p1 = polygon[i];
                    var p2 = polygon[(i + 1) % polygon.Count];
                    // The edge deltas are squared as longs before the square root is taken to get
                    // the edge length.
                    long dx = p2.X - p1.X;
                    long dy = p2.Y - p1.Y;
                    double seglen = Math.Sqrt(dx * dx + dy * dy);
                    // Zero-length edges from repeated points are skipped, which also avoids
                    // dividing by a zero length in t.
                    if (seglen < 1e-9) // 忽略长度过小的线段
                        continue;

                    accumulated += seglen;
                    // Each time the carried distance reaches one spacing, a point is placed that
                    // far back from p2 along this edge. With spacing 1000 and a first edge of
                    // 2500, t=1500/2500=0.6 puts a point at 1000 from p1. Then t=500/2500=0.2 puts
                    // one at 2000, and 500 carries to the next edge. polygon[0] itself is only
                    // emitted when the perimeter is an exact multiple of the spacing.
                    while (accumulated >= spacing)
                    {
                        double t = (accumulated - spacing) / seglen;
                        long px = (long)(p2.X - t * dx);
                        long py = (long)(p2.Y - t * dy);
                        result.Add(Point2D.FromMicrons(px, py));
                        accumulated -= spacing;
                    }
                }

                return result;
            }

            /// <summary>
            /// 线性插值
            /// </summary>
            /// <param name="a">起始值</param>
            /// <param name="b">终止值</param>
            /// <param name="t">插值因子(0-1)</param>
            /// <returns>插值结果</returns>
            // 线性插值
            public static double Lerp(double a, double b, double t)
            {
                // t is not clamped, so values outside 0..1 extrapolate beyond a or b.
                return a + (b - a) * t;
            }
            
            /// <summary>
            /// 将值限制在指定范围内
            /// </summary>
            /// <param name="value">输入值</param>
            /// <param name="min">最小值</param>
            /// <param name="max">最大值</param>
            /// <returns>限制后的值</returns>
            // 将值限制在指定范围内
            public static double Clamp(double value, double min, double max)
            {
                // The bounds are inclusive, and a value equal to min or max is returned unchanged.
                if (value < min) return min;
                if (value > max) return max;
                return value;
            }
            
            /// <summary>
            /// 将长整型值限制在指定范围内
            /// </summary>
            /// <param name="value">输入值</param>
            /// <param name="min">最小值</param>
            /// <param name="max">最大值</param>
            /// <returns>限制后的值</returns>
            // 将长整型值限制在指定范围内
            public static long Clamp(long value, long min, long max)
            {
                // Long version of the same inclusive clamp, with no conversion to double.
                if (value < min) return min;
                if (value > max) return max;
                return value;
            }

            /// <summary>
            /// 判断两个浮点数是否足够接近
            /// </summary>
            /// <param name="a">第一个值</param>
            /// <param name="b">第二个值</param>
            /// <param name="epsilon">误差容限</param>
            /// <returns>是否足够接近</returns>
            public static bool NearlyEqual(double a, double b, double epsilon = 1e-9)
            {
                // The tolerance is absolute and the comparison strict, so a difference exactly
                // equal to epsilon counts as not equal.
                return Math.Abs(a - b) < epsilon;
            }


            #region 向量计算

            /// <summary>
            /// 计算向量点积（内积）
            /// </summary>
            /// <param name="v1">第一个向量</param>
            /// <param name="v2">第二个向量</param>
            /// <returns>点积结果</returns>
            // 向量点积
            public static long DotProduct(Point2D v1, Point2D v2)
            {
                // The components are multiplied in Point2D's raw X/Y units, so the result is in
                // squared units and is not normalized.
                return v1.X * v2.X + v1.Y * v2.Y;
            }

            /// <summary>
            /// 计算向量叉积（外积）
            /// </summary>
            /// <param name="v1">第一个向量</param>
            /// <param name="v2">第二个向量</param>
            /// <returns>叉积结果（表示v1到v2旋转一个标量）</returns>
            // 向量叉积
            public static long CrossProduct(Point2D v1, Point2D v2)
            {
                // The result is the z-component of the 3D cross product. It is positive when v2
                // lies counter-clockwise of v1 in a y-up frame, negative for clockwise and zero
                // when they are parallel.
                return v1.X * v2.Y - v1.Y * v2.X;
            }

            /// <summary>
            /// 向量归一化
            /// </summary>
            /// <param name="vector">需要归一化的向量</param>
            /// <returns>归一化后的单位向量</returns>
            // 归一化向量
            public static Point2D Normalize(Point2D vector)
            {
                // A near-zero length returns the zero vector instead of dividing by zero.
                // Otherwise the XMM/YMM components are divided by the length from Distance.
                double length = Distance(vector);
                if (length < 1e-9)
                    return new Point2D(0, 0);

                return new Point2D(
                    vector.XMM / length,
                    vector.YMM / length);
            }

            /// <summary>
            /// 计算向量长度
            /// </summary>
            /// <param name="vector">向量</param>
            /// <returns>向量长度</returns>
            // 计算向量长度
            public static double VectorLength(Point2D vector)
            {
                // The squares are summed in long arithmetic before the conversion to double for
                // the square root, so the result is in raw X/Y units.
                return Math.Sqrt((double)(vector.X * vector.X + vector.Y * vector.Y));
            }

            /// <summary>
            /// 计算两点构成的向量
            /// </summary>
            /// <param name="from">起点</param>
            /// <param name="to">终点</param>
            /// <returns>向量</returns>
            // 计算两点形成的向量
            public static Point2D Vector(Point2D from, Point2D to)
            {
                // The result is the displacement from the first point to the second, computed with
                // Point2D subtraction.
                return to - from;
            }

            /// <summary>
            /// 计算从一点指向另一点的向量角度
            /// </summary>
            /// <param name="p1">起点</param>
            /// <param name="p2">终点</param>
            /// <returns>角度(弧度)，范围-π到π</returns>
            // 计算向量角度
            public static double CalculateAngle(Point2D p1, Point2D p2)
            {
                // The angle is measured from the +X axis with Atan2, so all four quadrants are
                // kept. For example, going from (0,0) to (0,5) gives π/2, and going to (−5,0)
                // gives π.
                return Math.Atan2((double)(p2.Y - p1.Y), (double)(p2.X - p1.X));
            }

            /// <summary>
            /// 计算两个向量之间的夹角
            /// </summary>
            /// <param name="v1">第一个向量</param>
            /// <param name="v2">第二个向量</param>
            /// <returns>夹角(弧度)，范围0到π</returns>
            // 计算两向量夹角
            public static double AngleBetween(Point2D v1, Point2D v2)
            {
                // The angle comes from cos θ = dot / (|v1|·|v2|). For (1,0) and (0,1) the dot
                // product is 0, so the result is π/2.
                long dot = DotProduct(v1, v2);
                double len1 = VectorLength(v1);
                double len2 = VectorLength(v2);
                
                // A zero-length vector has no direction, so 0 is returned instead of dividing by
                // zero.
                if (len1 < 1e-9 || len2 < 1e-9)
                    return 0;
                    
                // Rounding can push the ratio just past ±1, where Acos returns NaN, so it is
                // clamped to [−1, 1] first.
                return Math.Acos(Clamp(dot / (len1 * len2), -1.0, 1.0));
            }
            #endregion

            #region 几何工具
            /// <summary>
            /// 计算多边形信息（面积、周长、边界）
            /// </summary>
            /// <param name="polygon">多边形点列表</param>
            /// <param name="name">名称标记</param>
            public static void PrintPolygonInfo(List<IntPoint> polygon, string name = "Polygon")
            {
                // A null polygon returns before any of the area, perimeter or bounds calculations
                // run.
                if (polygon == null)
                {
                    return;
                }

                double areaMM = CalculatePolygonAreaMM(polygon);
                double perimeter = CalculatePerimeter(polygon);
                var bounds = GetBounds(polygon);
            }
            #endregion
        }
    }
}
