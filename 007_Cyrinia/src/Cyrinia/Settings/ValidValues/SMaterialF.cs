namespace Cyrinia.Settings.ValidValues;

/// <summary>
/// Valid values of the fibre material (MaterialFMemento): the default of each setting and, where it has one, its range.
/// Values follow Aura.Models' Limits (PlasticLimits, CompositeLimits, PrinterLimits) and the SettingsDB defaults.
/// </summary>
public static class SMaterialF
{
    public static class Default
    {
        public const string Name = "Fiber material";
        public const string FiberType = "CFiber";
        public const string Description = "";
        public const double FiberDiameter = 0.35;
        public const double FiberDiameterMin = 0.1;
        public const double FiberDiameterMax = 2;
        public const int ExtraSpeedF = 10;
        public const int ExtraSpeedFMin = 1;
        public const int ExtraSpeedFMax = 1000;
        public const double ZHopF = 0.5;
        public const double ZHopFMin = 0;
        public const double ZHopFMax = 100;
        public const double ZHopFPauseAdhesion = 1;
        public const double ZHopFPauseAdhesionMin = 0;
        public const double ZHopFPauseAdhesionMax = 1000;
        public const double EndPolygonEmptyDistanceMM = 2;
        public const double EndPolygonEmptyDistanceMMMin = 0;
        public const double EndPolygonEmptyDistanceMMMax = 1000;
        public const bool DoPlasticRetract = true;
        public const int FanSpeed = 50;
        public const int FanSpeedMin = 0;
        public const int FanSpeedMax = 100;
        public const double LinearDensity = 150;
        public const double LinearDensityMin = 1;
        public const double LinearDensityMax = 1000;
        public const double CostPerSpool = 140;
        public const double CostPerSpoolMin = 0;
        public const double CostPerSpoolMax = 10000000;
        public const double LengthPerSpool = 1000;
        public const double LengthPerSpoolMin = 0.1;
        public const double LengthPerSpoolMax = 10000000;
        public const int Version = 1;
        public const int VersionMin = 0;
        public const int VersionMax = 214748364;
        public const bool IsBelmetoApproved = false;
    }
}
