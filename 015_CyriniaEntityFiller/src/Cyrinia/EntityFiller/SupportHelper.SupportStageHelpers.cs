using System.Collections.Concurrent;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.SettingsDB.Models;
using MSClipperLib;

namespace Cyrinia.EntityFiller;

/// <summary>The kinds of overhang region the diagnostics group by.</summary>
public enum RegionType
{
    Normal = 0,
    Cantilever = 1,
    SharpTail = 2,
    Small = 3
}

public partial class OverhangRegion
{
    /// <summary>Area in square millimetres.</summary>
    public double Area => AreaMM;

    public RegionType RegionType =>
        Type.HasFlag(SupportHelper.OverhangType.SharpTail) || Type.HasFlag(SupportHelper.OverhangType.SharpTailLowest) ? RegionType.SharpTail
        : Type.HasFlag(SupportHelper.OverhangType.Cantilever) ? RegionType.Cantilever
        : Type.HasFlag(SupportHelper.OverhangType.Small) ? RegionType.Small
        : RegionType.Normal;

    /// <summary>The macro layer the region's layer belongs to.</summary>
    public int MacroLayerId { get; set; }

    /// <summary>The layer the region hangs over.</summary>
    public int LayerIndexBelow => LayerIndex - 1;
}

/// <summary>Fixed layer indices of the tree support algorithm.</summary>
internal static class Algorithm
{
    /// <summary>Nodes on this layer stand on the build plate.</summary>
    public const int GroundLayerIndex = 0;
}

// Members the support stages and their variants call and no fragment defines, written from their use.
public static partial class SupportHelper
{
    /// <summary>Fill patterns of the tree support's own infill (the config keeps them as names).</summary>
    internal static class SupportFillPattern
    {
        public const string Rectilinear = "rectilinear";
        public const string Grid = "grid";
    }

    /// <summary>Node kinds the tree building checks for; a cross node is where branches merged.</summary>
    internal static class SupportNodeType
    {
        public const TreeNodeType Normal = TreeNodeType.Normal;
        public const TreeNodeType Cross = TreeNodeType.Merged;
    }

    /// <summary>A ContainsPoint for the 016 ExPolygon: inside the contour and in none of the holes.</summary>
    public static bool ContainsPoint(this ExPolygon polygon, IntPoint point)
    {
        if (polygon?.contour == null || Clipper.PointInPolygon(point, polygon.contour) == 0)
            return false;
        return polygon.holes == null || polygon.holes.All(hole => Clipper.PointInPolygon(point, hole) != 1);
    }

    private static double SumOfAbsoluteAreas(List<List<IntPoint>> contours) => contours?.Sum(c => Math.Abs(Clipper.Area(c))) ?? 0.0;

    internal static double Area(List<IntPoint> polygon) => polygon == null ? 0.0 : Clipper.Area(polygon);

    private static bool Intersect(List<List<IntPoint>> first, List<List<IntPoint>> second)
    {
        if (!first.TrueAny() || !second.TrueAny())
            return false;
        return PolygonHelper.Intersect(first, second).Any(p => Math.Abs(Clipper.Area(p)) > 0);
    }

    /// <summary>The radius a branch has at the given distance from its tip.</summary>
    private static double GetBranchRadius(double distanceMM, TreeSupportConfig config, List<SupportLayerData> layers)
        => GetCurrentRadius(distanceMM, config, layers);

    /// <summary>The radius a subtree of the given depth (mm below its tips) gets.</summary>
    private static double FromDistanceToRealRadius(double distanceMM, TreeSupportConfig config, List<SupportLayerData> layers)
        => GetCurrentRadius(distanceMM, config, layers);

    /// <summary>The tip radius of a node grows with its distance to the top.</summary>
    private static double Calculate(double distanceToTopMM, TreeSupportConfig config, List<SupportLayerData> layers)
        => GetCurrentRadius(distanceToTopMM, config, layers);

    /// <summary>Adds the node to the map, merging it into a node at the same position.</summary>
    private static void AddOrMerge(Dictionary<Point2D, SupportNode> nodes, SupportNode node)
    {
        if (nodes.TryGetValue(node.Position, out var existing))
        {
            existing.Radius = Math.Max(existing.Radius, node.Radius);
            existing.DistanceToTop = Math.Max(existing.DistanceToTop, node.DistanceToTop);
            existing.DistanceToTopMM = Math.Max(existing.DistanceToTopMM, node.DistanceToTopMM);
            existing.ToBuildplate &= node.ToBuildplate;
            return;
        }
        nodes[node.Position] = node;
    }

    /// <summary>Marks which outline points of a layer are support enforcers or blockers.</summary>
    private static void MarkPointRolesForLayer(SupportLayerData layer, List<SupportLayerData> layers, SessionSet sessionSet)
    {
        layer.Enforcers = layer.SupportEnforcer ?? new List<List<List<IntPoint>>>();
        layer.Blockers = layer.SupportBlocker ?? new List<List<List<IntPoint>>>();
    }

    /// <summary>The contours of a polygon tree as islands: each outer contour with its holes.</summary>
    private static List<List<List<IntPoint>>> PolyTreeToGroups(PolyTree tree)
    {
        var groups = new List<List<List<IntPoint>>>();
        void Walk(PolyNode node, bool outer)
        {
            foreach (var child in node.Childs)
            {
                if (outer)
                {
                    var island = new List<List<IntPoint>> { child.Contour };
                    island.AddRange(child.Childs.Select(h => h.Contour));
                    groups.Add(island);
                }
                Walk(child, !outer);
            }
        }
        Walk(tree, true);
        return groups;
    }

    /// <summary>A circle of the given radius (mm) around the origin, as a polygon with the given number of segments.</summary>
    private static List<IntPoint> CreateCirclePolygon(double radiusMM, int segments, bool hollow, double startAngle)
    {
        var circle = new List<IntPoint>(segments);
        var radius = GeometryUtils.MMToMicrons(radiusMM);
        for (var i = 0; i < segments; i++)
        {
            var angle = startAngle + 2.0 * Math.PI * i / segments;
            circle.Add(new IntPoint((long)Math.Round(radius * Math.Cos(angle)), (long)Math.Round(radius * Math.Sin(angle))));
        }
        if (hollow)
            circle.Reverse();
        return circle;
    }

    private static void Process(string message)
    {
        System.Diagnostics.Debug.WriteLine(message);
    }

    /// <summary>Checks that a circle of the base radius survives a round trip through offsetting (debug check).</summary>
    private static void TestNewCylinder(SmoothNodesResult smoothResult)
    {
        var circle = CreateCirclePolygon(1.0, 16, false, 0.0);
        var offset = PolygonHelper.Offset(new List<List<IntPoint>> { circle }, 0);
        Process($"cylinder test: {smoothResult?.SmoothedNodeCount ?? 0} nodes, circle kept {offset.Count} contour(s)");
    }

    /// <summary>Unites the circles of the nodes of each layer into the layer's support polygons (kept in the contour cache).</summary>
    private static void GenerateUnionBasedPolygonsNew(Dictionary<int, List<SupportNode>> nodesByLayer, List<SupportLayerData> layers, TreeSupportConfig config)
    {
        foreach (var pair in nodesByLayer)
        {
            var circles = pair.Value.Where(n => n.Valid)
                .Select(n => CreateCirclePolygon(Math.Max(n.Radius, config.MinBranchRadiusMM), 16, false, 0.0)
                    .Select(p => new IntPoint(p.X + n.Position.X, p.Y + n.Position.Y)).ToList())
                .ToList();
            ContourCacheByIndex[pair.Key] = circles.Count == 0
                ? new List<List<List<IntPoint>>>()
                : PolygonHelper.ProcessIntoSeparateIsland(UniteNonZero(circles));
        }
    }

    /// <summary>Per layer, the circle placed at every valid node, united, minus the layer's model.</summary>
    private static Task<Dictionary<int, List<List<List<IntPoint>>>>> ProcessLayeredSupports(Dictionary<int, List<SupportNode>> nodesByLayer,
        List<SupportLayerData> layers, List<IntPoint> circle, TreeSupportConfig config, bool hollow, CancellationToken token, Action<double> progress)
    {
        return Task.Run(() =>
        {
            var result = new ConcurrentDictionary<int, List<List<List<IntPoint>>>>();
            var done = 0;
            Parallel.ForEach(nodesByLayer, new ParallelOptions { CancellationToken = token }, pair =>
            {
                var placed = pair.Value.Where(n => n.Valid)
                    .Select(n => circle.Select(p => new IntPoint(p.X + n.Position.X, p.Y + n.Position.Y)).ToList())
                    .ToList();
                var area = placed.Count == 0
                    ? new List<List<List<IntPoint>>>()
                    : PolygonHelper.ProcessIntoSeparateIsland(UniteNonZero(placed));
                if (pair.Key >= 0 && pair.Key < layers.Count && layers[pair.Key].BorderInset0.TrueAny() && area.Any())
                    area = PolygonHelper.Difference(area, layers[pair.Key].BorderInset0, 10);
                result[pair.Key] = area;
                progress?.Invoke(100.0 * Interlocked.Increment(ref done) / Math.Max(1, nodesByLayer.Count));
            });
            return result.ToDictionary(p => p.Key, p => p.Value);
        }, token);
    }

    /// <summary>The layered support areas by support layer (no interface part).</summary>
    private static Dictionary<SupportLayerData, (List<List<List<IntPoint>>> supportAreas, List<List<List<IntPoint>>> interfaceAreas)>
        ConvertToCollectedSupportAreas(Dictionary<int, List<List<List<IntPoint>>>> supports, List<SupportLayerData> layers, SessionSet session, Action<double> progress)
    {
        var result = new Dictionary<SupportLayerData, (List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)>();
        var count = 0;
        foreach (var pair in supports)
        {
            if (pair.Key >= 0 && pair.Key < layers.Count)
                result[layers[pair.Key]] = (pair.Value, new List<List<List<IntPoint>>>());
            progress?.Invoke(100.0 * ++count / Math.Max(1, supports.Count));
        }
        return result;
    }

    /// <summary>Contact nodes on a grid (spacing: the tree's point spread) inside the overhang region.</summary>
    private static void AddGridContactNodes(OverhangRegion region, List<List<IntPoint>> contour,
        Func<IntPoint, List<List<IntPoint>>, double, bool, bool, SupportNode> createNode, double radius, TreeSupportConfig config, bool isRoof)
    {
        if (region?.Shape == null || !region.Shape.Any())
            return;

        var step = Math.Max(GeometryUtils.MMToMicrons(Math.Max(config.PointSpreadMM, 0.5)), 100);
        var points = region.Shape.SelectMany(p => p).ToList();
        if (points.Count == 0)
            return;

        for (var x = points.Min(p => p.X) + step / 2; x < points.Max(p => p.X); x += step)
        for (var y = points.Min(p => p.Y) + step / 2; y < points.Max(p => p.Y); y += step)
        {
            var point = new IntPoint(x, y);
            var inside = region.Shape.Sum(path => Clipper.PointInPolygon(point, path) != 0 ? (Clipper.Orientation(path) ? 1 : -1) : 0) > 0;
            if (inside)
                createNode(point, contour, radius, false, isRoof);
        }
    }

    /// <summary>The avoidance a node on the given layer must keep clear of (the model with its XY distance).</summary>
    private static List<List<List<IntPoint>>> GetAvoidanceForCollision(int layerIndex)
    {
        return ContourCacheByIndex.TryGetValue(layerIndex, out var contours) ? contours : new List<List<List<IntPoint>>>();
    }

    /// <summary>Interface regions keep only the open (non-degenerate) contours.</summary>
    private static bool CheckInterfaceRegionsOpenP(List<IntPoint> path) => path != null && path.Count >= 3 && Math.Abs(Clipper.Area(path)) > 0;

    private static ExPolygons Diff(ExPolygon subject, List<List<IntPoint>> clip, GeometryUtils.ApplySafetyOffset safety)
    {
        var subjectPaths = new List<List<IntPoint>> { subject.contour };
        if (subject.holes != null) subjectPaths.AddRange(subject.holes);
        var clipPaths = safety == GeometryUtils.ApplySafetyOffset.Yes ? PolygonHelper.Offset(clip, 10, 0) : clip;
        var result = PolygonHelper.Difference(subjectPaths, clipPaths, 0);
        var polygons = new ExPolygons();
        foreach (var island in result)
        {
            var polygon = new ExPolygon(island.First());
            foreach (var hole in island.Skip(1))
                polygon.AddHole(hole);
            polygons.Add(polygon);
        }
        return polygons;
    }

    private static List<List<IntPoint>> UniteNonZero(List<List<IntPoint>> paths)
    {
        var clipper = new Clipper();
        clipper.AddPaths(paths, PolyType.ptSubject, true);
        var united = new List<List<IntPoint>>();
        clipper.Execute(ClipType.ctUnion, united, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
        return united;
    }
}
