using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Settings.ValidValues;

/// <summary>
/// Valid values of the printer (PrinterMemento): the default of each setting and, where it has one, its range.
/// Values follow Aura.Models' Limits (PlasticLimits, CompositeLimits, PrinterLimits) and the SettingsDB defaults.
/// </summary>
public static class SPrinter
{
    public static class Default
    {
        public const string Name = "Printer";
        public const string Description = "";
        public const string StartGCode = "";
        public const string EndGCode = "";
        public const int TravelSpeedXY = 100;
        public const int TravelSpeedXYMin = 1;
        public const int TravelSpeedXYMax = 1000;
        public const int TravelSpeedZ = 20;
        public const int TravelSpeedZMin = 1;
        public const int TravelSpeedZMax = 1000;
        public const double Width = 200;
        public const double WidthMin = 10;
        public const double WidthMax = 1000000;
        public const double Length = 200;
        public const double LengthMin = 10;
        public const double LengthMax = 1000000;
        public const double Height = 200;
        public const double HeightMin = 10;
        public const double HeightMax = 1000000;
        public const double HomeXPosition = 0;
        public const double HomeXPositionMin = -1000;
        public const double HomeXPositionMax = 1000000;
        public const double HomeYPosition = 0;
        public const double HomeYPositionMin = -1000;
        public const double HomeYPositionMax = 1000000;
        public const double HomeZPosition = 0;
        public const double HomeZPositionMin = -1000;
        public const double HomeZPositionMax = 1000000;
        public const bool HasHeatedTable = false;
        public const double TableHeatupSpeed = 0.68;
        public const double TableHeatupSpeedMin = 0.1;
        public const double TableHeatupSpeedMax = 100;
        public const double AdditionalRetractMM = 0;
        public const double AdditionalRetractMMMin = 0;
        public const double AdditionalRetractMMMax = 1000;
        public const bool DoUnretractBeforeToolChange = false;
        public const double OnChangeExtruderUpMM = 10;
        public const double OnChangeExtruderUpMMMin = 0;
        public const double OnChangeExtruderUpMMMax = 1000;
        public const bool UseAccelerations = true;
        public const int Inset0Acceleration = 5000;
        public const int Inset0AccelerationMin = 50;
        public const int Inset0AccelerationMax = 10000;
        public const int OthersAcceleration = 3000;
        public const int OthersAccelerationMin = 50;
        public const int OthersAccelerationMax = 10000;
        public const bool UseJerks = false;
        public const int Inset0Jerk = 5;
        public const int Inset0JerkMin = 1;
        public const int Inset0JerkMax = 100;
        public const int OthersJerk = 20;
        public const int OthersJerkMin = 1;
        public const int OthersJerkMax = 100;
        public const KinematicsType KinematicsType = KinematicsType.CoreXY;
        public const int BlocksBufferSize = 16;
        public const int BlocksBufferSizeMin = 1;
        public const int BlocksBufferSizeMax = 50000;
        public const double DefaultAccelerationRetract = 10000;
        public const double DefaultAccelerationRetractMin = 1;
        public const double DefaultAccelerationRetractMax = 500000;
        public const double DefaultAccelerationX = 1000;
        public const double DefaultAccelerationXMin = 1;
        public const double DefaultAccelerationXMax = 500000;
        public const double DefaultAccelerationY = 1000;
        public const double DefaultAccelerationYMin = 1;
        public const double DefaultAccelerationYMax = 500000;
        public const double DefaultAccelerationZ = 45;
        public const double DefaultAccelerationZMin = 1;
        public const double DefaultAccelerationZMax = 500000;
        public const double DefaultAccelerationE = 800;
        public const double DefaultAccelerationEMin = 1;
        public const double DefaultAccelerationEMax = 500000;
        public const double DefaultJerkX = 10;
        public const double DefaultJerkXMin = 0.01;
        public const double DefaultJerkXMax = 5000;
        public const double DefaultJerkY = 10;
        public const double DefaultJerkYMin = 0.01;
        public const double DefaultJerkYMax = 5000;
        public const double DefaultJerkZ = 0.4;
        public const double DefaultJerkZMin = 0.01;
        public const double DefaultJerkZMax = 5000;
        public const double DefaultJerkE = 5;
        public const double DefaultJerkEMin = 1;
        public const double DefaultJerkEMax = 5000;
        public const int Version = 1;
        public const int VersionMin = 0;
        public const int VersionMax = 214748364;
        public const bool IsBelmetoApproved = false;
    }
}
