using Cyrinia.Settings.Memento;
using Cyrinia.Settings.Stores;

namespace Cyrinia.Settings.Session;

public interface ISessionHelperWrapper
{
    void SynchronizePrinter(ISessionMemento session, ISettingsStore<IPrinterMemento> printerStore, ISettingsFactory factory);
    void SynchronizeMaterials(ISessionMemento session, ISettingsStore<IMaterialPMemento> plasticStore, ISettingsStore<IMaterialFMemento> fiberStore, ISettingsFactory factory);
    void SynchronizeProfile(ISessionMemento session, ISettingsStore<IProfileMemento> profileStore, ISettingsFactory factory);
}
