/*
 * Keeps running extrusion totals per print-entity category for plastic and fiber, on top of the
 * Consumption base class. Callers pass each extrusion step to AddExtrusionAmountPlastic or
 * AddExtrusionAmountFiber along with an EntityType. Each one first gives the amount to the
 * single-argument overload, then adds it to exactly one category property. That property is chosen
 * by the first flag that matches in a fixed order, or is an idle bucket when no flag matches. The
 * Get...ByEntity methods read back using the same order, and the WithoutHelpers methods subtract
 * the helper categories from the totals.
 */
using System.Text.Json.Serialization;
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Models.Entities.PrintData
{
    public class EntityConsumption : Consumption
    {
        /// <summary>
        /// Each property returns its own identifier through nameof, so every string equals a member
        /// name of this class and changes with that member if it is renamed. The first two match
        /// the method names and the rest match the consumption properties.
        /// </summary>
        public static class PrivateClass
        {
            public static string AddPlasticToEntity => nameof(AddPlasticToEntity);

            public static string AddCompositeToEntity => nameof(AddCompositeToEntity);

            public static string IdlePlasticConsumption => nameof(IdlePlasticConsumption);

            public static string IdleFiberConsumption => nameof(IdleFiberConsumption);

            public static string Inset0Consumption => nameof(Inset0Consumption);

            public static string MicroInfillConsumption => nameof(MicroInfillConsumption);

            public static string InsetXPConsumption => nameof(InsetXPConsumption);

            public static string InfillSolidPlasticConsumption => nameof(InfillSolidPlasticConsumption);

            public static string InfillCellularPlasticConsumption => nameof(InfillCellularPlasticConsumption);

            public static string InsetXFPlasticConsumption => nameof(InsetXFPlasticConsumption);

            public static string InsetXFFiberConsumption => nameof(InsetXFFiberConsumption);

            public static string InfillCompositeFiberConsumption => nameof(InfillCompositeFiberConsumption);

            public static string InfillCompositePlasticConsumption => nameof(InfillCompositePlasticConsumption);

            public static string SupportThinConsumption => nameof(SupportThinConsumption);

            public static string SupportThickConsumption => nameof(SupportThickConsumption);

            public static string SupportInterfaceConsumption => nameof(SupportInterfaceConsumption);

            public static string SkirtConsumption => nameof(SkirtConsumption);

            public static string BrimConsumption => nameof(BrimConsumption);

            public static string WipeTowerConsumption => nameof(WipeTowerConsumption);

            public static string OverhangMicroInfillConsumption => nameof(OverhangMicroInfillConsumption);

            public static string OverhangSolidInfillConsumption => nameof(OverhangSolidInfillConsumption);

            public static string FiberPreparationPlasticConsumption => nameof(FiberPreparationPlasticConsumption);

            public static string FiberPreparationFiberConsumption => nameof(FiberPreparationFiberConsumption);
        }

        /// <summary>
        /// Per-category totals start at 0 and grow only through the Add...ToEntity methods. The
        /// Idle ones collect amounts whose entity type matched none of the tested flags.
        /// </summary>
        protected virtual double IdlePlasticConsumption { get; set; }

        protected virtual double IdleFiberConsumption { get; set; }

        protected virtual double Inset0Consumption { get; set; }

        protected virtual double MicroInfillConsumption { get; set; }

        protected virtual double InsetXPConsumption { get; set; }

        protected virtual double InfillSolidPlasticConsumption { get; set; }

        protected virtual double InfillCellularPlasticConsumption { get; set; }

        protected virtual double InsetXFPlasticConsumption { get; set; }

        protected virtual double InsetXFFiberConsumption { get; set; }

        protected virtual double InfillCompositeFiberConsumption { get; set; }

        protected virtual double InfillCompositePlasticConsumption { get; set; }

        protected virtual double SupportThinConsumption { get; set; }

        protected virtual double SupportThickConsumption { get; set; }

        protected virtual double SupportInterfaceConsumption { get; set; }

        protected virtual double SkirtConsumption { get; set; }

        protected virtual double BrimConsumption { get; set; }

        protected virtual double WipeTowerConsumption { get; set; }

        protected virtual double OverhangMicroInfillConsumption { get; set; }

        protected virtual double OverhangSolidInfillConsumption { get; set; }

        protected virtual double FiberPreparationPlasticConsumption { get; set; }

        protected virtual double FiberPreparationFiberConsumption { get; set; }

        /// <summary>
        /// Adds the extrusion amount for plastic and target entity.
        /// </summary>
        public virtual void AddExtrusionAmountPlastic(double delta, EntityType entityType)
        {
            // Both calls receive the same delta: the single-argument overload first, then the
            // per-category routing.
            AddExtrusionAmountPlastic(delta);
            AddPlasticToEntity(delta, entityType);
        }

        /// <summary>
        /// Adds the extrusion amount for fiber and target entity.
        /// </summary>
        public virtual void AddExtrusionAmountFiber(double delta, EntityType entityType)
        {
            // Fiber amounts go through their own single-argument overload and then
            // AddCompositeToEntity, so plastic and fiber buckets are never mixed.
            AddExtrusionAmountFiber(delta);
            AddCompositeToEntity(delta, entityType);
        }

        /// <summary>
        /// Routes delta to a single bucket. Flags are tested from top to bottom and the first hit
        /// returns, so a combined value is never counted twice. For example, INSET0 | INFILL_FIBER
        /// adds only to Inset0Consumption, and INSET_XF | INFILL_FIBER adds only to
        /// InsetXFPlasticConsumption. This order must match GetPlasticConsumptionByEntity, or reads
        /// will come from a different bucket than the writes.
        /// </summary>
        protected virtual void AddPlasticToEntity(double delta, EntityType entityType)
        {
            if (entityType.HasFlag(EntityType.INSET0))
            {
                Inset0Consumption += delta;
                return;
            }

            if (entityType.HasFlag(EntityType.MICRO_INFILL_P))
            {
                MicroInfillConsumption += delta;
                return;
            }

            if (entityType.HasFlag(EntityType.INSET_XP))
            {
                InsetXPConsumption += delta;
                return;
            }

            if (entityType.HasFlag(EntityType.INFILL_SOLID_P))
            {
                InfillSolidPlasticConsumption += delta;
                return;
            }

            if (entityType.HasFlag(EntityType.INFILL_CELLULAR_P))
            {
                InfillCellularPlasticConsumption += delta;
                return;
            }

            if (entityType.HasFlag(EntityType.INSET_XF))
            {
                InsetXFPlasticConsumption += delta;
                return;
            }

            // Plastic laid with INFILL_FIBER goes to the composite-infill plastic bucket; the
            // fiber from the same entity is routed separately by AddCompositeToEntity.
            if (entityType.HasFlag(EntityType.INFILL_FIBER))
            {
                InfillCompositePlasticConsumption += delta;
                return;
            }

            // The three support buckets, along with skirt, brim, wipe tower and fiber preparation,
            // are the ones GetComsumptionPlasticWithoutHelpers subtracts later.
            if (entityType.HasFlag(EntityType.SUPPORT_THIN))
            {
                SupportThinConsumption += delta;
                return;
            }

            if (entityType.HasFlag(EntityType.SUPPORT_THICK))
            {
                SupportThickConsumption += delta;
                return;
            }

            if (entityType.HasFlag(EntityType.SUPPORT_INTERFACE))
            {
                SupportInterfaceConsumption += delta;
                return;
            }

            if (entityType.HasFlag(EntityType.SKIRT))
            {
                SkirtConsumption += delta;
                return;
            }

            if (entityType.HasFlag(EntityType.BRIM))
            {
                BrimConsumption += delta;
                return;
            }

            if (entityType.HasFlag(EntityType.WIPE_TOWER))
            {
                WipeTowerConsumption += delta;
                return;
            }

            if (entityType.HasFlag(EntityType.OVERHANG_MICRO_INFILL))
            {
                OverhangMicroInfillConsumption += delta;
                return;
            }

            if (entityType.HasFlag(EntityType.OVERHANG_SOLID_INFILL))
            {
                OverhangSolidInfillConsumption += delta;
                return;
            }

            // Fiber preparation is tested last among the named categories, so it only wins when
            // none of the earlier flags are also set.
            if (entityType.HasFlag(EntityType.FIBER_PREPARATION))
            {
                FiberPreparationPlasticConsumption += delta;
                return;
            }

            // Fallback: any type carrying none of the tested flags is counted as idle plastic.
            IdlePlasticConsumption += delta;
        }

        /// <summary>
        /// The fiber counterpart has only three categories. INSET_XF is tested before INFILL_FIBER,
        /// so a value carrying both lands in InsetXFFiberConsumption. Every other type, including
        /// support or skirt, falls into IdleFiberConsumption.
        /// </summary>
        protected virtual void AddCompositeToEntity(double delta, EntityType entityType)
        {
            if (entityType.HasFlag(EntityType.INSET_XF))
            {
                InsetXFFiberConsumption += delta;
                return;
            }

            if (entityType.HasFlag(EntityType.INFILL_FIBER))
            {
                InfillCompositeFiberConsumption += delta;
                return;
            }

            if (entityType.HasFlag(EntityType.FIBER_PREPARATION))
            {
                FiberPreparationFiberConsumption += delta;
                return;
            }

            IdleFiberConsumption += delta;
        }

        /// <summary>
        /// Returns the one bucket that AddPlasticToEntity would have updated for the same
        /// entityType, not a sum. Asking with INSET0 | INSET_XP returns only Inset0Consumption, and
        /// an unmatched type returns the idle plastic total.
        /// </summary>
        public virtual double GetPlasticConsumptionByEntity(EntityType entityType)
        {
            if (entityType.HasFlag(EntityType.INSET0))
            {
                return Inset0Consumption;
            }

            if (entityType.HasFlag(EntityType.MICRO_INFILL_P))
            {
                return MicroInfillConsumption;
            }

            if (entityType.HasFlag(EntityType.INSET_XP))
            {
                return InsetXPConsumption;
            }

            if (entityType.HasFlag(EntityType.INFILL_SOLID_P))
            {
                return InfillSolidPlasticConsumption;
            }

            if (entityType.HasFlag(EntityType.INFILL_CELLULAR_P))
            {
                return InfillCellularPlasticConsumption;
            }

            if (entityType.HasFlag(EntityType.INSET_XF))
            {
                return InsetXFPlasticConsumption;
            }

            if (entityType.HasFlag(EntityType.INFILL_FIBER))
            {
                return InfillCompositePlasticConsumption;
            }

            if (entityType.HasFlag(EntityType.SUPPORT_THIN))
            {
                return SupportThinConsumption;
            }

            if (entityType.HasFlag(EntityType.SUPPORT_THICK))
            {
                return SupportThickConsumption;
            }

            if (entityType.HasFlag(EntityType.SUPPORT_INTERFACE))
            {
                return SupportInterfaceConsumption;
            }

            if (entityType.HasFlag(EntityType.SKIRT))
            {
                return SkirtConsumption;
            }

            if (entityType.HasFlag(EntityType.BRIM))
            {
                return BrimConsumption;
            }

            if (entityType.HasFlag(EntityType.WIPE_TOWER))
            {
                return WipeTowerConsumption;
            }

            if (entityType.HasFlag(EntityType.OVERHANG_MICRO_INFILL))
            {
                return OverhangMicroInfillConsumption;
            }

            if (entityType.HasFlag(EntityType.OVERHANG_SOLID_INFILL))
            {
                return OverhangSolidInfillConsumption;
            }

            if (entityType.HasFlag(EntityType.FIBER_PREPARATION))
            {
                return FiberPreparationPlasticConsumption;
            }

            return IdlePlasticConsumption;
        }

        /// <summary>
        /// Uses the same first-match order as AddCompositeToEntity; types outside the three fiber
        /// categories return IdleFiberConsumption rather than 0.
        /// </summary>
        public virtual double GetFiberConsumptionByEntity(EntityType entityType)
        {
            if (entityType.HasFlag(EntityType.INSET_XF))
            {
                return InsetXFFiberConsumption;
            }

            if (entityType.HasFlag(EntityType.INFILL_FIBER))
            {
                return InfillCompositeFiberConsumption;
            }

            if (entityType.HasFlag(EntityType.FIBER_PREPARATION))
            {
                return FiberPreparationFiberConsumption;
            }

            return IdleFiberConsumption;
        }

        /// <summary>
        /// Takes the inherited plastic total and removes the helper buckets: supports, skirt, brim,
        /// wipe tower and fiber preparation. Idle, inset, infill and overhang amounts stay in. For
        /// example, a total of 100 with 10 in thin support, 5 in brim and nothing in the other
        /// helpers gives 100 - 10 - 5 = 85. The result is consistent only if the total received the
        /// same deltas as the buckets, which holds for amounts added through
        /// AddExtrusionAmountPlastic.
        /// </summary>
        public virtual double GetComsumptionPlasticWithoutHelpers()
        {
            return TotalAmountPlastic
                    - SupportThinConsumption
                    - SupportThickConsumption
                    - SupportInterfaceConsumption
                    - SkirtConsumption
                    - BrimConsumption
                    - WipeTowerConsumption
                    - FiberPreparationPlasticConsumption;
        }

        /// <summary>
        /// For fiber, only fiber preparation counts as a helper: a total of 40 with 4 in
        /// preparation gives 36.
        /// </summary>
        public virtual double GetComsumptionFiberWithoutHelpers()
        {
            return TotalAmountFiber - FiberPreparationFiberConsumption;
        }
    }
}
