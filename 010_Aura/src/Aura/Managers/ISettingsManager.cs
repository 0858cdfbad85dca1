namespace Aura.Managers
{
    /// <summary>
    /// The user's preferences and the GUI state kept between runs (folders, shown sections of the settings editors).
    /// </summary>
    public interface ISettingsManager
    {
        string LanguageSelected { get; set; }
        bool CheckCollisions { get; set; }
        bool ShowWelcomeOnStart { get; set; }
        /// <summary>Address of the update server (where update_info.txt lies).</summary>
        string ServerUrl { get; set; }
        /// <summary>Snap step of the manual rotation, degrees.</summary>
        double RotationStep { get; set; }
        string ModelDirectory { get; set; }
        string ImportModelsDirectory { get; set; }

        bool PrinterBuildShow { get; set; }
        bool PrinterTravelSpeedShow { get; set; }
        bool PrinterAccelerationShow { get; set; }
        bool PrinterFeaturesShow { get; set; }
        bool PrinterExtruderShow { get; set; }
        bool PrinterSlotShow { get; set; }
        bool PrinterGCodeShow { get; set; }
        bool PrinterKinematicsShow { get; set; }
        bool PrinterOtherShow { get; set; }

        bool ProfileAvailableMaterialsShow { get; set; }
        bool ProfileLayerThicknessShow { get; set; }
        bool ProfileFirstLayerShow { get; set; }
        bool ProfileExternalShellShow { get; set; }
        bool ProfilePlasticPerimetersShow { get; set; }
        bool ProfileReinforcedEntititesShow { get; set; }
        bool ProfileReinforcedPerimetersShow { get; set; }
        bool ProfileReinforcedInfillsShow { get; set; }
        bool ProfileSolidFiberInfillShow { get; set; }
        bool ProfileCellularFiberInfillShow { get; set; }
        bool ProfileSolidPlasticInfillShow { get; set; }
        bool ProfileCellularPlasticInfillShow { get; set; }
        bool ProfileBrimShow { get; set; }
        bool ProfileSkirtShow { get; set; }
        bool ProfileOverhangsShow { get; set; }
        bool ProfileSupportShow { get; set; }
        bool ProfileInterfaceSupportShow { get; set; }
        bool ProfileOozePreventionShow { get; set; }
        bool ProfileWipeTowerShow { get; set; }
        bool ProfileOtherShow { get; set; }

        /// <summary>Sets the general preferences (language, collisions, welcome window, server) back to their defaults.</summary>
        void ResetPreferencesToDefault();
    }
}
