using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Aura.CORE;
using Aura.CORE.Enums;
using Aura.Managers.Model;
using Cyrinia.SettingsDB.Models;
using Prism.Commands;
using LicenseManager = Cyrinia.LM.LicenseManager;

namespace Aura.ViewModels
{
    /// <summary>
    /// The models tab: the models of the project, the one chosen with its masks (priority up/down, clone), opening,
    /// importing and removing models. Masks are shown on the plate while this tab is open.
    /// </summary>
    public class ModelsCollectionVM : INotifyPropertyChanged
    {
        private readonly ModelManager _modelManager;
        private readonly LicenseManager _licenseManager;
        private readonly ISessionModel _session;
        private EntityAssembly _selectedModel;
        private MaskDataCollectionVM _masks;
        private MaskDataVM _selectedMask;

        public ObservableCollection<EntityAssembly> Models { get; } = new ObservableCollection<EntityAssembly>();

        public EntityAssembly SelectedModel
        {
            get => _selectedModel;
            set
            {
                _selectedModel = value;
                if (value != null && !value.IsSelected)
                {
                    // in mask-select mode the models selected before become masks of this one
                    if (!_modelManager.IsMaskSelectActive)
                    {
                        _modelManager.DeselectAllItems();
                    }

                    value.IsSelected = true;
                }

                Masks = value == null ? null : new MaskDataCollectionVM(value.MaskRulesExt, _modelManager, _session.Profile, _licenseManager);
                OnPropertyChanged(nameof(SelectedModel));
                CloneMaskCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>The masks of the chosen model, highest priority first.</summary>
        public MaskDataCollectionVM Masks
        {
            get => _masks;
            private set
            {
                _masks = value;
                OnPropertyChanged(nameof(Masks));
            }
        }

        /// <summary>The mask chosen in the list: selected on the plate (to move, rotate or remove it).</summary>
        public MaskDataVM SelectedMask
        {
            get => _selectedMask;
            set
            {
                _selectedMask = value;
                if (value != null && !value.Model.IsSelected)
                {
                    _modelManager.DeselectAllMasks();
                    value.Model.IsSelected = true;
                }

                OnPropertyChanged(nameof(SelectedMask));
            }
        }

        public DelegateCommand OpenModelsCommand { get; }

        public DelegateCommand ImportModelsCommand { get; }

        public DelegateCommand RemoveSelectedCommand { get; }

        public DelegateCommand SelectAllCommand { get; }

        /// <summary>Masks need a premium licence.</summary>
        public DelegateCommand<MaskDataVM> CloneMaskCommand { get; }

        /// <summary>The selected models become masks of the model chosen next (premium).</summary>
        public DelegateCommand MakeMasksCommand { get; }

        public ModelsCollectionVM(ModelManager modelManager, LicenseManager licenseManager, ISessionModel session)
        {
            _modelManager = modelManager;
            _licenseManager = licenseManager;
            _session = session;

            OpenModelsCommand = new DelegateCommand(OpenModels);
            ImportModelsCommand = new DelegateCommand(async () => await _modelManager.ImportModelsFromFormflowFile());
            RemoveSelectedCommand = new DelegateCommand(_modelManager.RemoveInteractiveItems);
            SelectAllCommand = new DelegateCommand(_modelManager.SelectAll);
            CloneMaskCommand = new DelegateCommand<MaskDataVM>(mask => _modelManager.CloneMask(mask.Model),
                mask => mask != null && _licenseManager.HasPremium);

            MakeMasksCommand = new DelegateCommand(() => _modelManager.IsMaskSelectActive = true,
                () => _licenseManager.HasPremium && _modelManager.HasInteractiveItems);

            _modelManager.ItemsChanged += OnItemsChanged;
            _modelManager.PropertyChanged += (_, _) => MakeMasksCommand.RaiseCanExecuteChanged();
            _licenseManager.LicenseChanged += (_, _) =>
            {
                CloneMaskCommand.RaiseCanExecuteChanged();
                MakeMasksCommand.RaiseCanExecuteChanged();
            };
            OnItemsChanged(this, null);
        }

        /// <summary>Leaving the tab: masks are hidden again.</summary>
        public void OnUnload()
        {
            _modelManager.DeselectAllMasks();
            _modelManager.SetMode(MaskMode.STANDARD_MODE);
        }

        /// <summary>Coming back to the tab: masks are shown.</summary>
        public void OnLoad()
        {
            _modelManager.SetMode(MaskMode.MASK_MODE);
        }

        private void OpenModels()
        {
            (bool ok, string[] paths) = _modelManager.OpenModelDialog();
            if (ok)
            {
                _modelManager.OpenModels(paths);
            }
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Models.Clear();
            foreach (EntityAssembly model in _modelManager.GetItems())
            {
                Models.Add(model);
            }

            if (_selectedModel != null && !Models.Contains(_selectedModel))
            {
                SelectedModel = null;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
