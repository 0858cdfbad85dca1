/*
 * Flattens a Composite into one set of effective values. For each setting, the public constructor
 * takes the matching ...Over value when it is non-null and otherwise the base value, and stores
 * the result in a get-only property. The properties have no setters, so the values stay fixed for
 * the instance's lifetime. A protected parameterless constructor, which only derived types can
 * call, leaves every property at its default. Those derived types can change results only through
 * the virtual members, such as ChamberTemperature, FirstLayersHeight, RegularFanSpeed,
 * RetractionSpeed and PrimingLineHeight.
 */
namespace Cyrinia.Aura.Models.Entities.Total;

public class CompositeTotal
{
    public string Name { get; }

    public string FiberName { get; }

    public string FiberType { get; }

    public string FiberManufacturer { get; }

    public string PlasticName { get; }

    public string PlasticType { get; }

    public string PlasticManufacturer { get; }

    public string Color { get; }

    public double FiberDiameter { get; }

    public double PlasticDiameter { get; }

    public double ExtrusionMultiplierP { get; }

    public int TemperaturePrint { get; }

    public bool EnablePreheat { get; }

    public int TemperaturePreheat { get; }

    public int BedTemperature { get; }

    /// <summary>
    /// Virtual, so a derived type can return its own value in place of the one the constructor
    /// stored; the same holds for the other virtual properties of this class.
    /// </summary>
    public virtual int ChamberTemperature { get; }

    public int TemperatureWait { get; }

    public virtual double FirstLayersHeight { get; }

    public virtual int TemperatureOnFLs { get; }

    public virtual int BedTemperatureOnFLs { get; }

    public bool EnablePrintCooling { get; }

    public virtual int RegularFanSpeed { get; }

    public double FirstLayersFanHeight { get; }

    public int FirstLayersFanSpeed { get; }

    public virtual double RetractionLengthOnTravel { get; }

    public double RetractionLengthOnToolChange { get; }

    public int ExtrusionSpeedP { get; }

    public double ExtraLengthP { get; }

    public double ExtraLengthPOnToolChange { get; }

    public virtual int RetractionSpeed { get; }

    public int ExtrusionSpeedF { get; }

    public double ZHopF { get; }

    public double ZHopFPauseAdhesion { get; }

    public double FinishIroningDistance { get; }

    public double LinearDensity { get; }

    public double CostPerSpool { get; }

    public double FiberSpoolLength { get; }

    public virtual double PrimingLineHeight { get; }

    public double PlasticDensity { get; }

    public double PlasticCostPerSpool { get; }

    public double PlasticSpoolWeight { get; }

    /// <summary>
    /// Assigns nothing, so strings stay null, numbers 0 and flags false unless a derived type
    /// overrides a virtual property, because get-only auto-properties can be assigned only in this
    /// class's own constructors.
    /// </summary>
    protected CompositeTotal()
    {
    }
    /// <summary>
    /// Throws NullReferenceException at the first property read if composite is null. Each line
    /// uses ??, which tests only for null, so an override of 0 or false still wins over the base
    /// value.
    /// </summary>
    public CompositeTotal(Composite composite)
    {
        // Both sides are strings, so if the override and the base value are both null the property
        // ends up null.
        this.Name = composite.NameOver ?? composite.Name;
        this.FiberName = composite.FiberNameOver ?? composite.FiberName;
        this.FiberType = composite.FiberTypeOver ?? composite.FiberType;
        this.FiberManufacturer = composite.FiberManufacturerOver ?? composite.FiberManufacturer;
        this.PlasticName = composite.PlasticNameOver ?? composite.PlasticName;
        this.PlasticType = composite.PlasticTypeOver ?? composite.PlasticType;
        this.PlasticManufacturer = composite.PlasticManufacturerOver ?? composite.PlasticManufacturer;
        this.Color = composite.ColorOver ?? composite.Color;
        // Example: FiberDiameterOver null and FiberDiameter 0.35 gives 0.35; FiberDiameterOver 0.4
        // gives 0.4 whatever the base holds.
        this.FiberDiameter = composite.FiberDiameterOver ?? composite.FiberDiameter;
        this.PlasticDiameter = composite.PlasticDiameterOver ?? composite.PlasticDiameter;
        this.ExtrusionMultiplierP = composite.ExtrusionMultiplierPOver ?? composite.ExtrusionMultiplierP;
        this.TemperaturePrint = composite.TemperaturePrintOver ?? composite.TemperaturePrint;
        // An EnablePreheatOver of false is non-null and therefore replaces a base value of true;
        // only a null override falls through to the base.
        this.EnablePreheat = composite.EnablePreheatOver ?? composite.EnablePreheat;
        this.TemperaturePreheat = composite.TemperaturePreheatOver ?? composite.TemperaturePreheat;
        this.BedTemperature = composite.BedTemperatureOver ?? composite.BedTemperature;
        // This assigns the backing field of a virtual property, so a derived class that overrides
        // ChamberTemperature hides the value stored here even when it calls this constructor.
        this.ChamberTemperature = composite.ChamberTemperatureOver ?? composite.ChamberTemperature;
        this.TemperatureWait = composite.TemperatureWaitOver ?? composite.TemperatureWait;
        this.FirstLayersHeight = composite.FirstLayersHeightOver ?? composite.FirstLayersHeight;
        this.TemperatureOnFLs = composite.TemperatureOnFLsOver ?? composite.TemperatureOnFLs;
        this.BedTemperatureOnFLs = composite.BedTemperatureOnFLsOver ?? composite.BedTemperatureOnFLs;
        this.EnablePrintCooling = composite.EnablePrintCoolingOver ?? composite.EnablePrintCooling;
        this.RegularFanSpeed = composite.RegularFanSpeedOver ?? composite.RegularFanSpeed;
        this.FirstLayersFanHeight = composite.FirstLayersFanHeightOver ?? composite.FirstLayersFanHeight;
        this.FirstLayersFanSpeed = composite.FirstLayersFanSpeedOver ?? composite.FirstLayersFanSpeed;
        this.RetractionLengthOnTravel = composite.RetractionLengthOnTravelOver ?? composite.RetractionLengthOnTravel;
        this.RetractionLengthOnToolChange = composite.RetractionLengthOnToolChangeOver ?? composite.RetractionLengthOnToolChange;
        this.ExtrusionSpeedP = composite.ExtrusionSpeedPOver ?? composite.ExtrusionSpeedP;
        this.ExtraLengthP = composite.ExtraLengthPOver ?? composite.ExtraLengthP;
        this.ExtraLengthPOnToolChange = composite.ExtraLengthPOnToolChangeOver ?? composite.ExtraLengthPOnToolChange;
        this.RetractionSpeed = composite.RetractionSpeedOver ?? composite.RetractionSpeed;
        this.ExtrusionSpeedF = composite.ExtrusionSpeedFOver ?? composite.ExtrusionSpeedF;
        this.ZHopF = composite.ZHopFOver ?? composite.ZHopF;
        this.ZHopFPauseAdhesion = composite.ZHopFPauseAdhesionOver ?? composite.ZHopFPauseAdhesion;
        this.FinishIroningDistance = composite.FinishIroningDistanceOver ?? composite.FinishIroningDistance;
        this.LinearDensity = composite.LinearDensityOver ?? composite.LinearDensity;
        this.CostPerSpool = composite.CostPerSpoolOver ?? composite.CostPerSpool;
        this.FiberSpoolLength = composite.FiberSpoolLengthOver ?? composite.FiberSpoolLength;
        this.PrimingLineHeight = composite.PrimingLineHeightOver ?? composite.PrimingLineHeight;
        this.PlasticDensity = composite.PlasticDensityOver ?? composite.PlasticDensity;
        this.PlasticCostPerSpool = composite.PlasticCostPerSpoolOver ?? composite.PlasticCostPerSpool;
        this.PlasticSpoolWeight = composite.PlasticSpoolWeightOver ?? composite.PlasticSpoolWeight;
    }
}
