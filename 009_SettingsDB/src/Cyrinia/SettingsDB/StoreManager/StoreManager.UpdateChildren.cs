/*
 * Reconciles the stored child settings of one parent with an incoming list, matching items by
 * GUID. Each path reads the stored children, keeps only the incoming items that belong to the same
 * parent, and pairs stored and incoming items that share a GUID. If the parent's
 * IsBelmetoApproved.Total is false, stored items missing from the incoming list are removed,
 * paired items are refreshed and unmatched incoming items are cloned into the store. If it is
 * true, only the paired items are refreshed, or nothing changes for containers.
 */
using Cyrinia.SettingsDB.Settings;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Unity.Interception.Utilities;

namespace Cyrinia.SettingsDB.StoreManager {
  public partial class StoreManager {
    [ExcludeFromCodeCoverage]
    protected virtual void UpdateChildren<TModel, TParent>(IEnumerable<TModel> lst, TParent parent) where TModel : BaseSettingsWithParent<TParent> where TParent : IBaseSettings, IBelmetoApproved {

      var childRepo = _factory.GetSettingStore<TModel>();
      var olds = childRepo.ReadByParent(parent.GUID, false).ToList();
      // Incoming items whose ParentGUID differs from this parent are ignored, so one list can
      // carry children of several parents.
      var news = lst.Where(i => i.ParentGUID == parent.GUID).ToList();

      // An inner join, so only GUIDs present on both sides pair up: with olds {A,B} and news {B,C}
      // it yields only (B,B), while A is removed and C is added.
      var updates = olds.Join(news, i => i.GUID, i => i.GUID, (o, n) => (o, n)).ToList();

      if (!parent.IsBelmetoApproved.Total) {
        UpdateNotAPList<TModel, TParent>(olds, news, updates);
      } else {
        // On an approved parent nothing is added or removed; matched items are only overwritten.
        UpdateAPList(updates);
      }
    }

    [ExcludeFromCodeCoverage]
    protected virtual void UpdateChildren<TModel, TParent>(IEnumerable<TModel> lst, Func<TModel, Guid> itemKeySelector, TParent parent) where TModel : BaseSettingsContainer where TParent : IBaseSettings, IBelmetoApproved {

      // Containers of an approved parent are left untouched entirely.
      if (parent.IsBelmetoApproved.Total) {
        return;
      }

      var childRepo = _factory.GetSettingStore<TModel>();
      // Temporary stored items are skipped, so they are never removed or paired here.
      var olds = childRepo.ReadAll().Where(i => !i.IsTemp && itemKeySelector(i) == parent.GUID).ToList();
      var news = lst.Where(i => itemKeySelector(i) == parent.GUID).ToList();

      var updates = olds.Join(news, i => i.GUID, i => i.GUID, (o, n) => (o, n)).ToList();

      UpdateNotAPListBSContainer(olds, news, updates);
    }

    protected virtual void UpdateNotAPList<TModel, TParent>(IReadOnlyCollection<TModel> olds, IReadOnlyCollection<TModel> news, IEnumerable<(TModel o, TModel n)> updates)
        where TModel : BaseSettingsWithParent<TParent> where TParent : IBaseSettings, IBelmetoApproved {

      var repo = _factory.GetSettingStore<TModel>();
      var oldsGuids = olds.Select(o => o.GUID).ToList();
      var newGuids = news.Select(n => n.GUID).ToList();

      // delete all which are in old but not in new
      var removeSettings = olds.Where(o => !newGuids.Contains(o.GUID));
      // Removal runs before the updates and the adds.
      removeSettings.ForEach(RemoveItemSettings);

      // add all which are not yet in old but in new
      var addSettings = news.Where(n => !oldsGuids.Contains(n.GUID)).ToList();

      // update being APL, apply the base values
      foreach (var u in updates) {
        // Matched stored items are filled from the incoming item in place rather than replaced.
        u.o.FillFromAndSetToBaseAndOverride(u.n);
      }

      // add all missing and apply overrride flags.
      foreach (var n in addSettings) {
        // Keeping the incoming GUID lets the next sync pair this item instead of adding it again.
        repo.CloneWithSameGuidAndAdd(n, false);
      }
    }

    protected virtual void UpdateNotAPListBSContainer<TModel>(IReadOnlyCollection<TModel> olds, IReadOnlyCollection<TModel> news, IEnumerable<(TModel o, TModel n)> updates)
        where TModel : BaseSettingsContainer {

      var repo = _factory.GetSettingStore<TModel>();
      var oldsGuids = olds.Select(o => o.GUID).ToList();
      var newGuids = news.Select(n => n.GUID).ToList();

      // delete all which are in old but not in new
      var removeSettings = olds.Where(o => !newGuids.Contains(o.GUID));
      removeSettings.ForEach(RemoveItemSettings);

      // add all which are not yet in old but in new
      var addSettings = news.Where(n => !oldsGuids.Contains(n.GUID)).ToList();

      // update being APL, apply the base values
      foreach (var u in updates) {
        // Containers are filled without touching base or override values.
        u.o.FillFrom(u.n);
      }

      // add all missing and apply overrride flags.
      foreach (var n in addSettings) {
        repo.CloneWithSameGuidAndAdd(n, false);
      }
    }

    protected virtual void UpdateAPList<TModel>(IEnumerable<(TModel o, TModel n)> updates) where TModel : BaseSettings {
      foreach (var u in updates) {
        u.o.FillFromAndSetToOverride(u.n);
      }
    }

    /// <summary>
    /// No parent filter or approval check applies; both lists are reconciled exactly as given.
    /// </summary>
    [ExcludeFromCodeCoverage]
    protected virtual void UpdateChildren(IReadOnlyCollection<SlotExtruderMaterialSetting> newSEMSettings, IReadOnlyCollection<SlotExtruderMaterialSetting> oldSEMSettings) {

      var oldSEMSettingsLocal = oldSEMSettings;
      var newSEMSettingsLocal = newSEMSettings;
      var updates = oldSEMSettingsLocal.Join(newSEMSettingsLocal, i => i.GUID, i => i.GUID, (o, n) => (o, n)).ToList();

      UpdateNotAPListBSContainer(oldSEMSettings, newSEMSettings, updates);
    }
  }
}
