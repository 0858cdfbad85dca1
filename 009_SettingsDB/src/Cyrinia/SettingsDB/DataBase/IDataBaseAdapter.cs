using System;
using System.Collections.ObjectModel;

namespace Cyrinia.SettingsDB.DataBase
{
    public interface IDataBaseAdapter<T> : IDisposable where T : class
    {
        void AddToDb(T settings);
        void WriteToDb(T settings);
        ObservableCollection<T> GetAll();
        void Delete(Guid guid);
        void Update(T obj);
        void FillDefaultValueForMigratedColumns();
    }
}
