/*
 * Writes settings from the factory's setting stores into an export database at a given path, and
 * provides lookups for extruders, materials and printers. ExportProject writes the session's
 * printer, its materials, the profile, the session settings, each entity's layup and mask rules,
 * and the project info. Every export funnels into the list overload of Export, which dispatches on
 * the compile-time TModel. Printers and profiles are written together with their child records,
 * other non-material types have temp duplicates removed, and plastic and composite materials pass
 * through unchanged. The public entry points call CreateExportDB before any Export call.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.SettingsDB.Settings.ProjectSettings;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Factory;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Helpers;
using System.Collections.Generic;
using Cyrinia.SettingsDB.Settings.Profile;
using Unity.Interception.Utilities;

namespace Cyrinia.SettingsDB.StoreManager
{
    public partial class StoreManager
    {
        #region SessionModel
        /// <summary>
        /// Method that exports mostly all settings to selected for export location. 
        /// </summary>
        public virtual void ExportProject(string path, List<EntityWithLayupData> entityWithLayupData, ProjectInfo projectInfo)
        {
            // The export database is created, typed on SessionSettings, before any record is
            // written to the path.
            _initialDataBaseWrapper.CreateExportDB<SessionSettings>(path);

            // Materials are exported only when a printer is set; the profile and session blocks
            // below run either way.
            if (SessionModel.Printer != null)
            {
                Export(SessionModel.Printer, path);
                #region Materials
                // Materials come from the session's slot/extruder/material entries, with nulls
                // skipped and duplicates removed by the GUID and IsTemp pair. For entries pointing
                // at A (non-temp), A (non-temp) and A (temp), two materials remain, one per flag.
                var materials = SessionModel.CurrentSessionSEMs
                    .Select(s => s.Material)
                    .Where(m => m != null)
                    .GroupBy(m => new { m.GUID, m.IsTemp })
                    .Select(g => g.First())
                    .ToList();

                // Splitting by OfType makes TModel PlasticSettings or CompositeSettings, so Export
                // takes its material branch, which skips duplicate filtering.
                materials.OfType<PlasticSettings>()
                    .ForEach(pl => Export(pl, path));

                materials.OfType<CompositeSettings>()
                    .ForEach(co => Export(co, path));
                #endregion Materials
            }
            #region Profile
            if (SessionModel.Profile != null)
            {
                Export(SessionModel.Profile, path);
            }
            #endregion Profile
            #region SessionSettings
            Export(new SessionSettings(SessionModel, false), path);

            // Each entity is exported, then each of its layup and mask rules singly; null rule
            // lists are skipped.
            foreach (var settings in entityWithLayupData)
            {
                Export(settings, path);
                if (settings.LayupRules != null)
                {
                    foreach(var rule in settings.LayupRules)
                    {
                        Export(rule, path);
                    }
                }
                if(settings.MaskRules != null)
                {
                    foreach(var mask in settings.MaskRules)
                    {
                        Export(mask, path);
                    }
                }
            }

            Export(projectInfo, path);
            #endregion SessionSettings
        }

        #endregion SessionModel
        #region GenericSettings
        public virtual void ExportAllItemSettings<TModel>(string path) where TModel : class, IBaseSettings
        {
            // All items of TModel are read and materialized before the export database is created.
            var settings = GetItemSettings<TModel>().ToList();
            _initialDataBaseWrapper.CreateExportDB<TModel>(path);
            Export(settings, path);
        }

        public virtual void ExportItemSettings<TModel>(TModel item, string path) where TModel : class, IBaseSettings
        {
            _initialDataBaseWrapper.CreateExportDB<TModel>(path);
            Export(item, path);
        }

        /// <summary>
        /// Wrapping the item in a one-element list sends single exports through the same type
        /// dispatch as lists.
        /// </summary>
        protected virtual void Export<TModel>(TModel item, string path) where TModel : class, IBaseSettings
        {
            Export(new List<TModel>() { item }, path);
        }

        protected virtual void Export<TModel>(IList<TModel> items, string path) where TModel : class, IBaseSettings
        {
            // The check is on the generic argument, not on the items' runtime types. The cast
            // through object works because ExcludeTempDuplicates returns a List<T>, and T is
            // PrinterSettings here.
            if (typeof(TModel) == typeof(PrinterSettings))
            {
                var printerItems = ExcludeTempDuplicates(items, path);
                ExportPrinterChildren((List<PrinterSettings>)(object)printerItems, path);
                return;
            }

            if (typeof(TModel) == typeof(ProfileSettings))
            {
                var profileItems = ExcludeTempDuplicates(items, path);
                ExportProfileChildren(profileItems, path);
                return;
            }

            // Every type other than printer, profile, plastic and composite gets temp duplicates
            // removed before writing.
            if (typeof(TModel) != typeof(PlasticSettings) && typeof(TModel) != typeof(CompositeSettings))
            {
                var cleanItems = ExcludeTempDuplicates(items, path);
                _factory.ExportImportHelper.Export(cleanItems, path);
                return;
            }

            _factory.ExportImportHelper.Export(items, path);
        }

        private void ExportPrinterChildren<TModel>(IList<TModel> items, string path) where TModel : class, IBaseSettings
        {
            _factory.ExportImportHelper.Export(items, path);

            // All slot/extruder/material entries are read once, then filtered per printer inside
            // the loop.
            var extrudersSEM = _factory.GetSettingStore<SlotExtruderMaterialSetting>().ReadAll();
            foreach (var printer in items.Cast<PrinterSettings>())
            {
                var selectedSEM = new List<SlotExtruderMaterialSetting>();

                // Children are found by the printer's GUID together with its IsTemp flag, so a
                // temp printer's children are separate from the stored printer's.
                var selectedExtrudersP = _factory.GetSettingStore<ExtruderPSettings>().ReadByParent(printer.GUID, printer.IsTemp).ToList();
                var selectedExtrudersC = _factory.GetSettingStore<ExtruderCSettings>().ReadByParent(printer.GUID, printer.IsTemp).ToList();
                var selectedSlots = _factory.GetSettingStore<SlotSettings>().ReadByParent(printer.GUID, printer.IsTemp).ToList();

                // An entry is kept when its P or C extruder GUID belongs to one of this printer's
                // extruders of that kind.
                selectedSEM.AddRange(extrudersSEM.Where(s => s.ExtruderPGuid != null
                    && selectedExtrudersP.Select(ep => ep.GUID).Contains(s.ExtruderPGuid.Value)));

                selectedSEM.AddRange(extrudersSEM.Where(s => s.ExtruderCGuid != null
                    && selectedExtrudersC.Select(ec => ec.GUID).Contains(s.ExtruderCGuid.Value)));

                // These calls re-enter the generic Export, so the child records also have temp
                // duplicates removed.
                Export(selectedExtrudersP, path);
                Export(selectedExtrudersC, path);
                Export(selectedSlots, path);
                Export(selectedSEM, path);
            }
        }

        private void ExportProfileChildren<TModel>(IList<TModel> items, string path) where TModel : class, IBaseSettings
        {
            _factory.ExportImportHelper.Export(items, path);

            var profiles = items.Cast<ProfileSettings>();

            foreach (var profile in profiles)
            {
                // Preset records are matched on GUID equal to the profile's GUID, with the store
                // read in full for each profile.
                var pmsetting = _factory.GetSettingStore<PMSettings>().ReadAll().Where(p=>p.GUID == profile.GUID).ToList();
                Export<Cyrinia.SettingsDB.Settings.PMSettings>(pmsetting, path);
            }
        }

        private IList<T> ExcludeTempDuplicates<T>(IList<T> items, string path) where T : class, IBaseSettings
        {
            // Collects the GUIDs that appear more than once in the input.
            var groupIds = items.GroupBy(e => e.GUID)
                .Where(g => g.Count() > 1)
                .Select(g => g.Key).ToList();

            var result = new List<T>();
            foreach (var item in items)
            {
                // An item is dropped only when its GUID is duplicated and it is temp. For [A temp,
                // A non-temp, B temp] the result is [A non-temp, B temp]; if every copy of A is
                // temp, none of them are kept.
                if (!groupIds.Contains(item.GUID) || !item.IsTemp)
                {
                    result.Add(item);
                }
            }
            return result;
        }
        #endregion GenericSettings

        #region Extruders
        protected virtual IEnumerable<IExtruder> GetAllExtruders()
        {
            // The cast lets the C-extruder sequence be concatenated onto the P-extruder sequence
            // as IExtruder.
            return _factory.GetSettingStore<ExtruderPSettings>().Settings.Concat((IEnumerable<IExtruder>)_factory.GetSettingStore<ExtruderCSettings>().Settings);
        }

        protected virtual IExtruder GetExtruderBySEM(SlotExtruderMaterialSetting sem)
        {
            // The P extruder GUID wins when both are set; null is returned when neither is. The
            // lookup uses the entry's own IsTemp flag.
            if(sem.ExtruderPGuid != null)
            {
                return _factory.GetSettingStore<ExtruderPSettings>().Read(sem.ExtruderPGuid.Value, sem.IsTemp);
            }
            if(sem.ExtruderCGuid != null)
            {
                return _factory.GetSettingStore<ExtruderCSettings>().Read(sem.ExtruderCGuid.Value, sem.IsTemp);
            }
            return null;
        }

        public virtual List<ExtruderCSettings> GetExtrudersCByPrinter(PrinterSettings printer)
        {
            return _factory.GetSettingStore<ExtruderCSettings>().ReadByParent(printer.GUID, printer.IsTemp).ToList();
        }

        public virtual List<ExtruderPSettings> GetExtrudersPByPrinter(PrinterSettings printer)
        {
            return _factory.GetSettingStore<ExtruderPSettings>().ReadByParent(printer.GUID, printer.IsTemp).ToList();
        }

        public virtual void CreateAndAddNewExtruderP(PrinterSettings printer)
        {
            _factory.GetSettingStore<ExtruderPSettings>().CreateAndAdd(printer.GUID, printer.IsTemp);
        }

        public virtual void CreateAndAddNewExtruderC(PrinterSettings printer)
        {
            _factory.GetSettingStore<ExtruderCSettings>().CreateAndAdd(printer.GUID, printer.IsTemp);
        }
        #endregion
        #region Materials
        protected virtual IList<IMaterial> GetAllMaterials()
        {
            // Plastics come first in the combined list, followed by composites cast to IMaterial.
            return _factory.GetSettingStore<PlasticSettings>().Settings.Concat(_factory.GetSettingStore<CompositeSettings>().Settings.Cast<IMaterial>()).ToList();
        }

        public virtual IMaterial GetMaterial(Guid guid, bool isTemp)
        {
            var plastics = _factory.GetSettingStore<PlasticSettings>().Settings.FirstOrDefault(m => m.GUID == guid && m.IsTemp == isTemp);
            // Composites are searched only if no plastic matches both GUID and temp flag; the
            // IMaterial cast lets the null-coalescing operator join the two types.
            return (IMaterial)plastics ?? _factory.GetSettingStore<CompositeSettings>().Settings.FirstOrDefault(m => m.GUID == guid && m.IsTemp == isTemp);
        }
        #endregion Materials
        #region Printer
        public virtual IEnumerable<PrinterSettings> GetAllPrinters()
        {
            // Descending on IsTemp puts temp printers first, since true sorts after false, then
            // orders by Name.Total.
            return _factory.GetSettingStore<PrinterSettings>().Settings.OrderByDescending(s => s.IsTemp).ThenBy(s => s.Name.Total);
        }

        protected virtual PrinterSettings GetPrinterBySession(SessionSettings sessionSettings)
        {
            // With no printer GUID the result is null; otherwise the printer is read using the
            // session's IsTemp flag.
            if(sessionSettings.PrinterGuid != null)
            {
                return _factory.GetSettingStore<PrinterSettings>().Read(sessionSettings.PrinterGuid.Value, sessionSettings.IsTemp);
            }
            return null;
        }
        #endregion
    }
}
