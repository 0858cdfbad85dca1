/*
 * Wraps the WPF file dialogs and an import confirmation window so callers get tuples instead of
 * dialog objects. Both file dialogs follow one pattern: set them up from the arguments, show them,
 * and if showing throws ArgumentException, retry once from the user's Documents folder. File names
 * are returned only when the result is true and are null otherwise.
 */
using Aura.Views;
using Microsoft.Win32;
using System;
using System.Windows;

namespace Cyrinia.Aura.Util
{
    public static class DialogHelper
    {
        /// <summary>
        /// Optional arguments left null keep the SaveFileDialog defaults, and only supplied values
        /// override them. A cancelled dialog returns (false, null) even when fileName was passed
        /// in.
        /// </summary>
        public static (bool? dialogResult, string? fileName) SaveFileDialog(string initialDirectory, string filter, string? fileName = null, bool? overwritePromt = null, bool? createPromt = null, bool? addExtension = null)
        {
            bool? dialogResult = false;
            var saveFileDialog = new SaveFileDialog()
            {
                InitialDirectory = initialDirectory,
                Filter = filter
            };
            if (fileName != null) saveFileDialog.FileName = fileName;
            if (overwritePromt.HasValue) saveFileDialog.OverwritePrompt = overwritePromt.Value;
            if (createPromt.HasValue) saveFileDialog.CreatePrompt = createPromt.Value;
            if (addExtension.HasValue) saveFileDialog.AddExtension = addExtension.Value;

            // An ArgumentException from ShowDialog is treated as an unusable start folder, and the
            // dialog is shown once more from Documents; a second throw is not caught.
            try
            {
                dialogResult = saveFileDialog.ShowDialog();
            }
            catch (System.ArgumentException)
            {
                saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                dialogResult = saveFileDialog.ShowDialog();
            }
            return (dialogResult, dialogResult == true ? saveFileDialog.FileName : null);
        }


        public static (bool? dialogResult, string[]? fileNames) OpenFileDialog(string initialDirectory, string filter, bool allowMutiselect)
        {
            bool? dialogResult = false;
            var openFileDialog = new OpenFileDialog()
            {
                InitialDirectory = initialDirectory,
                Multiselect = allowMutiselect,
                Filter = filter
            };
            try
            {
                dialogResult = openFileDialog.ShowDialog();
            }
            catch (System.ArgumentException)
            {
                openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                dialogResult = openFileDialog.ShowDialog();
            }
            return (dialogResult, dialogResult == true ? openFileDialog.FileNames : null);
        }

        /// <summary>
        /// The dialog is owned by the main window. If it is not accepted, both flags come back
        /// false whatever the checkboxes show; otherwise the two checkbox properties are read after
        /// it closes.
        /// </summary>
        public static (bool isMovedOntoPlatform, bool isMovedPlatformCenter) OpenModelImportConfirmationDialog()
        {
            var dialog = new ImportConfirmationDialog { Owner = Application.Current.MainWindow };
            bool isRetry = dialog.ShowDialog() == true;
            if (!isRetry) return (false, false);
            return (dialog.IsMovedOntoPlatform, dialog.IsMovedPlatformCenter); // 读取复选框状态
        }
    }
}
