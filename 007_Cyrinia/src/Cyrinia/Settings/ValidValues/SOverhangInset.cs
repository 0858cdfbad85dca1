namespace Cyrinia.Settings.ValidValues;

/// <summary>
/// Valid values of the overhang perimeters (OverhangInsetSettingsMemento): the default of each setting and, where it has one, its range.
/// Values follow Aura.Models' Limits (ProfileLimits, LayupRuleLimits, ExtruderCLimits) and the SettingsDB defaults.
/// </summary>
public static class SOverhangInset
{
    public static class Default
    {
        public const bool GenerateOverhangPerimeters = false;
        public const double PerimetersFlowMultiplier = 1.0;
        public const double PerimetersFlowMultiplierMin = 0.1;
        public const double PerimetersFlowMultiplierMax = 10;
        public const int PerimetersPrintSpeed = 30;
        public const int PerimetersPrintSpeedMin = 1;
        public const int PerimetersPrintSpeedMax = 1000;
    }
}
