/*
 * Combines the hotkey and general-settings pages of the preferences window. It offers a single
 * reset for both, plus a command that closes the window.
 */
using Prism.Commands;
using Aura.Managers;
using System.Windows;

namespace Aura.ViewModels.PreferencesViewModel
{
    public class PreferencesVM
    {
        #region Fields

        private readonly ISettingsManager _settingsManager;

        #endregion

        #region Properties
        
        public HotkeysVM HotkeysVM { get; }
        public GeneralSettingsVM GeneralSettingsVM { get; }
        public DelegateCommand ResetPreferencesToDefault { get; }
        
        public DelegateCommand<Window> ExitCommand { get; private set; }

        #endregion

        public PreferencesVM(IHotkeysManager hotkeysManager, ISettingsManager settingsManager)
        {
            HotkeysVM = new HotkeysVM(hotkeysManager);
            // The same settings manager goes to GeneralSettingsVM and is kept in _settingsManager
            // for the reset.
            GeneralSettingsVM = new GeneralSettingsVM(settingsManager);

            ResetPreferencesToDefault = new DelegateCommand(ResetPreferencesToDefaultExecute, () => true);

            ExitCommand = new DelegateCommand<Window>(ExitCommandExecute, window => true);

            _settingsManager = settingsManager;
        }

        #region Private methods

        private void ExitCommandExecute(Window window)
        {
            window.Close();
        }

        private void ResetPreferencesToDefaultExecute() 
        {
            // Hotkeys reset first through HotkeysVM's own command, which restores the manager
            // defaults and reloads the gestures. The settings manager then resets, and
            // GeneralSettingsVM.InitOthers is called.
            HotkeysVM.ResetToDefaultCommand?.Execute();

            _settingsManager.ResetPreferencesToDefault();

            GeneralSettingsVM.InitOthers();
        }

        #endregion
    }
}
