/*
 * Resolves conflicts and clears for incoming settings before they are stored, with one overload
 * for printers and their extruders, slots and materials, one for profiles and their PM settings,
 * and a generic one for temp models. In each, a FILL_OLD_FROM_NEW conflict reads the stored item
 * by the incoming GUID and applies the incoming values onto it. An OVERRIDE conflict clones the
 * incoming item and passes the clone to LowAP. Conflicts are handled before clears within each
 * call, and children are found by matching their parent link to the incoming item's GUID.
 */
using Cyrinia.Aura.Util.Extensions;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Factory;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Cyrinia.SettingsDB.Stores;
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Interception.Utilities;

namespace Cyrinia.SettingsDB.StoreManager
{
    public partial class StoreManager
    {
        /// <summary>
        /// Printer overload: children of a printer are picked out of the given lists by ParentGUID,
        /// so the lists may hold children of many printers at once.
        /// </summary>
        protected virtual void ProcessConflictsAndClears(Dictionary<PrinterSettings, ConflictMode> conflicts, IReadOnlyCollection<PrinterSettings> clears,
            IList<ExtruderCSettings> extrudersC, IList<ExtruderPSettings> extrudersP, IList<SlotSettings> slots,
            IList<SlotExtruderMaterialSetting> sems)
        {
            if (conflicts.TrueAny())
            {
                foreach (var pair in conflicts)
                {
                    switch (pair.Value)
                    {
                        case ConflictMode.FILL_OLD_FROM_NEW:
                            // The stored printer is looked up by the incoming printer's GUID; the
                            // incoming object itself is then applied onto it.
                            PrinterSettings oldSettings = _factory.GetSettingStore<PrinterSettings>().Read(pair.Key.GUID, false);
                            ApplySettingsUpdate<PrinterSettings>(oldSettings, pair.Key);
                            // Slots and both extruder kinds of the incoming printer are updated
                            // after the printer itself.
                            this.UpdateChildren<SlotSettings, PrinterSettings>(slots, pair.Key);
                            this.UpdateChildren<ExtruderCSettings, PrinterSettings>(extrudersC, pair.Key);
                            this.UpdateChildren<ExtruderPSettings, PrinterSettings>(extrudersP, pair.Key);
                            break;
                        case ConflictMode.OVERRIDE:
                            // The clone goes to LowAP, but the extruders and slots below are still
                            // selected by the incoming printer's GUID and passed to LowAP as they
                            // are, not cloned.
                            PrinterSettings cloned = _factory.GetSettingStore<PrinterSettings>().Clone(pair.Key, true);
                            this.LowAP<PrinterSettings>(cloned);
                            foreach (ExtruderCSettings extruderC in extrudersC.Where(s => s.ParentGUID.Equals(pair.Key.GUID)))
                                this.LowAP<ExtruderCSettings>(extruderC);
                            foreach (ExtruderPSettings extruderP in extrudersP.Where(s => s.ParentGUID.Equals(pair.Key.GUID)))
                                this.LowAP<ExtruderPSettings>(extruderP);
                            foreach (SlotSettings slot in slots.Where(s => s.ParentGUID.Equals(pair.Key.GUID)))
                                this.LowAP<SlotSettings>(slot);
                            break;
                    }
                }
            }
            if (clears.TrueAny())
            {
                foreach (PrinterSettings clear in clears)
                {
                    this.AddExistItem<PrinterSettings>(clear);
                    // Materialized once so the three passes over this printer's slots work on the
                    // same set.
                    List<SlotSettings> clearSlots = slots.Where(s => s.ParentGUID.Equals(clear.GUID)).ToList();
                    clearSlots.ForEach(new Action<SlotSettings>(this.AddExistItem<SlotSettings>));
                    // CreateSemForSlot runs right after the slots go through AddExistItem, and
                    // each call gets the shared sems list.
                    clearSlots.ForEach(slot => this.CreateSemForSlot(slot, sems));
                    extrudersC.Where(s => s.ParentGUID.Equals(clear.GUID)).ForEach(new Action<ExtruderCSettings>(this.AddExistItem<ExtruderCSettings>));
                    extrudersP.Where(s => s.ParentGUID.Equals(clear.GUID)).ForEach(new Action<ExtruderPSettings>(this.AddExistItem<ExtruderPSettings>));
                    // Material cloning comes last, after the printer, its slots and both extruder
                    // kinds have gone through AddExistItem.
                    clearSlots.ForEach(slot => this.CloneSlotMaterials(slot, sems));
                }
            }
        }

        /// <summary>
        /// Profile overload: PM settings link to their profile through ProfileGuid rather than
        /// ParentGUID.
        /// </summary>
        protected virtual void ProcessConflictsAndClears(Dictionary<ProfileSettings, ConflictMode> conflicts, IReadOnlyCollection<ProfileSettings> clears,
            IList<PMSettings> pmSettingses)
        {
            if (conflicts.TrueAny())
                foreach (var pair in conflicts)
                {
                    switch (pair.Value)
                    {
                        case ConflictMode.FILL_OLD_FROM_NEW:
                            ProfileSettings oldSettings = _factory.GetSettingStore<ProfileSettings>().Read(pair.Key.GUID, false);
                            ApplySettingsUpdate<ProfileSettings>(oldSettings, pair.Key);
                            // The key selector is passed because PM settings are matched on
                            // ProfileGuid, e.g. a PM whose ProfileGuid equals the incoming
                            // profile's GUID is updated.
                            this.UpdateChildren<PMSettings, ProfileSettings>(pmSettingses, s => s.ProfileGuid, pair.Key);
                            break;
                        case ConflictMode.OVERRIDE:
                            ProfileSettings cloned = _factory.GetSettingStore<ProfileSettings>().Clone(pair.Key, true);
                            this.LowAP<ProfileSettings>(cloned);
                            // Lazily filtered, so the PM list is scanned when ForEach enumerates
                            // it on the next step.
                            IEnumerable<PMSettings> profilePMs = pmSettingses.Where(s => s.ProfileGuid.Equals(pair.Key.GUID));


                            profilePMs.ForEach(new Action<PMSettings>(this.LowAP<PMSettings>));

                            break;
                        default:
                            break;
                    }

                }
            if (clears.TrueAny())
                foreach (ProfileSettings clear in clears)
                {
                    // The profile goes through AddExistItem before its PM settings.
                    this.AddExistItem<ProfileSettings>(clear);

                    pmSettingses.Where(s => s.ProfileGuid.Equals(clear.GUID)).ToList()
                        .ForEach(new Action<PMSettings>(this.AddExistItem<PMSettings>));
                }
        }

        /// <summary>
        /// Generic overload for temp models: it works only on the items themselves, with no child
        /// lists.
        /// </summary>
        protected virtual void ProcessConflictsAndClearsForTemp<TModel>(Dictionary<TModel, ConflictMode> conflicts, IEnumerable<TModel> clears)
            where TModel : class, IBaseSettings
        {
            // The store is fetched once and used both for conflict reads and for writing cleared
            // items.
            var Store = _factory.GetSettingStore<TModel>();
            if (conflicts.TrueAny())
                foreach (var pair in conflicts)
                {
                    switch (pair.Value)
                    {
                        case ConflictMode.FILL_OLD_FROM_NEW:
                            TModel oldSettings = Store.Read(pair.Key.GUID, false);
                            ApplySettingsUpdate<TModel>(oldSettings, pair.Key);
                            break;
                        case ConflictMode.OVERRIDE:
                            // Cloning goes through CloneItemSettings with both flags set, instead
                            // of the store's Clone followed by LowAP as in the typed overloads.
                            TModel cloned = this.CloneItemSettings<TModel>(pair.Key, true, true);

                            break;
                        default:
                            break;
                    }
                }
            // Unlike the other overloads, clears is enumerated here without a TrueAny check.
            foreach (TModel clear in clears)
            {
                // LowAP runs before WriteToDB, so the write follows LowAP's handling of the item.
                this.LowAP<TModel>(clear);
                Store.WriteToDB(clear);
            }
        }
    }
}
