/*
 * Exposes every hotkey gesture held by IHotkeysManager as a bindable property with change
 * notification. Each property keeps a local copy in its backing field and writes through to the
 * manager only when the new gesture differs from the manager's current one. InitKeyGestures loads
 * all 22 gestures from the manager through those setters. It runs at construction and again after
 * ResetToDefaultCommand has the manager restore its defaults, so the view is refreshed after a
 * reset.
 */
using Prism.Commands;
using Aura.Managers;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Aura.ViewModels.PreferencesViewModel
{
    public class HotkeysVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Its canExecute always returns true, and PreferencesVM also runs it through Execute
        /// during a full preferences reset.
        /// </summary>
        public DelegateCommand ResetToDefaultCommand { get; private set; }

        #region Fields

        /// <summary>
        /// Holds the authoritative gestures; the backing fields below are copies that
        /// InitKeyGestures refreshes from it.
        /// </summary>
        private readonly IHotkeysManager _hotkeysManager;

        /// <summary>
        /// Each field mirrors the manager gesture of the same name and is written only by its
        /// property setter.
        /// </summary>
        private Gesture _resizeModelKeyGesture;
        private Gesture _cloneModelKeyGesture;
        private Gesture _rotateModelKeyGesture;
        private Gesture _shiftModelKeyGesture;
        private Gesture _setLayersKeyGesture;
        private Gesture _generateKeyGesture;
        private Gesture _saveCodeToFileKeyGesture;
        private Gesture _exitKeyGesture;
        private Gesture _selectAllModelsKeyGesture;
        private Gesture _openModelKeyGesture;
        private Gesture _newProjectKeyGesture;
        private Gesture _saveProjectKeyGesture;
        private Gesture _openProjectKeyGesture;
        private Gesture _plasticsKeyGesture;
        private Gesture _fibersKeyGesture;
        private Gesture _printersKeyGesture;
        private Gesture _profilesKeyGesture;
        private Gesture _slicingKeyGesture;
        private Gesture _supportKeyGesture;
        private Gesture _modelsKeyGesture;
        private Gesture _removeModelKeyGesture;
        private Gesture _openGCodeKeyGesture;

        #endregion

        #region Properties

        /// <summary>
        /// Pairs with ResizeModelGesture on the manager. The setter writes there only when Equals
        /// reports a difference, then always stores the value and notifies.
        /// </summary>
        public Gesture ResizeModelKeyGesture
        {
            get => _resizeModelKeyGesture;
            set
            {
                if (!_hotkeysManager.ResizeModelGesture.Equals(value))
                {
                    _hotkeysManager.ResizeModelGesture = value;
                }
                _resizeModelKeyGesture = value;
                OnPropertyChanged();
            }
        }

        public Gesture CloneModelKeyGesture
        {
            get => _cloneModelKeyGesture;
            set
            {
                // Equals is called on the manager's current gesture, so a null CloneModelGesture
                // in the manager throws before anything is stored.
                if (!_hotkeysManager.CloneModelGesture.Equals(value))
                {
                    _hotkeysManager.CloneModelGesture = value;
                }
                _cloneModelKeyGesture = value;
                OnPropertyChanged();
            }
        }

        public Gesture RotateModelKeyGesture
        {
            get => _rotateModelKeyGesture;
            set
            {
                if (!_hotkeysManager.RotateModelGesture.Equals(value))
                {
                    _hotkeysManager.RotateModelGesture = value;
                }
                // Stored and announced even when the manager already held an equal gesture, so the
                // binding still refreshes after a reset.
                _rotateModelKeyGesture = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Assigning the gesture the manager already holds, as InitKeyGestures does, leaves the
        /// manager untouched and updates only the field.
        /// </summary>
        public Gesture ShiftModelKeyGesture
        {
            get => _shiftModelKeyGesture;
            set
            {
                if (!_hotkeysManager.ShiftModelGesture.Equals(value))
                {
                    _hotkeysManager.ShiftModelGesture = value;
                }
                _shiftModelKeyGesture = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A change made in the view reaches the manager's SetLayersGesture at once, with no
        /// separate apply step in this class.
        /// </summary>
        public Gesture SetLayersKeyGesture
        {
            get => _setLayersKeyGesture;
            set
            {
                if (!_hotkeysManager.SetLayersGesture.Equals(value))
                {
                    _hotkeysManager.SetLayersGesture = value;
                }
                _setLayersKeyGesture = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Same write-through pattern as the other gestures, bound to the manager's
        /// GenerateGesture.
        /// </summary>
        public Gesture GenerateKeyGesture
        {
            get => _generateKeyGesture;
            set
            {
                if (!_hotkeysManager.GenerateGesture.Equals(value))
                {
                    _hotkeysManager.GenerateGesture = value;
                }
                _generateKeyGesture = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The notification names this property through CallerMemberName, so the view rebinds it
        /// without an explicit name string.
        /// </summary>
        public Gesture SaveCodeToFileKeyGesture
        {
            get => _saveCodeToFileKeyGesture;
            set
            {
                if (!_hotkeysManager.SaveCodeToFileGesture.Equals(value))
                {
                    _hotkeysManager.SaveCodeToFileGesture = value;
                }
                _saveCodeToFileKeyGesture = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Loaded near the end of InitKeyGestures rather than in field order. The load order has no
        /// effect because each setter touches only its own field and manager property.
        /// </summary>
        public Gesture ExitKeyGesture
        {
            get => _exitKeyGesture;
            set
            {
                if (!_hotkeysManager.ExitGesture.Equals(value))
                {
                    _hotkeysManager.ExitGesture = value;
                }
                _exitKeyGesture = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Whether two gestures count as equal is decided by Gesture.Equals as invoked on the
        /// manager's current SelectAllModelsGesture.
        /// </summary>
        public Gesture SelectAllModelsKeyGesture
        {
            get => _selectAllModelsKeyGesture;
            set
            {
                if (!_hotkeysManager.SelectAllModelsGesture.Equals(value))
                {
                    _hotkeysManager.SelectAllModelsGesture = value;
                }
                _selectAllModelsKeyGesture = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// After ResetToDefaultExecute, this field is overwritten with the manager's default
        /// OpenModelGesture.
        /// </summary>
        public Gesture OpenModelKeyGesture
        {
            get => _openModelKeyGesture;
            set
            {
                if (!_hotkeysManager.OpenModelGesture.Equals(value))
                {
                    _hotkeysManager.OpenModelGesture = value;
                }
                _openModelKeyGesture = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The setter compares only against NewProjectGesture, not against any of the other
        /// gestures.
        /// </summary>
        public Gesture NewProjectKeyGesture
        {
            get => _newProjectKeyGesture;
            set
            {
                if (!_hotkeysManager.NewProjectGesture.Equals(value))
                {
                    _hotkeysManager.NewProjectGesture = value;
                }
                _newProjectKeyGesture = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The field update and the notification happen after the optional write to
        /// SaveProjectGesture.
        /// </summary>
        public Gesture SaveProjectKeyGesture
        {
            get => _saveProjectKeyGesture;
            set
            {
                if (!_hotkeysManager.SaveProjectGesture.Equals(value))
                {
                    _hotkeysManager.SaveProjectGesture = value;
                }
                _saveProjectKeyGesture = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Mirrors OpenProjectGesture using the same compare, write, store and notify sequence.
        /// </summary>
        public Gesture OpenProjectKeyGesture
        {
            get => _openProjectKeyGesture;
            set
            {
                if (!_hotkeysManager.OpenProjectGesture.Equals(value))
                {
                    _hotkeysManager.OpenProjectGesture = value;
                }
                _openProjectKeyGesture = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Mirrors PlasticsGesture with the shared guard-then-store pattern.
        /// </summary>
        public Gesture PlasticsKeyGesture
        {
            get => _plasticsKeyGesture;
            set
            {
                if (!_hotkeysManager.PlasticsGesture.Equals(value))
                {
                    _hotkeysManager.PlasticsGesture = value;
                }
                _plasticsKeyGesture = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Like every gesture here, it has a public getter and setter so the view can both show and
        /// edit it.
        /// </summary>
        public Gesture FibersKeyGesture
        {
            get => _fibersKeyGesture;
            set
            {
                if (!_hotkeysManager.FibersGesture.Equals(value))
                {
                    _hotkeysManager.FibersGesture = value;
                }
                _fibersKeyGesture = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The getter returns the local copy, not a fresh read of PrintersGesture from the manager.
        /// </summary>
        public Gesture PrintersKeyGesture
        {
            get => _printersKeyGesture;
            set
            {
                if (!_hotkeysManager.PrintersGesture.Equals(value))
                {
                    _hotkeysManager.PrintersGesture = value;
                }
                _printersKeyGesture = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Because the getter returns the field, changes made elsewhere to the manager's
        /// ProfilesGesture show here only after InitKeyGestures runs.
        /// </summary>
        public Gesture ProfilesKeyGesture
        {
            get => _profilesKeyGesture;
            set
            {
                if (!_hotkeysManager.ProfilesGesture.Equals(value))
                {
                    _hotkeysManager.ProfilesGesture = value;
                }
                _profilesKeyGesture = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The notification is raised last, after both the manager and the field hold the new
        /// value.
        /// </summary>
        public Gesture SlicingKeyGesture
        {
            get => _slicingKeyGesture;
            set
            {
                if (!_hotkeysManager.SlicingGesture.Equals(value))
                {
                    _hotkeysManager.SlicingGesture = value;
                }
                _slicingKeyGesture = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Mirrors SupportGesture with the same write-through rule.
        /// </summary>
        public Gesture SupportKeyGesture
        {
            get => _supportKeyGesture;
            set
            {
                if (!_hotkeysManager.SupportGesture.Equals(value))
                {
                    _hotkeysManager.SupportGesture = value;
                }
                _supportKeyGesture = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Assigning the same gesture twice still raises PropertyChanged both times.
        /// </summary>
        public Gesture ModelsKeyGesture
        {
            get => _modelsKeyGesture;
            set
            {
                if (!_hotkeysManager.ModelsGesture.Equals(value))
                {
                    _hotkeysManager.ModelsGesture = value;
                }
                _modelsKeyGesture = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Like the rest, it is refreshed from the manager both at construction and on reset.
        /// </summary>
        public Gesture RemoveModelKeyGesture
        {
            get => _removeModelKeyGesture;
            set
            {
                if (!_hotkeysManager.RemoveModelGesture.Equals(value))
                {
                    _hotkeysManager.RemoveModelGesture = value;
                }
                _removeModelKeyGesture = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The last of the 22 gestures; a new hotkey needs a field, a property like this one and a
        /// line in InitKeyGestures.
        /// </summary>
        public Gesture OpenGCodeKeyGesture
        {
            get => _openGCodeKeyGesture;
            set
            {
                if (!_hotkeysManager.OpenGCodeGesture.Equals(value))
                {
                    _hotkeysManager.OpenGCodeGesture = value;
                }
                _openGCodeKeyGesture = value;
                OnPropertyChanged();
            }
        }

        #endregion

        public HotkeysVM(IHotkeysManager hotkeysManager)
        {
            _hotkeysManager = hotkeysManager;

            ResetToDefaultCommand = new DelegateCommand(ResetToDefaultExecute, () => true);

            InitKeyGestures();
        }

        #region Private methods

        /// <summary>
        /// Routes each manager value through its property setter rather than the field, so
        /// PropertyChanged fires for all 22 gestures. Because each value is compared with the
        /// manager's own current gesture, the guard normally skips writing it back.
        /// </summary>
        private void InitKeyGestures()
        {
            CloneModelKeyGesture = _hotkeysManager.CloneModelGesture;
            ResizeModelKeyGesture = _hotkeysManager.ResizeModelGesture;
            RotateModelKeyGesture = _hotkeysManager.RotateModelGesture;
            ShiftModelKeyGesture = _hotkeysManager.ShiftModelGesture;
            SetLayersKeyGesture = _hotkeysManager.SetLayersGesture;
            GenerateKeyGesture = _hotkeysManager.GenerateGesture;
            SaveCodeToFileKeyGesture = _hotkeysManager.SaveCodeToFileGesture;
            SelectAllModelsKeyGesture = _hotkeysManager.SelectAllModelsGesture;
            OpenModelKeyGesture = _hotkeysManager.OpenModelGesture;
            NewProjectKeyGesture = _hotkeysManager.NewProjectGesture;
            SaveProjectKeyGesture = _hotkeysManager.SaveProjectGesture;
            OpenProjectKeyGesture = _hotkeysManager.OpenProjectGesture;
            PlasticsKeyGesture = _hotkeysManager.PlasticsGesture;
            FibersKeyGesture = _hotkeysManager.FibersGesture;
            PrintersKeyGesture = _hotkeysManager.PrintersGesture;
            ProfilesKeyGesture = _hotkeysManager.ProfilesGesture;
            SlicingKeyGesture = _hotkeysManager.SlicingGesture;
            SupportKeyGesture = _hotkeysManager.SupportGesture;
            ModelsKeyGesture = _hotkeysManager.ModelsGesture;
            ExitKeyGesture = _hotkeysManager.ExitGesture;
            RemoveModelKeyGesture = _hotkeysManager.RemoveModelGesture;
            OpenGCodeKeyGesture = _hotkeysManager.OpenGCodeGesture; 
        }

        private void ResetToDefaultExecute()
        {
            // The manager restores its defaults first; InitKeyGestures then copies them into the
            // fields and notifies the view.
            _hotkeysManager.ResetHotkeysToDefault();
            InitKeyGestures();
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// caller defaults to the calling property's name, so each setter raises its own
        /// notification.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string caller = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(caller));
        }

        #endregion
    }
}
