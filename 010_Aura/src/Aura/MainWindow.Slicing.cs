using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Aura.Managers;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.SlicingEngine;
using GUILib.Localization;

namespace Aura
{
    /// <summary>
    /// Slicing from the GUI: the active models go through the GUI's <see cref="SlicingManager"/> to the slicing
    /// engine (003); its print layers and code blocks go to the code viewer.
    /// </summary>
    public partial class MainWindow
    {
        private ISlicingManager _slicingManager;
        private CancellationTokenSource _slicingCancellation;

        partial void InitSlicing(ref bool available)
        {
            _slicingManager = new SlicingManager(Viewport, _viewportManager);
            available = true;
        }

        partial void StartSlicing()
        {
            _ = SliceAsync();
        }

        partial void CancelSlicing()
        {
            _slicingCancellation?.Cancel();
        }

        private async Task SliceAsync()
        {
            _slicingCancellation = new CancellationTokenSource();
            var progress = new GenerationService();
            progress.PercentProgressChanged += (_, percent) => Dispatcher.Invoke(() => _sessionVM.Progress = percent);
            _modelManager.SlicingInProcess = true;
            _modelManager.InProcess = true;
            _sessionVM.IsGenerating = true;
            _sessionVM.Status = LocalizationProvider.Instance.GetString("Common", "Slicing");
            try
            {
                (GenerationResult result, Exception error) = await _slicingManager.GenerateAsync(_modelManager.ActiveItems.ToList(),
                    _storeManager.SessionModel, _licenseManager.Edition, progress, _slicingCancellation.Token);
                if (result == null)
                {
                    _sessionVM.Status = LocalizationProvider.Instance.GetString("Common", "SlicingFailed") + " " + error?.Message;
                    return;
                }

                _sessionVM.Status = string.Format(LocalizationProvider.Instance.GetString("Common", "Sliced"), result.PrintLayers.Count);
                _slicedGCode = result.GCode;
                SaveGCodeCommand.RaiseCanExecuteChanged();
                _codeViewerManager.FillCodeEntities(result.PrintLayers.SelectMany(a => a.PrintLayers).ToList(), result.GeneratedBlocks);
            }
            finally
            {
                _sessionVM.IsGenerating = false;
                _modelManager.InProcess = false;
                _modelManager.SlicingInProcess = false;
            }
        }
    }
}
