/*
 * Combines a printer session view with a print profile and a table of per-entity extrusion sizes.
 * Most slot and printer properties forward to the wrapped ISessionPP. The main constructor builds
 * that ISessionPP from a session model, and the two derived constructors that apply a mask or
 * layup rule share it rather than rebuild it. Each constructor creates Profile first and only then
 * fills EntitySizes, because the size table is computed from profile values and the inset fiber
 * slot.
 */
using System.Collections.Generic;
using Cyrinia.Aura.Models;
using Cyrinia.Aura.Models.Entities.PrintData;
using Cyrinia.Aura.Models.Enums;
using Cyrinia.LM.Enums;
using Cyrinia.SettingsDB.Enums;
using Edition = Cyrinia.LM.Enums.Edition;
using EntityType = Cyrinia.SettingsDB.Enums.EntityType;

namespace Cyrinia.SettingsDB.Models
{
    public class SessionSet : ISessionPP
    {
        /// <summary>
        /// Source for every forwarded property. The derived constructors reuse the original set's
        /// instance, so all sets made from one session share it.
        /// </summary>
        private readonly ISessionPP _printerPP;

        public ProfilePP Profile { get; private set; }
        public Edition Edition => _printerPP.Edition;
        public virtual Settings.PrinterSettings Printer => _printerPP.Printer;
        public virtual Settings.PrintSettings.ISEMPPPlastic Inset0Slot => _printerPP.Inset0Slot;
        public virtual Settings.PrintSettings.ISEMPPPlastic InsetPlasticSlot => _printerPP.InsetPlasticSlot;
        public virtual Settings.PrintSettings.ISEMPPPlastic InfillSolidSlot => _printerPP.InfillSolidSlot;
        public virtual Settings.PrintSettings.ISEMPPPlastic InfillPlasticCellularSlot => _printerPP.InfillPlasticCellularSlot;
        public virtual Settings.PrintSettings.ISEMPPPlastic SupportSlot => _printerPP.SupportSlot;
        public virtual Settings.PrintSettings.ISEMPPPlastic InterfaceSupportSlot => _printerPP.InterfaceSupportSlot;
        public virtual Settings.PrintSettings.ISEMPPPlastic BrimSlot => _printerPP.BrimSlot;
        public virtual Settings.PrintSettings.ISEMPPPlastic SkirtSlot => _printerPP.SkirtSlot;
        public virtual Settings.PrintSettings.ISEMPPComposite InsetFiberSlot => _printerPP.InsetFiberSlot;
        public virtual Settings.PrintSettings.ISEMPPComposite InfillFiberSlot => _printerPP.InfillFiberSlot;
        /// <summary>
        /// Reads the printer through the wrapped session rather than through the virtual Printer
        /// property, so a subclass that overrides Printer does not change this value.
        /// </summary>
        public PostprocessorType PPType => _printerPP.Printer.PostprocessorType.Total;

        public virtual List<Settings.PrintSettings.ISEMPPComposite> CurrentSessionCSEMs => _printerPP.CurrentSessionCSEMs;
        public virtual List<Settings.PrintSettings.ISEMPPPlastic> CurrentSessionPSEMs => _printerPP.CurrentSessionPSEMs;

        public Dictionary<EntityType, EntityTypeSize> EntitySizes { get; protected set; }
        /// <summary>
        /// Leaves the wrapped session, Profile and EntitySizes unset; EntitySizes has a protected
        /// setter, so a subclass can fill it itself.
        /// </summary>
        protected SessionSet() { }

        public SessionSet(ISessionModel session, Edition edition)
        {
            _printerPP = new SessionPP(session, edition);

            Profile = new ProfilePP(_printerPP, session.Profile);
            EntitySizes = CreateSessionSizes();
        }
        /// <summary>
        /// Passes this whole set, not just its profile, to ProfilePP together with the mask rule.
        /// </summary>
        public SessionSet(SessionSet set, Settings.MaskRule mask)
        {
            _printerPP = set._printerPP;
            Profile = new ProfilePP(set, mask);
            EntitySizes = CreateSessionSizes();
        }
        public SessionSet(SessionSet set, Settings.LayupRule layupRule)
        {
            _printerPP = set._printerPP;
            Profile = new ProfilePP(set, layupRule);
            EntitySizes = CreateSessionSizes();
        }

        /// <summary>
        /// Builds one EntityTypeSize per entity type from Profile values: first-layer thickness,
        /// first-layer width, layer height and regular width, with most widths divided by 1000.
        /// Layer height is the macro layer height divided by the entity's ratio, so a ratio of 2
        /// halves it. Dictionary.Add throws on a repeated key, so each type must appear only once.
        /// </summary>
        private Dictionary<EntityType, EntityTypeSize> CreateSessionSizes()
        {
            var entityTypes = new Dictionary<EntityType, EntityTypeSize>();

            entityTypes.Add(EntityType.WIPE_TOWER, new EntityTypeSize(Profile.FLThickness, Profile.Inset0EWUMFL / 1000, Profile.MacroLayerHeight / Profile.Inset0RatioToMacro, Profile.Inset0EWUM / 1000));
            entityTypes.Add(EntityType.INFILL_SOLID_P, new EntityTypeSize(Profile.FLThickness, Profile.InfillPSolidEWUMFL / 1000, Profile.MacroLayerHeight / Profile.InfillRatioToMacro, Profile.InfillPSolidEWUM / 1000));
            // Brim and skirt get only first-layer values; their layer height and regular width are
            // 0.
            entityTypes.Add(EntityType.BRIM, new EntityTypeSize(Profile.FLThickness, Profile.BrimEWUM / 1000, 0, 0));
            entityTypes.Add(EntityType.INSET_XP, new EntityTypeSize(Profile.FLThickness, Profile.InsetXPEWUMFL / 1000, Profile.MacroLayerHeight / Profile.InsetXPRatioToMacro, Profile.InsetXPEWUM / 1000));
            entityTypes.Add(EntityType.MICRO_INFILL_P, new EntityTypeSize(Profile.FLThickness, Profile.Inset0EWUMFL / 1000, Profile.MacroLayerHeight / Profile.Inset0RatioToMacro, Profile.Inset0EWUM / 1000));
            entityTypes.Add(EntityType.SUPPORT_THICK, new EntityTypeSize(Profile.FLThickness, Profile.SupportEWUMFL / 1000, Profile.MacroLayerHeight / Profile.SupportThickRatioToMacro, Profile.SupportEWUMRegular / 1000));
            entityTypes.Add(EntityType.INSET0, new EntityTypeSize(Profile.FLThickness, Profile.Inset0EWUMFL / 1000, Profile.MacroLayerHeight / Profile.Inset0RatioToMacro, Profile.Inset0EWUM / 1000));
            entityTypes.Add(EntityType.SKIRT, new EntityTypeSize(Profile.FLThickness, Profile.SkirtEWUM / 1000, 0, 0));
            // Support interface and thin support take their layer height from the inset0 ratio,
            // not from a support ratio.
            entityTypes.Add(EntityType.SUPPORT_INTERFACE, new EntityTypeSize(Profile.FLThickness, Profile.SupportEWUMFL / 1000, Profile.MacroLayerHeight / Profile.Inset0RatioToMacro, Profile.SupportEWUMInterface / 1000));
            entityTypes.Add(EntityType.INFILL_CELLULAR_P, new EntityTypeSize(Profile.FLThickness, Profile.InfillPCellularEWUM / 1000, Profile.MacroLayerHeight / Profile.InfillRatioToMacro, Profile.InfillPCellularEWUM / 1000));
            // The fiber width here is used as read, without the division by 1000, and the layer
            // height is the full macro layer height.
            entityTypes.Add(EntityType.INSET_XF, new EntityTypeSize(Profile.FLThickness, Profile.InsetXFEW, Profile.MacroLayerHeight, Profile.InsetXFEWUM / 1000));
            entityTypes.Add(EntityType.SUPPORT_THIN, new EntityTypeSize(Profile.FLThickness, Profile.SupportEWUMFL / 1000, Profile.MacroLayerHeight / Profile.Inset0RatioToMacro, Profile.SupportEWUMRegular / 1000));
            entityTypes.Add(EntityType.OVERHANG_SOLID_INFILL, new EntityTypeSize(Profile.FLThickness, Profile.InfillPSolidEWUMFL / 1000, Profile.MacroLayerHeight / Profile.InfillRatioToMacro, Profile.InfillPSolidEWUM / 1000));
            entityTypes.Add(EntityType.OVERHANG_MICRO_INFILL, new EntityTypeSize(Profile.FLThickness, Profile.Inset0EWUMFL / 1000, Profile.MacroLayerHeight / Profile.Inset0RatioToMacro, Profile.Inset0EWUM / 1000));

            // FIBER_PREPARATION is added in both branches, so a lookup by that key always finds an
            // entry; without an inset fiber slot every value in it is zero.
            if (InsetFiberSlot != null)
                entityTypes.Add(EntityType.FIBER_PREPARATION, new EntityTypeSize(InsetFiberSlot.Composite.PrimingLineHeight.Total, Profile.InsetXFEW, 0, 0));
            else
                entityTypes.Add(EntityType.FIBER_PREPARATION, new EntityTypeSize(0, 0, 0, 0));

            // Infill fiber uses the same solid fiber width for both the first-layer and the
            // regular width.
            entityTypes.Add(EntityType.INFILL_FIBER, new EntityTypeSize(Profile.FLThickness, Profile.InfillFSolidEW, Profile.MacroLayerHeight, Profile.InfillFSolidEW));
            return entityTypes;
        }
    }
}
