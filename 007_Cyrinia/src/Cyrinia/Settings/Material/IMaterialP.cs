/*
 * Read-only description of a plastic material: name, type and color, filament diameter, extrusion
 * multiplier, print, FL, preheat, wait and bed temperatures, retraction lengths and thresholds,
 * coasting and wiping lengths, extra speed and length, z-hop, cooling fan settings, and density
 * and spool cost data with a version.
 */
using System.Drawing;

namespace Cyrinia.Settings.Material;

public interface IMaterialP
{
    string Name { get; }
    string PlasticType { get; }
    /// <summary>
    /// Color is System.Drawing.Color, which is the reason for the System.Drawing import above.
    /// </summary>
    Color Color { get; }
        
    double FilamentDiameter { get; }
    int FilamentDiameterUM { get; }
        
    double ExtrusionMultiplierP { get; }
        
    int TemperaturePrint { get; }
    int TemperatureOnFLs { get; }
    double FirstLayersHeightMM { get; }
    int FirstLayersHeightUM { get; }
    bool EnablePreheat { get; }
    int TemperaturePreheat { get; }
    int TemperatureWait { get; }
    int BedHeatupTemperature { get; }
    int BedHeatupOnFLs { get; }
        
    int RetractionSpeed { get; }
    /// <summary>
    /// Retraction has separate lengths for travel moves and for extruder changes, both sharing the
    /// single RetractionSpeed.
    /// </summary>
    double RetractionLengthOnTravel { get; }
    double RetractionLengthOnChangingExtruder { get; }
    /// <summary>
    /// There are two minimum travel distances, one for moves that cross perimeters and one for
    /// moves that do not.
    /// </summary>
    double RetractMinimumTravelOnCrossing { get; }
    double RetractMinimumTravelNoCrossing { get; }
        
    double CoastBeforeRetractLength { get; }
    /// <summary>
    /// Coast and wipe lengths each come as a double and an int UM form, and the interface leaves
    /// keeping each pair in step to the implementation.
    /// </summary>
    int CoastBeforeRetractLengthUM { get; }
    double WipeNozzleLength { get; }
    int WipeNozzleLengthUM { get; }
        
    int ExtraSpeedP { get; }
    double ExtraLengthP { get; }
        
    /// <summary>
    /// ExtraLengthPOnToolChange is a separate value from ExtraLengthP, so the amount used after a
    /// tool change can differ.
    /// </summary>
    double ExtraLengthPOnToolChange { get; }
        
    double ZHopP { get; }
    int ZHopPUM { get; }
        
    bool EnablePrintCooling { get; }
        
    /// <summary>
    /// FL fan height, FL fan speed and the min and max fan speeds sit beside EnablePrintCooling and
    /// MinLayerTimeForCooling; the interface does not say how they combine.
    /// </summary>
    double FirstLayersFanHeightMM { get; }
    int FirstLayersFanHeightUM { get; }
    int FirstLayersFanSpeed { get; }
    int MinimumFanSpeed { get; }
    int MaximumFanSpeed { get; }
    double MinLayerTimeForCooling { get; }
        
    double Density { get; }
    double CostPerSpool { get; }
    double SpoolWeight { get; }
    string Description { get; }
        
    int Version { get; }
}
