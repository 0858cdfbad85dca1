/*
 * Moves settings between callers and a database file at a given path, taking a fresh adapter from
 * the factory for each operation and disposing it once the writes, read or update finish.
 */
using Cyrinia.SettingsDB.DataBase;
using Cyrinia.SettingsDB.Factory;
using Cyrinia.SettingsDB.Settings;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Cyrinia.SettingsDB.Helpers
{
    public class ExportImportHelper : IExportImportHelper
    {
        private readonly IAdapterFactory _adapterFactory;

        public ExportImportHelper(IAdapterFactory adapterFactory)
        {
            _adapterFactory = adapterFactory;
        }


        public void Export<T>(IEnumerable<T> settings, string path) where T : class, IBaseSettings
        {
            var adapter = _adapterFactory.GetAdapter<T>(path);

            // Each setting is written separately through the same adapter, which is disposed only
            // after the last write.
            foreach (var setting in settings)
            {
                adapter.WriteToDb(setting);
            }
            adapter.Dispose();
        }

        public IList<T> Import<T>(string path) where T : class, IBaseSettings
        {
            ObservableCollection<T> settings;
            IDataBaseAdapter<T> adapter = _adapterFactory.GetAdapter<T>(path);
            // The adapter's observable collection is handed back directly, typed as IList.
            settings = adapter.GetAll();
            adapter.Dispose();

            return settings;
        }

        /// <summary>
        /// Updates a single setting object based on its ID property value
        /// </summary>
        public void Update<T>(string path, T obj) where T : class, IBaseSettings
        {
            var adapter = _adapterFactory.GetAdapter<T>(path);
            adapter.Update(obj);
            adapter.Dispose();
        }
    }
}
