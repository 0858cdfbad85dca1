/*
 * Holds segment polygons with a slot, AbsoluteZUM and LayerIndex, and returns another ISolidInfill
 * either for a new AbsoluteZUM and layer index or for a Clipper polygon set.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using MSClipperLib;

namespace Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Infill;

public interface ISolidInfill : IGenerateBlocks
{
    List<List<Segment>> SegmentPolygons { get; }

    ISEMPPPlastic SlotP { get; }
    long AbsoluteZUM { get; }
    int LayerIndex { get; }

    ISolidInfill CloneWithAbsoluteZUM(long absoluteZUM, int layerIndex);

    ISolidInfill TakeSolidInfillByArea(List<List<IntPoint>> area);
}
