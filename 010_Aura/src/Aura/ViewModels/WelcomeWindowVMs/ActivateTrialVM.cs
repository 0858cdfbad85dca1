/*
 * View model for the trial-activation panel of the welcome window. It passes through the shared
 * activate-trial and close commands from the welcome window command set, and adds its own command
 * that opens a link.
 */
using Prism.Commands;
using System.Diagnostics;

namespace Aura.ViewModels.WelcomeWindowVMs
{
    public class ActivateTrialVM
    {
        public DelegateCommand ActivateTrialCommand { get; }
        public DelegateCommand<string> OpenLinkCommand { get; private set; }
        public DelegateCommand ExitCommand { get; private set; }

        public ActivateTrialVM(CORE.WelcomeWindowCommands wwCommands)
        {
            OpenLinkCommand = new DelegateCommand<string>(OpenLinkCommandExecute, _ => true);
            ActivateTrialCommand = wwCommands.ActivateTrialCommand;
            ExitCommand = wwCommands.CloseWelcomeWindow;
        }

        private void OpenLinkCommandExecute(string uri)
        {
            // With UseShellExecute set, the shell chooses how to open the string, so a web address
            // opens in the default browser.
            Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
        }
    }
}
