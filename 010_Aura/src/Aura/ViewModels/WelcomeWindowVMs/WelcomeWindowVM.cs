/*
 * Builds the welcome screen's child view models from shared services. Every panel is given the
 * same WelcomeWindowCommands instance, so buttons in different panels trigger one set of commands.
 * LicenseStatus is read from the license manager on each access, not stored.
 */
using Aura.CORE;
using Aura.Managers;
using Cyrinia.LM;
using Cyrinia.LM.Enums;
using Cyrinia.SettingsDB.StoreManager;

namespace Aura.ViewModels.WelcomeWindowVMs
{
    public class WelcomeWindowVM
    {
        private readonly LicenseManager _licenseManager;
        public HeaderVM HeaderVM { get; }
        public RecentFilesVM RecentFilesVM { get; }
        public SamplesVM SamplesVM { get; }
        public WhatsNewVM WhatsNewVM { get; }
        public ActivateTrialVM ActivateTrialVM { get; }
        public LicenseStatus LicenseStatus { get => _licenseManager.LicenseStatus; }

        public WelcomeWindowVM(LicenseManager licenseManager,
            StoreManager storeManager,
            UpdateManager updateManager,
            WelcomeWindowCommands wwCommands)
        {
            // Only the license manager is kept as a field; the other services are handed straight
            // to the children.
            _licenseManager = licenseManager;
            HeaderVM = new HeaderVM(updateManager, licenseManager, wwCommands);
            RecentFilesVM = new RecentFilesVM(storeManager, wwCommands);
            SamplesVM = new SamplesVM(storeManager, licenseManager, wwCommands);
            WhatsNewVM = new WhatsNewVM(wwCommands, licenseManager);
            // ActivateTrialVM receives only the commands, no services.
            ActivateTrialVM = new ActivateTrialVM(wwCommands);
        }
    }
}
