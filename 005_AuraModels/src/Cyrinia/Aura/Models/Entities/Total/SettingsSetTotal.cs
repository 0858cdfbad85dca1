/*
 * Gathers what one print needs: the printer, the profile, and a slot/extruder/material combination
 * for each printed role, with eight plastic roles and two composite ones. Two copy constructors
 * reuse the printer and every role combination of an existing set and rebuild only the profile,
 * for a layup rule or for a mask part. Callers read back the distinct plastic and composite
 * combinations, merged by slot, and a per-entity-type table of sizes computed from the profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.PortableExecutable;
using Cyrinia.Aura.Models.DTO.Settings;
using Cyrinia.Aura.Models.Entities.PrintData;
using Cyrinia.Aura.Models.Entities.Project;
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Models.Entities.Total
{
    public class SettingsSetTotal
    {
        
        private readonly PrinterTotal _printer;
        private readonly ProfileTotal _profile;
        /// <summary>
        /// One combination per plastic role; several roles may point at the same slot, which
        /// GetPlasticSEMs collapses.
        /// </summary>
        private readonly SEMPlasticTotal _inset0SEM;
        private readonly SEMPlasticTotal _insetXPSEM;
        private readonly SEMPlasticTotal _infillPSolidSEM;
        private readonly SEMPlasticTotal _infillPCellularSEM;
        private readonly SEMPlasticTotal _supportSEM;
        private readonly SEMPlasticTotal _supportInterfaceSEM;
        private readonly SEMPlasticTotal _brimSEM;
        private readonly SEMPlasticTotal _skirtSEM;
        /// <summary>
        /// The composite roles are optional: GetCompositeSEMs and the FIBER_PREPARATION size both
        /// check them for null.
        /// </summary>
        private readonly SEMCompositeTotal _insetXFSEM;
        private readonly SEMCompositeTotal _infillFSEM;

        public virtual PrinterTotal Printer { get => _printer; }
        public virtual ProfileTotal Profile { get => _profile; }
        public virtual SEMPlasticTotal Inset0SEM { get => _inset0SEM; }
        public virtual SEMPlasticTotal InsetXPSEM { get => _insetXPSEM; }
        public virtual SEMPlasticTotal InfillPSolidSEM { get => _infillPSolidSEM; }
        public virtual SEMPlasticTotal InfillPCellularSEM { get => _infillPCellularSEM; }
        public virtual SEMPlasticTotal SupportSEM { get => _supportSEM; }
        public virtual SEMPlasticTotal SupportInterfaceSEM { get => _supportInterfaceSEM; }
        public virtual SEMPlasticTotal BrimSEM { get => _brimSEM; }
        public virtual SEMPlasticTotal SkirtSEM { get => _skirtSEM; }
        public virtual SEMCompositeTotal InsetXFSEM { get => _insetXFSEM; }
        public virtual SEMCompositeTotal InfillFSEM { get => _infillFSEM; }

        /// <summary>
        /// Leaves every reference null; on such an instance GetPlasticSEMs and
        /// GetSizesByEntityTypes throw NullReferenceException unless a subclass overrides the
        /// properties they read.
        /// </summary>
        protected SettingsSetTotal() { }

        public SettingsSetTotal(PrinterTotal printer, ProfileTotal profile, SEMPlasticTotal inset0SEM, SEMPlasticTotal insetXpsem,
            SEMPlasticTotal infillPSolidSEM, SEMPlasticTotal infillPCellularSEM,
            SEMPlasticTotal supportSEM, SEMPlasticTotal supportInterfaceSEM, SEMPlasticTotal brimSEM, SEMPlasticTotal skirtSEM,
            SEMCompositeTotal insetXfsem, SEMCompositeTotal infillFsem)
        {
            this._printer = printer;
            this._profile = profile;
            this._inset0SEM = inset0SEM;
            this._insetXPSEM = insetXpsem;
            this._infillPSolidSEM = infillPSolidSEM;
            this._infillPCellularSEM = infillPCellularSEM;
            this._supportSEM = supportSEM;
            this._supportInterfaceSEM = supportInterfaceSEM;
            this._brimSEM = brimSEM;
            this._skirtSEM = skirtSEM;
            this._insetXFSEM = insetXfsem;
            this._infillFSEM = infillFsem;
        }

        /// <summary>
        /// Copy for one layup rule: the printer and all ten role combinations are taken over from
        /// the source, so both sets share the same SEM objects, and only the profile is new.
        /// </summary>
        public SettingsSetTotal(SettingsSetTotal settingsSet, LayupRule layupRule)
        {
            this._printer = settingsSet.Printer;
            // The new profile is built from the whole source set, not just its profile, together
            // with the layup rule.
            this._profile = new ProfileTotal(settingsSet, layupRule);
            this._infillPSolidSEM = settingsSet.InfillPSolidSEM;
            this._infillPCellularSEM = settingsSet.InfillPCellularSEM;
            this._supportSEM = settingsSet.SupportSEM;
            this._supportInterfaceSEM = settingsSet.SupportInterfaceSEM;
            this._insetXFSEM = settingsSet.InsetXFSEM;
            this._insetXPSEM = settingsSet.InsetXPSEM;
            this._brimSEM = settingsSet.BrimSEM;
            this._skirtSEM = settingsSet.SkirtSEM;
            this._inset0SEM = settingsSet.Inset0SEM;
            this._infillFSEM = settingsSet.InfillFSEM;
        }

        /// <summary>
        /// Same as the layup-rule copy, except that the new profile comes from the source set and a
        /// mask part.
        /// </summary>
        public SettingsSetTotal(SettingsSetTotal settingsSet, MaskPart maskPart)
        {
            this._printer = settingsSet.Printer;
            this._profile = new ProfileTotal(settingsSet, maskPart);
            this._brimSEM = settingsSet.BrimSEM;
            this._skirtSEM = settingsSet.SkirtSEM;
            this._insetXFSEM = settingsSet.InsetXFSEM;
            this._infillFSEM = settingsSet.InfillFSEM;
            this._insetXPSEM = settingsSet.InsetXPSEM;
            this._inset0SEM = settingsSet.Inset0SEM;
            this._supportSEM = settingsSet.SupportSEM;
            this._infillPSolidSEM = settingsSet.InfillPSolidSEM;
            this._infillPCellularSEM = settingsSet.InfillPCellularSEM;
            this._supportInterfaceSEM = settingsSet.SupportInterfaceSEM;
        }

        /// <summary>
        /// Walks the plastic roles in a fixed order and keeps a role only if no role kept earlier
        /// uses the same slot, so the first role wins. Example: if Inset0 and InsetXP use slot A,
        /// both infills and support use slot B, and brim and skirt use slot A, the result is
        /// Inset0SEM then InfillPSolidSEM. The order of the if-blocks decides which object
        /// represents a shared slot.
        /// </summary>
        public virtual List<SEMPlasticTotal> GetPlasticSEMs()
        {
            var usedSEMs = new List<SEMPlasticTotal>();
            if(!IsSEMinUsedSEMs(Inset0SEM, usedSEMs))
                usedSEMs.Add(Inset0SEM);
            if (!IsSEMinUsedSEMs(InsetXPSEM, usedSEMs))
                usedSEMs.Add(InsetXPSEM);
            if (!IsSEMinUsedSEMs(InfillPSolidSEM, usedSEMs))
                usedSEMs.Add(InfillPSolidSEM);
            if (!IsSEMinUsedSEMs(InfillPCellularSEM, usedSEMs))
                usedSEMs.Add(InfillPCellularSEM);
            if (!IsSEMinUsedSEMs(SupportSEM, usedSEMs))
                usedSEMs.Add(SupportSEM);
            if (!IsSEMinUsedSEMs(SupportInterfaceSEM, usedSEMs))
                usedSEMs.Add(SupportInterfaceSEM);
            if (!IsSEMinUsedSEMs(BrimSEM, usedSEMs))
                usedSEMs.Add(BrimSEM);
            if (!IsSEMinUsedSEMs(SkirtSEM, usedSEMs))
                usedSEMs.Add(SkirtSEM);
            return usedSEMs;
        }
        /// <summary>
        /// Same slot-based merge for the two composite roles, skipping either one when it is null;
        /// with no composite roles the list is empty, and if both share a slot only InsetXFSEM is
        /// returned.
        /// </summary>
        public virtual List<SEMCompositeTotal> GetCompositeSEMs()
        {
            var usedSEMs = new List<SEMCompositeTotal>();
            if (InsetXFSEM != null)
                if (!IsSEMinUsedSEMs(InsetXFSEM, usedSEMs))
                    usedSEMs.Add(InsetXFSEM);
            if (InfillFSEM != null)
                if (!IsSEMinUsedSEMs(InfillFSEM, usedSEMs))
                    usedSEMs.Add(InfillFSEM);
            return usedSEMs;
        }
        /// <summary>
        /// Builds a new dictionary on each call from the current profile, one entry per entity
        /// type. Each EntityTypeSize gets, in order, the first-layer thickness, a first-layer width
        /// divided by 1000, the macro layer height divided by a ratio, and the regular width
        /// divided by 1000; a width of 2000 gives 2, and a ratio of 2 gives half the macro layer
        /// height. The ratios are divisors, so a zero ratio divides by zero.
        /// </summary>
        public virtual Dictionary<EntityType, EntityTypeSize> GetSizesByEntityTypes()
        {
            // Micro infill, wipe tower and overhang micro infill reuse the Inset0 sizes, and
            // overhang solid infill reuses the solid infill sizes; cellular infill uses its
            // regular width for the first layer too; thin support and support interface take the
            // Inset0 ratio while thick support has its own; brim and skirt get zeros for the last
            // two values; the two fiber types use the full macro layer height; fiber preparation
            // takes its height from the InsetXF priming line, or all zeros without an InsetXF
            // role.
            return new Dictionary<EntityType, EntityTypeSize>()
            {
                { EntityType.INSET0, new EntityTypeSize(Profile.FLThickness, Profile.Inset0EWUMFL / 1000,
                    Profile.MacroLayerHeight / Profile.Inset0RatioToMacro, Profile.Inset0EWUM / 1000) },
                {EntityType.MICRO_INFILL_P, new EntityTypeSize(Profile.FLThickness, Profile.Inset0EWUMFL / 1000,
                    Profile.MacroLayerHeight / Profile.Inset0RatioToMacro, Profile.Inset0EWUM / 1000) },
                {EntityType.WIPE_TOWER, new EntityTypeSize(Profile.FLThickness, Profile.Inset0EWUMFL / 1000,
                    Profile.MacroLayerHeight / Profile.Inset0RatioToMacro, Profile.Inset0EWUM / 1000) },
                {EntityType.OVERHANG_MICRO_INFILL, new EntityTypeSize(Profile.FLThickness, Profile.Inset0EWUMFL / 1000,
                    Profile.MacroLayerHeight / Profile.Inset0RatioToMacro, Profile.Inset0EWUM / 1000) },
                {EntityType.INSET_XP, new EntityTypeSize(Profile.FLThickness, Profile.InsetXPEWUMFL / 1000,
                    Profile.MacroLayerHeight / Profile.InsetXPRatioToMacro, Profile.InsetXPEWUM / 1000) },
                {EntityType.INFILL_SOLID_P, new EntityTypeSize(Profile.FLThickness, Profile.InfillPSolidEWUMFL / 1000,
                    Profile.MacroLayerHeight / Profile.InfillRatioToMacro, Profile.InfillPSolidEWUM / 1000) },
                { EntityType.OVERHANG_SOLID_INFILL, new EntityTypeSize(Profile.FLThickness, Profile.InfillPSolidEWUMFL / 1000,
                    Profile.MacroLayerHeight / Profile.InfillRatioToMacro, Profile.InfillPSolidEWUM / 1000) },
                { EntityType.INFILL_CELLULAR_P, new EntityTypeSize(Profile.FLThickness, Profile.InfillPCellularEWUM / 1000,
                    Profile.MacroLayerHeight / Profile.InfillRatioToMacro, Profile.InfillPCellularEWUM / 1000) },
                { EntityType.SUPPORT_THICK, new EntityTypeSize(Profile.FLThickness, Profile.SupportEWUMFL / 1000,
                    Profile.MacroLayerHeight / Profile.SupportThickRatioToMacro, Profile.SupportEWUMRegular / 1000) },
                { EntityType.SUPPORT_THIN, new EntityTypeSize(Profile.FLThickness, Profile.SupportEWUMFL / 1000,
                    Profile.MacroLayerHeight / Profile.Inset0RatioToMacro, Profile.SupportEWUMRegular / 1000) },
                { EntityType.SUPPORT_INTERFACE, new EntityTypeSize(Profile.FLThickness, Profile.SupportEWUMFL / 1000,
                    Profile.MacroLayerHeight / Profile.Inset0RatioToMacro, Profile.SupportEWUMInterface / 1000) },
                { EntityType.BRIM, new EntityTypeSize(Profile.FLThickness, Profile.BrimEWUM / 1000,
                    0, 0) },
                { EntityType.SKIRT, new EntityTypeSize(Profile.FLThickness, Profile.SkirtEWUM / 1000,
                    0, 0) },
                { EntityType.INSET_XF, new EntityTypeSize(Profile.FLThickness, Profile.InsetXFEWUM / 1000,
                    Profile.MacroLayerHeight, Profile.InsetXFEWUM / 1000) },
                {EntityType.FIBER_PREPARATION, InsetXFSEM != null ? new EntityTypeSize(InsetXFSEM.Material.PrimingLineHeight, 
                    Profile.InsetXFEWUM / 1000,
                    0, 0) : new EntityTypeSize(0, 0, 0, 0) },
                { EntityType.INFILL_FIBER, new EntityTypeSize(Profile.FLThickness, Profile.InfillFSolidEWUM / 1000,
                    Profile.MacroLayerHeight, Profile.InfillFSolidEWUM / 1000) }
            };
        }

        /// <summary>
        /// Scans the whole list and reports whether any kept entry has the same Slot as the
        /// candidate, compared with ==; it accepts any ISEMTotal, though GetPlasticSEMs passes only
        /// plastic combinations.
        /// </summary>
        private static bool IsSEMinUsedSEMs(ISEMTotal sem, List<SEMPlasticTotal> usedSEMs)
            => usedSEMs.Count(_usedSEM => _usedSEM.Slot == sem.Slot) > 0;

        /// <summary>
        /// The list parameter type selects this overload for the composite merge.
        /// </summary>
        private static bool IsSEMinUsedSEMs(SEMCompositeTotal sem, List<SEMCompositeTotal> usedSEMs)
            => usedSEMs.Count(_usedSEM => _usedSEM.Slot == sem.Slot) > 0;
    }
}
