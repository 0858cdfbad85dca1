/*
 * Appends post-processor blocks for retraction, extruder, bed and chamber heat-up, units and
 * positioning setup, custom text and fans, each built by blockFactory and passed to AddBlock.
 * Alongside each block, the methods keep the builder's tracked state in step: per-slot filament
 * consumption and last extrude distance, slot, bed and chamber temperatures, and the last percent
 * set per fan index. Slow heat-up blocks are given the temperature recorded before the call, so
 * the stored temperature is updated only after the factory call. Bed and chamber methods add
 * nothing when the printer lacks that heater, and fan methods add nothing when the percent already
 * matches the tracked value.
 */
using Cyrinia.Aura.Models.Enums;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using Blocks = Cyrinia.Aura.Engine.PostProcessor.Blocks;

namespace Cyrinia.LayersStruct.PPBlocksCollection {
  public sealed partial class PPBlocksCollectionBuilder : IPPBlocksCollectionBuilder {
    
    public void AddRetract(ISEMPP slot, double retractDeltaPlastic, int speed) {
      // decrease retraction filament length (add negative length)
      if(slot is ISEMPPPlastic psp) {
        // Plastic and composite slots record the retract as negative extrusion in their
        // consumption, so retracted filament is subtracted from the total used.
        PrinterState.GetSlotById(psp.SlotIndex).Consumption.AddExtrusionAmountPlastic(-retractDeltaPlastic);
      }
      if(slot is ISEMPPComposite psc) {
        PrinterState.GetSlotById(psc.SlotIndex).Consumption.AddExtrusionAmountPlastic(-retractDeltaPlastic);
      }

      Blocks.Retract block = blockFactory.CreateRetract(slot.SlotIndex, retractDeltaPlastic, speed);
      AddBlock(block);
      
      // A non-negative value means the last recorded move on this slot was not a retract, so the
      // retract starts a fresh negative value. A negative value means retracts are chained, so
      // they add up. For example, 0.5 followed by a retract of 1.2 gives -1.2, and a further
      // retract of 0.3 gives -1.5.
      double lastDist = lastExtrudePlastic[slot.SlotIndex];
      if (lastDist >= 0) {
        lastExtrudePlastic[slot.SlotIndex] = -retractDeltaPlastic;
      }
      else {
        lastExtrudePlastic[slot.SlotIndex] -= retractDeltaPlastic;
      }
      // Records this slot as the one most recently used by the builder.
      lastSlot = slot;
    }
    
    public void AddExtruderHeatupSlow(ISEMPPPlastic slotP, int temperature) {
      // The factory receives the target, the slot's current temperature and the extruder heat-up
      // speed. The current temperature is overwritten on the next line, so the order of these two
      // steps matters.
      Blocks.ExtruderHeatupSlow block = blockFactory.CreateHeatupSlow(slotP.SlotIndex, temperature, slotP.Temperature, slotP.Extruder.HeatupSpeed.Total);
      slotP.Temperature = temperature;
      AddBlock(block);
    }
    
    public void AddExtruderHeatupSlow(ISEMPPComposite slotC, int temperature) {
      // Same as the plastic overload, but the heat-up speed comes from ExtruderC.
      Blocks.ExtruderHeatupSlow block = blockFactory.CreateHeatupSlow(slotC.SlotIndex, temperature, slotC.Temperature, slotC.ExtruderC.HeatupSpeed.Total);
      slotC.Temperature = temperature;
      AddBlock(block);
    }
    
    public void AddExtruderHeatupFast(ISEMPPPlastic slotP, int temperature) {
      // The fast variant passes only the target temperature, yet the slot's stored temperature is
      // still updated so that later slow heat-ups start from it.
      Blocks.ExtruderHeatupFast block = blockFactory.CreateHeatupFast(slotP.SlotIndex, temperature);
      slotP.Temperature = temperature;
      AddBlock(block);
    }
    
    public void AddExtruderHeatupFast(ISEMPPComposite slotC, int temperature) {
      Blocks.ExtruderHeatupFast block = blockFactory.CreateHeatupFast(slotC.SlotIndex, temperature);
      slotC.Temperature = temperature;
      AddBlock(block);
    }
    
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public void AddHeatupBedSlow(int temperature, double heatupSpeed) {
      if(!session.Printer.HasHeatedTable.Total)
        return;
      // The current bed temperature is read before UpdateBedTemperature overwrites it on the next
      // line.
      Blocks.BedHeatupSlow block = blockFactory.CreateHeatupBedSlow(temperature, PrinterState.BedTemperature, heatupSpeed);
      PrinterState.UpdateBedTemperature(temperature);
      AddBlock(block);
    }
    
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public void AddHeatupBedFast(int temperature) {
      if(!session.Printer.HasHeatedTable.Total)
        return;
      Blocks.BedHeatupFast block = blockFactory.CreateHeatupBedFast(temperature);
      PrinterState.UpdateBedTemperature(temperature);
      AddBlock(block);
    }
    
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public void AddHeatupChamberSlow(int temperature, double heatupSpeed) {
      if(!session.Printer.HasHeatedChamber.Total)
        return;
      // The chamber heater index comes from the printer settings, and the previous chamber
      // temperature is read before it is updated.
      Blocks.ChamberHeatupSlow block = blockFactory.CreateHeatupChamberSlow(temperature, session.Printer.HeatedChamberIndex.Total, PrinterState.ChamberTemperature, heatupSpeed);
      PrinterState.UpdateChamberTemperature(temperature);
      AddBlock(block);
    }
    
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public void AddHeatupChamberFast(int temperature) {
      if(!session.Printer.HasHeatedChamber.Total)
        return;
      Blocks.ChamberHeatupFast block = blockFactory.CreateHeatupChamberFast(temperature, session.Printer.HeatedChamberIndex.Total);
      PrinterState.UpdateChamberTemperature(temperature);
      AddBlock(block);
    }
    
    public void AddSetToMillimeters() {
      Blocks.SetUnitsToMM block = blockFactory.CreateSetUnitsToMM();
      AddBlock(block);
    }
    
    public void AddSetAbsolutePositioning() {
      Blocks.SetAbsolutePositioning block = blockFactory.CreateSetAbsolutePositioning();
      AddBlock(block);
    }
    
    public void AddSetExtruderMode() {
      Blocks.SetExtruderMode block;
      // Relative extrusion is chosen when the printer setting asks for it; otherwise absolute is
      // used.
      CoordinateMode mode = session.Printer.UseRelativeExtrusionDistances.Total ? CoordinateMode.relative : CoordinateMode.absolute;
      block = blockFactory.CreateExtruderCoordinateMode(mode);
      AddBlock(block);
    }
    
    public void AddCustomText(string text) {
      Blocks.CustomText block = blockFactory.CreateCustomTextBlock(text);
      AddBlock(block);
    }
    
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public void AddFanOnInactive(int percent, ISEMPP slot) {
      // do not set fan if print cooling is not enabled or the slot hasnt fan
      if(!slot.Material.EnablePrintCooling.Total || !slot.Extruder.HasFan.Total)
        return;
      
      // Repeating the last percent tracked for this fan index adds no block.
      if(fanPercents[slot.Extruder.FanIndex.Total] == percent)
        return;

      fanPercents[slot.Extruder.FanIndex.Total] = percent;

      Blocks.FanOn block = blockFactory.CreateFanOn(slot.Extruder.FanIndex.Total, percent);
      AddBlock(block);
    }
    
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public void AddFanOnActive(int percent) {
      // With no active fan recorded in the printer state, nothing is added.
      if (PrinterState.ActiveFanIndex is null)
        return;
      if(fanPercents[(int)PrinterState.ActiveFanIndex] == percent)
        return;

      fanPercents[(int)PrinterState.ActiveFanIndex] = percent;
      // Unlike AddFanOnInactive, a synchronize-motions block is placed before the fan-on block.
      Blocks.SynchronizeMotions bSync = blockFactory.CreateSynchronizeMotion();
      AddBlock(bSync);
      Blocks.FanOn block = blockFactory.CreateFanOn((int)PrinterState.ActiveFanIndex, percent);
      AddBlock(block);
    }
  }
}
