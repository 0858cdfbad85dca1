using System.Configuration;

namespace Aura.Properties
{
    /// <summary>
    /// The GUI's user settings (user.config), read and written by <see cref="Aura.Managers.SettingsManager"/>.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("en")]
        public string LanguageSelected
        {
            get => (string)this[nameof(LanguageSelected)];
            set => this[nameof(LanguageSelected)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool CheckCollisions
        {
            get => (bool)this[nameof(CheckCollisions)];
            set => this[nameof(CheckCollisions)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowWelcomeOnStart
        {
            get => (bool)this[nameof(ShowWelcomeOnStart)];
            set => this[nameof(ShowWelcomeOnStart)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("https://aura-updates.example.com/")]
        public string ServerUrl
        {
            get => (string)this[nameof(ServerUrl)];
            set => this[nameof(ServerUrl)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("15")]
        public double RotationStep
        {
            get => (double)this[nameof(RotationStep)];
            set => this[nameof(RotationStep)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ModelDirectory
        {
            get => (string)this[nameof(ModelDirectory)];
            set => this[nameof(ModelDirectory)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ImportModelsDirectory
        {
            get => (string)this[nameof(ImportModelsDirectory)];
            set => this[nameof(ImportModelsDirectory)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool PrinterBuildShow
        {
            get => (bool)this[nameof(PrinterBuildShow)];
            set => this[nameof(PrinterBuildShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool PrinterTravelSpeedShow
        {
            get => (bool)this[nameof(PrinterTravelSpeedShow)];
            set => this[nameof(PrinterTravelSpeedShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool PrinterAccelerationShow
        {
            get => (bool)this[nameof(PrinterAccelerationShow)];
            set => this[nameof(PrinterAccelerationShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool PrinterFeaturesShow
        {
            get => (bool)this[nameof(PrinterFeaturesShow)];
            set => this[nameof(PrinterFeaturesShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool PrinterExtruderShow
        {
            get => (bool)this[nameof(PrinterExtruderShow)];
            set => this[nameof(PrinterExtruderShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool PrinterSlotShow
        {
            get => (bool)this[nameof(PrinterSlotShow)];
            set => this[nameof(PrinterSlotShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool PrinterGCodeShow
        {
            get => (bool)this[nameof(PrinterGCodeShow)];
            set => this[nameof(PrinterGCodeShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool PrinterKinematicsShow
        {
            get => (bool)this[nameof(PrinterKinematicsShow)];
            set => this[nameof(PrinterKinematicsShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool PrinterOtherShow
        {
            get => (bool)this[nameof(PrinterOtherShow)];
            set => this[nameof(PrinterOtherShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ProfileAvailableMaterialsShow
        {
            get => (bool)this[nameof(ProfileAvailableMaterialsShow)];
            set => this[nameof(ProfileAvailableMaterialsShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ProfileLayerThicknessShow
        {
            get => (bool)this[nameof(ProfileLayerThicknessShow)];
            set => this[nameof(ProfileLayerThicknessShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ProfileFirstLayerShow
        {
            get => (bool)this[nameof(ProfileFirstLayerShow)];
            set => this[nameof(ProfileFirstLayerShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ProfileExternalShellShow
        {
            get => (bool)this[nameof(ProfileExternalShellShow)];
            set => this[nameof(ProfileExternalShellShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ProfilePlasticPerimetersShow
        {
            get => (bool)this[nameof(ProfilePlasticPerimetersShow)];
            set => this[nameof(ProfilePlasticPerimetersShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ProfileReinforcedEntititesShow
        {
            get => (bool)this[nameof(ProfileReinforcedEntititesShow)];
            set => this[nameof(ProfileReinforcedEntititesShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ProfileReinforcedPerimetersShow
        {
            get => (bool)this[nameof(ProfileReinforcedPerimetersShow)];
            set => this[nameof(ProfileReinforcedPerimetersShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ProfileReinforcedInfillsShow
        {
            get => (bool)this[nameof(ProfileReinforcedInfillsShow)];
            set => this[nameof(ProfileReinforcedInfillsShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ProfileSolidFiberInfillShow
        {
            get => (bool)this[nameof(ProfileSolidFiberInfillShow)];
            set => this[nameof(ProfileSolidFiberInfillShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ProfileCellularFiberInfillShow
        {
            get => (bool)this[nameof(ProfileCellularFiberInfillShow)];
            set => this[nameof(ProfileCellularFiberInfillShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ProfileSolidPlasticInfillShow
        {
            get => (bool)this[nameof(ProfileSolidPlasticInfillShow)];
            set => this[nameof(ProfileSolidPlasticInfillShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ProfileCellularPlasticInfillShow
        {
            get => (bool)this[nameof(ProfileCellularPlasticInfillShow)];
            set => this[nameof(ProfileCellularPlasticInfillShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ProfileBrimShow
        {
            get => (bool)this[nameof(ProfileBrimShow)];
            set => this[nameof(ProfileBrimShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ProfileSkirtShow
        {
            get => (bool)this[nameof(ProfileSkirtShow)];
            set => this[nameof(ProfileSkirtShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ProfileOverhangsShow
        {
            get => (bool)this[nameof(ProfileOverhangsShow)];
            set => this[nameof(ProfileOverhangsShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ProfileSupportShow
        {
            get => (bool)this[nameof(ProfileSupportShow)];
            set => this[nameof(ProfileSupportShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ProfileInterfaceSupportShow
        {
            get => (bool)this[nameof(ProfileInterfaceSupportShow)];
            set => this[nameof(ProfileInterfaceSupportShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ProfileOozePreventionShow
        {
            get => (bool)this[nameof(ProfileOozePreventionShow)];
            set => this[nameof(ProfileOozePreventionShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ProfileWipeTowerShow
        {
            get => (bool)this[nameof(ProfileWipeTowerShow)];
            set => this[nameof(ProfileWipeTowerShow)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ProfileOtherShow
        {
            get => (bool)this[nameof(ProfileOtherShow)];
            set => this[nameof(ProfileOtherShow)] = value;
        }
    }
}
