/*
 * Puts the static SessionHelper synchronization calls behind an instance of ISessionHelperWrapper,
 * so callers can hold them through the interface. Each method passes its arguments unchanged to
 * the SessionHelper method of the same name and adds no logic of its own.
 */
using Cyrinia.Settings.Memento;
using Cyrinia.Settings.Session;
using Cyrinia.Settings.Stores;

namespace Cyrinia.Settings.Session
{
    public class SessionHelperWrapper : ISessionHelperWrapper
    {
        public void SynchronizePrinter(ISessionMemento session, ISettingsStore<IPrinterMemento> printerStore, ISettingsFactory factory)
        {
            SessionHelper.SynchronizePrinter(session, printerStore, factory);
        }

        /// <summary>
        /// Materials need two stores, passed through in the same order: the IMaterialPMemento
        /// store, then the IMaterialFMemento store.
        /// </summary>
        public void SynchronizeMaterials(ISessionMemento session, ISettingsStore<IMaterialPMemento> plasticStore, ISettingsStore<IMaterialFMemento> fiberStore, ISettingsFactory factory)
        {
            SessionHelper.SynchronizeMaterials(session, plasticStore, fiberStore, factory);
        }

        public void SynchronizeProfile(ISessionMemento session, ISettingsStore<IProfileMemento> profileStore, ISettingsFactory factory)
        {
            SessionHelper.SynchronizeProfile(session, profileStore, factory);
        }
    }
}
