/*
 * Accumulates running sums: each AddTimeConsumption call adds a delta to TotalAmountTime and to
 * exactly one category property, picked by testing an EntityType's flags in a fixed priority
 * order. The properties start at zero and have protected setters, so outside this type and its
 * subclasses only that method changes them. As long as subclasses don't assign them, the total
 * equals the sum of all category properties.
 */
namespace Cyrinia.Aura.Models.Entities.PrintData;
using Cyrinia.Aura.Models.Enums;

public class TimeConsumption {
    public virtual double IdleConsumption { get; protected set; }

    public virtual double Inset0Consumption { get; protected set; }

    public virtual double MicroInfillConsumption { get; protected set; }

    public virtual double InsetXPConsumption { get; protected set; }

    public virtual double InfillSolidPlasticConsumption { get; protected set; }

    public virtual double InfillCellularPlasticConsumption { get; protected set; }

    public virtual double InsetXFConsumption { get; protected set; }
    
    public virtual double InfillCompositeConsumption { get; protected set; }

    public virtual double SupportThinConsumption { get; protected set; }
    
    public virtual double SupportThickConsumption { get; protected set; }
    
    public virtual double SupportInterfaceConsumption { get; protected set;}

    public virtual double SkirtConsumption { get; protected set; }

    public virtual double BrimConsumption { get; protected set; }
    
    public virtual double WipeTowerConsumption { get; protected set; }

    public virtual double OverhangMicroInfillConsumption { get; protected set; }
    
    public virtual double OverhangSolidInfillConsumption { get; protected set; }

    public virtual double FiberPreparationConsumption { get; protected set; }

    public virtual double TotalAmountTime { get; protected set; }

    /// <summary>
    /// A delta that matches no listed flag lands in IdleConsumption, so no delta is dropped from
    /// the category properties. A negative delta is subtracted from the total and from the chosen
    /// property alike.
    /// </summary>
    public void AddTimeConsumption(double delta, EntityType entityType) {
        TotalAmountTime += delta;
        // HasFlag is true only when every bit of the tested flag is set, and the else-if chain
        // stops at the first match, so a combined value counts once. For example, delta 2.5 with
        // INSET0 and SKIRT both set adds 2.5 to the total and to Inset0Consumption, leaving
        // SkirtConsumption untouched.
        if (entityType.HasFlag(EntityType.INSET0)) {
            Inset0Consumption += delta;
        } else if (entityType.HasFlag(EntityType.MICRO_INFILL_P)) {
            MicroInfillConsumption += delta;
        } else if (entityType.HasFlag(EntityType.INSET_XP)) {
            InsetXPConsumption += delta;
        } else if (entityType.HasFlag(EntityType.INFILL_SOLID_P)) {
            InfillSolidPlasticConsumption += delta;
        } else if (entityType.HasFlag(EntityType.INFILL_CELLULAR_P)) {
            InfillCellularPlasticConsumption += delta;
        } else if (entityType.HasFlag(EntityType.INSET_XF)) {
            InsetXFConsumption += delta;
        } else if (entityType.HasFlag(EntityType.INFILL_FIBER)) {
            InfillCompositeConsumption += delta;
        } else if (entityType.HasFlag(EntityType.SUPPORT_THIN)) {
            SupportThinConsumption += delta;
        } else if (entityType.HasFlag(EntityType.SUPPORT_THICK)) {
            SupportThickConsumption += delta;
        } else if (entityType.HasFlag(EntityType.SUPPORT_INTERFACE)) {
            SupportInterfaceConsumption += delta;
        } else if (entityType.HasFlag(EntityType.SKIRT)) {
            SkirtConsumption += delta;
        } else if (entityType.HasFlag(EntityType.BRIM)) {
            BrimConsumption += delta;
        } else if (entityType.HasFlag(EntityType.WIPE_TOWER)) {
            WipeTowerConsumption += delta;
        } else if (entityType.HasFlag(EntityType.OVERHANG_MICRO_INFILL)) {
            OverhangMicroInfillConsumption += delta;
        } else if (entityType.HasFlag(EntityType.OVERHANG_SOLID_INFILL)) {
            OverhangSolidInfillConsumption += delta;
        } else if (entityType.HasFlag(EntityType.FIBER_PREPARATION)) {
            FiberPreparationConsumption += delta;
        } else {
            // Reached for any value where none of the sixteen tested flags is fully set.
            IdleConsumption += delta;
        }
    }
}
