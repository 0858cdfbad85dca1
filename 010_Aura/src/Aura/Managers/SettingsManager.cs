using System;
using System.ComponentModel;
using System.Configuration;
using Aura.Properties;

namespace Aura.Managers
{
    /// <summary>
    /// Preferences and GUI state kept in the user settings; every change is saved at once.
    /// </summary>
    public class SettingsManager : ISettingsManager
    {
        private static readonly string[] PreferenceNames =
        {
            nameof(LanguageSelected), nameof(CheckCollisions), nameof(ShowWelcomeOnStart), nameof(ServerUrl)
        };

        public string LanguageSelected
        {
            get => Settings.Default.LanguageSelected;
            set => Set(() => Settings.Default.LanguageSelected = value);
        }

        public bool CheckCollisions
        {
            get => Settings.Default.CheckCollisions;
            set => Set(() => Settings.Default.CheckCollisions = value);
        }

        public bool ShowWelcomeOnStart
        {
            get => Settings.Default.ShowWelcomeOnStart;
            set => Set(() => Settings.Default.ShowWelcomeOnStart = value);
        }

        public string ServerUrl
        {
            get => Settings.Default.ServerUrl;
            set => Set(() => Settings.Default.ServerUrl = value);
        }

        public double RotationStep
        {
            get => Settings.Default.RotationStep;
            set => Set(() => Settings.Default.RotationStep = value);
        }

        public string ModelDirectory
        {
            get => Settings.Default.ModelDirectory;
            set => Set(() => Settings.Default.ModelDirectory = value);
        }

        public string ImportModelsDirectory
        {
            get => Settings.Default.ImportModelsDirectory;
            set => Set(() => Settings.Default.ImportModelsDirectory = value);
        }

        public bool PrinterBuildShow
        {
            get => Settings.Default.PrinterBuildShow;
            set => Set(() => Settings.Default.PrinterBuildShow = value);
        }

        public bool PrinterTravelSpeedShow
        {
            get => Settings.Default.PrinterTravelSpeedShow;
            set => Set(() => Settings.Default.PrinterTravelSpeedShow = value);
        }

        public bool PrinterAccelerationShow
        {
            get => Settings.Default.PrinterAccelerationShow;
            set => Set(() => Settings.Default.PrinterAccelerationShow = value);
        }

        public bool PrinterFeaturesShow
        {
            get => Settings.Default.PrinterFeaturesShow;
            set => Set(() => Settings.Default.PrinterFeaturesShow = value);
        }

        public bool PrinterExtruderShow
        {
            get => Settings.Default.PrinterExtruderShow;
            set => Set(() => Settings.Default.PrinterExtruderShow = value);
        }

        public bool PrinterSlotShow
        {
            get => Settings.Default.PrinterSlotShow;
            set => Set(() => Settings.Default.PrinterSlotShow = value);
        }

        public bool PrinterGCodeShow
        {
            get => Settings.Default.PrinterGCodeShow;
            set => Set(() => Settings.Default.PrinterGCodeShow = value);
        }

        public bool PrinterKinematicsShow
        {
            get => Settings.Default.PrinterKinematicsShow;
            set => Set(() => Settings.Default.PrinterKinematicsShow = value);
        }

        public bool PrinterOtherShow
        {
            get => Settings.Default.PrinterOtherShow;
            set => Set(() => Settings.Default.PrinterOtherShow = value);
        }

        public bool ProfileAvailableMaterialsShow
        {
            get => Settings.Default.ProfileAvailableMaterialsShow;
            set => Set(() => Settings.Default.ProfileAvailableMaterialsShow = value);
        }

        public bool ProfileLayerThicknessShow
        {
            get => Settings.Default.ProfileLayerThicknessShow;
            set => Set(() => Settings.Default.ProfileLayerThicknessShow = value);
        }

        public bool ProfileFirstLayerShow
        {
            get => Settings.Default.ProfileFirstLayerShow;
            set => Set(() => Settings.Default.ProfileFirstLayerShow = value);
        }

        public bool ProfileExternalShellShow
        {
            get => Settings.Default.ProfileExternalShellShow;
            set => Set(() => Settings.Default.ProfileExternalShellShow = value);
        }

        public bool ProfilePlasticPerimetersShow
        {
            get => Settings.Default.ProfilePlasticPerimetersShow;
            set => Set(() => Settings.Default.ProfilePlasticPerimetersShow = value);
        }

        public bool ProfileReinforcedEntititesShow
        {
            get => Settings.Default.ProfileReinforcedEntititesShow;
            set => Set(() => Settings.Default.ProfileReinforcedEntititesShow = value);
        }

        public bool ProfileReinforcedPerimetersShow
        {
            get => Settings.Default.ProfileReinforcedPerimetersShow;
            set => Set(() => Settings.Default.ProfileReinforcedPerimetersShow = value);
        }

        public bool ProfileReinforcedInfillsShow
        {
            get => Settings.Default.ProfileReinforcedInfillsShow;
            set => Set(() => Settings.Default.ProfileReinforcedInfillsShow = value);
        }

        public bool ProfileSolidFiberInfillShow
        {
            get => Settings.Default.ProfileSolidFiberInfillShow;
            set => Set(() => Settings.Default.ProfileSolidFiberInfillShow = value);
        }

        public bool ProfileCellularFiberInfillShow
        {
            get => Settings.Default.ProfileCellularFiberInfillShow;
            set => Set(() => Settings.Default.ProfileCellularFiberInfillShow = value);
        }

        public bool ProfileSolidPlasticInfillShow
        {
            get => Settings.Default.ProfileSolidPlasticInfillShow;
            set => Set(() => Settings.Default.ProfileSolidPlasticInfillShow = value);
        }

        public bool ProfileCellularPlasticInfillShow
        {
            get => Settings.Default.ProfileCellularPlasticInfillShow;
            set => Set(() => Settings.Default.ProfileCellularPlasticInfillShow = value);
        }

        public bool ProfileBrimShow
        {
            get => Settings.Default.ProfileBrimShow;
            set => Set(() => Settings.Default.ProfileBrimShow = value);
        }

        public bool ProfileSkirtShow
        {
            get => Settings.Default.ProfileSkirtShow;
            set => Set(() => Settings.Default.ProfileSkirtShow = value);
        }

        public bool ProfileOverhangsShow
        {
            get => Settings.Default.ProfileOverhangsShow;
            set => Set(() => Settings.Default.ProfileOverhangsShow = value);
        }

        public bool ProfileSupportShow
        {
            get => Settings.Default.ProfileSupportShow;
            set => Set(() => Settings.Default.ProfileSupportShow = value);
        }

        public bool ProfileInterfaceSupportShow
        {
            get => Settings.Default.ProfileInterfaceSupportShow;
            set => Set(() => Settings.Default.ProfileInterfaceSupportShow = value);
        }

        public bool ProfileOozePreventionShow
        {
            get => Settings.Default.ProfileOozePreventionShow;
            set => Set(() => Settings.Default.ProfileOozePreventionShow = value);
        }

        public bool ProfileWipeTowerShow
        {
            get => Settings.Default.ProfileWipeTowerShow;
            set => Set(() => Settings.Default.ProfileWipeTowerShow = value);
        }

        public bool ProfileOtherShow
        {
            get => Settings.Default.ProfileOtherShow;
            set => Set(() => Settings.Default.ProfileOtherShow = value);
        }

        public void ResetPreferencesToDefault()
        {
            foreach (string name in PreferenceNames)
            {
                SettingsProperty property = Settings.Default.Properties[name];
                Settings.Default[name] = TypeDescriptor.GetConverter(property.PropertyType)
                    .ConvertFromInvariantString((string)property.DefaultValue);
            }

            Settings.Default.Save();
        }

        private static void Set(Action set)
        {
            set();
            Settings.Default.Save();
        }
    }
}
