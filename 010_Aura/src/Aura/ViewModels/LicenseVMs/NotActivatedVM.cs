/*
 * Backs the screen for a license that is not active. It exposes the live status, forwards
 * activation and closing to the owner's callbacks, and starts a trial itself. After a successful
 * trial activation it calls the owner's license check, so the window moves to the screen for the
 * new status; otherwise it shows the failure through the inherited FailMessage.
 */
using System;
using Cyrinia.LM;
using Prism.Commands;
using System.Windows;
using Cyrinia.LM.Enums;

namespace Aura.ViewModels.LicenseVMs
{
    public class NotActivatedVM : BaseActivationVM
    {
        #region Fields

        private LicenseManager _licenseManager;
        private readonly Action _checkLicense;

        #endregion
        #region Public Properties

        /// <summary>
        /// Read from the manager on each access, so it reflects the current status without any
        /// notification.
        /// </summary>
        public LicenseStatus LicenseStatus => _licenseManager.LicenseStatus;
        #endregion Public Properties

        #region Commands

        public DelegateCommand ActivateCommand { get; }
        public DelegateCommand<Window> CloseCommand { get; }
        public DelegateCommand ActivateTrialCommand { get; }
        #endregion Commands

        #region Constructor
        public NotActivatedVM(LicenseManager licenseManager, Action activate, Action<Window> close, Action checkLicense)
        {
            _licenseManager = licenseManager;
            _checkLicense = checkLicense;
            // In LicenseVM this callback is OpenActivationMethod, which replaces this screen with
            // the method choice.
            ActivateCommand = new DelegateCommand(activate, () => true);
            CloseCommand = new DelegateCommand<Window>(close, a => true);
            ActivateTrialCommand = new DelegateCommand(ActivateTrial, () => true);
        }

        #endregion

        #region private methods

        private void ActivateTrial()
        {
            try
            {
                // Only LexActivatorException is caught and shown; any other exception propagates
                // to the command caller.
                LicenseActivationResult result = _licenseManager.ActivateTrial();
                if (result == LicenseActivationResult.Success)
                {
                    _checkLicense();
                }
                else
                {
                    SetFailMessage(result);
                }
            }
            catch (Cryptlex.LexActivatorException e)
            {
                SetFailMessage(e.Message);
            }

        }
        #endregion
    }
}
