/*
 * Switches the main window between tab view models and builds or tears down each tab's view as the
 * selection changes. A command maps an enum value to the first tab in Tabs whose VM has the
 * matching type. The plastics, composites, printers and profiles tabs are reachable through that
 * command only when the license edition has the JUNIOR or PRO flag. Setting SelectedTabItem
 * unloads the previous tab before it stores the new one and loads its view, so a view built
 * through that setter is disposed when another tab is chosen. When the edition changes, the
 * Edition property is announced again and the selection falls back to the slicing session tab.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Aura.ViewModels.SessionVM;
using Cyrinia.LM;
using LicenseManager = Cyrinia.LM.LicenseManager;
using Cyrinia.LM.Enums;
using Prism.Commands;

namespace Aura.ViewModels
{
    public class TabsVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Values passed to SelectViewModelCommand. Each value names a kind of tab, which is found
        /// by the type of its VM rather than by its position in Tabs.
        /// </summary>
        public enum ViewModels
        {
            SUPPORT,
            PLASTICS,
            COMPOSITES,
            PRINTERS,
            PROFILES,
            MODELS,
            SLICING
        }
        public ObservableCollection<TabItem> Tabs { get; set; }
        TabItem _selectedItem;
        public DelegateCommand<ViewModels?> SelectViewModelCommand { get; private set; }
        private LicenseManager _licenseManager;
        /// <summary>
        /// Read from the license manager on every get. Bindings only learn of a change when
        /// EditionChanged raises the notification for this property.
        /// </summary>
        public Edition Edition => _licenseManager.Edition;
        /// <summary>
        /// The old tab is unloaded before the new one is loaded. A ModelsCollectionVM gets OnUnload
        /// before its view is disposed, and a SendReportVM gets OnLoad before its view is built.
        /// Assigning the tab that is already selected unloads it and loads it again, so its view is
        /// recreated. Assigning null unloads the current tab and still raises the notification.
        /// </summary>
        public TabItem SelectedTabItem
        {
            get => _selectedItem;
            set
            {
                if (_selectedItem?.VM is ModelsCollectionVM old_model)
                {
                    old_model.OnUnload();
                }

                _selectedItem?.UnloadView();

                _selectedItem = value;

                if (_selectedItem?.VM is SendReportVM sendReportVM)
                {
                    sendReportVM.OnLoad();
                }

                _selectedItem?.LoadView();

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each enum value goes through the checks in turn, and the first match assigns the
        /// selection and returns. A null value, or a settings value without JUNIOR or PRO, matches
        /// nothing and leaves the selection as it is. For example, PLASTICS under an edition with
        /// only FREE does nothing. If a value matches but no tab with that VM type exists,
        /// FirstOrDefault gives null and the current tab is unloaded and deselected.
        /// </summary>
        private void SelectViewModelExecute(ViewModels? model)
        {
            if (model == ViewModels.SUPPORT)
            {
                SelectedTabItem = Tabs.FirstOrDefault(a => a?.VM is SendReportVM);
                return;
            }

            if (model == ViewModels.PLASTICS && (Edition.HasFlag(Edition.JUNIOR) || Edition.HasFlag(Edition.PRO)))
            {
                SelectedTabItem = Tabs.FirstOrDefault(a => a?.VM is SettingsCollectionPlasticVM);
                return;
            }
            if (model == ViewModels.COMPOSITES && (Edition.HasFlag(Edition.JUNIOR) || Edition.HasFlag(Edition.PRO)))
            {
                SelectedTabItem = Tabs.FirstOrDefault(a => a?.VM is SettingsCollectionCompositeVM);
                return;
            }
            if (model == ViewModels.PRINTERS && (Edition.HasFlag(Edition.JUNIOR) || Edition.HasFlag(Edition.PRO)))
            {
                SelectedTabItem = Tabs.FirstOrDefault(a => a?.VM is SettingsCollectionPrinterVM);
                return;
            }
            if (model == ViewModels.PROFILES && (Edition.HasFlag(Edition.JUNIOR) || Edition.HasFlag(Edition.PRO)))
            {
                SelectedTabItem = Tabs.FirstOrDefault(a => a?.VM is SettingsCollectionProfileVM);
                return;
            }
            if (model == ViewModels.MODELS)
            {
                SelectedTabItem = Tabs.FirstOrDefault(a => a?.VM is ModelsCollectionVM);
                return;
            }
            if (model == ViewModels.SLICING)
            {
                SelectedTabItem = Tabs.FirstOrDefault(a => a?.VM is SessionVM.SessionVM);
                return;
            }
        } 
        /// <summary>
        /// Tabs starts empty and must be filled by the caller before any selection can find a tab.
        /// </summary>
        public TabsVM(LicenseManager licenseManager)
        {
            _licenseManager = licenseManager;

            // CanExecute always returns true, so the license gating happens only inside
            // SelectViewModelExecute.
            SelectViewModelCommand = new DelegateCommand<ViewModels?>(SelectViewModelExecute, vm => true);
            Tabs = new ObservableCollection<TabItem>();
        }

        /// <summary>
        /// After a license change this also unloads the current tab and selects the session tab. If
        /// the session tab is already selected, its view is rebuilt.
        /// </summary>
        public void EditionChanged()
        {
            OnPropertyChanged(nameof(Edition));
            SelectedTabItem = Tabs.FirstOrDefault(a => a?.VM is SessionVM.SessionVM);
        }

        public void SelectItem()
        {

        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string caller = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(caller));
    }

    /// <summary>
    /// Pairs a view model with a view that is created on demand. The setters of VM and Name do not
    /// raise PropertyChanged.
    /// </summary>
    public class TabItem : INotifyPropertyChanged
    {
        INotifyPropertyChanged _vm;
        string _tabKey;

        public IDisposable View { get; set; }

        public INotifyPropertyChanged VM
        {
            get => _vm;
            set
            {
                _vm = value;
            }
        }

        public string Name
        {
            get => _tabKey;
            set
            {
                _tabKey = value;
            }
        }

        /// <summary>
        /// Builds a new view on every call and overwrites View, so it expects View to be empty.
        /// SelectedTabItem ensures this by calling UnloadView first. A VM that matches none of the
        /// types leaves View unchanged.
        /// </summary>
        public void LoadView()
        {
            if (VM is ModelsCollectionVM vm)
            {
                var view = new Views.ModelsView();
                view.InitView(vm);
                View = view;
            }
            // All four settings collections share one view class and are also flagged IsSelected
            // while they are shown. UnloadView clears that flag.
            if (VM is SettingsCollectionVM<Cyrinia.SettingsDB.Settings.PrinterSettings> printers)
            {
                var view = new Views.SettingsCollectionView();
                view.InitView(printers);
                View = view;
                printers.IsSelected = true;
            }
            if (VM is SettingsCollectionVM<Cyrinia.SettingsDB.Settings.CompositeSettings> composites)
            {
                var view = new Views.SettingsCollectionView();
                view.InitView(composites);
                View = view;
                composites.IsSelected = true;
            }
            if (VM is SettingsCollectionVM<Cyrinia.SettingsDB.Settings.PlasticSettings> plastics)
            {
                var view = new Views.SettingsCollectionView();
                view.InitView(plastics);
                View = view;
                plastics.IsSelected = true;
            }
            if (VM is SettingsCollectionVM<Cyrinia.SettingsDB.Settings.Profile.ProfileSettings> profiles)
            {
                var view = new Views.SettingsCollectionView();
                view.InitView(profiles);
                View = view;
                profiles.IsSelected = true;
            }
            // The session and report views take the VM as their DataContext instead of being set
            // up through InitView.
            if (VM is SessionVM.SessionVM session)
            {
                View = new Views.SessionView()
                {
                    DataContext = VM
                };
            }
            if (VM is SendReportVM sendReport)
            {
                View = new Themes.SendReportView() { DataContext = VM };
            }
        }

        /// <summary>
        /// Clears the IsSelected flag of a settings collection, then disposes the view and sets
        /// View to null, so a second call finds no view to dispose.
        /// </summary>
        public void UnloadView()
        {
            if(VM is SettingsCollectionVM<Cyrinia.SettingsDB.Settings.PrinterSettings> printers)
            {
                printers.IsSelected = false;
            }
            if(VM is SettingsCollectionVM<Cyrinia.SettingsDB.Settings.CompositeSettings> composites)
            {
                composites.IsSelected = false;
            }
            if(VM is SettingsCollectionVM<Cyrinia.SettingsDB.Settings.PlasticSettings> plastics)
            {
                plastics.IsSelected = false;
            }
            if(VM is SettingsCollectionVM<Cyrinia.SettingsDB.Settings.Profile.ProfileSettings> profiles)
            {
                profiles.IsSelected = false;
            }

            if(View != null)
            {
                View.Dispose();
                View = null;
            }
        }
        /// <summary>
        /// Selection in TabsVM never reads this value; it matches tabs by the type of their VM.
        /// </summary>
        public TabsVM.ViewModels ViewModel { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string caller = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(caller));
    }
}
