/*
 * Shared base for license screens that need a bindable failure message. The message is set either
 * from an activation result mapped to a localized string or from raw text such as an exception
 * message.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Cyrinia.LM.Enums;
using Aura.ViewModels.DictionariesForVMs;
using GUILib.Localization;

namespace Aura.ViewModels.LicenseVMs
{
    public abstract class BaseActivationVM : INotifyPropertyChanged
    {
        private string _failMessage = string.Empty;

        #region Properties

        public string FailMessage
        {
            get => _failMessage;
            // Raises PropertyChanged on every assignment, even when the text is unchanged.
            private set
            {
                _failMessage = value;
                OnPropertyChanged();
            }
        }
        #endregion Properties

        internal void SetFailMessage(LicenseActivationResult deactivationResult)
        {
            // The result selects a key in the License localization section, and a null dictionary
            // entry falls back to an empty key.
            FailMessage = LocalizationProvider.Instance.GetString("License",LicenseDictionaries.ActivationResultDict[deactivationResult] ?? "");
        }

        internal void SetFailMessage(string deactivationResult)
        {
            FailMessage = deactivationResult;
        }
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
