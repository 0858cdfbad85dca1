using MSClipperLib;
using g3;
using System.Collections.Generic;
using System;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics
{
    public record ToolpathLine(int Index, int LayerIndex, int LineType, List<IntPoint> Path, List<List<IntPoint>> Area, List<List<IntPoint>> Outers, List<List<IntPoint>> Inners, SortedSet<int> OuterPathPointIds, AxisAlignedBox2d Box)
    {
        /// <summary>The points of the path that lie on the island's outer contour, in path order.</summary>
        public List<IntPoint> OuterPoints() => OuterPathPointIds.Where(i => i >= 0 && i < Path.Count).Select(i => Path[i]).ToList();
    }
}
