using System;
using System.ComponentModel;
using System.Drawing;

namespace Cyrinia.Settings.Memento;

/// <summary> A plastic material (filament) of the legacy settings. </summary>
public interface IMaterialPMemento : ISettingsMemento, INotifyPropertyChanged
{
    Guid? GUID { get; set; }
    string PlasticType { get; set; }
    Color Color { get; set; }
    string Description { get; set; }

    double? FilamentDiameter { get; set; }
    double TrueFilamentDiameter { get; }

    double? ExtrusionMultiplierP { get; set; }
    double TrueExtrusionMultiplierP { get; }

    int? TemperaturePrint { get; set; }
    int TrueTemperaturePrint { get; }

    int? TemperatureOnFLs { get; set; }
    int TrueTemperatureOnFLs { get; }

    double? FirstLayersHeightMM { get; set; }
    double TrueFirstLayersHeightMM { get; }

    bool? EnablePreheat { get; set; }
    bool TrueEnablePreheat { get; }

    int? TemperaturePreheat { get; set; }
    int TrueTemperaturePreheat { get; }

    int? TemperatureWait { get; set; }
    int TrueTemperatureWait { get; }

    int? BedHeatupTemperature { get; set; }
    int TrueBedHeatupTemperature { get; }

    int? BedHeatupOnFLs { get; set; }
    int TrueBedHeatupOnFLs { get; }

    int? RetractionSpeed { get; set; }
    int TrueRetractionSpeed { get; }

    double? RetractionLengthOnTravel { get; set; }
    double TrueRetractionLengthOnTravel { get; }

    double? RetractionLengthOnChangingExtruder { get; set; }
    double TrueRetractionLengthOnChangingExtruder { get; }

    double? RetractMinimumTravelOnCrossing { get; set; }
    double TrueRetractMinimumTravelOnCrossing { get; }

    double? RetractMinimumTravelNoCrossing { get; set; }
    double TrueRetractMinimumTravelNoCrossing { get; }

    double? CoastAtEndLength { get; set; }
    double TrueCoastAtEndLength { get; }

    double? WipeNozzleLength { get; set; }
    double TrueWipeNozzleLength { get; }

    int? ExtraSpeedP { get; set; }
    int TrueExtraSpeedP { get; }

    double? ExtraLengthP { get; set; }
    double TrueExtraLengthP { get; }

    double? ExtraLengthPOnToolChange { get; set; }
    double TrueExtraLengthPOnToolChange { get; }

    double? ZhopP { get; set; }
    double TrueZhopP { get; }

    bool? EnablePrintCooling { get; set; }
    bool TrueEnablePrintCooling { get; }

    double? FirstLayersFanHeight { get; set; }
    double TrueFirstLayersFanHeight { get; }

    int? FirstLayersFanSpeed { get; set; }
    int TrueFirstLayersFanSpeed { get; }

    int? RegularFanSpeed { get; set; }
    int TrueRegularFanSpeed { get; }

    int? MaximumFanSpeed { get; set; }
    int TrueMaximumFanSpeed { get; }

    int? MinLayerTimeForCooling { get; set; }
    int TrueMinLayerTimeForCooling { get; }

    double? Density { get; set; }
    double TrueDensity { get; }

    double? CostPerSpool { get; set; }
    double TrueCostPerSpool { get; }

    double? SpoolWeight { get; set; }
    double TrueSpoolWeight { get; }

    int? Version { get; set; }
    int TrueVersion { get; }

    bool? IsBelmetoApproved { get; set; }
    bool TrueIsBelmetoApproved { get; }
}
