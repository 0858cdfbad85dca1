/*
 * Merges and joins tree-support nodes within one layer. Polygon nodes whose overhangs overlap are
 * fused into a new node, and circle nodes that a polygon's overhang covers are absorbed or marked
 * Fading. Two nodes that are each other's only spanning-tree neighbour are replaced by a midpoint
 * node, and close nodes are folded into the one farther from the top. All changes to Valid flags,
 * layerNodes, MergedNeighbors and stats happen under the shared locker, after geometry tests done
 * outside it. So each merge rechecks Valid inside the lock, since another call may already have
 * consumed a node. The remaining helpers flatten outlines, read cached spanning trees, project
 * nodes out of collisions and cache line-intersection tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia;
using NLog.Fluent;
using MSClipperLib;
using System.Collections.Concurrent;
using Clipper2Lib;
using Cyrinia.LayersStruct;
using Cyrinia.SettingsDB;
using Cyrinia.Slicer;
using static MSClipperLib.Clipper;

namespace Cyrinia.EntityFiller
{
    /// <summary>
    /// 支撑生成辅助类 - 包含支撑生成过程中的辅助方法
    /// </summary>
    public static partial class SupportHelper
    {
        /// <summary>
        /// 将节点连接到同层的其他节点
        /// </summary>
        private static void ConnectToSameLayerNodes(SupportNode node, List<Point2D> adjacentNodes,
            Dictionary<Point2D, SupportNode> nodeDict, List<List<SupportNode>> layerNodes,
            int layerIndex, List<SupportLayerData> layerDatas, TreeSupportConfig config, object locker, ref IndexPair stats)
        {
            // 如果节点没有Overhang区域，则停止连接
            if (node.Overhang == null || !node.Overhang.Any())
                return;
            
            // Each candidate position is looked up in nodeDict. Positions with no node, nodes
            // already consumed (Valid false) and nodes marked Fading are skipped.
            foreach (var adjacentPos in adjacentNodes)
            {
                // A position can be listed as adjacent without a node in the dictionary, so a
                // missing entry is ignored rather than treated as an error.
                if (!nodeDict.TryGetValue(adjacentPos, out SupportNode adjacentNode))
                    continue;
                    
                // Valid is cleared whenever a node is merged away, so a false value means an
                // earlier merge already consumed this neighbour.
                if (!adjacentNode.Valid)
                    continue;
                    
                // 如果目标节点已经挨到实体，则停止连接
                if (adjacentNode.Fading)
                    continue;
                
                // 检查是否是多边形类型的邻居节点
                if (adjacentNode.Type == TreeNodeType.ePolygon)
                {
                    // 连接到具有有效Overhang的邻居节点
                    // 只有两个节点都在顶部之上，或都已超出顶部接触层时才连接
                    if (!((node.DistanceToTop < 0 && adjacentNode.DistanceToTop < 0) || 
                        (node.DistanceToTop > config.InterfaceTopLayers + 1 && adjacentNode.DistanceToTop > config.InterfaceTopLayers + 1)))
                        continue;;
                    // 收缩当前节点的Overhang
                    var outerExpansionIsland = GeometryUtils.ShrinkIsland(node.Overhang, config.SupportExtrusionWidth);
                    // If shrinking the overhang by one extrusion width yields null or nothing, the
                    // overlap test has no geometry to use and the pair is left unmerged.
                    if (outerExpansionIsland == null) continue;
                    if (!outerExpansionIsland.Any()) continue;
                    // 检查邻居节点与当前节点的重叠
                    if (!GeometryUtils.IslandOverlaps(outerExpansionIsland, adjacentNode.Overhang))
                        continue;
                    
                    // 计算合并区域
                    var mergedIsland = GeometryUtils.UnionIslands(node.Overhang, adjacentNode.Overhang);
                    // Only a union made of exactly one polygon is accepted. A null result or one
                    // with several polygons leaves both nodes unchanged.
                    if (mergedIsland == null) continue;
                    if (mergedIsland.Count != 1)
                        continue;
                    
                    // 计算合并区域的中心点
                    var newPosition = GeometryUtils.CalculateIslandCentroid(mergedIsland);

                    // 检查当前节点和相邻节点是否需要一起回到平台
                    // 如果中心点在实体上，则不需要回到平台，否则需要回到平台
                    var newCollision = GetCollision2(layerDatas, 0.0, layerIndex, config);
                    // The merged node heads to the build plate only when its centroid lies outside
                    // this layer's collision area. The new node is one layer further down:
                    // DistanceToTop is the larger of the two plus 1 (5 and 7 give 8), and
                    // SupportRoofLayersBelow is the larger minus 1.
                    var islandsPolygon = GeometryUtils.IslandsToPolygons(newCollision);
                    var newAdjacentToBuildplate = !GeometryUtils.IsPointInPolygons(newPosition, islandsPolygon);
                    
                    // 创建新节点，合并两个节点的支撑区域
                    var newNode = new SupportNode
                    {
                        Position = newPosition,
                        LayerIndex = layerIndex,
                        PrintZ = GetLayerZMm(layerDatas, layerIndex),
                        Height = GetLayerHeightMm(layerDatas, layerIndex),
                        Overhang = mergedIsland,
                        OriginArea = mergedIsland.Sum(p => GeometryUtils.CalculatePolygonAreaMM(p)),
                        DistanceToTop = Math.Max(node.DistanceToTop, adjacentNode.DistanceToTop) + 1,
                        DistanceToTopMM = Math.Max(node.DistanceToTopMM, adjacentNode.DistanceToTopMM) + GetLayerHeightMm(layerDatas, node.LayerIndex),
                        SupportRoofLayersBelow = Math.Max(node.SupportRoofLayersBelow, adjacentNode.SupportRoofLayersBelow) - 1,
                        ToBuildplate = newAdjacentToBuildplate,  // 中心点不在实体上时需要回到平台
                        Parent = node,
                        Valid = true,
                        Type = TreeNodeType.ePolygon
                    };
                    
                    // 线程安全地添加新节点并更新原始节点
                    lock (locker)
                    {
                        // Both nodes are rechecked inside the lock because the overlap and union
                        // work ran unlocked. On success both originals are invalidated, Second
                        // counts the created node and First counts the merge.
                        if (node.Valid && adjacentNode.Valid)
                        {
                            layerNodes[layerIndex].Add(newNode);
                            node.Valid = false;
                            adjacentNode.Valid = false;
                            stats.Second++;
                            stats.First += 1;
                        }
                    }
                    
                    // The loop goes on to the remaining neighbours. Later merges and absorptions
                    // require node.Valid inside the lock, so a node consumed here merges no
                    // further.
                    continue;
                }
                else
                {
                    // 对于不是多边形类型的节点，也需要检查是否与相邻节点重叠
                    // 检查相邻节点是否被当前节点完全覆盖
                    long maxRadius = GeometryUtils.MMToMicrons(adjacentNode.Radius);
                    // Coverage holds if the whole circle is inside the overhang, or if the centre
                    // and the four axis points one radius away are inside. For example, a 1.5 mm
                    // radius gives 1500 µm, and the points tested are (x±1500, y) and (x, y±1500).
                    bool hasOverlap = GeometryUtils.IsCircleCompletelyInsideIsland(adjacentPos, maxRadius, node.Overhang) || // 相邻节点的圆完全在当前节点内
                                    (GeometryUtils.IsPointInIsland(adjacentPos, node.Overhang) &&                 // 相邻节点中心在当前节点内
                                    GeometryUtils.IsPointInIsland(new Point2D(adjacentPos.X, adjacentPos.Y + maxRadius), node.Overhang) && // 相邻节点边缘点在当前节点内
                                    GeometryUtils.IsPointInIsland(new Point2D(adjacentPos.X, adjacentPos.Y - maxRadius), node.Overhang) &&
                                    GeometryUtils.IsPointInIsland(new Point2D(adjacentPos.X - maxRadius, adjacentPos.Y), node.Overhang) &&
                                    GeometryUtils.IsPointInIsland(new Point2D(adjacentPos.X + maxRadius, adjacentPos.Y), node.Overhang));
                    // When the centre is inside the overhang but the circle is not covered, the
                    // neighbour is kept and only flagged Fading. This branch is then skipped when
                    // later callers reach that node.
                    if (!hasOverlap && GeometryUtils.IsPointInIsland(adjacentPos, node.Overhang))
                    {
                        // 将相邻节点标记为挨到实体
                        lock (locker)
                        {
                            // Only the neighbour's validity is required to set Fading; the current
                            // node's state is not checked here.
                            if (adjacentNode.Valid)
                            {
                                // 将相邻节点标记为挨到实体，但不移除它
                                adjacentNode.Fading = true;
                            }
                        }
                        continue;
                    }

                    // Absorption copies the neighbour and every node it had already absorbed into
                    // node.MergedNeighbors, so merges carry over transitively.
                    if (hasOverlap) // 相邻节点被当前节点覆盖时合并
                    {
                        // 线程安全地将相邻节点合并到当前节点中
                        lock (locker)
                        {
                            // Both flags are rechecked under the lock. Only the neighbour is
                            // invalidated, and no new node is created, so only First grows.
                            if (node.Valid && adjacentNode.Valid)
                            {
                                // 添加相邻节点到邻居列表
                                node.MergedNeighbors.Add(adjacentNode);

                                // 合并邻居节点列表中的所有邻居到当前节点的邻居列表中
                                node.MergedNeighbors.AddRange(adjacentNode.MergedNeighbors);
                                adjacentNode.Valid = false;
                                stats.First += 1;
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// 创建与相邻节点相连的中间节点
        /// </summary>
        private static void CreateIntermediateNodes(SupportNode node, Point2D adjacentPos,
            Dictionary<Point2D, SupportNode> nodeDict, MinimumSpanningTree mst, List<List<SupportNode>> layerNodes,
            int layerIndex, int currentLayerIndex, List<SupportLayerData> layerDatas,
            TreeSupportConfig config, int mode, object locker, ref IndexPair stats, AvoidanceCache avoidanceCache)
        {
            // parentNode is the node at the other end of the spanning-tree edge. Without one there
            // is nothing to join.
            if (!nodeDict.TryGetValue(adjacentPos, out SupportNode parentNode))
                return;

            // 每对节点只由坐标较小的节点处理一次
            if (ComparePoints(node.Position, adjacentPos) >= 0)
                return;

            // 线程安全地添加新节点并更新邻居节点
            lock (locker)
            {
                // Validity is rechecked inside the lock since either node may have been merged by
                // a concurrent call.
                if (!node.Valid || !parentNode.Valid)
                    return;

                // 只连接互为唯一相邻节点的两个节点
                var nodeAdjacents = mst.GetAdjacentNodes(node.Position);
                // The current node's only spanning-tree neighbour must be adjacentPos.
                if (nodeAdjacents.Count != 1 || !nodeAdjacents[0].Equals(adjacentPos))
                    return;
                // The neighbour must also have exactly one adjacent node, so the two form an
                // isolated pair.
                if (mst.GetAdjacentNodes(adjacentPos).Count != 1)
                    return;
                // Polygon-type partners are left to ConnectToSameLayerNodes and are not joined
                // here.
                if (parentNode.Type == TreeNodeType.ePolygon)
                    return;

                // 计算两个节点之间的距离
                long distance = GeometryUtils.DistanceMicrons(node.Position, adjacentPos);
                // Two limits come from GetMaxMoveDistance: the factor-2 value bounds the pair's
                // separation in the check below, and the factor-1 value sets how far the midpoint
                // may be pushed out of an obstacle.
                double currentLayerMaxMoveDistance = node.GetMaxMoveDistance(config, GetLayerHeightMm(layerDatas, currentLayerIndex), 2);
                double maxMoveDistance = node.GetMaxMoveDistance(config, GetLayerHeightMm(layerDatas, currentLayerIndex), 1);
                // 如果两个节点距离太远，无法创建中间节点
                if (distance * distance > currentLayerMaxMoveDistance * 1000 * 1000) // 转换为微米平方
                    return;

                // 计算中间位置
                var midPos = new Point2D(
                    (node.Position.X + adjacentPos.X) / 2,
                    (node.Position.Y + adjacentPos.Y) / 2
                );

                // 计算新节点的顶部距离
                // 优先选择有父节点的节点作为起点
                var origin = node.Parent != null && parentNode.Parent != null
                    ? (node.DistanceToTopMM >= parentNode.DistanceToTopMM ? node : parentNode)
                    : (node.Parent != null ? node : parentNode);
                // 向下移动一个层
                var distanceToTopMM = origin.DistanceToTopMM + GetLayerHeightMm(layerDatas, layerIndex);

                // 计算新节点的半径
                double size = Calculate(distanceToTopMM, config, layerDatas);

                // These collision polygons set ToBuildplate for the midpoint and are reused after
                // any push-out to recompute it.
                var collisionPolygons = GeometryUtils.IslandsToPolygons(GetCollision(layerDatas, 0.0, currentLayerIndex, config));

                // 创建中间节点
                var newNode = new SupportNode
                {
                    Position = midPos,
                    LayerIndex = currentLayerIndex,
                    PrintZ = GetLayerZMm(layerDatas, currentLayerIndex),
                    Height = GetLayerHeightMm(layerDatas, currentLayerIndex),
                    Radius = size,
                    DistanceToTop = origin.DistanceToTop+1,
                    DistanceToTopMM = distanceToTopMM,
                    SupportRoofLayersBelow = origin.SupportRoofLayersBelow-1,
                    ToBuildplate = !GeometryUtils.IsPointInPolygons(midPos, collisionPolygons),
                    Parent = origin,
                    Valid = true,
                    Type = TreeNodeType.eCircle
                };

                // The origin used for the midpoint is the parented node with the larger
                // DistanceToTopMM, else whichever has a parent, else parentNode. Avoidance
                // push-out below runs only in mode 0.
                if (mode == 0)
                {
                    // 检查新位置是否与现有的障碍区域重叠
                    var currentCollision = avoidanceCache.GetAvoidance(currentLayerIndex, size);
                    // An empty avoidance set for this layer and radius leaves the midpoint where
                    // it is.
                    if(currentCollision.Count > 0)
                    {
                        // 找出中间位置是否冲突
                        if (GeometryUtils.IsPointInPolygons(newNode.Position, currentCollision))
                        {
                            // 将中间位置移动到碰撞区域外
                            var maxMoveTotal = GeometryUtils.MMToMicrons(maxMoveDistance) + GeometryUtils.MMToMicrons(0.5) + 1;
                            // The push-out uses a step of 0.5 mm plus 1 µm and may travel at most
                            // the move limit plus 0.5 mm plus 1 µm. If MoveOutPolygons fails, the
                            // midpoint is kept unchanged.
                            var movedPos = newNode.Position;
                            if (GeometryUtils.MoveOutPolygons(currentCollision, ref movedPos, GeometryUtils.MMToMicrons(0.5) + 1,
                                    maxMoveTotal))
                            {
                                // 沿移动方向再向外移动0.5mm
                                long moveX = movedPos.X - newNode.Position.X;
                                // The displacement vector gives the direction for an extra 0.5 mm
                                // margin. For example, a move of (3000, 4000) has length 5000, and
                                // the 500 µm margin adds (300, 400).
                                long moveY = movedPos.Y - newNode.Position.Y;
                                double moveLength = Math.Sqrt((double)moveX * moveX + (double)moveY * moveY);
                                // Displacements of 1 µm or less are too short to give a usable
                                // direction, so no margin is added.
                                if (moveLength > 1)
                                {
                                    long margin = GeometryUtils.MMToMicrons(0.5);
                                    movedPos = new Point2D(movedPos.X + (long)(moveX / moveLength * margin),
                                        movedPos.Y + (long)(moveY / moveLength * margin));
                                }
                                newNode.Position = movedPos;
                                // The node may have moved across a collision boundary, so
                                // ToBuildplate is recomputed at the final position.
                                newNode.ToBuildplate = !GeometryUtils.IsPointInPolygons(movedPos, collisionPolygons);
                            }
                        }
                    }
                }

                // 将相邻的节点合并，标记为无效
                node.Valid = false;
                // Both endpoints are retired, and the origin records the other endpoint as merged
                // so its history is not lost.
                parentNode.Valid = false;

                // 将相邻节点添加到起点节点的邻居列表中
                origin.MergedNeighbors.Add(ReferenceEquals(origin, node) ? parentNode : node);

                // 添加中间节点
                layerNodes[currentLayerIndex].Add(newNode);
                // One node is created and one join is performed, so both counters rise by one.
                stats.Second++;
                stats.First++;
            }
        }

        /// <summary>
        /// 节点坐标比较方法
        /// </summary>
        private static int ComparePoints(Point2D a, Point2D b)
        {
            // Lexicographic order, X first and then Y. For example, (1,5) against (1,7) returns
            // -1. Callers use it so each unordered pair is handled from one side only.
            return a.X != b.X ? a.X.CompareTo(b.X) : a.Y.CompareTo(b.Y);
        }
        
        /// <summary>
        /// 将附近的节点合并为一个节点
        /// </summary>
        private static void MergeNearbyNodes(SupportNode node, List<Point2D> adjacentNodes,
            Dictionary<Point2D, SupportNode> nodeDict,
            int layerIndex, int currentLayerIndex, List<SupportLayerData> layerDatas,
            TreeSupportConfig config, object locker, ref IndexPair stats)
        {
            // 存储需要被合并的候选节点 (位置, 节点, 距离平方)
            var mergeCandidates = new List<(Point2D pos, SupportNode neighbor, double distSquared)>();

            // 允许合并的最大距离（微米平方）
            double layerHeight = GetLayerHeightMm(layerDatas, currentLayerIndex);
            // The candidate search compares squared micron distances against this limit. It runs
            // without the lock and without checking Valid, which is tested later under the lock.
            double maxDistanceSquared = node.GetMaxMoveDistance(config, layerHeight, 2) * 1000 * 1000;

            // 查找所有邻近的且符合条件的节点作为合并候选
            foreach (var adjacentPos in adjacentNodes)
            {
                // 如果找不到邻近节点，则跳过
                if (!nodeDict.TryGetValue(adjacentPos, out SupportNode adjacentNode))
                    continue;

                    // 两个点之间的距离计算（使用微米为单位)
                    double distanceSquared = GeometryUtils.DistanceMicrons(node.Position, adjacentPos) * 
                                         GeometryUtils.DistanceMicrons(node.Position, adjacentPos);
                    
                    // 排除距离太远的节点
                    if (distanceSquared < maxDistanceSquared)
                        mergeCandidates.Add((adjacentPos, adjacentNode, distanceSquared));
            }

            // With no candidate in range, the lock is never taken.
            if (mergeCandidates.Count == 0)
                return;
            
            // 线程安全地合并节点
            lock (locker)
            {
                // A node consumed by another call since the candidate search can no longer absorb
                // anything.
                if (!node.Valid)
                    return;

                int mergedCount = 0;
                // A neighbour is absorbed only if its DistanceToTopMM is not greater than this
                // node's. On a tie within 0.001 mm, the node with the smaller position absorbs the
                // other. For example, with equal distances, a node at (10,0) skips a neighbour at
                // (5,0), and that neighbour absorbs it instead.
                foreach (var (pos, neighbor, distSquared) in mergeCandidates)
                {
                    // 检查邻居节点是否仍然有效
                    if (!neighbor.Valid)
                        continue;
                        
                    // 只合并距离顶部不比当前节点更远的邻居
                    if (node.DistanceToTopMM < neighbor.DistanceToTopMM) continue;
                    // 距离顶部相同时，只由坐标较小的节点进行合并
                    if (Math.Abs(node.DistanceToTopMM - neighbor.DistanceToTopMM) < 0.001 && ComparePoints(node.Position, pos) > 0)
                    {
                        continue;
                    }
                    
                    // 将邻居节点添加到当前节点的合并列表中
                    node.MergedNeighbors.Add(neighbor);
                    // The neighbour's previously absorbed nodes are carried over too, so nothing
                    // it merged is lost when it is invalidated.
                    node.MergedNeighbors.AddRange(neighbor.MergedNeighbors);
                    // 标记邻居节点为无效
                    neighbor.Valid = false;
                    // stats.First grows once per absorbed neighbour after the loop.
                    mergedCount++;
                }
                // 仅当合并了邻居节点时才增加计数
                if (mergedCount > 0)
                    stats.First += mergedCount;
            }
        }

        /// <summary>
        /// 收集层中所有有效的可挤出轮廓多边形
        /// </summary>
        private static List<List<IntPoint>> CollectExtrudablePolygons(SupportLayerData layerData)
        {
            // Islands are flattened into one polygon list. A null layer or outline set gives an
            // empty list.
            var polygons = new List<List<IntPoint>>();
            if (layerData?.ExtrudableOutlines == null)
                return polygons;

            foreach (var island in layerData.ExtrudableOutlines)
            {
                if (island == null)
                    continue;
                foreach (var polygon in island)
                {
                    // Null polygons and those with fewer than three points are dropped because
                    // they enclose no area.
                    if (polygon != null && polygon.Count >= 3)
                        polygons.Add(polygon);
                }
            }
            return polygons;
        }

        /// <summary>
        /// 获取指定层的最小生成树
        /// </summary>
        public static List<MinimumSpanningTree> GetLayerSpanningTrees(int layerIndex)
        {
            // An index outside the cache, or a null cache, yields a new empty list. Otherwise the
            // cached list object itself is returned.
            if (SpanningTreeCache == null || layerIndex < 0 || layerIndex >= SpanningTreeCache.Count)
                return new List<MinimumSpanningTree>();
            return SpanningTreeCache[layerIndex];
        }

        /// <summary>
        /// 节点位于实体内时，计算其在实体边界上的投影，并判断投影距离是否不小于节点半径
        /// </summary>
        private static bool TryGetCollisionProjection(SupportNode node, List<SupportLayerData> layerDatas, int layerIndex,
            TreeSupportConfig config, out Point2D projected)
        {
            // projected is set first so the out value is defined even when the node is outside
            // every collision polygon.
            projected = node.Position;
            var collision = GeometryUtils.IslandsToPolygons(GetCollision2(layerDatas, 0.0, layerIndex, config));
            if (!GeometryUtils.IsPointInPolygons(node.Position, collision))
                return false;

            // The nearest boundary point is measured in millimetres. The method returns true only
            // when the node sits at least one radius deep inside the collision.
            projected = GeometryUtils.ProjectionOnto(collision, node.Position);
            double distance = GeometryUtils.DistanceMicronsMM(node.Position, projected);
            return distance >= node.Radius;
        }

        /// <summary>
        /// 检查节点与父节点之间的连线是否穿过多边形
        /// </summary>
        private static bool ParentLinkIntersects(SupportNode node, List<List<IntPoint>> polygons)
        {
            // A root node has no link to its parent, so it cannot cross anything.
            if (node.Parent == null)
                return false;
            return GeometryUtils.LineIntersectsPolygons(node.Position, node.Parent.Position, polygons);
        }

        /// <summary>
        /// 带缓存的线段与多边形相交检查
        /// </summary>
        private static bool LineIntersectsCached(Point2D start, Point2D end, List<List<IntPoint>> polygons,
            ConcurrentDictionary<(Point2D, Point2D), bool> cache)
        {
            // The endpoints are ordered by X, then Y, so (a,b) and (b,a) build the same key.
            var key = start.X < end.X || (start.X == end.X && start.Y < end.Y) ? (start, end) : (end, start);
            if (cache.TryGetValue(key, out bool cached))
                return cached;

            bool intersects = GeometryUtils.LineIntersectsPolygons(start, end, polygons);
            // Both the ordered key and the reversed pair are stored. TryAdd keeps the first value
            // if a concurrent caller already added that key.
            cache.TryAdd(key, intersects);
            cache.TryAdd((end, start), intersects);
            return intersects;
        }
    }
}
