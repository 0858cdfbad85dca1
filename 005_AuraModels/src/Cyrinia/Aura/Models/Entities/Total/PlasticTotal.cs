/*
 * Builds one resolved view of a Plastic by taking, for each setting, the override value when it is
 * non-null and the base value otherwise. The public constructor does all the work, reading each
 * override and base pair once. The get-only properties then keep the chosen values for the life of
 * the object. Value-type settings are stored as values, so a later change to the source Plastic is
 * not seen here, and a new PlasticTotal has to be built to pick it up.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cyrinia.Aura.Models.Entities.Total
{
    /// <summary>
    /// Every property is get-only with no setter, so this class sets them only in its constructors.
    /// </summary>
    public class PlasticTotal : IMaterial
    {
        public PlasticTotal(Plastic plastic)
        {
            // A null plastic throws NullReferenceException on this first read, before any property
            // is set. Only a null override falls through to the base value, and any set override
            // is taken, even one equal to the base.
            Name = plastic.NameOver ?? plastic.Name;
            PlasticType = plastic.PlasticTypeOver ?? plastic.PlasticType;
            Manufacturer = plastic.ManufacturerOver ?? plastic.Manufacturer;
            Color = plastic.ColorOver ?? plastic.Color;
            FilamentDiameter = plastic.FilamentDiameterOver ?? plastic.FilamentDiameter;
            ExtrusionMultiplier = plastic.ExtrusionMultiplierPOver ?? plastic.ExtrusionMultiplierP;
            // Example: TemperaturePrintOver 215 with TemperaturePrint 200 gives 215, and a null
            // TemperaturePrintOver gives 200.
            TemperaturePrint = plastic.TemperaturePrintOver ?? plastic.TemperaturePrint;
            TemperatureOnFLs = plastic.TemperatureOnFLsOver ?? plastic.TemperatureOnFLs;
            TemperatureWait = plastic.TemperatureWaitOver ?? plastic.TemperatureWait;
            // For flags a false override is non-null, so it turns off a base value of true instead
            // of falling back to it.
            EnablePreheat = plastic.EnablePreheatOver ?? plastic.EnablePreheat;
            TemperaturePreheat = plastic.TemperaturePreheatOver ?? plastic.TemperaturePreheat;
            BedTemperature = plastic.BedTemperatureOver ?? plastic.BedTemperature;
            ChamberTemperature = plastic.ChamberTemperatureOver ?? plastic.ChamberTemperature;
            BedTemperatureOnFLs = plastic.BedTemperatureOnFLsOver ?? plastic.BedTemperatureOnFLs;
            FirstLayersHeight = plastic.FirstLayersHeightOver ?? plastic.FirstLayersHeight;
            RetractionSpeed = plastic.RetractionSpeedOver ?? plastic.RetractionSpeed;
            RetractionLengthOnTravel = plastic.RetractionLengthOnTravelOver ?? plastic.RetractionLengthOnTravel;
            RetractionLengthOnToolChange = plastic.RetractionLengthOnToolChangeOver ?? plastic.RetractionLengthOnToolChange;
            RetractMinimumTravelNoCrossing = plastic.RetractMinimumTravelNoCrossingOver ?? plastic.RetractMinimumTravelNoCrossing;
            RetractMinimumTravelOnCrossing = plastic.RetractMinimumTravelOnCrossingOver ?? plastic.RetractMinimumTravelOnCrossing;
            CoastAtEndLength = plastic.CoastAtEndLengthOver ?? plastic.CoastAtEndLength;
            WipeNozzleLength = plastic.WipeNozzleLengthOver ?? plastic.WipeNozzleLength;
            ExtrusionSpeedP = plastic.ExtrusionSpeedPOver ?? plastic.ExtrusionSpeedP;
            ExtraLengthP = plastic.ExtraLengthPOver ?? plastic.ExtraLengthP;
            ExtraLengthPOnToolChange = plastic.ExtraLengthPOnToolChangeOver ?? plastic.ExtraLengthPOnToolChange;
            ZHopP = plastic.ZhopPOver ?? plastic.ZhopP;
            EnablePrintCooling = plastic.EnablePrintCoolingOver ?? plastic.EnablePrintCooling;
            FirstLayersFanHeight = plastic.FirstLayersFanHeightOver ?? plastic.FirstLayersFanHeight;
            FirstLayersFanSpeed = plastic.FirstLayersFanSpeedOver ?? plastic.FirstLayersFanSpeed;
            RegularFanSpeed = plastic.RegularFanSpeedOver ?? plastic.RegularFanSpeed;
            MaximumFanSpeed = plastic.MaximumFanSpeedOver ?? plastic.MaximumFanSpeed;
            LayerTimeForMaxCooling = plastic.LayerTimeForMaxCoolingOver ?? plastic.LayerTimeForMaxCooling;
            Density = plastic.DensityOver ?? plastic.Density;
            CostPerSpool = plastic.CostPerSpoolOver ?? plastic.CostPerSpool;
            SpoolWeight = plastic.SpoolWeightOver ?? plastic.SpoolWeight;
        }
        
        /// <summary>
        /// Reachable only from derived types. It assigns nothing, so every property keeps its
        /// default (null, 0, 0.0 or false) unless a derived type overrides one of the virtual
        /// properties.
        /// </summary>
        protected PlasticTotal() { }

        #region IMaterial
        /// <summary>
        /// Callers see only the resolved value and cannot tell whether it came from the override or
        /// the base.
        /// </summary>
        public string Name { get; }
        public string PlasticType { get; }
        public string Manufacturer { get; }
        public string Color { get; }
        public double FilamentDiameter { get; }
        public double ExtrusionMultiplier { get; }
        public int TemperaturePrint { get; }
        /// <summary>
        /// The constructor writes this get-only auto-property's backing field directly. A derived
        /// type that overrides the getter therefore replaces the value chosen above rather than
        /// reading it.
        /// </summary>
        public virtual int TemperatureOnFLs { get; }
        public virtual int TemperatureWait { get; }
        public bool EnablePreheat { get; }
        public int TemperaturePreheat { get; }
        public int BedTemperature { get; }
        public virtual int ChamberTemperature { get; }
        public virtual int BedTemperatureOnFLs { get; }
        public virtual double FirstLayersHeight { get; }
        public virtual int RetractionSpeed { get; }
        public double RetractionLengthOnTravel { get; }
        public virtual double RetractionLengthOnToolChange { get; }
        public double RetractMinimumTravelNoCrossing { get; }
        public double RetractMinimumTravelOnCrossing { get; }
        public virtual double CoastAtEndLength { get; }
        public virtual double WipeNozzleLength { get; }
        public int ExtrusionSpeedP { get; }
        public double ExtraLengthP { get; }
        public double ExtraLengthPOnToolChange { get; }
        public virtual double ZHopP { get; }
        public bool EnablePrintCooling { get; }
        public virtual double FirstLayersFanHeight { get; }
        public virtual int FirstLayersFanSpeed { get; }
        public virtual int RegularFanSpeed { get; }
        public virtual int MaximumFanSpeed { get; }
        public virtual int LayerTimeForMaxCooling { get; }
        public double Density { get; }
        public double CostPerSpool { get; }
        /// <summary>
        /// Density, CostPerSpool and SpoolWeight are not virtual, so an instance built through the
        /// protected constructor reads them as 0.
        /// </summary>
        public double SpoolWeight { get; }
        #endregion IMaterial
    }
}
