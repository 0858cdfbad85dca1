/*
 * Builds post-processor block objects, each method calling the matching block constructor with its
 * arguments and returning the new instance without validation or caching. Callers that depend on
 * IBlockFactory get travel, extrusion, move, retract, heat-up, fan, layer-marker and other
 * machine-instruction blocks through one object. The class holds no fields, so its methods can be
 * called in any order and from any caller without affecting one another. Most methods pass
 * arguments straight through, but a few reorder, wrap or fill in values before construction.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.LayersStruct.BlockFactory
{
    /// <summary>
    /// The attribute tells coverage tools to skip this class, whose members are all one-line
    /// constructor calls.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class BlockFactory : IBlockFactory
    {
        public Travel CreateTravel(
          MSClipperLib.IntPoint startPoint,
          MSClipperLib.IntPoint endPoint,
          double requiredSpeed)
        {
            return new Travel(startPoint, endPoint, requiredSpeed);
        }

        public Extrude CreateExtrusion(
          int slotIndex,
          int speed,
          double extrusionDeltaPlastic,
          double extrusionDeltaFiber)
        {
            return new Extrude(slotIndex, speed, extrusionDeltaPlastic, extrusionDeltaFiber);
        }

        public Move CreateMove(
          MSClipperLib.IntPoint startPoint,
          MSClipperLib.IntPoint endPoint,
          double extrusionDeltaPlastic,
          double extrusionDeltaFiber,
          double speed)
        {
            // The factory takes both extrusion deltas before speed, but the Move constructor
            // expects speed third. For example, CreateMove(a, b, 0.5, 0.1, 30) builds new Move(a,
            // b, 30, 0.5, 0.1). All three are doubles, so a mismatched swap would still compile;
            // keep this mapping in step with both signatures.
            return new Move(startPoint, endPoint, speed, extrusionDeltaPlastic, extrusionDeltaFiber);
        }

        public ArcMove CreateArcMove(
          MSClipperLib.IntPoint startPoint,
          MSClipperLib.IntPoint endPoint,
          MSClipperLib.IntPoint centerPoint,
          ArcMoveType moveType,
          double extrusionDeltaPlastic,
          double extrusionDeltaFiber,
          double speed)
        {
            // As in CreateMove, speed is moved ahead of the two extrusion deltas, here right after
            // moveType. So CreateArcMove(s, e, c, t, 0.5, 0.1, 30) becomes new ArcMove(s, e, c, t,
            // 30, 0.5, 0.1).
            return new ArcMove(startPoint, endPoint, centerPoint, moveType, speed, extrusionDeltaPlastic, extrusionDeltaFiber);
        }

        public Retract CreateRetract(int slotIndex, double retractDeltaPlastic, int speed)
        {
            return new Retract(slotIndex, retractDeltaPlastic, speed);
        }

        public Cut CreateCut(string code) => new Cut(code);

        public Home CreateHome(
          MSClipperLib.IntPoint pStart,
          double homePositionX,
          double homePositionY,
          double homePositionZ)
        {
            return new Home(pStart, homePositionX, homePositionY, homePositionZ);
        }

        public Delay CreateDelay(double timeAmountMSec) => new Delay(timeAmountMSec);

        public ChangeExtruder CreateChangeExtruder(
          int newSlotIndex,
          FeederType feederType,
          int oldSlotIndex,
          bool forceSwitch = false)
        {
            // forceSwitch is false unless the caller sets it, and the slot indices keep their
            // order: new slot, feeder type, then old slot.
            return new ChangeExtruder(newSlotIndex, feederType, oldSlotIndex, forceSwitch);
        }

        public ResetExtrusion CreateResetExtrusion(int slotIndex, FeederType feederType = FeederType.Plastic)
        {
            // Callers that omit the feeder type get a reset built with FeederType.Plastic.
            return new ResetExtrusion(slotIndex, feederType);
        }

        public ExtruderHeatupSlow CreateHeatupSlow(
          int slotIndex,
          int temperature,
          int previousTemperature,
          double heatupSpeed)
        {
            return new ExtruderHeatupSlow(slotIndex, temperature, previousTemperature, heatupSpeed);
        }

        public ExtruderHeatupFast CreateHeatupFast(int slotIndex, int temperature)
        {
            return new ExtruderHeatupFast(slotIndex, temperature);
        }

        public BedHeatupSlow CreateHeatupBedSlow(
          int temperature,
          int previousTemperature,
          double heatupSpeed)
        {
            return new BedHeatupSlow(temperature, previousTemperature, heatupSpeed);
        }

        public BedHeatupFast CreateHeatupBedFast(int temperature)
        {
            return new BedHeatupFast(temperature);
        }

        public ChamberHeatupSlow CreateHeatupChamberSlow(
          int temperature,
          int index,
          int previousTemperature,
          double heatupSpeed)
        {
            // Temperature comes before the chamber index here, unlike the slot-first order of the
            // extruder heat-up methods. The arguments reach the constructor in the same order they
            // arrive.
            return new ChamberHeatupSlow(temperature, index, previousTemperature, heatupSpeed);
        }

        public ChamberHeatupFast CreateHeatupChamberFast(int temperature, int index)
        {
            return new ChamberHeatupFast(temperature, index);
        }

        /// <summary>
        /// Parameterless blocks like this one are created fresh on every call, so no instance is
        /// shared between two places in a block list.
        /// </summary>
        public SetUnitsToMM CreateSetUnitsToMM() => new SetUnitsToMM();

        public SetAbsolutePositioning CreateSetAbsolutePositioning() => new SetAbsolutePositioning();

        public SetExtruderMode CreateExtruderCoordinateMode(CoordinateMode coordinateMode)
        {
            return new SetExtruderMode(coordinateMode);
        }

        public CustomText CreateCustomTextBlock(string text) => new CustomText(text);

        public FanOn CreateFanOn(int fanIndex, int percent) => new FanOn(fanIndex, percent);

        /// <summary>
        /// Comment blocks take a list of lines, so the single string is wrapped in a new
        /// one-element list. A null comment becomes a list holding one null entry.
        /// </summary>
        public Comment CreateComment(string comment) => new Comment(new List<string>()
      {
        comment
      });

        public CurrentEntityType CreateCurrentEntityType(EntityType entityType)
        {
            return new CurrentEntityType(entityType);
        }

        public Acceleration CreateAcceleration(int value) => new Acceleration(value);

        public Jerk CreateJerk(int value) => new Jerk(value);

        public LayersCount CreateLayersCount(int layersCount) => new LayersCount(layersCount);

        public CurrentLayer CreateCurrentLayer(int currentLayer)
        {
            // The second constructor argument is an empty double? (null), so every CurrentLayer
            // made here carries no value for it.
            return new CurrentLayer(currentLayer, new double?());
        }

        public CurrentMacroLayer CreateCurrentMacroLayer(int currentMacroLayer)
        {
            return new CurrentMacroLayer(currentMacroLayer);
        }

        public StartReinforcedPolygon CreateStartPolygon(double length)
        {
            return new StartReinforcedPolygon(length);
        }

        public EndReinforcedPolygon CreateEndPolygon() => new EndReinforcedPolygon();

        public SynchronizeMotions CreateSynchronizeMotion() => new SynchronizeMotions();

        public Parking CreateParking() => new Parking();

        public Unparking CreateUnparking() => new Unparking();
    }
}
