/*
 * Groups one island's indices, AbsoluteZUM, convex hull, lines, hull segments and per-point Steps
 * into one immutable record.
 */
using MSClipperLib;
using System.Collections.Generic;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics
{
    /// <summary>
    /// Record equality compares the list and dictionary members by reference, not by their
    /// contents.
    /// </summary>
    public record ToolpathIsland(int Index, int LayerIndex, int AbsoluteZUM, List<IntPoint> ConvexHull, List<ToolpathLine> Lines, List<Segment> HullSegments, Dictionary<IntPoint, int> Steps);
}
