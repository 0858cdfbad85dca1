/*
 * Builds cellular fiber infill, whose plastic rate, fiber rate and speed coefficient depend on the
 * layer's place in the part. Each constructor settles these three values once from the profile,
 * using the layer index, the absolute Z and the height where a separate bottom ends.
 * GenerateBlocksToCollection then sends the prepared polygons, which the base class holds, to the
 * builder with those values. The copy constructor does not reuse the source's rates. It works them
 * out again for the new Z and layer.
 */
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.PolygonOptimizer;
using Cyrinia.LayersStruct.PPBlocksCollection;
using Cyrinia.SettingsDB.Models;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.LayersStruct.BlockFactory;

namespace Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Infill;

public class FiberInfillCellular : FiberInfill
{
    public FiberInfillCellular(SessionSet sessionSet, PolygonOptimizer polygonOptimizerWrapper, long absoluteZUM, int layerIndex) : base(
        sessionSet, polygonOptimizerWrapper, absoluteZUM, layerIndex)
    {
        // With no separate bottom layers, only layer 0 differs: fiber first-layer plastic rate and
        // FiberFLSpeedCoeff.
        if (sessionSet.Profile.InfillSBottomLayerCount == 0) //Если дно детали не строится отдельными способами
        {
            if (LayerIndex == 0) //На первом слое
            {
                _filamentPlasticPerMM = SessionSet.Profile.InfillFCellularExtrusionFilamentPerMMFiberFL;
                _fiberPerMM = SessionSet.Profile.InfillFCellularExtrusionFiberPerMM;
                _speedCoefficient = sessionSet.Profile.FiberFLSpeedCoeff;
            }
            else //На остальных слоях долинейные значения
            {
                _filamentPlasticPerMM = SessionSet.Profile.InfillFCellularExtrusionFilamentPerMM;
                _fiberPerMM = SessionSet.Profile.InfillFCellularExtrusionFiberPerMM;
                _speedCoefficient = sessionSet.Profile.InfillFCellularSpeedCoeff;
            }
        }
        else //если дно детали строится другими способами
        {
            // Separate bottom: the switch height stacks the first layer, the fiber first layer and
            // the remaining bottom macro layers.
            int countLowBottomMacroLayers = sessionSet.Profile.InfillSBottomLayerCount;
            int macroLayerHeight = sessionSet.Profile.MacroLayerHeightUM;
            int firstLayerHeight = sessionSet.Profile.FLThicknessUM;
            int fiberFirstLayerHeight = sessionSet.Profile.FiberFLThicknessUM;
            // Example: 3 bottom layers, 200 µm macro layer, 300 µm first layer, 250 µm fiber first
            // layer gives 2·200+300+250 = 950 µm.
            int lastACEZUM = (countLowBottomMacroLayers - 1) * macroLayerHeight + firstLayerHeight + fiberFirstLayerHeight; //Вычислили до какой Z строится дно детали
            // Layer 0 here uses the first-layer plastic rate but the regular cellular speed
            // coefficient.
            if (LayerIndex == 0) //На слоях дна детали заливка построенная с применением фибры
            {
                _filamentPlasticPerMM = SessionSet.Profile.InfillFCellularExtrusionFilamentPerMMFL;
                _fiberPerMM = SessionSet.Profile.InfillFCellularExtrusionFiberPerMM;
                _speedCoefficient = sessionSet.Profile.InfillFCellularSpeedCoeff;
            }
            else if (absoluteZUM == lastACEZUM) //на слое переключения если он будет
            {
                // The switch layer uses the fiber first-layer plastic rate and speed coefficient,
                // as layer 0 does when there is no separate bottom.
                _filamentPlasticPerMM = SessionSet.Profile.InfillFCellularExtrusionFilamentPerMMFiberFL;
                _fiberPerMM = SessionSet.Profile.InfillFCellularExtrusionFiberPerMM;
                _speedCoefficient = sessionSet.Profile.FiberFLSpeedCoeff;
            }
            else //на последующих слоях
            {
                _filamentPlasticPerMM = SessionSet.Profile.InfillFCellularExtrusionFilamentPerMM;
                _fiberPerMM = SessionSet.Profile.InfillFCellularExtrusionFiberPerMM;
                _speedCoefficient = sessionSet.Profile.InfillFCellularSpeedCoeff;
            }
        }
    }
    
    /// <summary>
    /// Same choices as the main constructor, written as one chain and applied to the new Z and
    /// layer.
    /// </summary>
    public FiberInfillCellular(FiberInfill other, long absoluteZUM, int layerIndex) : base(other, absoluteZUM, layerIndex)
    {
        int countLowBottomMacroLayers = SessionSet.Profile.InfillSBottomLayerCount;
        // Computed even with zero bottom layers, where it becomes FL + fiber FL − macro height;
        // the count check below keeps that value from ever being matched.
        int lastACEZUM = (countLowBottomMacroLayers - 1) * SessionSet.Profile.MacroLayerHeightUM + SessionSet.Profile.FLThicknessUM + SessionSet.Profile.FiberFLThicknessUM; //Вычислили до какой Z строится дно детали
        // Example: with no bottom layers, layer 0 goes here; with 3 bottom layers, layer 0 skips
        // this and takes the next branch.
        if (countLowBottomMacroLayers == 0 && LayerIndex == 0) //На первом слое, если дно детали не строится отдельными способами
        {
            _filamentPlasticPerMM = SessionSet.Profile.InfillFCellularExtrusionFilamentPerMMFiberFL;
            _fiberPerMM = SessionSet.Profile.InfillFCellularExtrusionFiberPerMM;
            _speedCoefficient = SessionSet.Profile.FiberFLSpeedCoeff;
        }
        else if (LayerIndex == 0) //На первом слое
        {
            _filamentPlasticPerMM = SessionSet.Profile.InfillFCellularExtrusionFilamentPerMMFL;
            _fiberPerMM = SessionSet.Profile.InfillFCellularExtrusionFiberPerMM;
            _speedCoefficient = SessionSet.Profile.InfillFCellularSpeedCoeff;
        }
        else if (countLowBottomMacroLayers != 0 && absoluteZUM == lastACEZUM) //на слое переключения если он будет
        {
            _filamentPlasticPerMM = SessionSet.Profile.InfillFCellularExtrusionFilamentPerMMFiberFL;
            _fiberPerMM = SessionSet.Profile.InfillFCellularExtrusionFiberPerMM;
            _speedCoefficient = SessionSet.Profile.FiberFLSpeedCoeff;
        }
        else //На остальных слоях долинейные значения
        {
            _filamentPlasticPerMM = SessionSet.Profile.InfillFCellularExtrusionFilamentPerMM;
            _fiberPerMM = SessionSet.Profile.InfillFCellularExtrusionFiberPerMM;
            _speedCoefficient = SessionSet.Profile.InfillFCellularSpeedCoeff;
        }
    }

    /// <summary>
    /// Emits with the constructor's three values; timeCoefficient is not used on this path.
    /// </summary>
    public override void GenerateBlocksToCollection(
        ref IPPBlocksCollectionBuilder collectionBuilder, 
        double timeCoefficient = 1, 
        GenerationService generationData = null, 
        CancellationToken token = default)
    {
        if (!_preparedPolygons.TrueAny())
        {
            return;
        }
        
        // The fiber rate is the same on every layer; only the plastic rate and speed coefficient
        // vary.
        collectionBuilder.AddMovePolygons(_slotC, _preparedPolygons, _filamentPlasticPerMM, _fiberPerMM, _speedCoefficient);
    }

    [ExcludeFromCodeCoverage]
    public override IFiberInfill CloneWithAbsoluteZUM(long absoluteZUM, int layerIndex)
    {
        return new FiberInfillCellular(this, absoluteZUM, layerIndex);
    }
}
