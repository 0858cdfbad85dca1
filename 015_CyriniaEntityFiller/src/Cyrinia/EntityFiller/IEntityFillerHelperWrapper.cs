/*
 * Declares, as an interface, the geometry operations that entity filling calls: building infill
 * and thin-line segments from areas, summing solid and infill areas across macro layers, splitting
 * areas into regular and overhang parts, collecting layer heights and first-layer outlines, and
 * generating brim and skirt. Polygon data is passed as nested lists of IntPoint, and fill results
 * come back as lists of Segment lists. Several signatures use nested types declared on
 * EntityFillerHelper, SlicedModel and MicroLayer, so callers depend on those types as well as on
 * this interface.
 */
using System.Collections.Generic;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.LayersStruct;
using Cyrinia.LayersStruct.PrintLayer;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.SupportIsland;
using Cyrinia.LayersStruct.PrintLayerFirst;
using Cyrinia.SettingsDB.Models;
using Cyrinia.Slicer;
using MSClipperLib;

namespace Cyrinia.EntityFiller;

public interface IEntityFillerHelperWrapper {
  /// <summary>
  /// Takes both a maximum and a minimum proximity distance on top of the infill arguments, so one
  /// call covers normal infill and the thin-line filling also offered separately by
  /// GenerateFillThinLines.
  /// </summary>
  List<List<Segment>> GenerateInfillsWithMergeThin(List<List<List<IntPoint>>> areas, long ewum, long maxProximityDistance, long minProximityDistance, double angle, int infillExtendIntoPerimeter);
  List<List<Segment>> GenerateInfill(List<List<List<IntPoint>>> areasForInfill, long ewum, double angle, int infillExtendIntoPerimeter);
  List<List<Segment>> GenerateFillThinLines(List<List<List<IntPoint>>> areas, long ewum, long maxProximityDistance, long minProximityDistance);
  /// <summary>
  /// Returns nothing, so any merging has to happen on the loops list passed in.
  /// </summary>
  void MergeCloseLoops(List<List<List<Segment>>> loops, int ewum);
  List<List<SupportLayerData>> GetMacroGroupsForModels(List<ISlicedModel> sm, List<int> zUMs);
  List<ISupportIsland> GetSupportIslands(SessionSet sessionSet,
    List<List<List<IntPoint>>> supportIslandsInLayer, long absoluteZUM, int layerIndex, SupportIslandType supportType);
  EntityFillerHelper.SIAAreasByMacroLayersFP SummOfInSegmentsAreasMacroLayer(List<MicroLayer.MicroLayerBase> microLayers, int macroLayerIndex, int topLayerCount, int bottomLayerCount);
  EntityFillerHelper.SIAAreasByMacroLayersFP CreateSIA(int i, List<MicroLayer.MicroLayerMacro> macroLayers, int topLayerCount, int bottomLayerCount);
  void SumSIA(int i, List<SlicedModel.SIAreas> sia, List<MicroLayer.MicroLayerMacro> macroLayers, int solidTop, int solidBottom);
  void RemoveSpecialSIAFromSIA(int i, List<SlicedModel.SIAreas> siaSpecial, List<SlicedModel.SIAreas> sia);
  void MarkSegmentsAsOverhang(List<List<List<Segment>>> segmentPolygonList, List<List<List<IntPoint>>> border, int speed, double perimeterFlowMultiplier);
  List<List<List<IntPoint>>> GenerateAreaRes(List<List<List<List<IntPoint>>>> areasAfterInset0);
  (List<List<List<IntPoint>>> regularAreas, List<List<List<IntPoint>>> overhangAreas) GetRegularAndOverhangAreas(
    List<List<List<IntPoint>>> areas, IReadOnlyList<List<List<IntPoint>>> prevLayerBorder,
    long overhangOffset, long selfSupportLength);
  Dictionary<MicroLayer.MicroLayerBase, List<List<List<IntPoint>>>> SumAreaOcupies(List<MicroLayer.MicroLayerMacro> macroLayers);
  /// <summary>
  /// The dictionary key is an int, so each key appears only once; each value pairs a layer index
  /// with the LayerEntity it belongs to.
  /// </summary>
  Dictionary<int, (int layerIndex, LayerEntity slicedLayerReference)> GetUniqueZUms(List<ISlicedModel> models);
  Dictionary<int, List<IModelPrintLayer>> SplitPrintLayersToFirstAndOther(List<IModelPrintLayer> pls);
  List<List<List<IntPoint>>> GetOuterOnFL(IPrintLayer fl, SessionSet sessionSet);
  List<List<List<IntPoint>>> GetFullIslandOnFL(IPrintLayer fl, SessionSet sessionSet);
  /// <summary>
  /// Brim and skirt generation receive a factory delegate that produces the returned object, rather
  /// than an instance.
  /// </summary>
  IModelBrim GenerateBrim(SessionSet sessionSet,System.Func<IModelBrim> createBrim,
    List<List<List<IntPoint>>> outers);
  IModelSkirt GenerateSkirt(SessionSet sessionSet, System.Func<IModelSkirt> createSkirt, List<List<List<IntPoint>>> outers);
}
