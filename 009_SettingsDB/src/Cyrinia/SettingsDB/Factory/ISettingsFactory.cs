/*
 * Builds settings of type T: new ones, new ones under a parent GUID, from a DataRow, or as a copy
 * of existing settings, with an option to give the copy a new parent.
 */
using System.Data;
using Cyrinia.SettingsDB.Settings;

namespace Cyrinia.SettingsDB.Factory;

public interface ISettingsFactory<T> where T : IBaseSettings
{
    T CreateSettings(bool isTemp);

    T CreateSettings(Guid parentGuid, bool isTemp);
    
    T CreateSettings(DataRow row);

    T CreateSettings(T settings);

    T CreateSettings(T settings, Guid newParentGuid);
}
