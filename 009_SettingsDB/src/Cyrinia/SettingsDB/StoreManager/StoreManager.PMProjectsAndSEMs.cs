/*
 * Reads and maintains profile-material (PM) settings, the recent-projects list, project-file
 * metadata, and the extruder and material choices for slot-extruder-material (SEM) entries, all
 * through setting stores fetched from _factory. Recent-project changes update the RecentProject
 * store first and then rebuild RecentProjectsCollection from it, so the collection follows the
 * store, newest first. Material lookups for a SEM try the SEM's own temp flag before falling back
 * to the non-temp record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cyrinia.SettingsDB.DataBase;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Helpers;
using Cyrinia.SettingsDB.Stores;
using Cyrinia.SettingsDB.Factory;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Cyrinia.SettingsDB.Settings.ProjectSettings;
using MSClipperLib;

namespace Cyrinia.SettingsDB.StoreManager
{
    public partial class StoreManager
    {
        protected virtual IEnumerable<PMSettings> GetPMSettings(ProfileSettings profileSettings)
        {
            // Where is deferred, so the filter runs against the store's contents each time the
            // result is enumerated, not at call time.
            var pmSettingsList = _factory.GetSettingStore<PMSettings>().Settings
                .Where(pmSettings => pmSettings.ProfileGuid == profileSettings.GUID);

            return pmSettingsList;
        }

        protected virtual IEnumerable<PMSettings> GetPMSettings(IMaterial material)
        {
            var pmSettingsList = _factory.GetSettingStore<PMSettings>().Settings
                .Where(pmSettings => pmSettings.GetMaterialGuid() == material.GUID);

            return pmSettingsList;
        }

        public virtual PMSettings GetPMSettings(ProfileSettings profile, IMaterial material, bool isTemp)
        {
            // SingleOrDefault returns null when no PM matches and throws when more than one PM
            // claims to contain this profile, material and temp combination.
            return _factory.GetSettingStore<PMSettings>().Settings.SingleOrDefault(p =>
                p.IsContainerFor(profile, material, isTemp));
        }

        public virtual void CreateAndAddNewPM(ProfileSettings profile, IMaterial material)
        {
            // Either null argument raises a bare Exception with no message.
            if (material == null || profile == null)
                throw new Exception();

            // The new PM inherits the profile's temp flag, so a temp profile gets a temp PM.
            var newPM = new PMSettings(profile.GUID, profile.IsTemp, material);
            _factory.GetSettingStore<PMSettings>().Add(newPM);
        }

        protected virtual void ClonePM(PMSettings pmSettings, ProfileSettings profileNew)
        {
            // Clone gets the new profile's GUID and temp flag; the copy is not returned to the
            // caller.
            var newPm = _factory.GetSettingStore<PMSettings>().Clone(pmSettings, profileNew.GUID, profileNew.IsTemp);
            newPm.ProfileGuid = profileNew.GUID;
        }

        public void UpdateRecentlyProjectsByOpenProjectPath(string path)
        {
            var recentProjectStore = _factory.GetSettingStore<RecentProject>();
            var foundRecent = recentProjectStore.Settings.FirstOrDefault(r => r.Path == path);

            // An existing path is removed and re-added with a fresh date rather than edited in
            // place; an unknown path gets a new entry.
            if (foundRecent != null)
            {
                recentProjectStore.Remove(foundRecent);
                foundRecent.Date = DateTime.Now;
            }
            else
            {
                foundRecent = new RecentProject(DateTime.Now, path);
            }

            recentProjectStore.Add(foundRecent);

            // Only one entry, the one at index 0 of the store's list, is dropped per call; with
            // MaxItems 10, an 11th add removes one and leaves 10.
            if (recentProjectStore.Settings.Count > MaxItems) recentProjectStore.Remove(recentProjectStore.Settings[0]);

            // Rebuilding here keeps the displayed list in step with the store change above.
            InitRecentProjectsCollection();
        }

        public void InitRecentProjectsCollection()
        {
            RecentProjectsCollection.Clear();
            var settings = _factory.GetSettingStore<RecentProject>().Settings.ToList();

            var orderedSettings =
                settings.OrderByDescending(r => r.Date).ToList();

            // The collection is capped by DefaultLimit, separately from MaxItems; key 0 is the
            // most recent date.
            for (var i = 0; i < DefaultLimit && i < orderedSettings.Count; i++)
            {
                RecentProjectsCollection.Add(new KeyValuePair<int, RecentProject>(i, orderedSettings[i]));
            }
        }

        public ProjectInfo GetProjectInfo(string path)
        {
            // Anything other than an existing .auprojx file yields null.
            if (Path.GetExtension(path) != ".auprojx" || !File.Exists(path)) return null;

            // int.Parse throws if the configured version string is not an integer.
            var dbVersion = int.Parse(Global.AuraCurrentDbVersion);
           
            var currentVersion = InitialDataBase.GetVersion(path);
                
            // Files written by a newer database version than this build are rejected with null.
            if (dbVersion < currentVersion) return null;
           
            // Files below version 9 get placeholder info: a new random GUID on every call, the
            // file name as name, and RepeatQuestion.ASK.
            if (currentVersion < 9)
            {
                return new ProjectInfo(Guid.NewGuid(), null, null, null, Path.GetFileName(path), "",
                    RepeatQuestion.ASK);
            }

            var projectInfo = _factory.ExportImportHelper.Import<ProjectInfo>(path);
            if (projectInfo == null) return null;

            // First throws if the import returns an empty sequence; only a null result is turned
            // into null.
            return projectInfo.First();
        }

        public void UpdateProjectInfoInFile(string path, ProjectInfo projectInfo)
        {
            _factory.ExportImportHelper.Update(path, projectInfo);
        }

        public void RemoveRecentlyProject(RecentProject recentProject)
        {
            _factory.GetSettingStore<RecentProject>().Remove(recentProject);
            // The displayed collection is rebuilt so the removed entry disappears from it too.
            InitRecentProjectsCollection();
        }

        public List<RecentProject> GetRecentlyProjects()
        {
            return _factory.GetSettingStore<RecentProject>().Settings.ToList();
        }

        public virtual IEnumerable<IExtruder> GetAllExtrudersForSEM(ISEMModel sem)
        {
            // Plastic slots get every extruder except composite ones; composite slots and any
            // other slot type get only composite extruders.
            if (sem.Slot.SlotType.Total == SlotType.Plastic)
            {
                return GetAllExtruders().Where(extruder => extruder is not ExtruderCSettings).ToList();
            }

            if (sem.Slot.SlotType.Total == SlotType.Composite)
            {
                return GetAllExtruders().Where(extruder =>
                    extruder is ExtruderCSettings).ToList();
            }

            return GetAllExtruders().Where(extruder => extruder is ExtruderCSettings).ToList();
        }

        public virtual IEnumerable<IMaterial> GetAllMaterialForSEM(ISEMModel sem)
        {
            if (sem.Extruder is ExtruderPSettings)
            {
                var allMaterialList = GetAllMaterials();
                // Duplicates sharing a GUID collapse to the first one; sorting descending on the
                // negated flag puts unapproved materials first, then by name, e.g. approved "A"
                // and unapproved "B" give B, A.
                var plastics = allMaterialList.Where(m => m is PlasticSettings)
                    .GroupBy(p => p.GUID).Select(p => p.First()).OrderByDescending(pp => !pp.IsBelmetoApproved.Total).ThenBy(pp => pp.Name.Total)
                    .ToList();

                return plastics;
            }

            if (sem.Extruder is ExtruderCSettings)
            {
                var allMaterialList = GetAllMaterials();

                var composites = allMaterialList.Where(m => m is CompositeSettings)
                    .GroupBy(p => p.GUID).Select(p => p.First()).OrderByDescending(pp => !pp.IsBelmetoApproved.Total).ThenBy(pp => pp.Name.Total).ToList();

                return composites;
            }

            // A SEM whose extruder is neither a P nor a C extruder gets an empty list.
            return new List<IMaterial>();
        }

        protected virtual IEnumerable<(SlotExtruderMaterialSetting sem, SlotSettings slot)>
            GetSEMsForPrinter(PrinterSettings printer)
        {
            // Each SEM is paired with the slot it came from, null SEMs are dropped, and the
            // sequence stays deferred.
            var result = GetSlotsByPrinter(printer)
                .SelectMany(slot => GetSEMsForSlot(slot).Select(sem => new
                {
                    sem,
                    slot
                })).Where(el => el.sem != null)
                .Select(el => (el.sem, el.slot));

            return result;
        }

        protected virtual ISEMModel CreateAndAddSEMModel(SlotExtruderMaterialSetting sem, SlotSettings slot)
        {
            var semModel = CreateSEMModel(sem, slot);

            // The model is registered with the session before being returned.
            SessionModel.AddNewSEMModel(semModel);
            
            return semModel;
        }

        protected virtual IMaterial? GetMaterialBySEM(SlotExtruderMaterialSetting semSettings)
        {
            var compositeStore = _factory.GetSettingStore<CompositeSettings>();
            var plasticStore = _factory.GetSettingStore<PlasticSettings>();

            // The plastic GUID is checked first, so if both GUIDs are set the composite is never
            // looked up.
            if (semSettings.PlasticGuid != null)
            {
                var plastic = plasticStore.Read(semSettings.PlasticGuid.Value, semSettings.IsTemp);

                // If no record exists under the SEM's temp flag, the non-temp record is used; null
                // comes back only if both reads fail.
                if (plastic == null) plastic = plasticStore.Read(semSettings.PlasticGuid.Value, false);
                
                return plastic;
            }

            if (semSettings.CompositeGuid != null)
            {
                var composite = compositeStore.Read(semSettings.CompositeGuid.Value, semSettings.IsTemp);

                // Same fallback as for plastics: a missing temp composite falls back to the
                // non-temp one.
                if (composite == null)
                    composite = compositeStore.Read(semSettings.CompositeGuid.Value, false);
                
                return composite;
            }

            return null;
        }
    }
}
