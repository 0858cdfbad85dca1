/*
 * Prunes tree-support nodes and prepares per-layer lookups for tree-support generation.
 * PropagateSupportNodes takes nodes that cannot reach the build plate and walks each one up its
 * Parent chain, clearing Valid until it reaches a branch point that still has another valid child.
 * BuildSupportNodeMaps sorts a layer's valid nodes into dictionaries: slot 0 holds nodes that rest
 * on the model, and each later slot holds build-plate nodes tied to one avoidance inset. It can
 * flag nodes as IsUnsupportedLeaf, which PropagateSupportNodes reads, so the map step is expected
 * to run before propagation. The remaining helpers convert layer Z values to millimetres, collect
 * layer outlines and compute radii and statistics.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        /// <summary>
        /// Node Valid flags act as shared state: each node is switched off at most once, and the
        /// inner loop stops on an already-invalid node, so the traversal always ends even if parent
        /// chains or merge links overlap.
        /// </summary>
        private static void PropagateSupportNodes(List<List<SupportNode>> nodesByLayer)
        {
            var queue = new Queue<SupportNode>();

            // Seeds: on layer 0, every valid node that does not go to the build plate. On higher
            // layers, only nodes already marked IsUnsupportedLeaf.
            if (nodesByLayer.Count > 0 && nodesByLayer[0] != null)
            {
                foreach (var node in nodesByLayer[0])
                {
                    if (node != null && node.Valid && !node.ToBuildplate)
                        queue.Enqueue(node);
                }
            }

            for (int layer = 1; layer < nodesByLayer.Count; layer++)
            {
                if (nodesByLayer[layer] == null) continue;

                foreach (var node in nodesByLayer[layer])
                {
                    if (node != null && node.Valid && node.IsUnsupportedLeaf)
                    {
                        queue.Enqueue(node);
                    }
                }
            }

            while (queue.Count > 0)
            {
                SupportNode current = queue.Dequeue();

                while (current != null && current.Valid)
                {
                    // The flag is cleared before the sibling check, so the Any below cannot count
                    // current itself as a valid sibling.
                    current.Valid = false;

                    if (current.MergedNeighbors != null)
                    {
                        // Merged neighbours share this node's fate, so each one still valid is
                        // queued and later walks its own parent chain.
                        foreach (var merged in current.MergedNeighbors)
                        {
                            if (merged != null && merged.Valid)
                                queue.Enqueue(merged);
                        }
                    }

                    if (current.Parent != null)
                    {
                        // If the parent keeps another valid child, it still carries load, so the
                        // climb stops here and the parent stays valid.
                        bool siblingValid = current.Parent.Children?.Any(c => c != current && c.Valid) == true;
                        if (siblingValid)
                            break;
                    }

                    current = current.Parent;
                }
            }
        }

        /// <summary>
        /// Out-of-range layers give 0 instead of throwing, unlike GetLayerHeightMm. AbsoluteZUM is
        /// divided by 1000, so 1200 becomes 1.2.
        /// </summary>
        private static double GetLayerZMm(List<SupportLayerData> layers, int layer)
        {
            if (layer < 0 || layer >= layers.Count) return 0;
            return layers[layer].AbsoluteZUM / 1000.0;
        }

        private static double GetLayerHeightMm(List<SupportLayerData> layers, int layer)
        {
            if (layer < 0 || layer >= layers.Count)
                throw new ArgumentOutOfRangeException("layer", $"Layer {layer} out of range, layer count {layers.Count}");

            // Layer 0 has no layer below it, so its height is its absolute Z. For example, Z = 300
            // gives 0.3.
            if (layer == 0)
                return layers[0].AbsoluteZUM / 1000.0;

            long absZ = layers[layer].AbsoluteZUM;
            long prevZ = layers[layer - 1].AbsoluteZUM;
            // Example: Z 500 minus the previous layer's 300 gives 0.2.
            return (absZ - prevZ) / 1000.0;
        }

        /// <summary>
        /// Flattens every island's BorderInset0 polygons into one list and drops null polygons and
        /// those with fewer than three points. An exception during the scan returns whatever was
        /// gathered before it.
        /// </summary>
        private static List<List<MSClipperLib.IntPoint>> GetLayerOutlines(List<SupportLayerData> layers, int layer)
        {
            var borders = new List<List<MSClipperLib.IntPoint>>();
            if (layer < 0 || layer >= layers.Count) return borders;

            var layerData = layers[layer];
            if (layerData?.BorderInset0 == null) return borders;

            try
            {
                foreach (var islandBorders in layerData.BorderInset0)
                {
                    if (islandBorders != null && islandBorders.Count > 0)
                    {
                        foreach (var polygon in islandBorders)
                        {
                            if (polygon != null && polygon.Count >= 3)
                            {
                                borders.Add(polygon);
                            }
                        }
                    }
                }
            }
            catch { }

            return borders;
        }

        /// <summary>
        /// Computes the X/Y bounding box and node count over all layers. Any exception, such as a
        /// null layer list, is swallowed, and nothing is returned.
        /// </summary>
        private static void LogDiagnostics(List<List<SupportNode>> nodesByLayer, string context)
        {
            try
            {
                long minX = long.MaxValue, maxX = long.MinValue;
                long minY = long.MaxValue, maxY = long.MinValue;
                long totalNodes = 0;

                foreach (var layerNodes in nodesByLayer)
                {
                    foreach (var node in layerNodes)
                    {
                        minX = Math.Min(minX, node.Position.X);
                        maxX = Math.Max(maxX, node.Position.X);
                        minY = Math.Min(minY, node.Position.Y);
                        maxY = Math.Max(maxY, node.Position.Y);
                        totalNodes++;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Counts the valid nodes and discards the count. A null list returns at once.
        /// </summary>
        private static void CountMatchingNodes(List<SupportNode> nodes, int layer)
        {
            if (nodes == null) return;

            _ = nodes.Count(n => n.Valid);
        }

        /// <summary>
        /// Finds the min/max X and Y of the area. Null or empty input returns early, which also
        /// keeps Min/Max off an empty sequence.
        /// </summary>
        private static void LogStats(List<Point2D> area, string name)
        {
            if (area == null || area.Count == 0) return;

            long minX = area.Min(p => p.X);
            long maxX = area.Max(p => p.X);
            long minY = area.Min(p => p.Y);
            long maxY = area.Max(p => p.Y);
        }

        private static void LogPrunedStatistics(List<KeyValuePair<Point2D, SupportNode>> pruned, int count, int total)
        {
            try
            {
                foreach (var kvp in pruned.Take(5))
                {
                    _ = kvp.Key;
                }
                _ = pruned.Count;
            }
            catch { }
        }

        /// <summary>
        /// Example with BaseRadiusMM 0.5 and DiameterAngleScaleFactor 0.1: distance 3 gives 0.5 + 2
        /// × 0.1 = 0.7. Distance 0.3 gives 0.3, which the Max raises to 0.5.
        /// </summary>
        private static double GetCurrentRadius(double distance, TreeSupportConfig config, List<SupportLayerData> layers)
        {
            double currentRadius;
            if (distance > 1.0)
                currentRadius = config.BaseRadiusMM + (distance - 1.0) * config.DiameterAngleScaleFactor;
            else
                currentRadius = distance;
            return Math.Max(currentRadius, config.BaseRadiusMM);
        }

        private static List<Dictionary<Point2D, SupportNode>> BuildSupportNodeMaps(
            List<SupportNode> treeModel,
            List<SupportLayerData> layers,
            int layer,
            TreeSupportConfig config,
            List<List<List<MSClipperLib.IntPoint>>> avoidanceCacheInsets)
        {
            // A layer with no avoidance entry gets an empty inset list, so only slot 0 is created.
            List<List<MSClipperLib.IntPoint>> avoidanceInsets = (layer >= 0 && layer < avoidanceCacheInsets.Count)
                ? avoidanceCacheInsets[layer]
                : new List<List<MSClipperLib.IntPoint>>();

            // Slot k + 1 matches avoidanceInsets[k], so the list always has one more dictionary
            // than there are insets.
            var result = new List<Dictionary<Point2D, SupportNode>>(1 + avoidanceInsets.Count);
            result.Add(new Dictionary<Point2D, SupportNode>());
            for (int zIdx = 0; zIdx < avoidanceInsets.Count; zIdx++)
            {
                result.Add(new Dictionary<Point2D, SupportNode>());
            }

            foreach (var node in treeModel)
            {
                if (node == null || !node.Valid) continue;

                if (node.ToBuildplate)
                {
                    if (avoidanceInsets.Count == 0)
                    {
                        AddOrMerge(result[0], node);
                        continue;
                    }

                    // This holds a squared distance, compared against distSq without a square
                    // root.
                    double distanceToTip = double.MaxValue;
                    int isoBestLayer = 0;

                    // The first inset that contains the point wins at once. Otherwise the nearest
                    // inset wins. Example: squared distances 25 and 9 pick inset 1, so the node
                    // goes to result[2]. On ties, the earlier inset keeps it because the
                    // comparison is strict.
                    for (int li = 0; li < avoidanceInsets.Count; li++)
                    {
                        if (GeometryUtils.IsPointInPolygon(node.Position, avoidanceInsets[li]))
                        {
                            isoBestLayer = li;
                            distanceToTip = 0;
                            break;
                        }

                        Point2D closestPoint = GeometryUtils.FindClosestPoint(avoidanceInsets[li], node.Position);
                        double dx = node.Position.X - closestPoint.X;
                        double dy = node.Position.Y - closestPoint.Y;
                        double distSq = dx * dx + dy * dy;

                        if (distSq < distanceToTip)
                        {
                            distanceToTip = distSq;
                            isoBestLayer = li;
                        }
                    }

                    int attachedLayer = isoBestLayer + 1;
                    AddOrMerge(result[attachedLayer], node);
                }
                else
                {
                    // In build-plate-only mode, a node resting on the model is not placed in any
                    // map. It is marked so that PropagateSupportNodes later removes it and its
                    // parent chain.
                    if (config.IsBuildOnBuildplateOnly)
                    {
                        node.IsUnsupportedLeaf = true;
                        continue;
                    }

                    var insetCollision = GetCollision2(layers, 0, layer, config);

                    var collisionPolygons = GeometryUtils.IslandsToPolygons(insetCollision);
                    long insetOffsetUM = GeometryUtils.MMToMicrons(node.Radius);
                    // The collision area is shrunk by 80% of the node radius. A node is rejected
                    // only if its centre lies that far inside the collision, which leaves a
                    // tolerance band at the edge.
                    long safeMargin = GeometryUtils.MMToMicrons(node.Radius * 0.8);
                    var safeCollisionPolygons = GeometryUtils.OffsetPolygons(collisionPolygons, -safeMargin);

                    if (safeCollisionPolygons.Count > 0)
                    {
                        if (GeometryUtils.IsPointInPolygons(node.Position, safeCollisionPolygons))
                        {
                            node.Valid = false;
                            continue;
                        }
                    }

                    // Approximates the node's footprint as a 32-sided polygon of radius
                    // node.Radius, in the same micron units as the positions.
                    var groundPolygon = new List<MSClipperLib.IntPoint>();
                    for (int i = 0; i < 32; i++)
                    {
                        double angle = 2 * Math.PI * i / 32.0;
                        long x = node.Position.X + (long)(insetOffsetUM * Math.Cos(angle));
                        long y = node.Position.Y + (long)(insetOffsetUM * Math.Sin(angle));
                        groundPolygon.Add(new MSClipperLib.IntPoint(x, y, 0));
                    }

                    var overhang = Cyrinia.Aura.Engine.Util.GeometryBasics.PolygonHelper.Difference(
                        new List<List<MSClipperLib.IntPoint>> { groundPolygon }, insetCollision, 10, true);

                    // If nothing is left after subtracting collision, the node is skipped but not
                    // invalidated. It stays out of every map.
                    if (overhang == null || overhang.Count == 0 ||
                        !overhang.Any(island => island != null && island.Count > 0))
                    {
                        continue;
                    }

                    var overhangPolygons = overhang.SelectMany(island => island).ToList();
                    double overhangArea = overhangPolygons.Sum(p => Math.Abs(MSClipperLib.Clipper.Area(p)));
                    // The threshold is 1 mm² in square microns. A full uncovered disc of radius
                    // 0.5 mm has about 0.785 mm² and is rejected, so a node needs a radius of
                    // about 0.565 mm or more to pass.
                    if (overhangArea < (double)GeometryUtils.MMToMicrons(1.0) * (double)GeometryUtils.MMToMicrons(1.0))
                    {
                        node.Valid = false;
                        continue;
                    }

                    // A child's overhang must overlap its parent's overhang when the parent rests
                    // on the model. Only the first overhang island is tested.
                    if (node.Parent != null && !node.Parent.ToBuildplate && node.Parent.Overhang != null && node.Parent.Overhang.Count > 0)
                    {
                        var firstOverhang = overhang.FirstOrDefault();
                        if (firstOverhang != null && firstOverhang.Count > 0)
                        {
                            if (!GeometryUtils.IslandOverlaps(firstOverhang, node.Parent.Overhang))
                            {
                                node.Valid = false;
                                continue;
                            }
                        }
                    }

                    // The overhang is stored as all island polygons flattened together, the same
                    // set whose area was measured above.
                    node.Overhang = overhangPolygons;
                    node.Type = TreeNodeType.ePolygon;
                    AddOrMerge(result[0], node);
                }
            }

            return result;
        }
    }
}
