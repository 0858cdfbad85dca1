using Cyrinia.SettingsDB.Helpers;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Cyrinia.SettingsDB.Settings.ProjectSettings;
using Cyrinia.SettingsDB.Stores;
using System;
using System.Collections.Generic;

namespace Cyrinia.SettingsDB.Factory
{
    /// <summary>
    /// Creates every store once in the constructor from one IAdapterFactory: ten typed settings
    /// stores, a session store and an export/import helper. Each SettingsStore pairs the adapter
    /// that adapterFactory returns for its type with the factory that creates objects of that type.
    /// Callers fetch a typed store through GetSettingStore&lt;T&gt;, which chooses among the
    /// prebuilt instances by exact type. CreateSessionModel combines the session currently held by
    /// SessionStore with a printer, a profile and a list of ISEMModel.
    /// </summary>
    public class StoreFactory : IStoreFactory
    {
        /// <summary>
        /// These fields are readonly and set only in the constructor. GetSettingStore&lt;T&gt;
        /// hands out these same instances, so every caller that asks for a given type shares one
        /// store.
        /// </summary>
        private readonly ISettingsStore<ProfileSettings> profileStore;
        private readonly ISettingsStore<CompositeSettings> compositeStore;
        private readonly ISettingsStore<ExtruderCSettings> extruderCStore;
        private readonly ISettingsStore<ExtruderPSettings> extruderPStore;
        private readonly ISettingsStore<PlasticSettings> plasticStore;
        private readonly ISettingsStore<PrinterSettings> printerStore;
        private readonly ISettingsStore<SlotSettings> slotStore;
        private readonly ISettingsStore<PMSettings> pmStore;
        private readonly ISettingsStore<SlotExtruderMaterialSetting> slotExtruderMaterialStore;
        private readonly ISettingsStore<RecentProject> recentProjectStore;
        private ISessionStore sessionStore;
        private IExportImportHelper exportImportHelper;

        public ISessionStore SessionStore { get => sessionStore; private set => sessionStore = value; }
        public IExportImportHelper ExportImportHelper { get => exportImportHelper; private set => exportImportHelper = value; }

        /// <summary>
        /// If adapterFactory cannot supply an adapter for any listed type, construction fails. No
        /// store is created lazily later.
        /// </summary>
        public StoreFactory(IAdapterFactory adapterFactory)
        {
            profileStore = new SettingsStore<ProfileSettings>(
                adapterFactory.GetAdapter<ProfileSettings>(),
                new ProfileSettingsFactory());
            compositeStore = new SettingsStore<CompositeSettings>(
                adapterFactory.GetAdapter<CompositeSettings>(),
                new CompositeSettingsFactory());
            extruderCStore = new SettingsStore<ExtruderCSettings>(
                adapterFactory.GetAdapter<ExtruderCSettings>(),
                new ExtruderCSettingsFactory());
            extruderPStore = new SettingsStore<ExtruderPSettings>(
                adapterFactory.GetAdapter<ExtruderPSettings>(),
                new ExtruderPSettingsFactory());
            plasticStore = new SettingsStore<PlasticSettings>(
                adapterFactory.GetAdapter<PlasticSettings>(),
                new PlasticSettingsFactory());
            printerStore = new SettingsStore<PrinterSettings>(
                adapterFactory.GetAdapter<PrinterSettings>(),
                new PrinterSettingsFactory());
            slotStore = new SettingsStore<SlotSettings>(
                adapterFactory.GetAdapter<SlotSettings>(),
                new SlotSettingsFactory());
            slotExtruderMaterialStore = new SettingsStore<SlotExtruderMaterialSetting>(
                adapterFactory.GetAdapter<SlotExtruderMaterialSetting>(),
                new SlotExtruderMaterialSettingsFactory());
            pmStore = new SettingsStore<PMSettings>(
                adapterFactory.GetAdapter<PMSettings>(),
                new PMSettingsFactory());
            // The session store is built with the SessionSettings adapter. GetSettingStore<T>
            // never returns it; callers reach it only through the SessionStore property, and
            // CreateSessionModel reads from it.
            SessionStore = new SessionStore(
                adapterFactory.GetAdapter<SessionSettings>(),
                new SessionSettingsFactory());
            recentProjectStore = new SettingsStore<RecentProject>(
                adapterFactory.GetAdapter<RecentProject>(),
                new RecentlyProjectsFactory());
            // The helper gets the whole adapter factory rather than a single adapter.
            ExportImportHelper = new ExportImportHelper(adapterFactory);
        }

        public ISettingsStore<T> GetSettingStore<T>() where T : class, IBaseSettings
        {
            // Types are matched by exact equality. For example, T = SlotSettings matches the slot
            // branch and returns slotStore. A subclass of a listed type matches no branch and
            // reaches the throw. Each as cast succeeds because the field's type argument equals T.
            var type = typeof(T);
            if (type == typeof(ProfileSettings)) return profileStore as ISettingsStore<T>;
            if (type == typeof(CompositeSettings)) return compositeStore as ISettingsStore<T>;
            if (type == typeof(ExtruderCSettings)) return extruderCStore as ISettingsStore<T>;
            if (type == typeof(ExtruderPSettings)) return extruderPStore as ISettingsStore<T>;
            if (type == typeof(PlasticSettings)) return plasticStore as ISettingsStore<T>;
            if (type == typeof(PrinterSettings)) return printerStore as ISettingsStore<T>;
            if (type == typeof(SlotSettings)) return slotStore as ISettingsStore<T>;
            if (type == typeof(SlotExtruderMaterialSetting)) return slotExtruderMaterialStore as ISettingsStore<T>;
            if (type == typeof(PMSettings)) return pmStore as ISettingsStore<T>;
            if (type == typeof(RecentProject)) return recentProjectStore as ISettingsStore<T>;

            // Reached for any T without a store above. That includes SessionSettings, and also
            // MaskRule, LayupRule, ProjectInfo and EntityWithLayupData, whose factories exist but
            // have no store here.
            throw new Exception();
        }

        public SessionModel CreateSessionModel(PrinterSettings printer, ProfileSettings profile, List<ISEMModel> currentSessionSems)
        {
            // Session is read from SessionStore at call time, so each model gets whatever session
            // the store holds at that moment. The printer, profile and currentSessionSems list go
            // straight to the SessionModel constructor.
            return new SessionModel(
                SessionStore.Session,
                printer,
                profile,
                currentSessionSems);
        }
    }
}
