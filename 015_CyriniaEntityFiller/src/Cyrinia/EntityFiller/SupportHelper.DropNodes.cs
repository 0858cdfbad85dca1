/*
 * Turns per-layer support contact points into support nodes, working from the top layer down to
 * the first layer above the build plate, and returns the outcome as a result object. Contact nodes
 * are first copied into a list for every layer index. Each layer's model outlines are added into a
 * running union, and the distances of valid nodes are turned into sets of rounded radii. A shared
 * CollisionRegionWorker processes those sets in parallel and exports every layer. A final top-down
 * pass then builds edge maps and spanning trees for each layer's nodes and adds points for the
 * layer below.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cyrinia.SettingsDB.Models;
using MSClipperLib;
using Task = System.Threading.Tasks.Task;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        public static async Task<DropNodesResult> DropNodes(List<SupportLayerData> layers, SessionSet sessionSet, ContactPointsResult contactPoints, CancellationToken cancellationToken)
        {
            DropNodesResult result;
            var layerContext = new LayerContext2();
            layerContext.LayerData = layers;
            // Success starts false, so every early return and every caught exception reports
            // failure.
            result = new DropNodesResult { Success = false };
            var totalSw = Stopwatch.StartNew();

            // These heights are computed before the try, so an exception here reaches the caller
            // instead of landing in ErrorMessage.
            layerContext.ZByLayer = new double[layerContext.LayerData.Count];
            for (int i = 0; i < layerContext.LayerData.Count; i++)
            {
                layerContext.ZByLayer[i] = GetLayerHeightMm(layerContext.LayerData, i);
            }

            try
            {
                var worker = new CollisionRegionWorker();
                worker.LayerStore = layerContext;
                worker.Settings = CreateTreeSupportConfig(sessionSet);

                // An empty map must be rejected here, because Keys.Max below would throw on it.
                if (contactPoints?.NodesByLayer == null || !contactPoints.NodesByLayer.Any())
                {
                    result.ErrorMessage = "Contact points are null or empty";
                    return result;
                }

                int maxLayer = contactPoints.NodesByLayer.Keys.Max();
                // Indexes are filled densely up to the highest key, with empty lists for missing
                // layers: keys {2, 5} give six lists, of which 0, 1, 3 and 4 are empty.
                var allNodes = new List<List<SupportNode>>(maxLayer + 1);
                for (int layerIdx = 0; layerIdx <= maxLayer; layerIdx++)
                {
                    allNodes.Add(contactPoints.NodesByLayer.ContainsKey(layerIdx)
                        ? new List<SupportNode>(contactPoints.NodesByLayer[layerIdx])
                        : new List<SupportNode>());
                }
                // This is the count before any nodes are added, and it is reported as
                // OriginalNodeCount.
                int totalPossibleSubtrees = allNodes.Sum(l => l.Count);

                worker.Avoidance = new AvoidanceCache(worker.LayerStore.LayerData, worker.Settings, null, 0.5);

                var combinedExpansionCache = new List<List<List<IntPoint>>>(layers.Count);
                for (int i = 0; i < layers.Count; ++i)
                    combinedExpansionCache.Add(new List<List<IntPoint>>());
                var merged = new List<List<IntPoint>>();
                const int batchSize = 10;
                // Entry i ends up holding the outlines of layers 0 through i. The outlines are
                // unioned only on every tenth layer (0, 10, 20…), which keeps the polygon count
                // bounded, so other entries may hold overlapping raw polygons.
                for (int layerIdx = 0; layerIdx < layers.Count; ++layerIdx)
                {
                    var body = GetLayerOutlines(layers, layerIdx);
                    merged.AddRange(body);
                    if (layerIdx % batchSize == 0 && merged.Count > 0)
                        merged = GeometryUtils.UnionPolygons(merged);
                    // Each inner point list is copied, so a later union or AddRange cannot share
                    // or alter polygons already stored for earlier layers.
                    combinedExpansionCache[layerIdx] = merged.Select(x => new List<IntPoint>(x)).ToList();
                }

                SpanningTreeCache = new List<List<MinimumSpanningTree>>(allNodes.Count);
                for (int i = 0; i < allNodes.Count; i++)
                    SpanningTreeCache.Add(new List<MinimumSpanningTree>());
                worker.LayerHeightSets = new Dictionary<int, HashSet<double>>();
                var substreesBelowByLayer = new Dictionary<int, HashSet<double>>(); // subtree distance in previous layers
                // Layers run from the top down and stop before layer 0. A layer with no valid node
                // is skipped entirely.
                for (int layerIdx = allNodes.Count - 1; layerIdx > 0; layerIdx--)
                {
                    var layerSubtrees = new HashSet<double>();
                    var subtreesBelow = new HashSet<double>();
                    foreach (var node in allNodes[layerIdx])
                    {
                        if (node is { Valid: true })
                            subtreesBelow.Add(node.DistanceToTopMM);
                    }

                    if (subtreesBelow.Count <= 0)
                        continue;
                    substreesBelowByLayer[layerIdx] = subtreesBelow;
                    if (layerIdx > 0)
                    {
                        if (!substreesBelowByLayer.ContainsKey(layerIdx - 1))
                            substreesBelowByLayer[layerIdx - 1] = [];
                        // The same distances are handed to the layer below, shifted by the value
                        // GetLayerHeightMm returns for this layer: with a distance of 2.0 and a
                        // value of 0.2, the layer below gets 2.2.
                        double bodyOffset = GetLayerHeightMm(layers, layerIdx);
                        foreach (var subtreeBelow in subtreesBelow)
                        {
                            substreesBelowByLayer[layerIdx - 1].Add(subtreeBelow + bodyOffset);
                        }
                    }

                    foreach (var subtreeBelow in subtreesBelow)
                    {
                        double radius = FromDistanceToRealRadius(subtreeBelow, worker.Settings, layers);
                        // CeilRadius rounds each radius, so nearby distances collapse into one set
                        // entry, which keeps the parallel work per layer small.
                        layerSubtrees.Add(worker.Avoidance.CeilRadius(radius));
                    }
                    worker.LayerHeightSets[layerIdx] = layerSubtrees;
                }

                // The counters and the lock are reset before the parallel pass, because
                // ProcessLayerHeights runs concurrently for each layer entry and shares this
                // worker state.
                worker.NextIndex = 0;
                worker.CounterTwo = 0;
                worker.LockTarget = new object();

                Parallel.ForEach(worker.LayerHeightSets, new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount }, worker.ProcessLayerHeights);

                // The relative path resolves against the process's working directory.
                // CreateDirectory does nothing if the directory already exists.
                worker.OutputDirectory = @"./24262033/calc_cache";
                Directory.CreateDirectory(worker.OutputDirectory);

                // Heights holds every rounded radius from any layer, with duplicates across layers
                // collapsed.
                worker.Heights = new HashSet<double>();
                foreach (var subtreesOfLayer in worker.LayerHeightSets.Values)
                {
                    foreach (var subtree in subtreesOfLayer)
                    {
                        worker.Heights.Add(subtree);
                    }
                }

                worker.DebugCounter = 0;
                worker.DebugLock = new object();
                // Half the processors are used, with a minimum of one: one core gives 1 thread and
                // eight cores give 4.
                Parallel.For(0, layers.Count, new ParallelOptions { MaxDegreeOfParallelism = Math.Max(1, Environment.ProcessorCount / 2) }, worker.ExportLayers);

                for (int layerIdx = allNodes.Count - 1; layerIdx > 0; layerIdx--)
                {
                    // Cancellation is checked only in this loop. Breaking leaves lower layers
                    // unprocessed, and the check after the loop then reports the run as cancelled.
                    if (cancellationToken.IsCancellationRequested)
                        break;

                    var currentLayerValidNodes = allNodes[layerIdx];
                    if (currentLayerValidNodes == null || currentLayerValidNodes.Count == 0)
                        continue;
                    int currentLayerIdx = layerIdx - 1;
                    // When the layer below is layer 0, each invalid node on this layer is marked
                    // to go to the build plate.
                    if (currentLayerIdx == 0)
                    {
                        foreach (var node in allNodes[layerIdx])
                        {
                            if (node is { Valid: false })
                                node.ToBuildplate = true;
                        }
                    }

                    // The spanning trees are stored per layer. AddPointsAwayFromModel receives
                    // this layer, the one below it and the shared allNodes lists.
                    var edges = BuildSupportNodeMaps(currentLayerValidNodes, layers, layerIdx, worker.Settings, combinedExpansionCache);
                    var msts = BuildSpanningTrees(edges);
                    SpanningTreeCache[layerIdx] = msts;
                    AddPointsAwayFromModel(layerIdx, currentLayerIdx, msts,
                        allNodes, layers, worker.Settings, worker.Avoidance);
                }

                if (cancellationToken.IsCancellationRequested)
                {
                    result.ErrorMessage = "Operation was cancelled";
                    return result;
                }

                result.Success = true;
                result.AllNodes = allNodes.SelectMany(n => n).ToList();
                // Only layers that have at least one node appear in NodesByLayer.
                result.NodesByLayer =
                    allNodes.Select((list, index) => new { Layer = index, Nodes = list })
                        .Where(x => x.Nodes.Count > 0)
                        .ToDictionary(x => x.Layer, x => x.Nodes);
                result.ProcessingTime = totalSw.Elapsed;
                result.OriginalNodeCount = totalPossibleSubtrees;
                result.FinalNodeCount = result.AllNodes.Count;
            }
            catch (Exception ex)
            {
                // Only the message is kept, and Success stays false.
                result.ErrorMessage = ex.Message;
            }

            return result;
        }
    }
}
