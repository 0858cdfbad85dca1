/*
 * Coordinates model rotation in three interchangeable modes: by angles, manual and by face.
 * Setting RotateMode picks the matching mode view model. Swapping the current mode unloads the old
 * one, then loads the new one. The Apply, Cancel and Reset commands route through the current
 * mode's checks to the model manager. Initialize must be called before OnLoad or a mode change,
 * since both use the manager. A converter at the end shows only the panel whose mode matches the
 * current one.
 */
using Aura.Managers;
using Aura.Managers.Model;
using devDept.Geometry;
using Aura.ViewModels.GUI;
using devDept.Eyeshot.Control;
using MyToolkit.Messaging;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using Prism.Commands;
using Color = System.Windows.Media.Color;

namespace Aura.ViewModels.RotateModelVMs
{
    public class RotateModelVM: INotifyPropertyChanged
    {
        #region ModelManager
        private ModelManager _modelManager;
        #endregion

        #region RotateMode
        private RotateMode _rotateMode;
        private IRotateVM _currentModeVm;
        private readonly RotateModelAnglesVM _anglesViewModel;
        private readonly RotateModelManualVM _manualViewModel;
        private readonly RotateModelByFaceVM _byFaceViewModel;
        #endregion

        #region Commands
        public DelegateCommand ApplyCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        public DelegateCommand ResetCommand { get; private set; }
        #endregion

        #region Events
        public event EventHandler? Applied;
        public event EventHandler? Canceled;
        #endregion

        public RotateMode RotateMode
        {
            get
            {
                return _rotateMode;
            }
            set
            {
                // There is no equality check, so setting the same mode again unloads and reloads
                // that mode's view model; a value matching none of the three leaves the current
                // one in place.
                _rotateMode = value;
                if (this.RotateMode == RotateMode.ANGLES)
                {
                    this.CurrentModeVM = _anglesViewModel;
                }
                if (this.RotateMode == RotateMode.MANUAL)
                {
                    this.CurrentModeVM = _manualViewModel;
                }
                if (this.RotateMode == RotateMode.BYFACE)
                {
                    this.CurrentModeVM = _byFaceViewModel;
                }
                // Apply's availability depends on the mode's own check, so it is re-queried after
                // each switch.
                this.ApplyCommand?.RaiseCanExecuteChanged();
                OnPropertyChanged("RotateMode");
            }
        }
        public IRotateVM CurrentModeVM
        {
            get
            {
                return _currentModeVm;
            }
            private set
            {
                // Skipped on the first assignment, when there is no previous mode to unload.
                if(this.CurrentModeVM != null)
                {
                    OnUnloadVMs();
                }
                _currentModeVm = value;
                // Runs before the new mode loads, so it starts from the model's present position.
                _modelManager.UpdateRotateCurrentPosition();
                this.CurrentModeVM?.OnLoad();
                OnPropertyChanged("CurrentModeVM");

            }
        }

        public RotateModelVM(ISettingsManager settingsManager)
        {
            _anglesViewModel = new RotateModelAnglesVM();
            _anglesViewModel.PropertyChanged += AnglesPropertyChanged;
            _manualViewModel = new RotateModelManualVM(settingsManager);
            _byFaceViewModel = new RotateModelByFaceVM();
            // Runs only Apply, so unlike the Apply command a face click does not check
            // intersections or raise Applied.
            _byFaceViewModel.RotationCompleted += (o, e) =>{ Apply();
            };

            this.ApplyCommand = new DelegateCommand(ApplyExecuteMethod, ApplyCanExecuteMethod);
            this.CancelCommand = new DelegateCommand(CancelExecuteMethod, () => true);
            this.ResetCommand = new DelegateCommand(ResetExecuteMethod, () => true);
        }
        private void AnglesPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only the error flags of the angle inputs affect whether Apply can run, so only they
            // refresh the command.
            if (e.PropertyName == "XHasError" || e.PropertyName == "YHasError" || e.PropertyName == "ZHasError")
            {
                this.ApplyCommand?.RaiseCanExecuteChanged();
            }
        }

        public void Initialize(ModelManager modelManager)
        {
            _modelManager = modelManager;
            _modelManager.ViewPortFocus();
            // All three modes share this manager, so any of them can be selected later.
            _anglesViewModel.Initialize(modelManager);
            _manualViewModel.Initialize(modelManager);
            _byFaceViewModel.Initialize(modelManager);
        }

        private void Apply()
        {
            _modelManager.ApplyRotation();
            // Returning true resets the current position and skips placing the models on their
            // initial Z; the by-face mode always returns true.
            if (this.CurrentModeVM.NeedToResetPosition(_modelManager.RotationItemsCount))
            {
                _modelManager.ResetCurrentPosition();
                return;
            }
            _modelManager.PutRotateModelsOnInitZ();
        }

        private void ApplyExecuteMethod()
        {
            Apply();
            _modelManager.CheckIntersections();
            Applied?.Invoke(this, null);
        }

        private bool ApplyCanExecuteMethod()
        {
            // Relies on a mode having been chosen, which the first OnLoad ensures.
            return CurrentModeVM.ApplyCanExecute();
        }

        private void Cancel()
        {
            _modelManager.ResetObjectManipulator();
        }

        private void CancelExecuteMethod()
        {
            Cancel();
            _modelManager.CancelRotation(CancelRotationMode.CANCEL);
            this.Canceled?.Invoke(this, null);
        }

        private void ResetExecuteMethod()
        {
            // Cancel runs before reset so the manipulator and pending rotation are cleared before
            // the position is restored. Reloading the mode then re-registers its handlers.
            Cancel();
            _modelManager.CancelRotation(CancelRotationMode.CANCEL);
            _modelManager.CancelRotation(CancelRotationMode.RESET);
            this.CurrentModeVM.OnLoad();
        }

        public void OnLoad()
        {
            _modelManager.RotationOnLoad();
            if (this.CurrentModeVM == null)
            {
                // The setter already loads the mode's view model, so returning here avoids loading
                // it twice.
                this.RotateMode = RotateMode.ANGLES;
                return;
            }
            this.CurrentModeVM.OnLoad();
        }

        public void OnUnload()
        {
            OnUnloadVMs();
            _modelManager.OnUnloadRotation();
        }

        private void OnUnloadVMs()
        {
            // Modes that need it commit their pending rotation on leave if it is valid; otherwise
            // the manipulator is just reset.
            if (this.CurrentModeVM.NeedToApplyOnUnload)
            {
                if (this.ApplyCommand.CanExecute())
                {
                    Apply();
                }
                else
                {
                    Cancel();
                }
            }
            this.CurrentModeVM.OnUnload();
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string? caller = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(caller));
        }
    }
    public class RotateModeToVisibilityConverter : IValueConverter
    {
        public object? Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            RotateMode checkRotateMode;
            // The converter parameter holds the mode a panel belongs to; the bound value is the
            // current mode, so only the matching panel is Visible.
            checkRotateMode = (RotateMode)parameter;

            RotateMode rotateMode = (RotateMode)value;
            return ((checkRotateMode == rotateMode) ? Visibility.Visible : Visibility.Collapsed);
        }

        public object? ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding is one-way, so there is no conversion back from visibility to a mode.
            throw new NotSupportedException();
        }
    }
}
