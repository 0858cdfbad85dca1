/*
 * Presents the general preferences (language, collision checking, welcome screen and server
 * address) as bindable properties that mirror an ISettingsManager. The constructor loads the
 * stored values through InitOthers, which runs every setter, so each one raises PropertyChanged
 * and the stored language is applied to the LocalizationProvider. Later edits from the view go
 * through the same setters into the settings manager. The language goes through LoadLanguage,
 * which switches the UI culture before saving the code.
 */
using Aura.Managers;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using GUILib.Localization;

namespace Aura.ViewModels.PreferencesViewModel
{
    public class GeneralSettingsVM: INotifyPropertyChanged
    {
        #region SettingsManager
        private readonly ISettingsManager _settingsManager;
        #endregion

        #region General
        string _languageSelected;
        bool _checkCollisions;
        bool _showWelcomeOnStart;
        string _serverUrl;
        #endregion

        #region Properties
        public string LanguageSelected
        {
            get
            {
                return _languageSelected;
            }
            set
            {
                // Only a different code triggers work. LoadLanguage runs before the field is
                // stored, so if switching fails the exception escapes and the previous language
                // stays selected.
                if (_languageSelected != value)
                {
                    LoadLanguage(value);
                    _languageSelected = value;
                    OnPropertyChanged("LanguageSelected");
                }
            }
        }
        public bool CheckCollisions
        {
            get { return _checkCollisions; }
            set
            {
                _checkCollisions = value;
                // The local field is always updated and the change is always raised, but the
                // manager is written only when its value differs. This way InitOthers, which
                // copies from the manager, does not write the same value back.
                if (_settingsManager.CheckCollisions != value)
                {
                    _settingsManager.CheckCollisions = value;
                }
                OnPropertyChanged("CheckCollisions");
            }
        }

        public bool ShowWelcomeOnStart
        {
            get { return _showWelcomeOnStart; }
            set
            {
                _showWelcomeOnStart = value;
                if (_settingsManager.ShowWelcomeOnStart != value)
                {
                    _settingsManager.ShowWelcomeOnStart = value;
                }
                OnPropertyChanged("ShowWelcomeOnStart");
            }
        }
        public string ServerUrl
        {
            get => _serverUrl;
            set
            {
                _serverUrl = value;
                // The comparison calls Equals on the manager's current string, so the manager's
                // ServerUrl must be non-null when this setter runs.
                if (!_settingsManager.ServerUrl.Equals(value))
                {
                    _settingsManager.ServerUrl = value;
                }
                OnPropertyChanged("ServerUrl");
            }
        }
        #endregion

        #region ctors
        public GeneralSettingsVM(ISettingsManager settingsManager)
        {
            _settingsManager = settingsManager;
            InitOthers();
        }
        #region empty
        //HACK here is not the best place to create empty ctor. WORKAROUND to hide a problem with Material Design
        public GeneralSettingsVM()
        {

        }
        #endregion
        #endregion

        public void InitOthers()
        {
            // Assigning through the properties rather than the fields refreshes every binding.
            // Because _languageSelected starts as null, a non-null stored code always passes the
            // change check and is applied.
            this.LanguageSelected = _settingsManager.LanguageSelected;
            this.CheckCollisions = _settingsManager.CheckCollisions;
            this.ShowWelcomeOnStart = _settingsManager.ShowWelcomeOnStart;
            this.ServerUrl = _settingsManager.ServerUrl;
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void LoadLanguage(string cultureCode)
        {
            try
            {
                LocalizationProvider.Instance.SetLanguage(cultureCode);
                // The code is saved only after SetLanguage returns, so a code the provider rejects
                // is never persisted.
                _settingsManager.LanguageSelected = cultureCode;
            }
            catch (Exception e)
            {
                // Any failure is rethrown as a plain Exception whose message carries the culture
                // code and the original message.
                throw new Exception($"Convert to language {cultureCode} failed: {e.Message}");
            }
        }
    }
}
