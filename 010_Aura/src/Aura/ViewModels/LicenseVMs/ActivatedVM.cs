/*
 * Presents an activated or trial-activated license. Edition flags, premium expiry state and the
 * license ID come from the shared LicenseManager, and the expiry timestamp and ID are fixed once
 * at construction. The demonstration-edition choice is written back to the manager through the
 * DemoEdition setter, which accepts changes only when the edition carries the Ext or Open flag.
 * Deactivate and close behaviour come from the owner's callbacks, while copying the ID to the
 * clipboard is handled here.
 */
using System;
using Prism.Commands;
using System.Windows;
using Cyrinia.LM;
using Cyrinia.LM.Enums;
using Aura.ViewModels.DictionariesForVMs;
using GUILib.Localization;
using System.Collections.Generic;

namespace Aura.ViewModels.LicenseVMs
{
    internal sealed class ActivatedVM
    {
        #region Fields

        private readonly LicenseManager _licenseManager;
        /// <summary>
        /// Starts at Open. When the manager also reports Open, the constructor's assignment through
        /// the setter is skipped, so nothing is written back in that case.
        /// </summary>
        private DemonstrationEdition _demoEdition = DemonstrationEdition.Open;
        #endregion Fields

        #region Public Properties

        public EditionFlag EditionFlag => _licenseManager.EditionFlag;

        /// <summary>
        /// The flag selects a key in the License localization section, and a null dictionary value
        /// falls back to an empty key.
        /// </summary>
        public string EditionFlagString => LocalizationProvider.Instance.GetString("License", LicenseDictionaries.EditionFlagTextDict[EditionFlag] ?? "");

        public uint Timestamp { get; }

        public bool HasPremiumExpiry => _licenseManager.HasPremiumExpiry;

        public bool HasPremiumGracePeriod => _licenseManager.HasPremiumGracePeriod;

        public bool HasPremiumNotGracePeriod => HasPremiumExpiry && !HasPremiumGracePeriod;

        public DateTime PremiumExpiry => _licenseManager.PremiumExpiry;

        #endregion Public Properties

        #region Commands

        public DelegateCommand DeactivateCommand { get; }

        public DelegateCommand<Window> CloseCommand { get; }

        public DelegateCommand CopyInClipboardCommand { get; }

        #endregion Commands

        #region Internal properties

        public string LicenseID { get; }

        public DemonstrationEdition DemoEdition
        {
            get => _demoEdition;
            set
            {
                // Evaluates as "unchanged || (no Ext && no Open)", so an edition with neither flag
                // ignores every assignment and keeps the field at Open.
                if (_demoEdition == value
                    || !EditionFlag.HasFlag(EditionFlag.Ext) && !EditionFlag.HasFlag(EditionFlag.Open))
                {
                    return;
                }

                _demoEdition = value;
                SetDemoEdition(_demoEdition);
            }
        }

        /// <summary>
        /// Builds a new list on each read, so the names follow the current language; the entries
        /// come in Neat, Ext, Open order.
        /// </summary>
        public static IEnumerable<KeyValuePair<DemonstrationEdition, string>> DemoEditionNamesDict => new List<KeyValuePair<DemonstrationEdition, string>>()
        {
            new KeyValuePair<DemonstrationEdition, string>(DemonstrationEdition.Neat, LocalizationProvider.Instance.GetString("AuraInfo", "AuraEditionNeat")),
            new KeyValuePair<DemonstrationEdition, string>(DemonstrationEdition.Ext, LocalizationProvider.Instance.GetString("AuraInfo", "AuraEditionExt")),
            new KeyValuePair<DemonstrationEdition, string>(DemonstrationEdition.Open, LocalizationProvider.Instance.GetString("AuraInfo", "AuraEditionOpen")),
        };

        #endregion Internal 

        #region Constructor

        internal ActivatedVM(LicenseManager licenseManager, Action deactivate, Action<Window> close)
        {
            _licenseManager = licenseManager;

            // Must follow the manager assignment, because the setter reads EditionFlag from it.
            DemoEdition = _licenseManager.DemoEdition;

            DeactivateCommand = new DelegateCommand(deactivate, () => true);
            CopyInClipboardCommand = new DelegateCommand(CopyInClipboard, () => true);
            CloseCommand = new DelegateCommand<Window>(close, a => true);

            // Trial licenses take their expiry from the trial timestamp and all others from the
            // license timestamp; the value is captured once and never refreshed.
            Timestamp = licenseManager.EditionFlag.HasFlag(EditionFlag.Trial)
                ? _licenseManager.GetTrialLicenseExpiryTimestamp()
                : _licenseManager.GetLicenseExpiryTimestamp();

            LicenseID = _licenseManager.GetLicenseId() ?? "";
        }

        #endregion

        #region private

        private void CopyInClipboard()
        {
            // The false argument means the ID is not kept on the clipboard after the application
            // exits.
            Clipboard.SetDataObject(LicenseID, false);
        }

        private void SetDemoEdition(DemonstrationEdition demoEdition)
        {
            _licenseManager.SetDemonstrationEdition(demoEdition);
        }
        #endregion
    }
}
