using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cyrinia.SettingsDB.Models;
using Clipper2Lib;
using MSClipperLib;
using NLog.Targets;
using Cyrinia.Slicer;

namespace Cyrinia.EntityFiller;

/// <summary>
/// SupportHelper
/// B-Tree collision computation
/// </summary>
public static partial class SupportHelper
{
    #region SmoothNodes

    /// <summary>
    /// SmoothNodes
    /// </summary>
    /// <param name="dropNodesResult"></param>
    /// <param name="token"></param>
    /// <param name="progressCallback"></param>
    /// <returns></returns>
    public static async Task<SmoothNodesResult> SmoothNodesAsync(
        DropNodesResult dropNodesResult,
        CancellationToken token = default,
        Action<int> progressCallback = default)
    {
        var result = new SmoothNodesResult();
        var config = dropNodesResult.Config;
        var smoothConfig = CreateSmoothConfig(config);

        using var _ = new ScopeTimeLogger($"smooth nodes take ms: ");

        await ValidateChainsAsync(dropNodesResult.Nodes, token);

        result.Nodes = await SmoothChainsAsync(dropNodesResult.Nodes, smoothConfig, token, p => progressCallback?.Invoke((int)p));

        var chainList = dropNodesResult.ChainList;
        var extraWallNodeCount = chainList.Sum(n => n.Value.ToList()
            .Sum(node => node.Children.Count <= 0 
            && node.Parents.Count <= 0 
            && node.NeedExtraWall 
                ? 1
                : 0));
        var oldNodeCount = chainList.Sum(n => n.Value.ToList().Sum(node => node.Children.Count <= 0 && node.Parents.Count <= 0 ? 1 : 0));
        Console.WriteLine($">>Original nodes count: {oldNodeCount}");

        var newNodeCount = result.Nodes.Sum(n => n.Value.Count);
        Console.WriteLine($">>Smoothed nodes count: {newNodeCount}");
        Console.WriteLine($">>Nodes needing extra wall: {extraWallNodeCount}");

        result.Config = config;
        result.Success = true;
        return result;
    }

    /// <summary>
    /// Generate smoothing settings based on SupportConfig
    /// </summary>
    /// <param name="cfg"></param>
    /// <returns></returns>
    private static GraphContext CreateSmoothConfig(SupportConfig cfg)
    {
        return new GraphContext
        {
            MaxMovement = cfg.SupportExtrusionWidth / 2f * 1000,// Max allowed Movement change
            ElevationThreshold = 100,
            DistanceToTopThresholdMM = 30,
            IterationCount = 100
        };
    }

    /// <summary>
    /// Validate chain connections, prepare smoothing
    /// </summary>
    /// <param name="chainList"></param>
    /// <param name="token"></param>
    /// <returns></returns>
    private static async Task ValidateChainsAsync(Dictionary<int, List<SupportNode>> chainList, CancellationToken token)
    {
        // Validate if chain list is empty
        if (chainList == null || chainList.Count == 0)
        {
            Debug.WriteLine(">>Smoothing: Chain list is empty, skipping validation");
            return;
        }

        // Validate chain connections
        var validatedChainList = new Dictionary<int, List<SupportNode>>();
        int invalidChainCount = 0;

        foreach (var kvp in chainList)
        {
            token.ThrowIfCancellationRequested();

            // Validate each chain's connection status
            var chainNodes = kvp.Value;
            var validNodes = new List<SupportNode>();

            foreach (var node in chainNodes)
            {
                if (node.IsValidConnection(chainList))
                {
                    validNodes.Add(node);
                }
                else
                {
                    invalidChainCount++;
                    node.IsPeriodicityValid(chainList);
                }
            }

            // Always add chains that have valid nodes
            if (validNodes.Count > 0)
            {
                validatedChainList[kvp.Key] = validNodes;
            }
        }

        Debug.WriteLine($">>Smoothing: Valid chains {validatedChainList.Count}, Invalid nodes {invalidChainCount}");

        // If all nodes are invalid, use original list
        if (validatedChainList.Count == 0)
        {
            Debug.WriteLine(">>Smoothing: All nodes failed validation, using original chain list instead");
            // Reset all node IsProcessed states
            foreach (var nodes in chainList.Values)
            {
                foreach (var node in nodes)
                {
                    node.IsProcessed = false;
                }
            }
            return;
        }

        // Clear original list, add validated chains
        chainList.Clear();
        foreach (var kvp in validatedChainList)
        {
            chainList[kvp.Key] = kvp.Value;
        }
    }

    /// <summary>
    /// Smooth supports
    /// </summary>
    /// <param name="oldChains"></param>
    /// <param name="cfg"></param>
    /// <param name="token"></param>
    /// <returns></returns>
    private static async Task<Dictionary<int, List<SupportNode>>> SmoothChainsAsync(
        Dictionary<int, List<SupportNode>> oldChains,
        GraphContext cfg,
        CancellationToken token,
        Action<double> _)
    {
        var newChains = new Dictionary<int, List<SupportNode>>();

        // Chain smooth
        foreach (var singleChain in oldChains)
        {
            token.ThrowIfCancellationRequested();
            var singleChainNodes = singleChain.Value;
            if (singleChainNodes.Count <= 0)
            {
                continue;
            }

            var resultNodes = SmoothChain(singleChainNodes, cfg, token);
            if (resultNodes.Count > 0)
            {
                newChains[singleChain.Key] = resultNodes;
            }
        }

        return newChains;
    }

    /// <summary>
    /// Smooth the nodes of a chain; nodes already processed are added once
    /// </summary>
    /// <param name="oldChain"></param>
    /// <param name="cfg"></param>
    /// <param name="token"></param>
    /// <returns></returns>
    private static List<SupportNode> SmoothChain(List<SupportNode> oldChain, GraphContext cfg, CancellationToken token)
    {
        var newChain = new List<SupportNode>();

        foreach (var node in oldChain)
        {
            token.ThrowIfCancellationRequested();
            if (!node.IsProcessed)
            {
                var newNodes = SmoothFromNode(node, cfg);
                newChain.AddRange(newNodes);
                continue;
            }

            if (!newChain.Contains(node))
            {
                newChain.Add(node);
            }
        }

        return newChain;
    }

    /// <summary>
    /// Collect the nodes that can be smoothed starting at the given node and smooth them
    /// </summary>
    /// <param name="node"></param>
    /// <param name="cfg"></param>
    /// <returns></returns>
    private static List<SupportNode> SmoothFromNode(SupportNode node, GraphContext cfg)
    {
        var smoothNodesData = BuildNodeRegionData(node);
        if (smoothNodesData.Points.Count < 3)
        {
            foreach (var oldNode in smoothNodesData.Nodes)
            {
                oldNode.IsProcessed = true;
            }
            return smoothNodesData.Nodes;
        }
        var smoothNodes = SmoothRegion(smoothNodesData, cfg);
        AssignToDropNode(smoothNodesData, smoothNodes, cfg);
        EnsureExtraWallPropagated(smoothNodesData.Nodes);
        return smoothNodesData.Nodes;
    }

    /// <summary>
    /// Make data container containing smoothing information corresponding to drop node structure
    /// Collects the first non-polygon child of the node, the node itself and its chain of parents
    /// </summary>
    /// <param name="node"></param>
    private static NodeRegionData BuildNodeRegionData(SupportNode node)
    {
        var data = new NodeRegionData();
        var current = node;

        if (node.Children.Count > 0)
        {
            var child = node.Children.First();
            if (child.Type != TreeNodeType.ePolygon)
            {
                data.Points.Add(child.Position);
                data.Distances.Add(child.Radius);
                data.Nodes.Add(child);
                data.Elevation += (float)child.Height;
            }
        }

        while (true)
        {
            data.Points.Add(current.Position);
            data.Distances.Add(current.Radius);
            data.Nodes.Add(current);
            data.Elevation += (float)current.Height;
            var parent = current.Parents.FirstOrDefault(p => p.Type != TreeNodeType.ePolygon);
            if (parent == null)
            {
                break;
            }
            current = parent;
        }

        return data;
    }

    /// <summary>
    /// Smooth positions and radii by repeatedly averaging each inner point with its neighbours
    /// </summary>
    /// <param name="input"></param>
    /// <param name="cfg"></param>
    /// <returns></returns>
    private static SmoothedRegionData SmoothRegion(NodeRegionData input, GraphContext cfg)
    {
        // Copy data
        var oldXyz = new List<Point2D>(input.Points);
        var newXyz = new List<Point2D>(oldXyz);
        var oldR = new List<double>(input.Distances);
        var newR = new List<double>(oldR);

        // Smooth loop
        for (int iteration = 0; iteration < cfg.IterationCount; iteration++)
        {
            // Smooth
            for (int zz = 1; zz < oldXyz.Count - 1; zz++)
            {
                // Arithmetic average
                var avgPoint = (oldXyz[zz - 1] + oldXyz[zz] + oldXyz[zz + 1]) / 3d;
                newXyz[zz] = avgPoint;
                var avgRadius = (oldR[zz - 1] + oldR[zz] + oldR[zz + 1]) / 3d;
                newR[zz] = avgRadius;
            }

            // Swap lists for next iteration
            if (iteration < cfg.IterationCount - 1)
            {
                (newXyz, oldXyz) = (oldXyz, newXyz);
                (newR, oldR) = (oldR, newR);
            }
        }

        var smoothMovement = new List<Point2D>();
        // Insert into Movement list, return
        for (int i = 0; i < newXyz.Count; i++)
        {
            if (i == 0 || i == newXyz.Count - 1)
            {
                smoothMovement.Add(new Point2D(0L, 0L));
            }
            else
            {
                var movement = (newXyz[i + 1] - newXyz[i - 1]) / 2d;
                smoothMovement.Add(movement);
            }
        }

        return new SmoothedRegionData()
        {
            Outline = newXyz,
            Radii = newR,
            Anchors = smoothMovement
        };
    }

    /// <summary>
    /// Assign values to nodes
    /// </summary>
    /// <param name="input"></param>
    /// <param name="smoothed"></param>
    /// <param name="cfg"></param>
    private static void AssignToDropNode(NodeRegionData input, SmoothedRegionData smoothed, GraphContext cfg)
    {
        for (int i = 0; i < input.Nodes.Count; i++)
        {
            var oldNode = input.Nodes[i];

            oldNode.Position = smoothed.Outline[i];
            oldNode.Radius = smoothed.Radii[i];
            oldNode.Movement = smoothed.Anchors[i];
            oldNode.IsProcessed = true;
            oldNode.NeedExtraWall = IsNodeNeedExtraWall(oldNode, input, cfg);
        }
    }

    /// <summary>
    /// If node needs extra wall?
    /// </summary>
    /// <param name="node"></param>
    /// <param name="input"></param>
    /// <param name="cfg"></param>
    /// <returns></returns>
    private static bool IsNodeNeedExtraWall(SupportNode node, NodeRegionData input, GraphContext cfg)
    {
        var a = node.Parents.Count > 1;
        var b = Math.Abs(node.Movement.X) > cfg.MaxMovement || Math.Abs(node.Movement.Y) > cfg.MaxMovement;
        var c = input.Elevation > cfg.ElevationThreshold && node.DistanceToTopMM < cfg.DistanceToTopThresholdMM;
        return a || b || c;
    }

    /// <summary>
    /// Ensure all nodes between the first and the last node needing an extra wall
    /// also have the ExtraWall attribute
    /// </summary>
    /// <param name="nodes"></param>
    private static void EnsureExtraWallPropagated(List<SupportNode> nodes)
    {
        int first = -1;
        int last = -1;
        for (int i = 0; i < nodes.Count; ++i)
        {
            if (nodes[i].NeedExtraWall)
            {
                if (first < 0)
                {
                    first = i;
                }
                last = i;
            }
        }
        if (last >= 0 && first >= 0 && last > first)
        {
            for (int i = first + 1; i < last; i++)
            {
                nodes[i].NeedExtraWall = true;
            }
        }
    }

    /// <summary>
    /// Statistics of the smoothed chains
    /// </summary>
    /// <param name="oldChains"></param>
    /// <param name="newChains"></param>
    /// <returns></returns>
    private static SmoothingStatistics ComputeSmoothingStatistics(
        Dictionary<int, List<SupportNode>> oldChains,
        Dictionary<int, List<SupportNode>> newChains)
    {
        int extraWallNodeCount = 0;
        int rootNodeCount = 0;
        int movedNodeCount = 0;
        double totalMovement = 0d;

        foreach (var nodes in newChains.Values)
        {
            foreach (var node in nodes)
            {
                if (node.NeedExtraWall)
                {
                    extraWallNodeCount++;
                }

                var movement = Math.Sqrt((double)(node.Movement.X * node.Movement.X + node.Movement.Y * node.Movement.Y));
                if (movement > 0d)
                {
                    totalMovement += movement;
                    movedNodeCount++;
                }

                if (node.Parents.Count == 0)
                {
                    rootNodeCount++;
                }
            }
        }

        return new SmoothingStatistics
        {
            SampleCount = extraWallNodeCount,
            SampleIndex = rootNodeCount,
            SampleSpacing = movedNodeCount > 0 ? totalMovement / movedNodeCount : 0d
        };
    }
    #endregion SmoothNodes
    #region DrawCircles

    /// <summary>
    /// DrawCircles
    /// </summary>
    /// <param name="smoothNodesResult"></param>
    /// <param name="layers"></param>
    /// <param name="sessionSet"></param>
    /// <param name="token"></param>
    /// <param name="progressCallback"></param>
    /// <returns></returns>
    public static async Task<DrawCirclesResult> DrawCirclesAsync(
        SmoothNodesResult smoothNodesResult,
        List<SupportLayerData> layers,
        SessionSet sessionSet,
        CancellationToken token = default,
        Action<int> progressCallback = default)
    {
        using var _ = new ScopeTimeLogger($"drawCircles take ms: ");

        var result = new DrawCirclesResult();

        var config = smoothNodesResult.Config;

        result.DropNodes = smoothNodesResult.Nodes;
        result.Layers = layers;
        result.Config = config;
        result.JunctionPointCount = 0;

        result.DropNodeCount = result.DropNodes.ToList().Sum(n => n.Value.Count);

        // Empty layers
        if (result.Layers == null || result.Layers.Count < 1)
        {
            return result;
        }

        progressCallback?.Invoke(0);

        // Draw drop node structures layer by layer
        LogMemoryUsage("drawCircles: pre async");
        await Task.Run(() =>
        {
            var timer = Stopwatch.StartNew();
            DrawNodesToLayers(result.DropNodes, result.Layers, config);
            timer.Stop();
            Console.WriteLine($">>Before DrawSmoothCirclesToLayerParallel: {timer.ElapsedMilliseconds}ms");
        });

        Console.WriteLine($">>Tree structure created and saved");
        LogMemoryUsage("drawCircles: post async");
        result.SupportAreas = ContourCacheByIndex.ToDictionary(pair => layers[pair.Key], pair => (pair.Value, (List<List<List<IntPoint>>>)null));
        result.Success = true;

        // Cleanup massive cache structure
        ContourCacheByIndex.Clear();

        progressCallback?.Invoke(100);

        // Calculate density
        result.DroppingOnTopDensity = 1;

        Console.WriteLine($">>Support area down fill rate on model: {result.DroppingOnTopDensity * 100:0.0}%");
        return result;
    }

    /// <summary>
    /// Memory usage probe, debug use
    /// </summary>
    /// <param name="message"></param>
    private static void LogMemoryUsage(string message)
    {
        var memoryUsageMB = System.Diagnostics.Process.GetCurrentProcess().WorkingSet64 / (1024.0 * 1024.0);
    }

    /// <summary>
    /// Draw nodes per layer in parallel
    /// </summary>
    /// <param name="dropNodes"></param>
    /// <param name="layers"></param>
    /// <param name="dropCfg"></param>
    private static void DrawNodesToLayers(
        Dictionary<int, List<SupportNode>> dropNodes,
        List<SupportLayerData> layers,
        TreeSupportConfig dropCfg)
    {
        ContourCacheByIndex.Clear();

        var layersToModify = new HashSet<int>();

        foreach (var chain in dropNodes)
        {
            layersToModify.Add(chain.Key);
            foreach (var node in chain.Value)
            {
                if (node.LayerIndex < 0 || node.LayerIndex >= layers.Count)
                {
                    continue;
                }
                layersToModify.Add(node.LayerIndex);
            }
        }

        System.Threading.Tasks.Parallel.ForEach(
            layersToModify,
            new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount },
            layerIndex =>
            {
                var layer = layers[layerIndex];
                // a circle of its radius at each node of the layer, less the model grown by the XY distance
                var circles = dropNodes.Values.SelectMany(nodes => nodes).Where(node => node.Valid && node.LayerIndex == layerIndex)
                    .Select(node => CreateCirclePolygon(node.Radius, 24, false, 0.0).Select(p => new IntPoint(p.X + node.Position.X, p.Y + node.Position.Y)).ToList())
                    .ToList();
                if (circles.Count > 0)
                    ContourCacheByIndex[layerIndex] = PolygonHelper.Difference(PolygonHelper.ProcessIntoSeparateIsland(UniteNonZero(circles)),
                        GetCollision(layers, 0.0, layerIndex, dropCfg), 10);
            });
    }
    #endregion DrawCircles
}
