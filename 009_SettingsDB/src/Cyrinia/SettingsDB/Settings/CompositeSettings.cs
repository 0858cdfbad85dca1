/*
 * Describes one composite printing material, a fiber plus a plastic, as a settings record built on
 * BaseSettings. Nearly every property is a ValueSimple or ValueMaxMin wrapper, and its attributes
 * declare a storage column, an override column, a default, an optional numeric range and an
 * edition tier. The setters are protected, so values are assigned only from within the class
 * hierarchy or by Json.NET, which can use non-public setters on members marked JsonProperty. A few
 * read-only integer properties are derived from wrapped values, and GetVersion exposes the stored
 * Version to the base class.
 */
using Cyrinia.SettingsDB.Attributes;
using Cyrinia.SettingsDB.ValueGeneric;
using Cyrinia.LM.Enums;
using Cyrinia.LM;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Drawing;

namespace Cyrinia.SettingsDB.Settings
{
    /// <summary>
    /// Maps the whole record to the "Composite" table, while each property's DataName attribute
    /// names its own column.
    /// </summary>
    [TableName("Composite")]
    public class CompositeSettings : BaseSettings, IMaterial, IBelmetoApproved, IBaseSettingsWithName, ILicensedSettings
    {
        /// <summary>
        /// Backing field for EditionPackage; it is written only by that property's setter, so
        /// change notification goes through one place.
        /// </summary>
        protected EditionPackage _editionPackage;

        /// <summary>
        /// Excluded from JSON by JsonIgnore, but it still carries storage and default attributes,
        /// so it round-trips through the table mapping and not through serialized text.
        /// </summary>
        [JsonIgnore]
        [DataName("EditionPackage")]
        [Default(Edition.Package)]
        public EditionPackage EditionPackage
        {
            get => _editionPackage;
            protected set
            {
                // Returning early on an equal value means re-assigning the same package raises no
                // PropertyChanged, so listeners fire only on real changes.
                if (_editionPackage == value)
                {
                    return;
                }

                _editionPackage = value;
                // The property name given to the notification comes from a resource lookup, not a
                // literal, so any listener filtering by name depends on what that lookup returns.
                OnPropertyChanged(ResourceStrings.atm(27072));
            }
        }

        /// <summary>
        /// Tagged Edition.Advanced, unlike the material fields below that use Edition.Package.
        /// </summary>
        [DataName("Name")]
        [DataNameOver("NameOver")]
        [Default("Composite material")]
        [Edition(Edition.Advanced)]
        [JsonProperty]
        public ValueSimple<string> Name { get; protected set; }

        [DataName("FiberName")]
        [DataNameOver("FiberNameOver")]
        [Default("Fiber name")]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueSimple<string> FiberName { get; protected set; }

        [DataName("FiberType")]
        [DataNameOver("FiberTypeOver")]
        [Default("Carbon")]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueSimple<string> FiberType { get; protected set; }

        [DataName("FiberManufacturer")]
        [DataNameOver("FiberManufacturerOver")]
        [Default("Belmeto")]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueSimple<string> FiberManufacturer { get; protected set; }

        [DataName("PlasticName")]
        [DataNameOver("PlasticNameOver")]
        [Default("Plastic name")]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueSimple<string> PlasticName { get; protected set; }

        [DataName("PlasticType")]
        [DataNameOver("PlasticTypeOver")]
        [Default("PLA")]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueSimple<string> PlasticType { get; protected set; }

        [DataName("PlasticManufacturer")]
        [DataNameOver("PlasticManufacturerOver")]
        [Default("")]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueSimple<string> PlasticManufacturer { get; protected set; }

        /// <summary>
        /// Held as text rather than as a System.Drawing Color; the default is an eight-digit hex
        /// string, and nothing in this class parses it.
        /// </summary>
        [DataName("Color")]
        [DataNameOver("ColorOver")]
        [Default("#FFFFFFFF")]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueSimple<string> Color { get; protected set; }

        /// <summary>
        /// The MinValue and MaxValue attributes only declare the 0.1 to 2 range here; any clamping
        /// or rejection is up to ValueMaxMin or its caller.
        /// </summary>
        [DataName("FiberDiameter")]
        [DataNameOver("FiberDiameterOver")]
        [Default(0.35)]
        [MinValue(0.1)]
        [MaxValue(2d)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<double> FiberDiameter { get; protected set; }

        /// <summary>
        /// Recomputed on every read from FiberDiameter.Total and left out of JSON, so it never goes
        /// stale; the int cast truncates toward zero, e.g. 0.3456 gives 345.6 and then 345.
        /// </summary>
        [JsonIgnore]
        public int FiberDiameterUM => (int)(FiberDiameter.Total * 1000);

        [DataName("PlasticDiameter")]
        [DataNameOver("PlasticDiameterOver")]
        [Default(1.75)]
        [MinValue(0.1)]
        [MaxValue(10d)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<double> PlasticDiameter { get; protected set; }

        [DataName("ExtrusionMultiplierP")]
        [DataNameOver("ExtrusionMultiplierPOver")]
        [Default(1d)]
        [MinValue(0.1)]
        [MaxValue(10d)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<double> ExtrusionMultiplierP { get; protected set; }

        [DataName("TemperaturePrint")]
        [DataNameOver("TemperaturePrintOver")]
        [Default(200)]
        [MinValue(50)]
        [MaxValue(500)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<int> TemperaturePrint { get; protected set; }

        /// <summary>
        /// Only a flag; nothing in this class ties it to TemperaturePreheat, so consumers must
        /// check both.
        /// </summary>
        [DataName("EnablePreheat")]
        [DataNameOver("EnablePreheatOver")]
        [Default(false)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueSimple<bool> EnablePreheat { get; protected set; }

        /// <summary>
        /// The lower bound here is 20, below TemperaturePrint's 50, so a preheat value may legally
        /// be lower than any allowed print temperature.
        /// </summary>
        [DataName("TemperaturePreheat")]
        [DataNameOver("TemperaturePreheatOver")]
        [Default(180)]
        [MinValue(20)]
        [MaxValue(500)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<int> TemperaturePreheat { get; protected set; }

        [DataName("BedTemperature")]
        [DataNameOver("BedTemperatureOver")]
        [Default(40)]
        [MinValue(20)]
        [MaxValue(500)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<int> BedTemperature { get; protected set; }

        /// <summary>
        /// The only temperature here whose minimum is 0 rather than 20 or 50.
        /// </summary>
        [DataName("ChamberTemperature")]
        [DataNameOver("ChamberTemperatureOver")]
        [Default(25)]
        [MinValue(0)]
        [MaxValue(500)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<int> ChamberTemperature { get; protected set; }

        [DataName("TemperatureWait")]
        [DataNameOver("TemperatureWaitOver")]
        [Default(150)]
        [MinValue(20)]
        [MaxValue(500)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<int> TemperatureWait { get; protected set; }

        [DataName("FirstLayersHeight")]
        [DataNameOver("FirstLayersHeightOver")]
        [Default(0.5)]
        [MinValue(0d)]
        [MaxValue(10000d)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<double> FirstLayersHeight { get; protected set; }

        /// <summary>
        /// Same scaling as FiberDiameterUM; the default 0.5 gives 500.
        /// </summary>
        [JsonIgnore]
        public int FirstLayersHeightUM => (int)(FirstLayersHeight.Total * 1000);

        [DataName("TemperatureOnFLs")]
        [DataNameOver("TemperatureOnFLsOver")]
        [Default(210)]
        [MinValue(50)]
        [MaxValue(500)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<int> TemperatureOnFLs { get; protected set; }

        [DataName("BedTemperatureOnFLs")]
        [DataNameOver("BedTemperatureOnFLsOver")]
        [Default(40)]
        [MinValue(20)]
        [MaxValue(500)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<int> BedTemperatureOnFLs { get; protected set; }

        [DataName("EnablePrintCooling")]
        [DataNameOver("EnablePrintCoolingOver")]
        [Default(false)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueSimple<bool> EnablePrintCooling { get; protected set; }

        [DataName("RegularFanSpeed")]
        [DataNameOver("RegularFanSpeedOver")]
        [Default(50)]
        [MinValue(0)]
        [MaxValue(100)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<int> RegularFanSpeed { get; protected set; }

        /// <summary>
        /// Unlike FirstLayersHeight, this height has no scaled integer companion, and its upper
        /// bound is 1e+06 rather than 10000.
        /// </summary>
        [DataName("FirstLayersFanHeight")]
        [DataNameOver("FirstLayersFanHeightOver")]
        [Default(0.5)]
        [MinValue(0d)]
        [MaxValue(1e+06)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<double> FirstLayersFanHeight { get; protected set; }

        /// <summary>
        /// A 0 to 100 range like RegularFanSpeed.
        /// </summary>
        [DataName("FirstLayersFanSpeed")]
        [DataNameOver("FirstLayersFanSpeedOver")]
        [Default(25)]
        [MinValue(0)]
        [MaxValue(100)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<int> FirstLayersFanSpeed { get; protected set; }

        [DataName("RetractionLengthOnTravel")]
        [DataNameOver("RetractionLengthOnTravelOver")]
        [Default(4.5)]
        [MinValue(0d)]
        [MaxValue(1000d)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<double> RetractionLengthOnTravel { get; protected set; }

        [DataName("RetractionLengthOnToolChange")]
        [DataNameOver("RetractionLengthOnToolChangeOver")]
        [Default(15d)]
        [MinValue(0d)]
        [MaxValue(1000d)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<double> RetractionLengthOnToolChange { get; protected set; }

        [DataName("ExtrusionSpeedP")]
        [DataNameOver("ExtrusionSpeedPOver")]
        [Default(6)]
        [MinValue(1)]
        [MaxValue(1000)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<int> ExtrusionSpeedP { get; protected set; }

        /// <summary>
        /// One of the two signed lengths (with ExtraLengthPOnToolChange), ranging from -1000 to
        /// 1000 with a default of 0, so callers must handle negative values.
        /// </summary>
        [DataName("ExtraLengthP")]
        [DataNameOver("ExtraLengthPOver")]
        [Default(0d)]
        [MinValue(-1000d)]
        [MaxValue(1000d)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<double> ExtraLengthP { get; protected set; }

        [DataName("ExtraLengthPOnToolChange")]
        [DataNameOver("ExtraLengthPOnToolChangeOver")]
        [Default(0d)]
        [MinValue(-1000d)]
        [MaxValue(1000d)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<double> ExtraLengthPOnToolChange { get; protected set; }

        [DataName("RetractionSpeed")]
        [DataNameOver("RetractionSpeedOver")]
        [Default(10)]
        [MinValue(1)]
        [MaxValue(1000)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<int> RetractionSpeed { get; protected set; }

        /// <summary>
        /// The column name is "ExtrusionSpeedF", but the property, and therefore its default JSON
        /// key, is ExtraSpeedF; renaming either side changes which stored data this maps to.
        /// </summary>
        [DataName("ExtrusionSpeedF")]
        [DataNameOver("ExtrusionSpeedFOver")]
        [Default(10)]
        [MinValue(1)]
        [MaxValue(1000)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<int> ExtraSpeedF { get; protected set; }

        [DataName("ZHopF")]
        [DataNameOver("ZHopFOver")]
        [Default(0.5)]
        [MinValue(0d)]
        [MaxValue(100d)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<double> ZHopF { get; protected set; }

        /// <summary>
        /// Scales ZHopF.Total by 1000 and truncates; the default 0.5 gives 500.
        /// </summary>
        [JsonIgnore]
        public int ZHopFUM => (int)(ZHopF.Total * 1000);

        /// <summary>
        /// Has no scaled integer companion, unlike ZHopF.
        /// </summary>
        [DataName("ZHopFPauseAdhesion")]
        [DataNameOver("ZHopFPauseAdhesionOver")]
        [Default(1d)]
        [MinValue(0d)]
        [MaxValue(1000d)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<double> ZHopFPauseAdhesion { get; protected set; }

        [DataName("FinishIroningDistance")]
        [DataNameOver("FinishIroningDistanceOver")]
        [Default(2d)]
        [MinValue(0d)]
        [MaxValue(1000d)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<double> FinishIroningDistance { get; protected set; }

        /// <summary>
        /// Scales FinishIroningDistance.Total by 1000 and truncates; the default 2 gives 2000.
        /// </summary>
        [JsonIgnore]
        public int FinishIroningDistanceUM => (int)(FinishIroningDistance.Total * 1000);

        [DataName("LinearDensity")]
        [DataNameOver("LinearDensityOver")]
        [Default(150d)]
        [MinValue(1d)]
        [MaxValue(1000d)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<double> LinearDensity { get; protected set; }

        [DataName("CostPerSpool")]
        [DataNameOver("CostPerSpoolOver")]
        [Default(140d)]
        [MinValue(0d)]
        [MaxValue(1e+07)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<double> CostPerSpool { get; protected set; }

        /// <summary>
        /// The minimum of 0.1 keeps this length above zero, so division by it cannot hit zero as
        /// long as the declared range is honoured.
        /// </summary>
        [DataName("FiberSpoolLength")]
        [DataNameOver("FiberSpoolLengthOver")]
        [Default(1000d)]
        [MinValue(0.1)]
        [MaxValue(100000d)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<double> FiberSpoolLength { get; protected set; }

        [DataName("PrimingLineHeight")]
        [DataNameOver("PrimingLineHeightOver")]
        [Default(0.175)]
        [MinValue(0.05)]
        [MaxValue(100d)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<double> PrimingLineHeight { get; protected set; }

        [DataName("PlasticDensity")]
        [DataNameOver("PlasticDensityOver")]
        [Default(1.23)]
        [MinValue(0.1)]
        [MaxValue(10d)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<double> PlasticDensity { get; protected set; }

        [DataName("PlasticCostPerSpool")]
        [DataNameOver("PlasticCostPerSpoolOver")]
        [Default(20d)]
        [MinValue(0d)]
        [MaxValue(1e+07)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<double> PlasticCostPerSpool { get; protected set; }

        /// <summary>
        /// The minimum of 1 keeps the spool weight positive.
        /// </summary>
        [DataName("PlasticSpoolWeight")]
        [DataNameOver("PlasticSpoolWeightOver")]
        [Default(1000d)]
        [MinValue(1d)]
        [MaxValue(20000d)]
        [Edition(Edition.Package)]
        [JsonProperty]
        public ValueMaxMin<double> PlasticSpoolWeight { get; protected set; }

        [DataName("Description")]
        [DataNameOver("DescriptionOver")]
        [Default("")]
        [Edition(Edition.Advanced)]
        [JsonProperty]
        public ValueSimple<string> Description { get; protected set; }

        /// <summary>
        /// GetVersion reads this value, so the declared 0 to 214748364 range bounds what the base
        /// class sees as the record version.
        /// </summary>
        [DataName("Version")]
        [DataNameOver("VersionOver")]
        [Default(1)]
        [MinValue(0)]
        [MaxValue(214748364)]
        [Edition(Edition.Advanced)]
        [JsonProperty]
        public ValueMaxMin<int> Version { get; protected set; }

        /// <summary>
        /// Carries CantBeFilledFrom and no Edition attribute, which sets it apart from every other
        /// property in this class; its default is false.
        /// </summary>
        [DataName("IsBelmetoApproved")]
        [DataNameOver("IsBelmetoApprovedOver")]
        [Default(false)]
        [CantBeFilledFrom]
        [JsonProperty]
        public ValueSimple<bool> IsBelmetoApproved { get; protected set; }

        /// <summary>
        /// Passes the temporary flag straight to BaseSettings; this class does no initialization of
        /// its own.
        /// </summary>
        public CompositeSettings(bool isTemp) : base(isTemp)
        {
        }
        /// <summary>
        /// Row loading is entirely the base constructor's work; this body adds nothing, so any
        /// property population happens in BaseSettings.
        /// </summary>
        public CompositeSettings(DataRow row) : base(row)
        {
        }
        #region Clone
        /// <summary>
        /// Copying is done by the base constructor; values that must be carried into the copy
        /// depend on what BaseSettings copies.
        /// </summary>
        public CompositeSettings(CompositeSettings settings) : base(settings)
        {
        }
        #endregion
        /// <summary>
        /// GUID is assigned after base(isTemp) has run, so the supplied guid replaces any
        /// identifier the base constructor set.
        /// </summary>
        public CompositeSettings(Guid guid, bool isTemp) : base(isTemp)
        {
            GUID = guid;
        }
        /// <summary>
        /// Marked as Json.NET's constructor, so deserialization starts here and then fills the
        /// JsonProperty members through their protected setters; JsonIgnore members such as
        /// EditionPackage keep whatever this path leaves them.
        /// </summary>
        [JsonConstructor]
        public CompositeSettings()
        {
        }

        /// <summary>
        /// Reports the wrapped Version's Total, so an override value, if the wrapper applies one,
        /// is what the base class sees.
        /// </summary>
        public override int GetVersion() => Version.Total;
    }
}
