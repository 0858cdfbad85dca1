/*
 * Supports rotating the model by dragging the object manipulator's handles. It shows the angle of
 * the current drag for each axis and a snap step that is persisted in ISettingsManager. Initialize
 * stores the manager and the manipulator and loads the saved step. OnLoad configures the
 * manipulator and subscribes to its drag and mouse-up events, and OnUnload removes those handlers,
 * so the two must be called in pairs to avoid duplicate subscriptions. During a drag the angle is
 * read from the manipulator's transformation and written to the dragged axis, and releasing the
 * mouse clears the readout.
 */
using devDept.Eyeshot.Control;
using devDept.Geometry;
using System;
using System.Windows;
using Aura.Managers.Model;
using MyToolkit.Messaging;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Color = System.Windows.Media.Color;
using Aura.ViewModels.GUI;
using Aura.Managers;

namespace Aura.ViewModels.RotateModelVMs
{
    public class RotateModelManualVM :IRotateVM, INotifyPropertyChanged
    {
        private ModelManager _modelManager;
        private readonly ISettingsManager _settingsManager;

        private Vector3D _startVector;

        /// <summary>
        /// Static, so it is shared by all instances of this class. The Step setter updates the
        /// manipulator only once Initialize has set this field.
        /// </summary>
        private static ObjectManipulator _manipulator;

        private double _step;

        public double Step
        {
            // Rounded to one decimal for display, and this rounded value is also the one
            // UpdateManipulator converts.
            get { return Math.Round(_step, 1); }
            set
            {
                _step = value;
                if (_settingsManager.RotationStep != value)
                {
                    _settingsManager.RotationStep = value;
                }
                OnPropertyChanged("Step");
                if (_manipulator != null)
                {
                    UpdateManipulator();
                }
            }
        }

        private double _x;
        
        public double X
        {
            // Shows one decimal, so an internal 12.345 reads as 12.3, while the full value stays
            // in the field.
            get { return Math.Round(_x, 1); }
            set
            {
                _x = value;
                OnPropertyChanged("X");
            }
        }

        private double _y;
        public double Y
        {
            get { return Math.Round(_y, 1); }
            set
            {
                _y = value;
                OnPropertyChanged("Y");
            }
        }

        private double _z;
        public double Z
        {
            get { return Math.Round(_z, 1); }
            set
            {
                _z = value;
                OnPropertyChanged("Z");
            }
        }

        public bool NeedToApplyOnUnload { get; private set; } = true;

        public RotateModelManualVM(ISettingsManager settingsManager)
        {
            _settingsManager = settingsManager;
        }
        public void Initialize(ModelManager modelManager)
        {
            _modelManager = modelManager;
            _manipulator = _modelManager.GetObjectManipulatorForRotate();
            Step = _settingsManager.RotationStep;
        }

        public void OnLoad()
        {
            _modelManager.ConfigureObjectManipulatorForRotate();
            UpdateManipulator();
            // Cleared here and on mouse up, so each rotate drag begins with no start vector.
            _startVector = null;
            _manipulator.MouseUp += ManipulatorMouseUp;
            _manipulator.MouseDrag += ManipulatorMouseDrag;
            _modelManager.ViewPortFocus();
        }

        public void OnUnload()
        {
            _manipulator.MouseUp -= ManipulatorMouseUp;
            _manipulator.MouseDrag -= ManipulatorMouseDrag;
        }

        public bool NeedToResetPosition(int countEntities)
        {
            return countEntities == 1;
        }
        public bool ApplyCanExecute()
        {
            return true;
        }

        private void ManipulatorMouseUp(object? sender, ObjectManipulator.ObjectManipulatorEventArgs e)
        {
            if (e.ActionMode == ObjectManipulator.actionType.Rotate)
            {
                _startVector = null;
                X = 0.0;
                Y = 0.0;
                Z = 0.0;
            }
        }

        private void ManipulatorMouseDrag(object? sender, ObjectManipulator.ObjectManipulatorEventArgs e)
        {
            if (e.ActionMode == ObjectManipulator.actionType.Rotate)
            {
                double[,] matrix = _manipulator.Transformation.Matrix;
                // _startVector is passed by reference, so whatever the helper stores there carries
                // over to later drag events until mouse up clears it.
                double result = GUIGeometryHelper.AnlgleBetweenTwoVectors(e.Axis, ref _startVector, matrix);
                // Only an axis component equal to exactly 1 selects a readout, so the angle goes
                // to the property of the dragged handle's axis.
                if (e.Axis.X == 1)
                {
                    X = result;
                }
                if (e.Axis.Y == 1)
                {
                    Y = result;
                }
                if (e.Axis.Z == 1)
                {
                    Z = result;
                }
            }
        }

        private void UpdateManipulator()
        {
            // Converts the step from degrees to radians, so a 15 degree step becomes about 0.2618.
            _manipulator.RotationStep = Step * Math.PI / 180;
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string? caller = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(caller));
        }
    }
}
