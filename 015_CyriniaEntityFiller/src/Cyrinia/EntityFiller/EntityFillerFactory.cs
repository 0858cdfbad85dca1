/*
 * Builds the objects the entity filling stage works with: three kinds of micro layer, five fiber
 * infill producers and a set of plastic cellular infill producers. The micro layer and fiber
 * producer methods only forward their arguments to the matching constructor.
 * CreateFiberInfillProducer reads the fiber infill type from the session profile and dispatches to
 * one of the five fiber methods through an IEntityFillerFactory it is handed.
 * CreateCellularInfillProducer maps an InfillType to a producer built around an
 * InfillHelperPlastic. Both selectors return null for a type they do not match.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;
using Cyrinia.EntityFiller.MicroLayer;
using Cyrinia.LayersStruct;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Models;
using Cyrinia.Slicer;
using System.Diagnostics.CodeAnalysis;

namespace Cyrinia.EntityFiller;

/// <summary>
/// The class holds no fields, and every method that returns an object builds a new one per call, so
/// two calls never hand back the same micro layer or producer.
/// </summary>
[ExcludeFromCodeCoverage]
public class EntityFillerFactory : IEntityFillerFactory
{
    /// <summary>
    /// Passes all nine arguments unchanged and in the same order to the MicroLayerMacro
    /// constructor, including eff, so the new layer receives whichever factory the caller supplies
    /// rather than necessarily this one.
    /// </summary>
    public MicroLayerMacro CreateMicroLayerMacro(
        int absoluteZUM,
        int layerIndex,
        int macroLayerIndex,
        LayerEntity layerEntity,
        ILayerStructFactory geometryFact,
        SessionSet sessionSet,
        UtilHelpers helpers,
        IEntityFillerHelperWrapper entityFillerHelper,
        IEntityFillerFactory eff)
    {
        return new(
            absoluteZUM,
            layerIndex,
            macroLayerIndex,
            layerEntity,
            geometryFact,
            sessionSet,
            helpers,
            entityFillerHelper,
            eff);
    }

    /// <summary>
    /// Same forwarding as the macro variant, but the target is the MicroLayerRegular constructor;
    /// the parameter order must stay in step with that constructor because the arguments are
    /// positional.
    /// </summary>
    public MicroLayerRegular CreateMicroLayerRegular(
        int absoluteZUM,
        int layerIndex,
        int macroLayerIndex,
        LayerEntity layerEntity,
        ILayerStructFactory geometryFact,
        SessionSet sessionSet,
        UtilHelpers helpers,
        IEntityFillerHelperWrapper entityFillerHelper,
        IEntityFillerFactory eff)
    {
        return new(
            absoluteZUM,
            layerIndex,
            macroLayerIndex,
            layerEntity,
            geometryFact,
            sessionSet,
            helpers,
            entityFillerHelper,
            eff);
    }

    /// <summary>
    /// Forwards to the MicroLayerFirst constructor in the same positional order as the other two
    /// micro layer methods.
    /// </summary>
    public MicroLayerFirst CreateMicroLayerFirst(
        int absoluteZUM,
        int layerIndex,
        int macroLayrIndex,
        LayerEntity layerEntity,
        ILayerStructFactory geometryFact,
        SessionSet sessionSet,
        UtilHelpers helpers,
        IEntityFillerHelperWrapper entityFillerHelper,
        IEntityFillerFactory eff)
    {
        return new(
            absoluteZUM,
            layerIndex,
            macroLayrIndex,
            layerEntity,
            geometryFact,
            sessionSet,
            helpers,
            entityFillerHelper,
            eff);
    }

    /// <summary>
    /// The five fiber methods take absoluteZUM as long, while the micro layer methods take int, so
    /// an int height widens implicitly when passed here; fiberType is forwarded as given, not
    /// re-read from the profile.
    /// </summary>
    public IFiberInfillProducer CreateFiberInfillProducerSolid(
        SessionSet sessionSet,
        ILayerStructFactory factory,
        UtilHelpers helpers,
        long absoluteZUM,
        int layerIndex,
        FiberInfillType fiberType)
    {
        return new FiberInfillProducerSolid(
                sessionSet,
                factory,
                helpers,
                absoluteZUM,
                layerIndex,
                fiberType
            );
    }

    /// <summary>
    /// Forwards the same six arguments, in the same order, to the rhombic cellular fiber producer.
    /// </summary>
    public IFiberInfillProducer CreateFiberInfillProducerCellularRhombic(
        SessionSet sessionSet,
        ILayerStructFactory factory,
        UtilHelpers helpers,
        long absoluteZUM,
        int layerIndex,
        FiberInfillType fiberType)
    {
        return new FiberInfillProducerCellularRhombic(
                sessionSet,
                factory,
                helpers,
                absoluteZUM,
                layerIndex,
                fiberType
            );
    }

    /// <summary>
    /// Forwards the same six arguments to the isogrid cellular fiber producer.
    /// </summary>
    public IFiberInfillProducer CreateFiberInfillProducerCellularIsogrid(
        SessionSet sessionSet,
        ILayerStructFactory factory,
        UtilHelpers helpers,
        long absoluteZUM,
        int layerIndex,
        FiberInfillType fiberType)
    {
        return new FiberInfillProducerCellularIsogrid(
                sessionSet,
                factory,
                helpers,
                absoluteZUM,
                layerIndex,
                fiberType
            );
    }

    /// <summary>
    /// Forwards the same six arguments to the anisogrid cellular fiber producer.
    /// </summary>
    public IFiberInfillProducer CreateFiberInfillProducerCellularAnisogrid(
        SessionSet sessionSet,
        ILayerStructFactory factory,
        UtilHelpers helpers,
        long absoluteZUM,
        int layerIndex,
        FiberInfillType fiberType)
    {
        return new FiberInfillProducerCellularAnisogrid(
                sessionSet,
                factory,
                helpers,
                absoluteZUM,
                layerIndex,
                fiberType
            );
    }

    /// <summary>
    /// Forwards the same six arguments to the tetragrid cellular fiber producer.
    /// </summary>
    public IFiberInfillProducer CreateFiberInfillProducerCellularTetragrid(
        SessionSet sessionSet,
        ILayerStructFactory factory,
        UtilHelpers helpers,
        long absoluteZUM,
        int layerIndex,
        FiberInfillType fiberType)
    {
        return new FiberInfillProducerCellularTetragrid(
                sessionSet,
                factory,
                helpers,
                absoluteZUM,
                layerIndex,
                fiberType
            );
    }

    /// <summary>
    /// Selects the fiber producer from the session profile; each case calls the matching Create
    /// method on the entityFillerFactory argument, not on this instance, so that argument's
    /// implementation decides what object comes back.
    /// </summary>
    public IFiberInfillProducer? CreateFiberInfillProducer(
        SessionSet sessionSet,
        IEntityFillerFactory entityFillerFactory,
        ILayerStructFactory layerStructFactory,
        UtilHelpers helpers,
        long absoluteZUM,
        int layerIndex)
    {
        // The type comes from sessionSet.Profile.InfillFType, not from a parameter, and the same
        // value is passed on to the chosen producer, so switch case and producer always agree.
        FiberInfillType fiberType = sessionSet.Profile.InfillFType;

        switch (fiberType)
        {
            case FiberInfillType.Solid:
                return entityFillerFactory.CreateFiberInfillProducerSolid(
                        sessionSet,
                        layerStructFactory,
                        helpers,
                        absoluteZUM,
                        layerIndex,
                        fiberType
                    );

            case FiberInfillType.CellularRhombic:
                return entityFillerFactory.CreateFiberInfillProducerCellularRhombic(
                        sessionSet,
                        layerStructFactory,
                        helpers,
                        absoluteZUM,
                        layerIndex,
                        fiberType
                    );

            case FiberInfillType.CellularIsogrid:
                return entityFillerFactory.CreateFiberInfillProducerCellularIsogrid(
                        sessionSet,
                        layerStructFactory,
                        helpers,
                        absoluteZUM,
                        layerIndex,
                        fiberType
                    );

            case FiberInfillType.CellularAnisogrid:
                return entityFillerFactory.CreateFiberInfillProducerCellularAnisogrid(
                        sessionSet,
                        layerStructFactory,
                        helpers,
                        absoluteZUM,
                        layerIndex,
                        fiberType
                    );

            case FiberInfillType.CellularTetragrid:
                return entityFillerFactory.CreateFiberInfillProducerCellularTetragrid(
                        sessionSet,
                        layerStructFactory,
                        helpers,
                        absoluteZUM,
                        layerIndex,
                        fiberType
                    );

            // Any InfillFType outside the five handled cases yields null, so callers must check
            // the result before use.
            default:
                return null;
        }
    }

    /// <summary>
    /// Each matched InfillType constructs a new producer around the same infillHelper; the helper
    /// is the only input, so any per-layer data must already be in it.
    /// </summary>
    public ICellularInfillProducer? CreateCellularInfillProducer(
        InfillHelperPlastic infillHelper,
        InfillType infillType)
    {
        switch (infillType)
        {
            case InfillType.Line:
                return new CellularInfillProducerLine(infillHelper);

            case InfillType.Grid:
                return new CellularInfillProducerGrid(infillHelper);

            case InfillType.Triangles:
                return new CellularInfillProducerTriangle(infillHelper);

            case InfillType.ZigZag:
                return new CellularInfillProducerZigZag(infillHelper);

            case InfillType.Concentric:
                return new CellularInfillProducerConcentric(infillHelper);

            case InfillType.Honeycomb:
                return new CellularInfillProducerHoneycomb(infillHelper);

            case InfillType.TriHexagon:
                return new CellularInfillProducerTriHexagon(infillHelper);

            case InfillType.Gyroid:
                return new CellularInfillProducerGyroid(infillHelper);

            // InfillType.TpmsD is served by the 3DHoneycomb producer class.
            case InfillType.TpmsD:
                return new CellularInfillProducer3DHoneycomb(infillHelper);

            case InfillType.Cubic:
                return new CellularInfillProducerCubic(infillHelper);

            case InfillType.CrossHatch:
                return new CellularInfillProducerCrossHatch(infillHelper);

            case InfillType.Hilbert:
                return new CellularInfillProducerHilbertCurve(infillHelper);

            case InfillType.ArchimedeanChords:
                return new CellularInfillProducerArchimedeanChords(infillHelper);

            case InfillType.OctagramSpiral:
                return new CellularInfillProducerOctagramSpiral(infillHelper);

            // InfillType.Lightning builds the same producer class as InfillType.ZigZag.
            case InfillType.Lightning:
                return new CellularInfillProducerZigZag(infillHelper);

            // Unmatched InfillType values return null, like the fiber selector above.
            default:
                return null;
        }
    }
}
