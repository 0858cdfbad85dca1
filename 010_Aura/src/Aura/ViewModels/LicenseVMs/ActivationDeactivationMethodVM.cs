/*
 * Lets the user pick an online or offline method for activation or deactivation and hands the
 * chosen method to the owner's callback. It derives from BaseActivationVM, so a failure can be
 * shown on this screen.
 */
using System;
using Prism.Commands;
using Aura.Models;
using Cyrinia.SettingsDB.Enums;

namespace Aura.ViewModels.LicenseVMs
{
    internal sealed class ActivationDeactivationMethodVM : BaseActivationVM
    {
        public ActivationDeactivationType ActivationDeactivationType { get; }
        public ActivationDeactivationMethod ActivationDeactivationMethod { get; set; }
        public DelegateCommand ActivateDeactivateCommand { get; }
        public DelegateCommand CancelCommand { get; }

        #region Constructor

        internal ActivationDeactivationMethodVM(Action<ActivationDeactivationMethod> activate, Action cancel, ActivationDeactivationType adType)
        {
            // The lambda reads ActivationDeactivationMethod when it executes, not when it is
            // built, so it passes whatever the view has bound at that moment.
            ActivateDeactivateCommand = new DelegateCommand(() => { activate(ActivationDeactivationMethod); }, () => true);
            CancelCommand = new DelegateCommand(cancel, () => true);
            ActivationDeactivationType = adType;
        }

        #endregion

    }
}
