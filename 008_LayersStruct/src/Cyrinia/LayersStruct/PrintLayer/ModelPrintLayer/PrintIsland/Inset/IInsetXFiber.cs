/*
 * Holds fiber inset geometry as PolygonFiber items and returns another IInsetXFiber for new height
 * and layer values or for a Clipper polygon set.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using MSClipperLib;

namespace Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Inset;
public interface IInsetXFiber : IGenerateBlocks
{
    List<PolygonFiber> Polygons { get; }
    /// <summary>
    /// Has a setter here, unlike the read-only AreaOccupied on the micro infill types, so callers
    /// can replace the whole list.
    /// </summary>
    List<List<List<IntPoint>>> AreaOccupied { get; set; }

    long AbsoluteZUM { get; }
    int LayerIndex { get; }

    IInsetXFiber CloneWithAbsoluteZUM(long absoluteZUM, int layerIndex);

    IInsetXFiber TakeInsetXFByArea(List<List<IntPoint>> area);

}
