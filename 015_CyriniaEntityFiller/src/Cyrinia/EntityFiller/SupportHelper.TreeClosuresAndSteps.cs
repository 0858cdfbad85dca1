using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.SettingsDB.Models;
using MSClipperLib;

namespace Cyrinia.EntityFiller;

// Closure classes (with the bodies of their lambdas) and steps of the variant support fragments,
// declared from their use.
public static partial class SupportHelper
{
    /// <summary>State of the line step of the tree building: each node gets its child on the layer below.</summary>
    private sealed class TreeBuildContext
    {
        public List<List<SupportNode>> NodeGroups;
        public int LayerCount;
        public List<SupportLayerData> LayerData;
        public TreeSupportConfig Config;
        public int EndIndex;
        public AvoidanceCache Avoidance;
        public MinimumSpanningTree Spanning;
        public Dictionary<Point2D, SupportNode> NodeByPoint;
        public int ProcessedCount;
        public List<List<IntPoint>> Outline;
        public ConcurrentDictionary<(Point2D, Point2D), bool> ValidityCache;
        public int StartIndex;
        public object LockObject;

        /// <summary>A polygon node keeps its overhang, a fading node shrinks, every other node moves towards its neighbours.</summary>
        internal void ProcessNode(SupportNode node)
        {
            if (!node.Valid)
                return;

            if (node.Type == TreeNodeType.ePolygon)
                ConnectBranchToPolygon(node, NodeGroups, EndIndex, LayerCount, LayerData, Config, LockObject, ref StartIndex, Avoidance);
            else if (node.Fading)
                ConnectBranchToAbstractCircle(node, NodeGroups, LayerCount, LayerData, Config, LockObject, ref StartIndex);
            else
                ConnectBranchUntilBuildplate(node, Spanning, NodeByPoint, NodeGroups, EndIndex, LayerCount, LayerData, Config, ProcessedCount,
                    LockObject, ref StartIndex, Outline, ValidityCache, Avoidance);
        }
    }

    /// <summary>State of the merge step of the tree building: counts the merged nodes and the nodes made on the layer below.</summary>
    private sealed class SupportBuildState
    {
        public MinimumSpanningTree Spanning;
        public Dictionary<Point2D, SupportNode> NodeByPoint;
        public List<List<SupportNode>> NodeGroups;
        public int LayerCount;
        public List<SupportLayerData> Layers;
        public TreeSupportConfig Config;
        public int StartIndex;
        public int EndIndex;
        public AvoidanceCache Avoidance;
        public IndexPair Plan;
        public object LockObject;

        /// <summary>A polygon node merges with its neighbours, two lone nodes meet halfway, a node with more neighbours takes in the near ones.</summary>
        internal void ProcessNode(SupportNode node)
        {
            if (!node.Valid)
                return;

            var neighbours = Spanning.GetAdjacentNodes(node.Position);
            if (node.Type == TreeNodeType.ePolygon)
                ConnectToSameLayerNodes(node, neighbours, NodeByPoint, NodeGroups, LayerCount, Layers, Config, LockObject, ref Plan);
            else if (neighbours.Count == 1)
                CreateIntermediateNodes(node, neighbours[0], NodeByPoint, Spanning, NodeGroups, StartIndex, LayerCount, Layers, Config, EndIndex,
                    LockObject, ref Plan, Avoidance);
            else if (neighbours.Count > 1)
                MergeNearbyNodes(node, neighbours, NodeByPoint, StartIndex, LayerCount, Layers, Config, LockObject, ref Plan);
        }
    }

    /// <summary>The closure of DrawCircles' progress callbacks.</summary>
    private sealed class CircleDrawContext
    {
        public Action<int> ProgressCallback;
    }

    // The compiled body of DrawCircles keeps only its fields; DrawCircles' source (SupportHelper.6.cs) holds its steps.
    private partial struct DrawCirclesStateMachine
    {
        void IAsyncStateMachine.MoveNext()
        {
            WorkState = new CircleDrawContext { ProgressCallback = Progress };
            StartTime = DateTime.Now;
            try
            {
                Result = DrawCircles(Layers, Session, SmoothResult, WorkState.ProgressCallback, CancelToken).GetAwaiter().GetResult();
            }
            catch (Exception exception)
            {
                State = -2;
                Builder.SetException(exception);
                return;
            }

            State = -2;
            Builder.SetResult(Result);
        }

        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            Builder.SetStateMachine(stateMachine);
        }
    }

    /// <summary>
    /// State of the avoidance layer building: each node puts its footprint (a circle of its radius), the footprint
    /// shrunk by a wall, the ring between them and its outline into the bags.
    /// </summary>
    private sealed class PolygonBagState
    {
        public AvoidanceData Workspace;
        public TreeSupportConfig Config;
        public SupportLayerData Layer;
        public List<SupportLayerData> Layers;
        public int LayerIndex;
        public ConcurrentBag<List<List<IntPoint>>> AreaBag;
        public ConcurrentBag<List<List<IntPoint>>> InsetBag;
        public ConcurrentBag<List<List<IntPoint>>> BorderBag;
        public ConcurrentBag<List<IntPoint>> PathBag;

        internal void ProcessNode(SupportNode node)
        {
            if (node == null || !node.Valid)
                return;

            var radiusMM = Math.Max(node.Radius, Config?.MinBranchRadiusMM ?? 0.5);
            var circle = CreateCirclePolygon(radiusMM, 24, false, 0.0)
                .Select(p => new IntPoint(p.X + node.Position.X, p.Y + node.Position.Y)).ToList();
            var area = new List<List<IntPoint>> { circle };
            AreaBag.Add(area);
            PathBag.Add(circle);

            var wall = GeometryUtils.MMToMicrons(Config?.WallLineWidth ?? 0.4);
            var inset = PolygonHelper.Offset(area, -wall, 10, true);
            if (inset.Count > 0)
            {
                InsetBag.Add(inset);
                var ring = PolygonHelper.Difference(area, inset, 10).SelectMany(island => island).ToList();
                if (ring.Count > 0)
                    BorderBag.Add(ring);
            }
            else
            {
                BorderBag.Add(area);
            }
        }
    }

    private partial class LayerCollisionMap
    {
        /// <summary>Records the polygons of the given level.</summary>
        private void RecordPolygons(List<List<IntPoint>> polygons, int level)
        {
            AddRegion(polygons, level);
        }

        public void AddRegion(List<List<IntPoint>> polygons, int level)
        {
            if (polygons == null || polygons.Count == 0)
                return;

            if (!RegionsByIndex.TryGetValue(level, out var regions))
                RegionsByIndex[level] = regions = new List<List<List<IntPoint>>>();
            regions.Add(polygons);
            Version++;
        }

        /// <summary>A group is small when all its regions fit into a square a bridge can span.</summary>
        public bool IsSmall(OverhangDetectionConfig config)
        {
            var points = RegionsByIndex.Values.SelectMany(r => r).SelectMany(island => island).SelectMany(path => path).ToList();
            if (points.Count == 0)
                return true;
            var limit = Math.Max(config.MaxBridgeLengthMicrons, config.ExtrusionWidthMicrons);
            return points.Max(p => p.X) - points.Min(p => p.X) <= limit && points.Max(p => p.Y) - points.Min(p => p.Y) <= limit;
        }
    }

    /// <summary>Merge step for the nodes that go to the build plate.</summary>
    private static IndexPair Tree(Dictionary<Point2D, SupportNode> outside, MinimumSpanningTree mst,
        ConcurrentDictionary<(Point2D, Point2D), bool> connectsTheMembers, List<List<IntPoint>> collisionAreas,
        List<List<SupportNode>> sampleTreesOnLayers, int layerNr, int tipLayerNr, List<SupportLayerData> layerData,
        TreeSupportConfig config, int i, AvoidanceCache caches)
    {
        return SetupProcessingContext(outside, mst, connectsTheMembers, collisionAreas, sampleTreesOnLayers, layerNr, tipLayerNr, layerData, config, i, caches);
    }

    /// <summary>A zone's support: its whole area, and that area less the interface (top contact) part as the infill.</summary>
    private static (int Zone, List<List<List<IntPoint>>> ZoneAreasPrintedCombined, List<List<List<IntPoint>>> ZoneInfillPrintedCombined) ProcessZone(
        int index, List<(List<SupportLayerData> TouchlessSupportLayers, SupportMacroLayerAreas supportMacroLayerAreas)> macroLayerAreas,
        int topInterfaceLayerCount, int bottomInterfaceLayerCount)
    {
        var zone = macroLayerAreas[index].supportMacroLayerAreas;
        var whole = zone?.WholeSupportArea ?? new List<List<List<IntPoint>>>();
        var interfaces = new List<List<List<IntPoint>>>();

        for (var i = index; i <= index + topInterfaceLayerCount && i < macroLayerAreas.Count; i++)
        {
            var top = macroLayerAreas[i].supportMacroLayerAreas?.TopContactArea;
            if (top.TrueAny())
                interfaces = interfaces.JoinPoly(top);
        }
        for (var i = index; i >= index - bottomInterfaceLayerCount && i >= 0; i--)
        {
            var bottom = macroLayerAreas[i].supportMacroLayerAreas?.BottomContactArea;
            if (bottom.TrueAny())
                interfaces = interfaces.JoinPoly(bottom);
        }

        var infill = whole.TrueAny() && interfaces.TrueAny() ? PolygonHelper.Difference(whole, interfaces, 10) : whole;
        return (index, whole, infill);
    }

    /// <summary>The support areas of one micro layer from its own outline (the dilation starts from the model's contours).</summary>
    private static (SupportLayerData ContactLayer, SupportMicroLayerAreas SupportApplyDownLayersDict) MicroDilateSupportZone(SupportLayerData layer)
    {
        var outline = layer.Outline;
        var areas = new SupportMicroLayerAreas
        {
            SelfSupportedArea = outline,
            XyDistanceArea = outline,
            LoopCount = layer.LayerIndex
        };
        return (layer, areas);
    }

    /// <summary>The smoothing settings of a support configuration.</summary>
    private static GraphContext ToGraphContext(SupportConfig config)
    {
        return CreateSmoothConfig(config);
    }

    /// <summary>Resets the smoothing marks of all nodes.</summary>
    private static Task ConstructTimelineInitialization(Dictionary<int, List<SupportNode>> nodesByLayer, CancellationToken token)
    {
        return Task.Run(() =>
        {
            foreach (var node in nodesByLayer.Values.SelectMany(n => n))
            {
                token.ThrowIfCancellationRequested();
                node.Visited = false;
                node.Movement = Point2D.Zero;
            }
        }, token);
    }

    /// <summary>
    /// Smooths the nodes layer by layer: each node moves towards the mean of its parents and children,
    /// by at most the allowed movement of the context.
    /// </summary>
    private static Task<Dictionary<int, List<SupportNode>>> BuildTimeline(Dictionary<int, List<SupportNode>> nodesByLayer, GraphContext context,
        CancellationToken token, Action<double> progress)
    {
        return Task.Run(() =>
        {
            var result = new Dictionary<int, List<SupportNode>>();
            var maxMove = Math.Max(0.0, context.MaxMovement);
            var done = 0;
            foreach (var pair in nodesByLayer.OrderBy(p => p.Key))
            {
                token.ThrowIfCancellationRequested();
                foreach (var node in pair.Value)
                {
                    var linked = node.Parents.Concat(node.Children).Where(n => n != null).ToList();
                    if (linked.Count == 0 || !node.Valid)
                        continue;

                    var targetX = linked.Average(n => (double)n.Position.X);
                    var targetY = linked.Average(n => (double)n.Position.Y);
                    var dx = targetX - node.Position.X;
                    var dy = targetY - node.Position.Y;
                    var length = Math.Sqrt(dx * dx + dy * dy);
                    if (length > maxMove && length > 0)
                    {
                        dx *= maxMove / length;
                        dy *= maxMove / length;
                    }
                    node.OriginalPosition ??= node.Position;
                    node.Movement = new Point2D((long)Math.Round(dx), (long)Math.Round(dy));
                    node.Position = new Point2D(node.Position.X + (long)Math.Round(dx), node.Position.Y + (long)Math.Round(dy));
                    node.Visited = true;
                }
                result[pair.Key] = pair.Value;
                progress?.Invoke(20 + 60.0 * ++done / Math.Max(1, nodesByLayer.Count));
            }
            return result;
        }, token);
    }

    /// <summary>How far the smoothing moved the nodes: count of moved nodes, count of all nodes, mean movement.</summary>
    private static SmoothingStatistics ProjectTimelineUp(Dictionary<int, List<SupportNode>> original, Dictionary<int, List<SupportNode>> smoothed)
    {
        var nodes = smoothed.Values.SelectMany(n => n).ToList();
        var moved = nodes.Where(n => n.Movement.X != 0 || n.Movement.Y != 0).ToList();
        return new SmoothingStatistics
        {
            SampleCount = moved.Count,
            SampleIndex = nodes.Count,
            SampleSpacing = moved.Count == 0 ? 0.0 : moved.Average(n => Math.Sqrt((double)n.Movement.X * n.Movement.X + (double)n.Movement.Y * n.Movement.Y))
        };
    }

    /// <summary>The contact areas of one group of micro layers, united as a macro layer.</summary>
    private static Task<SupportMacroLayerAreas> HandleSingleNeighbourhood(Dictionary<SupportLayerData, SupportMicroLayerAreas> worldData,
        List<SupportLayerData> neighbourhood, int index, SessionSet session)
    {
        return Task.Run(() =>
        {
            var tops = neighbourhood.Where(worldData.ContainsKey).Select(l => worldData[l].TopContactArea ?? new List<List<List<IntPoint>>>()).ToList();
            var bottoms = neighbourhood.Where(worldData.ContainsKey).Select(l => worldData[l].BottomContactArea ?? new List<List<List<IntPoint>>>()).ToList();
            return new SupportMacroLayerAreas(tops, bottoms);
        });
    }

    /// <summary>Contact points of the tree support from the overhang regions (the contact point builder).</summary>
    private static ContactPointsResult BuildContactPoints(SessionSet session, List<SupportLayerData> layers, CancellationToken token, List<OverhangRegion> overhangRegions)
    {
        var builder = new ContactPointsBuilder
        {
            Session = session,
            Layers = layers,
            CancelToken = token,
            OverhangRegions = overhangRegions
        };
        return builder.BuildContactPoints();
    }
}
