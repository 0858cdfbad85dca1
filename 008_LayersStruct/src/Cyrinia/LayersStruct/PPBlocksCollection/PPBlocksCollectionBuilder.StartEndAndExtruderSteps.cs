/*
 * Emits the post-processor blocks that open and close a print and that manage switching between
 * extruder slots. AddStartPreparation writes profile start text, heats the chosen slot, bed and
 * chamber, sets units and modes, optionally homes, then adds printer start text, slow heatups and
 * activates the slot. AddEndPreparation retracts a final plastic slot, sets every slot heater to
 * 0, then the fan, bed and chamber, with end text around them. The tool-change helpers share
 * builder state: lastSlot, the plasticSlots and compositeSlots lists, lastExtrudePlastic by slot
 * index, LastPoint and PrinterState; ChangeExtruderToNew sets lastSlot, which AddEndPreparation
 * later reads for its fan-off.
 */
using Cyrinia.Aura.Engine.PostProcessor;
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using MSClipperLib;
using Cyrinia.Aura.Models.Enums;
using Cyrinia.LayersStruct.BlockFactory;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using Blocks = Cyrinia.Aura.Engine.PostProcessor.Blocks;

namespace Cyrinia.LayersStruct.PPBlocksCollection;

public sealed partial class PPBlocksCollectionBuilder : IPPBlocksCollectionBuilder
{
    public void AddStartPreparation()
    {
        var profileStartGcode = session.Profile.StartGCode;
        WriteStartGCode(profileStartGcode);
        // Without reinforced infills or insets the first-inset plastic slot drives start heating;
        // otherwise the fiber inset slot's composite settings do. Apart from the slot and
        // material, both branches emit the same block sequence.
        if (!HasReinforcedInfills && !HasReinforcedInsets)
        {
            var inset0Slot = session.Inset0Slot;
            // First-layer temperatures apply only when the profile's FLThickness is below the
            // material's FirstLayersHeight; e.g. 0.2 against 0.6 picks TemperatureOnFLs and
            // BedTemperatureOnFLs, while equal values pick the normal ones.
            var useFirstLayersTemperatures = session.Profile.FLThickness < inset0Slot.Plastic.FirstLayersHeight.Total;
            AddExtruderHeatupFast(inset0Slot, useFirstLayersTemperatures ? inset0Slot.Plastic.TemperatureOnFLs.Total : inset0Slot.Plastic.TemperaturePrint.Total);
            AddHeatupBedFast(useFirstLayersTemperatures ? inset0Slot.Plastic.BedTemperatureOnFLs.Total : inset0Slot.Plastic.BedTemperature.Total);
            AddHeatupChamberFast(inset0Slot.Plastic.ChamberTemperature.Total);
            AddSetToMillimeters();
            AddSetAbsolutePositioning();
            AddSetExtruderMode();
            // With the Simplify3D post-processor no home block is added, so LastPoint and
            // PrinterState keep their earlier position.
            if (session.PPType != PostprocessorType.Simplify3D)
            {
                AddHome();
            }
            AddCustomText(session.Printer.StartGCode.Total);
            // The slow heatups use the same bed and chamber targets as the fast ones above, but
            // also pass the printer's heatup speeds, and they come after the printer's start text.
            AddHeatupBedSlow(useFirstLayersTemperatures ? inset0Slot.Plastic.BedTemperatureOnFLs.Total : inset0Slot.Plastic.BedTemperature.Total, session.Printer.TableHeatupSpeed.Total);
            AddHeatupChamberSlow(inset0Slot.Plastic.ChamberTemperature.Total, session.Printer.ChamberHeatupSpeed.Total);
            ApplyExtruderSlot(inset0Slot);
            ResetAllExtrusion();
        }
        else
        {
            var sempp = session.InsetFiberSlot;
            var useFirstLayersTemperatures = session.Profile.FLThickness < sempp.Composite.FirstLayersHeight.Total;
            AddExtruderHeatupFast(sempp, useFirstLayersTemperatures ? sempp.Composite.TemperatureOnFLs.Total : sempp.Composite.TemperaturePrint.Total);
            AddHeatupBedFast(useFirstLayersTemperatures ? sempp.Composite.BedTemperatureOnFLs.Total : sempp.Composite.BedTemperature.Total);
            AddHeatupChamberFast(sempp.Composite.ChamberTemperature.Total);
            AddSetToMillimeters();
            AddSetAbsolutePositioning();
            AddSetExtruderMode();
            if (session.PPType != PostprocessorType.Simplify3D)
            {
                AddHome();
            }
            AddCustomText(session.Printer.StartGCode.Total);
            AddHeatupBedSlow(useFirstLayersTemperatures ? sempp.Composite.BedTemperatureOnFLs.Total : sempp.Composite.BedTemperature.Total, session.Printer.TableHeatupSpeed.Total);
            AddHeatupChamberSlow(sempp.Composite.ChamberTemperature.Total, session.Printer.ChamberHeatupSpeed.Total);
            ApplyExtruderSlot(sempp);
            ResetAllExtrusion();
        }
    }

    public void AddEndPreparation()
    {
        // Only a plastic final slot gets the tool-change retraction; a composite final slot gets
        // none here.
        var finalSlot = GetLastSlot();
        var profileEndGcode = session.Profile.EndGCode;
        var total = session.Printer.EndGCode.Total;
        if (finalSlot is ISEMPPPlastic sempp)
        {
            AddRetract(sempp, sempp.Plastic.RetractionLengthOnToolChange.Total, sempp.Plastic.RetractionSpeed.Total);
        }
        // Motion is synchronized before every plastic and composite heater is set to 0.
        AddSyncMotion();
        foreach (var isempp in plasticSlots)
        {
            AddExtruderHeatupFast(isempp, 0);
        }
        foreach (var isempp2 in compositeSlots)
        {
            AddExtruderHeatupFast(isempp2, 0);
        }
        // The fan is switched off for lastSlot, the slot last chosen by ChangeExtruderToNew, not
        // for finalSlot.
        AddFanOnInactive(0, lastSlot);
        WriteProfileEndGCode(profileEndGcode);
        AddHeatupBedFast(0);
        AddHeatupChamberFast(0);
        WritePrinterEndGCode(total);
    }

    /// <summary>
    /// A null or empty text adds nothing, so no empty marker pair is written.
    /// </summary>
    private void WriteStartGCode(string p)
    {
        if (string.IsNullOrEmpty(p))
        {
            return;
        }
        AddCustomText($"; ------------ {"print-Paper2GcodeProfile"} Custom StartCode START ------------");
        AddCustomText(p);
        AddCustomText($"; ------------ {"print-Paper2GcodeProfile"} Custom StartCode END ------------");
    }

    private void WriteProfileEndGCode(string p)
    {
        if (string.IsNullOrEmpty(p))
        {
            return;
        }
        AddCustomText($"; ------------ {"print-Paper2GcodeProfile"} Custom EndCode START ------------");
        AddCustomText(p);
        AddCustomText($"; ------------ {"print-Paper2GcodeProfile"} Custom EndCode END ------------");
    }

    private void WritePrinterEndGCode(string p)
    {
        if (string.IsNullOrEmpty(p))
        {
            return;
        }
        AddCustomText($"; ------------ {"print-PrinterClipboard"} Custom EndCode START ------------");
        AddCustomText(p);
        AddCustomText($"; ------------ {"print-PrinterClipboard"} Custom EndCode END ------------");
    }

    /// <summary>
    /// The home block is built from the previous LastPoint before that point moves to the home
    /// position.
    /// </summary>
    public void AddHome()
    {
        Home home = blockFactory.CreateHome(LastPoint, session.Printer.HomeXPosition.Total, session.Printer.HomeYPosition.Total, session.Printer.HomeZPosition.Total);
        AddBlock(home);
        // Settings positions are scaled by 1000 and rounded to the integer point grid; e.g. a home
        // X of 150.25 becomes 150250.
        var x = (int)System.Math.Round(session.Printer.HomeXPosition.Total * 1000.0);
        var y = (int)System.Math.Round(session.Printer.HomeYPosition.Total * 1000.0);
        var z = (int)System.Math.Round(session.Printer.HomeZPosition.Total * 1000.0);
        LastPoint = new IntPoint((long)x, (long)y, (long)z);
        PrinterState.UpdatePosition(new IntPoint((long)x, (long)y, (long)z));
    }

    /// <summary>
    /// Every slot other than newSlot drops to its wait temperature. Its fan is set only when both
    /// slots have fans on different indices, so a fan shared with newSlot is left alone; plastic
    /// slots use MaximumFanSpeed, composite slots RegularFanSpeed.
    /// </summary>
    public void CoolInactiveExtruders(ISEMPP newSlot)
    {
        foreach (var isempp in plasticSlots)
        {
            if (!isempp.Equals(newSlot))
            {
                AddExtruderHeatupFast(isempp, isempp.Plastic.TemperatureWait.Total);
                if (isempp.Extruder.HasFan.Total && newSlot.Extruder.HasFan.Total && newSlot.Extruder.FanIndex.Total != isempp.Extruder.FanIndex.Total)
                {
                    AddFanOnInactive(isempp.Plastic.MaximumFanSpeed.Total, isempp);
                }
            }
        }
        foreach (var isempp2 in compositeSlots)
        {
            if (!isempp2.Equals(newSlot))
            {
                AddExtruderHeatupFast(isempp2, isempp2.Composite.TemperatureWait.Total);
                if (isempp2.Extruder.HasFan.Total && newSlot.Extruder.HasFan.Total && newSlot.Extruder.FanIndex.Total != isempp2.Extruder.FanIndex.Total)
                {
                    AddFanOnInactive(isempp2.Composite.RegularFanSpeed.Total, isempp2);
                }
            }
        }
    }

    /// <summary>
    /// Only a slot with a fan gets a fan-off block for the active fan.
    /// </summary>
    public void SwitchOffActiveFan(ISEMPP newSlot)
    {
        if (newSlot.Extruder.HasFan.Total)
        {
            AddFanOnActive(0);
        }
    }

    /// <summary>
    /// The target temperature comes from helperWrapper and depends on the current Z, so a slot
    /// reactivated at a later layer may get a different value.
    /// </summary>
    public void HeatUpActiveExtruder(ISEMPP newSlot)
    {
        if (newSlot is ISEMPPPlastic sempp)
        {
            AddExtruderHeatupSlow(sempp, helperWrapper.GetExtruderTemperature(sempp.Plastic, CurrentZUM, allYouNeedFromBuilder));
        }
        if (newSlot is ISEMPPComposite sempp2)
        {
            AddExtruderHeatupSlow(sempp2, helperWrapper.GetExtruderTemperature(sempp2.Composite, CurrentZUM, allYouNeedFromBuilder));
        }
    }

    /// <summary>
    /// Same fan-index condition as CoolInactiveExtruders, but fans go to 0 and heaters are not
    /// touched.
    /// </summary>
    public void SwitchOffInactiveExtruder(ISEMPP newSlot)
    {
        foreach (var isempp in plasticSlots)
        {
            if (!isempp.Equals(newSlot) && isempp.Extruder.HasFan.Total && newSlot.Extruder.HasFan.Total && newSlot.Extruder.FanIndex.Total != isempp.Extruder.FanIndex.Total)
            {
                AddFanOnInactive(0, isempp);
            }
        }
        foreach (var isempp2 in compositeSlots)
        {
            if (!isempp2.Equals(newSlot) && isempp2.Extruder.HasFan.Total && newSlot.Extruder.HasFan.Total && newSlot.Extruder.FanIndex.Total != isempp2.Extruder.FanIndex.Total)
            {
                AddFanOnInactive(0, isempp2);
            }
        }
    }

    public void ChangeExtruderToNew(ISEMPP newSlot, ISEMPP oldSlot, bool forceSwitch = false)
    {
        // The feeder type checks the concrete SEMPPPlastic class; any other slot type counts as
        // composite.
        var feederType = newSlot is SEMPPPlastic ? FeederType.Plastic : FeederType.Composite;
        // A null oldSlot is passed as index -1.
        ChangeExtruder block = blockFactory.CreateChangeExtruder(newSlot.SlotIndex, feederType, (oldSlot != null) ? oldSlot.SlotIndex : -1, forceSwitch);
        AddBlock(block);
        lastSlot = newSlot;
    }

    public void AddSyncMotion()
    {
        var block = blockFactory.CreateSynchronizeMotion();
        AddBlock(block);
    }

    public void UpdateFanIndex(ISEMPP slot)
    {
        // A slot without a fan records a null fan index in PrinterState.
        int? fanIndex = null;
        if (slot.Extruder.HasFan.Total)
        {
            fanIndex = slot.Extruder.FanIndex.Total;
        }
        PrinterState.UpdateFanIndex(fanIndex);
    }

    /// <summary>
    /// The tool-change retraction is reduced by what the slot has already retracted, read from
    /// lastExtrudePlastic by slot index for both plastic and composite slots.
    /// </summary>
    public void AddRetractForOldExtruder(ISEMPP oldData)
    {
        if (oldData is ISEMPPPlastic sempp)
        {
            // A positive last value subtracts nothing; a negative one subtracts its magnitude.
            // E.g. length 5 with last -2 retracts 3; with last -6 the result is -1, so no retract
            // is added.
            var num = sempp.Plastic.RetractionLengthOnToolChange.Total - ((lastExtrudePlastic[sempp.SlotIndex] > 0.0) ? 0.0 : System.Math.Abs(lastExtrudePlastic[sempp.SlotIndex]));
            if (num > 0.0)
            {
                AddRetract(sempp, num, sempp.Plastic.RetractionSpeed.Total);
            }
        }
        if (oldData is ISEMPPComposite sempp2)
        {
            var num2 = sempp2.Composite.RetractionLengthOnToolChange.Total - ((lastExtrudePlastic[sempp2.SlotIndex] > 0.0) ? 0.0 : System.Math.Abs(lastExtrudePlastic[sempp2.SlotIndex]));
            if (num2 > 0.0)
            {
                AddRetract(sempp2, num2, sempp2.Composite.RetractionSpeed.Total);
            }
        }
    }
}
