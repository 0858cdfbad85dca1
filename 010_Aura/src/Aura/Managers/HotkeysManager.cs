/*
 * Keeps the application's keyboard shortcuts as Gesture values and mirrors each one into the
 * Hotkeys.Default settings object. Every property setter updates its backing field, copies the
 * value into the matching settings property and calls Save, so each assignment is persisted at
 * once. The constructor and ResetHotkeysToDefault both run InitGestures, which reads every stored
 * gesture back through those same setters. Gesture pairs a Key with ModifierKeys, raises
 * PropertyChanged when either one changes, is stored in settings as XML, and formats itself as
 * display text.
 */
using Aura.Properties;
using System.ComponentModel;
using System.Configuration;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Aura.Managers
{
    public class HotkeysManager : IHotkeysManager
    {
        /// <summary>
        /// Backing fields for the shortcut properties. Getters return these cached values and do
        /// not read the settings object, so they only match the stored settings after InitGestures
        /// has run.
        /// </summary>
        private Gesture _resizeModelGesture;
        private Gesture _cloneModelGesture;
        private Gesture _shiftModelGesture;
        private Gesture _rotateModelGesture;
        private Gesture _setLayersGesture;
        private Gesture _generateGesture;
        private Gesture _saveCodeToFileGesture;
        private Gesture _exitGesture;
        private Gesture _selectAllModelsGesture;
        private Gesture _openModelGesture;
        private Gesture _openGCodeGesture;
        private Gesture _newProjectGesture;
        private Gesture _saveProjectGesture;
        private Gesture _openProjectGesture;
        private Gesture _plasticsGesture;
        private Gesture _fibersGesture;
        private Gesture _printersGesture;
        private Gesture _profilesGesture;
        private Gesture _slicingGesture;
        private Gesture _supportGesture;
        private Gesture _modelsGesture;
        private Gesture _removeModelGesture;

        public Gesture ResizeModelGesture
        {
            get { return _resizeModelGesture; }
            // Each setter follows the same pattern: cache, write to settings, Save. Because Save
            // is called on every assignment, setting several shortcuts writes the settings once
            // per property. No null or duplicate check is made, so two actions can be given the
            // same gesture.
            set
            {   
                _resizeModelGesture = value;
                Hotkeys.Default.ResizeModelGesture = value;
                Hotkeys.Default.Save();
            }
        }
        public Gesture CloneModelGesture 
        {
            get { return _cloneModelGesture; }
            set
            {
                _cloneModelGesture = value;
                Hotkeys.Default.CloneModelGesture = value;
                Hotkeys.Default.Save();
            }
        }
        public Gesture ShiftModelGesture 
        {
            get { return _shiftModelGesture; }
            set
            {
                _shiftModelGesture = value;
                Hotkeys.Default.ShiftModelGesture = value;
                Hotkeys.Default.Save();
            }
        }
        public Gesture RotateModelGesture 
        {
            get { return _rotateModelGesture; }
            set
            {
                _rotateModelGesture = value;
                Hotkeys.Default.RotateModelGesture = value;
                Hotkeys.Default.Save();
            }
        }
        public Gesture SetLayersGesture 
        {
            get { return _setLayersGesture; }
            set
            {
                _setLayersGesture = value;
                Hotkeys.Default.SetLayersGesture = value;
                Hotkeys.Default.Save();
            }
        }
        public Gesture GenerateGesture 
        {
            get { return _generateGesture; }
            set
            {
                _generateGesture = value;
                Hotkeys.Default.GenerateGesture = value;
                Hotkeys.Default.Save();
            }
        }
        public Gesture SaveCodeToFileGesture 
        {
            get { return _saveCodeToFileGesture; }
            set
            {
                _saveCodeToFileGesture = value;
                Hotkeys.Default.SaveCodeToFileGesture = value;
                Hotkeys.Default.Save();
            }
        }
        public Gesture ExitGesture 
        {
            get { return _exitGesture; }
            set
            {
                _exitGesture = value;
                Hotkeys.Default.ExitGesture = value;
                Hotkeys.Default.Save();
            }
        }
        public Gesture SelectAllModelsGesture 
        {
            get { return _selectAllModelsGesture; }
            set
            {
                _selectAllModelsGesture = value;
                Hotkeys.Default.SelectAllModelsGesture = value;
                Hotkeys.Default.Save();
            }
        }
        public Gesture OpenModelGesture 
        {
            get { return _openModelGesture; }
            set
            {
                _openModelGesture = value;
                Hotkeys.Default.OpenModelGesture = value;
                Hotkeys.Default.Save();
            }
        }
        public Gesture OpenGCodeGesture 
        {
            get { return _openGCodeGesture; }
            set
            {
                _openGCodeGesture = value;
                Hotkeys.Default.OpenGCodeGesture = value;
                Hotkeys.Default.Save();
            }
        }
        public Gesture NewProjectGesture 
        {
            get { return _newProjectGesture; }
            set
            {
                _newProjectGesture = value;
                Hotkeys.Default.NewProjectGesture = value;
                Hotkeys.Default.Save();
            }
        }
        public Gesture SaveProjectGesture
        {
            get { return _saveProjectGesture; }
            set
            {
                _saveProjectGesture = value;
                Hotkeys.Default.SaveProjectGesture = value;
                Hotkeys.Default.Save();
            }
        }
        public Gesture OpenProjectGesture
        {
            get { return _openProjectGesture; }
            set
            {
                _openProjectGesture = value;
                Hotkeys.Default.OpenProjectGesture = value;
                Hotkeys.Default.Save();
            }
        }
        public Gesture PlasticsGesture
        {
            get { return _plasticsGesture; }
            set
            {
                _plasticsGesture = value;
                Hotkeys.Default.PlasticsGesture = value;
                Hotkeys.Default.Save();
            }
        }
        public Gesture FibersGesture
        {
            get { return _fibersGesture; }
            set
            {
                _fibersGesture = value;
                Hotkeys.Default.FibersGesture = value;
                Hotkeys.Default.Save();
            }
        }
        public Gesture PrintersGesture
        {
            get { return _printersGesture; }
            set
            {
                _printersGesture = value;
                Hotkeys.Default.PrintersGesture = value;
                Hotkeys.Default.Save();
            }
        }
        public Gesture ProfilesGesture
        {
            get { return _profilesGesture;}
            set
            {
                _profilesGesture = value;
                Hotkeys.Default.ProfilesGesture = value;
                Hotkeys.Default.Save();
            }
        }
        public Gesture SlicingGesture
        {
            get { return _slicingGesture; }
            set
            {
                _slicingGesture = value;
                Hotkeys.Default.SlicingGesture = value;
                Hotkeys.Default.Save();
            }
        }
        public Gesture SupportGesture
        {
            get { return _supportGesture; }
            set
            {
                _supportGesture = value;
                Hotkeys.Default.SupportGesture = value;
                Hotkeys.Default.Save();
            }
        }
        public Gesture ModelsGesture
        {
            get { return _modelsGesture; }
            set
            {
                _modelsGesture = value;
                Hotkeys.Default.ModelsGesture = value;
                Hotkeys.Default.Save();
            }
        }
        public Gesture RemoveModelGesture
        {
            get{ return _removeModelGesture; }
            set
            {
                _removeModelGesture = value;
                Hotkeys.Default.RemoveModelGesture = value;
                Hotkeys.Default.Save();
            }
        }
        /// <summary>
        /// Restores the defaults, saves them, and then reloads the cached fields. Without the
        /// InitGestures call, the getters would keep returning the gestures from before the reset.
        /// </summary>
        public void ResetHotkeysToDefault()
        {
            Hotkeys.Default.Reset();
            Hotkeys.Default.Save();
            InitGestures();
        }
        /// <summary>
        /// Assigns through the public setters instead of the fields, so loading also writes each
        /// value back and saves once per property, 22 saves in all. The order differs from the
        /// field declarations, but each of the 22 properties is assigned exactly once.
        /// </summary>
        private void InitGestures()
        {
            ResizeModelGesture = Hotkeys.Default.ResizeModelGesture;
            CloneModelGesture = Hotkeys.Default.CloneModelGesture;
            RotateModelGesture = Hotkeys.Default.RotateModelGesture;
            ShiftModelGesture = Hotkeys.Default.ShiftModelGesture;
            SetLayersGesture = Hotkeys.Default.SetLayersGesture;
            GenerateGesture = Hotkeys.Default.GenerateGesture;
            SaveCodeToFileGesture = Hotkeys.Default.SaveCodeToFileGesture;
            ExitGesture = Hotkeys.Default.ExitGesture;
            SelectAllModelsGesture = Hotkeys.Default.SelectAllModelsGesture;
            OpenModelGesture = Hotkeys.Default.OpenModelGesture;
            NewProjectGesture = Hotkeys.Default.NewProjectGesture;
            SaveProjectGesture = Hotkeys.Default.SaveProjectGesture;
            OpenProjectGesture = Hotkeys.Default.OpenProjectGesture;
            PlasticsGesture = Hotkeys.Default.PlasticsGesture;
            FibersGesture = Hotkeys.Default.FibersGesture;
            PrintersGesture = Hotkeys.Default.PrintersGesture;
            ProfilesGesture = Hotkeys.Default.ProfilesGesture;
            SlicingGesture = Hotkeys.Default.SlicingGesture;
            SupportGesture = Hotkeys.Default.SupportGesture;
            ModelsGesture = Hotkeys.Default.ModelsGesture;
            RemoveModelGesture = Hotkeys.Default.RemoveModelGesture;
            OpenGCodeGesture = Hotkeys.Default.OpenGCodeGesture;
        }
        /// <summary>
        /// Loads the stored gestures right away, so a new instance exposes the persisted shortcuts
        /// without any further call.
        /// </summary>
        public HotkeysManager()
        {
            InitGestures();
        }

        
    }

    /// <summary>
    /// Gesture is stored in the settings file as XML. XML serialization needs the public
    /// parameterless constructor and the public settable Key and ModifierKeys properties below.
    /// </summary>
    [SettingsSerializeAs(SettingsSerializeAs.Xml)]
    public class Gesture : INotifyPropertyChanged
    {
        /// <summary>
        /// State behind the two notifying properties. The constructors set these directly.
        /// </summary>
        private Key _key;
        private ModifierKeys _modifierKeys;

        public Key Key
        {
            get { return _key; }
            set
            {
                // Returning early on an equal value means PropertyChanged fires only on a real
                // change. Reassigning the current key stays silent.
                if (_key == value)
                    return;
                
                _key = value;
                OnPropertyChanged();
            }
        }
        public ModifierKeys ModifierKeys
        {
            get { return _modifierKeys; }
            set
            {
                // Same guard as Key. ModifierKeys is a flags value, so Control plus Shift is one
                // combined value and is compared as a whole.
                if (_modifierKeys == value)
                    return;

                _modifierKeys = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Writes the fields directly, so no PropertyChanged is raised during construction.
        /// </summary>
        public Gesture(Key key, ModifierKeys modifierKeys)
        {
            this._key = key;
            this._modifierKeys = modifierKeys; 
        }
        /// <summary>
        /// Produces the empty gesture, with no key and no modifiers, which ToString renders as an
        /// empty string. The XML serializer also uses this constructor before it assigns the stored
        /// properties.
        /// </summary>
        public Gesture()
        {
            this._key = Key.None;
            this._modifierKeys = ModifierKeys.None;
        }

        /// <summary>
        /// Chooses one of four formats depending on which parts are set. With nothing set it
        /// returns an empty string. With only modifiers, Control becomes "Ctrl". With only a key,
        /// Key.S becomes "S". With both, it joins them with " + ", so Control|Shift with S gives
        /// "Ctrl+Shift + S".
        /// </summary>
        public override string ToString()
        {
            if (Key == Key.None && ModifierKeys == ModifierKeys.None)
                return string.Empty;

            // The modifier converter is created before the key-only check because that branch
            // needs it. The key converter is created only once a key is known to be present.
            var modiferConverter = new ModifierKeysConverter();
            if (Key == Key.None)
                return modiferConverter.ConvertToString(ModifierKeys);

            var keyConverter = new KeyConverter();
            if (ModifierKeys == ModifierKeys.None)
                return keyConverter.ConvertToString(Key);

            return modiferConverter.ConvertToString(ModifierKeys) + " + " + keyConverter.ConvertToString(Key);
        }

        /// <summary>
        /// Two gestures are equal when they have the same key and the same modifiers, whatever
        /// their references. Null and objects that are not a Gesture compare unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;
            // The as-cast yields null for any other type, and the null test on the next line turns
            // that into a false result.
            Gesture gesture = obj as Gesture;
            if (gesture != null && gesture.Key == Key && gesture.ModifierKeys == ModifierKeys)
                return true;
            return false;
        }

        /// <summary>
        /// Raised by the Key and ModifierKeys setters so that bound views can refresh the displayed
        /// shortcut text.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the name of the calling property, "Key" or "ModifierKeys", so
        /// the setters pass no argument. The null-conditional Invoke skips the call when there are
        /// no subscribers.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string? caller = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(caller));
        }
    }
}
