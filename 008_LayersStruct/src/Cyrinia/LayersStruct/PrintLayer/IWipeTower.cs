/*
 * Exposes a wipe tower's geometry: print polygons and brim as segment lists, one clear polygon,
 * and a point for change.
 */
using System.Collections.Generic;
using MSClipperLib;
using Segment = Cyrinia.Aura.Engine.Util.GeometryBasics.Segment;

namespace Cyrinia.LayersStruct.PrintLayer
{
    public interface IWipeTower
    {
        List<List<Segment>> PrintPolygons { get; }
        List<List<Segment>> Brim { get; }
        List<Segment> ClearPolygon { get; }
        IntPoint PointForChange { get; }
    }
}
