/*
 * Holds one filament profile as a flat set of settings, each a wrapper object built in a field
 * initializer from a set of Edition flags, a starting value and, for numeric settings, two more
 * numbers. Every setting pairs a private field marked JsonIgnore with a public property that
 * returns the wrapper or swaps in a whole new one. Under Newtonsoft's default contract resolver
 * the public properties carry the JSON, so renaming a property renames its JSON key. No code here
 * checks one setting against another, and none runs in any required order. The settings fall into
 * three tag groups: NEAT|EXT|OPEN, EXT|OPEN, and OPEN alone.
 */
namespace Cyrinia.Aura.Models.Limits
{
    using Newtonsoft.Json;

    /// <summary>
    /// Field initializers run per instance, so each new profile builds its own wrappers, and two
    /// profiles share a wrapper only if a setter hands both the same object.
    /// </summary>
    public class PlasticLimits
    {
        // Edition
        [JsonIgnore] private ValueInfo<Cyrinia.Aura.Models.Enums.Edition> edition = new ValueInfo<Cyrinia.Aura.Models.Enums.Edition>(Enums.Edition.OPEN, Enums.Edition.OPEN);
        /// <summary>
        /// The setter replaces the wrapper itself, so code still holding the old wrapper does not
        /// see later assignments. The edition setting carries the single OPEN flag and starts at
        /// OPEN. Other settings join flags with |, so the enum's values are combined as bits.
        /// </summary>
        public ValueInfo<Cyrinia.Aura.Models.Enums.Edition> Edition { get => edition; set => edition = value; }

        // Name
        [JsonIgnore] private ValueInfo<string> name = new ValueInfo<string>(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, "");
        /// <summary>
        /// Name, PlasticType, Description and Version carry all three flags, the widest tag set in
        /// the class. The string settings start as empty strings.
        /// </summary>
        public ValueInfo<string> Name { get => name; set => name = value; }

        // Plastic type
        [JsonIgnore] private ValueInfo<string> plasticType = new ValueInfo<string>(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, "");
        public ValueInfo<string> PlasticType { get => plasticType; set => plasticType = value; }

        // Manufacturer
        [JsonIgnore] private ValueInfo<string> manufacturer = new ValueInfo<string>(Enums.Edition.OPEN, "");
        /// <summary>
        /// Manufacturer and Color carry OPEN alone, unlike Name and PlasticType above.
        /// </summary>
        public ValueInfo<string> Manufacturer { get => manufacturer; set => manufacturer = value; }

        // Color
        [JsonIgnore] private ValueInfo<string> color = new ValueInfo<string>(Enums.Edition.OPEN, "");
        public ValueInfo<string> Color { get => color; set => color = value; }

        // FilamentDiameter
        [JsonIgnore] private ValueInfoLimit<double> filamentDiameter = new ValueInfoLimit<double>(Enums.Edition.OPEN, 1.75, 0.1, 10.0);
        /// <summary>
        /// In every ValueInfoLimit here, the two trailing arguments run low then high and bracket
        /// the default. For example, 1.75 lies between 0.1 and 10.0. Whether an assigned value is
        /// held to that pair is up to ValueInfoLimit, not this class.
        /// </summary>
        public ValueInfoLimit<double> FilamentDiameter { get => filamentDiameter; set => filamentDiameter = value; }

        // ExtrusionMultiplierP
        [JsonIgnore] private ValueInfoLimit<double> extrusionMultiplierP = new ValueInfoLimit<double>(Enums.Edition.EXT | Enums.Edition.OPEN, 1, 0.1, 10.0);
        /// <summary>
        /// The multiplier is a double that starts at 1 and has the same 0.1 to 10.0 pair as the
        /// diameter.
        /// </summary>
        public ValueInfoLimit<double> ExtrusionMultiplierP { get => extrusionMultiplierP; set => extrusionMultiplierP = value; }

        // TemperaturePrint
        [JsonIgnore] private ValueInfoLimit<int> temperaturePrint = new ValueInfoLimit<int>(Enums.Edition.EXT | Enums.Edition.OPEN, 200, 50, 500);
        /// <summary>
        /// The print temperature starts at 200 and the first-layers temperature at 210. Both use
        /// the 50 to 500 pair, so the first-layer value starts 10 higher.
        /// </summary>
        public ValueInfoLimit<int> TemperaturePrint { get => temperaturePrint; set => temperaturePrint = value; }

        // TemperatureOnFLs
        [JsonIgnore] private ValueInfoLimit<int> temperatureOnFLs = new ValueInfoLimit<int>(Enums.Edition.EXT | Enums.Edition.OPEN, 210, 50, 500);
        public ValueInfoLimit<int> TemperatureOnFLs { get => temperatureOnFLs; set => temperatureOnFLs = value; }

        // TemperatureWait
        [JsonIgnore] private ValueInfoLimit<int> temperatureWait = new ValueInfoLimit<int>(Enums.Edition.EXT | Enums.Edition.OPEN, 150, 20, 500);
        /// <summary>
        /// The wait and preheat temperatures have a lower bound of 20 rather than 50. Their pair
        /// admits a value such as 30, which the print temperatures' pair excludes.
        /// </summary>
        public ValueInfoLimit<int> TemperatureWait { get => temperatureWait; set => temperatureWait = value; }

        // EnablePreheat
        [JsonIgnore] private ValueInfo<bool> enablePreheat = new ValueInfo<bool>(Enums.Edition.EXT | Enums.Edition.OPEN, false);
        /// <summary>
        /// EnablePreheat starts false. Nothing in this class links it to TemperaturePreheat below.
        /// </summary>
        public ValueInfo<bool> EnablePreheat { get => enablePreheat; set => enablePreheat = value; }

        // TemperaturePreheat
        [JsonIgnore] private ValueInfoLimit<int> temperaturePreheat = new ValueInfoLimit<int>(Enums.Edition.EXT | Enums.Edition.OPEN, 180, 20, 500);
        public ValueInfoLimit<int> TemperaturePreheat { get => temperaturePreheat; set => temperaturePreheat = value; }

        // BedTemperature
        [JsonIgnore] private ValueInfoLimit<int> bedTemperature = new ValueInfoLimit<int>(Enums.Edition.EXT | Enums.Edition.OPEN, 40, 20, 500);
        public ValueInfoLimit<int> BedTemperature { get => bedTemperature; set => bedTemperature = value; }

        // ChamberTemperature
        [JsonIgnore] private ValueInfoLimit<int> chamberTemperature = new ValueInfoLimit<int>(Enums.Edition.EXT | Enums.Edition.OPEN, 25, 0, 500);
        /// <summary>
        /// The chamber temperature's lower bound is 0, the lowest of any temperature setting here,
        /// and it starts at 25.
        /// </summary>
        public ValueInfoLimit<int> ChamberTemperature { get => chamberTemperature; set => chamberTemperature = value; }

        // BedTemperatureOnFLs
        [JsonIgnore] private ValueInfoLimit<int> bedTemperatureOnFLs = new ValueInfoLimit<int>(Enums.Edition.EXT | Enums.Edition.OPEN, 40, 20, 500);
        public ValueInfoLimit<int> BedTemperatureOnFLs { get => bedTemperatureOnFLs; set => bedTemperatureOnFLs = value; }

        // FirstLayersHeight
        [JsonIgnore] private ValueInfoLimit<double> firstLayersHeight = new ValueInfoLimit<double>(Enums.Edition.EXT | Enums.Edition.OPEN, 0.5, 0.0, 10000.0);
        /// <summary>
        /// FirstLayersHeight is a double that starts at 0.5. Its lower bound of 0.0 puts zero
        /// inside the pair.
        /// </summary>
        public ValueInfoLimit<double> FirstLayersHeight { get => firstLayersHeight; set => firstLayersHeight = value; }

        // RetractionSpeed
        [JsonIgnore] private ValueInfoLimit<int> retractionSpeed = new ValueInfoLimit<int>(Enums.Edition.EXT | Enums.Edition.OPEN, 10, 1, 1000);
        public ValueInfoLimit<int> RetractionSpeed { get => retractionSpeed; set => retractionSpeed = value; }

        // RetractionLengthOnTravel
        [JsonIgnore] private ValueInfoLimit<double> retractionLengthOnTravel = new ValueInfoLimit<double>(Enums.Edition.EXT | Enums.Edition.OPEN, 4.5, 0, 1000);
        /// <summary>
        /// Retraction lengths are doubles with a 0 to 1000 pair. RetractionSpeed above is an int
        /// with a 1 to 1000 pair, so zero falls inside the length pairs but outside the speed pair.
        /// </summary>
        public ValueInfoLimit<double> RetractionLengthOnTravel { get => retractionLengthOnTravel; set => retractionLengthOnTravel = value; }

        // RetractionLengthOnToolChange
        [JsonIgnore] private ValueInfoLimit<double> retractionLengthOnToolChange = new ValueInfoLimit<double>(Enums.Edition.EXT | Enums.Edition.OPEN, 15, 0, 1000);
        public ValueInfoLimit<double> RetractionLengthOnToolChange { get => retractionLengthOnToolChange; set => retractionLengthOnToolChange = value; }

        // RetractMinimumTravelNoCrossing
        [JsonIgnore] private ValueInfoLimit<double> retractMinimumTravelNoCrossing = new ValueInfoLimit<double>(Enums.Edition.EXT | Enums.Edition.OPEN, 20, 0, 1000);
        /// <summary>
        /// The no-crossing distance starts at 20 and the on-crossing distance at 3, under the same
        /// 0 to 1000 pair.
        /// </summary>
        public ValueInfoLimit<double> RetractMinimumTravelNoCrossing { get => retractMinimumTravelNoCrossing; set => retractMinimumTravelNoCrossing = value; }

        // RetractMinimumTravelOnCrossing
        [JsonIgnore] private ValueInfoLimit<double> retractMinimumTravelOnCrossing = new ValueInfoLimit<double>(Enums.Edition.EXT | Enums.Edition.OPEN, 3, 0, 1000);
        public ValueInfoLimit<double> RetractMinimumTravelOnCrossing { get => retractMinimumTravelOnCrossing; set => retractMinimumTravelOnCrossing = value; }

        // CoastAtEndLength
        [JsonIgnore] private ValueInfoLimit<double> coastAtEndLength = new ValueInfoLimit<double>(Enums.Edition.EXT | Enums.Edition.OPEN, 0.2, 0, 1000);
        public ValueInfoLimit<double> CoastAtEndLength { get => coastAtEndLength; set => coastAtEndLength = value; }

        // WipeNozzleLength
        [JsonIgnore] private ValueInfoLimit<double> wipeNozzleLength = new ValueInfoLimit<double>(Enums.Edition.EXT | Enums.Edition.OPEN, 4, 0, 20);
        /// <summary>
        /// The wipe length's pair of 0 to 20 is far narrower than the 0 to 1000 pair used by the
        /// other lengths.
        /// </summary>
        public ValueInfoLimit<double> WipeNozzleLength { get => wipeNozzleLength; set => wipeNozzleLength = value; }

        // ExtrusionSpeedP
        [JsonIgnore] private ValueInfoLimit<int> extrusionSpeedP = new ValueInfoLimit<int>(Enums.Edition.EXT | Enums.Edition.OPEN, 6, 1, 1000);
        /// <summary>
        /// ExtrusionSpeedP is an int like RetractionSpeed and shares its 1 to 1000 pair, starting
        /// at 6.
        /// </summary>
        public ValueInfoLimit<int> ExtrusionSpeedP { get => extrusionSpeedP; set => extrusionSpeedP = value; }

        // ExtraLengthP
        [JsonIgnore] private ValueInfoLimit<double> extraLengthP = new ValueInfoLimit<double>(Enums.Edition.EXT | Enums.Edition.OPEN, 0, -1000, 1000);
        /// <summary>
        /// ExtraLengthP and ExtraLengthPOnToolChange are the only settings whose lower bound is
        /// negative, with a pair of -1000 to 1000 centred on their default of 0.
        /// </summary>
        public ValueInfoLimit<double> ExtraLengthP { get => extraLengthP; set => extraLengthP = value; }

        // ExtraLengthPOnToolChange
        [JsonIgnore] private ValueInfoLimit<double> extraLengthPOnToolChange = new ValueInfoLimit<double>(Enums.Edition.EXT | Enums.Edition.OPEN, 0, -1000, 1000);
        public ValueInfoLimit<double> ExtraLengthPOnToolChange { get => extraLengthPOnToolChange; set => extraLengthPOnToolChange = value; }

        // ZHopP
        [JsonIgnore] private ValueInfoLimit<double> zHopP = new ValueInfoLimit<double>(Enums.Edition.EXT | Enums.Edition.OPEN, 0.5, 0, 100);
        /// <summary>
        /// The Z hop starts at 0.5 with a 0 to 100 pair.
        /// </summary>
        public ValueInfoLimit<double> ZHopP { get => zHopP; set => zHopP = value; }

        // EnablePrintCooling
        [JsonIgnore] private ValueInfo<bool> enablePrintCooling = new ValueInfo<bool>(Enums.Edition.OPEN, true);
        /// <summary>
        /// EnablePrintCooling carries OPEN alone and starts true. The fan and cooling settings that
        /// follow carry OPEN alone as well.
        /// </summary>
        public ValueInfo<bool> EnablePrintCooling { get => enablePrintCooling; set => enablePrintCooling = value; }

        // FirstLayersFanHeight
        [JsonIgnore] private ValueInfoLimit<double> firstLayersFanHeight = new ValueInfoLimit<double>(Enums.Edition.OPEN, 0.5, 0.0, 1000000.0);
        public ValueInfoLimit<double> FirstLayersFanHeight { get => firstLayersFanHeight; set => firstLayersFanHeight = value; }

        // FirstLayersFanSpeed
        [JsonIgnore] private ValueInfoLimit<int> firstLayersFanSpeed = new ValueInfoLimit<int>(Enums.Edition.OPEN, 25, 0, 100);
        /// <summary>
        /// Fan speeds are ints with a 0 to 100 pair. They start at 25 for the first layers, 50
        /// regular and 100 maximum, so the maximum starts at the top of its pair.
        /// </summary>
        public ValueInfoLimit<int> FirstLayersFanSpeed { get => firstLayersFanSpeed; set => firstLayersFanSpeed = value; }

        // RegularFanSpeed
        [JsonIgnore] private ValueInfoLimit<int> regularFanSpeed = new ValueInfoLimit<int>(Enums.Edition.OPEN, 50, 0, 100);
        public ValueInfoLimit<int> RegularFanSpeed { get => regularFanSpeed; set => regularFanSpeed = value; }

        // MaximumFanSpeed
        [JsonIgnore] private ValueInfoLimit<int> maximumFanSpeed = new ValueInfoLimit<int>(Enums.Edition.OPEN, 100, 0, 100);
        public ValueInfoLimit<int> MaximumFanSpeed { get => maximumFanSpeed; set => maximumFanSpeed = value; }

        // LayerTimeForMaxCooling
        [JsonIgnore] private ValueInfoLimit<int> layerTimeForMaxCooling = new ValueInfoLimit<int>(Enums.Edition.OPEN, 50, 0, 1000000);
        /// <summary>
        /// The layer time starts at 50 with a 0 to 1000000 pair, and it is an int where the fan
        /// height above is a double.
        /// </summary>
        public ValueInfoLimit<int> LayerTimeForMaxCooling { get => layerTimeForMaxCooling; set => layerTimeForMaxCooling = value; }

        // Density
        [JsonIgnore] private ValueInfoLimit<double> density = new ValueInfoLimit<double>(Enums.Edition.OPEN, 1.23, 0.1, 10);
        /// <summary>
        /// Density is a double that starts at 1.23, inside its 0.1 to 10 pair.
        /// </summary>
        public ValueInfoLimit<double> Density { get => density; set => density = value; }

        // CostPerSpool
        [JsonIgnore] private ValueInfoLimit<double> costPerSpool = new ValueInfoLimit<double>(Enums.Edition.OPEN, 20, 0, 10000000);
        /// <summary>
        /// The cost starts at 20 and may go down to 0.
        /// </summary>
        public ValueInfoLimit<double> CostPerSpool { get => costPerSpool; set => costPerSpool = value; }

        // SpoolWeight
        [JsonIgnore] private ValueInfoLimit<double> spoolWeight = new ValueInfoLimit<double>(Enums.Edition.OPEN, 1000, 1, 20000);
        /// <summary>
        /// The spool weight's lower bound is 1 rather than 0, so the pair excludes a zero weight.
        /// It starts at 1000 within 1 to 20000.
        /// </summary>
        public ValueInfoLimit<double> SpoolWeight { get => spoolWeight; set => spoolWeight = value; }

        // Description
        [JsonIgnore] private ValueInfo<string> description = new ValueInfo<string>(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, "");
        /// <summary>
        /// Description carries all three flags and starts empty, like Name.
        /// </summary>
        public ValueInfo<string> Description { get => description; set => description = value; }

        // Version
        [JsonIgnore] private ValueInfoLimit<int> version = new ValueInfoLimit<int>(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, 1, 0, 214748364);
        /// <summary>
        /// Version is an int that starts at 1 with a lower bound of 0. It carries all three flags,
        /// like Name and Description.
        /// </summary>
        public ValueInfoLimit<int> Version { get => version; set => version = value; }
    }
}
