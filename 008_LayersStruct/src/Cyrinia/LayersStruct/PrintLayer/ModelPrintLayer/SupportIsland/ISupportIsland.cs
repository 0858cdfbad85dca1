/*
 * Exposes support geometry as perimeters, a contour given as a Clipper polygon set, infill
 * segments and a slot. It also offers a convex query, a clone method and an emptiness check.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using MSClipperLib;

namespace Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.SupportIsland;
public interface ISupportIsland : IGenerateBlocks
{
    List<List<Segment>> Perimeters { get; }
    List<List<IntPoint>> Contour { get; }
    List<List<Segment>> Infill { get; }

    ISEMPPPlastic SlotP { get; }
    /// <summary>
    /// Returns a single point list rather than a polygon set.
    /// </summary>
    List<IntPoint> GetConvex();

    /// <summary>
    /// Takes a new AbsoluteZUM and layer index even though this interface exposes no getters for
    /// either value.
    /// </summary>
    ISupportIsland CloneWithAbsoluteZUM(long absoluteZUM, int layerIndex);
    bool IsEmpty();
}
