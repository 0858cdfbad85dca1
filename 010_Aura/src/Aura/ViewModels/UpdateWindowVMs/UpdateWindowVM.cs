/*
 * Picks the content the update window shows: an update-info view model or a plain message view
 * model. Each is given Close, so its commands can shut the window they receive. Setting CurrentVM
 * always raises PropertyChanged, so bound content switches immediately.
 */
using Aura.Managers;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Aura.ViewModels.UpdateWindowVMs
{
    public class UpdateWindowVM : INotifyPropertyChanged
    {
        private object _currentVM;
        public object CurrentVM { get => _currentVM; set { _currentVM = value; OnPropertyChanged(); } }

        public UpdateWindowVM(UpdateManager updateManager, Func<bool> saveProjectBeforeUpdating)
        {
            CurrentVM = new UpdateInfoVM(updateManager, Close, saveProjectBeforeUpdating);
        }
        public UpdateWindowVM(string message)
        {
            CurrentVM = new UpdateMessageVM(Close, message);
        }

        /// <summary>
        /// The window comes from the child command's parameter; this class holds no window
        /// reference of its own.
        /// </summary>
        private void Close(Window window) => window.Close();

        public event PropertyChangedEventHandler? PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
