/*
 * Describes one plastic filament material profile as a set of typed setting wrappers. Each setting
 * is either a ValueSimple or a ValueMaxMin, and attributes on it give its column name, override
 * column name, default, declared limits and edition. Only the EditionPackage field is kept
 * directly, and it raises a change notification when its value changes. Read-only properties
 * ending in UM multiply the matching double's Total by 1000 and cast it to int. GetVersion exposes
 * the Version setting's Total to callers of the base type, and every constructor passes its
 * argument on to BaseSettings.
 */
using System.Drawing;

using Cyrinia.LM;
using Cyrinia.SettingsDB.Attributes;
using Cyrinia.SettingsDB.ValueGeneric;

namespace Cyrinia.SettingsDB.Settings
{
    /// <summary>
    /// The TableName attribute ties this type to the "Plastic" name, which sits apart from the
    /// per-property DataName column names below.
    /// </summary>
    [TableName("Plastic")]
    public class PlasticSettings : BaseSettings, IMaterial, IBelmetoApproved, IBaseSettingsWithName, ILicensedSettings
    {
        #region Variables

        /// <summary>
        /// Backing store for EditionPackage; it is the only state this class holds directly, since
        /// every setting below is an auto-property wrapper object.
        /// </summary>
        protected Cyrinia.LM.Enums.EditionPackage _editionPackage;

        #endregion

        #region Properties

        /// <summary>
        /// JsonIgnore keeps this value out of the JSON form, while DataName and Default still
        /// describe it to the attribute-driven settings code.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [DataName("EditionPackage")]
        [Default(Cyrinia.LM.Enums.Edition.PackageMaterial)]
        public Cyrinia.LM.Enums.EditionPackage EditionPackage
        {
            get
            {
                return _editionPackage;
            }
            // The setter is protected, so only this class or a subclass can change the package.
            protected set
            {
                // The equality check means assigning the current value again raises no
                // OnPropertyChanged, so listeners are told only about real changes.
                if (_editionPackage != value)
                {
                    _editionPackage = value;
                    OnPropertyChanged(nameof(EditionPackage));
                }
            }
        }

        /// <summary>
        /// Each setting pairs a DataName with a DataNameOver name, for example "Name" and
        /// "NameOver"; every wrapper below follows the same pattern of a base name plus an "Over"
        /// suffix.
        /// </summary>
        [DataName("Name")]
        [DataNameOver("NameOver")]
        [Default("Plastic material")]
        [Edition(Cyrinia.LM.Enums.Edition.FullEdition)]
        [Newtonsoft.Json.JsonProperty]
        public ValueSimple<string> Name { get; protected set; }

        /// <summary>
        /// Marked FullEdition like Name, Description and Version, while the material and print
        /// settings below are split between PackageMaterial and PackagePrint.
        /// </summary>
        [DataName("PlasticType")]
        [DataNameOver("PlasticTypeOver")]
        [Default("PLA")]
        [Edition(Cyrinia.LM.Enums.Edition.FullEdition)]
        [Newtonsoft.Json.JsonProperty]
        public ValueSimple<string> PlasticType { get; protected set; }

        /// <summary>
        /// The empty-string Default makes this setting start blank, and Description below does the
        /// same.
        /// </summary>
        [DataName("Manufacturer")]
        [DataNameOver("ManufacturerOver")]
        [Default("")]
        [Edition(Cyrinia.LM.Enums.Edition.PackageMaterial)]
        [Newtonsoft.Json.JsonProperty]
        public ValueSimple<string> Manufacturer { get; protected set; }

        /// <summary>
        /// The colour is held as text in the same eight-hex-digit form as its default, not as a
        /// System.Drawing.Color value.
        /// </summary>
        [DataName("Color")]
        [DataNameOver("ColorOver")]
        [Default("#FFFFFFFF")]
        [Edition(Cyrinia.LM.Enums.Edition.PackageMaterial)]
        [Newtonsoft.Json.JsonProperty]
        public ValueSimple<string> Color { get; protected set; }

        /// <summary>
        /// ValueMaxMin settings carry MinValue and MaxValue attributes as well; here the declared
        /// range is 0.1 to 10.0 around a default of 1.75.
        /// </summary>
        [DataName("FilamentDiameter")]
        [DataNameOver("FilamentDiameterOver")]
        [Default(1.75)]
        [MinValue(0.1)]
        [MaxValue(10.0)]
        [Edition(Cyrinia.LM.Enums.Edition.PackageMaterial)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<double> FilamentDiameter { get; protected set; }

        [DataName("ExtrusionMultiplierP")]
        [DataNameOver("ExtrusionMultiplierPOver")]
        [Default(1.0)]
        [MinValue(0.1)]
        [MaxValue(10.0)]
        [Edition(Cyrinia.LM.Enums.Edition.PackagePrint)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<double> ExtrusionMultiplierP { get; protected set; }

        /// <summary>
        /// The integer temperature settings share an upper limit of 500, but their lower limits
        /// differ: 50 here and for TemperatureOnFLs, 20 for wait, preheat and the two bed settings,
        /// and 0 for the chamber.
        /// </summary>
        [DataName("TemperaturePrint")]
        [DataNameOver("TemperaturePrintOver")]
        [Default(200)]
        [MinValue(50)]
        [MaxValue(500)]
        [Edition(Cyrinia.LM.Enums.Edition.PackagePrint)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<int> TemperaturePrint { get; protected set; }

        [DataName("TemperatureOnFLs")]
        [DataNameOver("TemperatureOnFLsOver")]
        [Default(210)]
        [MinValue(50)]
        [MaxValue(500)]
        [Edition(Cyrinia.LM.Enums.Edition.PackagePrint)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<int> TemperatureOnFLs { get; protected set; }

        [DataName("TemperatureWait")]
        [DataNameOver("TemperatureWaitOver")]
        [Default(150)]
        [MinValue(20)]
        [MaxValue(500)]
        [Edition(Cyrinia.LM.Enums.Edition.PackagePrint)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<int> TemperatureWait { get; protected set; }

        /// <summary>
        /// A plain boolean switch with no limits, declared next to the TemperaturePreheat value it
        /// is named for.
        /// </summary>
        [DataName("EnablePreheat")]
        [DataNameOver("EnablePreheatOver")]
        [Default(false)]
        [Edition(Cyrinia.LM.Enums.Edition.PackagePrint)]
        [Newtonsoft.Json.JsonProperty]
        public ValueSimple<bool> EnablePreheat { get; protected set; }

        [DataName("TemperaturePreheat")]
        [DataNameOver("TemperaturePreheatOver")]
        [Default(180)]
        [MinValue(20)]
        [MaxValue(500)]
        [Edition(Cyrinia.LM.Enums.Edition.PackagePrint)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<int> TemperaturePreheat { get; protected set; }

        [DataName("BedTemperature")]
        [DataNameOver("BedTemperatureOver")]
        [Default(40)]
        [MinValue(20)]
        [MaxValue(500)]
        [Edition(Cyrinia.LM.Enums.Edition.PackagePrint)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<int> BedTemperature { get; protected set; }

        [DataName("ChamberTemperature")]
        [DataNameOver("ChamberTemperatureOver")]
        [Default(25)]
        [MinValue(0)]
        [MaxValue(500)]
        [Edition(Cyrinia.LM.Enums.Edition.PackagePrint)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<int> ChamberTemperature { get; protected set; }

        [DataName("BedTemperatureOnFLs")]
        [DataNameOver("BedTemperatureOnFLsOver")]
        [Default(40)]
        [MinValue(20)]
        [MaxValue(500)]
        [Edition(Cyrinia.LM.Enums.Edition.PackagePrint)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<int> BedTemperatureOnFLs { get; protected set; }

        /// <summary>
        /// Its UM counterpart below scales this value by 1000. At the declared maximum of 10000.0
        /// that gives 10,000,000, well inside int range.
        /// </summary>
        [DataName("FirstLayersHeight")]
        [DataNameOver("FirstLayersHeightOver")]
        [Default(0.5)]
        [MinValue(0.0)]
        [MaxValue(10000.0)]
        [Edition(Cyrinia.LM.Enums.Edition.PackagePrint)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<double> FirstLayersHeight { get; protected set; }

        /// <summary>
        /// This is a computed property with no DataName or Default attribute, so it reads
        /// FirstLayersHeight each time it is called rather than holding a value of its own.
        /// </summary>
        public int FirstLayersHeightUM
        {
            get
            {
                // The cast truncates toward zero instead of rounding, so the default 0.5 gives
                // 500, and any fraction left after multiplying by 1000 is dropped.
                return (int)(FirstLayersHeight.Total * 1000.0);
            }
        }

        [DataName("RetractionSpeed")]
        [DataNameOver("RetractionSpeedOver")]
        [Default(10)]
        [MinValue(1)]
        [MaxValue(1000)]
        [Edition(Cyrinia.LM.Enums.Edition.PackagePrint)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<int> RetractionSpeed { get; protected set; }

        [DataName("RetractionLengthOnTravel")]
        [DataNameOver("RetractionLengthOnTravelOver")]
        [Default(4.5)]
        [MinValue(0.0)]
        [MaxValue(1000.0)]
        [Edition(Cyrinia.LM.Enums.Edition.PackagePrint)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<double> RetractionLengthOnTravel { get; protected set; }

        [DataName("RetractionLengthOnToolChange")]
        [DataNameOver("RetractionLengthOnToolChangeOver")]
        [Default(15.0)]
        [MinValue(0.0)]
        [MaxValue(1000.0)]
        [Edition(Cyrinia.LM.Enums.Edition.PackagePrint)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<double> RetractionLengthOnToolChange { get; protected set; }

        [DataName("RetractMinimumTravelNoCrossing")]
        [DataNameOver("RetractMinimumTravelNoCrossingOver")]
        [Default(20.0)]
        [MinValue(0.0)]
        [MaxValue(1000.0)]
        [Edition(Cyrinia.LM.Enums.Edition.PackagePrint)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<double> RetractMinimumTravelNoCrossing { get; protected set; }

        [DataName("RetractMinimumTravelOnCrossing")]
        [DataNameOver("RetractMinimumTravelOnCrossingOver")]
        [Default(3.0)]
        [MinValue(0.0)]
        [MaxValue(1000.0)]
        [Edition(Cyrinia.LM.Enums.Edition.PackagePrint)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<double> RetractMinimumTravelOnCrossing { get; protected set; }

        /// <summary>
        /// The default 0.2 becomes 200 through CoastAtEndLengthUM below.
        /// </summary>
        [DataName("CoastAtEndLength")]
        [DataNameOver("CoastAtEndLengthOver")]
        [Default(0.2)]
        [MinValue(0.0)]
        [MaxValue(1000.0)]
        [Edition(Cyrinia.LM.Enums.Edition.PackagePrint)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<double> CoastAtEndLength { get; protected set; }
        /// <summary>
        /// JsonIgnore keeps the derived integer out of the JSON form, since it can always be
        /// recomputed from CoastAtEndLength.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int CoastAtEndLengthUM
        {
            get
            {
                return (int)(CoastAtEndLength.Total * 1000.0);
            }
        }

        [DataName("WipeNozzleLength")]
        [DataNameOver("WipeNozzleLengthOver")]
        [Default(4.0)]
        [MinValue(0.0)]
        [MaxValue(20.0)]
        [Edition(Cyrinia.LM.Enums.Edition.PackagePrint)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<double> WipeNozzleLength { get; protected set; }
        /// <summary>
        /// Derived from WipeNozzleLength, whose range of 0.0 to 20.0 gives results from 0 to
        /// 20,000; the default 4.0 gives 4000.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int WipeNozzleLengthUM
        {
            get
            {
                return (int)(WipeNozzleLength.Total * 1000.0);
            }
        }

        [DataName("ExtrusionSpeedP")]
        [DataNameOver("ExtrusionSpeedPOver")]
        [Default(6)]
        [MinValue(1)]
        [MaxValue(1000)]
        [Edition(Cyrinia.LM.Enums.Edition.PackagePrint)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<int> ExtrusionSpeedP { get; protected set; }

        /// <summary>
        /// This is one of the few settings whose declared range includes negative values, from
        /// -1000.0 to 1000.0. ExtraLengthPOnToolChange below has the same range.
        /// </summary>
        [DataName("ExtraLengthP")]
        [DataNameOver("ExtraLengthPOver")]
        [Default(0.0)]
        [MinValue(-1000.0)]
        [MaxValue(1000.0)]
        [Edition(Cyrinia.LM.Enums.Edition.PackagePrint)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<double> ExtraLengthP { get; protected set; }

        [DataName("ExtraLengthPOnToolChange")]
        [DataNameOver("ExtraLengthPOnToolChangeOver")]
        [Default(0.0)]
        [MinValue(-1000.0)]
        [MaxValue(1000.0)]
        [Edition(Cyrinia.LM.Enums.Edition.PackagePrint)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<double> ExtraLengthPOnToolChange { get; protected set; }

        [DataName("ZhopP")]
        [DataNameOver("ZhopPOver")]
        [Default(0.5)]
        [MinValue(0.0)]
        [MaxValue(100.0)]
        [Edition(Cyrinia.LM.Enums.Edition.PackagePrint)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<double> ZhopP { get; protected set; }
        /// <summary>
        /// The property is spelled ZHopPUM although the setting it reads is named ZhopP. The
        /// default 0.5 gives 500.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int ZHopPUM
        {
            get
            {
                return (int)(ZhopP.Total * 1000.0);
            }
        }

        /// <summary>
        /// Cooling settings from here down to SpoolWeight carry the PackageMaterial edition, unlike
        /// the PackagePrint retraction and temperature settings above.
        /// </summary>
        [DataName("EnablePrintCooling")]
        [DataNameOver("EnablePrintCoolingOver")]
        [Default(true)]
        [Edition(Cyrinia.LM.Enums.Edition.PackageMaterial)]
        [Newtonsoft.Json.JsonProperty]
        public ValueSimple<bool> EnablePrintCooling { get; protected set; }

        /// <summary>
        /// The declared maximum of 1,000,000.0 is the largest among the length settings. After
        /// FirstLayersFanHeightUM multiplies it by 1000 it becomes 1,000,000,000, which still fits
        /// in an int.
        /// </summary>
        [DataName("FirstLayersFanHeight")]
        [DataNameOver("FirstLayersFanHeightOver")]
        [Default(0.5)]
        [MinValue(0.0)]
        [MaxValue(1000000.0)]
        [Edition(Cyrinia.LM.Enums.Edition.PackageMaterial)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<double> FirstLayersFanHeight { get; protected set; }
        [Newtonsoft.Json.JsonIgnore]
        public int FirstLayersFanHeightUM
        {
            get
            {
                return (int)(FirstLayersFanHeight.Total * 1000.0);
            }
        }

        /// <summary>
        /// The three fan speed settings share a declared range of 0 to 100, with defaults of 25, 50
        /// and 100.
        /// </summary>
        [DataName("FirstLayersFanSpeed")]
        [DataNameOver("FirstLayersFanSpeedOver")]
        [Default(25)]
        [MinValue(0)]
        [MaxValue(100)]
        [Edition(Cyrinia.LM.Enums.Edition.PackageMaterial)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<int> FirstLayersFanSpeed { get; protected set; }

        [DataName("RegularFanSpeed")]
        [DataNameOver("RegularFanSpeedOver")]
        [Default(50)]
        [MinValue(0)]
        [MaxValue(100)]
        [Edition(Cyrinia.LM.Enums.Edition.PackageMaterial)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<int> RegularFanSpeed { get; protected set; }

        [DataName("MaximumFanSpeed")]
        [DataNameOver("MaximumFanSpeedOver")]
        [Default(100)]
        [MinValue(0)]
        [MaxValue(100)]
        [Edition(Cyrinia.LM.Enums.Edition.PackageMaterial)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<int> MaximumFanSpeed { get; protected set; }

        /// <summary>
        /// This is an integer with a wide declared range of 0 to 1,000,000 and a default of 50.
        /// </summary>
        [DataName("LayerTimeForMaxCooling")]
        [DataNameOver("LayerTimeForMaxCoolingOver")]
        [Default(50)]
        [MinValue(0)]
        [MaxValue(1000000)]
        [Edition(Cyrinia.LM.Enums.Edition.PackageMaterial)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<int> LayerTimeForMaxCooling { get; protected set; }

        /// <summary>
        /// Density, CostPerSpool and SpoolWeight all have lower limits, and those of Density and
        /// SpoolWeight are above zero, at 0.1 and 1.0.
        /// </summary>
        [DataName("Density")]
        [DataNameOver("DensityOver")]
        [Default(1.23)]
        [MinValue(0.1)]
        [MaxValue(10.0)]
        [Edition(Cyrinia.LM.Enums.Edition.PackageMaterial)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<double> Density { get; protected set; }

        [DataName("CostPerSpool")]
        [DataNameOver("CostPerSpoolOver")]
        [Default(20.0)]
        [MinValue(0.0)]
        [MaxValue(10000000.0)]
        [Edition(Cyrinia.LM.Enums.Edition.PackageMaterial)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<double> CostPerSpool { get; protected set; }

        [DataName("SpoolWeight")]
        [DataNameOver("SpoolWeightOver")]
        [Default(1000.0)]
        [MinValue(1.0)]
        [MaxValue(20000.0)]
        [Edition(Cyrinia.LM.Enums.Edition.PackageMaterial)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<double> SpoolWeight { get; protected set; }

        /// <summary>
        /// Holds free text with a blank default, and is marked FullEdition like Name.
        /// </summary>
        [DataName("Description")]
        [DataNameOver("DescriptionOver")]
        [Default("")]
        [Edition(Cyrinia.LM.Enums.Edition.FullEdition)]
        [Newtonsoft.Json.JsonProperty]
        public ValueSimple<string> Description { get; protected set; }

        /// <summary>
        /// Version is itself a stored setting, with a default of 1 and a lower limit of 0;
        /// GetVersion reads it back.
        /// </summary>
        [DataName("Version")]
        [DataNameOver("VersionOver")]
        [Default(1)]
        [MinValue(0)]
        [MaxValue(214748364)]
        [Edition(Cyrinia.LM.Enums.Edition.FullEdition)]
        [Newtonsoft.Json.JsonProperty]
        public ValueMaxMin<int> Version { get; protected set; }

        /// <summary>
        /// Unlike every other setting it has no Edition attribute, and it is marked
        /// CantBeFilledFrom.
        /// </summary>
        [DataName("IsBelmetoApproved")]
        [DataNameOver("IsBelmetoApprovedOver")]
        [Default(false)]
        [CantBeFilledFrom]
        [Newtonsoft.Json.JsonProperty]
        public ValueSimple<bool> IsBelmetoApproved { get; protected set; }

        #endregion

        #region Version

        /// <summary>
        /// Overrides the base version query by returning the Total of the Version wrapper, so it
        /// depends on Version having been assigned.
        /// </summary>
        public override int GetVersion()
        {
            return Version.Total;
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Passes the temporary flag straight to BaseSettings and adds no setup of its own.
        /// </summary>
        public PlasticSettings(bool isTemp) : base(isTemp)
        {

        }

        /// <summary>
        /// Passes the data row on to the base constructor; this class does no further reading of
        /// the row.
        /// </summary>
        public PlasticSettings(System.Data.DataRow row) : base(row)
        {

        }

        /// <summary>
        /// Copy constructor that hands the source settings to BaseSettings; nothing extra is copied
        /// here.
        /// </summary>
        public PlasticSettings(PlasticSettings settings) : base(settings)
        {
        }

        /// <summary>
        /// The base constructor runs first with isTemp, and then GUID is overwritten with the given
        /// value, so the caller's guid is the one that stays.
        /// </summary>
        public PlasticSettings(System.Guid guid, bool isTemp) : base(isTemp)
        {
            GUID = guid;
        }

        /// <summary>
        /// Parameterless constructor that relies on the base type's parameterless constructor.
        /// </summary>
        public PlasticSettings()
        {
            
        }
        #endregion
    }
}
