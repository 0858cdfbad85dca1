/*
 * Builds per-layer avoidance regions for tree supports. Layer height and diameter are read through
 * reflected properties, and a layer's border is shrunk by the XY distance to get child contours.
 * Node position, radius and movement are clamped, and circle or square outlines are built in
 * integer microns. BuildAvoidanceLayer runs PolygonBagState.ProcessNode over all nodes in
 * parallel, which fills three concurrent bags. Each bag's groups are unioned, then the contours
 * cached in ContourCacheByIndex under the same layer index are subtracted. That cache must be
 * filled for the layer beforehand, or no subtraction happens.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Cyrinia.EntityFiller.MicroLayer;
using MSClipperLib;

namespace Cyrinia.EntityFiller
{
    /// <summary>
    /// 支撑生成系统层辅助类
    /// </summary>
    public static partial class SupportHelper
    {
        #region 属性获取（使用反射访问SupportLayerData）

        /// <summary>
        /// 获取支撑直径（从SupportLayerData属性）
        /// </summary>
        private static double GetSupportDiameter(SupportLayerData data)
        {
            // Any reflection or conversion error is swallowed, so callers get 0 rather than an
            // exception.
            try
            {
                var prop = AbsoluteZProperty.Value;
                if (prop != null)
                {
                    var value = prop.GetValue(data);
                    // The raw value is read as an integer and divided by 1000, turning micron
                    // units into millimetres.
                    if (value != null)
                    {
                        // 255->0.255mm
                        return Convert.ToInt32(value) / 1000d;
                    }
                }
            }
            catch { }
            // 0 also covers a missing property or a null value.
            return 0d;
        }

        /// <summary>
        /// 获取支撑层高度/厚度
        /// </summary>
        private static double GetSupportLayerHeight(SupportLayerData data)
        {
            // Three properties are tried in a fixed order, and the first one with a non-null value
            // wins.
            try
            {
                var prop = LayerHeightProperty.Value;
                if (prop != null)
                {
                    var value = prop.GetValue(data);
                    if (value != null)
                    {
                        return Convert.ToDouble(value);
                    }
                }

                // 备选
                prop = FallbackHeightProperty.Value;
                if (prop != null)
                {
                    var value = prop.GetValue(data);
                    if (value != null)
                    {
                        return Convert.ToDouble(value);
                    }
                }

                // 再备选
                prop = PrintZProperty.Value;
                if (prop != null)
                {
                    var value = prop.GetValue(data);
                    if (value != null)
                    {
                        return Convert.ToDouble(value);
                    }
                }
            }
            catch { }
            // Reached when all three properties are absent or null, or when any read or conversion
            // throws.
            return 0.2; // 默认值
        }

        #endregion

        #region 子节点获取

        /// <summary>
        /// 获取指定层的子节点（收缩当前层轮廓）
        /// </summary>
        private static List<List<List<IntPoint>>> GetChildLayers(List<SupportLayerData> allLayers,
            int layerIndex, TreeSupportConfig config)
        {
            var result = new List<List<List<IntPoint>>>();

            // An out-of-range index yields an empty list rather than an exception.
            if (layerIndex < 0 || layerIndex >= allLayers.Count)
                return result;

            var currentLayer = allLayers[layerIndex];
            if (currentLayer?.BorderInset0 == null)
                return result;

            try
            {
                // 获取当前层轮廓并收缩，构建子层
                var currentContours = new List<List<IntPoint>>();
                // Contours from every polygon of the layer are flattened into one list, so they
                // are all offset together.
                foreach (var polygonContours in currentLayer.BorderInset0)
                {
                    if (polygonContours != null)
                    {
                        currentContours.AddRange(polygonContours);
                    }
                }

                // 应用XY间距作为收缩距离
                var childDistance = GeometryUtils.MMToMicrons(config.SupportXYDistance);

                // 使用ClipperOffset收缩轮廓
                var offset = new global::MSClipperLib.ClipperOffset(2.0, 0.25);
                // The offset uses a miter limit of 2.0 and an arc tolerance of 0.25; paths with
                // fewer than three points cannot form a closed polygon and are left out.
                foreach (var contour in currentContours)
                {
                    if (contour.Count >= 3)
                    {
                        offset.AddPath(contour, JoinType.jtRound, EndType.etClosedPolygon);
                    }
                }

                var contractedContours = new List<List<IntPoint>>();
                // A negative delta shrinks the outlines; for example, an XY distance of 0.8 mm
                // becomes about 800 microns, and any part narrower than twice that vanishes.
                offset.Execute(ref contractedContours, -(double)childDistance);

                // All surviving contours form a single group, so the result holds at most one
                // entry.
                if (contractedContours.Count > 0)
                {
                    // 将收缩后的轮廓作为子节点
                    result.Add(contractedContours);
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// 获取袋子子节点（Hole）
        /// </summary>
        private static List<List<List<IntPoint>>> GetBagChildLayers(int holeIndex)
        {
            // With no cache entry for the index, a new empty list is returned and the caller skips
            // the subtraction. When an entry exists, the cached list itself is returned.
            if (!ContourCacheByIndex.TryGetValue(holeIndex, out var result))
            {
                return new List<List<List<IntPoint>>>();
            }
            return result;
        }

        #endregion

        #region 工具函数

        /// <summary>
        /// 节点范围修正，返回是否做了修正
        /// </summary>
        private static bool ClampNode(SupportNode? node)
        {
            if (node == null)
                return false;

            // 检查位置是否在合理范围内
            bool adjusted = false;
            // Each axis is clamped on its own, so a point out of range on X keeps its Y.
            if (node.Position.X < -9223372036854 || node.Position.X > 9223372036854 ||
                node.Position.Y < -9223372036854 || node.Position.Y > 9223372036854)
            {
                // 位置超出范围，调整到合理范围
                node.Position = new Point2D(
                    Math.Max(-9223372036854, Math.Min(9223372036854, node.Position.X)),
                    Math.Max(-9223372036854, Math.Min(9223372036854, node.Position.Y)));
                adjusted = true;
            }

            // 检查半径是否有效
            if (node.Radius <= 0 || node.Radius > 100)
            {
                // The check accepts any radius in (0, 100], but a radius it rejects is clamped
                // into [0.5, 10]: 150 becomes 10, and -1 or 0 becomes 0.5.
                node.Radius = Math.Max(0.5, Math.Min(10.0, node.Radius));
                adjusted = true;
            }

            // 检查运动是否会导致节点离开建模区域
            if (node.Movement.X != 0 || node.Movement.Y != 0)
            {
                // 预测下一位置
                var nextX = node.Position.X + node.Movement.X;
                // Movement is checked against the position it would lead to, not against its own
                // size.
                var nextY = node.Position.Y + node.Movement.Y;

                // 检查是否会离开合理范围
                if (nextX < -9223372036854 || nextX > 9223372036854 ||
                    nextY < -9223372036854 || nextY > 9223372036854)
                {
                    // Each movement component is limited so that Position plus Movement lands
                    // exactly on the bound; for example, X at the upper bound minus 5 with
                    // movement 20 keeps only 5.
                    node.Movement = new Point2D(
                        Math.Max(-9223372036854 - node.Position.X, Math.Min(9223372036854 - node.Position.X, node.Movement.X)),
                        Math.Max(-9223372036854 - node.Position.Y, Math.Min(9223372036854 - node.Position.Y, node.Movement.Y)));
                    adjusted = true;
                }
            }

            // True if any of the three checks changed the node.
            return adjusted;
        }

        /// <summary>
        /// 生成圆形 IntPoint 列表（微米），分段数固定
        /// </summary>
        private static List<IntPoint> GenerateCircleIntPoints(double radiusMm, int segments, bool alpha90, double beta)
        {
            if (radiusMm <= 0 || radiusMm > 100)
                throw new ArgumentException("Invalid radius", $"{nameof(radiusMm)}=[{radiusMm}]");

            // Out-of-range segment counts are reset to 4 for the square case or 25 for the circle.
            if(segments<4 || segments>360)
                segments = alpha90 ? 4 : 25;

            // The fraction of a micron is truncated; 0.4005 mm becomes 400 microns.
            long rMicrons = (long)(radiusMm * 1000.0);
            if (rMicrons > 9223372036854)  // 用整数比较，避免浮点误差
                throw new ArgumentException("值不能超过9223372036854", $"{nameof(rMicrons)}=[{rMicrons}]");

            var points = new List<IntPoint>();
            // The square case ignores segments and beta and returns the axis-aligned square with
            // corners at plus and minus r, which encloses the circle.
            if (alpha90)
            {
                points.Add(new IntPoint(-rMicrons, -rMicrons, 0));
                points.Add(new IntPoint(rMicrons, -rMicrons, 0));
                points.Add(new IntPoint(rMicrons, rMicrons, 0));
                points.Add(new IntPoint(-rMicrons, rMicrons, 0));
                return points;
            }

            double angleStepRad = 2 * Math.PI / segments;
            for (int i = 0; i < segments; i++)
            {
                // Beta rotates the start angle. With r = 500, 4 segments and beta 0, the points
                // come out as (500,0), (0,500), (-500,0) and (0,-500) after the cast truncates
                // tiny sine and cosine values to 0.
                double angleRad = i * angleStepRad + beta;
                long dy, dx;
                if (Math.Abs(dy = (long)(rMicrons * Math.Sin(angleRad))) > 9223372036854)
                    continue;
                if (Math.Abs(dx = (long)(rMicrons * Math.Cos(angleRad))) > 9223372036854)
                    continue;

                points.Add(new IntPoint(dx, dy, 0));  // 转为整数微米！
            }

            if (points.Count < 3)
                throw new Exception($"输出数量[{points.Count}]不符合逻辑，请检查");

            return points;  // ✅ 返回整数微米
        }

        #endregion

        #region 避让区域

        /// <summary>
        /// 构造微米级的路径数据
        /// </summary>
        private static AvoidanceData BuildPathMicron(List<IntPoint> path, double radiusMm, bool isConcentric)
        {
            // Ticks holds the radius in whole microns, so 0.4 mm gives 400. Depth is the vertex
            // count, and IsSolid carries the concentric flag.
            var result = new AvoidanceData()
            {
                Radius = radiusMm,
                Ticks = (long)(radiusMm * 1000.0),
                IsSolid = isConcentric,
                Depth = path.Count,
                Vertices = new List<Point2D>()
            };

            foreach (var point in path)
            {
                // The micron coordinates are copied unscaled into Point2D.
                result.Vertices.Add(new Point2D(point.X, point.Y));
            }

            return result;
        }

        /// <summary>
        /// 构建单层避让区域：并行处理节点，合并各组轮廓后减去袋子子节点
        /// </summary>
        private static AvoidanceLayer BuildAvoidanceLayer(List<SupportNode> nodes, SupportLayerData layer,
            List<SupportLayerData> allLayers, AvoidanceData workspace, TreeSupportConfig config, int layerIndex,
            bool concentric)
        {
            var state = new PolygonBagState();
            state.Workspace = workspace;
            state.Config = config;
            state.Layer = layer;
            state.Layers = allLayers;
            state.LayerIndex = layerIndex;
            state.AreaBag = new ConcurrentBag<List<List<IntPoint>>>();
            state.InsetBag = new ConcurrentBag<List<List<IntPoint>>>();
            state.BorderBag = new ConcurrentBag<List<List<IntPoint>>>();
            state.PathBag = new ConcurrentBag<List<IntPoint>>();

            // ProcessNode runs concurrently, so the shared state must only be written through the
            // concurrent bags.
            Parallel.ForEach(nodes,
                new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount },
                node => state.ProcessNode(node));

            var areaGroups = state.AreaBag.ToList();
            var insetGroups = state.InsetBag.ToList();
            var borderGroups = state.BorderBag.ToList();
            // Bag contours are looked up by layer index, so this layer only subtracts what was
            // cached under the same index.
            var bagContours = GetBagChildLayers(state.LayerIndex);
            var outerGroups = UnionPolygonGroups(areaGroups);
            var holeGroups = UnionPolygonGroups(insetGroups);
            var islandGroups = UnionPolygonGroups(borderGroups);

            // Each of the three region kinds has the cached bag contours subtracted separately,
            // and empty groups skip the call.
            if (bagContours.Count > 0)
            {
                if (outerGroups.Count > 0)
                    outerGroups = PolygonHelper.Difference(outerGroups, bagContours, 10, true, false);
                if (holeGroups.Count > 0)
                    holeGroups = PolygonHelper.Difference(holeGroups, bagContours, 10, true, false);
                if (islandGroups.Count > 0)
                    islandGroups = PolygonHelper.Difference(islandGroups, bagContours, 10, true, false);
            }

            // LayerCount receives the layer index.
            return new AvoidanceLayer
            {
                OuterGroups = outerGroups,
                HoleGroups = holeGroups,
                IslandGroups = islandGroups,
                LayerCount = state.LayerIndex
            };
        }

        /// <summary>
        /// 合并多组轮廓（并集），失败时返回原输入
        /// </summary>
        private static List<List<List<IntPoint>>> UnionPolygonGroups(List<List<List<IntPoint>>> groups)
        {
            if (groups == null || groups.Count == 0)
                return new List<List<List<IntPoint>>>();

            // A single group is returned as it is, without a union, so overlaps inside it are
            // kept.
            if (groups.Count == 1)
                return groups;

            try
            {
                var stopwatch = Stopwatch.StartNew();
                var clipper = new Clipper(0);
                int pathCount = 0;

                foreach (var group in groups)
                {
                    if (group == null)
                        continue;

                    foreach (var path in group)
                    {
                        if (path != null && path.Count >= 3)
                        {
                            // Every path is added as a closed subject with no clip paths, so the
                            // union merges overlaps across all groups at once.
                            clipper.AddPath(path, PolyType.ptSubject, true);
                            pathCount++;
                        }
                    }
                }

                if (pathCount == 0)
                    return new List<List<List<IntPoint>>>();

                var tree = new PolyTree();
                // Under non-zero filling, any point covered by at least one path counts as inside.
                // A failed or empty result falls back to the unmerged input.
                if (!clipper.Execute(ClipType.ctUnion, tree, PolyFillType.pftNonZero, PolyFillType.pftNonZero)
                    || tree.ChildCount == 0)
                    return groups;

                var result = PolyTreeToGroups(tree);
                stopwatch.Stop();
                return result;
            }
            catch (Exception)
            {
                // The input groups are returned unchanged, so the caller still gets usable
                // geometry.
                return groups;
            }
        }

        #endregion
    }

}
