/*
 * Copies settings between pairs of records that share a GUID, one flagged IsTemp and one not, by
 * passing matched pairs to the settings store's Clone. Printer sync gathers a printer and its
 * extruder C, extruder P and slot children from each side. Profile sync gathers a profile and its
 * PM settings, and the generic sync takes any IBaseSettings type by GUID list. Every sync path
 * ends in UpdateTempToNewAP, which joins two lists on GUID and clones the element taken from its
 * first list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.SettingsDB.Factory;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Cyrinia.SettingsDB.Settings.ProjectSettings;
using Cyrinia.SettingsDB.Stores;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.ValueGeneric;

namespace Cyrinia.SettingsDB.StoreManager
{
    public partial class StoreManager
    {
        /// <summary>
        /// Single throws unless exactly one non-temp printer and exactly one temp printer carry
        /// each GUID. Children are read with the flag false for the non-temp printer and true for
        /// the temp one.
        /// </summary>
        private void SyncPrinterSettings(List<Guid> printers)
        {
            foreach (var printerGuid in printers)
            {
                var currentPrinter = _factory.GetSettingStore<PrinterSettings>().Settings.Single(x=>x.GUID == printerGuid && !x.IsTemp);
                var currentPrinterExs = _factory.GetSettingStore<ExtruderCSettings>().ReadByParent(currentPrinter.GUID, false).ToList();
                var currentPrinterExps = _factory.GetSettingStore<ExtruderPSettings>().ReadByParent(currentPrinter.GUID, false).ToList();
                var currentPrinterSlots = _factory.GetSettingStore<SlotSettings>().ReadByParent(currentPrinter.GUID, false).ToList();
                var tempPrinter = _factory.GetSettingStore<PrinterSettings>().Settings.Single(x=>x.GUID == printerGuid && x.IsTemp);
                var tempPrinterExs = _factory.GetSettingStore<ExtruderCSettings>().ReadByParent(tempPrinter.GUID, true).ToList();
                var tempPrinterExps = _factory.GetSettingStore<ExtruderPSettings>().ReadByParent(tempPrinter.GUID, true).ToList();
                var tempPrinterSlots = _factory.GetSettingStore<SlotSettings>().ReadByParent(tempPrinter.GUID, true).ToList();
                // The non-temp lists go in as the first argument, so those items are the ones
                // cloned. Slots, extruder P and extruder C children are handled before the printer
                // itself.
                UpdateTempToNewAP(currentPrinterSlots, tempPrinterSlots);
                UpdateTempToNewAP(currentPrinterExps, tempPrinterExps);
                UpdateTempToNewAP(currentPrinterExs, tempPrinterExs);
                UpdateTempToNewAP(new List<PrinterSettings>() { currentPrinter }, new List<PrinterSettings>() { tempPrinter });
            }
        }

        /// <summary>
        /// PM settings are matched by ProfileGuid across the whole store rather than read by
        /// parent. The profile lookups throw if either the temp or the non-temp profile is missing
        /// or duplicated.
        /// </summary>
        private void SyncProfileSettings(List<Guid> profiles)
        {
            foreach (var profileGuid in profiles)
            {
                var currentProfilePMs = _factory
                        .GetSettingStore<PMSettings>()
                        .ReadAll()
                        .Where(x => x.ProfileGuid == profileGuid && !x.IsTemp)
                        .ToList();
                var tempProfile = _factory.GetSettingStore<ProfileSettings>().Settings.Single(x => x.GUID == profileGuid && x.IsTemp);
                var currentProfile = _factory.GetSettingStore<ProfileSettings>().Settings.Single(x => x.GUID == profileGuid && !x.IsTemp);
                var tempProfilePMs = _factory
                    .GetSettingStore<PMSettings>()
                    .ReadAll()
                    .Where(x => x.ProfileGuid == profileGuid && x.IsTemp)
                    .ToList();
                UpdateTempToNewAP(currentProfilePMs, tempProfilePMs);
                UpdateTempToNewAP(new List<ProfileSettings>() { tempProfile }, new List<ProfileSettings>() { currentProfile });
            }
        }



        /// <summary>
        /// Filters the store's full Settings twice, by GUID membership and by IsTemp. A GUID
        /// present on only one side forms no pair and is skipped by the join.
        /// </summary>
        private void SyncBaseSettings<T>(List<Guid> guids) where T : class,IBaseSettings
        {
            var tempSettings = _factory.GetSettingStore<T>().Settings.Where(x => guids.Contains(x.GUID) && x.IsTemp).ToList();
            var realSettings = _factory.GetSettingStore<T>().Settings.Where(x => guids.Contains(x.GUID) && !x.IsTemp).ToList();
            this.UpdateTempToNewAP<T>(realSettings, tempSettings); 
        }

        /// <summary>
        /// The inner join on GUID yields one pair per matching combination. With currents {A, B}
        /// and news {B, C}, only B pairs, and the news copy of B is cloned once. Duplicate GUIDs on
        /// either side multiply the clones.
        /// </summary>
        public virtual void UpdateTempToNewAP<T>(List<T> news, List<T> currents) where T : class, IBaseSettings
        {
            ISettingsStore<T> store = _factory.GetSettingStore<T>();
            var newAPs = currents.Join(news, x => x.GUID, y => y.GUID, (x, y) => new { Current = x, New = y }).ToList();
            newAPs.ForEach(y =>
            {
                store.Clone(y.New, false);
            });
        }
        
        /// <summary>
        /// Appends the literal marker to the value's Total, then calls FixChanges. The two methods
        /// below have the same body and differ only in the constraint on T.
        /// </summary>
        internal static void AddSettingTotal<T>(Cyrinia.SettingsDB.ValueGeneric.Value<string> e) where T : class, Cyrinia.SettingsDB.Settings.IBaseSettings
        {
            e.Total += "removed";
            e.FixChanges();
        }
    
        internal static void AddBaseSettingTotal<T>(Cyrinia.SettingsDB.ValueGeneric.Value<string> e) where T : class, Cyrinia.SettingsDB.Settings.IBaseSettings
        {
            e.Total += "removed";
            e.FixChanges();
        }
    
        internal static void AddParentSettingTotal<T>(Cyrinia.SettingsDB.ValueGeneric.Value<string> e) where T : class, Cyrinia.SettingsDB.Settings.IBaseSettingsWithParent
        {
            e.Total += "removed";
            e.FixChanges();
        }

        /// <summary>
        /// Forwards to GetSEMsForSlot. The helpers below also forward: RemoveSlotSem to
        /// RemoveItemSettings, and RemoveRelatedMaterialSlot to RemoveMaterialFromSEMs.
        /// </summary>
        private IEnumerable<SlotExtruderMaterialSetting> ListSlotSems(SlotSettings slotSettings)
        {
            return GetSEMsForSlot(slotSettings);
        }

        private void RemoveSlotSem<T>(SlotExtruderMaterialSetting value)
            where T : class, IBaseSettings
        {
            RemoveItemSettings(value);
        }

        /// <summary>
        /// Clones through the PM store with the same false flag that UpdateTempToNewAP passes.
        /// </summary>
        private void ClonePmSettings(PMSettings data)
        {
            _factory.GetSettingStore<PMSettings>().Clone(data, false);
        }

        private void RemoveRelatedMaterialSlot(IMaterial matSen)
        {
            RemoveMaterialFromSEMs(matSen);
        }
    }
}
