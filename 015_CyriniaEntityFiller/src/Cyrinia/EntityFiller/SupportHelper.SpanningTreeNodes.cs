/*
 * Groups support nodes by position, builds one spanning tree per node group, then works on each
 * layer's trees. For every non-empty tree, the tree's vertices are matched back to that layer's
 * sample-tree nodes. Those nodes go to Tree (build-plate nodes only) and to Lines (all of them).
 * After that, tip-layer nodes that lie in an avoidance area are pushed out of it. A single
 * concurrent dictionary of point pairs is shared by the Tree and Lines calls across all trees of a
 * layer.
 */
using MSClipperLib;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cyrinia;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        /// <summary>
        /// Adds a node to the map under its position. A Cross node whose position is already taken
        /// is shifted once by (1,1) and its own Position is updated to match, so (100,200) becomes
        /// (101,201). Any other duplicate replaces the earlier entry.
        /// </summary>
        private static void ProcessSupportNode(Dictionary<Point2D, SupportNode> children, SupportNode child)
        {
            Point2D key = child.Position;

            // 处理节点类型为Cross的情况，防止坐标冲突
            if (child.Type == SupportNodeType.Cross)
            {
                if (children.ContainsKey(key))
                {
                    // 坐标冲突则调整位置
                    key = new Point2D(key.X + 1, key.Y + 1);
                    child.Position = key;
                }
            }

            children[key] = child;
        }

        /// <summary>
        /// Builds one tree per input map from the map's keys. Output index i always matches input
        /// index i.
        /// </summary>
        private static List<MinimumSpanningTree > BuildSpanningTrees(List<Dictionary<Point2D, SupportNode>> partiallyOutside)
        {
            List<MinimumSpanningTree> Mst = new List<MinimumSpanningTree>();
            foreach (var node in partiallyOutside)
            {
                // An empty map still gets an empty tree, so the two lists stay aligned by index.
                if (node.Count == 0)
                {
                    Mst.Add(new MinimumSpanningTree(new List<Point2D>()));
                    continue;
                }
                
                MinimumSpanningTree n = new(new List<Point2D>(node.Keys));
                Mst.Add(n);
            }

            return Mst;
        }

        private static void AddPointsAwayFromModel(int layerNr, int TipLayerNr, List<MinimumSpanningTree> MstOnLayers,
            List<List<SupportNode>> sampleTreesOnLayers, List<SupportLayerData> LayerData,
            TreeSupportConfig config,AvoidanceCache Caches)
        {
            var collisionAreasAtCurrentLayers = CollectExtrudablePolygons(LayerData[layerNr]);
            // Shared by every Tree and Lines call made for this layer, and may be written from
            // parallel workers.
            ConcurrentDictionary<(Point2D, Point2D), bool> connectsTheMembers = new ConcurrentDictionary<(Point2D, Point2D), bool>();
        
            for (int i = 0; i < MstOnLayers.Count; i++)
            {
                var MstOfLayer = MstOnLayers[i];
                var listNode = MstOfLayer.GetVertices();
                if (listNode.Count != 0)
                {
                    Dictionary<Point2D,SupportNode> outsideNodes = new Dictionary<Point2D, SupportNode>();
                    foreach (var p in listNode)
                    {
                        // Linear search that takes the first node at this exact position. A vertex
                        // with no matching node is left out.
                        var node = sampleTreesOnLayers[layerNr].FirstOrDefault(node => node.Position == p);
                        if (node != null)
                            outsideNodes[p] = node;
                    }

                    if (outsideNodes.Count != 0)
                    {
                        // Tree receives only the nodes already marked ToBuildplate, while Lines
                        // below receives the full set.
                        Tree(outsideNodes.Where(node => node.Value.ToBuildplate).ToDictionary(node => node.Key, node => node.Value), MstOfLayer, connectsTheMembers, collisionAreasAtCurrentLayers,
                            sampleTreesOnLayers,layerNr,TipLayerNr,LayerData, config, i, Caches);
                        Lines(outsideNodes, MstOfLayer,  sampleTreesOnLayers, layerNr, TipLayerNr, LayerData, config, i,
                            collisionAreasAtCurrentLayers, connectsTheMembers, Caches);
                        // Runs after every processed tree, always on the tip layer's node list.
                        MoveIntoBuildPlate(sampleTreesOnLayers[TipLayerNr],  TipLayerNr,LayerData, config, Caches);
                    }
                }
            }
        }

        private static void MoveIntoBuildPlate(List<SupportNode> nodes, int layerNr, List<SupportLayerData> LayerData, TreeSupportConfig config,
            AvoidanceCache Cache)
        {
            
            if (nodes == null||nodes.Count==0)
                return;

            // Only nodes not yet reaching the build plate are candidates for moving.
            var outsideNodes = nodes.Where(node => node.ToBuildplate == false).ToList();
            if(outsideNodes.Count==0)
                return;
            // Despite its name, this holds the layer height in mm for layerNr. It is passed to
            // GetMaxMoveDistance.
            var radiusLayerZero = GetLayerHeightMm(LayerData,layerNr);
            foreach (var node in outsideNodes)
            {
                if (node.ToBuildplate)
                    continue;
                var radius = node.Radius;
                var avoidanceAreasPolygonsOnZero = Cache.GetAvoidance(layerNr, radius);
                if (avoidanceAreasPolygonsOnZero.Count == 0)
                    continue;
                // Nodes that already lie outside the avoidance polygons for their radius are left
                // in place.
                if(!SupportHelper.GeometryUtils.IsPointInPolygons(node.Position, avoidanceAreasPolygonsOnZero))
                    continue;
                // Move limit is the node's own maximum distance plus 0.5 mm plus 1. If the two
                // conversions gave 1200 and 500, the limit would be 1701.
                var maxMoveDist =
                    SupportHelper.GeometryUtils.MMToMicrons(node.GetMaxMoveDistance(config, radiusLayerZero, 1) )
                    + SupportHelper.GeometryUtils.MMToMicrons(0.5) + 1;
                var pointNextToNode = node.Position;
                // Tries to move the point out of the polygons by at least 0.5 mm plus 1. On
                // failure the node is not changed.
                if (!SupportHelper.GeometryUtils.MoveOutPolygons(avoidanceAreasPolygonsOnZero, ref pointNextToNode,
                        SupportHelper.GeometryUtils.MMToMicrons(0.5) + 1, maxMoveDist))
                    continue;
                if (pointNextToNode.X == node.Position.X  && pointNextToNode.Y == node.Position.Y)
                    continue;
                var islandPolygonsAtZero =
                    SupportHelper.GeometryUtils.IslandsToPolygons(GetCollision(LayerData, 0, layerNr, config));
                // The node counts as reaching the build plate only if its new point lies outside
                // layer 0's collision islands. Its position is updated either way.
                node.ToBuildplate = !SupportHelper.GeometryUtils.IsPointInPolygons(pointNextToNode, islandPolygonsAtZero);
                node.Position = pointNextToNode;
            }
        }

        private static int Lines(Dictionary<Point2D, SupportNode> outside, MinimumSpanningTree mst, 
            List<List<SupportNode>> SampleTreesOnLayers, int layerNr, int tipLayerNr, List<SupportLayerData> LayerData,
            TreeSupportConfig config, int i, List<List<IntPoint>> collisionAreas,
            ConcurrentDictionary<(Point2D, Point2D), bool> connectsTheMembers,
            AvoidanceCache Caches)
        {
            // Packs the shared inputs into one context so that ProcessNode can run per node in
            // parallel. LockObject guards state that the workers share.
            TreeBuildContext context = new TreeBuildContext();
            context.NodeGroups = SampleTreesOnLayers;
            context.LayerCount = tipLayerNr;
            context.LayerData = LayerData;
            context.Config = config;
            context.EndIndex = layerNr;
            context.Avoidance = Caches;
            context.Spanning = mst;
            context.NodeByPoint = outside;
            context.ProcessedCount = i;
            context.Outline = collisionAreas;
            context.ValidityCache = connectsTheMembers;
            context.StartIndex = 0;
            context.LockObject = new object();
            // Iterates over a list copy of the node values rather than the dictionary itself.
            Parallel.ForEach(context.NodeByPoint.Values.ToList(), context.ProcessNode);
            // Returns StartIndex as it stands after the parallel pass. It starts at 0.
            return context.StartIndex;
        }
    }
}
