using System.Collections.Generic;
using System.Linq;
using MSClipperLib;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics;

public static partial class PolygonHelper
{
    /// <summary>
    /// Exclusive-or of two sets of closed paths (even-odd fill): the area covered by an odd number of them,
    /// cleaned with clearDistance and split into islands.
    /// With skipSharedPaths, a path that is in both sets is taken once (as subject) instead of cancelling
    /// out, so XorPolyLines(island, island, true, d) gives the even-odd area of the island itself.
    /// </summary>
    public static List<List<List<IntPoint>>> XorPolyLines(this List<List<IntPoint>> subject, List<List<IntPoint>> clip,
        bool skipSharedPaths, int clearDistance)
    {
        var subjectPaths = subject?.Where(p => p != null && p.Count > 2).ToList() ?? new List<List<IntPoint>>();
        var clipPaths = clip?.Where(p => p != null && p.Count > 2).ToList() ?? new List<List<IntPoint>>();
        if (skipSharedPaths)
        {
            clipPaths = clipPaths.Where(c => !subjectPaths.Any(s => ReferenceEquals(s, c) || s.SequenceEqual(c))).ToList();
        }

        if (subjectPaths.Count == 0 && clipPaths.Count == 0)
        {
            return new List<List<List<IntPoint>>>();
        }

        var clipper = new Clipper();
        clipper.AddPaths(subjectPaths, PolyType.ptSubject, true);
        clipper.AddPaths(clipPaths, PolyType.ptClip, true);
        var solution = new List<List<IntPoint>>();
        clipper.Execute(ClipType.ctXor, solution, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);

        return ProcessIntoSeparateIsland(CleanPolygons(solution, clearDistance));
    }
}
