/*
 * Holds fiber infill as PolygonFiber items with AbsoluteZUM and LayerIndex, and returns another
 * IFiberInfill for new values of those or for a Clipper polygon set.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using MSClipperLib;

namespace Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Infill;
public interface IFiberInfill : IGenerateBlocks
{
    List<PolygonFiber> Polygons { get; }
    long AbsoluteZUM { get; }
    int LayerIndex { get; }
    IFiberInfill CloneWithAbsoluteZUM(long absoluteZUM, int layerIndex);
    IFiberInfill TakeFiberInfillByArea(List<List<IntPoint>> area);

}
