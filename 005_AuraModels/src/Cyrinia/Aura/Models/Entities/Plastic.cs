/*
 * Holds one filament material's settings as pairs: a working value plus a nullable companion whose
 * name ends in "Over" and carries a modification to it. Changes are written into the companions;
 * FixChanges copies every companion that holds something into its working value and then calls
 * ResetChanges, which sets all companions to null, so afterwards no modification is pending.
 * Create makes a new instance with a fresh Guid and working values taken from PlasticLimits
 * defaults, leaving every companion null. The long public constructor instead takes every value,
 * companions included, exactly as passed. Id, Edition and IsBelmetoApproved can be assigned only
 * while an instance is being built inside this class, and OverPropertyNames names the companions
 * for code that handles them by name.
 */
using Cyrinia.Aura.Models.Enums;
using Cyrinia.Aura.Models.Limits;
using System;
using System.Collections.Generic;

namespace Cyrinia.Aura.Models.Entities
{
    /// <summary>
    /// The Plastic was intended to store the filament prerequisites and to some extent the temperature to print.
    /// It was decided also to store the retraction data in the plastic for the sake of implementation simplicity.
    /// </summary>
    public class Plastic : ISetting, IMaterial
    {
        #region Iso

        /// <summary>
        /// The identity lives in a readonly field and Id has no setter, so only constructors can
        /// assign it. The protected constructor leaves it at the type's default, the full
        /// constructor takes it as an argument, and Create passes Guid.NewGuid through the private
        /// constructor.
        /// </summary>
        private readonly Guid id = default;
        /// <summary>
        /// The getter only reads the readonly field. The property is virtual like the rest, so a
        /// derived type could override the getter, but the field itself cannot change after
        /// construction.
        /// </summary>
        public virtual Guid Id => id;

        /// <summary>
        /// The initialiser makes an instance from the protected constructor, which assigns nothing,
        /// still report Edition.Original. The private init accessor limits later assignment to
        /// constructors and object initializers inside Plastic, as used by the full constructor and
        /// by Create.
        /// </summary>
        private readonly Edition edition = Edition.Original;
        /// <summary>
        /// Determines if the setting belongs to the original or mod's edition.
        /// </summary>
        public Edition Edition { get => edition; private init => edition = value; }

        /// <summary>
        /// Starts as false and, like Edition, can be changed only during construction inside this
        /// class. It has no Over companion, so neither FixChanges nor ResetChanges ever reads or
        /// writes it.
        /// </summary>
        private readonly bool isBelmetoApproved = false;
        public virtual bool IsBelmetoApproved { get => isBelmetoApproved; private init => isBelmetoApproved = value; }

        #endregion

        #region Base parameters

        /// <summary>
        /// The version is incremented on every change of the setting.
        /// The original version have the positive values whereas the modded - the negative.
        /// </summary>
        private int version;
        /// <summary>
        /// The setter stores any value as given, with no range or sign check. Nothing in this class
        /// increments it, and FixChanges and ResetChanges leave it unchanged. It has no companion
        /// and is absent from OverPropertyNames.
        /// </summary>
        public virtual int Version { get => version; set => version = value; }

        private string name;
        /// <summary>
        /// Working value read by the rest of the program; from here on every working value is
        /// declared directly before its Over companion, and FixChanges, ResetChanges and
        /// OverPropertyNames follow that same order.
        /// </summary>
        public virtual string Name { get => name; set => name = value; }

        /// <summary>
        /// A null companion means "no modification". Any non-null string replaces Name when
        /// FixChanges runs, even one of zero length, because only null is skipped. PlasticTypeOver,
        /// ManufacturerOver, ColorOver and DescriptionOver follow the same rule.
        /// </summary>
        private string nameOver;
        public virtual string NameOver { get => nameOver; set => nameOver = value; }

        private string plasticType;
        public virtual string PlasticType { get => plasticType; set => plasticType = value; }

        private string plasticTypeOver;
        public virtual string PlasticTypeOver { get => plasticTypeOver; set => plasticTypeOver = value; }

        private string manufacturer;
        public virtual string Manufacturer { get => manufacturer; set => manufacturer = value; }

        private string manufacturerOver;
        public virtual string ManufacturerOver { get => manufacturerOver; set => manufacturerOver = value; }

        private string color;
        public virtual string Color { get => color; set => color = value; }

        private string colorOver;
        public virtual string ColorOver { get => colorOver; set => colorOver = value; }

        private double filamentDiameter;
        public virtual double FilamentDiameter { get => filamentDiameter; set => filamentDiameter = value; }

        /// <summary>
        /// Value-typed companions are nullable so that "no modification" (null) can be told apart
        /// from a real one. Example: FilamentDiameter 2.85 with FilamentDiameterOver 1.75 ends as
        /// 1.75 after FixChanges, and the companion becomes null. With FilamentDiameterOver null,
        /// 2.85 stays.
        /// </summary>
        private double? filamentDiameterOver;
        public virtual double? FilamentDiameterOver { get => filamentDiameterOver; set => filamentDiameterOver = value; }

        private double extrusionMultiplierP;
        public virtual double ExtrusionMultiplierP { get => extrusionMultiplierP; set => extrusionMultiplierP = value; }

        private double? extrusionMultiplierPOver;
        public virtual double? ExtrusionMultiplierPOver { get => extrusionMultiplierPOver; set => extrusionMultiplierPOver = value; }

        private int temperaturePrint;
        public virtual int TemperaturePrint { get => temperaturePrint; set => temperaturePrint = value; }

        private int? temperaturePrintOver;
        /// <summary>
        /// A companion holding 0 is a real modification, not "unset": TemperaturePrint 210 with
        /// TemperaturePrintOver 0 becomes 0 after FixChanges, because the check is HasValue and not
        /// a comparison with zero.
        /// </summary>
        public virtual int? TemperaturePrintOver { get => temperaturePrintOver; set => temperaturePrintOver = value; }

        private int temperatureOnFLs;
        public virtual int TemperatureOnFLs { get => temperatureOnFLs; set => temperatureOnFLs = value; }

        private int? temperatureOnFLsOver;
        public virtual int? TemperatureOnFLsOver { get => temperatureOnFLsOver; set => temperatureOnFLsOver = value; }

        private int temperatureWait;
        public virtual int TemperatureWait { get => temperatureWait; set => temperatureWait = value; }

        private int? temperatureWaitOver;
        public virtual int? TemperatureWaitOver { get => temperatureWaitOver; set => temperatureWaitOver = value; }

        private bool enablePreheat;
        public virtual bool EnablePreheat { get => enablePreheat; set => enablePreheat = value; }

        /// <summary>
        /// Three-state flag: null leaves EnablePreheat as it is, while false is an actual
        /// modification that turns EnablePreheat off when FixChanges runs, and true turns it on.
        /// </summary>
        private bool? enablePreheatOver;
        public virtual bool? EnablePreheatOver { get => enablePreheatOver; set => enablePreheatOver = value; }

        private int temperaturePreheat;
        public virtual int TemperaturePreheat { get => temperaturePreheat; set => temperaturePreheat = value; }

        private int? temperaturePreheatOver;
        public virtual int? TemperaturePreheatOver { get => temperaturePreheatOver; set => temperaturePreheatOver = value; }

        private int bedTemperature;
        public virtual int BedTemperature { get => bedTemperature; set => bedTemperature = value; }

        private int? bedTemperatureOver;
        public virtual int? BedTemperatureOver { get => bedTemperatureOver; set => bedTemperatureOver = value; }

        private int chamberTemperature;
        public virtual int ChamberTemperature { get => chamberTemperature; set => chamberTemperature = value; }

        private int? chamberTemperatureOver;
        public virtual int? ChamberTemperatureOver { get => chamberTemperatureOver; set => chamberTemperatureOver = value; }

        private int bedTemperatureOnFLs;
        public virtual int BedTemperatureOnFLs { get => bedTemperatureOnFLs; set => bedTemperatureOnFLs = value; }

        private int? bedTemperatureOnFLsOver;
        public virtual int? BedTemperatureOnFLsOver { get => bedTemperatureOnFLsOver; set => bedTemperatureOnFLsOver = value; }

        private double firstLayersHeight;
        public virtual double FirstLayersHeight { get => firstLayersHeight; set => firstLayersHeight = value; }

        private double? firstLayersHeightOver;
        public virtual double? FirstLayersHeightOver { get => firstLayersHeightOver; set => firstLayersHeightOver = value; }

        private int retractionSpeed;
        public virtual int RetractionSpeed { get => retractionSpeed; set => retractionSpeed = value; }

        private int? retractionSpeedOver;
        public virtual int? RetractionSpeedOver { get => retractionSpeedOver; set => retractionSpeedOver = value; }

        private double retractionLengthOnTravel;
        public virtual double RetractionLengthOnTravel { get => retractionLengthOnTravel; set => retractionLengthOnTravel = value; }

        private double? retractionLengthOnTravelOver;
        public virtual double? RetractionLengthOnTravelOver { get => retractionLengthOnTravelOver; set => retractionLengthOnTravelOver = value; }

        private double retractionLengthOnToolChange;
        public virtual double RetractionLengthOnToolChange { get => retractionLengthOnToolChange; set => retractionLengthOnToolChange = value; }

        private double? retractionLengthOnToolChangeOver;
        public virtual double? RetractionLengthOnToolChangeOver { get => retractionLengthOnToolChangeOver; set => retractionLengthOnToolChangeOver = value; }

        private double retractMinimumTravelNoCrossing;
        public virtual double RetractMinimumTravelNoCrossing { get => retractMinimumTravelNoCrossing; set => retractMinimumTravelNoCrossing = value; }

        private double? retractMinimumTravelNoCrossingOver;
        public virtual double? RetractMinimumTravelNoCrossingOver { get => retractMinimumTravelNoCrossingOver; set => retractMinimumTravelNoCrossingOver = value; }

        private double retractMinimumTravelOnCrossing;
        public virtual double RetractMinimumTravelOnCrossing { get => retractMinimumTravelOnCrossing; set => retractMinimumTravelOnCrossing = value; }

        private double? retractMinimumTravelOnCrossingOver;
        public virtual double? RetractMinimumTravelOnCrossingOver { get => retractMinimumTravelOnCrossingOver; set => retractMinimumTravelOnCrossingOver = value; }

        private double coastAtEndLength;
        public virtual double CoastAtEndLength { get => coastAtEndLength; set => coastAtEndLength = value; }

        private double? coastAtEndLengthOver;
        public virtual double? CoastAtEndLengthOver { get => coastAtEndLengthOver; set => coastAtEndLengthOver = value; }

        private double wipeNozzleLength;
        public virtual double WipeNozzleLength { get => wipeNozzleLength; set => wipeNozzleLength = value; }

        private double? wipeNozzleLengthOver;
        public virtual double? WipeNozzleLengthOver { get => wipeNozzleLengthOver; set => wipeNozzleLengthOver = value; }

        private int extrusionSpeedP;
        public virtual int ExtrusionSpeedP { get => extrusionSpeedP; set => extrusionSpeedP = value; }

        private int? extrusionSpeedPOver;
        public virtual int? ExtrusionSpeedPOver { get => extrusionSpeedPOver; set => extrusionSpeedPOver = value; }

        private double extraLengthP;
        public virtual double ExtraLengthP { get => extraLengthP; set => extraLengthP = value; }

        private double? extraLengthPOver;
        public virtual double? ExtraLengthPOver { get => extraLengthPOver; set => extraLengthPOver = value; }

        private double extraLengthPOnToolChange;
        public virtual double ExtraLengthPOnToolChange { get => extraLengthPOnToolChange; set => extraLengthPOnToolChange = value; }

        private double? extraLengthPOnToolChangeOver;
        public virtual double? ExtraLengthPOnToolChangeOver { get => extraLengthPOnToolChangeOver; set => extraLengthPOnToolChangeOver = value; }

        private double zhopP;
        public virtual double ZhopP { get => zhopP; set => zhopP = value; }

        private double? zhopPOver;
        public virtual double? ZhopPOver { get => zhopPOver; set => zhopPOver = value; }

        private bool enablePrintCooling;
        public virtual bool EnablePrintCooling { get => enablePrintCooling; set => enablePrintCooling = value; }

        private bool? enablePrintCoolingOver;
        /// <summary>
        /// Same three-state rule as EnablePreheatOver: only null means "leave EnablePrintCooling
        /// unchanged", and an explicit false is applied.
        /// </summary>
        public virtual bool? EnablePrintCoolingOver { get => enablePrintCoolingOver; set => enablePrintCoolingOver = value; }

        private double firstLayersFanHeight;
        public virtual double FirstLayersFanHeight { get => firstLayersFanHeight; set => firstLayersFanHeight = value; }

        private double? firstLayersFanHeightOver;
        public virtual double? FirstLayersFanHeightOver { get => firstLayersFanHeightOver; set => firstLayersFanHeightOver = value; }

        private int firstLayersFanSpeed;
        public virtual int FirstLayersFanSpeed { get => firstLayersFanSpeed; set => firstLayersFanSpeed = value; }

        private int? firstLayersFanSpeedOver;
        public virtual int? FirstLayersFanSpeedOver { get => firstLayersFanSpeedOver; set => firstLayersFanSpeedOver = value; }

        private int regularFanSpeed;
        public virtual int RegularFanSpeed { get => regularFanSpeed; set => regularFanSpeed = value; }

        private int? regularFanSpeedOver;
        public virtual int? RegularFanSpeedOver { get => regularFanSpeedOver; set => regularFanSpeedOver = value; }

        private int maximumFanSpeed;
        public virtual int MaximumFanSpeed { get => maximumFanSpeed; set => maximumFanSpeed = value; }

        private int? maximumFanSpeedOver;
        public virtual int? MaximumFanSpeedOver { get => maximumFanSpeedOver; set => maximumFanSpeedOver = value; }

        private int layerTimeForMaxCooling;
        public virtual int LayerTimeForMaxCooling { get => layerTimeForMaxCooling; set => layerTimeForMaxCooling = value; }

        private int? layerTimeForMaxCoolingOver;
        public virtual int? LayerTimeForMaxCoolingOver { get => layerTimeForMaxCoolingOver; set => layerTimeForMaxCoolingOver = value; }

        private double density;
        public virtual double Density { get => density; set => density = value; }

        private double? densityOver;
        public virtual double? DensityOver { get => densityOver; set => densityOver = value; }

        private double costPerSpool;
        public virtual double CostPerSpool { get => costPerSpool; set => costPerSpool = value; }

        private double? costPerSpoolOver;
        public virtual double? CostPerSpoolOver { get => costPerSpoolOver; set => costPerSpoolOver = value; }

        private double spoolWeight;
        public virtual double SpoolWeight { get => spoolWeight; set => spoolWeight = value; }

        private double? spoolWeightOver;
        public virtual double? SpoolWeightOver { get => spoolWeightOver; set => spoolWeightOver = value; }

        private string description;
        public virtual string Description { get => description; set => description = value; }

        private string descriptionOver;
        /// <summary>
        /// Last companion in the class; like the other string companions it is tested against null,
        /// and it is the final entry in FixChanges, ResetChanges and OverPropertyNames.
        /// </summary>
        public virtual string DescriptionOver { get => descriptionOver; set => descriptionOver = value; }

        #endregion

        #region Ctors

        /// <summary>
        /// Protected and parameterless, so outside code cannot call it while derived types can.
        /// Every field keeps its initialiser or type default: Id at its default, Edition Original,
        /// IsBelmetoApproved false, strings null and every companion null.
        /// </summary>
        protected Plastic() { }

        /// <summary>
        /// Assigns only the identity and is used by Create. Id has no setter, so the Guid cannot
        /// come from an object initializer the way Edition and IsBelmetoApproved can.
        /// </summary>
        private Plastic(Guid id)
        {
            this.id = id;
        }

        /// <summary>
        /// Builds an instance from a complete set of values, working values and companions alike,
        /// and copies each argument as given with no check against PlasticLimits. Passing non-null
        /// companions produces an object that already carries modifications, which a later
        /// FixChanges would apply.
        /// </summary>
        public Plastic(Guid id, Edition edition, bool isBelmetoApproved, int version, string name, string nameOver, string plasticType, string plasticTypeOver, string manufacturer, string manufacturerOver, string color, string colorOver, double filamentDiameter, double? filamentDiameterOver, double extrusionMultiplierP, double? extrusionMultiplierPOver, int temperaturePrint, int? temperaturePrintOver, int temperatureOnFLs, int? temperatureOnFLsOver, int temperatureWait, int? temperatureWaitOver, bool enablePreheat, bool? enablePreheatOver, int temperaturePreheat, int? temperaturePreheatOver, int bedTemperature, int? bedTemperatureOver, int chamberTemperature, int? chamberTemperatureOver, int bedTemperatureOnFLs, int? bedTemperatureOnFLsOver, double firstLayersHeight, double? firstLayersHeightOver, int retractionSpeed, int? retractionSpeedOver, double retractionLengthOnTravel, double? retractionLengthOnTravelOver, double retractionLengthOnToolChange, double? retractionLengthOnToolChangeOver, double retractMinimumTravelNoCrossing, double? retractMinimumTravelNoCrossingOver, double retractMinimumTravelOnCrossing, double? retractMinimumTravelOnCrossingOver, double coastAtEndLength, double? coastAtEndLengthOver, double wipeNozzleLength, double? wipeNozzleLengthOver, int extrusionSpeedP, int? extrusionSpeedPOver, double extraLengthP, double? extraLengthPOver, double extraLengthPOnToolChange, double? extraLengthPOnToolChangeOver, double zhopP, double? zhopPOver, bool enablePrintCooling, bool? enablePrintCoolingOver, double firstLayersFanHeight, double? firstLayersFanHeightOver, int firstLayersFanSpeed, int? firstLayersFanSpeedOver, int regularFanSpeed, int? regularFanSpeedOver, int maximumFanSpeed, int? maximumFanSpeedOver, int layerTimeForMaxCooling, int? layerTimeForMaxCoolingOver, double density, double? densityOver, double costPerSpool, double? costPerSpoolOver, double spoolWeight, double? spoolWeightOver, string description, string descriptionOver)
        {
            // The identity is written to the field because Id is get-only. Every other argument
            // goes through its property.
            this.id = id;

            // A constructor may call the private init accessors, which is why these two can be
            // assigned here but not by ordinary code after construction.
            Edition = edition;
            IsBelmetoApproved = isBelmetoApproved;

            // Assignments follow declaration order, each working value followed by its companion.
            // A new setting therefore needs a parameter pair and a matching line pair here.
            Version = version;
            Name = name;
            NameOver = nameOver;
            PlasticType = plasticType;
            PlasticTypeOver = plasticTypeOver;
            Manufacturer = manufacturer;
            ManufacturerOver = manufacturerOver;
            Color = color;
            ColorOver = colorOver;
            FilamentDiameter = filamentDiameter;
            FilamentDiameterOver = filamentDiameterOver;
            ExtrusionMultiplierP = extrusionMultiplierP;
            ExtrusionMultiplierPOver = extrusionMultiplierPOver;
            TemperaturePrint = temperaturePrint;
            TemperaturePrintOver = temperaturePrintOver;
            TemperatureOnFLs = temperatureOnFLs;
            TemperatureOnFLsOver = temperatureOnFLsOver;
            TemperatureWait = temperatureWait;
            TemperatureWaitOver = temperatureWaitOver;
            EnablePreheat = enablePreheat;
            EnablePreheatOver = enablePreheatOver;
            TemperaturePreheat = temperaturePreheat;
            TemperaturePreheatOver = temperaturePreheatOver;
            BedTemperature = bedTemperature;
            BedTemperatureOver = bedTemperatureOver;
            ChamberTemperature = chamberTemperature;
            ChamberTemperatureOver = chamberTemperatureOver;
            BedTemperatureOnFLs = bedTemperatureOnFLs;
            BedTemperatureOnFLsOver = bedTemperatureOnFLsOver;
            FirstLayersHeight = firstLayersHeight;
            FirstLayersHeightOver = firstLayersHeightOver;
            RetractionSpeed = retractionSpeed;
            RetractionSpeedOver = retractionSpeedOver;
            RetractionLengthOnTravel = retractionLengthOnTravel;
            RetractionLengthOnTravelOver = retractionLengthOnTravelOver;
            RetractionLengthOnToolChange = retractionLengthOnToolChange;
            RetractionLengthOnToolChangeOver = retractionLengthOnToolChangeOver;
            RetractMinimumTravelNoCrossing = retractMinimumTravelNoCrossing;
            RetractMinimumTravelNoCrossingOver = retractMinimumTravelNoCrossingOver;
            RetractMinimumTravelOnCrossing = retractMinimumTravelOnCrossing;
            RetractMinimumTravelOnCrossingOver = retractMinimumTravelOnCrossingOver;
            CoastAtEndLength = coastAtEndLength;
            CoastAtEndLengthOver = coastAtEndLengthOver;
            WipeNozzleLength = wipeNozzleLength;
            WipeNozzleLengthOver = wipeNozzleLengthOver;
            ExtrusionSpeedP = extrusionSpeedP;
            ExtrusionSpeedPOver = extrusionSpeedPOver;
            ExtraLengthP = extraLengthP;
            ExtraLengthPOver = extraLengthPOver;
            ExtraLengthPOnToolChange = extraLengthPOnToolChange;
            ExtraLengthPOnToolChangeOver = extraLengthPOnToolChangeOver;
            ZhopP = zhopP;
            ZhopPOver = zhopPOver;
            EnablePrintCooling = enablePrintCooling;
            EnablePrintCoolingOver = enablePrintCoolingOver;
            FirstLayersFanHeight = firstLayersFanHeight;
            FirstLayersFanHeightOver = firstLayersFanHeightOver;
            FirstLayersFanSpeed = firstLayersFanSpeed;
            FirstLayersFanSpeedOver = firstLayersFanSpeedOver;
            RegularFanSpeed = regularFanSpeed;
            RegularFanSpeedOver = regularFanSpeedOver;
            MaximumFanSpeed = maximumFanSpeed;
            MaximumFanSpeedOver = maximumFanSpeedOver;
            LayerTimeForMaxCooling = layerTimeForMaxCooling;
            LayerTimeForMaxCoolingOver = layerTimeForMaxCoolingOver;
            Density = density;
            DensityOver = densityOver;
            CostPerSpool = costPerSpool;
            CostPerSpoolOver = costPerSpoolOver;
            SpoolWeight = spoolWeight;
            SpoolWeightOver = spoolWeightOver;
            Description = description;
            DescriptionOver = descriptionOver;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Assigns all nonempty "mods" into respective working properties and zeroes the mods.
        /// </summary>
        public virtual void FixChanges()
        {
            // A companion is copied only when it holds something: string companions are tested
            // against null, and nullable value companions through HasValue. Example:
            // TemperaturePrint 200 with TemperaturePrintOver 215 ends as 215, and with
            // TemperaturePrintOver null it stays 200.
            if (NameOver is not null) Name = NameOver;
            if (PlasticTypeOver is not null) PlasticType = PlasticTypeOver;
            if (ManufacturerOver is not null) Manufacturer = ManufacturerOver;
            if (ColorOver is not null) Color = ColorOver;
            // From here on the companions are Nullable<T>. Value is read only after HasValue is
            // true, since reading Value on an empty nullable throws InvalidOperationException.
            if (FilamentDiameterOver.HasValue) FilamentDiameter = FilamentDiameterOver.Value;
            if (ExtrusionMultiplierPOver.HasValue) ExtrusionMultiplierP = ExtrusionMultiplierPOver.Value;
            if (TemperaturePrintOver.HasValue) TemperaturePrint = TemperaturePrintOver.Value;
            if (TemperatureOnFLsOver.HasValue) TemperatureOnFLs = TemperatureOnFLsOver.Value;
            if (TemperatureWaitOver.HasValue) TemperatureWait = TemperatureWaitOver.Value;
            if (EnablePreheatOver.HasValue) EnablePreheat = EnablePreheatOver.Value;
            if (TemperaturePreheatOver.HasValue) TemperaturePreheat = TemperaturePreheatOver.Value;
            if (BedTemperatureOver.HasValue) BedTemperature = BedTemperatureOver.Value;
            if (ChamberTemperatureOver.HasValue) ChamberTemperature = ChamberTemperatureOver.Value;
            if (BedTemperatureOnFLsOver.HasValue) BedTemperatureOnFLs = BedTemperatureOnFLsOver.Value;
            if (FirstLayersHeightOver.HasValue) FirstLayersHeight = FirstLayersHeightOver.Value;
            if (RetractionSpeedOver.HasValue) RetractionSpeed = RetractionSpeedOver.Value;
            if (RetractionLengthOnTravelOver.HasValue) RetractionLengthOnTravel = RetractionLengthOnTravelOver.Value;
            if (RetractionLengthOnToolChangeOver.HasValue) RetractionLengthOnToolChange = RetractionLengthOnToolChangeOver.Value;
            if (RetractMinimumTravelNoCrossingOver.HasValue) RetractMinimumTravelNoCrossing = RetractMinimumTravelNoCrossingOver.Value;
            if (RetractMinimumTravelOnCrossingOver.HasValue) RetractMinimumTravelOnCrossing = RetractMinimumTravelOnCrossingOver.Value;
            if (CoastAtEndLengthOver.HasValue) CoastAtEndLength = CoastAtEndLengthOver.Value;
            if (WipeNozzleLengthOver.HasValue) WipeNozzleLength = WipeNozzleLengthOver.Value;
            if (ExtrusionSpeedPOver.HasValue) ExtrusionSpeedP = ExtrusionSpeedPOver.Value;
            if (ExtraLengthPOver.HasValue) ExtraLengthP = ExtraLengthPOver.Value;
            if (ExtraLengthPOnToolChangeOver.HasValue) ExtraLengthPOnToolChange = ExtraLengthPOnToolChangeOver.Value;
            if (ZhopPOver.HasValue) ZhopP = ZhopPOver.Value;
            if (EnablePrintCoolingOver.HasValue) EnablePrintCooling = EnablePrintCoolingOver.Value;
            if (FirstLayersFanHeightOver.HasValue) FirstLayersFanHeight = FirstLayersFanHeightOver.Value;
            if (FirstLayersFanSpeedOver.HasValue) FirstLayersFanSpeed = FirstLayersFanSpeedOver.Value;
            if (RegularFanSpeedOver.HasValue) RegularFanSpeed = RegularFanSpeedOver.Value;
            if (MaximumFanSpeedOver.HasValue) MaximumFanSpeed = MaximumFanSpeedOver.Value;
            if (LayerTimeForMaxCoolingOver.HasValue) LayerTimeForMaxCooling = LayerTimeForMaxCoolingOver.Value;
            if (DensityOver.HasValue) Density = DensityOver.Value;
            if (CostPerSpoolOver.HasValue) CostPerSpool = CostPerSpoolOver.Value;
            if (SpoolWeightOver.HasValue) SpoolWeight = SpoolWeightOver.Value;
            // Description is tested against null like the four string pairs at the top; every
            // other pair in between is a nullable value type.
            if (DescriptionOver is not null) Description = DescriptionOver;
            // Clearing happens only after all copies, because resetting first would erase the
            // companions before they reached the working values. ResetChanges is virtual, so an
            // override there also changes what this method clears. Version, Edition,
            // IsBelmetoApproved and Id are not assigned here. A second FixChanges right after
            // finds every companion null and changes nothing.
            ResetChanges();
        }

        /// <summary>
        /// Sets all "mods" to "zero".
        /// The "zero" here means in the truest way for nullable values or for reference types, for other value-types - it is the default for the type.
        /// </summary>
        public virtual void ResetChanges()
        {
            // Drops every pending modification without applying it and leaves the working values
            // as they are. FixChanges calls this after copying. The properties cleared here match
            // OverPropertyNames in membership and order, so a new companion must be added here, in
            // FixChanges, and in that list.
            NameOver = null;
            PlasticTypeOver = null;
            ManufacturerOver = null;
            ColorOver = null;
            // Every companion is a string or a nullable value type, so each is set to null rather
            // than to 0 or false. A reset companion therefore reads as absent, and FixChanges
            // skips it.
            FilamentDiameterOver = null;
            ExtrusionMultiplierPOver = null;
            TemperaturePrintOver = null;
            TemperatureOnFLsOver = null;
            TemperatureWaitOver = null;
            EnablePreheatOver = null;
            TemperaturePreheatOver = null;
            BedTemperatureOver = null;
            ChamberTemperatureOver = null;
            BedTemperatureOnFLsOver = null;
            FirstLayersHeightOver = null;
            RetractionSpeedOver = null;
            RetractionLengthOnTravelOver = null;
            RetractionLengthOnToolChangeOver = null;
            RetractMinimumTravelNoCrossingOver = null;
            RetractMinimumTravelOnCrossingOver = null;
            CoastAtEndLengthOver = null;
            WipeNozzleLengthOver = null;
            ExtrusionSpeedPOver = null;
            ExtraLengthPOver = null;
            ExtraLengthPOnToolChangeOver = null;
            ZhopPOver = null;
            EnablePrintCoolingOver = null;
            FirstLayersFanHeightOver = null;
            FirstLayersFanSpeedOver = null;
            RegularFanSpeedOver = null;
            MaximumFanSpeedOver = null;
            LayerTimeForMaxCoolingOver = null;
            DensityOver = null;
            CostPerSpoolOver = null;
            SpoolWeightOver = null;
            DescriptionOver = null;
        }

        #endregion

        #region Static

        /// <summary>
        /// Builds a new plastic with a fresh Guid through the private constructor, then sets each
        /// working value from the DefaultValue of the matching PlasticLimits entry. The initializer
        /// names no companion, so all stay null and the new object has nothing pending.
        /// </summary>
        public static Plastic Create()
        {
            // A new PlasticLimits is made on every call and used only to read defaults. No value
            // assigned here is range-checked.
            var limits = new PlasticLimits();
            // IsBelmetoApproved is set to a literal false, the only assignment in this initializer
            // not read from PlasticLimits. Edition can appear here because its private init
            // accessor is reachable inside Plastic.
            var result = new Plastic(Guid.NewGuid())
            {
                Edition = limits.Edition.DefaultValue,
                IsBelmetoApproved = false,
                Version = limits.Version.DefaultValue,
                Name = limits.Name.DefaultValue,
                PlasticType = limits.PlasticType.DefaultValue,
                Manufacturer = limits.Manufacturer.DefaultValue,
                Color = limits.Color.DefaultValue,
                FilamentDiameter = limits.FilamentDiameter.DefaultValue,
                ExtrusionMultiplierP = limits.ExtrusionMultiplierP.DefaultValue,
                TemperaturePrint = limits.TemperaturePrint.DefaultValue,
                TemperatureOnFLs = limits.TemperatureOnFLs.DefaultValue,
                TemperatureWait = limits.TemperatureWait.DefaultValue,
                EnablePreheat = limits.EnablePreheat.DefaultValue,
                TemperaturePreheat = limits.TemperaturePreheat.DefaultValue,
                BedTemperature = limits.BedTemperature.DefaultValue,
                ChamberTemperature = limits.ChamberTemperature.DefaultValue,
                BedTemperatureOnFLs = limits.BedTemperatureOnFLs.DefaultValue,
                FirstLayersHeight = limits.FirstLayersHeight.DefaultValue,
                RetractionSpeed = limits.RetractionSpeed.DefaultValue,
                RetractionLengthOnTravel = limits.RetractionLengthOnTravel.DefaultValue,
                RetractionLengthOnToolChange = limits.RetractionLengthOnToolChange.DefaultValue,
                RetractMinimumTravelNoCrossing = limits.RetractMinimumTravelNoCrossing.DefaultValue,
                RetractMinimumTravelOnCrossing = limits.RetractMinimumTravelOnCrossing.DefaultValue,
                CoastAtEndLength = limits.CoastAtEndLength.DefaultValue,
                WipeNozzleLength = limits.WipeNozzleLength.DefaultValue,
                ExtrusionSpeedP = limits.ExtrusionSpeedP.DefaultValue,
                ExtraLengthP = limits.ExtraLengthP.DefaultValue,
                ExtraLengthPOnToolChange = limits.ExtraLengthPOnToolChange.DefaultValue,
                ZhopP = limits.ZHopP.DefaultValue,
                EnablePrintCooling = limits.EnablePrintCooling.DefaultValue,
                FirstLayersFanHeight = limits.FirstLayersFanHeight.DefaultValue,
                FirstLayersFanSpeed = limits.FirstLayersFanSpeed.DefaultValue,
                RegularFanSpeed = limits.RegularFanSpeed.DefaultValue,
                MaximumFanSpeed = limits.MaximumFanSpeed.DefaultValue,
                LayerTimeForMaxCooling = limits.LayerTimeForMaxCooling.DefaultValue,
                Density = limits.Density.DefaultValue,
                CostPerSpool = limits.CostPerSpool.DefaultValue,
                SpoolWeight = limits.SpoolWeight.DefaultValue,
                Description = limits.Description.DefaultValue
            };
            // Each call returns a separate object with its own newly generated Guid and no
            // modifications pending.
            return result;
        }

        /// <summary>
        /// The names of every companion property, in the order ResetChanges clears them. The names
        /// come from nameof, so renaming a property updates them at compile time. Version, Edition,
        /// IsBelmetoApproved and Id have no companions and are absent. The readonly modifier fixes
        /// only the reference, and one List&lt;string&gt; is shared by all users of Plastic.
        /// </summary>
        public static readonly List<string> OverPropertyNames = new()
        {
            nameof(Plastic.NameOver),
            nameof(Plastic.PlasticTypeOver),
            nameof(Plastic.ManufacturerOver),
            nameof(Plastic.ColorOver),
            nameof(Plastic.FilamentDiameterOver),
            nameof(Plastic.ExtrusionMultiplierPOver),
            nameof(Plastic.TemperaturePrintOver),
            nameof(Plastic.TemperatureOnFLsOver),
            nameof(Plastic.TemperatureWaitOver),
            nameof(Plastic.EnablePreheatOver),
            nameof(Plastic.TemperaturePreheatOver),
            nameof(Plastic.BedTemperatureOver),
            nameof(Plastic.ChamberTemperatureOver),
            nameof(Plastic.BedTemperatureOnFLsOver),
            nameof(Plastic.FirstLayersHeightOver),
            nameof(Plastic.RetractionSpeedOver),
            nameof(Plastic.RetractionLengthOnTravelOver),
            nameof(Plastic.RetractionLengthOnToolChangeOver),
            nameof(Plastic.RetractMinimumTravelNoCrossingOver),
            nameof(Plastic.RetractMinimumTravelOnCrossingOver),
            nameof(Plastic.CoastAtEndLengthOver),
            nameof(Plastic.WipeNozzleLengthOver),
            nameof(Plastic.ExtrusionSpeedPOver),
            nameof(Plastic.ExtraLengthPOver),
            nameof(Plastic.ExtraLengthPOnToolChangeOver),
            nameof(Plastic.ZhopPOver),
            nameof(Plastic.EnablePrintCoolingOver),
            nameof(Plastic.FirstLayersFanHeightOver),
            nameof(Plastic.FirstLayersFanSpeedOver),
            nameof(Plastic.RegularFanSpeedOver),
            nameof(Plastic.MaximumFanSpeedOver),
            nameof(Plastic.LayerTimeForMaxCoolingOver),
            nameof(Plastic.DensityOver),
            nameof(Plastic.CostPerSpoolOver),
            nameof(Plastic.SpoolWeightOver),
            nameof(Plastic.DescriptionOver)
        };

        #endregion
    }
}
