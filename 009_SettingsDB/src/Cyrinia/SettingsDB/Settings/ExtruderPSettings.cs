/*
 * Stores another extruder's settings as a row of the ExtruderP table, with the same parent link
 * and attribute pattern as ExtruderCSettings but a smaller set of values. Each wrapped value is
 * Edition.Live and serialised to JSON. The only computed value scales the nozzle diameter by 1000.
 */
using Cyrinia.LM.Enums;
using Cyrinia.SettingsDB.Attributes;
using Cyrinia.SettingsDB.ValueGeneric;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Cyrinia.SettingsDB.Settings
{
    /// <summary>
    /// 2025.03.31.01 FFF->P and CFC->C
    /// 2022.07.19.01 Start
    /// </summary>
    [TableName("ExtruderP")]
    public class ExtruderPSettings : BaseSettingsWithParent<PrinterSettings>, IExtruder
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
                // Backed by the inherited _parentGuid field; the override adds the ForeignKey link
                // to Printer and the change notice.
                return _parentGuid;
            }
            set
            {
                _parentGuid = value;
                // Raised after the write so listeners read the new parent; the name string must
                // match the property.
                OnPropertyChanged("ParentGUID");
            }
        }

        [DataName("Name")]
        [DataNameOver("NameOver")]
        [Default("FFF Extruder")]
        [Edition(Edition.Live)]
        [JsonProperty]
        public ValueSimple<string> Name { get; protected set; }

        /// <summary>
        /// The offsets span -10000 to 10000 with a default of 0, matching the other extruder class.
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

        /// <summary>
        /// Default 0.4 inside a 0.1 to 4.0 range; this value feeds NozzleDiameterUM.
        /// </summary>
        [DataName("NozzleDiameter")]
        [DataNameOver("NozzleDiameterOver")]
        [Default(0.4)]
        [MinValue(0.1)]
        [MaxValue(4.0)]
        [Edition(Edition.Live)]
        [JsonProperty]
        public ValueMaxMin<double> NozzleDiameter { get; protected set; }
        /// <summary>
        /// Computed on each read, so it is excluded from JSON.
        /// </summary>
        [JsonIgnore]
        public int NozzleDiameterUM
        {
            get
            {
                // The int cast truncates after multiplying by 1000: 0.4 gives 400, 0.4567 gives
                // 456.
                return (int)(NozzleDiameter.Total * 1000);
            }
        }

        /// <summary>
        /// Same range as the other extruder's HeatupSpeed, but the default is 0.8 instead of 1.0.
        /// </summary>
        [DataName("HeatupSpeed")]
        [DataNameOver("HeatupSpeedOver")]
        [Default(0.8)]
        [MinValue(0.1)]
        [MaxValue(100.0)]
        [Edition(Edition.Live)]
        [JsonProperty]
        public ValueMaxMin<double> HeatupSpeed { get; protected set; }

        [DataName("HasFan")]
        [DataNameOver("HasFanOver")]
        [Default(true)]
        [Edition(Edition.Live)]
        [JsonProperty]
        public ValueSimple<bool> HasFan { get; protected set; }

        /// <summary>
        /// Whole-number index limited to 0 through 255.
        /// </summary>
        [DataName("FanIndex")]
        [DataNameOver("FanIndexOver")]
        [Default(0)]
        [MinValue(0)]
        [MaxValue(255)]
        [Edition(Edition.Live)]
        [JsonProperty]
        public ValueMaxMin<int> FanIndex { get; protected set; }

        #endregion
        #region Constructors
        /// <summary>
        /// Creates a record under the given parent; the base constructor handles isTemp.
        /// </summary>
        public ExtruderPSettings(Guid parentGuid, bool isTemp) : base(parentGuid, isTemp) { }
        public ExtruderPSettings(System.Data.DataRow dataRow) : base(dataRow) { }
        public ExtruderPSettings(ExtruderPSettings settings, Guid newParentGuid) : base(settings)
        {
            // Assigned after the base copy, so the copy belongs to the new parent rather than the
            // source's.
            ParentGUID = newParentGuid;
        }
        public ExtruderPSettings() { }
        #endregion
    }
}
