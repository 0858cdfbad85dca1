/*
 * Loads settings into the factory's stores and keeps the shared SessionModel in step with them.
 * RemoveTempProfiles deletes temporary profiles and, while doing so, moves SessionModel.Profile
 * off each profile it removes. SetSessionForJson adds already-deserialized settings grouped by
 * type, builds slot-extruder-material models from them, and assigns the session printer, profile
 * and named role slots. OpenDBProject reads every settings type from a database file and checks
 * each against the edition. Only if no check reports an invalid license does it add the items to
 * the stores, set session data and return the project's entities with license result flags.
 */
using Cyrinia.SettingsDB.Factory;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Cyrinia.SettingsDB.Settings.ProjectSettings;
using Cyrinia.SettingsDB.Stores;
using Aura.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cyrinia.SettingsDB.Enums;
using Unity.Interception.Utilities;

namespace Cyrinia.SettingsDB.StoreManager {
public partial class StoreManager {
    protected virtual void RemoveTempProfiles() {
        // Materialized with ToList so the loop walks a fixed snapshot rather than the store
        // collection that RemoveItemSettings removes from.
        var profiles = _factory.GetSettingStore<ProfileSettings>().Settings
                               .Where(x => x.IsTemp)
                               .ToList();

        // Resolved before any removal so it can serve as the fallback profile once the current one
        // is gone.
        var sessionProfile = GetProfileBySession(_factory.SessionStore.Session);

        // Captured once, because SessionModel.Profile may be reassigned inside the loop and the
        // later check must compare against the profile that was active at the start.
        var currentProfile = SessionModel.Profile;

        foreach (var profile in profiles) {
            // Finds the element that follows this profile in the store's current order, matched by
            // reference. For store order [A, T, B] with T temporary this gives B; if T is last it
            // gives null.
            var nextProfile = _factory.GetSettingStore<ProfileSettings>()
                                      .Settings
                                      .SkipWhile(x => !ReferenceEquals(x, profile)).Skip(1).FirstOrDefault();

            // Moves the active profile to the next one before the removal, so the session does not
            // keep pointing at a deleted profile.
            if (nextProfile is not null && profile.Equals(SessionModel.Profile)) {
                SessionModel.Profile = nextProfile;
            }

            RemoveItemSettings(profile);

            // Runs after the removal and overrides any move made above. If T was active at the
            // start, the session ends on the session store's profile, not on B.
            if (profile.Equals(currentProfile)) {
                SessionModel.Profile = sessionProfile;
            }
        }
    }

    public virtual void SetSessionForJson(IList<IBaseSettings> allSessionSettings, EntitiesSlotIndexes entitiesSlotIndexes) {
        // Plastic and composite materials go through ReplaceSEMMaterial before they are added to
        // their stores.
        var plasticSettings = allSessionSettings
                              .OfType<PlasticSettings>()
                              .ToList();

        ReplaceSEMMaterial(plasticSettings.Cast<IMaterial>()
                                          .ToList());

        plasticSettings.ForEach(AddExistItem);

        var compositeSettingsList = allSessionSettings
                                     .OfType<CompositeSettings>()
                                     .ToList();

        ReplaceSEMMaterial(compositeSettingsList.Cast<IMaterial>()
                                                .ToList());

        compositeSettingsList.ForEach(AddExistItem);

        allSessionSettings
                               .OfType<ExtruderPSettings>()
                               .ToList()
                               .ForEach(AddExistItem);

        allSessionSettings
                               .OfType<ExtruderCSettings>()
                               .ToList()
                               .ForEach(AddExistItem);

        allSessionSettings
                               .OfType<SlotSettings>()
                               .ToList()
                               .ForEach(AddExistItem);

        allSessionSettings
                               .OfType<PMSettings>()
                               .ToList()
                               .ForEach(AddExistItem);

        // SingleOrDefault throws if the list holds more than one PrinterSettings. With none, the
        // result is null and SessionModel.Printer is left as it was.
        var printerSettings = allSessionSettings
                              .SingleOrDefault(x => x is PrinterSettings) is
                                  PrinterSettings settings
                                  ? settings
                                  : null;

        if (printerSettings is not null) {
            AddExistItem(printerSettings);
            SessionModel.Printer = printerSettings;
        }

        var slotExtruderMaterialSettings = allSessionSettings
                                      .OfType<SlotExtruderMaterialSetting>()
                                      .ToList();

        // Slot settings are added earlier in this method, before this loop resolves each link's
        // slot with GetSlotBySEM. Each link is stored, turned into a SEM model and matched against
        // the session role indexes.
        foreach (var slotExtruderMaterialSetting in slotExtruderMaterialSettings) {
            AddExistItem(slotExtruderMaterialSetting);

            var slot = GetSlotBySEM(slotExtruderMaterialSetting);

            var semModel = CreateAndAddSEMModel(slotExtruderMaterialSetting,
                                                slot);

            SetSessionSlots(entitiesSlotIndexes, semModel);
        }

        // Same single-or-none rule as the printer. The profile is assigned last, after all slots
        // are set.
        var profileSettings = allSessionSettings.SingleOrDefault(x => x is ProfileSettings)
                                  as ProfileSettings;

        if (profileSettings is not null) {
            AddExistItem(profileSettings);
            SessionModel.Profile = profileSettings;
        }
    }

    /// <summary>
    /// Compares the model's total slot index with each role index. The checks are independent, so
    /// one model can fill several roles when their indexes are equal. Roles with no match keep
    /// their previous value, and a later model with the same index replaces an earlier one.
    /// </summary>
    protected virtual void SetSessionSlots(EntitiesSlotIndexes entitiesSlotIndexes, ISEMModel semModel) {
        if (semModel.Slot.SlotIndex.Total == entitiesSlotIndexes.Inset0Slot) {
            SessionModel.Inset0Slot = semModel;
        }

        if (semModel.Slot.SlotIndex.Total == entitiesSlotIndexes.BrimSlot) {
            SessionModel.BrimSlot = semModel;
        }

        if (semModel.Slot.SlotIndex.Total == entitiesSlotIndexes.InfillPlasticCellularSlot) {
            SessionModel.InfillPlasticCellularSlot = semModel;
        }

        if (semModel.Slot.SlotIndex.Total == entitiesSlotIndexes.InsetPlasticSlot) {
            SessionModel.InsetPlasticSlot = semModel;
        }

        if (semModel.Slot.SlotIndex.Total == entitiesSlotIndexes.InterfaceSupportSlot) {
            SessionModel.InterfaceSupportSlot = semModel;
        }

        if (semModel.Slot.SlotIndex.Total == entitiesSlotIndexes.SkirtSlot) {
            SessionModel.SkirtSlot = semModel;
        }

        if (semModel.Slot.SlotIndex.Total == entitiesSlotIndexes.SupportSlot) {
            SessionModel.SupportSlot = semModel;
        }

        if (semModel.Slot.SlotIndex.Total == entitiesSlotIndexes.InfillSolidSlot) {
            SessionModel.InfillSolidSlot = semModel;
        }

        if (semModel.Slot.SlotIndex.Total == entitiesSlotIndexes.InfillFiberSlot) {
            SessionModel.InfillFiberSlot = semModel;
        }

        if (semModel.Slot.SlotIndex.Total == entitiesSlotIndexes.InsetFiberSlot) {
            SessionModel.InsetFiberSlot = semModel;
        }
    }

    public virtual (IList<EntityWithLayupData>, LicenseErrorCode)
        OpenDBProject(string path,
                      LM.Enums.EditionPackage editionPackage,
                      bool isPremium) {
        try {
            // Flags from every settings type are OR-ed together here, so a problem found in any
            // single type survives to the final decision.
            var problems = ProjectLicenseCheckResultFlags.OK;

            const string exceptionMessage = "Db format is outdated";

            // A failed migration check throws. The catch below wraps it, so callers only see it
            // inside the "Problems in opening project" message.
            if (!_initialDataBaseWrapper.CheckMigration(path)) {
                throw new Exception(exceptionMessage);
            }

            var printerSettings = LoadTempItems<PrinterSettings>(path);

            // CheckTempItems also receives the flags gathered so far. Its result is OR-ed in, so
            // flags are only ever added and never cleared.
            problems |= CheckTempItems(printerSettings,
                                       editionPackage,
                                       problems);

            var extruderCSettings = LoadTempItems<ExtruderCSettings>(path);

            problems |= CheckTempItems(extruderCSettings,
                                       editionPackage,
                                       problems);

            var extruderPSettings = LoadTempItems<ExtruderPSettings>(path);

            problems |= CheckTempItems(extruderPSettings,
                                       editionPackage,
                                       problems);

            var slotSettings = LoadTempItems<SlotSettings>(path);

            problems |= CheckTempItems(slotSettings,
                                       editionPackage,
                                       problems);

            var profileSettings = LoadTempItems<ProfileSettings>(path);

            problems |= CheckTempItems(profileSettings,
                                       editionPackage,
                                       problems);

            var compositeSettings = LoadTempItems<CompositeSettings>(path);

            problems |= CheckTempItems(compositeSettings,
                                       editionPackage,
                                       problems);

            var plasticSettings = LoadTempItems<PlasticSettings>(path);

            problems |= CheckTempItems(plasticSettings,
                                       editionPackage,
                                       problems);

            var slotExtruderMaterialSettings =
                    LoadTempItems<SlotExtruderMaterialSetting>(path);

            problems |= CheckTempItems(slotExtruderMaterialSettings,
                                       editionPackage,
                                       problems);

            var pmSettings = LoadTempItems<PMSettings>(path);

            problems |= CheckTempItems(pmSettings,
                                       editionPackage,
                                       problems);

            // Returns before anything is added to the stores, so an invalid license leaves the
            // stores and the session untouched. The entity list is null in this case.
            if (problems.HasFlag(ProjectLicenseCheckResultFlags.INVALID_LICENSE)) {
                return (null, LicenseErrorCode.INVALID_LICENSE);
            }

            AddTempItems(printerSettings);
            AddTempItems(extruderCSettings);
            AddTempItems(extruderPSettings);
            AddTempItems(slotSettings);
            AddTempItems(profileSettings);
            AddTempItems(compositeSettings);
            AddTempItems(plasticSettings);
            AddTempItems(slotExtruderMaterialSettings);
            AddTempItems(pmSettings);

            // Called only after all loaded items are in the stores.
            SetSessionData(path, SessionModel);

            var entitiesWithLayaupData = GetEntityWithLayupDatas(path);

            // For non-premium users the masks flag is set if any entity has rules. Then the rules
            // of every entity are cleared, whether or not the flag was set.
            if (!isPremium) {
                if (entitiesWithLayaupData.Any(x => x.MaskRules.Count > 0)) {
                    problems |= ProjectLicenseCheckResultFlags.DISABLED_MASKS;
                }

                entitiesWithLayaupData.ForEach(x => x.MaskRules.Clear());
            }

            // Turns project flags into the returned code. For example, if both DISABLED_MASKS and
            // RESET_TO_BASE are set, the result carries both values; INVALID_LICENSE never reaches
            // this point.
            var result = LicenseErrorCode.OK;

            if (problems.HasFlag(ProjectLicenseCheckResultFlags.DISABLED_MASKS)) {
                result |= LicenseErrorCode.DISABLED_MASKS;
            }

            if (problems.HasFlag(ProjectLicenseCheckResultFlags.RESET_TO_BASE)) {
                result |= LicenseErrorCode.RESET_TO_BASE;
            }

            return (entitiesWithLayaupData, result);
        }
        catch (Exception e) {
            var builder = new StringBuilder();

            builder.Append("Problems in opening project");
            builder.AppendLine(e.Message);
            builder.AppendLine(e.StackTrace);

            throw new Exception(builder.ToString());
        }
    }
}
}
