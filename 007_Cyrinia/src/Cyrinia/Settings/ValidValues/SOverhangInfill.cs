namespace Cyrinia.Settings.ValidValues;

/// <summary>
/// Valid values of the overhang infill (OverhangInfillSettingsMemento): the default of each setting and, where it has one, its range.
/// Values follow Aura.Models' Limits (ProfileLimits, LayupRuleLimits, ExtruderCLimits) and the SettingsDB defaults.
/// </summary>
public static class SOverhangInfill
{
    public static class Default
    {
        public const bool GenerateOverhangInfill = true;
        public const double InfillFlowMultiplier = 1.0;
        public const double InfillFlowMultiplierMin = 0.1;
        public const double InfillFlowMultiplierMax = 10;
        public const int InfillPrintSpeed = 30;
        public const int InfillPrintSpeedMin = 1;
        public const int InfillPrintSpeedMax = 1000;
        public const int InfillFanSpeed = 100;
        public const int InfillFanSpeedMin = 0;
        public const int InfillFanSpeedMax = 100;
        public const bool NeedOverrideFanSpeed = false;
    }
}
