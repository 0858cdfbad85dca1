using MSClipperLib;
using g3;
using System.Collections.Generic;
using System;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics
{
    public record ToolpathLine(int Index, int LayerIndex, int LineType, List<IntPoint> Path, List<List<IntPoint>> Area, List<List<IntPoint>> Outers, List<List<IntPoint>> Inners, SortedSet<int> OuterPathPointIds, AxisAlignedBox2d Box);
}
