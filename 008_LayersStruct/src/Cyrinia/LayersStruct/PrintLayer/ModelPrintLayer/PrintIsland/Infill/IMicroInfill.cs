/*
 * Exposes micro infill as segment polygons with an occupied area, slot, AbsoluteZUM and
 * LayerIndex, and offers both the clone and the take-by-area method.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using MSClipperLib;

namespace Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Infill;
public interface IMicroInfill : IGenerateBlocks
{
    List<List<Segment>> SegmentPolygons { get; }
    /// <summary>
    /// This is one nesting level deeper than a Clipper polygon set, so it holds a list of polygon
    /// sets.
    /// </summary>
    List<List<List<IntPoint>>> AreaOccupied { get; }
    ISEMPPPlastic SlotP { get; }
    long AbsoluteZUM { get; }
    int LayerIndex { get; }
    IMicroInfill CloneWithAbsoluteZUM(long absoluteZUM, int layerIndex);

    IMicroInfill TakeMicroInfillByArea(List<List<IntPoint>> area);
}
