/*
 * Turns each kind of print block into its lines of Marlin-style G-code text, with one override of
 * GetBlockCode per block type. The overrides share _printerState, reading and writing it: current
 * slot, entity type, speed, position and extruder coordinate mode. The order of blocks therefore
 * matters. SetExtruderMode decides whether later extrusion values are running totals or per-block
 * deltas. ChangeExtruder picks the slot whose offsets the moves subtract. CurrentEntityType tags
 * the consumption updates that follow. Moves leave out any axis whose integer position matches the
 * stored one, and they store the new position afterwards so the next block compares against it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Models.Entities.PrintData;
using Cyrinia.Aura.Models.Enums;
using MSClipperLib;

namespace Cyrinia.Aura.Engine.PostProcessor.PostProcessors
{
    /// <summary>
    /// Every override returns text for one block and may change _printerState as it does so, so the
    /// same block can produce different output depending on the blocks before it.
    /// </summary>
    public class PostProcessorMarlin : PostProcessor
    {
        protected override string GetBlockCode(Acceleration block)
        {
            var culture = CultureInfo.InvariantCulture;
            // M204 S sets the printing acceleration to the block's value.
            return string.Format(culture, $"M204 S{block.Value}");
        }

        protected override string GetBlockCode(BedHeatupFast block)
        {
            var culture = CultureInfo.InvariantCulture;
            // M140 sets the bed target temperature without waiting, while M190 in the next
            // override waits until the bed reaches it.
            return string.Format(culture, $"M140 S{block.Temperature}");
        }

        protected override string GetBlockCode(BedHeatupSlow block)
        {
            var culture = CultureInfo.InvariantCulture;
            return string.Format(culture, $"M190 S{block.Temperature}");
        }

        protected override string GetBlockCode(ChamberHeatupFast block)
        {
            var culture = CultureInfo.InvariantCulture;

            // Writes the temperature as I, the chamber index as Q and a fixed F1 flag, in that
            // order.
            return string.Format(culture, $"M4031 I{block.Temperature} Q{block.ChamberIndex} F1");
        }

        protected override string GetBlockCode(ChamberHeatupSlow block)
        {
            var culture = CultureInfo.InvariantCulture;

            // Uses numbered placeholders, so the invariant culture formats the temperature, index
            // and heat-up speed with a '.' decimal point.
            return string.Format(culture, "M4032 I{0} Q{1} H{2} T1", block.Temperature, block.ChamberIndex, block.ChamberHeatupSpeed);
        }

        protected override string GetBlockCode(ChangeExtruder block)
        {
            // Stores the new slot first, because Move, ArcMove and Travel look up the slot's
            // offsets through CurrentSlot.
            _printerState.CurrentSlot = block.NewSlotIndex;

            // Enum.GetName returns null for a value FeederType does not define, and that null
            // appears as nothing after X.
            var feederType = Enum.GetName(typeof(FeederType), block.CurrentFeederType);

            // ForceSwitch true maps to F0 and false to F1. The two branches below differ only in
            // that flag.
            var forceSwitch = block.ForceSwitch ? 0 : 1;
            if (forceSwitch == 0)
            {
                var culture = CultureInfo.InvariantCulture;
                return string.Format(culture, $"M4010 T{block.NewSlotIndex} F0 X{feederType}");
            }

            {
                var culture = CultureInfo.InvariantCulture;
                return string.Format(culture, $"M4010 T{block.NewSlotIndex} F1 X{feederType}");
            }
        }

        protected override string GetBlockCode(Comment block)
        {
            var fullcomment = string.Empty;

            // Each line becomes "; text" plus a newline, so the Text lines ["a","b"] give "; a\n;
            // b\n". An empty Text gives an empty string.
            foreach (string commentLine in block.Text)
            {
                fullcomment += "; " + commentLine + "\n";
            }

            return fullcomment;
        }

        protected override string GetBlockCode(CustomText block)
        {
            // TrimEnd removes every trailing newline character, not just one newline. Exactly one
            // Environment.NewLine is then added, so "G1\n\n" becomes "G1" followed by one newline.
            return $"{block.Text.TrimEnd(Environment.NewLine.ToCharArray())}{Environment.NewLine}";
        }

        protected override string GetBlockCode(Cut block)
        {
            var cutBuilder = new StringBuilder();
            // Writes a fixed marker line, then the cut code with its trailing newline characters
            // removed, so the result has no final newline.
            cutBuilder.AppendLine("{{PhotonCut}}");
            cutBuilder.Append(block.Code.TrimEnd(Environment.NewLine.ToCharArray()));
            return cutBuilder.ToString();
        }

        protected override string GetBlockCode(Delay block)
        {
            var culture = CultureInfo.InvariantCulture;
            // G4 P takes milliseconds, so a TimeAmount of 1.5 gives "G4 P1500". The placeholder
            // form lets the invariant culture format any fraction.
            return string.Format(culture, "G4 P{0}", block.TimeAmount * 1000.0);
        }

        protected override string GetBlockCode(CurrentEntityType block)
        {
            // Records the entity type before mapping it. Later Extrude, Move, ArcMove and Retract
            // blocks pass it to the slot's consumption updates.
            _printerState.CurrentEntityType = block.EntityType;
            if (block.EntityType == EntityType.ReinforcementInfill)
            {
                return ";TYPE:BRIDGE";
            }

            if (block.EntityType == EntityType.ReinforcementPerimeter)
            {
                return ";TYPE:SKIN";
            }

            if (block.EntityType == EntityType.ReinforcementPrimaryInfill)
            {
                return ";TYPE:FILL";
            }

            if (block.EntityType == EntityType.ReinforcementSecondaryInfill)
            {
                return ";TYPE:SUPPORT";
            }

            if (block.EntityType is EntityType.ModelInfill or EntityType.MICRO_INFILL_P or EntityType.OVERHANG_MICRO_INFILL)
            {
                return ";TYPE:Model-Infill";
            }

            if (block.EntityType is EntityType.ModelPerimeter or EntityType.INSET_XP)
            {
                return ";TYPE:Model-Perimeter";
            }

            if (block.EntityType is EntityType.SupportInfill or EntityType.SUPPORT_THIN)
            {
                return ";TYPE:Support-Infill";
            }

            if (block.EntityType == EntityType.SupportPerimeter)
            {
                return ";TYPE:Support-Perimeter";
            }

            if (block.EntityType == EntityType.UnderSupportInfill)
            {
                return ";TYPE:Under-Support-Infill";
            }

            if (block.EntityType == EntityType.UnderSupportPerimeter)
            {
                return ";TYPE:Under-Support-Perimeter";
            }

            if (block.EntityType == EntityType.Introduction)
            {
                return ";TYPE:B-W";
            }

            if (block.EntityType == EntityType.Pasting)
            {
                return ";TYPE:G-W";
            }

            if (block.EntityType is EntityType.Top or EntityType.OVERHANG_SOLID_INFILL)
            {
                return ";TYPE:Top";
            }

            // Skirt, Brim and Dummy emit an empty line but still change the current entity type
            // above. Any type not listed in this method throws.
            if (block.EntityType == EntityType.Skirt)
            {
                return "";
            }

            if (block.EntityType == EntityType.Brim)
            {
                return "";
            }

            if (block.EntityType == EntityType.Dummy)
            {
                return "";
            }

            throw new Exception("unknown entity type");
        }

        protected override string GetBlockCode(Extrude block)
        {
            // Stores the speed unconditionally. Move and ArcMove compare against this value to
            // decide whether they need an F word.
            _printerState.UpdateSpeed(block.Speed);

            var slot = _printerState.GetSlotById(block.SlotIndex);
            // The consumption is updated before the text is built, so Absolute mode below prints
            // the slot's amount as it stands after this block.
            slot.UpdatePlasticExtrusion(block.ExtrusionDeltaPlastic, _printerState.CurrentEntityType);
            slot.UpdateFiberExtrusion(block.ExtrusionDeltaFiber, _printerState.CurrentEntityType);

            var blockBuilder = new StringBuilder();
            // Feedrate is speed times 60, so a speed of 50 gives F3000.
            blockBuilder.Append($"G1 F{block.Speed * 60}");

            // Deltas within 0.0001 of zero count as no extrusion, which stops rounding noise from
            // producing an E word.
            var hasPlastic = Math.Abs(block.ExtrusionDeltaPlastic) > 0.0001;
            // For slots other than MultiMaterial, only Geopolymer gets a plastic E word. Other
            // slicing types emit just the feedrate.
            if (hasPlastic && slot.SlicingType != SlotSlicingType.MultiMaterial)
            {
                if (slot.SlicingType == SlotSlicingType.Geopolymer)
                {
                    blockBuilder.Append($" {ExtruderCoordinate(slot, FeederType.Plastic)}");

                    switch (_printerState.ExtruderCoordinateMode)
                    {
                        case CoordinateMode.Absolute:
                            blockBuilder.AddDigit(slot.Consumption.ExtrusionAmountPlastic, 5);
                            break;
                        case CoordinateMode.Relative:
                            blockBuilder.AddDigit(block.ExtrusionDeltaPlastic, 5);
                            break;
                    }
                }
            }
            else
            {
                // This branch runs for MultiMaterial slots and also for any slot whose plastic
                // delta is negligible.
                if (hasPlastic)
                {
                    blockBuilder.Append($" {ExtruderCoordinate(slot, FeederType.Plastic)}");

                    switch (_printerState.ExtruderCoordinateMode)
                    {
                        case CoordinateMode.Absolute:
                            blockBuilder.AddDigit(slot.Consumption.ExtrusionAmountPlastic, 5);
                            break;
                        case CoordinateMode.Relative:
                            blockBuilder.AddDigit(block.ExtrusionDeltaPlastic, 5);
                            break;
                    }
                }

                // ExtruderCoordinate accepts Fiber only for MultiMaterial slots, so a fiber delta
                // on any other slot type throws here.
                if (Math.Abs(block.ExtrusionDeltaFiber) > 0.0001)
                {
                    blockBuilder.Append($" {ExtruderCoordinate(slot, FeederType.Fiber)}");

                    switch (_printerState.ExtruderCoordinateMode)
                    {
                        case CoordinateMode.Absolute:
                            blockBuilder.AddDigit(slot.Consumption.ExtrusionAmountFiber, 5);
                            break;
                        case CoordinateMode.Relative:
                            blockBuilder.AddDigit(block.ExtrusionDeltaFiber, 5);
                            break;
                    }
                }
            }

            // Extrude ends its line with '\n', unlike the move overrides, which return text with
            // no terminator.
            blockBuilder.Append('\n');
            return blockBuilder.ToString();
        }

        protected override string GetBlockCode(ExtruderHeatupFast block)
        {
            var slot = _printerState.GetSlotById(block.SlotIndex);
            var culture = CultureInfo.InvariantCulture;

            // Writes the temperature as I, the slot's own Index as H, and T0 for the fast variant;
            // the slow variant below differs only in T1.
            return string.Format(culture, $"M4030 I{block.Temperature} H{slot.Index} T0");
        }

        protected override string GetBlockCode(ExtruderHeatupSlow block)
        {
            var slot = _printerState.GetSlotById(block.SlotIndex);
            var culture = CultureInfo.InvariantCulture;

            return string.Format(culture, $"M4030 I{block.Temperature} H{slot.Index} T1");
        }

        protected override string GetBlockCode(FanOn block)
        {
            var fan = _printerState.GetFanById(block.FanIndex);
            // Scales percent to the 0–255 range M106 uses: 100 gives 255, and 50 gives 127.5, or
            // 127 if the percent is an integer. The command prints whatever PowerPercent holds
            // after this update.
            fan.UpdateFanPercent(block.FanSpeedPercent * 255 / 100);

            var culture = CultureInfo.InvariantCulture;
            return string.Format(culture, $"M106 P{fan.Index} S{fan.PowerPercent}");
        }

        protected override string GetBlockCode(Home block)
        {
            // Stores the homing segment's end point as the current position, so the next move only
            // writes the axes that differ from it.
            _printerState.UpdatePosition(block.ToHome.EndPoint);
            return "G28";
        }

        protected override string GetBlockCode(CurrentLayer block)
        {
            // The layer number is written twice, followed by the remaining time, with fields
            // separated by semicolons.
            return $"RALDAVO_LAYER_COUNT;{block.LayerNumber};{block.LayerNumber};{block.TotalTimeLeft}";
        }

        protected override string GetBlockCode(CurrentMacroLayer block)
        {
            return $"RALDAVO_MACRO_LAYER_COUNT;{block.MacroLayerNumber}";
        }

        protected override string GetBlockCode(LayersCount block)
        {
            return $"RALDAVO_TOTAL_LAYER_COUNT;{block.Count}";
        }

        protected override string GetBlockCode(Jerk block)
        {
            var blockBuilder = new StringBuilder();
            // Emits a marker comment line, then M205 with the same jerk value for both X and Y.
            // The line ends with a bare " ;".
            blockBuilder.Append($";StartJerkCode");
            blockBuilder.Append($"\nM205 X"); 
            blockBuilder.AddDigit(block.Value, 3);
            blockBuilder.Append($" Y");
            blockBuilder.AddDigit(block.Value, 3);
            blockBuilder.Append($" ;");
            
            
            return blockBuilder.ToString();
        }

        protected override string GetBlockCode(Move block)
        {
            // Looks up the current slot, not a slot carried by the block, so a preceding
            // ChangeExtruder decides which offsets apply.
            var slot = _printerState.GetSlotById(_printerState.CurrentSlot);

            var isSpeedChanged = Math.Abs(_printerState.Speed - block.RequiredSpeed) > 0.0001;

            // needAddSpeed is 0 exactly when the speed changed, so the stored speed is updated
            // only when it differs by more than 0.0001.
            var needAddSpeed = isSpeedChanged ? 0 : 1;
            if (needAddSpeed == 0)
            {
                _printerState.UpdateSpeed(block.RequiredSpeed);
            }

            slot.UpdatePlasticExtrusion(block.ExtrusionDeltaPlastic, _printerState.CurrentEntityType);
            slot.UpdateFiberExtrusion(block.ExtrusionDeltaFiber, _printerState.CurrentEntityType);

            var blockBuilder = new StringBuilder();
            var endPoint = block.Segment.EndPoint;
            blockBuilder.Append("G0");

            // End point coordinates are divided by 1000 and shifted by the slot offset. For
            // example, X=125500 with OffsetX=10 gives x=115.5 and intX=115500. The cast truncates
            // toward zero.
            var x = (double)endPoint.X / 1000.0 - slot.OffsetX;
            var intX = (int)(x * 1000);
            // The stored position holds these offset-corrected thousandths, so an axis is written
            // only when its truncated value differs from the last written one.
            if (intX != _printerState.Position.X)
            {
                blockBuilder.Append($" X");
                blockBuilder.AddDigit(x, 3);
                blockBuilder.Append($"");
            }

            var y = (double)endPoint.Y / 1000.0 - slot.OffsetY;
            var intY = (int)(y * 1000);
            if (intY != _printerState.Position.Y)
            {
                blockBuilder.Append($" Y");
                blockBuilder.AddDigit(y, 3);
                blockBuilder.Append($"");
            }

            var z = (double)endPoint.Z / 1000.0 - slot.OffsetZ;
            var intZ = (int)(z * 1000);
            if (intZ != _printerState.Position.Z)
            {
                blockBuilder.Append($" Z");
                blockBuilder.AddDigit(z, 3);
                blockBuilder.Append($"");
            }

            // MultiMaterial slots write plastic and fiber E words only for strictly positive
            // deltas. Geopolymer slots always write a plastic E word, even for a zero delta.
            if (slot.SlicingType == SlotSlicingType.MultiMaterial)
            {
                if (block.ExtrusionDeltaPlastic > 0)
                {
                    // No space is added before the E word here, so it follows the last axis value
                    // directly.
                    blockBuilder.Append(ExtruderCoordinate(slot, FeederType.Plastic));

                    switch (_printerState.ExtruderCoordinateMode)
                    {
                        case CoordinateMode.Absolute:
                            blockBuilder.AddDigit(slot.Consumption.ExtrusionAmountPlastic, 5);
                            break;
                        case CoordinateMode.Relative:
                            blockBuilder.AddDigit(block.ExtrusionDeltaPlastic, 5);
                            break;
                    }

                    blockBuilder.Append($"");
                }

                if (block.ExtrusionDeltaFiber > 0)
                {
                    blockBuilder.Append(ExtruderCoordinate(slot, FeederType.Fiber));

                    switch (_printerState.ExtruderCoordinateMode)
                    {
                        case CoordinateMode.Absolute:
                            blockBuilder.AddDigit(slot.Consumption.ExtrusionAmountFiber, 5);
                            break;
                        case CoordinateMode.Relative:
                            blockBuilder.AddDigit(block.ExtrusionDeltaFiber, 5);
                            break;
                    }

                    blockBuilder.Append($"");
                }
            }
            else if (slot.SlicingType == SlotSlicingType.Geopolymer)
            {
                blockBuilder.Append(ExtruderCoordinate(slot, FeederType.Plastic));

                switch (_printerState.ExtruderCoordinateMode)
                {
                    case CoordinateMode.Absolute:
                        blockBuilder.AddDigit(slot.Consumption.ExtrusionAmountPlastic, 5);
                        break;
                    case CoordinateMode.Relative:
                        blockBuilder.AddDigit(block.ExtrusionDeltaPlastic, 5);
                        break;
                }

                blockBuilder.Append($"");
            }

            // Если в прошлом блоке координаты уже были назначены, то нахрен не надо их назначать снова и добавлять в код
            if (_printerState.Position != block.Segment.EndPoint)
            {
                // Stores the truncated, offset-corrected coordinates, which the next move compares
                // against axis by axis.
                _printerState.UpdatePosition(new IntPoint(intX, intY, intZ));
            }

            // The F word is added only on a speed change. It is followed by a new "G4 P1" line, a
            // 1 ms dwell.
            if (isSpeedChanged)
            {
                blockBuilder.Append($" F");
                blockBuilder.AddDigit((int)(block.RequiredSpeed * 60), 3);
                blockBuilder.Append($"\nG4 P1");
            }

            return blockBuilder.ToString();
        }

        protected override string GetBlockCode(ArcMove block)
        {
            // Same speed, consumption and axis handling as Move, but emits G2 for clockwise arcs
            // and G3 otherwise, with a space after each axis value.
            var slot = _printerState.GetSlotById(_printerState.CurrentSlot);

            var isSpeedChanged = Math.Abs(_printerState.Speed - block.RequiredSpeed) > 0.0001;
            var needAddSpeed = isSpeedChanged ? 0 : 1;
            if (needAddSpeed == 0)
            {
                _printerState.UpdateSpeed(block.RequiredSpeed);
            }

            slot.UpdatePlasticExtrusion(block.ExtrusionDeltaPlastic, _printerState.CurrentEntityType);
            slot.UpdateFiberExtrusion(block.ExtrusionDeltaFiber, _printerState.CurrentEntityType);

            var blockBuilder = new StringBuilder();
            var endPoint = block.EndPoint;

            blockBuilder.Append(block.MoveType == ArcMoveType.Clockwise ? $"G2" : $"G3");
            var x = (double)endPoint.X / 1000.0 - slot.OffsetX;
            var intX = (int)(x * 1000);
            if (intX != _printerState.Position.X)
            {
                blockBuilder.Append($" X");
                blockBuilder.AddDigit(x, 3);
                blockBuilder.Append($" ");
            }

            var y = (double)endPoint.Y / 1000.0 - slot.OffsetY;
            var intY = (int)(y * 1000);
            if (intY != _printerState.Position.Y)
            {
                blockBuilder.Append($" Y");
                blockBuilder.AddDigit(y, 3);
                blockBuilder.Append($" ");
            }

            var z = (double)endPoint.Z / 1000.0 - slot.OffsetZ;
            var intZ = (int)(z * 1000);
            if (intZ != _printerState.Position.Z)
            {
                blockBuilder.Append($" Z");
                blockBuilder.AddDigit(z, 3);
                blockBuilder.Append($" ");
            }

            var start = block.StartPoint;
            var center = block.CenterPoint;
            var centerX = (center.X - start.X) / 1000.0;
            var centerY = (center.Y - start.Y) / 1000.0;

            blockBuilder.Append($" I");
            blockBuilder.AddDigit(centerX, 3);
            blockBuilder.Append($" ");
            blockBuilder.Append($"J");
            blockBuilder.AddDigit(centerY, 3);
            blockBuilder.Append($" ");

            // Geopolymer slots get an unconditional plastic E word. MultiMaterial slots get E
            // words only for positive deltas. Other slicing types get none.
            if (slot.SlicingType != SlotSlicingType.MultiMaterial)
            {
                if (slot.SlicingType == SlotSlicingType.Geopolymer)
                {
                    blockBuilder.Append(ExtruderCoordinate(slot, FeederType.Plastic));
                    switch (_printerState.ExtruderCoordinateMode)
                    {
                        case CoordinateMode.Absolute:
                            blockBuilder.AddDigit(slot.Consumption.ExtrusionAmountPlastic, 5);
                            break;
                        case CoordinateMode.Relative:
                            blockBuilder.AddDigit(block.ExtrusionDeltaPlastic, 5);
                            break;
                    }

                    blockBuilder.Append($" ");
                }
            }
            else
            {
                if (block.ExtrusionDeltaPlastic > 0)
                {
                    blockBuilder.Append(ExtruderCoordinate(slot, FeederType.Plastic));
                    switch (_printerState.ExtruderCoordinateMode)
                    {
                        case CoordinateMode.Absolute:
                            blockBuilder.AddDigit(slot.Consumption.ExtrusionAmountPlastic, 5);
                            break;
                        case CoordinateMode.Relative:
                            blockBuilder.AddDigit(block.ExtrusionDeltaPlastic, 5);
                            break;
                    }

                    blockBuilder.Append($" ");
                }

                if (block.ExtrusionDeltaFiber > 0)
                {
                    blockBuilder.Append(ExtruderCoordinate(slot, FeederType.Fiber));
                    switch (_printerState.ExtruderCoordinateMode)
                    {
                        case CoordinateMode.Absolute:
                            blockBuilder.AddDigit(slot.Consumption.ExtrusionAmountFiber, 5);
                            break;
                        case CoordinateMode.Relative:
                            blockBuilder.AddDigit(block.ExtrusionDeltaFiber, 5);
                            break;
                    }

                    blockBuilder.Append($" ");
                }
            }

            // Если в прошлом блоке координаты уже были назначены, то нахрен не надо их назначать снова и добавлять в код
            if (_printerState.Position != block.EndPoint)
            {
                _printerState.UpdatePosition(new IntPoint(intX, intY, intZ));
            }

            if (isSpeedChanged)
            {
                blockBuilder.Append($" F");
                blockBuilder.AddDigit((int)(block.RequiredSpeed * 60), 3);
                // On a speed change the arc appends its F word and a trailing marker comment on
                // the same line, without the dwell that Move adds.
                blockBuilder.Append($" ;ArcSlow");
            }

            return blockBuilder.ToString();
        }

        protected override string GetBlockCode(Parking block)
        {
            var blockBuilder = new StringBuilder();
            // Parking and Unparking emit only their marker comment line and leave _printerState
            // untouched.
            blockBuilder.Append($";StartParkingCode");

            return blockBuilder.ToString();
        }

        protected override string GetBlockCode(Unparking block)
        {
            var blockBuilder = new StringBuilder();
            blockBuilder.Append($";StartUnParkingCode");

            return blockBuilder.ToString();
        }

        protected override string GetBlockCode(EndReinforcedPolygon block)
        {
            return "; SKIN_END";
        }

        protected override string GetBlockCode(StartReinforcedPolygon block)
        {
            // The polygon length is written with the invariant culture, so any fraction uses '.'
            // before the trailing marker comment.
            return "; SKIN_START " + block.PolygonLength.ToString(CultureInfo.InvariantCulture) +
                   " ;ReinforcedPerimeterStart";
        }

        protected override string GetBlockCode(ResetExtrusion block)
        {
            // hasReset is 0 in Absolute mode, the only mode that resets. In Relative mode each E
            // value is already a delta, so the method returns an empty string.
            var hasReset = _printerState.ExtruderCoordinateMode == CoordinateMode.Absolute ? 0 : 1;

            if (hasReset == 0)
            {
                var slot = _printerState.GetSlotById(block.SlotIndex);

                if (slot.SlicingType == SlotSlicingType.MultiMaterial)
                {
                    if (block.FeederType == FeederType.Plastic)
                    {
                        // Clears the slot's plastic total together with G92 E0, so later Absolute
                        // E values count again from zero.
                        slot.ResetPlasticExtrusion();
                        return $"G92 {ExtruderCoordinate(slot, FeederType.Plastic)} E0 ;Reset";
                    }

                    if (block.FeederType == FeederType.Fiber)
                    {
                        slot.ResetFiberExtrusion();
                        return $"G92 {ExtruderCoordinate(slot, FeederType.Fiber)} E0 ;Reset";
                    }
                }
                else if (slot.SlicingType == SlotSlicingType.Geopolymer)
                {
                    slot.ResetPlasticExtrusion();
                    return $"G92 {ExtruderCoordinate(slot, FeederType.Plastic)} E0 ;Reset";
                }
            }

            // Also reached for a MultiMaterial slot whose feeder type is neither Plastic nor
            // Fiber, and for slicing types other than these two.
            return "";
        }

        protected override string GetBlockCode(Retract block)
        {
            var slot = _printerState.GetSlotById(block.SlotIndex);

            if (Math.Abs(_printerState.Speed - block.Speed) > 0.0001)
            {
                _printerState.UpdateSpeed(block.Speed);
            }

            // The slot's plastic tally is reduced by RetractDelta before the check below. A
            // negative delta still changes the tally even though no text is returned.
            slot.UpdatePlasticExtrusion(-block.RetractDelta, _printerState.CurrentEntityType);

            var blockBuilder = new StringBuilder();

            if (block.RetractDelta <= 0)
            {
                return string.Empty;
            }

            // Only Geopolymer and MultiMaterial slots get a G1 retract with a negative E. For
            // example, Speed 40 and RetractDelta 2 in Relative mode give F2400 and E-2.
            if (slot.SlicingType == SlotSlicingType.Geopolymer || slot.SlicingType == SlotSlicingType.MultiMaterial)
            {
                blockBuilder.Append("G1 F");
                blockBuilder.AddDigit(block.Speed * 60, 3);
                blockBuilder.Append($" {ExtruderCoordinate(slot, FeederType.Plastic)}");

                switch (_printerState.ExtruderCoordinateMode)
                {
                    case CoordinateMode.Absolute:
                        blockBuilder.AddDigit(slot.Consumption.ExtrusionAmountPlastic, 5);
                        break;
                    case CoordinateMode.Relative:
                        blockBuilder.AddDigit(-block.RetractDelta, 5);
                        break;
                }
            }

            // The marker comment and the 1 ms dwell line are written for every positive retract,
            // even when no G1 was built above.
            blockBuilder.Append($" ;Retract");
            blockBuilder.Append($"\nG4 P1");
            
            return blockBuilder.ToString();
        }

        protected override string GetBlockCode(SetExtruderMode block)
        {
            // The mode is stored before the switch, so an undefined mode is kept in state even
            // though the method then throws.
            _printerState.ExtruderCoordinateMode = block.Mode;
            return block.Mode switch
            {
                CoordinateMode.Absolute => "M82",
                CoordinateMode.Relative => "M83",
                _ => throw new Exception("The extruder mode isn't specified")
            };
        }

        protected override string GetBlockCode(SetAbsolutePositioning block)
        {
            return "G90";
        }

        protected override string GetBlockCode(SetUnitsToMM block)
        {
            return "G21";
        }

        protected override string GetBlockCode(SynchronizeMotions block)
        {
            return "M400";
        }

        protected override string GetBlockCode(Travel block)
        {
            // Travel uses the current slot's offsets like Move, but leaves extrusion consumption
            // untouched.
            var slot = _printerState.GetSlotById(_printerState.CurrentSlot);

            if (Math.Abs(_printerState.Speed - block.RequiredSpeed) > 0.0001)
            {
                _printerState.UpdateSpeed(block.RequiredSpeed);
            }

            var blockBuilder = new StringBuilder();
            var endPoint = block.Segment.EndPoint;

            blockBuilder.Append("G0");

            var x = (double)endPoint.X / 1000.0 - slot.OffsetX;
            var intX = (int)(x * 1000);
            if (intX != _printerState.Position.X)
            {
                blockBuilder.Append($" X");
                blockBuilder.AddDigit(x, 3);
                blockBuilder.Append($"");
            }

            var y = (double)endPoint.Y / 1000.0 - slot.OffsetY;
            var intY = (int)(y * 1000);
            if (intY != _printerState.Position.Y)
            {
                blockBuilder.Append($" Y");
                blockBuilder.AddDigit(y, 3);
                blockBuilder.Append($"");
            }

            var z = (double)endPoint.Z / 1000.0 - slot.OffsetZ;

            var intZ = (int)(z * 1000);
            if (intZ != _printerState.Position.Z)
            {
                blockBuilder.Append($" Z");
                blockBuilder.AddDigit(z, 3);
                blockBuilder.Append($"");
            }

            // Unlike Move, Travel always writes its F word, whether or not the speed changed.
            blockBuilder.Append($" F");
            blockBuilder.AddDigit((int)(block.RequiredSpeed * 60), 3);

            // Travel always stores the new position, with the same truncated, offset-corrected
            // thousandths that Move compares against.
            _printerState.UpdatePosition(new IntPoint(intX, intY, intZ));

            return blockBuilder.ToString();
        }

        /// <summary>
        /// The switch on this uses only its guards, so it works as an if-chain over the slot type
        /// and feeder. Both feeders of a MultiMaterial slot map to "E", as does Geopolymer plastic,
        /// and every other combination throws with the slot index, feeder and slicing type.
        /// </summary>
        protected override string ExtruderCoordinate(SlotData slot, FeederType feederType) =>
            this switch
            {
                _ when slot.SlicingType == SlotSlicingType.Geopolymer &&
                       feederType == FeederType.Plastic => "E",
                _ when slot.SlicingType == SlotSlicingType.MultiMaterial => feederType switch
                {
                    FeederType.Plastic => "E",
                    FeederType.Fiber => "E",
                    _ => throw new Exception($"Unknown extruder: {slot.Index}, {feederType}, {slot.SlicingType}")
                },
                _ => throw new Exception($"Unknown extruder: {slot.Index}, {feederType}, {slot.SlicingType}")
            };
    }
}
