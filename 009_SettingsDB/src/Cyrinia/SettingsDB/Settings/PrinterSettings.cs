/*
 * Declares the stored profile of one printer: build volume, home position, travel speeds, heating,
 * retraction and tool-change behaviour, acceleration and jerk limits, kinematics, postprocessor
 * choice and G-code snippets. Every setting except EditionPackage is a ValueSimple or ValueMaxMin
 * wrapper property. Each wrapper is tagged with a data name, a paired "Over" data name, a default
 * and a JsonProperty opt-in; most also carry an edition tag, and ranged ones carry min and max
 * bounds. EditionPackage is the one plain field-backed property, and it raises a change
 * notification. GetVersion hands the Version setting's Total to the base class, and the
 * constructors forward to BaseSettings, one of them also assigning GUID.
 */
using Cyrinia.LM.Enums;
using Cyrinia.SettingsDB.Attributes;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.ValueGeneric;
using Newtonsoft.Json;
using Cyrinia.Aura.Models.Enums;
using System;
using Cyrinia.LM;
using Edition = Cyrinia.LM.Enums.Edition;
using EditionPackage = Cyrinia.LM.Enums.EditionPackage;
using KinematicsType = Cyrinia.SettingsDB.Enums.KinematicsType;

namespace Cyrinia.SettingsDB.Settings
{
	/// <summary>
	/// Bound to the "Printer" table name. BaseSettings supplies GUID, OnPropertyChanged and the
	/// overridable GetVersion, which this class uses without declaring them.
	/// </summary>
	[TableName("Printer")]
	public class PrinterSettings: BaseSettings, IBelmetoApproved, IBaseSettingsWithName, ILicensedSettings
	{
		/// <summary>
		/// JsonIgnore keeps EditionPackage out of Newtonsoft.Json output, while every wrapper
		/// property below is opted in with JsonProperty. It still carries a data name and default
		/// like the others.
		/// </summary>
		[JsonIgnore]
		[DataName("EditionPackage")]
		[Default(Edition.XpressBasic)]
		public EditionPackage EditionPackage
		{ 
			get
			{
				return _editionPackage; 
			}
			// The setter is protected, so only this class or a subclass can change the package.
			protected set
			{ 
				// An assignment equal to the current value returns early, so listeners hear
				// OnPropertyChanged only on a real change; setting the same package twice raises
				// one notification, not two.
				if (_editionPackage == value)
				{ 
					return;
				}
				_editionPackage = value;
				// nameof keeps the reported property name in step if the property is renamed.
				OnPropertyChanged(nameof(EditionPackage));
			} 
		}
		/// <summary>
		/// The backing field is protected too, so a subclass that writes it directly skips the
		/// equality check and the notification.
		/// </summary>
		protected EditionPackage _editionPackage;

		/// <summary>
		/// Name and Description carry the DiscoveryFree edition tag, most settings XpressBasic, and
		/// the G-code strings Professional. The null! initializer only silences the nullable
		/// warning: nothing in this class assigns the property, so it reads null until something
		/// sets it through the protected setter.
		/// </summary>
		[DataName("Name")]
		[DataNameOver("NameOver")]
		[Default("3D Printer")]
		[Edition(Edition.DiscoveryFree)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueSimple<string> Name { get; protected set; } = null!;

		/// <summary>
		/// Integer travel speed with default 100 and bounds 1 and 1000; TravelSpeedZ below shares
		/// those bounds but defaults to 20.
		/// </summary>
		[DataName("TravelSpeedXY")]
		[DataNameOver("TravelSpeedXYOver")]
		[Default(100)]
		[MinValue(1)]
		[MaxValue(1000)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueMaxMin<int> TravelSpeedXY { get; protected set; } = null!;

		[DataName("TravelSpeedZ")]
		[DataNameOver("TravelSpeedZOver")]
		[Default(20)]
		[MinValue(1)]
		[MaxValue(1000)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueMaxMin<int> TravelSpeedZ { get; protected set; } = null!;

		/// <summary>
		/// Build volume per axis as doubles, with default 200 and bounds 10 to 1000000, the same
		/// for X, Y and Z.
		/// </summary>
		[DataName("AreaSizeX")]
		[DataNameOver("AreaSizeXOver")]
		[Default(200d)]
		[MinValue(10d)]
		[MaxValue(1000000d)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueMaxMin<double> AreaSizeX { get; protected set; } = null!;

		[DataName("AreaSizeY")]
		[DataNameOver("AreaSizeYOver")]
		[Default(200d)]
		[MinValue(10d)]
		[MaxValue(1000000d)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueMaxMin<double> AreaSizeY { get; protected set; } = null!;

		[DataName("AreaSizeZ")]
		[DataNameOver("AreaSizeZOver")]
		[Default(200d)]
		[MinValue(10d)]
		[MaxValue(1000000d)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueMaxMin<double> AreaSizeZ { get; protected set; } = null!;

		/// <summary>
		/// Home coordinates may go down to -1000, unlike the area sizes, whose floor is 10; all
		/// three default to 0.
		/// </summary>
		[DataName("HomeXPosition")]
		[DataNameOver("HomeXPositionOver")]
		[Default(0d)]
		[MinValue(-1000d)]
		[MaxValue(1000000d)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueMaxMin<double> HomeXPosition { get; protected set; } = null!;

		[DataName("HomeYPosition")]
		[DataNameOver("HomeYPositionOver")]
		[Default(0d)]
		[MinValue(-1000d)]
		[MaxValue(1000000d)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueMaxMin<double> HomeYPosition { get; protected set; } = null!;

		[DataName("HomeZPosition")]
		[DataNameOver("HomeZPositionOver")]
		[Default(0d)]
		[MinValue(-1000d)]
		[MaxValue(1000000d)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueMaxMin<double> HomeZPosition { get; protected set; } = null!;

		/// <summary>
		/// HasHeatedChamber is a plain flag, and HeatedChamberIndex (0 to 999) and
		/// ChamberHeatupSpeed are separate values; nothing in this class ties them together.
		/// </summary>
		[DataName("HasHeatedChamber")]
		[DataNameOver("HasHeatedChamberOver")]
		[Default(false)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueSimple<bool> HasHeatedChamber { get; protected set; } = null!;

		[DataName("HeatedChamberIndex")]
		[DataNameOver("HeatedChamberIndexOver")]
		[Default(0)]
		[MinValue(0)]
		[MaxValue(999)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueMaxMin<int> HeatedChamberIndex { get; protected set; } = null!;

		/// <summary>
		/// Chamber heat-up defaults to 1.0 and the table heat-up below to 0.68, both bounded 0.1 to
		/// 100.
		/// </summary>
		[DataName("ChamberHeatupSpeed")]
		[DataNameOver("ChamberHeatupSpeedOver")]
		[Default(1.0)]
		[MinValue(0.1)]
		[MaxValue(100d)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueMaxMin<double> ChamberHeatupSpeed { get; protected set; } = null!;

		[DataName("HasHeatedTable")]
		[DataNameOver("HasHeatedTableOver")]
		[Default(false)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueSimple<bool> HasHeatedTable { get; protected set; } = null!;

		[DataName("TableHeatupSpeed")]
		[DataNameOver("TableHeatupSpeedOver")]
		[Default(0.68)]
		[MinValue(0.1)]
		[MaxValue(100d)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueMaxMin<double> TableHeatupSpeed { get; protected set; } = null!;

        /// <summary>
        /// Extra retraction distance, default 0, bounded 0 to 1000.
        /// </summary>
        [DataName("AdditionalRetract")]
        [DataNameOver("AdditionalRetractOver")]
        [Default(0.0)]
        [MinValue(0d)]
        [MaxValue(1000d)]
        [Edition(Edition.XpressBasic)]
        [JsonProperty]
        // ReSharper disable once InconsistentNaming
        public ValueMaxMin<double> AdditionalRetract { get; protected set; } = null!;

        /// <summary>
        /// Defaults to false, so no unretract before a tool change unless enabled.
        /// </summary>
        [DataName("DoUnretractBeforeToolChange")]
        [DataNameOver("DoUnretractBeforeToolChangeOver")]
        [Default(false)]
        [Edition(Edition.XpressBasic)]
        [JsonProperty]
        // ReSharper disable once InconsistentNaming
        public ValueSimple<bool> DoUnretractBeforeToolChange { get; protected set; } = null!;

        /// <summary>
        /// Defaults to 10, the same Z distance the default start and end G-code use; bounds 0 to
        /// 1000.
        /// </summary>
        [DataName("ZLiftOnToolchange")]
		[DataNameOver("ZLiftOnToolchangeOver")]
		[Default(10.0)]
		[MinValue(0d)]
		[MaxValue(1000d)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueMaxMin<double> ZLiftOnToolchange { get; protected set; } = null!;

		/// <summary>
		/// Accelerations are on by default, while the UseJerks flag below defaults to off.
		/// </summary>
		[DataName("UseAccelerations")]
		[DataNameOver("UseAccelerationsOver")]
		[Default(true)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueSimple<bool> UseAccelerations { get; protected set; } = null!;

		/// <summary>
		/// The inset-0 acceleration caps at 10000 while RegularAcceleration caps at 100000, ten
		/// times higher; defaults are 5000 and 3000, both with a floor of 50.
		/// </summary>
		[DataName("Inset0Acceleration")]
		[DataNameOver("Inset0AccelerationOver")]
		[Default(5000)]
		[MinValue(50)]
		[MaxValue(10000)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueMaxMin<int> Inset0Acceleration { get; protected set; } = null!;

		[DataName("RegularAcceleration")]
		[DataNameOver("RegularAccelerationOver")]
		[Default(3000)]
		[MinValue(50)]
		[MaxValue(100000)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueMaxMin<int> RegularAcceleration { get; protected set; } = null!;

		[DataName("UseJerks")]
		[DataNameOver("UseJerksOver")]
		[Default(false)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueSimple<bool> UseJerks { get; protected set; } = null!;

		/// <summary>
		/// Jerk values here are integers from 1 to 100, defaulting to 5 for inset 0 and 20 for
		/// regular moves.
		/// </summary>
		[DataName("Inset0Jerk")]
		[DataNameOver("Inset0JerkOver")]
		[Default(5)]
		[MinValue(1)]
		[MaxValue(100)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueMaxMin<int> Inset0Jerk { get; protected set; } = null!;

		[DataName("RegularJerk")]
		[DataNameOver("RegularJerkOver")]
		[Default(20)]
		[MinValue(1)]
		[MaxValue(100)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueMaxMin<int> RegularJerk { get; protected set; } = null!;

		/// <summary>
		/// The property shares its type's name, so the default spells out the full enum namespace
		/// to keep the reference unambiguous; the alias at the top points to the same SettingsDB
		/// enum.
		/// </summary>
		[DataName("KinematicsType")]
		[DataNameOver("KinematicsTypeOver")]
		[Default(Cyrinia.SettingsDB.Enums.KinematicsType.CoreXY)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueSimple<KinematicsType> KinematicsType { get; protected set; } = null!;

		/// <summary>
		/// Integer buffer size, default 16, bounds 1 to 50000.
		/// </summary>
		[DataName("BlocksBufferSize")]
		[DataNameOver("BlocksBufferSizeOver")]
		[Default(16)]
		[MinValue(1)]
		[MaxValue(50000)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueMaxMin<int> BlocksBufferSize { get; protected set; } = null!;

		/// <summary>
		/// Retract acceleration defaults to 10000 and shares the 1 to 500000 bounds of the per-axis
		/// accelerations below.
		/// </summary>
		[DataName("DefaultAccelerationRetract")]
		[DataNameOver("DefaultAccelerationRetractOver")]
		[Default(10000d)]
		[MinValue(1d)]
		[MaxValue(500000d)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueMaxMin<double> DefaultAccelerationRetract { get; protected set; } = null!;

		/// <summary>
		/// Per-axis defaults are X 1000, Y 1000, Z 45 and E 800, all bounded 1 to 500000.
		/// </summary>
		[DataName("DefaultAccelerationX")]
		[DataNameOver("DefaultAccelerationXOver")]
		[Default(1000d)]  // M204 X{mm/c2}
		[MinValue(1d)]
		[MaxValue(500000d)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueMaxMin<double> DefaultAccelerationX { get; protected set; } = null!;

		[DataName("DefaultAccelerationY")]
		[DataNameOver("DefaultAccelerationYOver")]
		[Default(1000d)]  // M204 Y{mm/c2}
		[MinValue(1d)]
		[MaxValue(500000d)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueMaxMin<double> DefaultAccelerationY { get; protected set; } = null!;

		[DataName("DefaultAccelerationZ")]
		[DataNameOver("DefaultAccelerationZOver")]
		[Default(45d)]  // M204 Z{mm/c2}
		[MinValue(1d)]
		[MaxValue(500000d)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueMaxMin<double> DefaultAccelerationZ { get; protected set; } = null!;

		[DataName("DefaultAccelerationE")]
		[DataNameOver("DefaultAccelerationEOver")]
		[Default(800d)]  // M204 E{mm/c2}
		[MinValue(1d)]
		[MaxValue(500000d)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueMaxMin<double> DefaultAccelerationE { get; protected set; } = null!;

		// https://all3dp.com/2/cura-guide-marlins-jerk-control/
		[DataName("DefaultJerkX")]
		[DataNameOver("DefaultJerkXOver")]
		[Default(10.0)]
		[MinValue(0.01)]
		[MaxValue(5000d)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueMaxMin<double> DefaultJerkX { get; protected set; } = null!;  //Difference between top speeds of 2 continuous segments with different directions (counted as linear speed at given direction)

		/// <summary>
		/// Mirrors DefaultJerkX: default 10.0, bounds 0.01 to 5000.
		/// </summary>
		[DataName("DefaultJerkY")]
		[DataNameOver("DefaultJerkYOver")]
		[Default(10.0)]
		[MinValue(0.01)]
		[MaxValue(5000d)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueMaxMin<double> DefaultJerkY { get; protected set; } = null!;  //Difference between top speeds of 2 continuous segments with different directions (counted as linear speed at given direction)

		/// <summary>
		/// Z jerk defaults far lower, at 0.4, with the same 0.01 to 5000 bounds.
		/// </summary>
		[DataName("DefaultJerkZ")]
		[DataNameOver("DefaultJerkZOver")]
		[Default(0.4)]
		[MinValue(0.01)]
		[MaxValue(5000d)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueMaxMin<double> DefaultJerkZ { get; protected set; } = null!; //Actual difference between speeds will be multiplied by 2 (Z adds up and down motion)

		/// <summary>
		/// Extruder jerk has a floor of 1 rather than the 0.01 used for the X, Y and Z jerks.
		/// </summary>
		[DataName("DefaultJerkE")]
		[DataNameOver("DefaultJerkEOver")]
		[Default(5d)]
		[MinValue(1d)]
		[MaxValue(5000d)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueMaxMin<double> DefaultJerkE { get; protected set; } = null!; //Jerk for extruder retraction.

		/// <summary>
		/// The enum comes from the Aura models namespace and defaults to Marlin; as with
		/// KinematicsType, the full namespace avoids the clash with the property's own name.
		/// </summary>
		[DataName("PostprocessorType")]
		[DataNameOver("PostprocessorTypeOver")]
		[Default(Cyrinia.Aura.Models.Enums.PostprocessorType.Marlin)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueSimple<PostprocessorType> PostprocessorType { get; protected set; } = null!;

		/// <summary>
		/// Defaults to false, that is, absolute extrusion distances.
		/// </summary>
		[DataName("UseRelativeExtrusionDistances")]
		[DataNameOver("UseRelativeExtrusionDistancesOver")]
		[Default(false)]
		[Edition(Edition.XpressBasic)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueSimple<bool> UseRelativeExtrusionDistances { get; protected set; } = null!;

		/// <summary>
		/// The default is a single G1 move to Z10 at feed 900. The trailing newline lets any text
		/// appended after it start on its own line.
		/// </summary>
		[DataName("StartGCode")]
		[DataNameOver("StartGCodeOver")]
		[Default("G1 Z10 F900\n")]
		[Edition(Edition.Professional)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueSimple<string> StartGCode { get; protected set; } = null!;

		/// <summary>
		/// The default order matters. G91 switches to relative moves, so G1 Z10 raises the head by
		/// 10 from where it stopped (Z 50 becomes 60). G90 then restores absolute mode before G28
		/// homes. Without G91 the same line would move to absolute Z10 and could lower the head.
		/// </summary>
		[DataName("EndGCode")]
		[DataNameOver("EndGCodeOver")]
		[Default("G91\nG1 Z10 F900\nG90\nG28\n")]
		[Edition(Edition.Professional)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueSimple<string> EndGCode { get; protected set; } = null!;

		[DataName("Description")]
		[DataNameOver("DescriptionOver")]
		[Default("")]
		[Edition(Edition.DiscoveryFree)]
		[JsonProperty]
		// ReSharper disable once InconsistentNaming
		public ValueSimple<string> Description { get; protected set; } = null!;

	    /// <summary>
	    /// The only setting here without an edition tag; it is the only one marked
	    /// CantBeFilledFrom.
	    /// </summary>
	    [DataName("IsBelmetoApproved")]
	    [DataNameOver("IsBelmetoApprovedOver")]
	    [Default(false)]
	    [CantBeFilledFrom]
	    [JsonProperty]
        // ReSharper disable once InconsistentNaming
        public ValueSimple<bool> IsBelmetoApproved { get; protected set; } = null!;

	    /// <summary>
	    /// Integer version, default 1, floor 0.
	    /// </summary>
	    [DataName("Version")]
	    [DataNameOver("VersionOver")]
	    [Default(1)]
	    [MinValue(0)]
	    [MaxValue(214748364)]
	    [Edition(Edition.DiscoveryFree)]
	    [JsonProperty]
        // ReSharper disable once InconsistentNaming
        public ValueMaxMin<int> Version { get; protected set; } = null!;

	    /// <summary>
	    /// Returns the wrapper's Total rather than the wrapper itself, so it depends on Version
	    /// having been assigned first.
	    /// </summary>
	    public override int GetVersion()
	    {
	        return Version.Total;
	    }

        /// <summary>
        /// The before and after extruder-change snippets are both Professional-tagged strings with
        /// an empty default.
        /// </summary>
        [DataName("GCodeBeforeExtruderChange")]
        [DataNameOver("GCodeBeforeExtruderChangeOver")]
        [Default("")]
        [Edition(Edition.Professional)]
        [JsonProperty]
        public ValueSimple<string> GCodeBeforeExtruderChange { get; protected set; } = null!;

        [DataName("GCodeAfterExtruderChange")]
        [DataNameOver("GCodeAfterExtruderChangeOver")]
        [Default("")]
        [Edition(Edition.Professional)]
        [JsonProperty]
        public ValueSimple<string> GCodeAfterExtruderChange { get; protected set; } = null!;

        /// <summary>
        /// Forwards the temporary flag to BaseSettings unchanged.
        /// </summary>
        public PrinterSettings(bool isTemp) : base(isTemp)
		{ }

		/// <summary>
		/// Builds the settings from a database row by passing it straight to the base constructor.
		/// </summary>
		public PrinterSettings(System.Data.DataRow row) : base(row)
		{ }

		/// <summary>
		/// Copy constructor; the Settings.PrinterSettings qualifier names this same class.
		/// </summary>
		public PrinterSettings(Settings.PrinterSettings settings) : base(settings)
		{ }

		/// <summary>
		/// GUID is assigned after base(isTemp) has run, so the supplied guid replaces any value the
		/// base constructor set.
		/// </summary>
		public PrinterSettings(Guid guid, bool isTemp) : base(isTemp)
		{
			GUID = guid;
		}

		/// <summary>
		/// Implicitly runs BaseSettings' parameterless constructor and assigns nothing else.
		/// </summary>
		public PrinterSettings()
		{ }
	}
}
