/*
 * Holds helpers for tree support generation. They turn one layer's overhang regions into tip
 * nodes, keep newly placed nodes apart on a coarse grid, precompute avoidance and collision data
 * for each layer and height, and run overhang detection asynchronously. ProcessLayer selects a
 * layer's regions through LayerFilter and files the generated nodes at a lower layer index.
 * CreateNode registers every point it examines in GridBuckets, so later points are tested against
 * it. The layer-height workers update their progress counters under a shared lock object. The
 * detection state machine prepares its input, runs detection on a pool task, and turns failures
 * into an error message on the result.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Cyrinia.SettingsDB.Models;
using MSClipperLib;

namespace Cyrinia.EntityFiller;

public static partial class SupportHelper
{
    private sealed partial class ContactPointsState
    {
        internal void ProcessLayer(int layerIndex)
        {
            LayerFilter filter = new LayerFilter();
            filter.TargetLayer = layerIndex;
            // When cancellation has been requested, the method returns before any node generation,
            // so the layer is never added to PendingLayers.
            if (Context.CancelToken.IsCancellationRequested)
            {
                return;
            }

            // Keeps only regions whose LayerIndex equals layerIndex; a layer without such regions
            // produces nothing.
            List<OverhangRegion> layerRegions = Context.OverhangRegions.Where(filter.MatchesLayer).ToList();
            if (!layerRegions.Any())
            {
                return;
            }

            List<SupportNode>? nodes = SupportHelper.GenerateTipNodes(Context.Layers, Context.Layers[filter.TargetLayer], LayerZ, layerRegions, CollisionPoints, TreeConfig, filter.TargetLayer);
            if (nodes != null && nodes.Any())
            {
                // Nodes are filed below the overhang. With air gaps on, layer 20 and
                // SupportAirGapTop 2 give index 17; with them off, the index is 19. Any list
                // already at that index is replaced.
                int targetIndex = TreeConfig.SupportDoAirgaps ? (filter.TargetLayer - TreeConfig.SupportAirGapTop - 1) : (filter.TargetLayer - 1);
                NodesByLayer[targetIndex] = nodes;
                // PendingLayers records the overhang layer itself, not the lower index the nodes
                // were filed under.
                PendingLayers.Add(filter.TargetLayer);
            }
        }
    }

    /// <summary>
    /// Carries the target layer so that MatchesLayer can serve as a Where predicate.
    /// </summary>
    private sealed class LayerFilter
    {
        public int TargetLayer;

        internal bool MatchesLayer(OverhangRegion region)
        {
            return region.LayerIndex == TargetLayer;
        }
    }

    /// <summary>
    /// Shared placement state for one layer. GridBuckets persists across CreateNode calls, so
    /// spacing holds between all points placed through this context.
    /// </summary>
    private sealed class SupportGenerationContext
    {
        public long GridScale;

        public Dictionary<IntPoint, List<IntPoint>> GridBuckets;

        public double CurrentPrintZ;

        public double LastPrintZ;

        public double MinLayerGap;

        public int AirGapLayers;

        public int NodeLayerIndex;

        public double NodeHeight;

        public int TopDistance;

        public bool IsSharpTail;

        public TreeSupportConfig InterfaceConfig;

        public List<SupportNode> CreatedNodes;

        /// <summary>
        /// Returns null when the point is too close to an earlier point or when the layer gap is
        /// too small; otherwise it builds, records and returns a circle node.
        /// </summary>
        internal SupportNode? CreateNode(IntPoint point, List<List<IntPoint>> overhang, double radius, bool ignoreNeighbors, bool applyAirGap)
        {
            long spacing = GridScale;
            // Buckets the point by integer division by spacing + 1. With spacing 1000, point
            // (2500, 3100) falls in cell (2, 3).
            IntPoint cell = new IntPoint(point.X / ((spacing + 1) / 1), point.Y / ((spacing + 1) / 1), 0L);
            // With ignoreNeighbors set, the spacing test is skipped, but the point is still
            // registered below.
            if (!ignoreNeighbors)
            {
                // Scans the 3x3 block of cells around the point. Spacing 1000 with points (0,0)
                // and (600,700) gives 360000 + 490000 = 850000, which is below 1000000, so the
                // point is rejected. A distance exactly equal to spacing is accepted.
                for (int j = -1; j <= 1; j++)
                {
                    for (int k = -1; k <= 1; k++)
                    {
                        IntPoint key = new IntPoint(cell.X + j, cell.Y + k, 0L);
                        if (!GridBuckets.TryGetValue(key, out List<IntPoint> bucket))
                        {
                            continue;
                        }

                        foreach (IntPoint existing in bucket)
                        {
                            long deltaX = point.X - existing.X;
                            long deltaY = point.Y - existing.Y;
                            if (deltaX * deltaX + deltaY * deltaY < spacing * spacing)
                            {
                                return null;
                            }
                        }
                    }
                }
            }

            if (!GridBuckets.ContainsKey(cell))
            {
                GridBuckets[cell] = new List<IntPoint>();
            }

            // The point is registered before the layer-gap check, so it blocks nearby later points
            // even when no node is returned for it.
            GridBuckets[cell].Add(point);
            // When the distance from LastPrintZ to CurrentPrintZ is below MinLayerGap, the method
            // creates no node.
            if (CurrentPrintZ - LastPrintZ < MinLayerGap)
            {
                return null;
            }

            // DistanceToTop is stored as the negated TopDistance. The roof layer count is taken
            // from the interface config only when top interfaces are enabled, and is 0 otherwise.
            SupportNode supportNode = new SupportNode
            {
                Position = new Point2D(point.X, point.Y),
                LayerIndex = NodeLayerIndex,
                PrintZ = CurrentPrintZ,
                Height = NodeHeight,
                Radius = radius,
                DistanceToTop = -TopDistance,
                DistanceToTopMM = 0.0,
                Valid = true,
                ToBuildplate = true,
                Overhang = overhang,
                IsSharpTail = IsSharpTail,
                SupportRoofLayersBelow = (InterfaceConfig.GenerateSupportTopInterface ? InterfaceConfig.InterfaceTopLayers : 0),
                Type = TreeNodeType.eCircle,
                IsCorner = false
            };
            // Accepted nodes are both returned and collected in CreatedNodes.
            CreatedNodes.Add(supportNode);
            return supportNode;
        }
    }

    private sealed class LayerContext2
    {
        public double[] ZByLayer;

        public List<SupportLayerData> LayerData;

        /// <summary>
        /// Indexes ZByLayer directly, so an index outside the array throws
        /// IndexOutOfRangeException.
        /// </summary>
        internal double GetZ(int layerIndex)
        {
            return ZByLayer[layerIndex];
        }
    }

    private sealed class CollisionRegionWorker
    {
        public AvoidanceCache Avoidance;

        public TreeSupportConfig Settings;

        public object LockTarget;

        public int NextIndex;

        public int CounterTwo;

        public Dictionary<int, HashSet<double>> LayerHeightSets;

        public string OutputDirectory;

        public object DebugLock;

        public int DebugCounter;

        public HashSet<double> Heights;

        public LayerContext2 LayerStore;

        /// <summary>
        /// For each height of one layer, requests avoidance at that height and collision at height
        /// 0 and at the height itself; the returned values are not kept here.
        /// </summary>
        internal void ProcessLayerHeights(KeyValuePair<int, HashSet<double>> entry)
        {
            int key = entry.Key;
            foreach (double item in entry.Value)
            {
                Avoidance.GetAvoidance(key, item);
                GetCollision(LayerStore.LayerData, 0.0, key, Settings);
                GetCollision(LayerStore.LayerData, item, key, Settings);
                // The shared lock keeps the counters consistent when entries are processed
                // concurrently. NextIndex counts heights, and CounterTwo counts the two collision
                // calls made for each height.
                lock (LockTarget)
                {
                    NextIndex++;
                    CounterTwo += 2;
                }
            }
        }

        /// <summary>
        /// Uses the heights recorded for this layer in LayerHeightSets; only when the layer has no
        /// entry does it fall back to the shared Heights set.
        /// </summary>
        internal void ExportLayers(int layerIndex)
        {
            try
            {
                if (LayerHeightSets.TryGetValue(layerIndex, out HashSet<double>? value))
                {
                    foreach (double item in value)
                    {
                        Path.Combine(OutputDirectory, $"precomp_layer_{layerIndex:D4}_z_{item:F3}.png");
                        Avoidance.GetAvoidance(layerIndex, item);
                        GeometryUtils.IslandsToPolygons(SupportHelper.GetCollision(LayerStore.LayerData, 0.0, layerIndex, Settings));
                        // DebugCounter counts one processed height per iteration, guarded by
                        // DebugLock.
                        lock (DebugLock)
                        {
                            DebugCounter++;
                        }
                    }

                    // Returning here keeps the fallback loop from also running for layers that
                    // have recorded heights.
                    return;
                }

                // An exception in either loop ends the work for this layer without being rethrown
                // to the caller.
                foreach (double item2 in Heights)
                {
                    Path.Combine(OutputDirectory, $"debug_fallback_layer_{layerIndex:D4}_z_{item2:F3}.png");
                    Avoidance.GetAvoidance(layerIndex, item2);
                    GeometryUtils.IslandsToPolygons(GetCollision(LayerStore.LayerData, 0.0, layerIndex, Settings));
                    lock (DebugLock)
                    {
                        DebugCounter++;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Runs the same per-height avoidance and collision pattern as ProcessLayerHeights, with its
    /// own lock and counters.
    /// </summary>
    private sealed class AvoidanceWorker
    {
        public AvoidanceCache Cache;

        public List<SupportLayerData> Layers;

        public TreeSupportConfig Config;

        public object Lock;

        public int NodeCounter;

        public int Counter;

        internal void ProcessHeights(KeyValuePair<int, HashSet<double>> entry)
        {
            int key = entry.Key;
            foreach (double item in entry.Value)
            {
                Cache.GetAvoidance(key, item);
                GetCollision(Layers, 0.0, key, Config);
                GetCollision(Layers, item, key, Config);
                lock (Lock)
                {
                    NodeCounter++;
                    Counter += 2;
                }
            }
        }
    }

    private sealed class NodeExcludeFilter
    {
        public SupportNode Excluded;

        public Func<SupportNode, bool> Predicate;

        /// <summary>
        /// Compares by reference, so an equal but distinct node still counts as other.
        /// </summary>
        internal bool IsOtherValid(SupportNode node)
        {
            return !ReferenceEquals(node, Excluded) && node.Valid;
        }
    }

    [StructLayout(LayoutKind.Auto)]
    private struct OverhangDetectionStateMachine : IAsyncStateMachine
    {
        public int State;

        public AsyncTaskMethodBuilder<OverhangDetectionResult> Builder;

        public List<SupportLayerData> Layers;

        public SessionSet Session;

        public CancellationToken CancelToken;

        public Action<int> Progress;

        private OverhangDetectionInput WorkState;

        private OverhangDetectionResult Result;

        private Stopwatch Timer;

        private TaskAwaiter Awaiter;

        /// <summary>
        /// A state other than 0 means a first entry and builds the input; state 0 means a resume
        /// after the detection task finished.
        /// </summary>
        void IAsyncStateMachine.MoveNext()
        {
            int state = State;
            OverhangDetectionResult result;
            try
            {
                if (state != 0)
                {
                    WorkState = new OverhangDetectionInput();
                    WorkState.Layers = Layers;
                    WorkState.Session = Session;
                    WorkState.Config = SupportHelper.CreateOverhangDetectionConfigFromSessionSet(WorkState.Session);
                    WorkState.CancelToken = CancelToken;
                    WorkState.ProgressCallback = Progress;
                    Result = new OverhangDetectionResult();
                    Result.Success = false;
                    Timer = Stopwatch.StartNew();
                }

                try
                {
                    // Null or empty layers end the call with Success false and a message rather
                    // than a faulted task.
                    if (state != 0 && (WorkState.Layers == null || WorkState.Layers.Count == 0))
                    {
                        Result.ErrorMessage = "No layers provided";
                        result = Result;
                    }
                    else
                    {
                        TaskAwaiter awaiter;
                        if (state != 0)
                        {
                            // Creates one OverhangLayer per input layer before detection fills
                            // them.
                            WorkState.Regions = new OverhangLayer[WorkState.Layers.Count];
                            for (int i = 0; i < WorkState.Layers.Count; i++)
                            {
                                WorkState.Regions[i] = new OverhangLayer();
                            }

                            double extrusionWidth = WorkState.Config.ExtrusionWidth;
                            // Layers are offset by the extrusion width before detection runs on
                            // them.
                            SupportHelper.OffsetAndPreserveDetails(WorkState.Layers, extrusionWidth);
                            // If the pool task has not yet finished, the state is saved as 0 and
                            // the method returns; the builder calls MoveNext again on completion.
                            awaiter = Task.Run(new Action(WorkState.RunOverhangDetection), WorkState.CancelToken).GetAwaiter();
                            if (!awaiter.IsCompleted)
                            {
                                State = 0;
                                Awaiter = awaiter;
                                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                return;
                            }
                        }
                        else
                        {
                            awaiter = Awaiter;
                            Awaiter = default(TaskAwaiter);
                            State = -1;
                        }

                        // GetResult rethrows any detection failure, including cancellation, and
                        // the handler below turns it into ErrorMessage.
                        awaiter.GetResult();
                        // Replaces the prepared result with one built from the filled regions and
                        // the elapsed time.
                        Result = SupportHelper.BuildOverhangResult(WorkState.Regions, Timer.Elapsed);
                        result = Result;
                    }
                }
                catch (Exception ex)
                {
                    Result.ErrorMessage = "Overhang detection failed: " + ex.Message;
                    result = Result;
                }
            }
            catch (Exception exception)
            {
                // Only failures outside the inner handler fault the returned task.
                State = -2;
                WorkState = null;
                Result = null;
                Timer = null;
                Builder.SetException(exception);
                return;
            }

            // State -2 marks completion, and clearing the fields drops references to the layers
            // and regions.
            State = -2;
            WorkState = null;
            Result = null;
            Timer = null;
            Builder.SetResult(result);
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            // Forwards the boxed state machine to the builder so that resumption uses the same
            // instance.
            Builder.SetStateMachine(stateMachine);
        }
    }

    [StructLayout(LayoutKind.Auto)]
    private partial struct DrawCirclesStateMachine : IAsyncStateMachine
    {
        /// <summary>
        /// Holds the inputs for the circle-drawing operation; its awaiter yields a dictionary of
        /// AvoidanceLayer values keyed by int.
        /// </summary>
        public int State;

        public AsyncTaskMethodBuilder<DrawCirclesResult> Builder;

        public Action<int> Progress;

        public SessionSet Session;

        public SmoothNodesResult SmoothResult;

        public List<SupportLayerData> Layers;

        public CancellationToken CancelToken;

        private CircleDrawContext WorkState;

        private DrawCirclesResult Result;

        private DateTime StartTime;

        private TaskAwaiter<Dictionary<int, AvoidanceLayer>> Awaiter;
    }
}
