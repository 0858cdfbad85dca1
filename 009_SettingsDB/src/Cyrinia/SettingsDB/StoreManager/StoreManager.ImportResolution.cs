/*
 * Applies the user's choices after a settings import, whether the data is read again from a file
 * path or was already parsed from JSON. Each entry method picks a branch by settings type and
 * calls a type-specific ProcessConflictsAndClears overload, passing the related child settings
 * (extruder, slot, material-link or PM settings) that travel with printers and profiles.
 * ImportItemSettingsFromJson is the first step: it splits incoming items into new and old conflict
 * lists through CheckForConflicts. The generic overload at the bottom handles each conflict by its
 * ConflictMode, then hands every cleared item to AddExistItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Util.Extensions;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Factory;
using Cyrinia.SettingsDB.Helpers;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Newtonsoft.Json;

namespace Cyrinia.SettingsDB.StoreManager
{
    /// <summary>
    /// Класс отвечает за создание и удаление настроек, сохранение настроек в файл, а также, за мануализацию конфликтов при импорте
    /// </summary> 
    public partial class StoreManager
    {
        /// <summary>
        /// Imports the file at path again as TModel and returns without doing anything if that
        /// gives no items; otherwise printers and profiles also get their child settings from the
        /// same file.
        /// </summary>
        public virtual void ProcessConflictAndClearsFromDB<TModel>(Dictionary<TModel, ConflictMode> conflictDictionary, List<TModel> clears, string path)
            where TModel : class,IBaseSettings
        {
            var helper = _factory.ExportImportHelper;
            try
            {
                var list = helper.Import<TModel>(path);
                if (!list.TrueAny())
                    return;

                if (typeof(TModel) == typeof(PrinterSettings))
                {
                    var extruderC = helper.Import<ExtruderCSettings>(path);
                    var extruderP = helper.Import<ExtruderPSettings>(path);
                    var slotSettings = helper.Import<SlotSettings>(path);
                    var extruderMaterials = helper.Import<SlotExtruderMaterialSetting>(path);
                    // Keys are cast through IBaseSettings so that a generic TModel key can be
                    // converted to the concrete PrinterSettings the overload expects.
                    ProcessConflictsAndClears(conflictDictionary.ToDictionary(x => (PrinterSettings)(IBaseSettings)x.Key, y => y.Value), clears.Cast<PrinterSettings>().ToList(), extruderC, extruderP, slotSettings, extruderMaterials);
                }
                else if (typeof(TModel) == typeof(ProfileSettings))
                {
                    var newPlastics = new { Guids = _factory.GetSettingStore<PlasticSettings>().ReadAll(x => x.GUID) };
                    var newComposites = new { Guids = _factory.GetSettingStore<CompositeSettings>().ReadAll(x => x.GUID) };
                    // Because && binds tighter than ||, a PM setting is kept when its plastic GUID
                    // or its composite GUID is found among the stored items; one with neither GUID
                    // set is dropped.
                    var pMSettings = helper.Import<PMSettings>(path).Where(x => x.PlasticGuid.HasValue && newPlastics.Guids.Contains(x.PlasticGuid.Value) || x.CompositeGuid.HasValue && newComposites.Guids.Contains(x.CompositeGuid.Value)).ToList();
                    ProcessConflictsAndClears(conflictDictionary.ToDictionary(x => (ProfileSettings)(IBaseSettings)x.Key, y => y.Value), clears.Cast<ProfileSettings>().ToList(), pMSettings);
                }
                else
                {
                    ProcessConflictsAndClears(conflictDictionary, clears);
                }
            }
             catch (Exception ex)
            {
                // Only the message is carried over, so callers receive a base Exception without
                // the original type or inner exception.
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Returns the (new, old) lists produced by CheckForConflicts for T; an empty or null input
        /// gives two empty lists and any T outside the four handled types throws.
        /// </summary>
        public virtual (List<T>, List<T>) ImportItemSettingsFromJson<T>(List<IBaseSettings> listSettings) where T : class, IBaseSettings
        {
            if (!listSettings.TrueAny())
            {
                return (new List<T>(),new List<T>());     
            }

            if (typeof(T) == typeof(CompositeSettings))
            {
             
                var (new_conflict, old_conflict) = CheckForConflicts(listSettings.OfType<CompositeSettings>());
                return (new_conflict.Cast<T>().ToList(), old_conflict.Cast<T>().ToList());
            }
            else if (typeof(T) == typeof(PlasticSettings))
            {
                var (new_conflict, old_conflict) = CheckForConflicts(listSettings.OfType<PlasticSettings>());
                return (new_conflict.Cast<T>().ToList(), old_conflict.Cast<T>().ToList());
            }
            else if (typeof(T)==typeof(ProfileSettings))
            {
                // Profiles are checked together with the PM settings from the same list.
                var (new_conflict, old_conflict) = CheckForConflicts(listSettings.OfType<ProfileSettings>().ToList(), listSettings.OfType<PMSettings>().ToList());
                return (new_conflict.Cast<T>().ToList(), old_conflict.Cast<T>().ToList());
            }
            else if (typeof(T)==typeof(PrinterSettings))
            {
                // Printers are checked with their extruder and slot settings, but material links
                // are not passed here, unlike in ProcessConflictAndClearsFromJSON.
                var (new_conflict, old_conflict) = CheckForConflicts(listSettings.OfType<PrinterSettings>().ToList(), listSettings.OfType<ExtruderCSettings>().ToList(), listSettings.OfType<ExtruderPSettings>().ToList(), listSettings.OfType<SlotSettings>().ToList());
                return (new_conflict.Cast<T>().ToList(), old_conflict.Cast<T>().ToList());
            }
            else
            {
                throw new Exception();
            }
        }

        public virtual void ProcessConflictAndClearsFromJSON<T>(List<IBaseSettings> listSettings, Dictionary<T, ConflictMode> conflictDictionary, List<T> clears) where T : class, IBaseSettings
        {
            if (!listSettings.TrueAny())
            {
                return;
            }
            // The branch is chosen from the runtime type of the list's first element rather than
            // from T, so a list that starts with any other type ends in the exception below.
            var firstItem = listSettings.FirstOrDefault();
            if (firstItem is CompositeSettings)
            {
                // Composites and plastics have no child settings and use the generic overload
                // directly.
                ProcessConflictsAndClears(conflictDictionary, clears);
            }
            else if (firstItem is PlasticSettings)
            {
                ProcessConflictsAndClears(conflictDictionary, clears);
            }
            else if (firstItem is ProfileSettings)
            {
                ProcessConflictsAndClears(conflictDictionary.ToDictionary(x => (ProfileSettings)(IBaseSettings)x.Key, x => x.Value), clears.Cast<ProfileSettings>().ToList(), listSettings.OfType<PMSettings>().ToList());
            }
            else if (firstItem is PrinterSettings)
            {
                ProcessConflictsAndClears(conflictDictionary.ToDictionary(x => (PrinterSettings)(IBaseSettings)x.Key, x => x.Value), clears.Cast<PrinterSettings>().ToList(), listSettings.OfType<ExtruderCSettings>().ToList(), listSettings.OfType<ExtruderPSettings>().ToList(), listSettings.OfType<SlotSettings>().ToList(), listSettings.OfType<SlotExtruderMaterialSetting>().ToList());
            } 
            else
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Does nothing when itemModel is null or does not implement IBaseSettingsUpdate. A model
        /// whose total approval flag is set gets only its override values filled; any other model
        /// gets base and override values.
        /// </summary>
        private static void ApplySettingsUpdate<T>(T itemModel, T sourceModel)
            where T : class, IBaseSettings
        {
            if (itemModel is IBaseSettingsUpdate itemModelUpdate)
            {
                if (itemModelUpdate is IBelmetoApproved itemModelAppr && itemModelAppr.IsBelmetoApproved.Total)
                { 
                    itemModelUpdate.FillFromAndSetToOverride(sourceModel);
                }
                else
                {
                    itemModelUpdate.FillFromAndSetToBaseAndOverride(sourceModel);
                }
            }
        }
        protected virtual void ProcessConflictsAndClears<TModel>(Dictionary<TModel, ConflictMode> conflicts, List<TModel> clears)
      where TModel : class, IBaseSettings
        {
            // Declared outside the loop and overwritten by every FILL_OLD_FROM_NEW entry.
            TModel newSettings = null;
            var store = _factory.GetSettingStore<TModel>();

            if (conflicts.TrueAny())
            {             
                {
                    foreach (var item in conflicts)
                    {
                        if (item.Value == ConflictMode.NOT_SAVE)
                        {
                            continue;
                        }
                        if (item.Value == ConflictMode.FILL_OLD_FROM_NEW)
                        {
                            // Reads the stored item with the same GUID; if none is found,
                            // ApplySettingsUpdate receives null and skips it.
                            newSettings = store.Read(item.Key.GUID, false);
                            ApplySettingsUpdate(newSettings, item.Key);
                            continue;
                        }

                        // Any mode other than NOT_SAVE and FILL_OLD_FROM_NEW clones the imported
                        // item, with both flags set to true.
                        CloneItemSettings(item.Key, true,true);
                    }
                }
            }
           
            // Cleared items are handled even when there are no conflicts, and a null list is
            // allowed.
            if (clears is not null)
            {
                clears.ForEach(AddExistItem);
            }
        }
    }
}
