using System.Windows;
using Aura.ViewModels;

namespace Aura.Views
{
    /// <summary>
    /// Asks, after models were read, whether to put them onto the platform and whether to move them to its middle.
    /// </summary>
    public partial class ImportConfirmationDialog : Window
    {
        public bool IsMovedOntoPlatform { get; private set; }

        public bool IsMovedPlatformCenter { get; private set; }

        public ImportConfirmationDialog()
        {
            InitializeComponent();
            DataContext = new ImportConfirmationDialogVM(Confirm, () => DialogResult = false);
        }

        private void Confirm(bool isMovedOntoPlatform, bool isMovedPlatformCenter)
        {
            IsMovedOntoPlatform = isMovedOntoPlatform;
            IsMovedPlatformCenter = isMovedPlatformCenter;
            DialogResult = true;
        }
    }
}
