/*
 * Compares settings records read from an import database against the local settings store and
 * sorts them into two lists: records whose stored copy differs, and records the store does not yet
 * hold. ImportSettingsFromDb is the entry point. It checks the database format, imports the
 * requested type and picks a CheckForConflicts overload by type. Printers are also compared
 * through their extruders and slots, and profiles through their PM records, using the
 * CheckChildItemsForConflict helpers. Stored records with an equal copy end up in neither list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Cyrinia.SettingsDB.Factory;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.Aura.Util.Extensions;
using Cyrinia.SettingsDB.Helpers;
using Cyrinia.SettingsDB.Settings.Profile;

namespace Cyrinia.SettingsDB.StoreManager
{
    /// <summary>
    /// Менеджер хранилища данных
    /// </summary>
    public partial class StoreManager
    {
        /// <summary>
        /// Выставляет компонент одобрен в состояние true.
        /// </summary>
        protected virtual void SetAP<T>(T item) where T : class, IBaseSettings
        {
            // Only items implementing IBelmetoApproved whose Total flag is false are changed, so
            // calling this on an approved or non-approvable item does nothing.
            if (item is IBelmetoApproved belmetoApproved && !belmetoApproved.IsBelmetoApproved.Total)
            {
                belmetoApproved.IsBelmetoApproved.Total = true;
                // FixChanges runs right after the flag is set, and only in this branch.
                belmetoApproved.IsBelmetoApproved.FixChanges();
            }
        }

        /// <summary>
        /// Проверяет пересекаются ли импортируемые записи
        /// </summary>
        /// <param name="items">Проверяемые данные.</param>
        /// <returns>Список конфликтных записей и список записей, отсутствующих в хранилище.</returns>
        protected virtual (List<T> conflicts, List<T> sameItems) CheckForConflicts<T>(IEnumerable<T>? items) where T : class, IBaseSettings
        {
            
            var conflicts = new List<T>();
            var sameItems = new List<T>();
            // The store is resolved before the null check, so it is requested even when there is
            // nothing to compare.
            var settingsStore = _factory.GetSettingStore<T>();
            if (items == null)
            {
                return (conflicts, sameItems);
            }

            foreach (var item in items)
            {
                // Imported items are matched to stored records by GUID alone; the false argument
                // is passed through to Read unchanged.
                var itemFromDb = settingsStore.Read(item.GUID, false);
                if (itemFromDb == null)
                {
                    // A missing record goes to sameItems, so that list holds records that are new
                    // to the store, not matching ones.
                    sameItems.Add(item);
                    continue;
                }
                // The comparison ignores temporary data through EqualsWithoutTemp; a stored record
                // that compares equal is added to neither list.
                if (!itemFromDb.EqualsWithoutTemp(item))
                {
                    conflicts.Add(item);
                }
            }
            
            return (conflicts, sameItems);
        }

        /// <summary>
        /// Проверка на дубликаты для принтера
        /// </summary>
        /// <param name="printers">Экземпляры принтеров для проверки.</param>
        /// <param name="extrudersC">Экземпляры экструдеров композита для проверки.</param>
        /// <param name="extrudersP">Экземпляры экструдеров для принтера.</param>
        /// <param name="slots">Экземпляры слотов.</param>
        /// <returns>Список конфликтных экземпляров и список экземпляров, отсутствующих в хранилище.</returns>
        protected virtual (List<PrinterSettings> conflicts, List<PrinterSettings> sameItems) CheckForConflicts(IEnumerable<PrinterSettings>? printers, 
            IEnumerable<ExtruderCSettings>? extrudersC, 
            IEnumerable<ExtruderPSettings>? extrudersP, 
            IEnumerable<SlotSettings>? slots)
        {
            
            var conflicts = new List<PrinterSettings>();
            var sameItems = new List<PrinterSettings>();
            var settingsStore = _factory.GetSettingStore<PrinterSettings>();
            if (printers == null)
            {
                return (conflicts, sameItems);
            }
            // The three child sequences are materialized once here, so each per-printer check
            // scans a list instead of enumerating the imported sequences again.
            var extrudersPList = extrudersP.ToList();
            var slotsList = slots.ToList();
            var extrudersCList = extrudersC.ToList();

            foreach (var item in printers)
            {
                var itemFromDb = settingsStore.Read(item.GUID, false);
                if (itemFromDb == null)
                {
                    sameItems.Add(item);
                    continue;
                }
                // A printer is a conflict if its own data differs or if any of its child groups
                // differs; the || chain stops at the first group that reports a difference.
                // Printers that are new to the store skip the child checks entirely.
                if (!itemFromDb.EqualsWithoutTemp(item)
                    || CheckChildItemsForConflict(extrudersPList, item.GUID)
                    || CheckChildItemsForConflict(extrudersCList, item.GUID)
                    || CheckChildItemsForConflict(slotsList, item.GUID))
                    conflicts.Add(item);
            }

            return (conflicts, sameItems);
        }


        /// <summary>
        /// Проверка дубликата для профиля
        /// </summary>
        protected virtual (List<ProfileSettings> conflicts, List<ProfileSettings> sameItems) CheckForConflicts(IList<ProfileSettings>? profiles, IList<PMSettings>? pmSettings)
        {
            var conflicts = new List<ProfileSettings>();
            var sameItems = new List<ProfileSettings>();
            var settingsStore = _factory.GetSettingStore<ProfileSettings>();
            if (profiles == null)
            {
                return (conflicts, sameItems);
            }

            foreach (var item in profiles)
            {
                var itemFromDb = settingsStore.Read(item.GUID, false);
                if (itemFromDb == null)
                {
                    sameItems.Add(item);
                    continue;
                }
                // The child check uses only the profile's GUID, which is the same on the stored
                // record as on the imported one it was read by.
                if (!itemFromDb.EqualsWithoutTemp(item)||
                    CheckChildItemsForConflict(pmSettings, itemFromDb))
                    conflicts.Add(item);
            }

            return (conflicts, sameItems);
        }

        /// <summary>
        /// Проверяет содержат ли дочерний компонент дубликаты в хранилище
        /// </summary>
        protected virtual bool CheckChildItemsForConflict<T>(IEnumerable<T> items, Guid parentGuid) where T : class, IBaseSettingsWithParent
        {
            // Children are selected by ParentGUID on both sides, imported and stored.
            var checkingList = items.Where(item => item.ParentGUID == parentGuid).ToList();
            var databaseList = _factory.GetSettingStore<T>().ReadByParent(parentGuid, false).ToList();
            // Differing counts alone mean a conflict. For example, an imported printer with two
            // extruders against three stored under the same GUID returns true without comparing
            // contents.
            if (checkingList.Count != databaseList.Count)
                return true;
            // With equal counts, children are paired by GUID, and any pair that differs outside
            // temporary data is a conflict; children with no partner of the same GUID are not
            // compared.
            var conflictItems = checkingList.Join(databaseList, item => item.GUID, subItem => subItem.GUID,
                (item, subItem) => new
                {
                    ItemInDb = subItem,
                    NewItem = item
                }).Any(k => !k.ItemInDb.EqualsWithoutTemp(k.NewItem));
            return conflictItems;
        }

        /// <summary>
        /// Проверяет содержат ли профили сайл дубликаты в хранилище
        /// </summary>
        protected virtual bool CheckChildItemsForConflict(IEnumerable<PMSettings>? items, ProfileSettings profile)
        {
            var checkingList = items.Where(pm => pm.ProfileGuid == profile.GUID).ToList();
            // Stored PM records are filtered from the whole Settings collection by ProfileGuid
            // rather than read by parent.
            var databaseList = _factory.GetSettingStore<PMSettings>().Settings.Where(pm => pm.ProfileGuid == profile.GUID).ToList();
            if (checkingList.Count != databaseList.Count)
                return true;
            // Field contents are not compared here. A conflict means that a stored PM and an
            // imported PM point at the same plastic or composite under different GUIDs.
            foreach (var pm in databaseList)
            {
                Guid? itemGuid = pm.PlasticGuid;
                if (itemGuid.HasValue)
                {
                    // Example: a stored PM with GUID A and plastic P, and an imported PM with GUID
                    // B and plastic P, give true. If the imported PM also had GUID A, it would not
                    // count.
                    if (checkingList.Where(p => p.PlasticGuid.HasValue).FirstOrDefault(p => p.PlasticGuid.Value.Equals(pm.PlasticGuid.Value) && !p.GUID.Equals(pm.GUID)) != null)
                    {
                        return true;
                    }
                }
                // The composite link is checked the same way, whether or not a plastic link was
                // present.
                itemGuid = pm.CompositeGuid;
                if (itemGuid.HasValue)
                {
                    if (checkingList.Where(p => p.CompositeGuid.HasValue).FirstOrDefault(p => p.CompositeGuid.Value.Equals(pm.CompositeGuid.Value) && !p.GUID.Equals(pm.GUID)) != null)
                    {
                        return true;
                    }
                }
            }
            // Reached only when the counts match and no material link appears under a different
            // GUID.
            return false;
        }

        /// <summary>
        /// Импорт данных из базы.
        /// </summary>
        /// <exception cref="Exception"></exception>
        public virtual (List<TModel> conflicts, List<TModel> sameItems) ImportSettingsFromDb<TModel>(string path) where TModel : class, IBaseSettings
        {
            
            var exporter = _factory.ExportImportHelper;

            try
            {
                // An import database that fails the migration check is rejected before anything is
                // read from it.
                if (_initialDataBaseWrapper.CheckMigration(path) == false)
                {
                    throw new Exception(Locale.OldDbFormat);
                }
                // Получить данные из базы для импорта
                var importedSettings = exporter.Import<TModel>(path);
                // An empty import yields two empty lists, and no child types are read.
                if (!importedSettings.TrueAny())
                {
                    return (conflicts: new List<TModel>(), sameItems: new List<TModel>());
                }

                
                // Если тип модели - принтер, то нужно проверить дочерние компоненты
                if (typeof(TModel) == typeof(PrinterSettings))
                {
                    // Получить то же самое для дочерних компонентов (экструдер С, экструдер P, слоты)
                    var extruderCItems = exporter.Import<ExtruderCSettings>(path);
                    // Child types are imported from the same path so they can be matched to
                    // printers by ParentGUID.
                    var extruderPItems = exporter.Import<ExtruderPSettings>(path);
                    var slotItems = exporter.Import<SlotSettings>(path);


                    // Проверить
                    var result = CheckForConflicts(importedSettings.OfType<PrinterSettings>(), extruderCItems, extruderPItems, slotItems);
                    // TModel is PrinterSettings in this branch, so the casts back to TModel
                    // succeed.
                    return (conflicts: result.conflicts.Cast<TModel>().ToList(), sameItems: result.sameItems.Cast<TModel>().ToList());
                }

                if (typeof(TModel) == typeof(ProfileSettings))
                {
                    // Collects the GUIDs of plastics and composites already present in the store.
                    var plasticItems = new
                    {
                        Plastics = _factory.GetSettingStore<PlasticSettings>().ReadAll(x => x.GUID),
                        Composites = _factory.GetSettingStore<CompositeSettings>().ReadAll(x => x.GUID)
                    };
                    // Because && binds tighter than ||, a PM record is kept when its plastic or
                    // its composite is in the store; records linked to neither are dropped before
                    // the profile comparison.
                    var pmItems = exporter.Import<PMSettings>(path)
                        .Where(pm => pm.PlasticGuid != null && plasticItems.Plastics.Contains(pm.PlasticGuid.Value) || pm.CompositeGuid != null && plasticItems.Composites.Contains(pm.CompositeGuid.Value)).ToList();
                    var result = CheckForConflicts(importedSettings.OfType<ProfileSettings>().ToList(), pmItems);
                    return (conflicts: result.conflicts.Cast<TModel>().ToList(), sameItems: result.sameItems.Cast<TModel>().ToList());
                }

                // All other types are compared by their own fields only.
                return CheckForConflicts<TModel>(importedSettings);
            }
            catch (Exception e)
            {
                // Any failure, including the format check above, reaches the caller as a plain
                // Exception carrying only the original message.
                throw new Exception(e.Message);
            }
        }
    }
}
