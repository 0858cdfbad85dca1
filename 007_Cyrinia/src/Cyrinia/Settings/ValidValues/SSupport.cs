namespace Cyrinia.Settings.ValidValues;

/// <summary>
/// Valid values of the supports (SSMemento): the default of each setting and, where it has one, its range.
/// Values follow Aura.Models' Limits (ProfileLimits, LayupRuleLimits, ExtruderCLimits) and the SettingsDB defaults.
/// </summary>
public static class SSupport
{
    public static class Default
    {
        public const bool GenerateTopInterface = false;
        public const bool GenerateBottomInterface = false;
        public const int TopInterfaceLayerCount = 2;
        public const int TopInterfaceLayerCountMin = 1;
        public const int TopInterfaceLayerCountMax = 1000;
        public const int BottomInterfaceLayerCount = 2;
        public const int BottomInterfaceLayerCountMin = 1;
        public const int BottomInterfaceLayerCountMax = 1000;
        public const double InterfaceExtrusionMultiplierP = 1.0;
        public const double InterfaceExtrusionMultiplierPMin = 0.1;
        public const double InterfaceExtrusionMultiplierPMax = 10;
        public const double ExtrusionMultiplierP = 1.0;
        public const double ExtrusionMultiplierPMin = 0.1;
        public const double ExtrusionMultiplierPMax = 10;
        public const bool GenerateInternalSupport = true;
        public const int ShellLoopsCount = 0;
        public const int ShellLoopsCountMin = 0;
        public const int ShellLoopsCountMax = 10000;
        public const int InterfaceShellLoopsCount = 3;
        public const int InterfaceShellLoopsCountMin = 0;
        public const int InterfaceShellLoopsCountMax = 10000;
        public const bool DoAirGap = true;
        public const int AirGapToUp = 2;
        public const int AirGapToUpMin = 0;
        public const int AirGapToUpMax = 1000;
        public const int AirGapToBottom = 2;
        public const int AirGapToBottomMin = 0;
        public const int AirGapToBottomMax = 1000;
        public const double SelfSupportDistanceCoeff = 0.5;
        public const double SelfSupportDistanceCoeffMin = 0;
        public const double SelfSupportDistanceCoeffMax = 1000;
        public const double EWCoeff = 1.0;
        public const double EWCoeffMin = 0.1;
        public const double EWCoeffMax = 10;
        public const double InterfaceEWCoeff = 1.0;
        public const double InterfaceEWCoeffMin = 0.1;
        public const double InterfaceEWCoeffMax = 10;
        public const int InfillPercent = 15;
        public const int InfillPercentMin = 1;
        public const int InfillPercentMax = 100;
        public const int InterfaceInfillPercent = 40;
        public const int InterfaceInfillPercentMin = 1;
        public const int InterfaceInfillPercentMax = 100;
        public const int InfillStartingAngle = 90;
        public const int InfillStartingAngleMin = 0;
        public const int InfillStartingAngleMax = 360;
        public const double XYDistanceFromObject = 0.7;
        public const double XYDistanceFromObjectMin = 0;
        public const double XYDistanceFromObjectMax = 1000;
        public const int Speed = 40;
        public const int SpeedMin = 1;
        public const int SpeedMax = 200;
        public const int InterfaceSpeed = 40;
        public const int InterfaceSpeedMin = 1;
        public const int InterfaceSpeedMax = 200;
    }
}
