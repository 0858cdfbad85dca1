/*
 * Lets the user rotate the model by pointing at one of its faces. Mouse-move messages highlight
 * the face under the cursor through the model manager, and a click takes the plane of the clicked
 * face and turns the object manipulator so that face lies on the table. Both handlers share two
 * flags: a click waits for any running move search to finish, and move searches are skipped while
 * a click is being handled. Raising RotationCompleted after a click lets the owner apply the
 * rotation at once. OnLoad must run before messages arrive, and OnUnload stops them and cancels
 * any search in progress.
 */
using Aura.Managers.Model;
using Aura.ViewModels.GUI;
using devDept.Eyeshot.Control;
using devDept.Geometry;
using MyToolkit.Messaging;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Threading;

namespace Aura.ViewModels.RotateModelVMs
{
    public class RotateModelByFaceVM: IRotateVM, INotifyPropertyChanged
    {
        private ModelManager _modelManager;

        /// <summary>
        /// Replaced in OnLoad once cancelled, because OnUnload cancels it and a cancelled source
        /// cannot be reused.
        /// </summary>
        private CancellationTokenSource _cancelTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Volatile because the click handler polls it from a thread-pool thread while the UI
        /// thread clears it.
        /// </summary>
        private volatile bool _isFindingFaceMove = false;
        private bool _isClickingFace = false;
        public event EventHandler RotationCompleted;
        public void Initialize(ModelManager modelManager)
        {
            _modelManager = modelManager;
            _modelManager.ViewPortFocus();
        }
        private void UpdateManipulator(Plane plane)
        {
            
            _modelManager.ConfigureObjectManipulatorForRotateEmpty();
            Point3D actualPosition = _modelManager.GetObjectManipulatorPosition();
            // The rotation is computed from the clicked plane and the manipulator's current
            // position, so the face turns about that point.
            Transformation newPosition = GUI.GUIGeometryHelper.GetRotationToPlaceFaceOnTable(plane, actualPosition);
            _modelManager.UpdateObjectManipulator(newPosition);
            // The owner handles this by applying the rotation, so each click commits its rotation
            // at once.
            RotationCompleted?.Invoke(this, null);
        }

        public void OnLoad()
        {
            // Deregistering first keeps handlers from being registered twice when OnLoad runs
            // again, as it does after a reset.
            Messenger.Default.Deregister(this);
            Messenger.Default.Register<MainWindow.MouseDownMessage>(this, GetPlaneFaceOnClickAsync);
            Messenger.Default.Register<MainWindow.MouseMoveMessage>(this, SelectFaceOnMouseMoveAsync);
            if (_cancelTokenSource.IsCancellationRequested)
            {
                _cancelTokenSource = new CancellationTokenSource();
            }
        }
        public void OnUnload()
        {
            Messenger.Default.Deregister(this);
            _cancelTokenSource.Cancel();
            _modelManager.ResetSelectedFace();
        }

        public bool NeedToApplyOnUnload { get; private set; }

        public bool NeedToResetPosition(int countEntities)
        {
            // Always true, so after an apply in this mode the owner resets the current position
            // instead of putting the models on their initial Z.
            return true;
        }
        public bool ApplyCanExecute()
        {
            return true;
        }

        private async void GetPlaneFaceOnClickAsync(MainWindow.MouseDownMessage obj)
        {
            if (obj.E.MiddleButton == MouseButtonState.Released && !_isClickingFace)
            {
                _isClickingFace = true;
                // Spins on a pool thread until the running mouse-move search clears its flag, so
                // the face pick does not overlap a highlight.
                await Task.Run(() =>
                {
                    do
                    {
                    } while (this._isFindingFaceMove);
                    return;
                });
                Plane? selectedFace = _modelManager.GetPlaneOnMouseClick(obj.E);
                if (selectedFace != null)
                {
                    UpdateManipulator(selectedFace);
                }
                // Holding the flag 100 ms longer makes mouse moves right after the click skip
                // their face search.
                await Task.Delay(100);
                _isClickingFace = false;

            }
        }

        private async void SelectFaceOnMouseMoveAsync(MainWindow.MouseMoveMessage obj)
        {
            // Middle-button drags, a search already running or a click in progress each skip this
            // move.
            if (obj.E.MiddleButton == MouseButtonState.Released && !_isFindingFaceMove && !_isClickingFace)
            {
                _isFindingFaceMove = true;

                await _modelManager.SelectFaceOnMouseMoveAsync(obj.E, _cancelTokenSource.Token);
                _isFindingFaceMove = false;
            }
        }
        public event PropertyChangedEventHandler? PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string? caller = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(caller));
        }
    }
}
