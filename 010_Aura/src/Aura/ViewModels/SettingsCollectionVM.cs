using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Aura.Managers;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Cyrinia.SettingsDB.StoreManager;
using LicenseManager = Cyrinia.LM.LicenseManager;

namespace Aura.ViewModels
{
    /// <summary>
    /// A settings tab: the items of one kind in the settings database, each with its editor, and the one being edited.
    /// While the tab is shown (<see cref="IsSelected"/>) the editors listen to the stores.
    /// </summary>
    public abstract class SettingsCollectionVM<T> : INotifyPropertyChanged where T : BaseSettings
    {
        private readonly StoreManager _storeManager;
        private readonly ISettingsManager _settingsManager;
        private readonly LicenseManager _licenseManager;
        private readonly Action<LicenseErrorCode, string> _openErrorLicenseWindow;
        private SettingsItemVM<T> _selectedItem;
        private bool _isSelected;

        public ObservableCollection<SettingsItemVM<T>> Items { get; } = new ObservableCollection<SettingsItemVM<T>>();

        public SettingsItemVM<T> SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                {
                    return;
                }

                _isSelected = value;
                foreach (SettingsItemVM<T> item in Items)
                {
                    if (value)
                    {
                        item.Subscribe();
                    }
                    else
                    {
                        item.Unsubscribe();
                    }
                }

                OnPropertyChanged(nameof(IsSelected));
            }
        }

        protected SettingsCollectionVM(StoreManager storeManager, ISettingsManager settingsManager, LicenseManager licenseManager,
            Action<LicenseErrorCode, string> openErrorLicenseWindow)
        {
            _storeManager = storeManager;
            _settingsManager = settingsManager;
            _licenseManager = licenseManager;
            _openErrorLicenseWindow = openErrorLicenseWindow;
            Load();
            _storeManager.GetItemSettings<T>().CollectionChanged += OnStoreChanged;
        }

        /// <summary>A new, empty editor of the kind of item.</summary>
        protected abstract SettingsItemVM<T> CreateItemVM();

        private void Load()
        {
            foreach (SettingsItemVM<T> item in Items)
            {
                item.Dispose();
            }

            Items.Clear();
            foreach (T model in _storeManager.GetItemSettings<T>().OrderBy(a => a.IsTemp))
            {
                SettingsItemVM<T> item = CreateItemVM();
                item.Initialize(model, _storeManager, _settingsManager, _licenseManager, _openErrorLicenseWindow);
                item.Unsubscribe();
                Items.Add(item);
            }

            var sorted = Items.OrderBy(a => a).ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                Items.Move(Items.IndexOf(sorted[i]), i);
            }

            SelectedItem = Items.FirstOrDefault();
        }

        private void OnStoreChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            bool wasSelected = IsSelected;
            IsSelected = false;
            Load();
            IsSelected = wasSelected;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class SettingsCollectionPrinterVM : SettingsCollectionVM<PrinterSettings>
    {
        public SettingsCollectionPrinterVM(StoreManager storeManager, ISettingsManager settingsManager, LicenseManager licenseManager,
            Action<LicenseErrorCode, string> openErrorLicenseWindow)
            : base(storeManager, settingsManager, licenseManager, openErrorLicenseWindow)
        {
        }

        protected override SettingsItemVM<PrinterSettings> CreateItemVM() => new SettingsItemVMPrinter();
    }

    public class SettingsCollectionProfileVM : SettingsCollectionVM<ProfileSettings>
    {
        public SettingsCollectionProfileVM(StoreManager storeManager, ISettingsManager settingsManager, LicenseManager licenseManager,
            Action<LicenseErrorCode, string> openErrorLicenseWindow)
            : base(storeManager, settingsManager, licenseManager, openErrorLicenseWindow)
        {
        }

        protected override SettingsItemVM<ProfileSettings> CreateItemVM() => new SettingsItemVMProfile();
    }

    public class SettingsCollectionPlasticVM : SettingsCollectionVM<PlasticSettings>
    {
        public SettingsCollectionPlasticVM(StoreManager storeManager, ISettingsManager settingsManager, LicenseManager licenseManager,
            Action<LicenseErrorCode, string> openErrorLicenseWindow)
            : base(storeManager, settingsManager, licenseManager, openErrorLicenseWindow)
        {
        }

        protected override SettingsItemVM<PlasticSettings> CreateItemVM() => new SettingsItemVMPlastic();
    }

    public class SettingsCollectionCompositeVM : SettingsCollectionVM<CompositeSettings>
    {
        public SettingsCollectionCompositeVM(StoreManager storeManager, ISettingsManager settingsManager, LicenseManager licenseManager,
            Action<LicenseErrorCode, string> openErrorLicenseWindow)
            : base(storeManager, settingsManager, licenseManager, openErrorLicenseWindow)
        {
        }

        protected override SettingsItemVM<CompositeSettings> CreateItemVM() => new SettingsItemVMComposite();
    }
}
