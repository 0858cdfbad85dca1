/*
 * Keeps an in-memory observable list of settings objects, loaded from a database adapter, and
 * mirrors changes back to that adapter unless an item is flagged temporary. The constructor loads
 * the list and subscribes to each item's property changes. A collection-changed handler keeps
 * those subscriptions matched to list membership, so any property change on a non-temp item in the
 * list triggers a database update. New items and clones come from the factory and usually pass
 * through Add. Lookups query the in-memory list, not the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.DataBase;
using System.ComponentModel;
using Cyrinia.SettingsDB.Factory;
using Cyrinia.LM;
using Cyrinia.LM.Enums;
using Unity.Interception.Utilities;


namespace Cyrinia.SettingsDB.Stores
{
    public class SettingsStore<T> : ISettingsStore<T> where T : class, IBaseSettings
    {
        #region PROPERTIES

        public ObservableCollection<T> Settings { get; private set; }

        #endregion

        #region FIELDS

        private readonly ISettingsFactory<T> _settingsFactory;
        private readonly IDataBaseAdapter<T> _dataBaseAdapter;

        #endregion

        #region CONSTRUCTOR

        public SettingsStore(IDataBaseAdapter<T> dataBaseAdapter, ISettingsFactory<T> settingsFactory)
        {
            _dataBaseAdapter = dataBaseAdapter;
            _settingsFactory = settingsFactory;
            // Items already in the loaded collection are subscribed by the loop below, because the
            // CollectionChanged handler attached afterwards only sees later additions.
            Settings = _dataBaseAdapter.GetAll();
            foreach (var settings in Settings)
            {
                ((INotifyPropertyChanged)settings).PropertyChanged += SettingsElement_PropertyChanged;
            }
            Settings.CollectionChanged += Settings_CollectionChanged;
        }

        #endregion

        #region METHODS

        public T CreateAndAdd(bool isTemp)
        {
            var settings = _settingsFactory.CreateSettings(isTemp);
            Add(settings);
            return settings;
        }

        public T CreateAndAdd(Guid parentGuid, bool isTemp)
        {
            var settings = _settingsFactory.CreateSettings(parentGuid, isTemp);
            Add(settings);
            return settings;
        }


        public void Add(T item)
        {
            // The database insert runs before the list add, so if the insert throws, the list is
            // left unchanged.
            if (!item.IsTemp)
                _dataBaseAdapter.AddToDb(item);
            Settings.Add(item);
        }

        /// <summary>
        /// This skips the database insert, but the item is still subscribed through
        /// CollectionChanged. Later edits are therefore written via Update once it is not temp.
        /// </summary>
        public void AddToSettings(T item)
        {
            Settings.Add(item);
        }

        public void WriteToDB(T item)
        {
            _dataBaseAdapter.WriteToDb(item);
            // Once IsTemp is cleared, later property changes on this item are routed to Update.
            item.IsTemp = false;
        }


        public void CloneWithSameGuidAndAdd(T item, bool isTemp)
        {
            var settings = _settingsFactory.CreateSettings(item);
            settings.IsTemp = isTemp;
            // The clone shares the source GUID, so Read(guid, isTemp) tells the two apart only by
            // their IsTemp flags.
            settings.SetGuid(item.GUID);
            Add(settings);
        }

        public IList<T> GetAllFromDb()
        {
            // This returns a fresh list separate from Settings, and its items carry no change
            // subscription.
            return _dataBaseAdapter.GetAll().ToList();
        }
        
        private void UpdateInDB(T e)
        {
            if (!e.IsTemp)
                _dataBaseAdapter.Update(e);
        }
        
        private void SettingsElement_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateInDB(sender as T);
        }

        public void Remove(T settings)
        {
            // Removing from the list first unsubscribes the change handler. The database row is
            // then deleted by GUID only for non-temp items.
            RemoveWithoutDB(settings);
            if (!settings.IsTemp)
                _dataBaseAdapter.Delete(settings.GUID);
        }

        public void RemoveWithoutDB(T settings)
        {
            Settings.Remove(settings);
        }

        public T Clone(T settings, bool newTemp)
        {
            var clone = _settingsFactory.CreateSettings(settings);
            clone.IsTemp = newTemp;
            Add(clone);
            return clone;
        }

        public T Clone(T settings, Guid parentGuid, bool newTemp)
        {
            var clone = _settingsFactory.CreateSettings(settings, parentGuid);
            clone.IsTemp = newTemp;
            Add(clone);
            return clone;
        }

        public T CloneWithoutDB(T settings, bool newTemp)
        {
            var clone = _settingsFactory.CreateSettings(settings);
            clone.IsTemp = newTemp;
            return clone;
        }

        public void ChangeSettingsEdition(Edition edition)
        {
            Settings.ForEach(e => e.SyncEdition());
        }

        #endregion

        #region LINQ

        public T Read(Func<T, bool> predicate)
        {
            return Settings.FirstOrDefault(predicate);
        }
        
        public T Read(Guid guid, bool isTemp)
        {
            // SingleOrDefault returns null when nothing matches and throws if two items share the
            // same GUID and temp flag.
            return Settings.SingleOrDefault(e => e.GUID == guid && e.IsTemp == isTemp);
        }

        public IEnumerable<T> ReadByParent(IBaseSettings parent)
        {
            // Cast throws if an item does not implement IBaseSettingsWithParent. The query is
            // deferred, so it reflects the list at enumeration time.
            return Settings.Cast<IBaseSettingsWithParent>().Where(e => e.ParentGUID == parent.GUID && e.IsTemp == parent.IsTemp).Cast<T>();
        }

        public IEnumerable<T> ReadByParent(Guid parentGuid, bool isTemp)
        {
            return Settings.Cast<IBaseSettingsWithParent>().Where(e => e.ParentGUID == parentGuid && e.IsTemp == isTemp).Cast<T>();
        }

        public IEnumerable<T> ReadAll()
        {
            // This returns the live collection itself, so callers see later additions and
            // removals.
            return Settings;
        }

        public IEnumerable<TResult> ReadAll<TResult>(Func<T, TResult> selector)
        {
            return Settings.Select(selector);
        }

        #endregion


        private void Settings_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove actions change subscriptions; any other action leaves handlers
            // as they are.
            if (e.Action == NotifyCollectionChangedAction.Add)
                foreach (var newItem in e.NewItems)
                    ((INotifyPropertyChanged)(T)newItem).PropertyChanged += SettingsElement_PropertyChanged;
            else if (e.Action == NotifyCollectionChangedAction.Remove)
                foreach (var oldItem in e.OldItems)
                    ((INotifyPropertyChanged)(T)oldItem).PropertyChanged -= SettingsElement_PropertyChanged;
        }
    }
}
