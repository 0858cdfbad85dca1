using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.EntityFiller.MicroLayer;
using Cyrinia.LayersStruct;
using Cyrinia.LayersStruct.PrintLayer;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.SupportIsland;
using Cyrinia.LayersStruct.PrintLayerFirst;
using Cyrinia.SettingsDB.Models;
using Cyrinia.Slicer;
using MSClipperLib;

namespace Cyrinia.EntityFiller;

/// <summary>
/// The instance face of the static <see cref="EntityFillerHelper"/>: holds the helpers the static methods take as arguments.
/// </summary>
[ExcludeFromCodeCoverage]
public class EntityFillerHelperWrapper : IEntityFillerHelperWrapper
{
    private readonly UtilHelpers _helpers;
    private readonly ISupportHelperWrapper _supportHelper;
    private readonly ILayerStructFactory _layerStructFactory;

    public EntityFillerHelperWrapper(UtilHelpers helpers, ISupportHelperWrapper supportHelper, ILayerStructFactory layerStructFactory)
    {
        _helpers = helpers;
        _supportHelper = supportHelper;
        _layerStructFactory = layerStructFactory;
    }

    public List<List<Segment>> GenerateInfillsWithMergeThin(List<List<List<IntPoint>>> areas, long ewum, long maxProximityDistance, long minProximityDistance, double angle, int infillExtendIntoPerimeter)
        => EntityFillerHelper.GenerateInfillsWithMergeThin(areas, ewum, maxProximityDistance, minProximityDistance, angle, infillExtendIntoPerimeter, _helpers.InfillHelperPlastic);

    /// <summary>
    /// Solid fill of an area: zig-zag lines ewum apart at the given angle.
    /// </summary>
    public List<List<Segment>> GenerateInfill(List<List<List<IntPoint>>> areasForInfill, long ewum, double angle, int infillExtendIntoPerimeter)
        => EntityFillerHelper.GenerateZigZagInfill(areasForInfill, ewum, angle, infillExtendIntoPerimeter, _helpers.InfillHelperPlastic);

    public List<List<Segment>> GenerateFillThinLines(List<List<List<IntPoint>>> areas, long ewum, long maxProximityDistance, long minProximityDistance)
        => EntityFillerHelper.GenerateFillThinLines(areas, ewum, maxProximityDistance, minProximityDistance);

    public void MergeCloseLoops(List<List<List<Segment>>> loops, int ewum)
        => EntityFillerHelper.MergeCloseLoops(loops, ewum);

    public List<List<SupportLayerData>> GetMacroGroupsForModels(List<ISlicedModel> sm, List<int> zUMs)
        => EntityFillerHelper.GetMacroGroupsForSupports(sm, zUMs);

    public List<ISupportIsland> GetSupportIslands(SessionSet sessionSet, List<List<List<IntPoint>>> supportIslandsInLayer, long absoluteZUM, int layerIndex, SupportIslandType supportType)
        => EntityFillerHelper.GetSupportIslands(sessionSet, _helpers.PolygonOptimizer, _supportHelper, _layerStructFactory, supportIslandsInLayer, absoluteZUM, layerIndex, supportType);

    /// <summary>
    /// Solid infill areas (tops and bottoms) of the macro layer with the given index among the macro layers of the model.
    /// </summary>
    public EntityFillerHelper.SIAAreasByMacroLayersFP SummOfInSegmentsAreasMacroLayer(List<MicroLayerBase> microLayers, int macroLayerIndex, int topLayerCount, int bottomLayerCount)
        => EntityFillerHelper.CreateSIA(macroLayerIndex, microLayers.OfType<MicroLayerMacro>().ToList(), topLayerCount, bottomLayerCount);

    public EntityFillerHelper.SIAAreasByMacroLayersFP CreateSIA(int i, List<MicroLayerMacro> macroLayers, int topLayerCount, int bottomLayerCount)
        => EntityFillerHelper.CreateSIA(i, macroLayers, topLayerCount, bottomLayerCount);

    public void SumSIA(int i, List<SlicedModel.SIAreas> sia, List<MicroLayerMacro> macroLayers, int solidTop, int solidBottom)
        => EntityFillerHelper.SumSIA(i, sia, macroLayers, solidTop, solidBottom);

    public void RemoveSpecialSIAFromSIA(int i, List<SlicedModel.SIAreas> siaSpecial, List<SlicedModel.SIAreas> sia)
        => EntityFillerHelper.RemoveSpecialSIAFromSIA(i, siaSpecial, sia);

    public void MarkSegmentsAsOverhang(List<List<List<Segment>>> segmentPolygonList, List<List<List<IntPoint>>> border, int speed, double perimeterFlowMultiplier)
        => EntityFillerHelper.MarkSegmentsAsOverhang(segmentPolygonList, border, speed, perimeterFlowMultiplier);

    public List<List<List<IntPoint>>> GenerateAreaRes(List<List<List<List<IntPoint>>>> areasAfterInset0)
        => EntityFillerHelper.GenerateAreaRes(areasAfterInset0);

    public (List<List<List<IntPoint>>> regularAreas, List<List<List<IntPoint>>> overhangAreas) GetRegularAndOverhangAreas(
        List<List<List<IntPoint>>> areas, IReadOnlyList<List<List<IntPoint>>> prevLayerBorder, long overhangOffset, long selfSupportLength)
        => EntityFillerHelper.GetRegularAndOverhangAreas(areas, prevLayerBorder, overhangOffset, selfSupportLength);

    public Dictionary<MicroLayerBase, List<List<List<IntPoint>>>> SumAreaOcupies(List<MicroLayerMacro> macroLayers)
        => EntityFillerHelper.SumAreaOcupies(macroLayers);

    public Dictionary<int, (int layerIndex, LayerEntity slicedLayerReference)> GetUniqueZUms(List<ISlicedModel> models)
        => EntityFillerHelper.GetUniqueZUms(models).ToDictionary(p => p.Key, p => (p.Value.Item1, p.Value.Item2));

    public Dictionary<int, List<IModelPrintLayer>> SplitPrintLayersToFirstAndOther(List<IModelPrintLayer> pls)
        => EntityFillerHelper.SplitPrintLayersToFirstAndOther(pls);

    public List<List<List<IntPoint>>> GetOuterOnFL(IPrintLayer fl, SessionSet sessionSet)
        => EntityFillerHelper.GetOuterOnFL(fl, sessionSet);

    public List<List<List<IntPoint>>> GetFullIslandOnFL(IPrintLayer fl, SessionSet sessionSet)
        => EntityFillerHelper.GetFullIslandOnFL(fl, sessionSet);

    public IModelBrim GenerateBrim(SessionSet sessionSet, System.Func<IModelBrim> createBrim, List<List<List<IntPoint>>> outers)
        => EntityFillerHelper.GenerateBrim(sessionSet, createBrim, outers);

    public IModelSkirt GenerateSkirt(SessionSet sessionSet, System.Func<IModelSkirt> createSkirt, List<List<List<IntPoint>>> outers)
        => EntityFillerHelper.GenerateSkirt(sessionSet, createSkirt, outers);
}
