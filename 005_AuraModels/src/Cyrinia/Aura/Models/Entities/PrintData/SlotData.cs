/*
 * Describes one extruder slot: its slicing type, position offsets, temperature, feeders and
 * running material consumption. A slot built from a plastic total gets a plastic feeder only. A
 * composite total also adds a fiber feeder. Each feeder reuses the slot index. The Update and
 * Reset methods send extrusion changes into the slot's own EntityConsumption, using the feeders as
 * gates for which kind of material may be counted.
 */
using Cyrinia.Aura.Models.Entities.Total;
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Models.Entities.PrintData;

public class SlotData
{
    public SlotSlicingType SlicingType { get; }

    public virtual int Index { get; }

    public virtual FeederData? PlasticFeeder { get; }

    public virtual FeederData? FiberFeeder { get; }

    public double OffsetX { get; }

    public double OffsetY { get; }

    public double OffsetZ { get; }

    public virtual int Temperature { get; protected set; }

    public virtual EntityConsumption Consumption { get; }

    /// <summary>
    /// Leaves Consumption null, so the extrusion methods would fail on an instance built only this
    /// way.
    /// </summary>
    protected SlotData() { }

    public SlotData(SEMPlasticTotal sem)
    {
        Index = sem.Slot.Index;

        SlicingType = SlotSlicingType.PLASTIC;

        OffsetX = sem.Extruder.OffsetX;

        OffsetY = sem.Extruder.OffsetY;

        OffsetZ = sem.Extruder.OffsetZ;

        // Every public constructor gives the slot a fresh EntityConsumption, so totals are never
        // shared between slots.
        Consumption = new EntityConsumption();

        PlasticFeeder = new FeederData(sem.Slot.Index, FeederType.PLASTIC);
    }

    public SlotData(SEMCompositeTotal sem)
    {
        Index = sem.Slot.Index;

        SlicingType = SlotSlicingType.COMPOSITE;
        
        OffsetX = sem.Extruder.OffsetX;

        OffsetY = sem.Extruder.OffsetY;

        OffsetZ = sem.Extruder.OffsetZ;

        Consumption = new EntityConsumption();

        PlasticFeeder = new FeederData(sem.Slot.Index, FeederType.PLASTIC);

        FiberFeeder = new FeederData(sem.Slot.Index, FeederType.FIBER);
    }

    public SlotData(int slotIndex, SlotSlicingType slotSlicingType, double offsetX, double offsetY, double offsetZ)
    {
        Index = slotIndex;

        SlicingType = slotSlicingType;

        Consumption = new EntityConsumption();

        // A slicing type other than PLASTIC or COMPOSITE creates no feeders, so fiber updates and
        // both resets do nothing for it.
        if (SlicingType == SlotSlicingType.PLASTIC)
        {
            PlasticFeeder = new FeederData(slotIndex, FeederType.PLASTIC);
        }
        else if (slotSlicingType == SlotSlicingType.COMPOSITE)
        {
            PlasticFeeder = new FeederData(slotIndex, FeederType.PLASTIC);
            FiberFeeder = new FeederData(slotIndex, FeederType.FIBER);
        }

        OffsetX = offsetX;

        OffsetY = offsetY;

        OffsetZ = offsetZ;
    }

    public void UpdatePlasticExtrusion(double delta, EntityType entityType)
    {
        // Unlike the other three methods, this one has no feeder check and records plastic even
        // when PlasticFeeder is null.
        this.Consumption.AddExtrusionAmountPlastic(delta, entityType);
    }

    public void UpdateFiberExtrusion(double delta, EntityType entityType)
    {
        // Fiber deltas on a slot without a fiber feeder are dropped silently, for example on a
        // plastic-only slot.
        if (this.FiberFeeder != null)
        {
            this.Consumption.AddExtrusionAmountFiber(delta, entityType);
        }
    }

    public void ResetFiberExtrusion()
    {
        if (this.FiberFeeder != null)
        {
            this.Consumption.ResetAmountFiber();
        }
    }

    public void ResetPlasticExtrusion()
    {
        if (this.PlasticFeeder != null)
        {
            this.Consumption.ResetAmountPlastic();
        }
    }

    /// <summary>
    /// Overrides may add behaviour; the base version just stores the value, since the setter is
    /// protected.
    /// </summary>
    public virtual void UpdateTemperature(int temperature)
    {
        this.Temperature = temperature;
    }
}
