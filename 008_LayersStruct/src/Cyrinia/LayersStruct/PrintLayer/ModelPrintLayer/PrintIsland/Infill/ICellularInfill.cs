/*
 * Exposes cellular infill as segment polygons with a slot, an AbsoluteZUM and a LayerIndex, and
 * returns another ICellularInfill either for new values of those two or for a Clipper polygon set.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using MSClipperLib;

namespace Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Infill;
public interface ICellularInfill : IGenerateBlocks
{
    List<List<Segment>> SegmentPolygons { get; }

    ISEMPPPlastic Slot { get; }
    long AbsoluteZUM { get; }
    int LayerIndex { get; }

    ICellularInfill CloneWithAbsoluteZUM(long absoluteZUM, int layerIndex);

    ICellularInfill TakeCellularInfillByArea(List<List<IntPoint>> area);
}
