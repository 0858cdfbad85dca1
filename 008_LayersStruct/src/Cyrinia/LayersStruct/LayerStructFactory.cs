/*
 * Implements ILayerStructFactory by constructing each layer-structure object with new and handing
 * it back. Most methods return an interface type; CreatePrintLayerMacro returns a concrete class.
 * Each method passes its arguments through unchanged and in the same order. The one exception is
 * the full CreatePrintLayer, which also gives the new layer an empty Models list. Callers build
 * layers, islands, insets, infills, support islands, the wipe tower, brim, skirt and fiber
 * preparation through this one object rather than by naming the concrete classes.
 */
namespace Cyrinia.LayersStruct;

/// <summary>
/// The attribute keeps this pass-through factory out of code coverage measurements.
/// </summary>
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
public class LayerStructFactory : ILayerStructFactory
{
    /// <summary>
    /// Brim and skirt are built the same way from the session settings and an absolute Z, and
    /// differ only in the class created.
    /// </summary>
    public PrintLayerFirst.IModelBrim CreateModelBrim(SettingsDB.Models.SessionSet sessionSet, long absoluteZUM)
    {
        return new PrintLayerFirst.ModelBrim(sessionSet, absoluteZUM);
    }

    public PrintLayerFirst.IModelSkirt CreateModelSkirt(SettingsDB.Models.SessionSet sessionSet, long absoluteZUM)
    {
        return new PrintLayerFirst.ModelSkirt(sessionSet, absoluteZUM);
    }

    /// <summary>
    /// This overload takes only an int Z and builds a per-model layer; the long-Z overload further
    /// down builds a full PrintLayer.
    /// </summary>
    public PrintLayer.ModelPrintLayer.IModelPrintLayer CreatePrintLayer(int absoluteZUM)
    {
        return new PrintLayer.ModelPrintLayer.ModelPrintLayer(absoluteZUM);
    }

    /// <summary>
    /// area is passed first and fullIsland second, matching the PrintIsland constructor's order;
    /// swapping them would compile and silently mix up the two polygon sets.
    /// </summary>
    public PrintLayer.ModelPrintLayer.PrintIsland.IPrintIsland CreatePrintIsland(
        List<List<global::MSClipperLib.IntPoint>> area,
        List<List<global::MSClipperLib.IntPoint>> fullIsland)
    {
        return new PrintLayer.ModelPrintLayer.PrintIsland.PrintIsland(area, fullIsland);
    }

    /// <summary>
    /// Of the inset creators, only this one accepts a parent provider, which defaults to null when
    /// omitted.
    /// </summary>
    public PrintLayer.ModelPrintLayer.PrintIsland.Inset.IInset0Plastic CreateInset0Plastic(
        SettingsDB.Models.SessionSet sessionSet, Aura.Engine.Util.PolygonOptimizer.PolygonOptimizer polygonOptimizerWrapper,
        long absoluteZUM, int layerIndex, IExtrusionPathProvider parentMicroLayer = null)
    {
        return new PrintLayer.ModelPrintLayer.PrintIsland.Inset.Inset0Plastic(sessionSet, polygonOptimizerWrapper,
            absoluteZUM, layerIndex, parentMicroLayer);
    }

    public PrintLayer.ModelPrintLayer.PrintIsland.Inset.IInsetXPlastic CreateInsetXPlastic(
        SettingsDB.Models.SessionSet sessionSet, Aura.Engine.Util.PolygonOptimizer.PolygonOptimizer polygonOptimizerWrapper,
        long absoluteZUM, int layerIndex)
    {
        return new PrintLayer.ModelPrintLayer.PrintIsland.Inset.InsetXPlastic(sessionSet,
            polygonOptimizerWrapper, absoluteZUM, layerIndex);
    }

    /// <summary>
    /// Same arguments as CreateInsetXPlastic, but it returns the fiber inset type.
    /// </summary>
    public PrintLayer.ModelPrintLayer.PrintIsland.Inset.IInsetXFiber CreateInsetXFiber(
        SettingsDB.Models.SessionSet sessionSet, Aura.Engine.Util.PolygonOptimizer.PolygonOptimizer polygonOptimizer,
        long absoluteZUM, int layerIndex)
    {
        return new PrintLayer.ModelPrintLayer.PrintIsland.Inset.InsetXFiber(sessionSet, polygonOptimizer,
            absoluteZUM, layerIndex);
    }

    /// <summary>
    /// The infill creators from here down all share one signature and differ only in the concrete
    /// class and interface they return.
    /// </summary>
    public PrintLayer.ModelPrintLayer.PrintIsland.Infill.ISolidInfill CreateSolidInfill(
        SettingsDB.Models.SessionSet sessionSet, Aura.Engine.Util.PolygonOptimizer.PolygonOptimizer polygonOptimizerWrapper,
        long absoluteZUM, int layerIndex)
    {
        return new PrintLayer.ModelPrintLayer.PrintIsland.Infill.SolidInfill(sessionSet, polygonOptimizerWrapper,
            absoluteZUM, layerIndex);
    }

    public PrintLayer.ModelPrintLayer.PrintIsland.Infill.IMicroInfill CreateMicroInfill(
        SettingsDB.Models.SessionSet sessionSet, Aura.Engine.Util.PolygonOptimizer.PolygonOptimizer polygonOptimizerWrapper,
        long absoluteZUM, int layerIndex)
    {
        return new PrintLayer.ModelPrintLayer.PrintIsland.Infill.MicroInfill(sessionSet, polygonOptimizerWrapper,
            absoluteZUM, layerIndex);
    }

    public PrintLayer.ModelPrintLayer.PrintIsland.Infill.IOverhangMicroInfill CreateOverhangMicroInfill(
        SettingsDB.Models.SessionSet sessionSet, Aura.Engine.Util.PolygonOptimizer.PolygonOptimizer polygonOptimizerWrapper,
        long absoluteZUM, int layerIndex)
    {
        return new PrintLayer.ModelPrintLayer.PrintIsland.Infill.OverhangMicroInfill(sessionSet,
            polygonOptimizerWrapper, absoluteZUM, layerIndex);
    }

    public PrintLayer.ModelPrintLayer.PrintIsland.Infill.IOverhangSolidInfill CreateOverhangSolidInfill(
        SettingsDB.Models.SessionSet sessionSet, Aura.Engine.Util.PolygonOptimizer.PolygonOptimizer polygonOptimizerWrapper,
        long absoluteZUM, int layerIndex)
    {
        return new PrintLayer.ModelPrintLayer.PrintIsland.Infill.OverhangSolidInfill(sessionSet,
            polygonOptimizerWrapper, absoluteZUM, layerIndex);
    }

    public PrintLayer.ModelPrintLayer.PrintIsland.Infill.ICellularInfill CreateCellularInfill(
        SettingsDB.Models.SessionSet sessionSet, Aura.Engine.Util.PolygonOptimizer.PolygonOptimizer polygonOptimizerWrapper,
        long absoluteZUM, int layerIndex)
    {
        return new PrintLayer.ModelPrintLayer.PrintIsland.Infill.CellularInfill(sessionSet, polygonOptimizerWrapper,
            absoluteZUM, layerIndex);
    }

    /// <summary>
    /// CreateFiberInfillCellular and CreateFiberInfillSolid both return IFiberInfill, so callers
    /// choose the cellular or solid variant only by which method they call.
    /// </summary>
    public PrintLayer.ModelPrintLayer.PrintIsland.Infill.IFiberInfill CreateFiberInfillCellular(
        SettingsDB.Models.SessionSet sessionSet, Aura.Engine.Util.PolygonOptimizer.PolygonOptimizer polygonOptimizerWrapper,
        long absoluteZUM, int layerIndex)
    {
        return new PrintLayer.ModelPrintLayer.PrintIsland.Infill.FiberInfillCellular(sessionSet,
            polygonOptimizerWrapper, absoluteZUM, layerIndex);
    }

    public PrintLayer.ModelPrintLayer.PrintIsland.Infill.IFiberInfill CreateFiberInfillSolid(
        SettingsDB.Models.SessionSet sessionSet, Aura.Engine.Util.PolygonOptimizer.PolygonOptimizer polygonOptimizerWrapper,
        long absoluteZUM, int layerIndex)
    {
        return new PrintLayer.ModelPrintLayer.PrintIsland.Infill.FiberInfillSolid(sessionSet, polygonOptimizerWrapper,
            absoluteZUM, layerIndex);
    }

    /// <summary>
    /// The thick, thin and interface support creators all return ISupportIsland, so a caller
    /// holding the result cannot tell the variants apart by type.
    /// </summary>
    public PrintLayer.ModelPrintLayer.SupportIsland.ISupportIsland CreateSupportIslandThick(
        SettingsDB.Models.SessionSet sessionSet, Aura.Engine.Util.PolygonOptimizer.PolygonOptimizer polygonOptimizerWrapper,
        long absoluteZUM, int layerIndex)
    {
        return new PrintLayer.ModelPrintLayer.SupportIsland.SupportIslandThick(sessionSet, polygonOptimizerWrapper,
            absoluteZUM, layerIndex);
    }

    public PrintLayer.ModelPrintLayer.SupportIsland.ISupportIsland CreateSupportIslandThin(
        SettingsDB.Models.SessionSet sessionSet, Aura.Engine.Util.PolygonOptimizer.PolygonOptimizer polygonOptimizerWrapper,
        long absoluteZUM, int layerIndex)
    {
        return new PrintLayer.ModelPrintLayer.SupportIsland.SupportIslandThin(sessionSet, polygonOptimizerWrapper,
            absoluteZUM, layerIndex);
    }

    public PrintLayer.ModelPrintLayer.SupportIsland.ISupportIsland CreateSupportIslandInterface(
        SettingsDB.Models.SessionSet sessionSet, Aura.Engine.Util.PolygonOptimizer.PolygonOptimizer polygonOptimizerWrapper,
        long absoluteZUM, int layerIndex)
    {
        return new PrintLayer.ModelPrintLayer.SupportIsland.SupportIslandInterface(sessionSet, polygonOptimizerWrapper,
            absoluteZUM, layerIndex);
    }

    /// <summary>
    /// The wipe tower depends only on the session settings, with no Z or layer index.
    /// </summary>
    public PrintLayer.IWipeTower CreateWipeTower(SettingsDB.Models.SessionSet sessionPP)
    {
        return new PrintLayer.WipeTower(sessionPP);
    }

    /// <summary>
    /// The factory handed to the new layer is the layerStructFactory argument, not this instance,
    /// so a caller may give the layer a different factory.
    /// </summary>
    public PrintLayer.IPrintLayer CreatePrintLayer(long absoluteZUM, int layerIndex, int macroLayerIndex,
        bool isLayerEntityMacro, SettingsDB.Models.SessionSet sessionSet,
        PPBlocksCollection.IPPBlocksBuilderHelperWrapper blocksBuilderHelper, ILayerStructFactory layerStructFactory,
        PrintLayer.IWipeTower wt)
    {
        // The object initializer runs after the constructor, so Models is always an empty list on
        // return, replacing anything the constructor set.
        return new PrintLayer.PrintLayer(absoluteZUM, layerIndex, macroLayerIndex, isLayerEntityMacro, sessionSet, blocksBuilderHelper, layerStructFactory, wt)
        {
            Models = new List<PrintLayer.ModelPrintLayer.IModelPrintLayer>()
        };
    }

    /// <summary>
    /// Groups already created print layers under one macro layer with its own index, height and Z
    /// level.
    /// </summary>
    public PrintLayer.PrintLayerMacro CreatePrintLayerMacro(int layerIndex, double layerHeight, double zLevel,
        List<PrintLayer.IPrintLayer> printLayers)
    {
        return new PrintLayer.PrintLayerMacro(layerIndex, layerHeight, zLevel, printLayers);
    }

    /// <summary>
    /// slotC supplies the composite print settings that the fiber preparation is built from.
    /// </summary>
    public PrintLayerFirst.IFiberPreparation CreateFiberPreparation(SettingsDB.Settings.PrintSettings.ISEMPPComposite slotC, SettingsDB.Models.SessionSet sessionSet)
    {
        return new PrintLayerFirst.FiberPreparation(slotC, sessionSet);
    }
}
