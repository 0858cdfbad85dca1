using System.Collections.Generic;
using Cyrinia.Settings.Memento;

namespace Cyrinia.Settings;

public interface ISettingFileSerializer
{
    IEnumerable<IMaterialPMemento> ImportMaterialsP(string path);
    ISessionMemento GetLastSession();
    ISessionMemento ImportSession(string path);
    IEnumerable<T> GetUsers<T>() where T : ISettingsMemento;
    IEnumerable<T> GetDefaults<T>() where T : ISettingsMemento;
    IEnumerable<T> Import<T>(string path) where T : ISettingsMemento;
    string GetPath(object memento);
    void UpdateNameToUnique(ISettingsMemento memento);
    void SaveMemento(object memento);
    void ExportMementos<T>(IEnumerable<T> mementos, string path) where T : class;
    void RemoveMemento(ISettingsMemento memento);
    bool FileExists(string path);
}
