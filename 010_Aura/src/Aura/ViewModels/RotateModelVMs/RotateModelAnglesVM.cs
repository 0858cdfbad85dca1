/*
 * Rotates the model's object manipulator by angles typed in degrees around the X, Y and Z axes.
 * Each axis setter turns the difference between the new and the previous value into a rotation
 * about the manipulator's position, and hands the combined transformation to ModelManager. The
 * fields therefore hold an offset from the last reset, not an absolute orientation. Initialize
 * must run before any setter, because the setters use the manipulator and manager it stores.
 */
using devDept.Eyeshot.Control;
using devDept.Geometry;
using System;
using Aura.Managers.Model;
using System.Windows;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Prism.Commands;

namespace Aura.ViewModels.RotateModelVMs
{
    public class RotateModelAnglesVM: IRotateVM, INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so every instance of this class shares the manipulator set by the latest
        /// Initialize call.
        /// </summary>
        private static ObjectManipulator _manipulator;
        private ModelManager _modelManager;

        private double _x;
        private bool _xHasError;
        private double _y;
        private bool _yHasError;
        private double _z;
        private bool _zHasError;

        public DelegateCommand LostFocusCommand { get; private set; }

        public bool NeedToApplyOnUnload { get; private set; } = true;

        public RotateModelAnglesVM()
        {
            LostFocusCommand = new DelegateCommand(LostFocusExecuteMethod, LostFocusCanExecuteMethod);
        }
        public double X
        {
            get { return _x; }
            set
            {
                // The previous value is captured before the assignment so only the change is
                // applied: going from 10 to 25 rotates by 15 degrees.
                double actualX = X;
                _x = value;
                OnPropertyChanged("X");
                UpdateManipulator(X-actualX, Vector3D.AxisX);
            }
        }
        public bool XHasError
        {
            get { return _xHasError; }
            set
            {
                _xHasError = value;
                OnPropertyChanged("XHasError");
            }
        }
        public double Y
        {
            get { return _y; }
            set
            {
                double actualY = Y;
                _y = value;
                OnPropertyChanged("Y");
                UpdateManipulator(Y - actualY, Vector3D.AxisY);
            }
        }
        public bool YHasError
        {
            get { return _yHasError; }
            set
            {
                _yHasError = value;
                OnPropertyChanged("YHasError");
            }
        }
        public double Z
        {
            get { return _z; }
            set
            {
                double actualZ = Z;
                _z = value;
                OnPropertyChanged("Z");
                UpdateManipulator(Z - actualZ, Vector3D.AxisZ);
            }
        }
        public bool ZHasError
        {
            get { return _zHasError; }
            set
            {
                _zHasError = value;
                OnPropertyChanged("ZHasError");
            }
        }
        public void Initialize(ModelManager modelManager)
        {
            _modelManager = modelManager;
            _manipulator = _modelManager.GetObjectManipulatorForRotate();
        }
        public bool NeedToResetPosition(int countEntities)
        {
            return countEntities == 1;
        }
        public bool ApplyCanExecute()
        {
            return !this.XHasError && !this.YHasError && !this.ZHasError;
        }

        private void LostFocusExecuteMethod()
        {
            // Writes the backing fields directly and bypasses the setters, so the display returns
            // to zero while the rotation already applied to the manipulator is kept. The next
            // entry then counts from the current orientation.
            _x = 0;
            _y = 0;
            _z = 0;
            OnPropertyChanged("X");
            OnPropertyChanged("Y");
            OnPropertyChanged("Z");
        }

        private bool LostFocusCanExecuteMethod()
        {
            return !this.XHasError && !this.YHasError && !this.ZHasError;
        }
        private void UpdateManipulator(double value, Vector3D axis)
        {
            // Changes under 0.001 degrees are ignored, which also makes setting an axis to its
            // current value a no-op.
            if(Math.Abs(value) < 0.001)
            {
                return;
            }
            // Converts degrees to radians, so 15 becomes about 0.2618.
            var radians = value * Math.PI / 180;
            Point3D point = _manipulator.Position;
            Transformation transformation = Transformation.CreateRotation(radians, axis, point);
            var manipulatorTransformation = _manipulator.Transformation;
            // The new rotation is composed with the manipulator's existing transformation, so
            // successive edits accumulate.
            _modelManager.UpdateObjectManipulator(transformation * manipulatorTransformation);
        }

        public void OnLoad()
        {
            // Going through the setters applies the negative of any angle still shown before the
            // manipulator is reconfigured. For example, X at 30 triggers a rotation of -30
            // degrees.
            this.X = 0.0;
            this.Y = 0.0;
            this.Z = 0.0;
            _modelManager.ConfigureObjectManipulatorForRotateEmpty();
        }

        public void OnUnload()
        {
            this.X = 0.0;
            this.Y = 0.0;
            this.Z = 0.0;
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string? caller = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(caller));
        }
    }
}
