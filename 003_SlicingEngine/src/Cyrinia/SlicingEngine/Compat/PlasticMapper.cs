/*
 * Builds a plastic settings object from a PlasticDTO by copying each DTO field into a typed
 * wrapper. Strings and flags go into ValueSimple, and numeric fields go into ValueMaxMin with
 * three fixed numbers. Each wrapper also gets the DTO's matching "Over" field where one exists.
 * The identifier and the edition are assigned directly without a wrapper. All of the work happens
 * in the constructor, so the object is fully populated once it is built.
 */
using Cyrinia.Aura.Models.DTO.Settings;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.ValueGeneric;

namespace Cyrinia.SlicingEngine.Compat;

public class PlasticMapper : PlasticSettings
{
    /// <summary>
    /// The base constructor runs with true before any of these assignments, so any value it gives
    /// one of these properties is overwritten here.
    /// </summary>
    public PlasticMapper(PlasticDTO dto) : base(true)
    {
        // The identifier is copied as is, with no wrapper and no Over counterpart.
        GUID = dto.Id;
        Manufacturer = new ValueSimple<string>(dto.Manufacturer, dto.ManufacturerOver);
        PlasticType = new ValueSimple<string>(dto.PlasticType, dto.PlasticTypeOver);
        // In every ValueMaxMin call in this constructor, the first number is larger than the
        // second and the third lies between them, as with 1000, 0 and 15 here.
        RetractionLengthOnToolChange = new ValueMaxMin<double>(dto.RetractionLengthOnToolChange, dto.RetractionLengthOnToolChangeOver, 1000, 0, 15);
        RetractMinimumTravelNoCrossing = new ValueMaxMin<double>(dto.RetractMinimumTravelNoCrossing, dto.RetractMinimumTravelNoCrossingOver, 1000, 0, 20);
        WipeNozzleLength = new ValueMaxMin<double>(dto.WipeNozzleLength, dto.WipeNozzleLengthOver, 20, 0, 4);
        ExtrusionSpeedP = new ValueMaxMin<int>(dto.ExtrusionSpeedP, dto.ExtrusionSpeedPOver, 1000, 1, 6);
        BedTemperature = new ValueMaxMin<int>(dto.BedTemperature, dto.BedTemperatureOver, 500, 20, 40);
        ChamberTemperature = new ValueMaxMin<int>(dto.ChamberTemperature, dto.ChamberTemperatureOver, 500, 0, 25);
        LayerTimeForMaxCooling = new ValueMaxMin<int>(dto.LayerTimeForMaxCooling, dto.LayerTimeForMaxCoolingOver, 1000000, 0, 50);
        Density = new ValueMaxMin<double>(dto.Density, dto.DensityOver, 10, 0.1, 1.23);
        // This line and the next are the only ones whose second number is negative: -1000, with 0
        // as the third.
        ExtraLengthP = new ValueMaxMin<double>(dto.ExtraLengthP, dto.ExtraLengthPOver, 1000, -1000, 0);
        ExtraLengthPOnToolChange = new ValueMaxMin<double>(dto.ExtraLengthPOnToolChange, dto.ExtraLengthPOnToolChangeOver, 1000, -1000, 0);
        TemperatureOnFLs = new ValueMaxMin<int>(dto.TemperatureOnFLs, dto.TemperatureOnFLsOver, 500, 50, 210);
        TemperatureWait = new ValueMaxMin<int>(dto.TemperatureWait, dto.TemperatureWaitOver, 500, 20, 150);
        RetractMinimumTravelOnCrossing = new ValueMaxMin<double>(dto.RetractMinimumTravelOnCrossing, dto.RetractMinimumTravelOnCrossingOver, 1000, 0, 3);
        CoastAtEndLength = new ValueMaxMin<double>(dto.CoastAtEndLength, dto.CoastAtEndLengthOver, 1000, 0, 0.2);
        Color = new ValueSimple<string>(dto.Color, dto.ColorOver);
        FilamentDiameter = new ValueMaxMin<double>(dto.FilamentDiameter, dto.FilamentDiameterOver, 10, 0.1, 1.75);
        RetractionSpeed = new ValueMaxMin<int>(dto.RetractionSpeed, dto.RetractionSpeedOver, 1000, 1, 10);
        RetractionLengthOnTravel = new ValueMaxMin<double>(dto.RetractionLengthOnTravel, dto.RetractionLengthOnTravelOver, 1000, 0, 4.5);
        RegularFanSpeed = new ValueMaxMin<int>(dto.RegularFanSpeed, dto.RegularFanSpeedOver, 100, 0, 50);
        MaximumFanSpeed = new ValueMaxMin<int>(dto.MaximumFanSpeed, dto.MaximumFanSpeedOver, 100, 0, 100);
        // This is a plain C# enum cast of the DTO's numeric edition, so a number with no matching
        // enum member still converts without an error.
        EditionPackage = (Cyrinia.LM.Enums.EditionPackage)dto.Edition;
        // Passes null where the other settings pass their "Over" field.
        IsBelmetoApproved = new ValueSimple<bool>(dto.IsBelmetoApproved, null);
        ExtrusionMultiplierP = new ValueMaxMin<double>(dto.ExtrusionMultiplierP, dto.ExtrusionMultiplierPOver, 10, 0.1, 1);
        TemperaturePrint = new ValueMaxMin<int>(dto.TemperaturePrint, dto.TemperaturePrintOver, 500, 50, 200);
        BedTemperatureOnFLs = new ValueMaxMin<int>(dto.BedTemperatureOnFLs, dto.BedTemperatureOnFLsOver, 500, 20, 40);
        FirstLayersHeight = new ValueMaxMin<double>(dto.FirstLayersHeight, dto.FirstLayersHeightOver, 10000, 0, 0.5);
        // Like IsBelmetoApproved, Version passes null for the second argument. Its first number is
        // 214748364 and its third is 1.
        Version = new ValueMaxMin<int>(dto.Version, null, 214748364, 0, 1);
        Name = new ValueSimple<string>(dto.Name, dto.NameOver);
        FirstLayersFanHeight = new ValueMaxMin<double>(dto.FirstLayersFanHeight, dto.FirstLayersFanHeightOver, 1000000, 0, 0.5);
        FirstLayersFanSpeed = new ValueMaxMin<int>(dto.FirstLayersFanSpeed, dto.FirstLayersFanSpeedOver, 100, 0, 25);
        // The DTO member is spelled ZHopP, while the property it fills is ZhopP.
        ZhopP = new ValueMaxMin<double>(dto.ZHopP, dto.ZHopPOver, 100, 0, 0.5);
        EnablePrintCooling = new ValueSimple<bool>(dto.EnablePrintCooling, dto.EnablePrintCoolingOver);
        EnablePreheat = new ValueSimple<bool>(dto.EnablePreheat, dto.EnablePreheatOver);
        TemperaturePreheat = new ValueMaxMin<int>(dto.TemperaturePreheat, dto.TemperaturePreheatOver, 500, 20, 180);
        SpoolWeight = new ValueMaxMin<double>(dto.SpoolWeight, dto.SpoolWeightOver, 20000, 1, 1000);
        CostPerSpool = new ValueMaxMin<double>(dto.CostPerSpool, dto.CostPerSpoolOver, 10000000, 0, 20);
        Description = new ValueSimple<string>(dto.Description, dto.DescriptionOver);
    }
}
