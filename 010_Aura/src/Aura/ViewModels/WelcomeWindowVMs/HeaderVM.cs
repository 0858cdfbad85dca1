/*
 * Supplies the header of the welcome window. It shows the current license edition, with a premium
 * suffix when one applies, and the application version. When the update manager already holds
 * update information, it also shows the new version. Its update command forwards to the shared
 * command that opens the update window.
 */
using Aura.Managers;
using Cyrinia.LM;
using Prism.Commands;
using GUILib.Localization;
using Aura.CORE;

namespace Aura.ViewModels.WelcomeWindowVMs
{
    public class HeaderVM
    {
        WelcomeWindowCommands _wwCommands;

        LicenseManager _licenseManager;

        /// <summary>
        /// Computed on every read from the license manager's current state rather than stored, so
        /// it reflects the edition at the moment of the read.
        /// </summary>
        public string EditionInfo
        {
            get
            {
                var edition = _licenseManager.GetCurrentMaxEdition();
                // The edition value selects a key from the edition name dictionary, and that key
                // is localized from the AuraInfo section.
                var editionString = LocalizationProvider.Instance.GetString("AuraInfo", DictionariesForVMs.LicenseDictionaries.EditionNameDict[edition] ?? "");

                // Premium is appended after a slash, so an edition with premium reads as
                // "<edition> / <premium>".
                var premiumString = _licenseManager.HasPremium ? " / " + LocalizationProvider.Instance.GetString("AuraInfo", "AuraEditionPremium") : "";

                return editionString + premiumString;
            }
        }

        public bool IsUpdateAvalible { get; private set; }

        public string VersionInfo { get; private set; }

        public string NewVersionInfo { get; set; }

        /// <summary>
        /// Установить обновление
        /// </summary>
        public DelegateCommand UpdateCommand { get; private set; }

        public HeaderVM(UpdateManager updateManager, LicenseManager licenseManager, WelcomeWindowCommands wwCommands)
        {
            UpdateCommand = new DelegateCommand(UpdateCommandExecute, UpdateCommandCanExecute);

            _licenseManager = licenseManager;

            // The displayed version is a fixed string and is not read from the assembly.
            VersionInfo = "v2.6.2.7";

            // Any non-null update info counts as an available update; NewVersionInfo stays null
            // otherwise.
            IsUpdateAvalible = updateManager.UpdateInfo != null;
            if (IsUpdateAvalible)
            {
                // The "d" format writes the release date in the current culture's short date
                // pattern.
                NewVersionInfo = $" Update v.{updateManager.UpdateInfo.Version} ({updateManager.UpdateInfo.VersionDate:d})";
            }


            _wwCommands = wwCommands;
        }
        private void UpdateCommandExecute()
        {
            _wwCommands.OpenUpdateWindow.Execute();
        }

        private bool UpdateCommandCanExecute()
        {
            return true;
        }
    }
}
