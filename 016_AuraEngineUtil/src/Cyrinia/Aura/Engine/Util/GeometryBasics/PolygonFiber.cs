using System.Collections.Generic;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics;

/// <summary>
/// A fibre path: the polygon that is laid, and the tail after it (the piece that runs on until the cut).
/// </summary>
public class PolygonFiber
{
    public List<Segment> Polygon { get; set; }

    public List<Segment> Tail { get; set; }

    public PolygonFiber(List<Segment> polygon, List<Segment> tail)
    {
        Polygon = polygon ?? new List<Segment>();
        Tail = tail ?? new List<Segment>();
    }
}
