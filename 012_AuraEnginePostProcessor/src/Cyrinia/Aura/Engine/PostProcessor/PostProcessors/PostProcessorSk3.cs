/*
 * Converts print-path blocks into G-code text for a Marlin-derived output: layer markers, straight
 * moves (G1) and arcs (G2/G3). Each move handler reads the active slot from the shared
 * _printerState. It records the new speed and adds the block's extrusion to the slot's totals,
 * then writes only the axes whose truncated integer position differs from the stored one, followed
 * by extruder words and an F word when the speed changed. The stored position and speed are
 * updated as a side effect, so blocks must be fed in print order for the axis and speed
 * suppression to be correct.
 */
using Cyrinia.Aura.Engine.PostProcessor.PostProcessors;
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Models.Entities.PrintData;
using Cyrinia.Aura.Models.Enums;
using MSClipperLib;
using System;
using System.Text;

namespace Cyrinia.Aura.Engine.PostProcessor.PostProcessors
{
    public class PostProcessorSk3 : PostProcessorMarlin
    {
        protected override string GetBlockCode(LayersCount block)
        {
            var sb = new StringBuilder();

            // Writes the total layer count as a G-code comment line.
            sb.AppendLine($";LAYER COUNT {block.Count}");

            return sb.ToString();
        }

        protected override string GetBlockCode(CurrentLayer block)
        {
            var sb = new StringBuilder();
            sb.AppendLine($";LAYER {block.LayerNumber}");
            // This string is not interpolated, so the text {0} is written exactly as shown.
            sb.AppendLine(";TIME_ELAPSED {0}");
            // Writes the layer number as the L argument of an M106 P0 command, once per layer
            // change.
            sb.AppendLine($"M106 P0 L{block.LayerNumber}");
            return sb.ToString();
        }


        protected override string GetBlockCode(Move block)
        {
            var slot = _printerState.GetSlotById(_printerState.CurrentSlot);

            // Speeds within 0.0001 count as equal, so a block asking for 30.00005 while the state
            // holds 30 emits no F word and leaves the stored speed unchanged.
            bool updateSpeed = Math.Abs(_printerState.Speed - block.RequiredSpeed) > 0.0001;
            if (updateSpeed)
                _printerState.UpdateSpeed(block.RequiredSpeed);

            // Totals are updated before any text is built, so in Absolute mode the extruder word
            // below carries the running amount including this block.
            slot.UpdatePlasticExtrusion(block.ExtrusionDeltaPlastic, _printerState.CurrentEntityType);
            slot.UpdateFiberExtrusion(block.ExtrusionDeltaFiber, _printerState.CurrentEntityType);

            var output = new StringBuilder();
            var end = block.Segment.EndPoint;
            output.Append("G1");

            // The block's coordinates are divided by 1000 and shifted by the slot offset. For
            // example, end.X 12345 with OffsetX 2.0 gives 10.345 written with three decimals, and
            // 10345 as the integer form. The cast truncates toward zero, and that integer is what
            // gets compared against, and later stored in, the printer position.
            var newX = end.X / 1000.0 - slot.OffsetX;
            int newIntX = (int)(newX * 1000);
            if (newIntX != _printerState.Position.X)
            {
                output.Append(" X");
                output.AddDigit(newX, 3);
                output.Append(" ");
            }

            var newY = end.Y / 1000.0 - slot.OffsetY;
            int newIntY = (int)(newY * 1000);
            if (newIntY != _printerState.Position.Y)
            {
                output.Append(" Y");
                output.AddDigit(newY, 3);
                output.Append(" ");
            }
            
            // Z follows the same rule as X and Y, so layer-to-layer moves write Z only when its
            // truncated value changes.
            var newZ = end.Z / 1000.0 - slot.OffsetZ;
            int newIntZ = (int)(newZ * 1000);
            if (newIntZ != _printerState.Position.Z)
            {
                output.Append(" Z");
                output.AddDigit(newZ, 3);
                output.Append(" ");
            }

            // Multi-extrusion slots write a plastic word and a fiber word, each only when that
            // block's delta is positive. A block with no extrusion therefore produces a pure
            // travel line.
            if (slot.SlicingType == SlotSlicingType.MultiExtrusion)
            {
                double extrudedPlastic = 0.0;
                double extrudedFiber = 0.0;

                if (block.ExtrusionDeltaPlastic > 0)
                {
                    output.Append(ExtruderCoordinate(slot, FeederType.Plastic)); 
                    switch (_printerState.ExtruderCoordinateMode)
                    {
                        case CoordinateMode.Absolute:
                            output.AddDigit(slot.Consumption.ExtrusionAmountPlastic, 5);
                            extrudedPlastic = slot.Consumption.ExtrusionAmountPlastic;
                            break;
                        case CoordinateMode.Relative:
                            output.AddDigit(block.ExtrusionDeltaPlastic, 5);
                            extrudedPlastic = block.ExtrusionDeltaPlastic;
                            break;
                    }
                    output.Append(" ");
                }
                if (block.ExtrusionDeltaFiber > 0)
                {
                    output.Append(ExtruderCoordinate(slot, FeederType.Fiber));
                    switch (_printerState.ExtruderCoordinateMode)
                    {
                        case CoordinateMode.Absolute:
                            output.AddDigit(slot.Consumption.ExtrusionAmountFiber, 5);
                            extrudedFiber = slot.Consumption.ExtrusionAmountFiber;
                            break;
                        case CoordinateMode.Relative:
                            output.AddDigit(block.ExtrusionDeltaFiber, 5);
                            extrudedFiber = block.ExtrusionDeltaFiber;
                            break;
                    }
                    output.Append(" ");
                }

                // When both materials extrude, the ratio of the values just written is appended,
                // rounded to three places. For example, relative deltas 0.12 and 0.04 give
                // ExtrudedRatio:3. In Absolute mode the ratio is between the running totals
                // instead. InvariantCulture keeps the decimal point as '.' regardless of system
                // locale.
                if (block.ExtrusionDeltaPlastic > 0 && block.ExtrusionDeltaFiber > 0)
                {
                    double ratio = Math.Round(extrudedPlastic / extrudedFiber, 3, MidpointRounding.AwayFromZero);
                    output.Append("ExtrudedRatio:" + ratio.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    output.Append(" ");
                }
            }
            else if (slot.SlicingType == SlotSlicingType.Plastic)
            {
                // A plastic-only slot writes the plastic word on every move, even when the delta
                // is zero or negative. Slots of any other slicing type get no extruder word at
                // all.
                output.Append(ExtruderCoordinate(slot, FeederType.Plastic));
                switch (_printerState.ExtruderCoordinateMode)
                {
                    case CoordinateMode.Absolute:
                        output.AddDigit(slot.Consumption.ExtrusionAmountPlastic, 5);
                        break;
                    case CoordinateMode.Relative:
                        output.AddDigit(block.ExtrusionDeltaPlastic, 5);
                        break;
                }
                output.Append(" ");
            }

            // The stored position becomes the truncated, offset coordinates computed above, which
            // are what the next block's per-axis comparisons read.
            if (_printerState.Position != block.Segment.EndPoint)
                _printerState.UpdatePosition(new IntPoint(newIntX, newIntY, newIntZ));

            if (updateSpeed)
            {
                output.Append("F");
                // RequiredSpeed is multiplied by 60 and truncated to an integer before formatting.
                // For example, 25 gives F1500 and 25.01 gives F1500 as well.
                output.AddDigit((int)(block.RequiredSpeed * 60), 3);
                output.Append(" ");
            }

            return output.ToString();
        }

        protected override string GetBlockCode(ArcMove block)
        {
            var slot = _printerState.GetSlotById(_printerState.CurrentSlot);

            bool updateSpeed = Math.Abs(_printerState.Speed - block.RequiredSpeed) > 0.0001;
            if (updateSpeed)
                _printerState.UpdateSpeed(block.RequiredSpeed);

            slot.UpdatePlasticExtrusion(block.ExtrusionDeltaPlastic, _printerState.CurrentEntityType);
            slot.UpdateFiberExtrusion(block.ExtrusionDeltaFiber, _printerState.CurrentEntityType);

            var output = new StringBuilder();
            var end = block.EndPoint;

            // A clockwise arc becomes G2; any other ArcMoveType becomes G3.
            output.Append(block.MoveType == ArcMoveType.Clockwise ? "G2": "G3");

            // Endpoint axes follow the same offset, truncation and suppression rules as the
            // straight move.
            var newX = end.X / 1000.0 - slot.OffsetX;
            int newIntX = (int)(newX * 1000);
            if (newIntX != _printerState.Position.X)
            {
                output.Append(" X");
                output.AddDigit(newX, 3);
                output.Append(" ");
            }

            var newY = end.Y / 1000.0 - slot.OffsetY;
            int newIntY = (int)(newY * 1000);
            if (newIntY != _printerState.Position.Y)
            {
                output.Append(" Y");
                output.AddDigit(newY, 3);
                output.Append(" ");
            }

            var newZ = end.Z / 1000.0 - slot.OffsetZ;
            int newIntZ = (int)(newZ * 1000);
            if (newIntZ != _printerState.Position.Z)
            {
                output.Append(" Z");
                output.AddDigit(newZ, 3);
                output.Append(" ");
            }

            var m_Start = block.StartPoint;
            var m_Center = block.CenterPoint;

            double I = (m_Center.X - m_Start.X) / 1000.0;
            double J = (m_Center.Y - m_Start.Y) / 1000.0;

            output.Append("I");
            output.AddDigit(I, 3);
            output.Append(" ");

            output.Append("J");
            output.AddDigit(J, 3);
            output.Append(" ");

            // Extrusion words follow the same rules as the straight move: only a plastic word for
            // plastic slots, nothing for other non-multi types, and per-material words for
            // positive deltas on multi-extrusion slots. No ratio word is produced for arcs.
            if (slot.SlicingType != SlotSlicingType.MultiExtrusion)
            {
                if (slot.SlicingType == SlotSlicingType.Plastic)
                {
                    output.Append(ExtruderCoordinate(slot, FeederType.Plastic));
                    switch (_printerState.ExtruderCoordinateMode)
                    {
                        case CoordinateMode.Absolute:
                            output.AddDigit(slot.Consumption.ExtrusionAmountPlastic, 5);
                            break;
                        case CoordinateMode.Relative:
                            output.AddDigit(block.ExtrusionDeltaPlastic, 5);
                            break;
                    }
                    output.Append(" ");
                }
            }
            else
            {
                if (block.ExtrusionDeltaPlastic > 0)
                {
                    output.Append(ExtruderCoordinate(slot, FeederType.Plastic));
                    switch (_printerState.ExtruderCoordinateMode)
                    {
                        case CoordinateMode.Absolute:
                            output.AddDigit(slot.Consumption.ExtrusionAmountPlastic, 5);
                            break;
                        case CoordinateMode.Relative:
                            output.AddDigit(block.ExtrusionDeltaPlastic, 5);
                            break;
                    }
                    output.Append(" ");
                }
                if (block.ExtrusionDeltaFiber > 0)
                {
                    output.Append(ExtruderCoordinate(slot, FeederType.Fiber));
                    switch (_printerState.ExtruderCoordinateMode)
                    {
                        case CoordinateMode.Absolute:
                            output.AddDigit(slot.Consumption.ExtrusionAmountFiber, 5);
                            break;
                        case CoordinateMode.Relative:
                            output.AddDigit(block.ExtrusionDeltaFiber, 5);
                            break;
                    }
                    output.Append(" ");
                }
            }

            // This is the same position bookkeeping as the straight move, so a following G1 or arc
            // compares against this arc's endpoint.
            if (_printerState.Position != block.EndPoint)
                _printerState.UpdatePosition(new IntPoint(newIntX, newIntY, newIntZ));

            if (updateSpeed)
            {
                // This is the same F word as the straight move, written only when the speed check
                // at the top of the method detected a change.
                output.Append("F");
                output.AddDigit((int)(block.RequiredSpeed * 60), 3);
                output.Append(" ");
            }
            return output.ToString();
        }
    }
}
