using System.Configuration;
using Aura.Managers;

namespace Aura.Properties
{
    /// <summary>
    /// The user's hotkeys (user.config): one <see cref="Gesture"/> per GUI command, with its default.
    /// <see cref="HotkeysManager"/> reads and writes them; <see cref="Aura.Themes.Primitives.InvalidHotkeyRule"/> looks for repeats.
    /// </summary>
    public sealed class Hotkeys : ApplicationSettingsBase
    {
        public static Hotkeys Default { get; } = (Hotkeys)Synchronized(new Hotkeys());

        /// <summary>Default: Ctrl+E.</summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><Gesture xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><Key>E</Key><ModifierKeys>Control</ModifierKeys></Gesture>")]
        public Gesture ResizeModelGesture
        {
            get => (Gesture)this[nameof(ResizeModelGesture)];
            set => this[nameof(ResizeModelGesture)] = value;
        }

        /// <summary>Default: Ctrl+D.</summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><Gesture xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><Key>D</Key><ModifierKeys>Control</ModifierKeys></Gesture>")]
        public Gesture CloneModelGesture
        {
            get => (Gesture)this[nameof(CloneModelGesture)];
            set => this[nameof(CloneModelGesture)] = value;
        }

        /// <summary>Default: Ctrl+M.</summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><Gesture xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><Key>M</Key><ModifierKeys>Control</ModifierKeys></Gesture>")]
        public Gesture ShiftModelGesture
        {
            get => (Gesture)this[nameof(ShiftModelGesture)];
            set => this[nameof(ShiftModelGesture)] = value;
        }

        /// <summary>Default: Ctrl+R.</summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><Gesture xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><Key>R</Key><ModifierKeys>Control</ModifierKeys></Gesture>")]
        public Gesture RotateModelGesture
        {
            get => (Gesture)this[nameof(RotateModelGesture)];
            set => this[nameof(RotateModelGesture)] = value;
        }

        /// <summary>Default: Ctrl+L.</summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><Gesture xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><Key>L</Key><ModifierKeys>Control</ModifierKeys></Gesture>")]
        public Gesture SetLayersGesture
        {
            get => (Gesture)this[nameof(SetLayersGesture)];
            set => this[nameof(SetLayersGesture)] = value;
        }

        /// <summary>Default: Ctrl+G.</summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><Gesture xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><Key>G</Key><ModifierKeys>Control</ModifierKeys></Gesture>")]
        public Gesture GenerateGesture
        {
            get => (Gesture)this[nameof(GenerateGesture)];
            set => this[nameof(GenerateGesture)] = value;
        }

        /// <summary>Default: Ctrl+Shift+E.</summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><Gesture xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><Key>E</Key><ModifierKeys>Control Shift</ModifierKeys></Gesture>")]
        public Gesture SaveCodeToFileGesture
        {
            get => (Gesture)this[nameof(SaveCodeToFileGesture)];
            set => this[nameof(SaveCodeToFileGesture)] = value;
        }

        /// <summary>Default: Alt+F4.</summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><Gesture xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><Key>F4</Key><ModifierKeys>Alt</ModifierKeys></Gesture>")]
        public Gesture ExitGesture
        {
            get => (Gesture)this[nameof(ExitGesture)];
            set => this[nameof(ExitGesture)] = value;
        }

        /// <summary>Default: Ctrl+A.</summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><Gesture xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><Key>A</Key><ModifierKeys>Control</ModifierKeys></Gesture>")]
        public Gesture SelectAllModelsGesture
        {
            get => (Gesture)this[nameof(SelectAllModelsGesture)];
            set => this[nameof(SelectAllModelsGesture)] = value;
        }

        /// <summary>Default: Ctrl+I.</summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><Gesture xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><Key>I</Key><ModifierKeys>Control</ModifierKeys></Gesture>")]
        public Gesture OpenModelGesture
        {
            get => (Gesture)this[nameof(OpenModelGesture)];
            set => this[nameof(OpenModelGesture)] = value;
        }

        /// <summary>Default: Ctrl+Shift+O.</summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><Gesture xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><Key>O</Key><ModifierKeys>Control Shift</ModifierKeys></Gesture>")]
        public Gesture OpenGCodeGesture
        {
            get => (Gesture)this[nameof(OpenGCodeGesture)];
            set => this[nameof(OpenGCodeGesture)] = value;
        }

        /// <summary>Default: Ctrl+N.</summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><Gesture xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><Key>N</Key><ModifierKeys>Control</ModifierKeys></Gesture>")]
        public Gesture NewProjectGesture
        {
            get => (Gesture)this[nameof(NewProjectGesture)];
            set => this[nameof(NewProjectGesture)] = value;
        }

        /// <summary>Default: Ctrl+S.</summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><Gesture xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><Key>S</Key><ModifierKeys>Control</ModifierKeys></Gesture>")]
        public Gesture SaveProjectGesture
        {
            get => (Gesture)this[nameof(SaveProjectGesture)];
            set => this[nameof(SaveProjectGesture)] = value;
        }

        /// <summary>Default: Ctrl+O.</summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><Gesture xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><Key>O</Key><ModifierKeys>Control</ModifierKeys></Gesture>")]
        public Gesture OpenProjectGesture
        {
            get => (Gesture)this[nameof(OpenProjectGesture)];
            set => this[nameof(OpenProjectGesture)] = value;
        }

        /// <summary>Default: F3.</summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><Gesture xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><Key>F3</Key><ModifierKeys>None</ModifierKeys></Gesture>")]
        public Gesture PlasticsGesture
        {
            get => (Gesture)this[nameof(PlasticsGesture)];
            set => this[nameof(PlasticsGesture)] = value;
        }

        /// <summary>Default: F4.</summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><Gesture xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><Key>F4</Key><ModifierKeys>None</ModifierKeys></Gesture>")]
        public Gesture FibersGesture
        {
            get => (Gesture)this[nameof(FibersGesture)];
            set => this[nameof(FibersGesture)] = value;
        }

        /// <summary>Default: F5.</summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><Gesture xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><Key>F5</Key><ModifierKeys>None</ModifierKeys></Gesture>")]
        public Gesture PrintersGesture
        {
            get => (Gesture)this[nameof(PrintersGesture)];
            set => this[nameof(PrintersGesture)] = value;
        }

        /// <summary>Default: F6.</summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><Gesture xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><Key>F6</Key><ModifierKeys>None</ModifierKeys></Gesture>")]
        public Gesture ProfilesGesture
        {
            get => (Gesture)this[nameof(ProfilesGesture)];
            set => this[nameof(ProfilesGesture)] = value;
        }

        /// <summary>Default: F7.</summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><Gesture xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><Key>F7</Key><ModifierKeys>None</ModifierKeys></Gesture>")]
        public Gesture SlicingGesture
        {
            get => (Gesture)this[nameof(SlicingGesture)];
            set => this[nameof(SlicingGesture)] = value;
        }

        /// <summary>Default: F1.</summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><Gesture xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><Key>F1</Key><ModifierKeys>None</ModifierKeys></Gesture>")]
        public Gesture SupportGesture
        {
            get => (Gesture)this[nameof(SupportGesture)];
            set => this[nameof(SupportGesture)] = value;
        }

        /// <summary>Default: F2.</summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><Gesture xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><Key>F2</Key><ModifierKeys>None</ModifierKeys></Gesture>")]
        public Gesture ModelsGesture
        {
            get => (Gesture)this[nameof(ModelsGesture)];
            set => this[nameof(ModelsGesture)] = value;
        }

        /// <summary>Default: Ctrl+Delete.</summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><Gesture xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><Key>Delete</Key><ModifierKeys>Control</ModifierKeys></Gesture>")]
        public Gesture RemoveModelGesture
        {
            get => (Gesture)this[nameof(RemoveModelGesture)];
            set => this[nameof(RemoveModelGesture)] = value;
        }
    }
}
