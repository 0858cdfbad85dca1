/*
 * View model for a two-checkbox import dialog: both options start true, confirming passes the
 * current pair to a caller-supplied callback, and closing runs a second callback. Each property
 * setter raises PropertyChanged so bound controls stay in sync.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Prism.Commands;

namespace Aura.ViewModels
{
    public class ImportConfirmationDialogVM : INotifyPropertyChanged
    {
        private bool _isMovedOntoPlatform = true;

        private bool _isMovedPlatformCenter = true;

        public ImportConfirmationDialogVM(Action<bool, bool> confirmSelection, Action closeWindow)
        {
            // The lambda reads both properties when the command runs, so the callback gets the
            // checkbox values at confirm time, not at construction; can-execute always returns
            // true.
            ConfirmSelectionCommand = new DelegateCommand(() => confirmSelection.Invoke(IsMovedOntoPlatform, IsMovedPlatformCenter), () => true);
            CloseCommand = new DelegateCommand(closeWindow, () => true);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DelegateCommand ConfirmSelectionCommand { get; }
        public DelegateCommand CloseCommand { get; }

        public bool IsMovedOntoPlatform
        {
            get => _isMovedOntoPlatform;
            set
            {
                // Notification is raised on every assignment, even when the value is unchanged.
                _isMovedOntoPlatform = value;
                OnPropertyChanged();
            }
        }

        public bool IsMovedPlatformCenter
        {
            get => _isMovedPlatformCenter;
            set
            {
                _isMovedPlatformCenter = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// CallerMemberName fills propertyName with the calling property's name.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
