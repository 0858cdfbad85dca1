/*
 * Acts as the navigator for the license window: CurrentVM holds the screen being shown, and each
 * child screen gets callbacks into this class that replace it. CheckLicense maps the manager's
 * LicenseStatus to a not-activated or activated screen and recomputes EditionName. Children call
 * it back after a successful action or on cancel to return to the status screen. Activation and
 * deactivation pass through a method-selection screen and then an online or offline screen, except
 * online deactivation, which runs directly here and reports any failure on the current screen.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Cyrinia.LM;
using LicenseManager = Cyrinia.LM.LicenseManager;
using Cryptlex;
using GUILib.Localization;
using Cyrinia.LM.Enums;
using Cyrinia.SettingsDB.Enums;

namespace Aura.ViewModels.LicenseVMs
{
    public class LicenseVM : INotifyPropertyChanged
    {
        #region Fields

        private readonly LicenseManager _licenseManager;
        /// <summary>
        /// Typed as object because it holds unrelated screen types, including LicenseMessageVM,
        /// which is not a BaseActivationVM.
        /// </summary>
        private object _currentVM;

        #endregion

        #region Properties

        public bool HasPremium => _licenseManager.HasPremium;

        /// <summary>
        /// Has no change notification of its own; CheckLicense raises it after setting the value.
        /// </summary>
        public string EditionName { get; private set; }

        public object CurrentVM
        {
            get => _currentVM;
            set
            {
                _currentVM = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Private methods

        private void CheckLicense()
        {
            switch (_licenseManager.LicenseStatus)
            {
                case LicenseStatus.NotActivated:
                case LicenseStatus.TrialExpired:
                case LicenseStatus.TrialAvailable:
                case LicenseStatus.Expired:
                case LicenseStatus.SUSPENDED:
                {
                    // Every inactive state, including expired and suspended ones, shows the
                    // activation screen with the Neat edition name.
                    CurrentVM = new NotActivatedVM(_licenseManager, OpenActivationMethod, Close, CheckLicense);
                    EditionName = LocalizationProvider.Instance.GetString("AuraInfo", "AuraEditionNeat").ToUpper();
                    break;
                }
                case LicenseStatus.Activated:
                {
                    CurrentVM = new ActivatedVM(_licenseManager, OpenDeactivationMethod, Close);
                    // Open takes precedence over Ext, and anything else reads as Neat; for
                    // example, an edition with both the Open and Ext flags shows the uppercased
                    // Open name.
                    EditionName = _licenseManager.Edition.HasFlag(Edition.Open)
                        ? LocalizationProvider.Instance.GetString("AuraInfo", "AuraEditionOpen").ToUpper()
                        : _licenseManager.Edition.HasFlag(Edition.Ext)
                            ? LocalizationProvider.Instance.GetString("AuraInfo", "AuraEditionExt").ToUpper()
                            : LocalizationProvider.Instance.GetString("AuraInfo", "AuraEditionNeat").ToUpper();
                    break;
                }
                case LicenseStatus.TrialActivated:
                {
                    // A trial license reuses the activated screen, but its deactivate action opens
                    // the activation method choice instead of deactivation.
                    CurrentVM = new ActivatedVM(_licenseManager, OpenActivationMethod, Close);
                    EditionName = _licenseManager.Edition.HasFlag(Edition.Open)
                        ? LocalizationProvider.Instance.GetString("AuraInfo", "AuraEditionOpen").ToUpper()
                        : _licenseManager.Edition.HasFlag(Edition.Ext)
                            ? LocalizationProvider.Instance.GetString("AuraInfo", "AuraEditionExt").ToUpper()
                            : LocalizationProvider.Instance.GetString("AuraInfo", "AuraEditionNeat").ToUpper();
                    break;
                }
                default:
                    // Any status not listed above aborts here, before the notifications are
                    // raised.
                    throw new ArgumentOutOfRangeException();
            }
            // Raised explicitly because HasPremium is computed and EditionName is privately set,
            // and neither notifies on its own.
            OnPropertyChanged(nameof(HasPremium));
            OnPropertyChanged(nameof(EditionName));
        }

        private void OpenActivationMethod()
        {
            CurrentVM = new ActivationDeactivationMethodVM(SelectActivateMethod, CheckLicense, ActivationDeactivationType.Activation);
        }

        private void OpenDeactivationMethod()
        {
            CurrentVM = new ActivationDeactivationMethodVM(SelectDeactivateMethod, CheckLicense, ActivationDeactivationType.Deactivation);
        }

        /// <summary>
        /// Called from the method-selection screen's command, so _currentVM is still that
        /// ActivationDeactivationMethodVM and the cast to BaseActivationVM holds. On success,
        /// CheckLicense swaps to the screen for the new status.
        /// </summary>
        private void DeactivateOnline()
        {
            try
            {
                LicenseActivationResult result = _licenseManager.DeactivateOnline();
                if (result == LicenseActivationResult.Success)
                {
                    CheckLicense();
                }
                else
                {
                    ((BaseActivationVM)_currentVM).SetFailMessage(result);
                }
            }
            catch (LexActivatorException e)
            {
                ((BaseActivationVM)_currentVM).SetFailMessage(e.Message);
            }
        }

        private void SelectActivateMethod(ActivationDeactivationMethod activatedDeactivationMethod)
        {
            switch (activatedDeactivationMethod)
            {
                case ActivationDeactivationMethod.Online:
                {
                    // Unlike deactivation, online activation opens its own screen instead of
                    // running immediately.
                    CurrentVM = new OnlineActivationVM(_licenseManager, CheckLicense);
                    return;
                }
                case ActivationDeactivationMethod.Offline:
                {
                    CurrentVM = new OfflineActivationDeactivationVM(_licenseManager, CheckLicense,
                        ActivationDeactivationType.Activation);
                    return;
                }
                default:
                    throw new Exception("Bad activation method");
            }

        }

        private void SelectDeactivateMethod(ActivationDeactivationMethod activatedDeactivationMethod)
        {
            switch (activatedDeactivationMethod)
            {
                case ActivationDeactivationMethod.Online:
                {
                    // Runs without leaving the selection screen, so any failure message appears
                    // there.
                    DeactivateOnline();
                    break;
                }
                case ActivationDeactivationMethod.Offline:
                {
                    CurrentVM = new OfflineActivationDeactivationVM(_licenseManager, CheckLicense,
                        ActivationDeactivationType.Deactivation);
                    break;
                }
                default:
                    throw new ArgumentOutOfRangeException(nameof(activatedDeactivationMethod), activatedDeactivationMethod,
                        null);

            }
        }

        private void Close(Window window)
        {
            window.Close();
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The normal entry point, where the first screen is chosen from the current license
        /// status.
        /// </summary>
        public LicenseVM(LicenseManager licenseManager)
        {
            _licenseManager = licenseManager;
            CheckLicense();
        }

        public LicenseVM(LicenseManager licenseManager, string message)
        {
            _licenseManager = licenseManager;
            // CheckLicense is not called, so EditionName stays null and HasPremium is never
            // announced.
            CurrentVM = new LicenseMessageVM(Close, message);
        }

        public LicenseVM(LicenseManager licenseManager, LicenseErrorCode result, string errorMessage)
        {
            _licenseManager = licenseManager;
            // Runs first to set EditionName and raise the notifications; its screen is then
            // replaced by the project error screen.
            CheckLicense();
            CurrentVM = new OpenProjectErrorVM(Close, result, errorMessage);
        }

        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

    }
}
