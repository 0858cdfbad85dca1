/*
 * Merges settings imported from a file into the factory's setting stores and compares temporary
 * copies of settings against their non-temporary counterparts. The import methods read a file
 * through the factory's ExportImportHelper. They add imported entries that have no stored match
 * and fill stored entries from imported ones with the same GUID. For types implementing
 * IBelmetoApproved, SyncAP clears the approval flag on stored entries the import does not list.
 * The temp check works per store. It collects GUIDs present as both a temp and a non-temp entry
 * and reports those whose temp version is higher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Util.Extensions;
using Cyrinia.SettingsDB.Factory;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Cyrinia.SettingsDB.Stores;
using Unity.Interception.Utilities;

namespace Cyrinia.SettingsDB.StoreManager;

public partial class StoreManager
{
    /// <summary>
    /// Each imported profile's PMSettings are merged before the profiles themselves. Non-temp
    /// profiles missing from the import go to LowAP. The final merge only sees approved current
    /// profiles, so only those can be removed from the store.
    /// </summary>
    protected virtual void UpdateToNewProfiles(string path)
    {
        var profileStore = _factory.GetSettingStore<ProfileSettings>();

        var importedProfiles = _factory.ExportImportHelper.Import<ProfileSettings>(path).ToList();

        SetAPForUnlistedSettings(profileStore, importedProfiles);

        var importedApData = _factory.ExportImportHelper.Import<PMSettings>(path);

        // Groups whose ProfileGuid matches no imported profile get a null Profile, so the loop
        // below never picks them up.
        var importedApProfilesGrouped = importedApData.GroupBy(ap => ap.ProfileGuid, (guid, settingsPm) => new
        {
            Profile = importedProfiles.FirstOrDefault(p => p.GUID == guid),
            AP = settingsPm
        }).ToList();

        var currentProfiles = profileStore.ReadAll().Where(p => !p.IsTemp).ToList();

        var absentProfiles = currentProfiles.Except(importedProfiles, p => p.GUID, p => p.GUID).ToList();

        absentProfiles.ForEach(LowAP);

        currentProfiles = currentProfiles.Where(p => p.IsBelmetoApproved.Total).ToList();

        foreach (var tempProfile in importedProfiles)
        {
            // This is a reference comparison, which works because Profile was taken from
            // importedProfiles itself. Group keys are distinct GUIDs, so at most one group matches
            // each profile.
            var apProfile = importedApProfilesGrouped.SingleOrDefault(ap => ap.Profile == tempProfile);

            // A profile with no imported PMSettings gets an empty list, so UpdateToNew removes all
            // its stored PMSettings.
            var apList = apProfile != null ? apProfile.AP.ToList() : new List<PMSettings>();

            var currentAp = _factory.GetSettingStore<PMSettings>().ReadAll().Where(ap => ap.ProfileGuid == tempProfile.GUID).ToList();

            UpdateToNew(apList, currentAp);
        }

        UpdateToNew(importedProfiles, currentProfiles);
    }

    /// <summary>
    /// Entries are matched by GUID. For example, news {A,B} and currents {B,C} add A, remove C, and
    /// fill the stored B from the new B.
    /// </summary>
    public virtual void UpdateToNew<T>(List<T> news, List<T> currents, bool removeApIfNotInNews = true)
        where T : class,IBaseSettings
    {
        var store = _factory.GetSettingStore<T>();

        var addSettings = news.Except(currents, ps => ps.GUID, ps => ps.GUID);
        var removeSettings = currents.Except(news, ps => ps.GUID, ps => ps.GUID);
        
        // A join rather than a lookup, so duplicate GUIDs on either side produce one fill per
        // pairing.
        var updateSettings = (from currentSetting in currents
                              join newSetting in news on currentSetting.GUID equals newSetting.GUID
                              select new
                              {
                                  Current = currentSetting,
                                  New = newSetting
                              })
                             .ToList();

        addSettings.ForEach(s => store.Add(s));
        removeSettings.ForEach(s => store.Remove(s));

        updateSettings.ForEach(s => s.Current.FillFrom(s.New));

        // SyncAP runs only for types that directly or indirectly implement IBelmetoApproved.
        // Callers can turn it off with removeApIfNotInNews.
        if (removeApIfNotInNews && typeof(T).GetInterfaces().Contains(typeof(IBelmetoApproved)))
        {
            SyncAP(news);
        }
    }

    /// <summary>
    /// Updated to new without sync assessory profiles, doesn't delete settings which absents in temp
    /// </summary>
    protected virtual void UpdateToNewNoChildren<T>(string path)
        where T : class, IBaseSettings
    {
        var store = _factory.GetSettingStore<T>();

        var imported = _factory.ExportImportHelper.Import<T>(path);

        // Only plastic and composite imports pass through SetAPForUnlistedSettings. Any other T
        // skips this step.
        if (typeof(T) == typeof(PlasticSettings))
        {
            SetAPForUnlistedSettings(_factory.GetSettingStore<PlasticSettings>(), imported.Cast<PlasticSettings>().ToList());
        }
        else if (typeof(T) == typeof(CompositeSettings))
        {
            SetAPForUnlistedSettings(_factory.GetSettingStore<CompositeSettings>(), imported.Cast<CompositeSettings>().ToList());
        }

        if (typeof(T).GetInterfaces().Contains(typeof(IBelmetoApproved)))
        {
            SyncAP(imported);
        }

        // Unlike UpdateToNew, this adds or fills but never removes stored entries.
        foreach (var importedSetting in imported)
        {
            var currentSetting = store.Read(importedSetting.GUID, false);

            if (currentSetting == null)
                store.Add(importedSetting);
            else
            {
                currentSetting.FillFrom(importedSetting);
            }
        }
    }

    protected virtual void UpdateToNewSessionAP(string path)
    {
        var store = _factory.SessionStore;

        // Only the first imported session is used. An empty import leaves the current session
        // unchanged.
        var importedSession = _factory.ExportImportHelper.Import<SessionSettings>(path).FirstOrDefault();

        if (importedSession == null)
            return;

        var currentSession = store.Session;

        currentSession.FillFrom(importedSession);
    }

    protected virtual void SyncAP<T>(IEnumerable<T> newAP)
        where T : class, IBaseSettings
    {
        var newGuids = newAP.Select(ap => ap.GUID).ToList();

        // Stored entries that do not implement IBelmetoApproved are dropped by OfType and left
        // untouched.
        var currentAP = _factory.GetSettingStore<T>().Settings.Where(ap => !newGuids.Contains(ap.GUID)).OfType<IBelmetoApproved>().ToList();

        foreach (var ap in currentAP)
        {
            ap.IsBelmetoApproved.Total = false;
            // Called right after the flag is set, so the cleared value is committed.
            ap.IsBelmetoApproved.FixChanges();
        }
    }

    public (bool updateTemps, List<string> updatedPrinterSettings, List<string> updatedProfileSettings, List<string> updatedPlasticSettings, List<string> updatedCompositSethings) CheckForUpdateTempSettings()
    {
        bool updateTemps = false;

        // This local function captures updateTemps, so any store that reports at least one entry
        // makes the first tuple element true.
        List<string> GetStoreErrors<T>() where T : class, IBaseSettings
        {
            var temps = ValidateStoreEntries(_factory.GetSettingStore<T>());

            if (temps.Count > 0)
                updateTemps = true;

            return temps;
        }
        var updatedPrinterSettings = GetStoreErrors<PrinterSettings>();
        var updatedProfileSettings = GetStoreErrors<ProfileSettings>();
        var updatedPlasticSettings = GetStoreErrors<PlasticSettings>();
        var updatedCompositSethings = GetStoreErrors<CompositeSettings>();


        return (
            updateTemps,
            updatedPrinterSettings,
            updatedProfileSettings,
            updatedPlasticSettings,
            updatedCompositSethings
        );
    }

    private List<string> ValidateStoreEntries<T>(ISettingsStore<T> store) where T : class, IBaseSettings
    {
        List<string> result = new List<string>();

        var guids = GetSettingIds(store);

        foreach (var guid in guids)
        {
            // GetSettingIds only returns GUIDs that have both a temp and a non-temp entry, so
            // neither First call runs out of matches. If duplicates exist, the first one wins.
            var newSetting = store.Settings.First(s => s.GUID == guid && s.IsTemp);
            var currentSetting = store.Settings.First(s => s.GUID == guid && !s.IsTemp);

            // Both entries must implement IBaseSettingsUpdate, and the current one must also
            // implement IBaseSettingsWithName, or the casts throw InvalidCastException.
            var versionNew = ((IBaseSettingsUpdate)newSetting).GetVersion();
            var versionCurrent = ((IBaseSettingsUpdate)currentSetting).GetVersion();

            // Only a strictly newer temp is reported. For example, temp version 3 against current
            // version 2 adds "Name 2->3", while equal versions add nothing.
            if (versionNew <= versionCurrent)
                continue;

            var nameCurrent = ((IBaseSettingsWithName)currentSetting).Name.Total;

            result.Add($"{nameCurrent} {versionCurrent}->{versionNew}");
        }


        return result;
    }

    private List<Guid> GetSettingIds<T>(ISettingsStore<T> store) where T : class, IBaseSettings
    {
        var storeTemps = PartitionByTemp(store);

        // Keeps the GUIDs of non-temp entries that also appear among temp entries. A non-temp GUID
        // stored twice appears twice in the result.
        var guidStoreTemps = storeTemps.Item1.Select(ss=>ss.GUID).Where(g=>storeTemps.Item2.Select(s=>s.GUID).Contains(g)).ToList();

        return guidStoreTemps;
    }

    private (List<T>,List<T>) PartitionByTemp<T>(ISettingsStore<T> store) where T : class, IBaseSettings
    {
        // Item1 holds the non-temp entries and Item2 the temp entries. GetSettingIds relies on
        // this order.
        return (SelectSettingsByFlag(store,false),SelectSettingsByFlag(store,true));
    }

    private List<T> SelectSettingsByFlag<T>(ISettingsStore<T> store,bool isTemp) where T : class, IBaseSettings
    {
        return store.Settings.Where(s => s.IsTemp == isTemp)
                                             .ToList();
    }

    /// <summary>
    /// Printers, profiles, plastics and composites are synced in that order. Each uses the GUIDs
    /// that have both temp and non-temp entries in its own store.
    /// </summary>
    public void UpdateTempSettings()
    {
        var guidsPrinters = GetSettingIds(_factory.GetSettingStore<PrinterSettings>());

        SyncPrinterSettings(guidsPrinters);

        var guidsProfiles = GetSettingIds(_factory.GetSettingStore<ProfileSettings>());

        SyncProfileSettings(guidsProfiles);

        var guidsPlastics = GetSettingIds(_factory.GetSettingStore<PlasticSettings>());

        SyncBaseSettings<PlasticSettings>(guidsPlastics);

        var guidsComposites = GetSettingIds(_factory.GetSettingStore<CompositeSettings>());

        SyncBaseSettings<CompositeSettings>(guidsComposites);
    }
}
