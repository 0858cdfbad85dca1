/*
 * Geometry helpers for tree supports. They test branch islands against cached collision regions
 * and derive overhang offsets from layer height and a threshold angle. They also merge per-layer
 * overhang results, convert between island lists (outer contour first, then holes) and ExPolygons,
 * measure point-to-contour distances and compare islands by vertex count and centroid.
 * GetCollision and GetCollision2 share the static CollisionCache, keyed by the radius rounded up
 * to a 0.1 mm grid and by layer index; on a miss they call CalculateLayerCollision and store what
 * it returns. The key holds neither the layers nor the config, so entries are reused across calls
 * until ClearCollisionCache empties the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MSClipperLib;
using Cyrinia.Aura.Engine.Util.GeometryBasics;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        /// <summary>
        /// Returns true as soon as any branch island intersects a collision island stored under
        /// radiusIndex or radiusIndex + 1; indices absent from RegionsByIndex are skipped, so an
        /// empty cache gives false.
        /// </summary>
        private static bool IntersectsCachedIslands(LayerCollisionMap avoidanceCache, List<List<IntPoint>> branchIslands, int radiusIndex, long p_relevantOffset2)
        {
            // Checks the requested index and the one after it, so a branch is also tested against
            // the regions stored for the next radius index.
            for (int offset = 0; offset <= 1; offset++)
            {
                int tryRadiusIndex = radiusIndex + offset;

                if (!avoidanceCache.RegionsByIndex.ContainsKey(tryRadiusIndex))
                    continue;

                foreach (var collisionIsland in avoidanceCache.RegionsByIndex[tryRadiusIndex])
                {
                    // 检查这个树干是否会吸附到附近的一个根上，避免它们
                    if (GeometryUtils.DoIslandsIntersect(branchIslands, collisionIsland))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private static long ComputeOverhangOffset(int layerIndex, SupportLayerData upper, SupportLayerData lower, OverhangDetectionConfig config)
        {
            // Layers below EnforceSupportLayers get a fixed offset instead of an angle-based one:
            // for a 400 µm extrusion width, -(400*15)/100 = -60, and Math.Min keeps -60.
            if (layerIndex < config.EnforceSupportLayers) 
                return Math.Min(-(config.ExtrusionWidthMicrons * 15L) / 100L, config.ExtrusionWidthMicrons);

            // 悬垂区域！
            double thresholdTan = Math.Tan(config.ThresholdRad);

            // 检查完全悬垂支撑的特殊情况
            if (Math.Abs(thresholdTan) < 1e-10) // 阈值角度为0或负 - 完全悬垂支撑
            {
                // A near-zero tangent would make the division below blow up, so the offset goes
                // straight to the extrusion-width cap.
                return config.ExtrusionWidthMicrons; // 设置为最大可行的层间距离
            }

            // Height between the two layers, from AbsoluteZUM of upper minus lower; the offset is
            // this height divided by the tangent of the threshold angle.
            int zDist = upper.AbsoluteZUM - lower.AbsoluteZUM;
            // 计算不会支撑的最小偏移距离
            long enforcementOffset = (long)(zDist / thresholdTan);

            // Capped at the extrusion width: a 200 µm step at 45° (tan = 1) gives 200, which stays
            // under a 400 µm width, while a 600 µm step would be cut to 400.
            return Math.Min(enforcementOffset, config.ExtrusionWidthMicrons);
        }

        // 合并悬垂检测结果
        private static OverhangDetectionResult BuildOverhangResult(
            OverhangLayer[] inputs, 
            TimeSpan totalTime)
        {
            // Success is set to true unconditionally; null layers are skipped, and Secondary,
            // Tertiary and Quaternary regions feed the Normal, SharpTails and Cantilever lists in
            // input order.
            OverhangDetectionResult result = new OverhangDetectionResult
            {
                Success = true,
                ProcessingTime = totalTime
            };

            // 合并结果
            foreach (var input in inputs)
            {
                if (input == null) continue;

                // 添加各类悬垂区域
                if (input.SecondaryRegions != null)
                    result.NormalRegions.AddRange(input.SecondaryRegions);

                if (input.TertiaryRegions != null)
                    result.SharpTailsRegions.AddRange(input.TertiaryRegions);

                if (input.QuaternaryRegions != null)
                    result.CantileverRegions.AddRange(input.QuaternaryRegions);
            }

            // 设置属性
            result.Properties = new Dictionary<string, object>
            {
                ["NormalCount"] = result.NormalRegions.Count,
                ["SharpTailCount"] = result.SharpTailsRegions.Count,
                ["CantileverCount"] = result.CantileverRegions.Count
            };

            return result;
        }

        /// <summary>
        /// Each island's first polygon becomes the contour and every later non-empty polygon a
        /// hole; a null argument gives an empty collection, and islands that are null, empty or
        /// have an empty first polygon are dropped.
        /// </summary>
        public static ExPolygons IslandsToExPolygons(List<List<List<IntPoint>>> islands)
        {
            var result = new ExPolygons();

            if (islands == null) 
                return result;

            foreach (var island in islands)
            {
                if (island == null || island.Any() == false)
                    continue;

                // 外轮廓是第一个多边形
                var contour = island[0];
                if (contour == null || contour.Count <= 0)
                    continue;

                var poly = new ExPolygon(contour);

                // 添加孔 (如果有)
                if (island.Count > 0)
                {
                    // Starts at 1 because index 0 was already used as the outer contour.
                    for (int i = 1; i < island.Count; i++)
                    {
                        if (island[i] is null )
                            continue;

                        if (island[i].Count > 0)
                        poly.AddHole(island[i]);
                    }
                }

                result.Add(poly);
            }

            return result;
        }

        // 将ExPolygons转换为岛屿
        public static List<List<List<IntPoint>>> ExPolygonsToIslands(ExPolygons exPolygons)
        {
            // Inverse of IslandsToExPolygons: each ExPolygon becomes a list whose first entry is
            // its contour, followed by its non-empty holes; null or empty contours are dropped.
            var result = new List<List<List<IntPoint>>>();

            if (exPolygons == null) 
                return result;

            foreach (var poly in exPolygons)
            {
                if (poly == null || poly.contour == null) 
                    continue;

                if (poly.contour.Count <= 0)
                    continue;

                // 创建岛屿(外轮廓 + 孔)
                var island = new List<List<IntPoint>> { poly.contour };

                // 添加孔 (如果有)
                if (poly.holes != null) 
                    foreach (var hole in poly.holes)
                        if (hole != null && hole.Count > 0)
                            island.Add(hole);

                result.Add(island);
            }

            return result;
        }

        // 从点列表创建新岛屿
        private static List<List<IntPoint>> CreateSingleIsland(List<IntPoint> points)
        {
            // Copies the points into a new list, so later changes to the caller's list do not
            // reach the island; null or empty input gives an island with no polygons.
            var result = new List<List<IntPoint>>();

            if (points != null && points.Count > 0)
                result.Add(new List<IntPoint>(points));

            return result;
        }

        // 计算点到扩展多边形的最短距离
        private static double FindNearestContourDistance(IntPoint point, ExPolygons polygons)
        {
            // Takes the smallest distance from the point to any edge of any contour or hole; if
            // nothing is measured the result stays double.MaxValue.
            double minDist = double.MaxValue;

            foreach (var polygon in polygons)
            {
                if (polygon == null || polygon.contour == null)
                    continue;

                // 计算到外轮廓的距离
                double contourDist = MinDistanceToNode(point, polygon.contour);
                minDist = Math.Min(minDist, contourDist);

                // 计算到孔的距离
                if (polygon.holes != null)
                {
                    foreach (var hole in polygon.holes)
                    {
                        if (hole == null) continue;

                        var dist = MinDistanceToNode(point, hole);
                        minDist = Math.Min(minDist, dist);
                    }
                }
            }

            return minDist;
        }

        // 计算点到线段集合的最短距离
        private static double MinDistanceToNode(IntPoint p, List<IntPoint> node)
        {
            double minDist = double.MaxValue;

            // Treats the list as a closed ring: with four points, i = 3 pairs with index 0, so the
            // closing edge is measured too; an empty list returns double.MaxValue.
            for (int i = 0; i < node.Count; i++)
            {
                IntPoint p1 = node[i];
                // With one point this pairs the point with itself, which DistanceToLineSegment
                // handles as a point distance.
                IntPoint p2 = node[(i + 1) % node.Count];

                double dist = DistanceToLineSegment(p, p1, p2);
                minDist = Math.Min(minDist, dist);
            }

            return minDist;
        }

        private static double DistanceToLineSegment(IntPoint p, IntPoint p1, IntPoint p2)
        {
            // 线段向量
            long dx = p2.X - p1.X;
            long dy = p2.Y - p1.Y;

            // 如果线段本质是点
            if (dx == 0 && dy == 0)
                return DistanceBetweenPoints(p, p1);

            // 计算投影比例
            double t = ((p.X - p1.X) * dx + (p.Y - p1.Y) * dy) / (double)(dx * dx + dy * dy);

            // Clamping t keeps the nearest point on the segment: for p1 (0,0), p2 (10,0) and p
            // (15,5), t = 150/100 = 1.5 becomes 1, the projection is (10,0) and the distance is
            // √50 ≈ 7.07.
            t = Math.Max(0d, Math.Min(1d, t));

            // 计算投影点
            double projX = p1.X + t * dx;
            double projY = p1.Y + t * dy;

            // 计算距离
            double distX = p.X - projX;
            double distY = p.Y - projY;

            return Math.Sqrt(distX * distX + distY * distY);
        }

        /// <summary>
        /// Plain Euclidean distance; the differences are squared as long before the square root.
        /// </summary>
        private static double DistanceBetweenPoints(IntPoint a, IntPoint b)
        {
            long dx = a.X - b.X;
            long dy = a.Y - b.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        // 比较两个岛屿是否重合
        private static bool IsSameIsland(List<List<IntPoint>> island1,
                                        List<List<IntPoint>> island2)
        {
            // Islands count as the same only if both are non-null, have the same number of
            // polygons and the same vertex count in their outer contours, and those contours'
            // vertex averages lie less than 100 units apart; holes are compared only by count.
            if (island1 == null || island2 == null)
                return false;

            // 简单的重合检测
            if (island1.Count != island2.Count)
                return false;

            if (island1.Count > 0)
            {
                if (island1[0].Count != island2[0].Count)
                    return false;

                // 比较外轮廓
                var center1 = GetCenter(island1[0]);
                var center2 = GetCenter(island2[0]);

                // 如果中心点相差很小，认为是同一岛屿
                return DistanceBetweenPoints(center1, center2) < 100;
            }

            return false;
        }

        // 获取轮廓的中心点
        private static IntPoint GetCenter(List<IntPoint> contour)
        {
            // Averages the vertices rather than computing an area centroid; an empty or null
            // contour returns the origin.
            if (contour == null || contour.Count == 0)
                return new IntPoint(0, 0);

            long sumX = 0, sumY = 0;
            foreach (var p in contour)
            {
                sumX += p.X;
                sumY += p.Y;
            }

            // Integer division truncates, so sums of 7 and 5 over 2 vertices give (3, 2).
            return new IntPoint(sumX / contour.Count, sumY / contour.Count, 0);
        }

        // 清理碰撞缓存
        public static void ClearCollisionCache()
        {
            // Call this when the layers or config change, because cached entries are keyed only by
            // rounded radius and layer index.
            CollisionCache.Clear();
        }

        // 对碰撞区域进行量化处理
        private static long RoundUpToGrid(double radiusMM, double quantumMM = 0.1)
        {
            // Rounds up to the next multiple of the quantum: with 1234 and 100 as the micron
            // values, (1234 + 99) / 100 = 13, giving 1300, while an exact 1200 stays 1200.
            long radiusMicrons = GeometryUtils.MMToMicrons(radiusMM);
            long quantumMicrons = GeometryUtils.MMToMicrons(quantumMM);

            // 向上取整到量子值的倍数
            return ((radiusMicrons + quantumMicrons - 1) / quantumMicrons) * quantumMicrons;
        }

        /// <summary>
        /// 获取特定层的碰撞区域
        /// </summary>
        /// <param name="layers">所有支撑层数据</param>
        /// <param name="radiusMM">尖端半径(mm)</param>
        /// <param name="layerIndex">碰撞层索引</param>
        /// <param name="config">支撑结构配置</param>
        /// <returns>特定层的碰撞区域</returns>
        public static List<List<List<IntPoint>>> GetCollision(List<SupportLayerData> layers, double radiusMM, int layerIndex, TreeSupportConfig config)
        {
            // Out-of-range indices return a fresh empty list that is not cached.
            if (layerIndex < 0 || layerIndex >= layers.Count)
                return new List<List<List<IntPoint>>>();

            // 将半径量化为整数微米，用于缓存键
            long quantizedRadius = RoundUpToGrid(radiusMM);

            // 构建缓存键并检查缓存
            var key = new CollisionCacheKey(quantizedRadius, layerIndex);
            // The returned list is the cached instance itself, so a caller that modifies it
            // changes what later lookups with the same key receive.
            if (CollisionCache.TryGetValue(key, out var cachedResult))
                return cachedResult;

            // 计算碰撞区域
            var result = CalculateLayerCollision(layers, quantizedRadius, layerIndex, config);

            // 统计结果
            if (result.Count > 0)
            {
                double totalArea = 0;
                int totalPoints = 0;

                foreach (var island in result)
                {
                    totalArea += GeometryUtils.CalculateIslandNetArea(island);
                    totalPoints += island.Count;
                }
            }

            // 缓存结果
            CollisionCache[key] = result;

            // Empty results are cached as well, so a layer with no outlines is not recomputed
            // until the cache is cleared.
            return result;
        }

        // 计算特定层的碰撞区域（内部方法）
        private static List<List<List<IntPoint>>> CalculateLayerCollision(
    List<SupportLayerData> layers,
    long radiusMicrons,
    int layerIndex,
    TreeSupportConfig config)
        {
            // Grows the layer's extrudable outlines into the zone a branch of the given radius
            // must keep out of.
            if (layerIndex < 0 || layerIndex >= layers.Count)
                return new List<List<List<IntPoint>>>();

            // 获取此层的轮廓
            var currentContour = GetExtrudableOutlines(layers[layerIndex]);
            if (currentContour == null || !currentContour.Any())
                return new List<List<List<IntPoint>>>();

            // 计算碰撞距离
            long tipRadius = GeometryUtils.MMToMicrons(config.BaseRadiusMM);
            // Uses the larger of the requested radius and the base tip radius: if the XY distance
            // converts to 800 and the tip radius to 500, a radius of 1300 gives an offset of 2100.
            long collisionOffset = GeometryUtils.MMToMicrons(config.SupportXYDistanceMM) + Math.Max(radiusMicrons, tipRadius);

            List<List<List<IntPoint>>> colOnLayer;

            // 应用偏移
            try
            {
                // 外扩以创建碰撞区域
                var reverse = false;
                // These values, with reverse set to false, are passed unchanged to
                // PolygonHelper.Offset, which sets how corners and direction are handled.
                var miterDist = 10;
                colOnLayer = Cyrinia.Aura.Engine.Util.GeometryBasics.PolygonHelper.Offset(currentContour,
                    collisionOffset, miterDist, reverse);


                // 检查结果
                if (colOnLayer == null || !colOnLayer.Any())
                    return new List<List<List<IntPoint>>>();
            }
            catch (Exception)
            {
                // Any failure in the offset gives an empty result, which the GetCollision methods
                // then cache like any other.
                return new List<List<List<IntPoint>>>();
            }

            return colOnLayer;
        }

        // 计算特定层的碰撞区域
        public static List<List<List<IntPoint>>> GetCollision2(
            List<SupportLayerData> layers,
            double radiusMM,
            int layerIndex,
            TreeSupportConfig config)
        {
            // Same lookup and caching as GetCollision over the same shared cache, so both methods
            // return the same instance for a given rounded radius and layer.
            if (layerIndex < 0 || layerIndex >= layers.Count)
                return new List<List<List<IntPoint>>>();

            // 将半径量化为整数微米，用于缓存键
            long quantizedRadius = RoundUpToGrid(radiusMM);

            // 构建缓存键并检查缓存
            var key = new CollisionCacheKey(quantizedRadius, layerIndex);
            if (CollisionCache.TryGetValue(key, out var cachedResult))
                return cachedResult;

            // 计算碰撞层
            var result = CalculateLayerCollision(layers, quantizedRadius, layerIndex, config);

            // 缓存结果
            CollisionCache[key] = result;

            return result;
        }

    }

}
