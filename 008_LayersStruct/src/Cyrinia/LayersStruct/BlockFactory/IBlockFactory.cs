/*
 * Declares a factory for post-processor blocks, with one creation method per block kind. The kinds
 * cover motion (travel, straight and arc moves), plastic and fiber extrusion and retraction,
 * extruder, bed and chamber heating, machine setup modes, and markers such as layer counters,
 * comments, entity types and reinforced polygon bounds. Positions are passed as Clipper IntPoint
 * integer coordinates.
 */
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Models.Enums;
using MSClipperLib;

namespace Cyrinia.LayersStruct.BlockFactory
{
    public interface IBlockFactory
    {
        /// <summary>
        /// Both endpoints are parameters, so the caller must pass its own current position as
        /// startPoint.
        /// </summary>
        Travel CreateTravel(IntPoint startPoint, IntPoint endPoint, double requiredSpeed);
        
        /// <summary>
        /// Plastic and fiber amounts are separate parameters; speed is an int here but a double in
        /// CreateMove.
        /// </summary>
        Extrude CreateExtrusion(int slotIndex, int speed, double extrusionDeltaPlastic, double extrusionDeltaFiber);

        Move CreateMove(IntPoint startPoint, IntPoint endPoint, double extrusionDeltaPlastic, double extrusionDeltaFiber, double speed);

        /// <summary>
        /// centerPoint, together with startPoint and endPoint, fixes the arc; moveType passes an
        /// ArcMoveType value through unchanged.
        /// </summary>
        ArcMove CreateArcMove(IntPoint startPoint, IntPoint endPoint, IntPoint centerPoint, ArcMoveType moveType, double extrusionDeltaPlastic, double extrusionDeltaFiber, double speed);

        Retract CreateRetract(int slotIndex, double retractDeltaPlastic, int speed);

        Cut CreateCut(string code);

        Home CreateHome(IntPoint pStart, double homePositionX, double homePositionY, double homePositionZ);

        Delay CreateDelay(double timeAmountMSec);

        /// <summary>
        /// The old slot index is passed alongside the new one, and forceSwitch defaults to false,
        /// so callers may omit it.
        /// </summary>
        ChangeExtruder CreateChangeExtruder(int newSlotIndex, FeederType feederType, int oldSlotIndex, bool forceSwitch = false);

        /// <summary>
        /// feederType defaults to Plastic, so a fiber feeder reset must pass FeederType explicitly.
        /// </summary>
        ResetExtrusion CreateResetExtrusion(int slotIndex, FeederType feederType = FeederType.Plastic);

        /// <summary>
        /// The slow variants take the previous temperature and a heatup speed as well as the
        /// target; the fast variants take only the target.
        /// </summary>
        ExtruderHeatupSlow CreateHeatupSlow(int slotIndex, int temperature, int previousTemperature, double heatupSpeed);

        ExtruderHeatupFast CreateHeatupFast(int slotIndex, int temperature);

        BedHeatupSlow CreateHeatupBedSlow(int temperature, int previousTemperature, double heatupSpeed);

        BedHeatupFast CreateHeatupBedFast(int temperature);

        /// <summary>
        /// Chamber heating also takes an index, unlike the bed variants.
        /// </summary>
        ChamberHeatupSlow CreateHeatupChamberSlow(int temperature, int index, int previousTemperature, double heatupSpeed);

        ChamberHeatupFast CreateHeatupChamberFast(int temperature, int index);

        SetUnitsToMM CreateSetUnitsToMM();

        SetAbsolutePositioning CreateSetAbsolutePositioning();

        SetExtruderMode CreateExtruderCoordinateMode(CoordinateMode coordinateMode);

        CustomText CreateCustomTextBlock(string text);

        FanOn CreateFanOn(int fanIndex, int percent);

        Comment CreateComment(string comment);

        CurrentEntityType CreateCurrentEntityType(EntityType entityType);

        Acceleration CreateAcceleration(int value);

        Jerk CreateJerk(int value);

        LayersCount CreateLayersCount(int layersCount);

        CurrentLayer CreateCurrentLayer(int currentLayer);

        CurrentMacroLayer CreateCurrentMacroLayer(int currentMacroLayer);

        StartReinforcedPolygon CreateStartPolygon(double length);

        EndReinforcedPolygon CreateEndPolygon();

        SynchronizeMotions CreateSynchronizeMotion();

        Parking CreateParking();

        Unparking CreateUnparking();

    }
}
