/*
 * Stores one extruder's settings as a row of the ExtruderC table, tied to a parent printer through
 * ParentGUID. Each setting is a wrapped value whose attributes give its column name, an override
 * column name and a default, plus a min and max for numbers. Every wrapped value is marked
 * Edition.Live and serialised to JSON. Three read-only integer properties scale doubles by 1000
 * and stay out of JSON. Building, loading from a DataRow and copying are passed to the base class.
 */
using Cyrinia.SettingsDB.ValueGeneric;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Cyrinia.SettingsDB.Attributes;
using Cyrinia.LM.Enums;
using Newtonsoft.Json;

namespace Cyrinia.SettingsDB.Settings
{
        /// <summary>
        /// 2025.03.31.01 FFF->P and CFC->C
        /// 2022.07.19.01 Start
        /// 2024.11.20.01 NozzleContactRadius (in 03.00.01)
        /// 2025.05.12.01 NozzleContactRadiusExtended for the extended place. This is only a setting in CFC, PURE will not get cut out from Version 2.0.0
        /// </summary>
    [TableName("ExtruderC")]
    public class ExtruderCSettings : BaseSettingsWithParent<PrinterSettings>, IExtruder
    {
        #region Properties
        /// <summary>
        /// Should not be changed for Unity
        /// </summary>
        [ForeignKey("Printer")]
        [DataName("ParentGUID")]
        public override Guid ParentGUID
        {
            get
            {
                // Backed by the inherited _parentGuid field; this override adds the ForeignKey
                // link to Printer and the change notice.
                return _parentGuid;
            }
            set
            {
                _parentGuid = value;
                // Raised after the field is written, so a listener that reads ParentGUID sees the
                // new value; the string must match the property name for name-based listeners.
                OnPropertyChanged("ParentGUID");
            }
        }

        /// <summary>
        /// Text and flag values use ValueSimple and carry no MinValue or MaxValue attributes, while
        /// numbers use ValueMaxMin with both.
        /// </summary>
        [DataName("Name")]
        [DataNameOver("NameOver")]
        [Default("CFC Extruder")]
        [Edition(Edition.Live)]
        [JsonProperty]
        public ValueSimple<string> Name { get; protected set; }

        /// <summary>
        /// All three offsets share the same range of -10000 to 10000 with a default of 0.
        /// </summary>
        [DataName("OffsetX")]
        [DataNameOver("OffsetXOver")]
        [Default(0.0)]
        [MinValue(-10000.0)]
        [MaxValue(10000.0)]
        [Edition(Edition.Live)]
        [JsonProperty]
        public ValueMaxMin<double> OffsetX { get; protected set; }

        [DataName("OffsetY")]
        [DataNameOver("OffsetYOver")]
        [Default(0.0)]
        [MinValue(-10000.0)]
        [MaxValue(10000.0)]
        [Edition(Edition.Live)]
        [JsonProperty]
        public ValueMaxMin<double> OffsetY { get; protected set; }

        [DataName("OffsetZ")]
        [DataNameOver("OffsetZOver")]
        [Default(0.0)]
        [MinValue(-10000.0)]
        [MaxValue(10000.0)]
        [Edition(Edition.Live)]
        [JsonProperty]
        public ValueMaxMin<double> OffsetZ { get; protected set; }

        [DataName("NozzleCDiameter")]
        [DataNameOver("NozzleCDiameterOver")]
        [Default(0.7)]
        [MinValue(0.1)]
        [MaxValue(4.0)]
        [Edition(Edition.Live)]
        [JsonProperty]
        public ValueMaxMin<double> NozzleCDiameter { get; protected set; }

        [DataName("CutDistance")]
        [DataNameOver("CutDistanceOver")]
        [Default(40.0)]
        [MinValue(1.0)]
        [MaxValue(1000.0)]
        [Edition(Edition.Live)]
        [JsonProperty]
        public ValueMaxMin<double> CutDistance { get; protected set; }
        /// <summary>
        /// Kept out of JSON because it is computed from CutDistance on each read rather than
        /// stored.
        /// </summary>
        [JsonIgnore]
        public int CutDistanceUM
        {
            get
            {
                // Multiplies by 1000 and the int cast truncates toward zero instead of rounding:
                // the default 40.0 gives 40000, and 12.3456 gives 12345.
                return (int)(CutDistance.Total * 1000);
            }
        }

        [DataName("FiberRestartLength")]
        [DataNameOver("FiberRestartLengthOver")]
        [Default(42.0)]
        [MinValue(0.0)]
        [MaxValue(1000.0)]
        [Edition(Edition.Live)]
        [JsonProperty]
        public ValueMaxMin<double> FiberRestartLength { get; protected set; }

        [DataName("HeatupSpeed")]
        [DataNameOver("HeatupSpeedOver")]
        [Default(1.0)]
        [MinValue(0.1)]
        [MaxValue(100.0)]
        [Edition(Edition.Live)]
        [JsonProperty]
        public ValueMaxMin<double> HeatupSpeed { get; protected set; }

        /// <summary>
        /// Whole-number index limited to 0 through 255; nothing in this class ties it to HasFan.
        /// </summary>
        [DataName("FanIndex")]
        [DataNameOver("FanIndexOver")]
        [Default(0)]
        [MinValue(0)]
        [MaxValue(255)]
        [Edition(Edition.Live)]
        [JsonProperty]
        public ValueMaxMin<int> FanIndex { get; protected set; }

        [DataName("HasFan")]
        [DataNameOver("HasFanOver")]
        [Default(true)]
        [Edition(Edition.Live)]
        [JsonProperty]
        public ValueSimple<bool> HasFan { get; protected set; }

        /// <summary>
        /// The default is five newline-terminated command lines held in one string, so the stored
        /// text ends with a newline.
        /// </summary>
        [DataName("CutCode")]
        [DataNameOver("CutCodeOver")]
        [Default("M400\nM280 P0 S160\nG4 P200\nM280 P0 S90\nM400\n")]
        [Edition(Edition.Live)]
        [JsonProperty]
        public ValueSimple<string> CutCode { get; protected set; }

        [DataName("NozzleContactRadius")]
        [DataNameOver("NozzleContactRadiusOver")]
        [Default(1.2)]
        [MinValue(0.0)]
        [MaxValue(10.0)]
        [Edition(Edition.Live)]
        [JsonProperty]
        public ValueMaxMin<double> NozzleContactRadius { get; protected set; }
        [JsonIgnore]
        public int NozzleContactRadiusUM
        {
            get
            {
                // Same truncating x1000 scale as CutDistanceUM: the default 1.2 gives 1200.
                return (int)(NozzleContactRadius.Total * 1000);
            }
        }

        [DataName("NozzleContactRadiusExtended")]
        [DataNameOver("NozzleContactRadiusExtendedOver")]
        [Default(1.2)]
        [MinValue(0.0)]
        [MaxValue(10.0)]
        [Edition(Edition.Live)]
        [JsonProperty]
        public ValueMaxMin<double> NozzleContactRadiusExtended { get; protected set; }

        [JsonIgnore]
        public int NozzleContactRadiusExtendedUM
        {
            get
            {
                // Reads NozzleContactRadiusExtended, which has its own column and default, with
                // the same truncating x1000 scale as NozzleContactRadiusUM.
                return (int)(NozzleContactRadiusExtended.Total * 1000);
            }
        }

        #endregion
        #region Constructors
        /// <summary>
        /// Creates a record under the given parent, with the isTemp flag handled by the base
        /// constructor.
        /// </summary>
        public ExtruderCSettings(Guid parentGuid, bool isTemp) : base(parentGuid, isTemp) { }
        /// <summary>
        /// Fills the settings from a database row through the base constructor.
        /// </summary>
        public ExtruderCSettings(System.Data.DataRow row) : base(row) { }
        public ExtruderCSettings(ExtruderCSettings settings, Guid parentGuid) : base(settings)
        {
            // Set after the base copy, so the copy is attached to the new parent instead of
            // keeping the source's parent.
            ParentGUID = parentGuid;
        }
        /// <summary>
        /// Leaves all setup to the base class's parameterless constructor.
        /// </summary>
        public ExtruderCSettings() { }
        #endregion
    }
}
