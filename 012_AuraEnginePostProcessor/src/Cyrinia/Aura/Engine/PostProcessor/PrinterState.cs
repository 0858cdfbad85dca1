/*
 * Tracks the printer's status while post-processing output: speed, position, entity type, active
 * fan, temperatures, acceleration and jerk. It also keeps a list of material slots and fans built
 * from plastic and composite totals. Most members are virtual with protected setters, and the
 * protected constructor lets subclasses supply their own data. Consumption resets go through the
 * slot lookup, so every slot index has to be unique.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Models.Entities.PrintData;
using Cyrinia.Aura.Models.Entities.Total;
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Engine.PostProcessor;

public class PrinterState
{
    public static class PrivateNames
    {
        /// <summary>
        /// Gives the literal string "PrinterState", taken from the property's own name.
        /// </summary>
        public static string PrinterState => nameof(PrinterState);
    }

    public virtual double Speed { get; protected set; }
    public int CurrentSlot { get; set; }
    public EntityType PreviousEntityType { get; private set; }

    public EntityType CurrentEntityType
    {
        get => _entityType;
        set
        {
            // Every assignment shifts the old value into PreviousEntityType, even when the new
            // value equals the current one.
            PreviousEntityType = _entityType;
            _entityType = value;
        }
    }

    public virtual MSClipperLib.IntPoint Position { get; protected set; }
    public CoordinateMode ExtruderCoordinateMode { get; set; }
    public virtual int? ActiveFanIndex { get; protected set; }
    public virtual int BedTemperature { get; protected set; }
    public virtual int ChamberTemperature { get; protected set; }
    public virtual int Acceleration { get; protected set; }
    public virtual int Jerk { get; protected set; }
    private EntityType _entityType;
    public virtual List<SlotData> Slots { get; protected set; } = new();

    /// <summary>
    /// Assigned only by the two public constructors, so the protected constructor leaves it unset
    /// unless a subclass overrides it.
    /// </summary>
    protected virtual List<FanData> _fans { get; }

    protected PrinterState()
    {
    }

    public PrinterState(IEnumerable<SEMPlasticTotal> semsP, IEnumerable<SEMCompositeTotal> semsC)
    {
        // Plastic totals come first in the list, then composite totals.
        Slots = CreateSlotsFromSemTotals(semsP, semsC);
        _fans = CreateFans(semsP, semsC);
    }

    public PrinterState(List<SlotData> slots, List<FanData> fans)
    {
        Slots = slots;
        _fans = fans;
    }

    public virtual SlotData GetSlotById(int id)
    {
        // A negative id means "no slot" and yields null rather than an error.
        if (id < 0)
        {
            return null;
        }
        try
        {
            // Single throws when no slot or more than one slot has this index; the error is logged
            // and then rethrown.
            return Slots.Single(s=>s.Index==id);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"ERROR: Failed to get slot {id} from state. Missing slot {ex}");
            throw;
        }
    }

    /// <summary>
    /// First throws when no fan has this index, and returns the earliest match when several do.
    /// </summary>
    public FanData GetFanById(int id) => _fans.First(f => f.Index == id);

    public virtual void ResetAmountConsumptionAndAddToTotal()
    {
        // Both the plastic and fiber counters are reset for every slot, each through its own slot
        // lookup.
        foreach (SlotData slot in Slots)
        {
            ResetAmountPlasticAndAddToTotalBySlotId(slot.Index);
            ResetAmountFiberAndAddToTotalBySlotId(slot.Index);
        }
    }

    public virtual void ResetAmountPlasticAndAddToTotalBySlotId(int slotId)
    {
        // The null-forgiving operator only silences the compiler, so a slot without Consumption
        // still throws here.
        GetSlotById(slotId).Consumption!.ResetAmountPlastic();
    }

    public virtual void ResetAmountFiberAndAddToTotalBySlotId(int slotId)
    {
        GetSlotById(slotId).Consumption!.ResetAmountFiber();
    }

    private List<SlotData> CreateSlotsFromSemTotals(IEnumerable<SEMPlasticTotal> semP,
        IEnumerable<SEMCompositeTotal> semC)
    {
        List<SlotData> result = new();
        foreach (SEMPlasticTotal sem in semP)
        {
            result.Add(new SlotData(sem));
        }

        foreach (SEMCompositeTotal sem in semC)
        {
            result.Add(new SlotData(sem));
        }

        return result;
    }

    private List<FanData> CreateFans(IEnumerable<SEMPlasticTotal> semP, IEnumerable<SEMCompositeTotal> semC)
    {
        List<FanData> result = new();
        foreach (SEMPlasticTotal sem in semP)
        {
            // Fans are added only for extruders that report one, in the same
            // plastic-then-composite order as the slots.
            if (sem.Extruder.HasFan)
            {
                result.Add(new FanData(sem.Extruder.FanIndex));
            }
        }

        foreach (SEMCompositeTotal sem in semC)
        {
            if (sem.Extruder.HasFan)
            {
                result.Add(new FanData(sem.Extruder.FanIndex));
            }
        }

        return result;
    }

    /// <summary>
    /// Unlike the other update methods, this one is not virtual.
    /// </summary>
    public void UpdateSpeed(double speed) => Speed = speed;
    public virtual void UpdatePosition(MSClipperLib.IntPoint newPoint) => Position = newPoint;
    public virtual void UpdateFanIndex(int? fanIndex) => ActiveFanIndex = fanIndex;
    public virtual void UpdateBedTemperature(int bedTemperature) => BedTemperature = bedTemperature;
    public virtual void UpdateChamberTemperature(int chamberTemperature) => ChamberTemperature = chamberTemperature;
    public virtual void UpdateAcceleration(int acceleration) => Acceleration = acceleration;
    public virtual void UpdateJerk(int jerk) => Jerk = jerk;
}
