/*
 * Maps each settings type to an IDataBaseAdapter that pairs a per-type settings factory with an
 * SQLiteDataAdapterWrapper. The main constructor builds one adapter per type up front, so
 * GetAdapter<T>() hands every caller the same shared instance. GetAdapter<T>(string path) instead
 * builds a fresh adapter on each call and covers a partly different set of types. Both lookups
 * test typeof(T) against a fixed list in order and throw a plain Exception when nothing matches.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Cyrinia.SettingsDB.DataBase;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Cyrinia.SettingsDB.Settings.ProjectSettings;

namespace Cyrinia.SettingsDB.Factory
{
    [ExcludeFromCodeCoverage]
    public class AdapterFactory : IAdapterFactory
    {
        #region DataBase Adapter

        /// <summary>
        /// Assigned only in the main constructor, so the instance returned for a type stays the
        /// same for the life of this factory; the dummy constructor leaves every one of these
        /// fields null.
        /// </summary>
        private readonly IDataBaseAdapter<ProfileSettings> profileSettingsAdapter;
        private readonly IDataBaseAdapter<CompositeSettings> compositeSettingsAdapter;
        private readonly IDataBaseAdapter<ExtruderCSettings> extrudercSettingsAdapter;
        private readonly IDataBaseAdapter<ExtruderPSettings> extruderpSettingsAdapter;
        private readonly IDataBaseAdapter<PlasticSettings> plasticSettingsAdapter;
        private readonly IDataBaseAdapter<PrinterSettings> printerSettingsAdapter;
        private readonly IDataBaseAdapter<SlotSettings> slotSettingsAdapter;
        private readonly IDataBaseAdapter<SessionSettings> sessionSettingsAdapter;
        private readonly IDataBaseAdapter<PMSettings> pmSettingsAdapter;
        private readonly IDataBaseAdapter<SlotExtruderMaterialSetting> slotExtruderMaterialSettingAdapter;
        private readonly IDataBaseAdapter<RecentProject> recentProjectAdapter;

        #endregion

        /// <summary>
        /// Each wrapper receives the delegate held here when it is built; because delegates are
        /// immutable, a handler added later through DbUpdateFail creates a new delegate in this
        /// field and reaches only wrappers created afterwards.
        /// </summary>
        private EventHandler<Exception>? dbUpdateFail;

        private event EventHandler<Exception>? DbUpdateFail
        {
            add { dbUpdateFail += value; }
            remove { dbUpdateFail -= value; }
        }

        /// <summary>
        /// Stores only the handler and builds no adapters, so GetAdapter&lt;T&gt;() returns null
        /// for the listed types (as on a null field yields null), while GetAdapter&lt;T&gt;(string)
        /// still builds new ones; the bool is not read.
        /// </summary>
        public AdapterFactory(bool dummy, EventHandler<Exception> dbUpdateFail)
        {
            this.dbUpdateFail = dbUpdateFail;
        }

        /// <summary>
        /// The handler must be stored before the eleven adapters are built, because every wrapper
        /// reads this.dbUpdateFail; in the reverse order each would receive null.
        /// </summary>
        public AdapterFactory(EventHandler<Exception> dbUpdateFail)
        {
            this.dbUpdateFail = dbUpdateFail;

            profileSettingsAdapter = new DataBaseAdapter<ProfileSettings>(new ProfileSettingsFactory(), new SQLiteDataAdapterWrapper(this.dbUpdateFail));
            compositeSettingsAdapter = new DataBaseAdapter<CompositeSettings>(new CompositeSettingsFactory(), new SQLiteDataAdapterWrapper(this.dbUpdateFail));
            extrudercSettingsAdapter = new DataBaseAdapter<ExtruderCSettings>(new ExtruderCSettingsFactory(), new SQLiteDataAdapterWrapper(this.dbUpdateFail));
            extruderpSettingsAdapter = new DataBaseAdapter<ExtruderPSettings>(new ExtruderPSettingsFactory(), new SQLiteDataAdapterWrapper(this.dbUpdateFail));
            plasticSettingsAdapter = new DataBaseAdapter<PlasticSettings>(new PlasticSettingsFactory(), new SQLiteDataAdapterWrapper(this.dbUpdateFail));
            printerSettingsAdapter = new DataBaseAdapter<PrinterSettings>(new PrinterSettingsFactory(), new SQLiteDataAdapterWrapper(this.dbUpdateFail));
            slotSettingsAdapter = new DataBaseAdapter<SlotSettings>(new SlotSettingsFactory(), new SQLiteDataAdapterWrapper(this.dbUpdateFail));
            sessionSettingsAdapter = new DataBaseAdapter<SessionSettings>(new SessionSettingsFactory(), new SQLiteDataAdapterWrapper(this.dbUpdateFail));
            pmSettingsAdapter = new DataBaseAdapter<PMSettings>(new PMSettingsFactory(), new SQLiteDataAdapterWrapper(this.dbUpdateFail));
            slotExtruderMaterialSettingAdapter = new DataBaseAdapter<SlotExtruderMaterialSetting>(new SlotExtruderMaterialSettingsFactory(), new SQLiteDataAdapterWrapper(this.dbUpdateFail));
            recentProjectAdapter = new DataBaseAdapter<RecentProject>(new RecentlyProjectsFactory(), new SQLiteDataAdapterWrapper(this.dbUpdateFail));

            // Called only for the profile adapter and only here; adapters from
            // GetAdapter<T>(string) never get this call.
            profileSettingsAdapter.FillDefaultValueForMigratedColumns();
        }

        /// <summary>
        /// The as cast cannot fail once typeof(T) matched; it is there because the compiler cannot
        /// turn IDataBaseAdapter&lt;PlasticSettings&gt; into IDataBaseAdapter&lt;T&gt; directly.
        /// For example, GetAdapter&lt;PlasticSettings&gt;() fails four checks and returns
        /// plasticSettingsAdapter.
        /// </summary>
        public IDataBaseAdapter<T> GetAdapter<T>() where T : class, IBaseSettings
        {
            if (typeof(T) == typeof(ProfileSettings)) return profileSettingsAdapter as IDataBaseAdapter<T>;
            if (typeof(T) == typeof(CompositeSettings)) return compositeSettingsAdapter as IDataBaseAdapter<T>;
            if (typeof(T) == typeof(ExtruderCSettings)) return extrudercSettingsAdapter as IDataBaseAdapter<T>;
            if (typeof(T) == typeof(ExtruderPSettings)) return extruderpSettingsAdapter as IDataBaseAdapter<T>;
            if (typeof(T) == typeof(PlasticSettings)) return plasticSettingsAdapter as IDataBaseAdapter<T>;
            if (typeof(T) == typeof(PrinterSettings)) return printerSettingsAdapter as IDataBaseAdapter<T>;
            if (typeof(T) == typeof(SlotSettings)) return slotSettingsAdapter as IDataBaseAdapter<T>;
            if (typeof(T) == typeof(SessionSettings)) return sessionSettingsAdapter as IDataBaseAdapter<T>;
            if (typeof(T) == typeof(PMSettings)) return pmSettingsAdapter as IDataBaseAdapter<T>;
            if (typeof(T) == typeof(SlotExtruderMaterialSetting)) return slotExtruderMaterialSettingAdapter as IDataBaseAdapter<T>;
            if (typeof(T) == typeof(RecentProject)) return recentProjectAdapter as IDataBaseAdapter<T>;
            throw new Exception();
        }

        /// <summary>
        /// Builds a new adapter and wrapper on every call, so two calls with the same path give two
        /// separate adapters. This list adds EntityWithLayupData, LayupRule, MaskRule and
        /// ProjectInfo but has no RecentProject branch, so GetAdapter&lt;RecentProject&gt;(path)
        /// throws.
        /// </summary>
        public IDataBaseAdapter<T> GetAdapter<T>(string path) where T : class, IBaseSettings
        {
            if (typeof(T) == typeof(ProfileSettings)) return new DataBaseAdapter<ProfileSettings>(new ProfileSettingsFactory(), new SQLiteDataAdapterWrapper(dbUpdateFail), path) as IDataBaseAdapter<T>;
            if (typeof(T) == typeof(CompositeSettings)) return new DataBaseAdapter<CompositeSettings>(new CompositeSettingsFactory(), new SQLiteDataAdapterWrapper(dbUpdateFail), path) as IDataBaseAdapter<T>;
            if (typeof(T) == typeof(ExtruderCSettings)) return new DataBaseAdapter<ExtruderCSettings>(new ExtruderCSettingsFactory(), new SQLiteDataAdapterWrapper(dbUpdateFail), path) as IDataBaseAdapter<T>;
            if (typeof(T) == typeof(ExtruderPSettings)) return new DataBaseAdapter<ExtruderPSettings>(new ExtruderPSettingsFactory(), new SQLiteDataAdapterWrapper(dbUpdateFail), path) as IDataBaseAdapter<T>;
            if (typeof(T) == typeof(PlasticSettings)) return new DataBaseAdapter<PlasticSettings>(new PlasticSettingsFactory(), new SQLiteDataAdapterWrapper(dbUpdateFail), path) as IDataBaseAdapter<T>;
            if (typeof(T) == typeof(PrinterSettings)) return new DataBaseAdapter<PrinterSettings>(new PrinterSettingsFactory(), new SQLiteDataAdapterWrapper(dbUpdateFail), path) as IDataBaseAdapter<T>;
            if (typeof(T) == typeof(SlotSettings)) return new DataBaseAdapter<SlotSettings>(new SlotSettingsFactory(), new SQLiteDataAdapterWrapper(dbUpdateFail), path) as IDataBaseAdapter<T>;
            if (typeof(T) == typeof(SessionSettings)) return new DataBaseAdapter<SessionSettings>(new SessionSettingsFactory(), new SQLiteDataAdapterWrapper(dbUpdateFail), path) as IDataBaseAdapter<T>;
            if (typeof(T) == typeof(SlotExtruderMaterialSetting)) return new DataBaseAdapter<SlotExtruderMaterialSetting>(new SlotExtruderMaterialSettingsFactory(), new SQLiteDataAdapterWrapper(dbUpdateFail), path) as IDataBaseAdapter<T>;
            if (typeof(T) == typeof(PMSettings)) return new DataBaseAdapter<PMSettings>(new PMSettingsFactory(), new SQLiteDataAdapterWrapper(dbUpdateFail), path) as IDataBaseAdapter<T>;
            if (typeof(T) == typeof(EntityWithLayupData)) return new DataBaseAdapter<EntityWithLayupData>(new EntityWithLayupDataFactory(), new SQLiteDataAdapterWrapper(dbUpdateFail), path) as IDataBaseAdapter<T>;
            if (typeof(T) == typeof(LayupRule)) return new DataBaseAdapter<LayupRule>(new LayupRuleFactory(), new SQLiteDataAdapterWrapper(dbUpdateFail), path) as IDataBaseAdapter<T>;
            if (typeof(T) == typeof(MaskRule)) return new DataBaseAdapter<MaskRule>(new MaskRuleFactory(), new SQLiteDataAdapterWrapper(dbUpdateFail), path) as IDataBaseAdapter<T>;
            if (typeof(T) == typeof(ProjectInfo)) return new DataBaseAdapter<ProjectInfo>(new ProjectInfoFactory(), new SQLiteDataAdapterWrapper(dbUpdateFail), path) as IDataBaseAdapter<T>;
            // Reached when T matches none of the fourteen checks above.
            throw new Exception();
        }
    }
}
