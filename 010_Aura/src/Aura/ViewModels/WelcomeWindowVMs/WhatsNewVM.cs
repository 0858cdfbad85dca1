/*
 * Backs the what's-new panel. It reuses the open-project, open-model, new-project and exit
 * commands from WelcomeWindowCommands and adds a link-opening command. It also sizes its scroll
 * area by the current license status.
 */
using Aura.CORE;
using Cyrinia.LM;
using Cyrinia.LM.Enums;
using Prism.Commands;
using System.Diagnostics;

namespace Aura.ViewModels.WelcomeWindowVMs
{
    public class WhatsNewVM
    {
        private readonly LicenseManager _licenseManager;

        public DelegateCommand OpenProjectCommand { get; }
        public DelegateCommand OpenModelCommand { get; }
        public DelegateCommand NewProjectCommand { get; }
        public DelegateCommand ExitCommand { get; private set; }
        public DelegateCommand<string> OpenLinkCommand { get; private set; }
        public LicenseStatus LicenseStatus { get { return _licenseManager.LicenseStatus; } }
        /// <summary>
        /// TrialExpired, TrialValid or ActivationRequired give 430; any other status gives 210. The
        /// value is recomputed on every read. The class raises no change notifications, so a
        /// binding updates only when it re-reads the property.
        /// </summary>
        public double ScrollBarHeight { get
            {
                if (LicenseStatus == LicenseStatus.TrialExpired ||
                    LicenseStatus == LicenseStatus.TrialValid ||
                    LicenseStatus == LicenseStatus.ActivationRequired)
                    return 430;
                else return 210;
            } }

        public WhatsNewVM(WelcomeWindowCommands wwCommands, LicenseManager licenseManager)
        {
            // Always executable; whatever string the view passes as the parameter is opened.
            OpenLinkCommand = new DelegateCommand<string>(OpenLinkCommandExecute, link => true);

            OpenProjectCommand = wwCommands.OpenProjectCommand;
            OpenModelCommand = wwCommands.OpenModelCommand;
            NewProjectCommand = wwCommands.OpenNewProjectCommand;
            ExitCommand = wwCommands.CloseWelcomeWindow;

            _licenseManager = licenseManager;
        }

        /// <summary>
        /// UseShellExecute makes the OS open the URI with its default handler. Without it, .NET
        /// Core would try to start the string as an executable.
        /// </summary>
        private void OpenLinkCommandExecute(string uri) => Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
    }
}
