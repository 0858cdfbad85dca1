namespace Cyrinia.Settings.ValidValues;

/// <summary>
/// Valid values of the cellular fibre infill (InfillXFiberCellularSettingsMemento): the default of each setting and, where it has one, its range.
/// Values follow Aura.Models' Limits (ProfileLimits, LayupRuleLimits, ExtruderCLimits) and the SettingsDB defaults.
/// </summary>
public static class SInfillFCellular
{
    public static class Default
    {
        public const double EW = 0.78;
        public const double EWMin = 0.1;
        public const double EWMax = 100;
        public const double ExtrusionFiberRegularPercent = 80;
        public const double ExtrusionFiberRegularPercentMin = 1;
        public const double ExtrusionFiberRegularPercentMax = 200;
        public const double PrintingSpeedCoefficient = 1.0;
        public const double PrintingSpeedCoefficientMin = 0.1;
        public const double PrintingSpeedCoefficientMax = 10;
        public const double MinSegmentLength = 10;
        public const double MinSegmentLengthMin = 0.1;
        public const double MinSegmentLengthMax = 100000;
        public const double ExtendIntoPerimeters = 0;
        public const double ExtendIntoPerimetersMin = -4;
        public const double ExtendIntoPerimetersMax = 4;
    }
}
