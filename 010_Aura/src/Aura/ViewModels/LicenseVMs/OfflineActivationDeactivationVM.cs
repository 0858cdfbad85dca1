using System;
using Cryptlex;
using Cyrinia.Aura.Util;
using Cyrinia.LM;
using Cyrinia.LM.Enums;
using Cyrinia.SettingsDB.Enums;
using GUILib.Localization;
using Prism.Commands;

namespace Aura.ViewModels.LicenseVMs
{
    /// <summary>
    /// Activation or deactivation without a connection: the request is saved to a file for the licence server;
    /// an activation then reads the server's response file.
    /// </summary>
    public class OfflineActivationDeactivationVM : BaseActivationVM
    {
        private readonly LicenseManager _licenseManager;
        private readonly Action _checkLicense;
        private string _licenseKey = string.Empty;

        public ActivationDeactivationType ActivationDeactivationType { get; }

        /// <summary>The licence key (activation only).</summary>
        public string LicenseKey
        {
            get => _licenseKey;
            set
            {
                _licenseKey = value ?? string.Empty;
                SaveRequestCommand.RaiseCanExecuteChanged();
                ActivateCommand.RaiseCanExecuteChanged();
            }
        }

        public DelegateCommand SaveRequestCommand { get; }

        /// <summary>Reads the response file of the licence server (activation only).</summary>
        public DelegateCommand ActivateCommand { get; }

        /// <summary>Back to the licence state.</summary>
        public DelegateCommand CancelCommand { get; }

        public OfflineActivationDeactivationVM(LicenseManager licenseManager, Action checkLicense, ActivationDeactivationType type)
        {
            _licenseManager = licenseManager;
            _checkLicense = checkLicense;
            ActivationDeactivationType = type;
            SaveRequestCommand = new DelegateCommand(SaveRequest,
                () => type == ActivationDeactivationType.Deactivation || !string.IsNullOrWhiteSpace(LicenseKey));
            ActivateCommand = new DelegateCommand(Activate,
                () => type == ActivationDeactivationType.Activation && !string.IsNullOrWhiteSpace(LicenseKey));
            CancelCommand = new DelegateCommand(checkLicense, () => true);
        }

        private void SaveRequest()
        {
            (bool? result, string path) = DialogHelper.SaveFileDialog(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                LocalizationProvider.Instance.GetString("License", "OfflineRequestFilter"),
                ActivationDeactivationType == ActivationDeactivationType.Activation ? "activation_request" : "deactivation_request");
            if (result != true)
            {
                return;
            }

            try
            {
                if (ActivationDeactivationType == ActivationDeactivationType.Activation)
                {
                    _licenseManager.SaveOfflineActivationRequest(LicenseKey.Trim(), path);
                    SetFailMessage(LocalizationProvider.Instance.GetString("License", "OfflineRequestSaved"));
                    return;
                }

                LicenseActivationResult deactivation = _licenseManager.SaveOfflineDeactivationRequest(path);
                if (deactivation == LicenseActivationResult.Success)
                {
                    _checkLicense();
                }
                else
                {
                    SetFailMessage(deactivation);
                }
            }
            catch (LexActivatorException e)
            {
                SetFailMessage(e.Message);
            }
        }

        private void Activate()
        {
            (bool? result, string[] paths) = DialogHelper.OpenFileDialog(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                LocalizationProvider.Instance.GetString("License", "OfflineResponseFilter"), false);
            if (result != true)
            {
                return;
            }

            try
            {
                LicenseActivationResult activation = _licenseManager.ActivateOffline(LicenseKey.Trim(), paths[0]);
                if (activation == LicenseActivationResult.Success)
                {
                    _checkLicense();
                }
                else
                {
                    SetFailMessage(activation);
                }
            }
            catch (LexActivatorException e)
            {
                SetFailMessage(e.Message);
            }
        }
    }
}
