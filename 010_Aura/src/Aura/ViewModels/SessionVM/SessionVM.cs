using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Cyrinia.SettingsDB.StoreManager;
using Prism.Commands;

namespace Aura.ViewModels.SessionVM
{
    /// <summary>
    /// The slicing tab: the printer and profile of the session, and slicing the models on the plate.
    /// </summary>
    public class SessionVM : INotifyPropertyChanged
    {
        private readonly StoreManager _storeManager;
        private readonly Func<bool> _canGenerate;
        private string _status = string.Empty;
        private int _progress;
        private bool _isGenerating;

        public ISessionModel Session => _storeManager.SessionModel;

        public ObservableCollection<PrinterSettings> Printers => _storeManager.GetItemSettings<PrinterSettings>();

        public ObservableCollection<ProfileSettings> Profiles => _storeManager.GetItemSettings<ProfileSettings>();

        public PrinterSettings SelectedPrinter
        {
            get => Session.Printer;
            set => Session.Printer = value;
        }

        public ProfileSettings SelectedProfile
        {
            get => Session.Profile;
            set => Session.Profile = value;
        }

        public string Status { get => _status; set { _status = value; OnPropertyChanged(nameof(Status)); } }

        /// <summary>Slicing progress, percent.</summary>
        public int Progress { get => _progress; set { _progress = value; OnPropertyChanged(nameof(Progress)); } }

        public bool IsGenerating
        {
            get => _isGenerating;
            set
            {
                _isGenerating = value;
                OnPropertyChanged(nameof(IsGenerating));
                GenerateCommand.RaiseCanExecuteChanged();
                CancelCommand.RaiseCanExecuteChanged();
            }
        }

        public DelegateCommand GenerateCommand { get; }

        public DelegateCommand CancelCommand { get; }

        public SessionVM(StoreManager storeManager, Action generate, Action cancel, Func<bool> canGenerate)
        {
            _storeManager = storeManager;
            _canGenerate = canGenerate;
            GenerateCommand = new DelegateCommand(generate, () => !IsGenerating && _canGenerate());
            CancelCommand = new DelegateCommand(cancel, () => IsGenerating);
            Session.PropertyChanged += (_, e) =>
            {
                OnPropertyChanged(nameof(SelectedPrinter));
                OnPropertyChanged(nameof(SelectedProfile));
                GenerateCommand.RaiseCanExecuteChanged();
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
