/*
 * Finds overhanging areas of a sliced layer by comparing its extrudable outlines with the outlines
 * of the layer below, and records them as OverhangRegion entries. CollectOverhangRegions subtracts
 * the lower layer from the current one, both as is and grown by an offset, then applies enforcer
 * and blocker regions. It splits the result into islands and adds each kept island to both the
 * layer's NormalRegions and the result's SecondaryRegions, then re-tests those regions with
 * IsCantileverWithDistanceCheck and copies each match as a Cantilever entry. The point tests rest
 * on an even-odd ray-cast inside test and a point-to-segment distance, which IsPointSupported and
 * DistanceToLayer combine. AddSharpTailRegions separately flags small outlines as critical
 * sharp-tail regions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using MSClipperLib;

namespace Cyrinia.EntityFiller
{
    /// <summary>
    /// 支撑辅助类 - 支撑检测相关的公共算法
    /// </summary>
    public static partial class SupportHelper
    {
        /// <summary>
        /// 详细的支撑检测
        /// </summary>
        /// <param name="currentLayer">当前层</param>
        /// <param name="lowerLayer">下层</param>
        /// <param name="result">支撑结果</param>
        /// <param name="offsetMicrons">偏移量</param>
        /// <param name="config">配置</param>
        /// <param name="layerIndex">层索引</param>
        private static void CollectOverhangRegions(
            SupportLayerData currentLayer,
            SupportLayerData lowerLayer,
            OverhangLayer result,
            long offsetMicrons,
            OverhangDetectionConfig config,
            int layerIndex)
        {
            // Any exception ends the pass silently, including the ArgumentNullException LINQ's Any
            // throws on a null SupportBlocker or SupportEnforcer; regions already added to the
            // layer and result lists stay there.
            try
            {
                // An empty current layer yields nothing, and a lower layer with null outlines also
                // returns early, so a layer with nothing recorded below it gets no regions here.
                if (currentLayer?.ExtrudableOutlines == null || !currentLayer.ExtrudableOutlines.Any() ||
                    lowerLayer?.ExtrudableOutlines == null)
                    return;

                // 处理支撑阻挡区 / Process support blocker regions
                var supportBlockerRegions = currentLayer.SupportBlocker;

                // 计算悬空区域 / Calculate overhang areas
                var currentOutline = currentLayer.ExtrudableOutlines;
                var lowerOutline = lowerLayer.ExtrudableOutlines;
                // Grows the lower layer outward by offsetMicrons, so the area that counts as
                // overhang shrinks by that margin around every lower edge.
                var lowerOuterOffset = PolygonHelper.Offset(lowerOutline, offsetMicrons, 10, false);

                // outerOverhang is every part of the current layer not directly above the lower
                // layer, with no margin; it is only used when enforcers exist.
                var outerOverhang = PolygonHelper.Difference2(currentOutline, lowerOutline, true);
                // areaOverhangRaw keeps only what lies beyond the margin; with a 400-micron
                // offset, a ledge reaching 300 microns past the lower edge vanishes here.
                var areaOverhangRaw = PolygonHelper.Difference2(currentOutline, lowerOuterOffset, true);

                // 应用悬空探测器过滤 / Apply overhang detector filtering
                if (currentLayer.SupportEnforcer.Any())
                {
                    // Enforced areas count even inside the margin: the marginless overhang is cut
                    // down to the enforcer regions and then merged back into the raw overhang.
                    outerOverhang = PolygonHelper.Intersect(outerOverhang, currentLayer.SupportEnforcer);
                    areaOverhangRaw = PolygonHelper.UnionPoly(outerOverhang, areaOverhangRaw, true);
                }

                // 处理支撑阻挡区过滤 / Process support blocker filtering
                if (supportBlockerRegions.Any())
                {
                    // Blockers are subtracted last, so they also remove enforced overhang that
                    // overlaps them.
                    areaOverhangRaw = PolygonHelper.Difference2(areaOverhangRaw, supportBlockerRegions, true);
                }

                // Splits the polygon set into islands, each an outer contour with its own holes,
                // so each becomes a separate region.
                var overhangByIslands = IslandsToExPolygons(areaOverhangRaw);

                foreach (var overhangRegion in overhangByIslands)
                {
                    // Each island contour is wrapped into the nested path form that OverhangRegion
                    // stores; an island with a null bounding box is dropped.
                    if (overhangRegion?.contour == null || overhangRegion.contour.Count == 0)
                        continue;

                    // 转换为3D路径 / Convert to 3D paths
                    var shape3D = CreateSingleIsland(overhangRegion.contour);
                    var boundingBox = GeometryUtils.CalculateBoundingBox(shape3D);

                    if (boundingBox == null)
                        continue;

                    var area = GeometryUtils.CalculateAreaWithHoles(
                        overhangRegion.contour,
                        overhangRegion.holes
                    );

                    // Islands whose area, holes removed, is at most 0.0001 are dropped as slivers.
                    if (area <= 0.0001) continue;

                    var holes3D = new List<List<List<IntPoint>>>();
                    if (overhangRegion.holes != null)
                    {
                        foreach (var hole in overhangRegion.holes)
                        {
                            var hole3D = CreateSingleIsland(hole);
                            holes3D.Add(hole3D);
                        }
                    }

                    // RequiresSupport is true once the area reaches a tenth of
                    // AreaThreshWellSupported; a threshold of 5 gives a cutoff of 0.5. AreaMM is
                    // left unset on this entry.
                    var region = new OverhangRegion(layerIndex, shape3D, holes3D, OverhangType.Normal)
                    {
                        Bounds = boundingBox,
                        RequiresSupport = area >= config.AreaThreshWellSupported * 0.1,
                        IsCritical = false
                    };

                    // The same region object goes into both lists.
                    currentLayer.NormalRegions.Add(region);
                    result.SecondaryRegions.Add(region);
                }

                // 悬臂检测 / Cantilever detection
                var maxDistance = 0.0;
                // maxDistance lives outside the loop, so it carries across regions and Threshold
                // ends as the largest point distance over all cantilevers found so far. Entries
                // already in SecondaryRegions before this call are re-tested too.
                foreach (var overhangRegion in result.SecondaryRegions)
                {
                    if (IsCantileverWithDistanceCheck(overhangRegion, lowerLayer, offsetMicrons, config))
                    {
                        foreach (var path in overhangRegion.Shape)
                        {
                            foreach (var point in path)
                            {
                                long x = point.X;
                                long y = point.Y;
                                // DistanceToLayer gives 0 for a point inside a lower island,
                                // otherwise the nearest edge distance divided by 1000.
                                var dist = DistanceToLayer(x, y, lowerLayer);
                                maxDistance = Math.Max(maxDistance, dist);
                            }
                        }

                        // The Cantilever entry copies the shape, holes, bounds and flags; the
                        // Normal entry stays in SecondaryRegions as well.
                        var cantileverRegion = new OverhangRegion(overhangRegion.LayerIndex, overhangRegion.Shape,
                            overhangRegion.Holes, OverhangType.Cantilever)
                        {
                            Bounds = overhangRegion.Bounds,
                            RequiresSupport = overhangRegion.RequiresSupport,
                            IsCritical = overhangRegion.IsCritical,
                            AreaMM = overhangRegion.AreaMM
                        };

                        currentLayer.CantileverRegions.Add(cantileverRegion);
                        result.QuaternaryRegions.Add(cantileverRegion);
                        result.IsMarked = true;
                        result.Threshold = Math.Max(result.Threshold, maxDistance);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 评估区域是否被良好支撑
        /// </summary>
        /// <param name="overhangRegion">悬空区域</param>
        /// <param name="support">支撑区域</param>
        /// <param name="config">配置</param>
        /// <param name="layerIndex">层索引</param>
        /// <returns>是否被良好支撑</returns>
        private static bool IsWellSupported(
            ExPolygon overhangRegion,
            ExPolygons support,
            OverhangDetectionConfig config,
            int layerIndex)
        {
            // The margin is a tenth of the extrusion width in millimetres; a 400-micron width
            // gives 0.04 mm.
            var offsetAmountMM = 0.1 * config.ExtrusionWidthMicrons / 1000.0;

            // If the region grown by the margin overlaps the support at all, the method returns
            // false at once.
            if (!GeometryUtils.Overlaps(GeometryUtils.OffsetEx(overhangRegion, offsetAmountMM, JoinType.jtSquare, 2.0), support))
            {
                // Only floating regions smaller than the squared area threshold reach the shrink
                // test; larger ones return false.
                if (GeometryUtils.CalculateAreaWithHoles(overhangRegion.contour, overhangRegion.holes) <
                    GeometryUtils.Square(config.AreaThreshWellSupported))
                {
                    // Shrinking by the same margin strips thin parts; the region counts as well
                    // supported only if something remains and its total area is below the
                    // threshold scaled by 1000 squared.
                    var testOverhang = GeometryUtils.OffsetEx(overhangRegion, -offsetAmountMM, JoinType.jtSquare, 2.0);

                    return testOverhang != null && testOverhang.Count > 0 &&
                           testOverhang.TotalArea < config.AreaThreshWellSupported * 1000 * 1000;
                }
            }

            return false;
        }

        /// <summary>
        /// 检测2D形状是否为悬臂
        /// </summary>
        /// <param name="overhangRegion">悬空区域</param>
        /// <param name="lowerLayer">下层信息</param>
        /// <param name="lowerLayerOffsetMicrons">下层偏移量（微米）</param>
        /// <param name="config">配置参数</param>
        /// <returns>是否为悬臂</returns>
        public static bool IsCantilever(OverhangRegion overhangRegion, SupportLayerData lowerLayer,
            double lowerLayerOffsetMicrons,
            OverhangDetectionConfig config)
        {
            // 检查外轮廓 / Check outer contour
            if (AnyPointSupported(overhangRegion.Shape, lowerLayer, lowerLayerOffsetMicrons))
            {
                // AnyPointSupported returns true on the first point that is neither inside nor
                // within the offset of the lower layer, so one such point on the outer shape makes
                // this true.
                return true;
            }

            // Holes are tested the same way as the shape; the Holes list must not be null.
            foreach (var hole in overhangRegion.Holes)
            {
                if (AnyPointSupported(hole, lowerLayer, lowerLayerOffsetMicrons))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 检测路径上是否存在未被下层支撑的点
        /// </summary>
        private static bool AnyPointSupported(List<List<IntPoint>> path, SupportLayerData lowerLayer,
            double lowerLayerOffsetMicrons)
        {
            // A null or empty path reports false, meaning no unsupported point.
            if (path == null || path.Count == 0)
                return false;

            foreach (var points in path)
            {
                foreach (var point in points)
                {
                    double x = point.X;
                    double y = point.Y;
                    // 检查该点是否不在下层轮廓附近 / Check if the point is not near any contour of the lower layer
                    if (!IsPointSupported(x, y, lowerLayer, lowerLayerOffsetMicrons))
                    {
                        // Stops at the first point IsPointSupported rejects; the offset is
                        // compared in the same units as the point coordinates.
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 检查点是否被下层支撑
        /// </summary>
        /// <param name="x">X坐标</param>
        /// <param name="y">Y坐标</param>
        /// <param name="lowerLayer">下层数据</param>
        /// <param name="lowerLayerOffset">下层偏移量</param>
        /// <returns>是否被支撑</returns>
        public static bool IsPointSupported(double x, double y, SupportLayerData lowerLayer, double lowerLayerOffset)
        {
            // Each entry of ExtrudableOutlines is treated as one island, a list of contours; null
            // outlines mean no point is supported.
            if (lowerLayer.ExtrudableOutlines != null)
            {
                foreach (var layer in lowerLayer.ExtrudableOutlines)
                {
                    // inside toggles once per containing contour (even-odd), so a point inside an
                    // outer boundary and inside one of its holes ends false.
                    var inside = false;
                    foreach (var contour in layer)
                    {
                        if (IsInsideContour(x, y, contour))
                            inside = !inside;
                        // Being within lowerLayerOffset of any edge counts as supported, even
                        // inside a hole or just outside; this returns before the parity count is
                        // finished.
                        if (DistanceToContour(x, y, contour) <= lowerLayerOffset)
                        {
                            return true;
                        }
                    }

                    // Odd parity after all contours of the island means the point lies in solid
                    // material.
                    if (inside)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 计算点到层边缘的最短距离
        /// </summary>
        /// <param name="X">X坐标</param>
        /// <param name="Y">Y坐标</param>
        /// <param name="lowerLayer">下层数据</param>
        /// <returns>到边缘的最短距离（毫米）</returns>
        public static double DistanceToLayer(long X, long Y, SupportLayerData lowerLayer)
        {
            // With no outlines the result stays double.MaxValue; null outlines throw in the
            // foreach.
            double minDistance = double.MaxValue;

            foreach (var layer in lowerLayer.ExtrudableOutlines)
            {
                var inside = false;
                foreach (var contour in layer)
                {
                    if (IsInsideContour(X, Y, contour))
                        inside = !inside;
                    // Raw distance is divided by 1000, so with micron coordinates a distance of
                    // 2500 becomes 2.5 mm.
                    var distance = DistanceToContour(X, Y, contour) / 1000;
                    minDistance = Math.Min(minDistance, distance);
                }

                // A point in solid material of any island returns 0 at once; otherwise the minimum
                // edge distance over all islands is returned.
                if (inside)
                    return 0;
            }

            return minDistance;
        }

        /// <summary>
        /// Shortest distance from (x, y) to the closed polygon in coordinate units; an empty
        /// contour gives double.MaxValue.
        /// </summary>
        private static double DistanceToContour(double x, double y, List<IntPoint> contour)
        {
            var min = double.MaxValue;
            for (int i = 0; i < contour.Count; i++)
            {
                var a = contour[i];
                // The modulo wraps the last vertex back to the first, so the closing edge is
                // measured too.
                var b = contour[(i + 1) % contour.Count];
                double dx = b.X - a.X, dy = b.Y - a.Y;
                double lenSq = dx * dx + dy * dy;
                // t is the projection onto the segment clamped to [0, 1]; for segment (0,0)-(10,0)
                // and point (5,3), t = 50/100 = 0.5, the foot is (5,0) and the distance is 3. A
                // zero-length segment uses t = 0, the vertex itself.
                double t = lenSq > 0 ? Math.Max(0, Math.Min(1, ((x - a.X) * dx + (y - a.Y) * dy) / lenSq)) : 0;
                double px = a.X + t * dx - x, py = a.Y + t * dy - y;
                min = Math.Min(min, Math.Sqrt(px * px + py * py));
            }

            return min;
        }

        /// <summary>
        /// Even-odd ray cast that counts the edges crossed by a ray from the point toward +x.
        /// </summary>
        private static bool IsInsideContour(double x, double y, List<IntPoint> contour)
        {
            var inside = false;
            // j trails i and starts at the last vertex, so every edge, the closing one included,
            // is visited once.
            for (int i = 0, j = contour.Count - 1; i < contour.Count; j = i++)
            {
                var a = contour[i];
                var b = contour[j];
                // The straddle test needs a.Y and b.Y to differ, so the division never hits zero.
                // For square (0,0),(10,0),(10,10),(0,10) and point (5,5), only the edge at x=10
                // straddles y=5 to the right of the point: one crossing, inside.
                if ((a.Y > y) != (b.Y > y) &&
                    x < (double)(b.X - a.X) * (y - a.Y) / (b.Y - a.Y) + a.X)
                    inside = !inside;
            }

            return inside;
        }

        /// <summary>
        /// 悬臂检测（含距离检查）
        /// </summary>
        /// <param name="overhangRegion">悬空区域</param>
        /// <param name="lowerLayer">下层数据</param>
        /// <param name="lowerLayerOffsetMicrons">下层偏移微米</param>
        /// <param name="config">检测配置</param>
        /// <returns>是否是悬臂</returns>
        public static bool IsCantileverWithDistanceCheck(OverhangRegion overhangRegion, SupportLayerData lowerLayer,
            double lowerLayerOffsetMicrons,
            OverhangDetectionConfig config)
        {
            // Returns false only when every point of the shape and of every hole is supported; one
            // unsupported point anywhere leads on to the distance test.
            if (!AnyPointSupported(overhangRegion.Shape, lowerLayer, lowerLayerOffsetMicrons))
            {
                if (!overhangRegion.Holes.Any(hole => AnyPointSupported(hole, lowerLayer, lowerLayerOffsetMicrons)))
                {
                    return false;
                }
            }

            // 检查几何距离条件 / Check geometric distance conditions
            double maxDistance = 0.0;
            // Only outer shape points are measured, not holes.
            foreach (var path in overhangRegion.Shape)
            {
                foreach (var point in path)
                {
                    var dist = DistanceToLayer(point.X, point.Y, lowerLayer);
                    maxDistance = Math.Max(maxDistance, dist);
                }
            }

            // Needs a shape point more than 3 DistanceToLayer units away, 3 mm with micron
            // coordinates; points inside the lower layer count as 0.
            return maxDistance > 3;
        }

        /// <summary>
        /// 详细的锐尾检测
        /// </summary>
        private static void AddSharpTailRegions(
            SupportLayerData currentLayer,
            OverhangLayer result,
            OverhangDetectionConfig config)
        {
            // Exceptions are swallowed; regions already added stay, and IsFlagged may already be
            // set.
            try
            {
                if (currentLayer == null || currentLayer.BorderInset0 == null)
                    return;

                if (!currentLayer.BorderInset0.Any())
                    return;

                foreach (var outline in currentLayer.BorderInset0)
                {
                    if (outline == null || !outline.Any()) continue;

                    var boundingBox = GeometryUtils.CalculateBoundingBox(outline);
                    if (boundingBox == null)
                        continue;

                    var widthMicrons = boundingBox.WidthMicrons;
                    var heightMicrons = boundingBox.HeightMicrons;

                    // Only outlines whose bounding box fits within
                    // LengthThreshWellSupportedMicrons in both width and height go on; with a 2000
                    // threshold, a 1500 x 2500 outline is skipped.
                    if (widthMicrons > config.LengthThreshWellSupportedMicrons ||
                        heightMicrons > config.LengthThreshWellSupportedMicrons)
                    {
                        continue;
                    }

                    // DetectSharpTails - 是否启用锐尾检测 / Whether to enable sharp tail detection
                    if (!config.DetectSharpTails)
                        continue;

                    // Reached only when DetectSharpTails is on; each small outline becomes its own
                    // critical SharpTail region with no holes, and its area is taken without
                    // holes.
                    var region = new OverhangRegion(currentLayer.LayerIndex, outline,
                        new List<List<List<IntPoint>>>(), OverhangType.SharpTail)
                    {
                        Bounds = boundingBox,
                        AreaMM = GeometryUtils.CalculateAreaWithHoles(outline, new List<List<List<IntPoint>>>()),
                        RequiresSupport = true,
                        IsCritical = true
                    };

                    // Properties may start null, so the dictionary is created before LayerHeight
                    // is stored.
                    if (region.Properties == null)
                        region.Properties = new Dictionary<string, object>();
                    region.Properties["LayerHeight"] = currentLayer.LayerHeight;

                    // Sharp tails go to PrimaryRegions and set IsFlagged, apart from the Secondary
                    // and Quaternary lists and the IsMarked flag used for overhangs.
                    result.PrimaryRegions.Add(region);
                    result.IsFlagged = true;
                }
            }
            catch (Exception ex)
            {
            }
        }

    }
}
