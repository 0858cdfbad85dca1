/*
 * Declares a factory that builds the parts of a layer structure: brim and skirt, model and print
 * layers, islands, inset and infill kinds, support islands, a wipe tower, macro layers and fiber
 * preparation. Most part creators take the same SessionSet, PolygonOptimizer, absolute Z and layer
 * index, so the parts of one layer are built against shared settings and height. CreatePrintLayer
 * receives a factory and a wipe tower, so the print layer it returns can create its own parts
 * through the same factory. CreatePrintLayerMacro then groups finished print layers under one
 * index, height and Z level.
 */
using System.Collections.Generic;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using Cyrinia.Aura.Engine.Util.PolygonOptimizer;
using Cyrinia.SettingsDB.Models;
using Cyrinia.LayersStruct.PrintLayerFirst;
using Cyrinia.LayersStruct.PrintLayer;
using MSClipperLib;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Infill;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.SupportIsland;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Inset;
using Cyrinia.LayersStruct.PPBlocksCollection;

namespace Cyrinia.LayersStruct
{
    public interface ILayerStructFactory
    {
        IModelBrim CreateModelBrim(SessionSet sessionSet, long absoluteZUM);

        IModelSkirt CreateModelSkirt(SessionSet sessionSet, long absoluteZUM);

        /// <summary>
        /// This overload shares its name with the long-Z CreatePrintLayer but returns a per-model
        /// layer and takes Z as an int, while the other creators take long.
        /// </summary>
        IModelPrintLayer CreatePrintLayer(int absoluteZUM);

        /// <summary>
        /// Both arguments are polygon sets given as lists of IntPoint paths, the form MSClipperLib
        /// works with.
        /// </summary>
        IPrintIsland CreatePrintIsland(List<List<IntPoint>> area, List<List<IntPoint>> fullIsland);

        /// <summary>
        /// Unlike the other inset and infill creators, this one also takes an
        /// IExtrusionPathProvider for the parent micro layer.
        /// </summary>
        IInset0Plastic CreateInset0Plastic(SessionSet sessionSet, PolygonOptimizer polygonOptimizerWrapper, long absoluteZUM, int layerIndex, IExtrusionPathProvider parentMicroLayer);

        IInsetXPlastic CreateInsetXPlastic(SessionSet sessionSet, PolygonOptimizer polygonOptimizerWrapper, long absoluteZUM, int layerInde);

        IInsetXFiber CreateInsetXFiber(SessionSet sessionSet, PolygonOptimizer polygonOptimizer, long absoluteZUM, int layerIndex);

        ISolidInfill CreateSolidInfill(SessionSet sessionSet, PolygonOptimizer polygonOptimizerWrapper, long absoluteZUM, int layerIndex);

        IMicroInfill CreateMicroInfill(SessionSet sessionSet, PolygonOptimizer polygonOptimizerWrapper, long absoluteZUM, int layerIndex);

        IOverhangMicroInfill CreateOverhangMicroInfill(SessionSet sessionSet, PolygonOptimizer polygonOptimizerWrapper, long absoluteZUM, int layerIndex);

        IOverhangSolidInfill CreateOverhangSolidInfill(SessionSet sessionSet, PolygonOptimizer polygonOptimizerWrapper, long absoluteZUM, int layerIndex);

        ICellularInfill CreateCellularInfill(SessionSet sessionSet, PolygonOptimizer polygonOptimizerWrapper, long absoluteZUM, int layerIndex);

        /// <summary>
        /// Both fiber infill creators return the same IFiberInfill type, so the caller chooses
        /// cellular or solid only by which method it calls.
        /// </summary>
        IFiberInfill CreateFiberInfillCellular(SessionSet sessionSet, PolygonOptimizer polygonOptimizerWrapper, long absoluteZUM, int layerIndex);

        IFiberInfill CreateFiberInfillSolid(SessionSet sessionSet, PolygonOptimizer polygonOptimizerWrapper, long absoluteZUM, int layerIndex);

        /// <summary>
        /// The three support creators share one signature and return type and differ only by
        /// method: thick, thin and interface.
        /// </summary>
        ISupportIsland CreateSupportIslandThick(SessionSet sessionSet, PolygonOptimizer polygonOptimizerWrapper, long absoluteZUM, int layerIndex);

        ISupportIsland CreateSupportIslandThin(SessionSet sessionSet, PolygonOptimizer polygonOptimizerWrapper, long absoluteZUM, int layerIndex);

        ISupportIsland CreateSupportIslandInterface(SessionSet sessionSet, PolygonOptimizer polygonOptimizerWrapper, long absoluteZUM, int layerIndex);

        /// <summary>
        /// Takes only the session set, with no Z or layer index; the resulting wipe tower is then
        /// passed to CreatePrintLayer.
        /// </summary>
        IWipeTower CreateWipeTower(SessionSet sessionSet);

        /// <summary>
        /// Takes a layer index, a macro layer index and the isLayerEntityMacro flag, which
        /// IPrintLayer exposes back as LayerIndex, MacroLayerIndex and IsLayerEntityMacro.
        /// </summary>
        IPrintLayer CreatePrintLayer(long absoluteZUM, int layerIndex, int macroLayerIndex, bool isLayerEntityMacro, SessionSet sessionSet, IPPBlocksBuilderHelperWrapper blocksBuilderHelper, ILayerStructFactory layerStructFactory, IWipeTower wt);

        /// <summary>
        /// Height here is a double zLevel with a double layerHeight, not the long absolute Z that
        /// the other creators take.
        /// </summary>
        PrintLayerMacro CreatePrintLayerMacro(int layerIndex, double layerHeight, double zLevel, List<IPrintLayer> printLayers);

        IFiberPreparation CreateFiberPreparation(ISEMPPComposite slotC, SessionSet sessionSet);
    }
}
