/*
 * Gives a settings store for each settings type, the one session store and the export/import
 * helper. It also builds a SessionModel from a printer, a profile and the SEM models of the
 * current session.
 */
using Cyrinia.SettingsDB.Helpers;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Cyrinia.SettingsDB.Stores;

namespace Cyrinia.SettingsDB.Factory;

public interface IStoreFactory
{
    ISettingsStore<T> GetSettingStore<T>()
        where T : class, IBaseSettings;

    ISessionStore SessionStore { get; }
    
    IExportImportHelper ExportImportHelper { get; }

    SessionModel CreateSessionModel(PrinterSettings printer, ProfileSettings profile, List<ISEMModel> currentSessionSems);
}
