using System.Diagnostics;
using MSClipperLib;

namespace Cyrinia.EntityFiller;

// Members of the tree support stage results and nodes that the stages pass along and no fragment declares.
public static partial class SupportHelper
{
    public partial class DropNodesResult
    {
        /// <summary>The tree support settings the nodes were dropped with.</summary>
        public TreeSupportConfig Config { get; set; }

        /// <summary>The dropped nodes by layer.</summary>
        public Dictionary<int, List<SupportNode>> Nodes
        {
            get => NodesByLayer;
            set => NodesByLayer = value;
        }

        /// <summary>The node chains by layer (the nodes keep their parent and child links).</summary>
        public Dictionary<int, List<SupportNode>> ChainList => NodesByLayer;

        public Dictionary<int, List<SupportNode>> LayerNodes
        {
            get => NodesByLayer;
            set => NodesByLayer = value;
        }
    }

    public partial class SmoothNodesResult
    {
        public Dictionary<int, List<SupportNode>> Nodes
        {
            get => nodesByLayer;
            set => nodesByLayer = value;
        }

        public TreeSupportConfig Config { get; set; }
    }

    public partial class DrawCirclesResult
    {
        public Dictionary<int, List<SupportNode>> DropNodes { get; set; }

        public List<SupportLayerData> Layers { get; set; }

        public TreeSupportConfig Config { get; set; }

        public int JunctionPointCount { get; set; }

        public int DropNodeCount { get; set; }

        /// <summary>Share of the support that comes down on the model rather than the plate (0..1).</summary>
        public double DroppingOnTopDensity { get; set; }
    }

    public partial class SupportNode
    {
        public TreeNodeType NodeType
        {
            get => Type;
            set => Type = value;
        }

        public TreeNodeType TreeNodeType => Type;

        /// <summary>A tip: the node an overhang hangs on, with nothing above it.</summary>
        public bool IsTip => Parents.Count == 0 && Parent == null;

        public bool IsVisible => Valid;

        public double TrunkRadius => Radius;

        /// <summary>Why the node became invalid: 0 none, 1 excluded, 2 off the build plate, 3 broken branch.</summary>
        public int Reason { get; set; }

        public int Layer => LayerIndex;

        /// <summary>The position before smoothing moved the node, if it moved.</summary>
        public Point2D? OriginalPosition { get; set; }

        /// <summary>A node is well connected when its parents and children are in the chains of their own layers.</summary>
        public bool IsValidConnection(Dictionary<int, List<SupportNode>> chainList)
        {
            if (!Valid)
                return false;

            foreach (var parent in Parents)
            {
                if (!chainList.TryGetValue(parent.LayerIndex, out var nodes) || !nodes.Contains(parent))
                    return false;
            }

            foreach (var child in Children)
            {
                if (!chainList.TryGetValue(child.LayerIndex, out var nodes) || !nodes.Contains(child))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Drops the links to nodes that are missing from the chains; the node stays valid when a link is left.
        /// </summary>
        public bool IsPeriodicityValid(Dictionary<int, List<SupportNode>> chainList)
        {
            Parents.RemoveAll(parent => !chainList.TryGetValue(parent.LayerIndex, out var nodes) || !nodes.Contains(parent));
            Children.RemoveAll(child => !chainList.TryGetValue(child.LayerIndex, out var nodes) || !nodes.Contains(child));
            Reason = Parents.Count == 0 && Children.Count == 0 ? 3 : Reason;
            return Parents.Count > 0 || Children.Count > 0;
        }
    }

    public partial class TreeSupportConfig
    {
        /// <summary>The tree settings as the smoothing stage reads them.</summary>
        public static implicit operator SupportConfig(TreeSupportConfig config)
        {
            if (config == null)
                return SupportConfig.Default;

            return new SupportConfig
            {
                LayerHeight = (float)config.LayerHeight,
                SupportExtrusionWidth = (float)config.SupportExtrusionWidth,
                TreeSupportBranchAngle = config.SupportAngleDegree,
                TreeSupportWallCount = config.WallCount,
                BaseRadius = (float)config.BaseRadius,
                RadiusSampleResolution = (float)config.RadiusSampleResolution,
                MinBranchRadius = (float)config.MinRadius,
                SupportOnBuildPlateOnly = config.IsBuildOnBuildplateOnly,
                SupportInterfaceTopLayers = config.InterfaceTopLayers
            };
        }
    }
}

/// <summary>Logs how long a scope took (debug output) when it is disposed.</summary>
internal sealed class ScopeTimeLogger : IDisposable
{
    private readonly string _message;
    private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

    public ScopeTimeLogger(string message)
    {
        _message = message;
    }

    public void Dispose()
    {
        _stopwatch.Stop();
        Debug.WriteLine($"{_message}{_stopwatch.ElapsedMilliseconds}");
    }
}

/// <summary>Forwards stage progress (0..100) to a callback.</summary>
internal sealed class ProgressReporter
{
    public Action<int> Callback;

    public void ReportProgress(double progress)
    {
        Callback?.Invoke((int)Math.Clamp(progress, 0, 100));
    }
}
