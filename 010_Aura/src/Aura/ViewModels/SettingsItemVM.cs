using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Aura.Managers;
using Cyrinia.Aura.Util;
using Cyrinia.LM;
using Cyrinia.SettingsDB.Attributes;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Helpers;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.StoreManager;
using GUILib.Localization;
using Prism.Commands;
using LicenseManager = Cyrinia.LM.LicenseManager;

namespace Aura.ViewModels
{
    /// <summary>
    /// An editor of one settings item (a printer, a profile, a material): its model, and the commands that reset the
    /// changed values, save them, and export the item to a settings file.
    /// </summary>
    public abstract class SettingsItemVM<T> : INotifyPropertyChanged, IComparable<SettingsItemVM<T>>, IDisposable
        where T : BaseSettings
    {
        private Action<LicenseErrorCode, string> _openErrorLicenseWindow;

        public T Model { get; private set; }

        protected StoreManager StoreManager { get; private set; }

        protected ISettingsManager SettingsManager { get; private set; }

        protected LicenseManager LicenseManager { get; private set; }

        /// <summary>What the item is (printer, profile, ...), for the editor's title.</summary>
        protected abstract string ModelTypeCaption { get; }

        protected abstract string ModelName { get; }

        /// <summary>Items the maker approved are kept as they are: their changes can be reset, not saved.</summary>
        protected abstract bool IsModelBelmetoApproved { get; }

        public string Caption => ModelTypeCaption + ": " + ModelName;

        public bool IsBelmetoApproved => IsModelBelmetoApproved;

        /// <summary>The item's settings, for its editor.</summary>
        public List<SettingVM> Settings => SettingVM.Of(Model);

        public DelegateCommand ResetItemCommand { get; private set; }

        public DelegateCommand SaveItemCommand { get; private set; }

        public DelegateCommand ExportItemCommand { get; private set; }

        public virtual void Initialize(T item, StoreManager storeManager, ISettingsManager settingsManager,
            LicenseManager licenseManager, Action<LicenseErrorCode, string> openErrorLicenseWindow)
        {
            if (Model != null)
            {
                Model.PropertyChanged -= ModelOnPropertyChanged;
            }

            Model = item;
            StoreManager = storeManager;
            SettingsManager = settingsManager;
            LicenseManager = licenseManager;
            _openErrorLicenseWindow = openErrorLicenseWindow;

            ResetItemCommand = new DelegateCommand(ResetItemExecute, ResetItemCommandCanExecute);
            SaveItemCommand = new DelegateCommand(SaveItemExecute, SaveItemCommandCanExecute);
            ExportItemCommand = new DelegateCommand(ExportItemExecute, () => true);

            Model.PropertyChanged += ModelOnPropertyChanged;
        }

        /// <summary>Approved items come first.</summary>
        public virtual int CompareTo(SettingsItemVM<T> other)
        {
            return other is null ? -1 : other.IsModelBelmetoApproved.CompareTo(IsModelBelmetoApproved);
        }

        protected virtual bool ResetItemCommandCanExecute() => Model.IsOverriden;

        protected virtual bool SaveItemCommandCanExecute() => Model.IsOverriden && !IsModelBelmetoApproved;

        /// <summary>The name the export dialog proposes.</summary>
        protected abstract string GetFileNameForExport();

        public virtual void Subscribe()
        {
        }

        public virtual void Unsubscribe()
        {
        }

        public virtual void Dispose()
        {
            Model.PropertyChanged -= ModelOnPropertyChanged;
        }

        protected virtual void ModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ResetItemCommand.RaiseCanExecuteChanged();
            SaveItemCommand.RaiseCanExecuteChanged();
        }

        private void ResetItemExecute()
        {
            StoreManager.ResetAll(Model);
            ModelOnPropertyChanged(Model, new PropertyChangedEventArgs(nameof(Model)));
        }

        private void SaveItemExecute()
        {
            // an item of an edition package the licence does not hold can't be saved
            if (Model is ILicensedSettings licensed && !licensed.EditionPackage.ANDFlags(LicenseManager.EditionPackage))
            {
                _openErrorLicenseWindow?.Invoke(LicenseErrorCode.INVALID_LICENSE_FOR_SAVE_CLEAR_SETTINGS,
                    LocalizationProvider.Instance.GetString("License", "SaveSettingsLicenseError"));
                return;
            }

            StoreManager.FixChanges(Model);
            ModelOnPropertyChanged(Model, new PropertyChangedEventArgs(nameof(Model)));
        }

        private void ExportItemExecute()
        {
            (bool? result, string path) = DialogHelper.SaveFileDialog(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                LocalizationProvider.Instance.GetString("Common", "SettingsFilter"), GetFileNameForExport());
            if (result == true)
            {
                StoreManager.ExportItemSettings(Model, path);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// One setting of an item, for its editor: its name and its value, whose Total the editor changes. A reset puts
    /// the values back telling only their item, which the setting passes on.
    /// </summary>
    public class SettingVM : INotifyPropertyChanged
    {
        private readonly BaseSettings _settings;
        private readonly PropertyInfo _property;

        public string Name => _property.Name;

        public object Value => _property.GetValue(_settings);

        private SettingVM(BaseSettings settings, PropertyInfo property)
        {
            _settings = settings;
            _property = property;
            PropertyChangedEventManager.AddHandler(settings, SettingsOnPropertyChanged, property.Name);
        }

        /// <summary>The settings of an item that have a value of their own (the maker's approval aside).</summary>
        public static List<SettingVM> Of(BaseSettings settings)
        {
            return settings.GetType().GetProperties()
                .Where(p => p.IsDefined(typeof(DataNameOverAttribute), true) && p.Name != nameof(IBelmetoApproved.IsBelmetoApproved))
                .Select(p => new SettingVM(settings, p))
                .ToList();
        }

        private void SettingsOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
