/*
 * Holds the settings of one plastic as an immutable positional record: name and type,
 * temperatures, retraction, cooling, spool cost and description. Nearly every setting comes as a
 * pair: a non-nullable value, then a nullable member with the same name ending in Over. Nothing
 * here combines the two, so the code that reads the record decides which one applies. The record
 * has no logic of its own.
 */
using System;
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Models.DTO.Settings
{
    /// <summary>
    /// Because this is a positional record, equality compares every member by value, and the
    /// members are init-only, so a changed copy is made with a with expression. Id is required,
    /// while CompanyId, UserId and ProjectId may each be null, and nothing here checks which of
    /// them are set. Adding or reordering parameters changes both the constructor and the
    /// deconstruction order, so every positional call site must follow.
    /// </summary>
    public record PlasticDTO(

        Guid Id,
        Guid? CompanyId,
        Guid? UserId,
        Guid? ProjectId,

        Edition Edition,

        string Name,
        string? NameOver,

        string PlasticType,
        string? PlasticTypeOver,

        string Manufacturer,
        string? ManufacturerOver,

        string Color,
        string? ColorOver,

        double FilamentDiameter,
        double? FilamentDiameterOver,

        double ExtrusionMultiplierP,
        double? ExtrusionMultiplierPOver,

        int TemperaturePrint,
        int? TemperaturePrintOver,

        int TemperatureOnFLs,
        int? TemperatureOnFLsOver,

        int TemperatureWait,
        int? TemperatureWaitOver,

        bool EnablePreheat,
        bool? EnablePreheatOver,

        int TemperaturePreheat,
        int? TemperaturePreheatOver,

        int BedTemperature,
        int? BedTemperatureOver,

        int ChamberTemperature,
        int? ChamberTemperatureOver,

        int BedTemperatureOnFLs,
        int? BedTemperatureOnFLsOver,

        double FirstLayersHeight,
        double? FirstLayersHeightOver,

        int RetractionSpeed,
        int? RetractionSpeedOver,

        double RetractionLengthOnTravel,
        double? RetractionLengthOnTravelOver,

        double RetractionLengthOnToolChange,
        double? RetractionLengthOnToolChangeOver,

        double RetractMinimumTravelNoCrossing,
        double? RetractMinimumTravelNoCrossingOver,

        double RetractMinimumTravelOnCrossing,
        double? RetractMinimumTravelOnCrossingOver,

        double CoastAtEndLength,
        double? CoastAtEndLengthOver,

        double WipeNozzleLength,
        double? WipeNozzleLengthOver,

        int ExtrusionSpeedP,
        int? ExtrusionSpeedPOver,

        double ExtraLengthP,
        double? ExtraLengthPOver,
        double ExtraLengthPOnToolChange,
        double? ExtraLengthPOnToolChangeOver,

        double ZHopP,
        double? ZHopPOver,

        bool EnablePrintCooling,
        bool? EnablePrintCoolingOver,

        double FirstLayersFanHeight,
        double? FirstLayersFanHeightOver,

        int FirstLayersFanSpeed,
        int? FirstLayersFanSpeedOver,

        int RegularFanSpeed,
        int? RegularFanSpeedOver,

        int MaximumFanSpeed,
        int? MaximumFanSpeedOver,

        int LayerTimeForMaxCooling,
        int? LayerTimeForMaxCoolingOver,

        double Density,
        double? DensityOver,

        double CostPerSpool,
        double? CostPerSpoolOver,

        double SpoolWeight,
        double? SpoolWeightOver,

        string Description,
        string? DescriptionOver,

        int Version,

        bool IsBelmetoApproved

    );
}
