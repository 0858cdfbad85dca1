/*
 * Assembles a generation result from slicing outputs: the G-code, post-processor blocks and print
 * layers mapped through EngineMapper, plus print data per entity and per slot, both derived from
 * the session set. BuildGenerationResult is the entry point and calls two helpers that each walk
 * slotsData in order. BuildEntitiesPrintData matches each slot index against the session set's
 * role slots to attach consumption, size and time to entity types. BuildSlotsPrintData finds the
 * plastic or composite session entry for each slot to describe its extruder and materials. No
 * state is kept between calls; every value comes from the arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Models.DTO.Engine;
using Cyrinia.Aura.Models.Entities;
using Cyrinia.Aura.Models.Entities.PrintData;
using Cyrinia.Aura.Models.Enums;
using Cyrinia.LayersStruct.PrintLayer;
using Cyrinia.SettingsDB.Settings.PrintSettings;

namespace Cyrinia.SlicingEngine.Compat
{
    /// <summary>
    /// Holds no fields, so one instance can build any number of results, and each call depends only
    /// on its arguments.
    /// </summary>
    public class ResultBuilder : IGenerationResultBuilder
    {
        /// <summary>
        /// LINQ Select is deferred, so EngineMapper.Map runs over blocks and printLayers only when
        /// those sequences are enumerated. The timestamp is local time from DateTime.Now. Entity
        /// data and slot data are built from the same slotsData list, so both describe the same set
        /// of slots.
        /// </summary>
        public virtual IGenerationResult BuildGenerationResult(SettingsDB.Models.SessionSet sessionSet, string gCode, List<PrintLayerMacro> printLayers, List<PPBlock> blocks, List<SlotData> slotsData, TimeConsumption timeConsumption, Int32 totalLayers)
        {
            return new GenerationResultDTO(
                DateTime.Now,
                gCode,
                blocks.Select(EngineMapper.Map),
                printLayers.Select(EngineMapper.Map),
                BuildEntitiesPrintData(sessionSet, slotsData, timeConsumption),
                BuildSlotsPrintData(slotsData, sessionSet.CurrentSessionPSEMs, sessionSet.CurrentSessionCSEMs),
                0,
                timeConsumption.TotalAmountTime);
        }

        private Dictionary<EntityType, EntityPrintData> BuildEntitiesPrintData(SettingsDB.Models.SessionSet sessionSet, List<SlotData> slotsData, TimeConsumption timeConsumption)
        {
            var result = new Dictionary<EntityType, EntityPrintData>();
            // Keys are cast to EntityType. Every sizes[...] lookup below throws
            // KeyNotFoundException when its entity type is missing, so EntitySizes needs an entry
            // for each entity type of every role slot that matches a slot.
            var sizes = sessionSet.EntitySizes.ToDictionary(x => (EntityType)x.Key, x => x.Value);
            // One slot can serve several roles. For example, if Inset0Slot and SupportSlot both
            // have SlotIndex 1, slot 1 adds six entries: four from the inset-0 branch and two from
            // the support branch. Each entry gets the slot's whole Consumption object, which is
            // shared between them rather than split.
            foreach (var slotData in slotsData)
            {
                // The null-conditional yields null for an unassigned role, and null never equals
                // an int index, so that role adds nothing. Dictionary.Add throws ArgumentException
                // on a repeated key, so two slotData entries with the same Index that match a role
                // make this method throw.
                if (sessionSet.Inset0Slot?.SlotIndex == slotData.Index)
                {
                    // All four inset-0 entity types use the same slot's plastic and extruder. They
                    // differ only in their size and their time consumption.
                    result.Add(EntityType.SmpInset0, new EntityPrintData(EntityType.SmpInset0, sessionSet.Inset0Slot.Plastic.Compat(), slotData.Consumption, slotData.Index, sessionSet.Inset0Slot.Extruder.Name.Total, sizes[EntityType.SmpInset0], timeConsumption.Inset0Consumption));
                    result.Add(EntityType.MicroInfill, new EntityPrintData(EntityType.MicroInfill, sessionSet.Inset0Slot.Plastic.Compat(), slotData.Consumption, slotData.Index, sessionSet.Inset0Slot.Extruder.Name.Total, sizes[EntityType.MicroInfill], timeConsumption.MicroInfillConsumption));
                    result.Add(EntityType.WipeTower, new EntityPrintData(EntityType.WipeTower, sessionSet.Inset0Slot.Plastic.Compat(), slotData.Consumption, slotData.Index, sessionSet.Inset0Slot.Extruder.Name.Total, sizes[EntityType.WipeTower], timeConsumption.WipeTowerConsumption));
                    result.Add(EntityType.OverhangMicroInfill, new EntityPrintData(EntityType.OverhangMicroInfill, sessionSet.Inset0Slot.Plastic.Compat(), slotData.Consumption, slotData.Index, sessionSet.Inset0Slot.Extruder.Name.Total, sizes[EntityType.OverhangMicroInfill], timeConsumption.OverhangMicroInfillConsumption));
                }
                // Each branch below is checked separately, not as else-if, so every role that
                // points at this slot index is recorded.
                if (sessionSet.InsetPlasticSlot?.SlotIndex == slotData.Index)
                {
                    result.Add(EntityType.SmpInset, new EntityPrintData(EntityType.SmpInset, sessionSet.InsetPlasticSlot.Plastic.Compat(), slotData.Consumption, slotData.Index, sessionSet.InsetPlasticSlot.Extruder.Name.Total, sizes[EntityType.SmpInset], timeConsumption.InsetXPConsumption));
                }
                // The solid-infill role covers both the regular and the overhang solid infill
                // entity types.
                if (sessionSet.InfillSolidSlot?.SlotIndex == slotData.Index)
                {
                    result.Add(EntityType.SmpSolidInfill, new EntityPrintData(EntityType.SmpSolidInfill, sessionSet.InfillSolidSlot.Plastic.Compat(), slotData.Consumption, slotData.Index, sessionSet.InfillSolidSlot.Extruder.Name.Total, sizes[EntityType.SmpSolidInfill], timeConsumption.InfillSolidPlasticConsumption));
                    result.Add(EntityType.OverhangSolidInfill, new EntityPrintData(EntityType.OverhangSolidInfill, sessionSet.InfillSolidSlot.Plastic.Compat(), slotData.Consumption, slotData.Index, sessionSet.InfillSolidSlot.Extruder.Name.Total, sizes[EntityType.OverhangSolidInfill], timeConsumption.OverhangSolidInfillConsumption));
                }
                if (sessionSet.InfillPlasticCellularSlot?.SlotIndex == slotData.Index)
                {
                    result.Add(EntityType.SmpInfill, new EntityPrintData(EntityType.SmpInfill, sessionSet.InfillPlasticCellularSlot.Plastic.Compat(), slotData.Consumption, slotData.Index, sessionSet.InfillPlasticCellularSlot.Extruder.Name.Total, sizes[EntityType.SmpInfill], timeConsumption.InfillCellularPlasticConsumption));
                }
                // The support role produces thick and thin support entries, each with its own size
                // and time.
                if (sessionSet.SupportSlot?.SlotIndex == slotData.Index)
                {
                    result.Add(EntityType.SmpSupportThick, new EntityPrintData(EntityType.SmpSupportThick, sessionSet.SupportSlot.Plastic.Compat(), slotData.Consumption, slotData.Index, sessionSet.SupportSlot.Extruder.Name.Total, sizes[EntityType.SmpSupportThick], timeConsumption.SupportThickConsumption));
                    result.Add(EntityType.SmpSupportThin, new EntityPrintData(EntityType.SmpSupportThin, sessionSet.SupportSlot.Plastic.Compat(), slotData.Consumption, slotData.Index, sessionSet.SupportSlot.Extruder.Name.Total, sizes[EntityType.SmpSupportThin], timeConsumption.SupportThinConsumption));
                }
                if (sessionSet.InterfaceSupportSlot?.SlotIndex == slotData.Index)
                {
                    result.Add(EntityType.SmpSupportInterface, new EntityPrintData(EntityType.SmpSupportInterface, sessionSet.InterfaceSupportSlot.Plastic.Compat(), slotData.Consumption, slotData.Index, sessionSet.InterfaceSupportSlot.Extruder.Name.Total, sizes[EntityType.SmpSupportInterface], timeConsumption.SupportInterfaceConsumption));
                }
                if (sessionSet.BrimSlot?.SlotIndex == slotData.Index)
                {
                    result.Add(EntityType.SmpBrim, new EntityPrintData(EntityType.SmpBrim, sessionSet.BrimSlot.Plastic.Compat(), slotData.Consumption, slotData.Index, sessionSet.BrimSlot.Extruder.Name.Total, sizes[EntityType.SmpBrim], timeConsumption.BrimConsumption));
                }
                if (sessionSet.SkirtSlot?.SlotIndex == slotData.Index)
                {
                    result.Add(EntityType.Skirt, new EntityPrintData(EntityType.Skirt, sessionSet.SkirtSlot.Plastic.Compat(), slotData.Consumption, slotData.Index, sessionSet.SkirtSlot.Extruder.Name.Total, sizes[EntityType.Skirt], timeConsumption.SkirtConsumption));
                }
                // The fiber roles take their material from the Composite property instead of
                // Plastic.
                if (sessionSet.InsetFiberSlot?.SlotIndex == slotData.Index)
                {
                    result.Add(EntityType.CmpInset, new EntityPrintData(EntityType.CmpInset, sessionSet.InsetFiberSlot.Composite.Compat(), slotData.Consumption, slotData.Index, sessionSet.InsetFiberSlot.Extruder.Name.Total, sizes[EntityType.CmpInset], timeConsumption.InsetXFConsumption));
                    // Fiber preparation is attributed to the fiber inset slot, with its own time
                    // consumption.
                    result.Add(EntityType.FiberPreparation, new EntityPrintData(EntityType.FiberPreparation, sessionSet.InsetFiberSlot.Composite.Compat(), slotData.Consumption, slotData.Index, sessionSet.InsetFiberSlot.Extruder.Name.Total, sizes[EntityType.FiberPreparation], timeConsumption.FiberPreparationConsumption));
                }
                if (sessionSet.InfillFiberSlot?.SlotIndex == slotData.Index)
                {
                    result.Add(EntityType.CmpInfill, new EntityPrintData(EntityType.CmpInfill, sessionSet.InfillFiberSlot.Composite.Compat(), slotData.Consumption, slotData.Index, sessionSet.InfillFiberSlot.Extruder.Name.Total, sizes[EntityType.CmpInfill], timeConsumption.InfillCompositeConsumption));
                }
            }

            // An entity type whose role slot is null, or whose slot index matches no slotData
            // entry, is absent from the dictionary rather than present with zero values.
            return result;
        }

        private List<SlotPrintData> BuildSlotsPrintData(List<SlotData> slotsData, List<ISEMPPPlastic> plasticSems, List<ISEMPPComposite> compositeSems)
        {
            var result = new List<SlotPrintData>();
            foreach (var slotData in slotsData)
            {
                // The slicing type decides which session list is searched. A slot whose type is
                // neither Smp nor Cmp adds no entry, so the result can be shorter than slotsData.
                if (slotData.SlicingType == SlotSlicingType.Smp)
                {
                    // First throws InvalidOperationException when no plastic entry has this slot's
                    // index. If several entries share the index, the earliest one is used.
                    var plastic = plasticSems.First(x => x.SlotIndex == slotData.Index);
                    var plasticExtruder = new ExtruderPrintData(plastic.SlotIndex, plastic.ExtruderP.Name.Total);
                    // The plastic material is charged with the slot's total plastic amount,
                    // alongside the diameter, density, spool weight and spool cost.
                    var plasticMaterial = new MaterialPrintData(plastic.Plastic.Name.Total, MaterialType.Plastic, slotData.Consumption.TotalAmountPlastic, plastic.Plastic.FilamentDiameter.Total, plastic.Plastic.Density.Total, plastic.Plastic.SpoolWeight.Total, plastic.Plastic.CostPerSpool.Total);

                    result.Add(new SlotPrintData(slotData.SlicingType, plasticExtruder, [plasticMaterial]));
                }
                if (slotData.SlicingType == SlotSlicingType.Cmp)
                {
                    // This lookup follows the same rule as the plastic lookup: it throws on no
                    // match and takes the first of any duplicates.
                    var composite = compositeSems.First(x => x.SlotIndex == slotData.Index);
                    var compositeExtruder = new ExtruderPrintData(composite.SlotIndex, composite.ExtruderC.Name.Total);
                    var plasticMaterial = new MaterialPrintData(composite.Composite.PlasticName.Total, MaterialType.Plastic, slotData.Consumption.TotalAmountPlastic, composite.Composite.PlasticDiameter.Total, composite.Composite.PlasticDensity.Total, composite.Composite.PlasticSpoolWeight.Total, composite.Composite.PlasticCostPerSpool.Total);
                    // The fiber material places LinearDensity where the plastic material has
                    // density, and FiberSpoolLength where it has spool weight. Its amount is the
                    // slot's total fiber.
                    var fiberMaterial = new MaterialPrintData(composite.Composite.FiberName.Total, MaterialType.Fiber, slotData.Consumption.TotalAmountFiber, composite.Composite.FiberDiameter.Total, composite.Composite.LinearDensity.Total, composite.Composite.FiberSpoolLength.Total, composite.Composite.CostPerSpool.Total);

                    // A composite slot lists two materials, plastic first and then fiber.
                    result.Add(new SlotPrintData(slotData.SlicingType, compositeExtruder, [plasticMaterial, fiberMaterial]));
                }
            }
            // Entries come out in the same order as slotsData, with one entry at most for each
            // slot.
            return result;
        }
    }
}
