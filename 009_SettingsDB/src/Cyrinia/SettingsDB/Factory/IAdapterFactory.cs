/*
 * Returns a database adapter for a settings type, either the default one or one bound to a given
 * path.
 */
using Cyrinia.SettingsDB.DataBase;
using Cyrinia.SettingsDB.Settings;

namespace Cyrinia.SettingsDB.Factory;

public interface IAdapterFactory
{
    IDataBaseAdapter<T> GetAdapter<T>()
        where T : class, IBaseSettings;
    IDataBaseAdapter<T> GetAdapter<T>(string path)
        where T : class, IBaseSettings;
}
