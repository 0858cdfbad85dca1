/*
 * View model for an update window. It shows the update info and size, and runs download,
 * install-and-restart and close through commands bound to the window. The download is handed to
 * UpdateManager with two callbacks, which write progress and completion state into properties that
 * raise change notifications. On completion the downloaded file is checked again before
 * IsDownloaded is set. Install runs only after the save-project callback returns true, and closing
 * cancels a running download before the supplied close action runs.
 */
using Aura.CORE;
using GUILib.Localization;
using Aura.Managers;
using Prism.Commands;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

namespace Aura.ViewModels.UpdateWindowVMs
{
    public class UpdateInfoVM : INotifyPropertyChanged
    {
        private readonly UpdateManager _updateManager;
        private readonly Action<Window> _close;
        private readonly Func<bool> _saveProjectBeforeUpdating;

        private string _errorMessage;
        private double _currentUpdateDownloaded;
        private int _currentUpdateProgress;
        private bool _isError, _isDownLoading, _isDownLoaded;

        public UpdateInfo UpdateInfo => _updateManager.UpdateInfo;
        public double? UpdateSize { get; }
        public DelegateCommand<Window> CloseCommand { get; }
        public DelegateCommand DownloadCommand { get; }
        public DelegateCommand UpdateAndRestartCommand { get; }
        public string ErrorMessage { get => _errorMessage; set { _errorMessage = value; OnPropertyChanged(); } }
        public double CurrentUpdateDownloaded { get => _currentUpdateDownloaded; set { _currentUpdateDownloaded = value; OnPropertyChanged(); } }
        public int CurrentUpdateProgress { get => _currentUpdateProgress; set { _currentUpdateProgress = value; OnPropertyChanged(); } }
        public bool IsError { get => _isError; set { _isError = value; OnPropertyChanged(); } }
        public bool IsDownloading { get => _isDownLoading; set { _isDownLoading = value; OnPropertyChanged(); } }
        public bool IsDownloaded { get => _isDownLoaded; set { _isDownLoaded = value; OnPropertyChanged(); } }

        public UpdateInfoVM(UpdateManager updateManager, Action<Window> close, Func<bool> saveProjectBeforeUpdating)
        {
            _updateManager = updateManager;
            _close = close;
            UpdateSize = _updateManager.GetUpdateSize();

            CloseCommand = new DelegateCommand<Window>(CloseExecute, window => true);
            DownloadCommand = new DelegateCommand(async () => await DownloadExecute(), () => true);
            UpdateAndRestartCommand = new DelegateCommand(UpdateAndRestartExecute, () => true);

            // When CheckDownloadFile already returns true at construction, the window opens in the
            // downloaded state, so installing needs no new download.
            if (_updateManager.CheckDownloadFile())
                IsDownloaded = true;
            _saveProjectBeforeUpdating = saveProjectBeforeUpdating;
        }

        private async Task DownloadExecute()
        {
            // Clears any earlier error so a retry starts clean. IsDownloading stays true until the
            // completion callback or the catch below resets it.
            IsError = false;
            IsDownloading = true;
            try
            {
                await _updateManager.DownloadUpdateAsync(WebClientDownloadFileCompleted, WebClientDownloadProgressChanged);
            }
            catch (Exception ex)
            {
                // Handles exceptions thrown by DownloadDownloadUpdateAsync itself. Errors carried
                // in the completion arguments are handled in WebClientDownloadFileCompleted
                // instead.
                IsDownloading = false;
                IsError = true;
                ErrorMessage = ex.Message;
            }
        }
        private void UpdateAndRestartExecute()
        {
            // If the save callback returns false, nothing is installed and the window stays open.
            // Exceptions from either step become ErrorMessage.
            try
            {
                //1 - Chiede all'utente se vuole salvare il progetto prima di chiudere l'applicazione
                if (!_saveProjectBeforeUpdating())
                    return;
                //2 - Esegue l'aggiornamento e riavvia l'applicazione. Questo metodo chiude l'applicazione attuale.
                _updateManager.InstallUpdate();
            }
            catch (Exception ex)
            {
                IsError = true;
                ErrorMessage = ex.Message;
            }
        }

        private void WebClientDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            IsDownloading = false;
            // Resetting progress to 0 empties the bar after a failed transfer.
            if (e.Error != null)
            {
                IsError = true;
                CurrentUpdateProgress = 0;
            }
            else if (!_updateManager.CheckDownloadFile())
            {
                IsDownloaded = false;
                IsError = true;
                ErrorMessage = LocalizationProvider.Instance.GetString("Update", "FileError");
                CurrentUpdateProgress = 0;
            }
            else IsDownloaded = true;
        }
        private void WebClientDownloadProgressChanged(object sender, (long mb, long totalMb) e)
        {
            // Converts bytes to MiB, so 5,242,880 bytes gives 5.0.
            CurrentUpdateDownloaded = e.mb / (1024.0*1024.0);
            // Casting to double before dividing avoids integer truncation. For example, 2,621,440
            // of 5,242,880 gives 0.5, times 100, which is 50.
            CurrentUpdateProgress = (int)((double)e.mb / e.totalMb * 100);
        }

        private void CloseExecute(Window window)
        {
            // Cancels only while a download is running; the window closes in either case.
            if (IsDownloading)
                _updateManager.CancelDownload();
            _close(window);
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling property's name, so the setters call
        /// OnPropertyChanged() without arguments.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
