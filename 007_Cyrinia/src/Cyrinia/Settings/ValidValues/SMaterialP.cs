namespace Cyrinia.Settings.ValidValues;

/// <summary>
/// Valid values of the plastic material (MaterialPMemento): the default of each setting and, where it has one, its range.
/// Values follow Aura.Models' Limits (PlasticLimits, CompositeLimits, PrinterLimits) and the SettingsDB defaults.
/// </summary>
public static class SMaterialP
{
    public static class Default
    {
        public const string Name = "Plastic material";
        public const string PlasticType = "PLA";
        public const string Description = "";
        public const double FilamentDiameter = 1.75;
        public const double FilamentDiameterMin = 0.1;
        public const double FilamentDiameterMax = 10;
        public const double ExtrusionMultiplierP = 1.0;
        public const double ExtrusionMultiplierPMin = 0.1;
        public const double ExtrusionMultiplierPMax = 10;
        public const int TemperaturePrint = 200;
        public const int TemperaturePrintMin = 50;
        public const int TemperaturePrintMax = 500;
        public const int TemperatureOnFLs = 210;
        public const int TemperatureOnFLsMin = 50;
        public const int TemperatureOnFLsMax = 500;
        public const double FirstLayersHeightMM = 0.5;
        public const double FirstLayersHeightMMMin = 0;
        public const double FirstLayersHeightMMMax = 10000;
        public const bool EnablePreheat = false;
        public const int TemperaturePreheat = 180;
        public const int TemperaturePreheatMin = 20;
        public const int TemperaturePreheatMax = 500;
        public const int TemperatureWait = 150;
        public const int TemperatureWaitMin = 20;
        public const int TemperatureWaitMax = 500;
        public const int BedHeatupTemperature = 40;
        public const int BedHeatupTemperatureMin = 20;
        public const int BedHeatupTemperatureMax = 500;
        public const int BedHeatupOnFLs = 40;
        public const int BedHeatupOnFLsMin = 20;
        public const int BedHeatupOnFLsMax = 500;
        public const int RetractionSpeed = 10;
        public const int RetractionSpeedMin = 1;
        public const int RetractionSpeedMax = 1000;
        public const double RetractionLengthOnTravel = 4.5;
        public const double RetractionLengthOnTravelMin = 0;
        public const double RetractionLengthOnTravelMax = 1000;
        public const double RetractionLengthOnChangingExtruder = 15;
        public const double RetractionLengthOnChangingExtruderMin = 0;
        public const double RetractionLengthOnChangingExtruderMax = 1000;
        public const double RetractMinimumTravelOnCrossing = 3;
        public const double RetractMinimumTravelOnCrossingMin = 0;
        public const double RetractMinimumTravelOnCrossingMax = 1000;
        public const double RetractMinimumTravelNoCrossing = 20;
        public const double RetractMinimumTravelNoCrossingMin = 0;
        public const double RetractMinimumTravelNoCrossingMax = 1000;
        public const double CoastAtEndLength = 0.2;
        public const double CoastAtEndLengthMin = 0;
        public const double CoastAtEndLengthMax = 1000;
        public const double WipeNozzleLength = 4;
        public const double WipeNozzleLengthMin = 0;
        public const double WipeNozzleLengthMax = 20;
        public const int ExtraSpeedP = 6;
        public const int ExtraSpeedPMin = 1;
        public const int ExtraSpeedPMax = 1000;
        public const double ExtraLengthP = 0;
        public const double ExtraLengthPMin = -1000;
        public const double ExtraLengthPMax = 1000;
        public const double ExtraLengthPOnToolChange = 0;
        public const double ExtraLengthPOnToolChangeMin = -1000;
        public const double ExtraLengthPOnToolChangeMax = 1000;
        public const double ZhopP = 0.5;
        public const double ZhopPMin = 0;
        public const double ZhopPMax = 100;
        public const bool EnablePrintCooling = true;
        public const double FirstLayersFanHeight = 0.5;
        public const double FirstLayersFanHeightMin = 0;
        public const double FirstLayersFanHeightMax = 1000000;
        public const int FirstLayersFanSpeed = 25;
        public const int FirstLayersFanSpeedMin = 0;
        public const int FirstLayersFanSpeedMax = 100;
        public const int RegularFanSpeed = 50;
        public const int RegularFanSpeedMin = 0;
        public const int RegularFanSpeedMax = 100;
        public const int MaximumFanSpeed = 100;
        public const int MaximumFanSpeedMin = 0;
        public const int MaximumFanSpeedMax = 100;
        public const int MinLayerTimeForCooling = 50;
        public const int MinLayerTimeForCoolingMin = 0;
        public const int MinLayerTimeForCoolingMax = 1000000;
        public const double Density = 1.23;
        public const double DensityMin = 0.1;
        public const double DensityMax = 10;
        public const double CostPerSpool = 20;
        public const double CostPerSpoolMin = 0;
        public const double CostPerSpoolMax = 10000000;
        public const double SpoolWeight = 1000;
        public const double SpoolWeightMin = 1;
        public const double SpoolWeightMax = 20000;
        public const int Version = 1;
        public const int VersionMin = 0;
        public const int VersionMax = 214748364;
        public const bool IsBelmetoApproved = false;
    }
}
