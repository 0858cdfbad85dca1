using System;
using Cryptlex;
using Cyrinia.LM;
using Cyrinia.LM.Enums;
using Prism.Commands;

namespace Aura.ViewModels.LicenseVMs
{
    /// <summary>
    /// Activation with a licence key over the licence server.
    /// </summary>
    public class OnlineActivationVM : BaseActivationVM
    {
        private readonly LicenseManager _licenseManager;
        private readonly Action _checkLicense;
        private string _licenseKey = string.Empty;

        public string LicenseKey
        {
            get => _licenseKey;
            set
            {
                _licenseKey = value ?? string.Empty;
                ActivateCommand.RaiseCanExecuteChanged();
            }
        }

        public DelegateCommand ActivateCommand { get; }

        /// <summary>Back to the licence state.</summary>
        public DelegateCommand CancelCommand { get; }

        public OnlineActivationVM(LicenseManager licenseManager, Action checkLicense)
        {
            _licenseManager = licenseManager;
            _checkLicense = checkLicense;
            ActivateCommand = new DelegateCommand(Activate, () => !string.IsNullOrWhiteSpace(LicenseKey));
            CancelCommand = new DelegateCommand(checkLicense, () => true);
        }

        private void Activate()
        {
            try
            {
                LicenseActivationResult result = _licenseManager.ActivateOnline(LicenseKey.Trim());
                if (result == LicenseActivationResult.Success)
                {
                    _checkLicense();
                }
                else
                {
                    SetFailMessage(result);
                }
            }
            catch (LexActivatorException e)
            {
                SetFailMessage(e.Message);
            }
        }
    }
}
