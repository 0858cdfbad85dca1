/*
 * Builds slicing-engine composite settings from a CompositeDTO by copying each DTO field into a
 * typed setting wrapper inside one constructor. Most settings take the DTO value together with its
 * matching Over member, with numeric settings going through ValueMaxMin and text or flag settings
 * through ValueSimple. Every ValueMaxMin call also receives three literal numbers in a fixed
 * order: a larger bound, a smaller bound, then a value lying between them. Nothing has to be
 * called after construction.
 */
using System.Runtime.CompilerServices;
using Cyrinia.Aura.Models.DTO.Settings;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.ValueGeneric;

// ReSharper disable once CheckNamespace

namespace Cyrinia.SlicingEngine.Compat;

/// <summary>
/// Adds no members of its own, only a constructor that fills the inherited settings from a
/// CompositeDTO.
/// </summary>
public class CompositeMapper : CompositeSettings
{
    /// <summary>
    /// Every assignment below reads from dto without a null check, so a null dto throws
    /// NullReferenceException at the first access.
    /// </summary>
    public CompositeMapper(CompositeDTO dto) : base(true)
    {
        // The identifier is copied as it is and not wrapped, unlike the settings below.
        GUID = dto.Id;

        // Version passes null where other settings pass an Over member, so only dto.Version
        // reaches it; its numbers keep the larger, smaller, in-between order (214748364, 0, 1).
        Version = new ValueMaxMin<int>(
            dto.Version, null
            , 214748364, 0
            , 1);
        Name = new ValueSimple<string>(
            dto.Name, dto.NameOver);

        Description = new ValueSimple<string>(
            dto.Description, dto.DescriptionOver);

        // The explicit cast does not check that dto.Edition is a defined EditionPackage member, so
        // any value passes through unchanged.
        EditionPackage = (Cyrinia.LM.Enums.EditionPackage)dto.Edition;
        // As with Version, the second argument is null, so only dto.IsBelmetoApproved is carried.
        IsBelmetoApproved = new ValueSimple<bool>(
            dto.IsBelmetoApproved, null);

        // Settings
        PlasticName = new ValueSimple<string>(
            dto.PlasticName, dto.PlasticNameOver);
        // For PlasticDiameter, 10 is the larger bound, 0.1 the smaller and 1.75 sits between them.
        // New settings should keep this order, because swapping the first two numbers would put
        // the smaller value before the larger one.
        PlasticDiameter = new ValueMaxMin<double>(
            dto.PlasticDiameter, dto.PlasticDiameterOver,
            10, 0.1,
            1.75);
        EnablePreheat = new ValueSimple<bool>(
            dto.EnablePreheat, dto.EnablePreheatOver);
        EnablePrintCooling = new ValueSimple<bool>(
            dto.EnablePrintCooling, dto.EnablePrintCoolingOver);
        TemperaturePreheat = new ValueMaxMin<int>(
            dto.TemperaturePreheat, dto.TemperaturePreheatOver,
            500, 20,
            180);
        ChamberTemperature = new ValueMaxMin<int>(
            dto.ChamberTemperature, dto.ChamberTemperatureOver,
            500, 0,
            25);
        BedTemperature = new ValueMaxMin<int>(
            dto.BedTemperature, dto.BedTemperatureOver,
            500, 20,
            40);
        TemperaturePrint = new ValueMaxMin<int>(
            dto.TemperaturePrint, dto.TemperaturePrintOver,
            500, 50,
            200);
        PrimingLineHeight = new ValueMaxMin<double>(
            dto.PrimingLineHeight, dto.PrimingLineHeightOver,
            100, 0.05,
            0.175);
        ExtrusionMultiplierP = new ValueMaxMin<double>(
            dto.ExtrusionMultiplierP, dto.ExtrusionMultiplierPOver,
            10, 0.1,
            1);
        // The two extra-length settings are the only ones here with a negative smaller bound
        // (-1000), with 0 between the bounds.
        ExtraLengthP = new ValueMaxMin<double>(
            dto.ExtraLengthP, dto.ExtraLengthPOver,
            1000, -1000,
            0);
        ExtraLengthPOnToolChange = new ValueMaxMin<double>(
            dto.ExtraLengthPOnToolChange, dto.ExtraLengthPOnToolChangeOver,
            1000, -1000,
            0);
        RetractionLengthOnToolChange = new ValueMaxMin<double>(
            dto.RetractionLengthOnToolChange, dto.RetractionLengthOnToolChangeOver,
            1000, 0,
            15);
        ExtrusionSpeedP = new ValueMaxMin<int>(
            dto.ExtrusionSpeedP, dto.ExtrusionSpeedPOver,
            1000, 1,
            6);
        ZHopF = new ValueMaxMin<double>(
            dto.ZHopF, dto.ZHopFOver,
            100, 0,
            0.5);
        ZHopFPauseAdhesion = new ValueMaxMin<double>(
            dto.ZHopFPauseAdhesion, dto.ZHopFPauseAdhesionOver,
            1000, 0,
            1);
        // ExtraSpeedF is filled from dto.ExtrusionSpeedF and dto.ExtrusionSpeedFOver, so the
        // property and the DTO members do not share a name, and renaming either side must keep
        // this pairing.
        ExtraSpeedF = new ValueMaxMin<int>(
            dto.ExtrusionSpeedF, dto.ExtrusionSpeedFOver,
            1000, 1,
            10);
        RetractionLengthOnTravel = new ValueMaxMin<double>(
            dto.RetractionLengthOnTravel, dto.RetractionLengthOnTravelOver,
            1000, 0,
            4.5);
        RetractionSpeed = new ValueMaxMin<int>(
            dto.RetractionSpeed, dto.RetractionSpeedOver,
            1000, 1,
            10);
        FirstLayersHeight = new ValueMaxMin<double>(
            dto.FirstLayersHeight, dto.FirstLayersHeightOver,
            10000, 0,
            0.5);
        FinishIroningDistance = new ValueMaxMin<double>(
            dto.FinishIroningDistance, dto.FinishIroningDistanceOver,
            1000.0, 0.0,
            2.00);
        TemperatureOnFLs = new ValueMaxMin<int>(
            dto.TemperatureOnFLs, dto.TemperatureOnFLsOver,
            500, 50,
            210);
        BedTemperatureOnFLs = new ValueMaxMin<int>(
            dto.BedTemperatureOnFLs, dto.BedTemperatureOnFLsOver,
            500, 20,
            40);
        TemperatureWait = new ValueMaxMin<int>(
            dto.TemperatureWait, dto.TemperatureWaitOver,
            500, 20,
            150);
        // Both fan-speed settings use 100 and 0 as their bounds, with 25 here and 50 for
        // RegularFanSpeed.
        FirstLayersFanSpeed = new ValueMaxMin<int>(
            dto.FirstLayersFanSpeed, dto.FirstLayersFanSpeedOver,
            100, 0,
            25);
        PlasticCostPerSpool = new ValueMaxMin<double>(
            dto.PlasticCostPerSpool, dto.PlasticCostPerSpoolOver,
            1e7, 0.0,
            20.0);
        PlasticSpoolWeight = new ValueMaxMin<double>(
            dto.PlasticSpoolWeight, dto.PlasticSpoolWeightOver,
            20000, 1.0,
            1000.0);
        PlasticType = new ValueSimple<string>(
            dto.PlasticType, dto.PlasticTypeOver);
        PlasticManufacturer = new ValueSimple<string>(
            dto.PlasticManufacturer, dto.PlasticManufacturerOver);
        // add fiber settings
        FiberName = new ValueSimple<string>(dto.FiberName, dto.FiberNameOver);
        // The ! operator only silences the compiler's nullable warning; at run time the value is
        // passed unchanged, null included.
        FiberManufacturer = new ValueSimple<string>(dto.FiberManufacturer, dto.FiberManufacturerOver!);
        FiberType = new ValueSimple<string>(dto.FiberType, dto.FiberTypeOver);
        // From here each ValueMaxMin call puts its three numbers on one line, still in the same
        // order, e.g. 2.0, 0.1 and 0.35 for FiberDiameter.
        FiberDiameter = new ValueMaxMin<double>(dto.FiberDiameter, dto.FiberDiameterOver,
            2.0, 0.1, 0.35);
        LinearDensity = new ValueMaxMin<double>(dto.LinearDensity, dto.LinearDensityOver,
            1000, 1.0, 150.0);
        PlasticDensity = new ValueMaxMin<double>(dto.PlasticDensity, dto.PlasticDensityOver,
            10, 0.1, 1.23);
        RegularFanSpeed = new ValueMaxMin<int>(dto.RegularFanSpeed, dto.RegularFanSpeedOver,
            100, 0, 50);
        FirstLayersFanHeight = new ValueMaxMin<double>(dto.FirstLayersFanHeight, dto.FirstLayersFanHeightOver,
            1e6, 0.0, 0.5);
        FiberSpoolLength = new ValueMaxMin<double>(dto.FiberSpoolLength, dto.FiberSpoolLengthOver,
            100000, 0.1, 1000.0);
        CostPerSpool = new ValueMaxMin<double>(dto.CostPerSpool, dto.CostPerSpoolOver,
            1e7, 0, 140.0);
        // Color is the last field copied, and like the other text settings it has no bounds.
        Color = new ValueSimple<string>(dto.Color, dto.ColorOver);
    }
}
