/*
 * Keeps the in-memory settings stores in line with a licensed edition package.
 * UpdateSettingsByLicense loads every stored item from the database. It adds the items whose
 * package shares a flag with the edition and whose GUID is not yet in memory, together with the
 * items that depend on them. It then calls ClearBadLicense to drop in-memory items whose package
 * differs from the edition, dependents first. All store access goes through the shared _factory,
 * so both methods act on the same store instances, while CheckItemsLicense grades a list of items
 * against an edition.
 */
using System.Collections.Generic;
using System.Linq;
using Cyrinia.LM.Enums;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Cyrinia.SettingsDB.Stores;

namespace Cyrinia.SettingsDB.StoreManager
{
    public partial class StoreManager
    {
        /// <summary>
        /// Removes from memory, through RemoveWithoutDB, every profile, plastic, composite and
        /// printer whose EditionPackage is not exactly goodEditionPackage, along with the PM
        /// settings, slots, slot materials and extruders tied to it. Matching here uses exact
        /// equality, unlike the flag overlap in GetSettingsByLicense, so with an edition of A an
        /// item flagged A|B is removed.
        /// </summary>
        protected virtual void ClearBadLicense(EditionPackage goodEditionPackage)
        {
            // An edition carrying the PROSUMER flag keeps everything, so nothing is removed.
            if (goodEditionPackage.HasFlag(EditionPackage.PROSUMER))
            {
                return;
            }

            ISettingsStore<ProfileSettings> profileSettingsStore =
                _factory.GetSettingStore<ProfileSettings>();
            ISettingsStore<PlasticSettings> plasticSettingsStore =
                _factory.GetSettingStore<PlasticSettings>();
            ISettingsStore<PMSettings> pmSettingsStore =
                _factory.GetSettingStore<PMSettings>();
            ISettingsStore<CompositeSettings> compositeSettingsStore =
                _factory.GetSettingStore<CompositeSettings>();
            ISettingsStore<PrinterSettings> printerSettingsStore =
                _factory.GetSettingStore<PrinterSettings>();

            // ToList takes a snapshot so that the removals below do not alter the sequence being
            // iterated.
            List<ProfileSettings> profiles = profileSettingsStore.Settings
                .Where(x => x.EditionPackage != goodEditionPackage)
                .ToList();

            // Each profile's PM settings are removed before the profile itself, and the same
            // child-then-parent order repeats for plastics, composites and printers.
            foreach (ProfileSettings profile in profiles)
            {
                IEnumerable<PMSettings> pms = GetPMSettings(profile);
                pms.ToList().ForEach(_factory.GetSettingStore<PMSettings>().RemoveWithoutDB);
            }

            profiles.ForEach(_factory.GetSettingStore<ProfileSettings>().RemoveWithoutDB);

            List<PlasticSettings> plastics = plasticSettingsStore.Settings
                .Where(x => x.EditionPackage != goodEditionPackage)
                .ToList();

            foreach (PlasticSettings act in plastics)
            {
                IEnumerable<PMSettings> pms = GetPMSettings(act);
                pms.ToList().ForEach(pmSettingsStore.RemoveWithoutDB);
            }

            plastics.ForEach(_factory.GetSettingStore<PlasticSettings>().RemoveWithoutDB);

            List<CompositeSettings> compositesettingss = compositeSettingsStore.Settings
                .Where(x => x.EditionPackage != goodEditionPackage)
                .ToList();

            foreach (CompositeSettings composite in compositesettingss)
            {
                IEnumerable<PMSettings> pms = GetPMSettings(composite);
                pms.ToList().ForEach(pmSettingsStore.RemoveWithoutDB);
            }

            compositesettingss.ForEach(_factory.GetSettingStore<CompositeSettings>().RemoveWithoutDB);

            List<PrinterSettings> printerSettingses = printerSettingsStore.Settings
                .Where(x => x.EditionPackage != goodEditionPackage)
                .ToList();

            foreach (PrinterSettings printerSettings in printerSettingses)
            {
                // Each tuple pairs a slot material setting with its slot, and both halves are
                // removed from their own stores.
                List<(SlotExtruderMaterialSetting sem, SlotSettings ss)> slots =
                    GetSEMsForPrinter(printerSettings).ToList();
                slots.ForEach(x =>
                {
                    _factory.GetSettingStore<SlotExtruderMaterialSetting>().RemoveWithoutDB(x.sem);
                    _factory.GetSettingStore<SlotSettings>().RemoveWithoutDB(x.ss);
                });

                GetExtrudersPByPrinter(printerSettings).ToList()
                    .ForEach(_factory.GetSettingStore<ExtruderPSettings>().RemoveWithoutDB);

                GetExtrudersCByPrinter(printerSettings).ToList()
                    .ForEach(_factory.GetSettingStore<ExtruderCSettings>().RemoveWithoutDB);
            }

            // Printers go last, after the slots and extruders found through them have been
            // removed.
            printerSettingses.ForEach(printerSettingsStore.RemoveWithoutDB);
        }

        /// <summary>
        ///     Adds the stored settings that the edition package allows and removes the ones it does not.
        /// </summary>
        public virtual void UpdateSettingsByLicense(EditionPackage editionPackage)
        {
            ISettingsStore<ProfileSettings> profileSettingsStore =
                _factory.GetSettingStore<ProfileSettings>();
            ISettingsStore<PlasticSettings> plasticSettingsStore =
                _factory.GetSettingStore<PlasticSettings>();
            ISettingsStore<PMSettings> pmSettingsStore =
                _factory.GetSettingStore<PMSettings>();
            ISettingsStore<CompositeSettings> compositeSettingsStore =
                _factory.GetSettingStore<CompositeSettings>();
            ISettingsStore<PrinterSettings> printerSettingsStore =
                _factory.GetSettingStore<PrinterSettings>();
            ISettingsStore<SlotExtruderMaterialSetting> semSettingsStore =
                _factory.GetSettingStore<SlotExtruderMaterialSetting>();
            ISettingsStore<SlotSettings> slotSettingsStore =
                _factory.GetSettingStore<SlotSettings>();
            ISettingsStore<ExtruderPSettings> extruderPSettingsStore =
                _factory.GetSettingStore<ExtruderPSettings>();
            ISettingsStore<ExtruderCSettings> extruderCSettingsStore =
                _factory.GetSettingStore<ExtruderCSettings>();

            // Candidates come from the database and are kept only if their package shares a flag
            // with the edition. The old list is the in-memory snapshot, and a candidate is added
            // only when its GUID is absent from it, so a repeated call does not add the same item
            // twice.
            IList<PlasticSettings> newPlasticSettingsList =
                GetSettingsByLicense(editionPackage, plasticSettingsStore.GetAllFromDb());
            List<PlasticSettings> oldPlasticSettingsList =
                plasticSettingsStore.Settings.ToList();
            newPlasticSettingsList
                .Where(x => !oldPlasticSettingsList
                    .Exists(
                        o => o.GUID == x.GUID))
                .ToList()
                .ForEach(plasticSettingsStore.AddToSettings);

            IList<CompositeSettings> newCompositeSettingsList =
                GetSettingsByLicense(editionPackage, compositeSettingsStore.GetAllFromDb());
            List<CompositeSettings> oldCompositeSettingsList =
                compositeSettingsStore.Settings.ToList();
            newCompositeSettingsList
                .Where(x => !oldCompositeSettingsList
                    .Exists(
                        o => o.GUID == x.GUID))
                .ToList()
                .ForEach(compositeSettingsStore.AddToSettings);

            IList<ProfileSettings> newProfileSettingsList =
                GetSettingsByLicense(editionPackage, profileSettingsStore.GetAllFromDb());
            List<ProfileSettings> oldProfileSettingsList =
                profileSettingsStore.Settings.ToList();

            List<ProfileSettings> addableProfile = newProfileSettingsList
                .Where(x => !oldProfileSettingsList
                    .Exists(
                        o => o.GUID == x.GUID))
                .ToList();
            // PM settings are not license-filtered themselves; they come in only as children of a
            // profile that is being added, matched by ProfileGuid.
            IList<PMSettings> newPmSettingsList =
                pmSettingsStore.GetAllFromDb();
            foreach (ProfileSettings profileSetting in addableProfile)
            {
                IEnumerable<PMSettings> _applyPms = newPmSettingsList
                    .Where(x => x.ProfileGuid == profileSetting.GUID);

                _applyPms
                    .ToList()
                    .ForEach(pmSettingsStore.AddToSettings);
            }

            // Profiles are added after their PM settings, which matches the child-first order used
            // when removing.
            addableProfile.ForEach(profileSettingsStore.AddToSettings);

            IList<PrinterSettings> newPrinterSettingsList =
                GetSettingsByLicense(editionPackage, printerSettingsStore.GetAllFromDb());
            List<PrinterSettings> oldPrinterSettingsList =
                printerSettingsStore.Settings.ToList();

            List<PrinterSettings> addablePrinter = newPrinterSettingsList
                .Where(x => !oldPrinterSettingsList
                    .Exists(
                        o => o.GUID == x.GUID))
                .ToList();

            IList<ExtruderPSettings> newEPSettingsList =
                extruderPSettingsStore.GetAllFromDb();
            IList<ExtruderCSettings> newECSettingsList =
                extruderCSettingsStore.GetAllFromDb();
            IList<SlotSettings> newSlotSettingsList =
                slotSettingsStore.GetAllFromDb();
            IList<SlotExtruderMaterialSetting> newSemSettingsList =
                semSettingsStore.GetAllFromDb();

            foreach (PrinterSettings printer in addablePrinter)
            {
                // This gathers every stored extruder not yet in memory, not just the ones for this
                // printer. The predicate reads extruderPSettingsStore.Settings afresh on each
                // check, so once the first printer's pass has added them, later passes find
                // nothing new, provided AddToSettings makes them visible in Settings.
                IList<ExtruderPSettings> _extpaddable = newEPSettingsList
                   .Where(x => !extruderPSettingsStore.Settings.ToList()
                       .Exists(
                           o => o.GUID == x.GUID))
                   .ToList();
                _extpaddable.ToList().ForEach(extruderPSettingsStore.AddToSettings);

                IList<ExtruderCSettings> _extcaddable = newECSettingsList
                   .Where(x => !extruderCSettingsStore.Settings.ToList()
                       .Exists(
                           o => o.GUID == x.GUID))
                   .ToList();
                _extcaddable.ToList().ForEach(extruderCSettingsStore.AddToSettings);

                // Slots belong to a printer through ParentGUID, and slot material settings belong
                // to a slot through PrinterSlotGuid, so this walks from printer to slot to
                // material.
                List<SlotSettings> slots = newSlotSettingsList
                    .Where(x => x.ParentGUID == printer.GUID)
                    .ToList();
                slots.ForEach(slotSettingsStore.AddToSettings);

                foreach (SlotSettings? ss in slots.ToList())
                {
                    IList<SlotExtruderMaterialSetting>? sems = newSemSettingsList
                        .Where(x => x.PrinterSlotGuid == ss.GUID)
                        .ToList();
                    sems.ToList().ForEach(semSettingsStore.AddToSettings);
                }
            }

            addablePrinter.ForEach(printerSettingsStore.AddToSettings);
            // Runs after all additions, so anything in memory whose package is not exactly this
            // edition, including items just added, is dropped again unless the edition has
            // PROSUMER.
            ClearBadLicense(editionPackage);
        }

        protected virtual IList<T> GetSettingsByLicense<T>(EditionPackage editionPackage,
            IList<T> settings)
            where T : ILicensedSettings
        {
            // Keeps items by bitwise overlap: with an edition of A|B, an item flagged B is kept
            // and one flagged C is not, and an item with no flags is never kept.
            return settings.Where(x => (x.EditionPackage & editionPackage) != 0)
                .ToList();
        }

        /// <summary>
        /// Returns INVALID_LICENSE at the first licensed item whose package shares no flag with the
        /// edition, without looking at the rest. Otherwise it returns RESET_TO_BASE if any
        /// updatable item reports a downgrade, and OK if none does. An empty list gives OK.
        /// </summary>
        protected virtual ProjectLicenseCheckResultFlags CheckItemsLicense<T>(
            IList<T> items, EditionPackage editionPackage) where T : IBaseSettings
        {
            bool resetFlag = false;
            foreach (T item in items)
            {
                if (item is ILicensedSettings licenced)
                {
                    if ((licenced.EditionPackage & editionPackage) == 0)
                    {
                        return ProjectLicenseCheckResultFlags.INVALID_LICENSE;
                    }
                }

                if (item is IBaseSettingsUpdate baseItems)
                {
                    // The non-short-circuit |= calls CheckDowngradeSettings on every updatable
                    // item even after one has returned true, so any effect that call has applies
                    // to all of them.
                    resetFlag |= baseItems.CheckDowngradeSettings();
                }
            }

            if (resetFlag)
            {
                return ProjectLicenseCheckResultFlags.RESET_TO_BASE;
            }

            return ProjectLicenseCheckResultFlags.OK;
        }

        public virtual PMSettings? GetPMSettings(ProfileSettings profileSettings,
            IMaterial material)
        {
            // SingleOrDefault yields null when no PM setting joins this profile and material, and
            // throws InvalidOperationException when more than one does.
            return _factory.GetSettingStore<PMSettings>()
                .Settings.SingleOrDefault(x => x.ProfileGuid == profileSettings.GUID
                    && x.GetMaterialGuid() == material.GUID);
        }
    }
}
