using System.Reflection;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Slicer;
using MSClipperLib;

namespace Cyrinia.EntityFiller;

// Members of the support models the support stages use and no fragment declares, written from their use.
public static partial class SupportHelper
{
    public enum SupportLayerType
    {
        None = 0,
        SupportFull = 1,
        SupportPoints = 2
    }

    public enum OffsetCornersType
    {
        Round = 0,
        Square = 1,
        Miter = 2
    }

    public partial class SupportMicroLayerAreas
    {
        /// <summary>Cavities under the next layer's overhang, at the nozzle scale (they can't hold support).</summary>
        public List<List<List<IntPoint>>>? BottomSideCavities { get; set; }

        /// <summary>The XY distance area without the bottom side cavities.</summary>
        public List<List<List<IntPoint>>>? OffsetedByBottomSideCavities { get; set; }

        public List<List<List<IntPoint>>>? MicrolayerTopContactArea { get; set; }

        public List<List<List<IntPoint>>>? MicrolayerBottomContactArea { get; set; }

        /// <summary>The support area trimmed by the air gaps of the neighbouring layers.</summary>
        public List<List<List<IntPoint>>>? SeparatedSupportArea { get; set; }

        /// <summary>Top and bottom contact areas together.</summary>
        public List<List<List<IntPoint>>>? AllContactArea =>
            (TopContactArea.TrueAny(), BottomContactArea.TrueAny()) switch
            {
                (true, true) => PolygonHelper.UnionPoly(TopContactArea, BottomContactArea),
                (true, false) => TopContactArea,
                (false, true) => BottomContactArea,
                _ => new List<List<List<IntPoint>>>()
            };

        /// <summary>How many dilation loops the area took.</summary>
        public int LoopCount { get; set; }

        /// <summary>
        /// The whole support area of the micro layer: the part above it (which FillWholeSupportAreaAsync puts in
        /// WholeSupportArea) that the layer's own model, grown by the XY distance, doesn't take, and, where internal
        /// support is off, that no part below stands under (AbovePartArea); opened by the smooth distance (shrunk and
        /// grown again), so overhangs narrower than that stay self-supporting.
        /// </summary>
        public void SmoothSupportArea(int smoothDistance)
        {
            var partAbove = WholeSupportArea;
            WholeSupportArea = new List<List<List<IntPoint>>>();
            if (!partAbove.TrueAny())
                return;

            var area = XyDistanceArea.TrueAny()
                ? PolygonHelper.Difference(partAbove, XyDistanceArea, true)
                : PolygonHelper.Clone(partAbove);
            if (AbovePartArea.TrueAny() && area.TrueAny())
                area = PolygonHelper.Difference(area, AbovePartArea, 10);
            if (!area.TrueAny())
                return;

            if (smoothDistance > 0)
            {
                area = PolygonHelper.OffsetSquare(area, -smoothDistance, 10, false);
                if (!area.TrueAny())
                    return;
                area = PolygonHelper.OffsetSquare(area, smoothDistance, 10, false);
                area = PolygonHelper.Intersect(area, partAbove);
            }

            WholeSupportArea = area.Where(island => island.TrueAny()).ToList();
        }
    }

    public partial class SupportMacroLayerAreas
    {
        public SupportMacroLayerAreas()
        {
        }

        /// <summary>The contact areas of the micro layers of a macro layer, united.</summary>
        public SupportMacroLayerAreas(List<List<List<List<IntPoint>>>> topContactAreas, List<List<List<List<IntPoint>>>> bottomContactAreas)
        {
            TopContactArea = Unite(topContactAreas);
            BottomContactArea = Unite(bottomContactAreas);
            WholeSupportArea = PolygonHelper.UnionPoly(TopContactArea, BottomContactArea);
        }

        public List<List<List<IntPoint>>>? WholeSupportArea { get; set; }

        private static List<List<List<IntPoint>>> Unite(List<List<List<List<IntPoint>>>> areas)
        {
            var result = new List<List<List<IntPoint>>>();
            foreach (var area in areas)
            {
                if (area.TrueAny())
                    result = PolygonHelper.UnionPoly(result, area);
            }
            return result;
        }
    }

    /// <summary>Cached delegates of the support stages (the lambdas the compiler hoisted).</summary>
    [Serializable]
    internal sealed class DelegateCache
    {
        public static readonly DelegateCache Instance = new DelegateCache();

        public static Func<List<IntPoint>, bool> PathAreaFilter;

        public static Func<List<IntPoint>, bool> PathAreaFilterB;

        internal List<List<IntPoint>> SelectLayerAreas(SupportLayerData layer) => layer.Outline;

        internal PropertyInfo ResolveAbsoluteZProperty() => typeof(SupportLayerData).GetProperty(nameof(SupportLayerData.AbsoluteZUM));

        internal PropertyInfo ResolveLayerHeightProperty() => typeof(SupportLayerData).GetProperty(nameof(SupportLayerData.LayerHeight));

        internal PropertyInfo ResolveFallbackHeightProperty() => typeof(SupportLayerData).GetProperty(nameof(SupportLayerData.LayerHeight));

        internal PropertyInfo ResolvePrintZProperty() => typeof(SupportLayerData).GetProperty(nameof(SupportLayerData.PrintZ));

        internal double ComputeIslandArea(List<List<IntPoint>> island) => IslandArea(island);

        internal double ComputeInterfaceIslandArea(List<List<IntPoint>> island) => IslandArea(island);

        internal double ComputeNormalIslandArea(List<List<IntPoint>> island) => IslandArea(island) / 1_000_000.0;

        internal double ComputeSharpTailIslandArea(List<List<IntPoint>> island) => IslandArea(island) / 1_000_000.0;

        internal double ComputeCantileverIslandArea(List<List<IntPoint>> island) => IslandArea(island) / 1_000_000.0;

        /// <summary>Holes smaller than a square millimetre don't count.</summary>
        internal bool FilterHolePath(List<IntPoint> path) => path != null && path.Count >= 3 && Math.Abs(Clipper.Area(path)) >= 1_000_000.0;

        /// <summary>Islands smaller than a quarter square millimetre don't count.</summary>
        internal bool FilterIslandPath(List<IntPoint> path) => path != null && path.Count >= 3 && Math.Abs(Clipper.Area(path)) >= 250_000.0;

        internal bool HasAtLeastThreePoints(List<IntPoint> path) => path != null && path.Count >= 3;

        internal bool HasNonZeroArea(List<IntPoint> path) => Math.Abs(Clipper.Area(path)) > 0.0;

        internal long GetLastAbsoluteZ((List<SupportLayerData>, SupportMacroLayerAreas) group) => group.Item1.Count == 0 ? 0 : group.Item1[^1].AbsoluteZUM;

        internal bool HasModelEntity(SupportLayerData layer) => layer.LayerEntity.HasFlag(LayerEntity.Model);

        internal bool IsCountedNode(SupportNode node) => node.Valid;

        internal bool IsTypedNode(SupportNode node) => node.Valid && node.Type != TreeNodeType.eCircle;

        internal bool IsPlainNode(SupportNode node) => node.Valid && node.Type == TreeNodeType.eCircle;

        internal bool IsMarkedNode(SupportNode node) => node.IsSharpTail;

        /// <summary>Area of an island (outer contour minus holes) in square microns.</summary>
        private static double IslandArea(List<List<IntPoint>> island) => island == null ? 0.0 : Math.Abs(island.Sum(path => Clipper.Area(path)));
    }

    public static List<List<List<IntPoint>>> SubtractPoly(this List<List<List<IntPoint>>> subject, List<List<IntPoint>> clip,
        int MinimumArea = 10, bool UsePreserveCollinear = true)
    {
        if (!subject.TrueAny())
            return new List<List<List<IntPoint>>>();
        if (!clip.TrueAny())
            return PolygonHelper.Clone(subject);

        var result = PolygonHelper.Difference(subject, clip, true);
        return MinimumArea > 0 ? PolygonHelper.CleanPolygons(result, MinimumArea) : result;
    }

    public static List<List<List<IntPoint>>> SubtractPoly(this List<List<List<IntPoint>>> subject, List<List<List<IntPoint>>> clip,
        int MinimumArea = 10, bool UsePreserveCollinear = true)
    {
        if (!subject.TrueAny())
            return new List<List<List<IntPoint>>>();
        if (!clip.TrueAny())
            return PolygonHelper.Clone(subject);

        return PolygonHelper.Difference(subject, clip, MinimumArea);
    }

    public static List<List<List<IntPoint>>> JoinPoly(this List<List<IntPoint>> one, List<List<List<IntPoint>>> other)
    {
        var islands = one.TrueAny() ? PolygonHelper.ProcessIntoSeparateIsland(one) : new List<List<List<IntPoint>>>();
        return JoinPoly(islands, other);
    }

    public static List<List<List<IntPoint>>> JoinPoly(this List<List<List<IntPoint>>> one, List<List<List<IntPoint>>> other)
    {
        if (!one.TrueAny())
            return other.TrueAny() ? PolygonHelper.Clone(other) : new List<List<List<IntPoint>>>();
        if (!other.TrueAny())
            return PolygonHelper.Clone(one);
        return PolygonHelper.UnionPoly(one, other);
    }

    /// <summary>
    /// The part of the area that touches the neighbour areas above and below (grown by the given distance).
    /// </summary>
    public static List<List<List<IntPoint>>> UniteContactArea(this List<List<List<IntPoint>>> area,
        List<List<List<IntPoint>>> neighbourAbove, List<List<List<IntPoint>>> neighbourBelow, int maxOfNeighbourAreas)
    {
        if (!area.TrueAny())
            return new List<List<List<IntPoint>>>();

        var neighbours = JoinPoly(neighbourAbove ?? new List<List<List<IntPoint>>>(), neighbourBelow ?? new List<List<List<IntPoint>>>());
        if (!neighbours.TrueAny())
            return new List<List<List<IntPoint>>>();

        if (maxOfNeighbourAreas > 0)
            neighbours = PolygonHelper.OffsetSquare(neighbours, maxOfNeighbourAreas, 10, false);

        return PolygonHelper.Intersect(area, neighbours);
    }

    /// <summary>
    /// Per layer of a group: the areas the support may take (the outline grown by the self-support distance)
    /// and the areas it must keep off (the outline grown by the XY distance), keyed by layer index.
    /// </summary>
    private static Task<(Dictionary<int, List<List<List<IntPoint>>>> SelfSupportedArea, Dictionary<int, List<List<List<IntPoint>>>> XyDistanceArea)>
        InnerCalculateMaskAreaAsync(List<SupportLayerData> group, int selfSupportDistance, int xyDistance, int mstMaxEdgeDistance,
            int operationOffset, OffsetCornersType offsetCornersType, int step, CancellationToken token)
    {
        return Task.Run(() =>
        {
            var selfSupported = new Dictionary<int, List<List<List<IntPoint>>>>();
            var xyArea = new Dictionary<int, List<List<List<IntPoint>>>>();
            foreach (var layer in group.Where((_, i) => step <= 1 || i % step == 0))
            {
                token.ThrowIfCancellationRequested();
                var outline = layer.BorderInset0 ?? new List<List<List<IntPoint>>>();
                selfSupported[layer.LayerIndex] = OffsetWithCorners(outline, selfSupportDistance + operationOffset, offsetCornersType);
                xyArea[layer.LayerIndex] = OffsetWithCorners(outline, xyDistance + operationOffset, offsetCornersType);
            }
            return (selfSupported, xyArea);
        }, token);
    }

    private static List<List<List<IntPoint>>> OffsetWithCorners(List<List<List<IntPoint>>> islands, long distance, OffsetCornersType cornersType)
    {
        if (!islands.TrueAny())
            return new List<List<List<IntPoint>>>();

        return cornersType switch
        {
            OffsetCornersType.Square => PolygonHelper.OffsetSquare(islands, distance, 10, false),
            OffsetCornersType.Round => PolygonHelper.ProcessIntoSeparateIsland(PolygonHelper.OffsetRound(islands, distance, 10, false)),
            _ => PolygonHelper.Offset(islands, distance, 10, false)
        };
    }
}

/// <summary>Converts interface thicknesses and distances of the profile into per macro layer counts.</summary>
internal static class InterfaceHelper
{
    /// <summary>The height of the finest micro layer (the outer wall's) in microns.</summary>
    public static int MicroLayerHeightUM(Cyrinia.SettingsDB.Models.SessionSet sessionSet)
    {
        var ratio = Math.Max(1, (int)sessionSet.Profile.Inset0RatioToMacro);
        return Math.Max(1, sessionSet.Profile.MacroLayerHeightUM / ratio);
    }

    /// <summary>
    /// How many layers of the given height the thickness takes (rounded up), for each of the macro layers.
    /// </summary>
    public static List<int> ConvertInterfaceThicknessToLayers(int thicknessUM, int layerHeightUM, int macroLayerCount)
    {
        var layers = thicknessUM <= 0 ? 0 : (int)Math.Ceiling(thicknessUM / (double)Math.Max(1, layerHeightUM));
        return Enumerable.Repeat(layers, Math.Max(0, macroLayerCount)).ToList();
    }
}
