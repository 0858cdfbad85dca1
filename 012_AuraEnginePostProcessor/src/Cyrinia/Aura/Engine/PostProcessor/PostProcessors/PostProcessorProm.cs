/*
 * Turns print blocks into printer command text for one printer type by overriding the base
 * post-processor's per-block GetBlockCode handlers. Most handlers read and change the shared
 * _printerState: current slot, entity type, speed, tracked position in thousandths, extruder
 * coordinate mode and per-slot extrusion counters. Order matters. SetExtruderMode decides whether
 * E words carry running totals or deltas, ChangeExtruder picks the slot that Move, ArcMove and
 * Travel use, and CurrentEntityType sets the type passed to counter updates. Axis and speed words
 * are left out when they match what earlier blocks left in the state. Extrude and Move first call
 * ExtrudeWithConstraint, which may put a retract-and-reset line in front.
 */
using System;
using System.Globalization;
using System.Text;
using Cyrinia.Aura.Models.Entities.PrintData;
using Cyrinia.Aura.Models.Enums;
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Engine.Util;
using MSClipperLib;

namespace Cyrinia.Aura.Engine.PostProcessor.PostProcessors
{
    public partial class PostProcessorProm : PostProcessor
    {
        /// <summary>
        /// Wrap period for the extrusion counters: BoundaryReached compares positions inside this
        /// period to tell when a counter would pass a multiple of 100000.
        /// </summary>
        private const int MaxExtrudeAmount = 100000;

        #region Методы, определяющие поведение ОБЭ, зависят от типа принтера

        /// <summary>
        /// The chamber and bed heat-up handlers only format the block temperature with the
        /// invariant culture, so 60.5 prints with a dot on any system locale; they change no
        /// printer state.
        /// </summary>
        protected override string GetBlockCode(ChamberHeatupFast block)
        {
            return string.Format(CultureInfo.InvariantCulture, "M109 A{0}; Start heating chamber\n", block.Temperature);
        }

        protected override string GetBlockCode(ChamberHeatupSlow block)
        {
            return string.Format(CultureInfo.InvariantCulture, "M191 A{0}; Wait fo chamber heating\n", block.Temperature);
        }

        protected override string GetBlockCode(BedHeatupFast block)
        {
            return string.Format(CultureInfo.InvariantCulture, "M105 D{0}; Start heating platform\n", block.Temperature);
        }

        protected override string GetBlockCode(BedHeatupSlow block)
        {
            return string.Format(CultureInfo.InvariantCulture, "M140 D{0}; Wait for platform heating\n", block.Temperature);
        }

        protected override string GetBlockCode(ChangeExtruder block)
        {
            // The slot is stored before the line is built, so later Move, ArcMove and Travel
            // blocks take offsets and counters from this new slot.
            _printerState.CurrentSlot = block.NewSlotIndex;
            // Enum.GetName gives the member name of the feeder type, which becomes the S word as
            // text rather than as a number.
            string feederTypeString = Enum.GetName(typeof(FeederType), block.CurrentFeederType);
            // The T word is the slot's own Index plus one, not the block's slot id: a slot with
            // Index 2 gives T3.
            int slotBin = (_printerState.GetSlotById(block.NewSlotIndex).Index + 1);

            return string.Format(CultureInfo.InvariantCulture, "M6 T{0} S{1}; Change extruder and set feeder type\n", slotBin, feederTypeString);
        }

        protected override string GetBlockCode(Comment block)
        {
            var retStr = string.Empty;

            // Each text entry becomes its own line starting with "; ". An empty Text collection
            // returns an empty string.
            foreach (var text in block.Text)
            {
                retStr += "; " + text + "\n";
            }

            return retStr;
        }

        protected override string GetBlockCode(CustomText block)
        {
            // Trailing newlines are trimmed and exactly one is added back, so "abc\n\n" and "abc"
            // both become "abc\n".
            return block.Text.TrimEnd('\n') + '\n';
        }

        protected override string GetBlockCode(Cut block)
        {
            var sb = new StringBuilder();
            // A fixed comment line comes before the block's own code, whose trailing newlines are
            // trimmed.
            sb.AppendLine("; Model cut during printing");            
            sb.Append(block.Code.TrimEnd('\n'));
            return sb.ToString();
        }

        protected override string GetBlockCode(CurrentEntityType block)
        {
            // The state is updated before the mapping, so the type passed to later extrusion
            // counter updates is the detailed one such as INSET_XP, not the grouped code written
            // here. It is stored even if the mapping below throws.
            _printerState.CurrentEntityType = block.EntityType;

            // Several detailed types share one output code: contour and both inset types all print
            // the Contour value after E.
            if (block.EntityType is EntityType.Contour or EntityType.INSET_XP or EntityType.INSET_XF)
            {
                return $"E{(int) EntityType.Contour}\n";
            }
            else if (block.EntityType == EntityType.Raft)
            {
                return $"E{(int)EntityType.Raft}\n";
            }
            else if (block.EntityType == EntityType.Service)
            {
                return $"E{(int)EntityType.Service}\n";
            }
            else if (block.EntityType is EntityType.Support or EntityType.SUPPORT_THIN or EntityType.SUPPORT_INTERFACE)
            {
                return $"E{(int)EntityType.Support}\n";
            }
            else if (block.EntityType is EntityType.Brim or EntityType.SKIRT)
            {
                return $"E{(int)EntityType.Brim}\n";
            }
            else if (block.EntityType == EntityType.Shield)
            {
                return $"E{(int)EntityType.Shield}\n";
            }
            else if (block.EntityType is EntityType.SkinInfill or EntityType.OVERHANG_SOLID_INFILL)
            {
                return $"E{(int)EntityType.SkinInfill}\n";
            }
            else if (block.EntityType is EntityType.SparseInfill or EntityType.MICRO_INFILL_P or EntityType.OVERHANG_MICRO_INFILL or EntityType.INFILL_FIBER)
            {
                return $"E{(int)EntityType.SparseInfill}\n";
            }
            else if (block.EntityType == EntityType.Travel)
            {
                // Travel, lead-in, lead-out, lift and cut use their own letter prefixes (T, I, O,
                // L, C) instead of E, each followed by the enum's integer value.
                return $"T{(int)EntityType.Travel}\n";
            }
            else if (block.EntityType == EntityType.LeadIn)
            {
                return $"I{(int)EntityType.LeadIn}\n";
            }
            else if (block.EntityType == EntityType.LeadOut)
            {
                return $"O{(int)EntityType.LeadOut}\n";
            }
            else if (block.EntityType == EntityType.Lift)
            {
                return $"L{(int)EntityType.Lift}\n";
            }
            else if (block.EntityType == EntityType.Cut)
            {
                return $"C{(int)EntityType.Cut}\n";
            }
            else if (block.EntityType == EntityType.Pause)
            {
                // Pause, capping and cooling give only a comment line and no command code.
                return "; Pause entity\n";
            }
            else if (block.EntityType == EntityType.Capping)
            {
                return "; Capping\n";
            }
            else if (block.EntityType == EntityType.Cooling)
            {
                return "; Cooling\n";
            }
            else
            {
                // Any entity type not listed here stops post-processing with an exception.
                throw new Exception("Unknown entity type");
            }
        }

        protected override string GetBlockCode(Delay block)
        {
            // The delay is printed with one decimal place in the invariant culture: 2.25 becomes
            // "2.3" under standard rounding.
            return string.Format(CultureInfo.InvariantCulture, "WAIT TIMEOUT={0:0.0}; Delay\n", block.TimeAmount);
        }

        protected override string GetBlockCode(Extrude block)
        {
            // The slot comes from the block's own index, not from the current slot, so an Extrude
            // can feed a slot other than the one ChangeExtruder picked.
            var slotData = _printerState.GetSlotById(block.SlotIndex);
            // The boundary check runs before the counters are updated, so it sees the total before
            // this block's delta is added. Any retract-and-reset text it returns starts the
            // output.
            var constrainedFiberValue = ExtrudeWithConstraint(slotData,
                block.ExtrusionDeltaPlastic, block.ExtrusionDeltaFiber);

            // Unlike Move, the speed is always stored and always written, even when it has not
            // changed.
            _printerState.UpdateSpeed(block.Speed);

            // The counters are updated before formatting, so in absolute mode the E words below
            // show totals that already include this block's deltas.
            slotData.UpdatePlasticExtrusion(block.ExtrusionDeltaPlastic, _printerState.CurrentEntityType);
            slotData.UpdateFiberExtrusion(block.ExtrusionDeltaFiber, _printerState.CurrentEntityType);

            var sb = new StringBuilder();
            sb.Append(constrainedFiberValue);
            // The speed is multiplied by 60 for the F word: a speed of 25 gives F1500.
            sb.AppendFormat("G1 F{0}", block.Speed * 60);

            // A delta whose size is 0.0001 or less is treated as zero and gives no E word. A
            // negative delta larger than that is still written.
            if (Math.Abs(block.ExtrusionDeltaPlastic) > 0.0001)
            {
                // The E word is built from the slot's axis letter, then the value: the running
                // total in absolute mode or this block's delta in relative mode. In any other mode
                // only the letter is written.
                sb.Append(string.Format("E{0}", ExtruderCoordinate(slotData, FeederType.Plastic)));
                if (_printerState.ExtruderCoordinateMode == CoordinateMode.Absolute)
                {
                    sb.AddDigit(slotData.Consumption.ExtrusionAmountPlastic, 5);
                }
                else if (_printerState.ExtruderCoordinateMode == CoordinateMode.Relative)
                {
                    sb.AddDigit(block.ExtrusionDeltaPlastic, 5);
                }
            }
            // The fiber word follows the same rules. ExtruderCoordinate throws for slots that have
            // no fiber axis.
            if (Math.Abs(block.ExtrusionDeltaFiber) > 0.0001)
            {
                sb.Append(string.Format("E{0}", ExtruderCoordinate(slotData, FeederType.Fiber)));
                if (_printerState.ExtruderCoordinateMode == CoordinateMode.Absolute)
                {
                    sb.AddDigit(slotData.Consumption.ExtrusionAmountFiber, 5);
                }
                else if (_printerState.ExtruderCoordinateMode == CoordinateMode.Relative)
                {
                    sb.AddDigit(block.ExtrusionDeltaFiber, 5);
                }
            }

            sb.Append("; Extrude\n");

            return sb.ToString();
        }

        protected override string GetBlockCode(ExtruderHeatupFast block)
        {
            var slotData = _printerState.GetSlotById(block.SlotIndex);

            // The T word is computed from the slot's Index: 150 plus three times the index, so
            // Index 1 gives T153. The waiting variant below uses 151, so Index 1 gives T154.
            return string.Format(CultureInfo.InvariantCulture, "M104 T{0} D{1}; Start heating extruder\n", 150 + 3 * slotData.Index, block.Temperature);
        }

        protected override string GetBlockCode(ExtruderHeatupSlow block)
        {
            var slotData = _printerState.GetSlotById(block.SlotIndex);

            return string.Format(CultureInfo.InvariantCulture, "M109 T{0} D{1}; Wait fo extruder heating\n", 151 + 3 * slotData.Index, block.Temperature);
        }

        protected override string GetBlockCode(FanOn block)
        {
            var fan = _printerState.GetFanById(block.FanIndex);
            // The block percentage is scaled to a 0–255 range, so 100 percent becomes 255. The P
            // word then prints whatever the fan object stores as PowerPercent after this update.
            fan.UpdateFanPercent(block.FanSpeedPercent * 255 / 100);
            return string.Format(CultureInfo.InvariantCulture, "M106 S{0} P{1} W; Fan on\n", fan.Index, fan.PowerPercent);
        }

        protected override string GetBlockCode(Home block)
        {
            // The tracked position is set to the homing segment's end point, so the next Move or
            // Travel leaves out the axes that already match it.
            _printerState.UpdatePosition(block.ToHome.EndPoint);

            return "G28 ;Home\n";
        }

        protected override string GetBlockCode(CurrentLayer block)
        {
            // The layer, macro-layer and layers-count handlers only write informational comment
            // lines and change no state.
            return new StringBuilder()
                .Append("; Set current layer to ")
                .Append(block.LayerNumber)
                .Append("\n")
                ?.ToString();
        }

        protected override string GetBlockCode(CurrentMacroLayer block)
        {
            return new StringBuilder()
                .Append("; Set current macro layer to ")
                .Append(block.MacroLayerNumber)
                .Append("\n")
                ?.ToString();
        }

        protected override string GetBlockCode(LayersCount block)
        {
            return new StringBuilder()
                .Append("; Layers count is ")
                .Append(block.Count)
                .Append("\n")
                ?.ToString();
        }

        protected override string GetBlockCode(Move block)
        {
            // Move uses the current slot from the state, not an index from the block.
            var slotData = _printerState.GetSlotById(_printerState.CurrentSlot);
            var constrainedFiberValue = ExtrudeWithConstraint(slotData,
                block.ExtrusionDeltaPlastic, block.ExtrusionDeltaFiber);
            
            // The speed only counts as changed when it differs from the stored speed by more than
            // 0.0001. The same flag later decides whether an F word is written.
            bool isNeedTransmitSpeed = Math.Abs(_printerState.Speed - block.RequiredSpeed) > 0.0001;

            //Меняем настройки только, если это требуется
            if (isNeedTransmitSpeed)
            {
                _printerState.UpdateSpeed(block.RequiredSpeed);
            }

            // The counters are updated before the E words are built, so absolute mode shows the
            // new totals.
            slotData.UpdatePlasticExtrusion(block.ExtrusionDeltaPlastic, _printerState.CurrentEntityType);
            slotData.UpdateFiberExtrusion(block.ExtrusionDeltaFiber, _printerState.CurrentEntityType);

            StringBuilder sb = new StringBuilder();
            sb.Append(constrainedFiberValue);

            var nextPoint = block.Segment.EndPoint;

            sb.Append("G1");
            
            //координата X
            var newX = (nextPoint.X / 1000.0) - slotData.OffsetX;
            var newPositionX = (int)(newX * 1000);
            if (newPositionX != _printerState.Position.X)
            {
                sb.Append("X");
                sb.AddDigit(newX, 3);
                sb.Append(" ");
            }
            
            //координата Y
            var newY = (nextPoint.Y / 1000.0) - slotData.OffsetY;
            var newPositionY = (int)(newY * 1000);
            if (newPositionY != _printerState.Position.Y)
            {
                sb.Append("Y");
                sb.AddDigit(newY, 3);
                sb.Append(" ");
            }
            
            //координата Z
            var newZ = (nextPoint.Z / 1000.0) - slotData.OffsetZ;
            var newPositionZ = (int)(newZ * 1000);
            if (newPositionZ != _printerState.Position.Z)
            {
                sb.Append("Z");
                sb.AddDigit(newZ, 3);
                sb.Append(" ");
            }

            // Here only a positive delta gives an E word, so a negative delta changes the counter
            // but writes nothing, unlike in Extrude.
            if (block.ExtrusionDeltaPlastic > 0)
            {
                sb.Append($"E{ExtruderCoordinate(slotData, FeederType.Plastic)}");
                if (_printerState.ExtruderCoordinateMode == CoordinateMode.Absolute)
                {
                    sb.AddDigit(slotData.Consumption.ExtrusionAmountPlastic, 5);
                }
                else if (_printerState.ExtruderCoordinateMode == CoordinateMode.Relative)
                {
                    sb.AddDigit(block.ExtrusionDeltaPlastic, 5);
                }
                sb.Append(" ");
            }
            if (block.ExtrusionDeltaFiber > 0)
            {
                sb.Append($"E{ExtruderCoordinate(slotData, FeederType.Fiber)}");
                if (_printerState.ExtruderCoordinateMode == CoordinateMode.Absolute)
                {
                    sb.AddDigit(slotData.Consumption.ExtrusionAmountFiber, 5);
                }
                else if (_printerState.ExtruderCoordinateMode == CoordinateMode.Relative)
                {
                    sb.AddDigit(block.ExtrusionDeltaFiber, 5);
                }
                sb.Append(" ");
            }

            if (isNeedTransmitSpeed)
            {
                sb.Append("F");
                // The F value is cast to an int before writing: a speed of 33.337 gives 2000.22
                // and then 2000.
                sb.AddDigit((int)(block.RequiredSpeed * 60), 3);
                sb.Append(" ");
            }

            // The stored position is the offset-adjusted one in thousandths, built from the
            // truncated values above, not the block's raw end point.
            if (_printerState.Position != block.Segment.EndPoint)
            {
                _printerState.UpdatePosition(new IntPoint(newPositionX, newPositionY, newPositionZ));
            }

            return sb.ToString();
        }

        protected override string GetBlockCode(ArcMove block)
        {
            // Arc moves skip the boundary check that Move and Extrude do, but they still add both
            // deltas to the slot's counters.
            var slotData = _printerState.GetSlotById(_printerState.CurrentSlot);

            bool isNeedTransmitSpeed = Math.Abs(_printerState.Speed - block.RequiredSpeed) > 0.0001;

            //Меняем настройки только, если это требуется
            if (isNeedTransmitSpeed)
            {
                _printerState.UpdateSpeed(block.RequiredSpeed);
            }

            slotData.UpdatePlasticExtrusion(block.ExtrusionDeltaPlastic, _printerState.CurrentEntityType);
            slotData.UpdateFiberExtrusion(block.ExtrusionDeltaFiber, _printerState.CurrentEntityType);

            var sb = new StringBuilder();


            var nextPoint = block.EndPoint;
            // A clockwise arc gives G2; any other move type gives G3.
            sb.Append(block.MoveType == ArcMoveType.Clockwise ? "G2" : "G3");

            //координата X
            var newX = (nextPoint.X / 1000.0) - slotData.OffsetX;
            var newPositionX = (int)(newX * 1000);
            if (newPositionX != _printerState.Position.X)
            {
                sb.Append("X");
                sb.AddDigit(newX, 3);
                sb.Append(" ");
            }

            //координата Y
            var newY = (nextPoint.Y / 1000.0) - slotData.OffsetY;
            var newPositionY = (int)(newY * 1000);
            if (newPositionY != _printerState.Position.Y)
            {
                sb.Append("Y");
                sb.AddDigit(newY, 3);
                sb.Append(" ");
            }

            //координата Z
            var newZ = (nextPoint.Z / 1000.0) - slotData.OffsetZ;
            var newPositionZ = (int)(newZ * 1000);
            if (newPositionZ != _printerState.Position.Z)
            {
                sb.Append("Z");
                sb.AddDigit(newZ, 3);
                sb.Append(" ");
            }

            var startPoint = block.StartPoint;
            var centerPoint = block.CenterPoint;
            double i = (centerPoint.X - startPoint.X) / 1000.0;
            double j = (centerPoint.Y - startPoint.Y) / 1000.0;

            sb.Append("I");
            sb.AddDigit(i, 3);
            sb.Append(" ");
            sb.Append("J");
            sb.AddDigit(j, 3);
            sb.Append(" ");

            // Together these two checks mean that only NoSlicing slots get a plastic E word on
            // arcs. Fiber is never written here.
            if (slotData.SlicingType != SlotSlicingType.OnlyInfill)
            {
                if (slotData.SlicingType == SlotSlicingType.NoSlicing)
                {
                    sb.Append($"E{ExtruderCoordinate(slotData, FeederType.Plastic)}");
                    if (_printerState.ExtruderCoordinateMode == CoordinateMode.Absolute)
                    {
                        sb.AddDigit(slotData.Consumption.ExtrusionAmountPlastic, 5);
                    }
                    else if (_printerState.ExtruderCoordinateMode == CoordinateMode.Relative)
                    {
                        sb.AddDigit(block.ExtrusionDeltaPlastic, 5);
                    }
                    sb.Append(" ");
                }
            }

            // The position is updated before the F word is added. This only changes the tracked
            // state, not the text.
            if (_printerState.Position != block.EndPoint)
            {
                _printerState.UpdatePosition(new IntPoint(newPositionX, newPositionY, newPositionZ));
            }

            if (isNeedTransmitSpeed)
            {
                sb.Append("F");
                sb.AddDigit((int)(block.RequiredSpeed * 60), 3);
                sb.Append(" ");
            }

            return sb.ToString();
        }

        protected override string GetBlockCode(ResetExtrusion block)
        {
            // Counters are only reset in absolute mode. In relative mode each E word is already a
            // delta, so an empty string is returned.
            if (_printerState.ExtruderCoordinateMode == CoordinateMode.Absolute)
            {
                var slot = _printerState.GetSlotById(block.SlotIndex);

                // For slots other than OnlyInfill, only a NoSlicing slot resets its plastic
                // counter and the feeder type is ignored. OnlyInfill slots reset whichever counter
                // the block's feeder type names.
                if (slot.SlicingType != SlotSlicingType.OnlyInfill)
                {
                    if (slot.SlicingType == SlotSlicingType.NoSlicing)
                    {
                        slot.ResetPlasticExtrusion();
                    }
                }
                else if (block.FeederType == FeederType.Plastic)
                {
                    slot.ResetPlasticExtrusion();
                }
                else if (block.FeederType == FeederType.Fiber)
                {
                    slot.ResetFiberExtrusion();
                }
                // After the reset, a retract line is written for the block's feeder type, whatever
                // the slot type.
                return Retract(slot, block.FeederType);
            }
            return string.Empty; //Если экструдер в относительном режиме, то обратный отсчет не требуется
        }

        protected override string GetBlockCode(Retract block)
        {
            var slot = _printerState.GetSlotById(block.SlotIndex);

            //Меняем настройки только, если это требуется
            if (Math.Abs(_printerState.Speed - block.Speed) > 0.0001)
            {
                _printerState.UpdateSpeed(block.Speed);
            }

            // The retract amount is subtracted from the plastic counter before formatting. A total
            // of 120 with RetractDelta 2 becomes 118, and that total is what absolute mode prints.
            slot.UpdatePlasticExtrusion(-block.RetractDelta, _printerState.CurrentEntityType);

            var sb = new StringBuilder();

            // When RetractDelta is zero or negative, nothing is written, but the counter and speed
            // changes above still take effect.
            if (block.RetractDelta > 0)
            {
                sb.Append("G1 F");
                sb.AddDigit(block.Speed * 60, 3);
                sb.Append($"E{ExtruderCoordinate(slot, FeederType.Plastic)}");
                if (_printerState.ExtruderCoordinateMode == CoordinateMode.Absolute)
                {
                    sb.AddDigit(slot.Consumption.ExtrusionAmountPlastic, 5);
                }
                else if (_printerState.ExtruderCoordinateMode == CoordinateMode.Relative)
                {
                    // Relative mode writes the negated delta, so a retract of 2 prints as -2.
                    sb.AddDigit(-block.RetractDelta, 5);
                }
                sb.Append("; Extruder retract\n");
            }

            return sb.ToString();
        }

        protected override string GetBlockCode(SetExtruderMode block)
        {
            // The mode is stored before the check, so an unknown mode is already in the state when
            // the exception is thrown.
            _printerState.ExtruderCoordinateMode = block.Mode;

            if (block.Mode == CoordinateMode.Absolute)
            {
                // The returned text comes from command blocks held by the base class, not from
                // code built here.
                return setExtrusionAbsolute.Code;
            }
            else if (block.Mode == CoordinateMode.Relative)
            {
                return setExtrusionRelative.Code;
            }

            throw new Exception("Unknown coordinate mode");
        }

        protected override string GetBlockCode(SetAbsolutePositioning block)
        {
            return setPositioningAbsolute.Code;
        }

        protected override string GetBlockCode(SynchronizeMotions block)
        {
            return synchronizeMotions.Code;
        }

        protected override string GetBlockCode(Travel block)
        {
            // Travel uses the current slot's offsets but changes no extrusion counter.
            var slotData = _printerState.GetSlotById(_printerState.CurrentSlot);

            //Меняем настройки только, если это требуется
            if ((Math.Abs(_printerState.Speed - block.RequiredSpeed) > 0.0001))
                _printerState.UpdateSpeed(block.RequiredSpeed);

            StringBuilder sb = new StringBuilder(150);

            var nextPoint = block.Segment.EndPoint;

            sb.Append("G0");

            //координата X
            var newX = nextPoint.X / 1000.0 - slotData.OffsetX;
            // Each axis is compared after truncating to thousandths, as in Move, so unchanged axes
            // are left out of the G0 line.
            if ((int)(newX * 1000) != _printerState.Position.X)
            {
                sb.Append("X");
                sb.AddDigit(newX, 3);
                sb.Append(" ");
            }

            //координата Y
            var newY = nextPoint.Y / 1000.0 - slotData.OffsetY;
            if ((int)(newY * 1000) != _printerState.Position.Y)
            {
                sb.Append("Y");
                sb.AddDigit(newY, 3);
                sb.Append(" ");
            }

            //координата Z
            var newZ = nextPoint.Z / 1000.0 - slotData.OffsetZ;
            if ((int)(newZ * 1000) != _printerState.Position.Z)
            {
                sb.Append("Z");
                sb.AddDigit(newZ, 3);
                sb.Append(" ");
            }

            // Unlike Move, Travel always writes an F word, even when the speed has not changed.
            sb.Append("F");

            sb.AddDigit((int)(block.RequiredSpeed * 60), 3);

            sb.Append("; Travel\n");

            // The tracked position is always updated here, from the offset-adjusted coordinates
            // scaled back to thousandths.
            _printerState.UpdatePosition(new IntPoint(newX * 1000, newY * 1000, newZ * 1000));

            return sb.ToString();
        }

        #endregion

        protected override string ExtruderCoordinate(SlotData slot, FeederType feederType)
        {
            string coordinate = null;
            // Maps a slot's Index and feeder type to an axis letter. Indexes 0 and 2 have only
            // plastic axes (A, U). Indexes 1 and 3 also have fiber axes (C, Z), so slot 1 with
            // fiber gives "C".
            switch (slot.Index)
            {
                case 0:
                    if (feederType == FeederType.Plastic)
                        coordinate = "A";
                    break;
                case 1:
                    if (feederType == FeederType.Plastic)
                        coordinate = "B";
                    if (feederType == FeederType.Fiber)
                        coordinate = "C";
                    break;
                case 2:
                    if (feederType == FeederType.Plastic)
                        coordinate = "U";
                    break;
                case 3:
                    if (feederType == FeederType.Plastic)
                        coordinate = "W";
                    if (feederType == FeederType.Fiber)
                        coordinate = "Z";
                    break;
            }

            // Any other index, or fiber on a plastic-only slot, throws with a message naming the
            // slot, its slicing type and the feeder type.
            if (coordinate == null)
                throw new Exception($"ОШИБКА: для слота {slot.Index} ({slot.SlicingType}) не поддерживается тип экструзии {feederType}");
            return coordinate;
        }

        #region Обратный отсчет

        private string Retract(SlotData slotData, FeederType feederType)
        {
            // The line holds the retract feed from the constants and the axis letter, but no
            // amount after the letter.
            return $"G1 F{constants.Fretract} E{ExtruderCoordinate(slotData, feederType)}\n";
        }

        #endregion

        #region Экструзия

        //На принтере P3DD ОШИБКА при сбросе счетчика. Поэтому здесь отслеживается переполнение экструдера.
        //Если он на грани, то происходит ручной сброс экструзии
        private string ExtrudeWithConstraint(SlotData slot, double extrusionDeltaPlastic, double extrusionDeltaFiber)
        {
            // The name aside, this string collects the retract lines for both feeders. If neither
            // counter reaches a boundary it stays empty.
            string constrainedPlasticValue = "";
            if (BoundaryReached(slot.Consumption.ExtrusionAmountPlastic, extrusionDeltaPlastic))
            {
                constrainedPlasticValue = Retract(slot, FeederType.Plastic);
                // The counter is reset right after its retract line, so the block's delta is then
                // added starting from zero.
                slot.ResetPlasticExtrusion();
            }

            if (BoundaryReached(slot.Consumption.ExtrusionAmountFiber, extrusionDeltaFiber))
            {
                constrainedPlasticValue += Retract(slot, FeederType.Fiber);
                slot.ResetFiberExtrusion();
            }
            return constrainedPlasticValue;
        }

        private static bool BoundaryReached(double thisValue, double addingValue)
        {
            // Both values are truncated to integers and reduced modulo 100000. The boundary counts
            // as reached when the position after adding is lower than before. Example: 99990 plus
            // 20 gives 99990 before and 10 after, so this returns true.
            int backStepsBeforeBoundary = (int)thisValue % MaxExtrudeAmount; //На сколько осталось шагов до следующей (до границы)
            int stepsAfterSumm = (int)(thisValue + addingValue) % MaxExtrudeAmount; //Насколько будет смещение после добавления значения         

            return backStepsBeforeBoundary > stepsAfterSumm;
        }
        #endregion
    }
}
