using System;
using System.Windows;
using Aura.Managers;
using Cyrinia.SettingsDB.DataBase;
using Cyrinia.SettingsDB.Factory;
using Cyrinia.SettingsDB.StoreManager;
using GUILib.Localization;
using Microsoft.Extensions.Logging.Abstractions;
using LicenseManager = Cyrinia.LM.LicenseManager;

namespace Aura
{
    /// <summary>
    /// Starts the GUI: the licence manager, the user's preferences and hotkeys, the settings database, the update
    /// manager, then the main window, which creates the rest.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var licenseManager = new LicenseManager();
            var settingsManager = new SettingsManager();
            LocalizationProvider.Instance.SetLanguage(settingsManager.LanguageSelected);
            var hotkeysManager = new HotkeysManager();

            InitialDataBase.InitDataBase();
            var storeManager = new StoreManager(new StoreFactory(new AdapterFactory(OnDbUpdateFail)), licenseManager, NullLogger.Instance);
            var updateManager = new UpdateManager(settingsManager, Shutdown);

            MainWindow = new MainWindow(licenseManager, settingsManager, hotkeysManager, storeManager, updateManager);
            MainWindow.Show();
        }

        private static void OnDbUpdateFail(object sender, Exception e)
        {
            MessageBox.Show(e.Message, "Aura", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
