/*
 * Picks the axis letter that stands for one extruder in this dialect's movement commands,
 * overriding the Marlin behaviour, from a slot's slicing type, its index and the feeder;
 * combinations it cannot map stop with an exception.
 */
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Models.Entities.PrintData;
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Engine.PostProcessor.PostProcessors
{
    /// <summary>
    /// Gcode dialect for Aura Nova Firmware (based on Marlin 2.x)
    /// </summary>
    public class PostProcessorNova : PostProcessorMarlin
    {
        protected override string? ExtruderCoordinate(SlotData slot, FeederType feederType)
        {
            var eCoordinate = (string?)null;

            // Shell slots get a letter only on feeder A, so a shell slot on feeder B falls through
            // to the exception below.
            if (slot.SlicingType == SlotSlicingType.SHELLS && feederType == FeederType.A)
            {
                eCoordinate = slot.Index switch
                {
                    0 => "A", // A == 65
                    1 => "B", // B == 66
                    2 => "C", // C == 67
                    3 => "D", // D == 68
                    _ => null,
                };
            }

            if (slot.SlicingType == SlotSlicingType.INFILL)
            {
                if (feederType == FeederType.B)
                {
                    eCoordinate = slot.Index switch
                    {
                        0 => "E", // E == 69
                        1 => "F", // F == 70
                        2 => "G", // G == 71
                        3 => "H", // H == 72
                        _ => null,
                    };
                }

                if (feederType == FeederType.A)
                {
                    eCoordinate = slot.Index switch
                    {
                        0 => "I", // I == 73
                        1 => "J", // J == 74
                        2 => "K", // K == 75
                        3 => "L", // L == 76
                        _ => null,
                    };
                }
            }

            // An index outside 0 to 3 or an unmapped type and feeder pair throws here, so a
            // successful call never returns null despite the nullable return type.
            if (eCoordinate == null)
                throw new($"Invalid slot index: idx={slot.Index} feederType={feederType}, slicingType={slot.SlicingType}");

            return eCoordinate;
        }
    }
}
