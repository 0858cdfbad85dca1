namespace Cyrinia.Settings.ValidValues;

/// <summary>
/// Valid values of the composite (plastic + fibre) extruder (ExtruderPFMemento): the default of each setting and, where it has one, its range.
/// Values follow Aura.Models' Limits (ProfileLimits, LayupRuleLimits, ExtruderCLimits) and the SettingsDB defaults.
/// </summary>
public static class SExtruderPF
{
    public static class Default
    {
        public const int ExtruderIndex = 1;
        public const int ExtruderIndexMin = 0;
        public const int ExtruderIndexMax = 255;
        public const double OffsetX = 0;
        public const double OffsetXMin = -10000;
        public const double OffsetXMax = 10000;
        public const double OffsetY = 0;
        public const double OffsetYMin = -10000;
        public const double OffsetYMax = 10000;
        public const double OffsetZ = 0;
        public const double OffsetZMin = -10000;
        public const double OffsetZMax = 10000;
        public const double CutDistance = 40;
        public const double CutDistanceMin = 1;
        public const double CutDistanceMax = 1000;
        public const double ExtraLengthF = 42;
        public const double ExtraLengthFMin = 0;
        public const double ExtraLengthFMax = 1000;
        public const double HeatupSpeed = 1.0;
        public const double HeatupSpeedMin = 0.1;
        public const double HeatupSpeedMax = 100;
        public const bool HasFan = true;
        public const int FanIndex = 0;
        public const int FanIndexMin = 0;
        public const int FanIndexMax = 255;
        public const string CutCode = "T1-I\r\nT1-F\r\nT1-O\r\nT1-C";
        public const double NozzleContactRadius = 1.2;
        public const double NozzleContactRadiusMin = 0;
        public const double NozzleContactRadiusMax = 10;
        public const double NozzleContactRadiusExtended = 1.2;
        public const double NozzleContactRadiusExtendedMin = 0;
        public const double NozzleContactRadiusExtendedMax = 10;
    }
}
