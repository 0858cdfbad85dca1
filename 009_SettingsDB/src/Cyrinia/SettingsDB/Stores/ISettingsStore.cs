/*
 * Store for one settings type that keeps an observable Settings collection next to the database.
 * It creates, adds, clones and removes settings, and reads them by GUID, by parent or all at once.
 * Separate AddToSettings and WithoutDB members work on the collection.
 */
using System.Collections.ObjectModel;
using Cyrinia.LM.Enums;
using Cyrinia.SettingsDB.Settings;

namespace Cyrinia.SettingsDB.Stores;

public interface ISettingsStore<T>
    where T : class, IBaseSettings
{
    ObservableCollection<T> Settings { get; }

    IList<T> GetAllFromDb();

    T CreateAndAdd(bool isTemp);

    T CreateAndAdd(Guid parentGuid, bool isTemp);

    void Add(T item);

    void AddToSettings(T item);

    void WriteToDB(T item);

    void CloneWithSameGuidAndAdd(T item, bool isTemp);

    void Remove(T settings);

    void RemoveWithoutDB(T settings);

    T Clone(T settings, bool newTemp);

    T Clone(T settings, Guid parentGuid, bool newTemp);

    T CloneWithoutDB(T settings, bool newTemp);
    
    void ChangeSettingsEdition(Edition edition);

    T Read(Guid guid, bool isTemp);

    IEnumerable<T> ReadByParent(Guid parentGuid, bool isTemp);

    IEnumerable<T> ReadAll();

    IEnumerable<TResult> ReadAll<TResult>(Func<T, TResult> selector);
}
