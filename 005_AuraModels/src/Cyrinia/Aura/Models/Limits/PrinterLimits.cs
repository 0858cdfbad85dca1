/*
 * Holds one printer profile's settings as typed wrapper objects. Each private field is built
 * inline from an Edition mask and a value; the numeric ones go through ValueInfoLimit, which takes
 * three numbers after the mask. Each field is exposed by a get/set property that hands out or
 * replaces the wrapper object itself, so a new PrinterLimits starts from these built-in values and
 * callers overwrite entries one at a time. No method here links fields, so pairs such as
 * HasHeatedTable and TableHeatupSpeed are stored independently.
 */
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Models.Limits
{
	public class PrinterLimits
	{
		/// <summary>
		/// The enum values are written as Enums.Edition because, inside this class, a bare Edition
		/// in an expression resolves to the property below, whose type is ValueInfo&lt;Edition&gt;
		/// and has no OPEN member. In the generic argument, Edition is read as a type, so there it
		/// needs no prefix.
		/// </summary>
		private ValueInfo<Edition> edition = new ValueInfo<Edition>(Enums.Edition.OPEN, Enums.Edition.OPEN);
		public ValueInfo<Edition> Edition { get => this.edition; set => this.edition = value; }

		/// <summary>
		/// The mask combines three Edition flags with bitwise OR, so this one wrapper is tagged for
		/// every listed edition at once. nameof(name) turns the field name into text at compile
		/// time, giving "*name*"; renaming the field changes this placeholder string too.
		/// </summary>
		private ValueInfo<string> name = new ValueInfo<string>(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, $"*{nameof(name)}*");
		public ValueInfo<string> Name { get => this.name; set => this.name = value; }

		/// <summary>
		/// The travel speeds are ValueInfoLimit&lt;int&gt;, so only whole numbers fit. The numeric
		/// settings from here to Version take the same four arguments: the mask, then three
		/// numbers.
		/// </summary>
		private ValueInfoLimit<int> travelspeedxy = new ValueInfoLimit<int>(Enums.Edition.OPEN, 100, 1, 1000);
		public ValueInfoLimit<int> TravelSpeedXY { get => this.travelspeedxy; set => this.travelspeedxy = value; }

		private ValueInfoLimit<int> travelspeedz = new ValueInfoLimit<int>(Enums.Edition.OPEN, 20, 1, 1000);
		public ValueInfoLimit<int> TravelSpeedZ { get => this.travelspeedz; set => this.travelspeedz = value; }

		/// <summary>
		/// Integer literals such as 200 are converted implicitly to double for the double-typed
		/// limits, so 200 and 200.0 build the same wrapper.
		/// </summary>
		private ValueInfoLimit<double> areasizex = new ValueInfoLimit<double>(Enums.Edition.OPEN, 200, 10, 1000000);
		public ValueInfoLimit<double> AreaSizeX { get => this.areasizex; set => this.areasizex = value; }

		private ValueInfoLimit<double> areasizey = new ValueInfoLimit<double>(Enums.Edition.OPEN, 200, 10, 1000000);
		public ValueInfoLimit<double> AreaSizeY { get => this.areasizey; set => this.areasizey = value; }

		private ValueInfoLimit<double> areasizez = new ValueInfoLimit<double>(Enums.Edition.OPEN, 200, 10, 1000000);
		public ValueInfoLimit<double> AreaSizeZ { get => this.areasizez; set => this.areasizez = value; }

		/// <summary>
		/// The home positions use the same double wrapper as the area sizes but a different set of
		/// numbers, including a negative one.
		/// </summary>
		private ValueInfoLimit<double> homexposition = new ValueInfoLimit<double>(Enums.Edition.OPEN, 0, -1000, 1000000);
		public ValueInfoLimit<double> HomeXPosition { get => this.homexposition; set => this.homexposition = value; }

		private ValueInfoLimit<double> homeyposition = new ValueInfoLimit<double>(Enums.Edition.OPEN, 0, -1000, 1000000);
		public ValueInfoLimit<double> HomeYPosition { get => this.homeyposition; set => this.homeyposition = value; }

		private ValueInfoLimit<double> homezposition = new ValueInfoLimit<double>(Enums.Edition.OPEN, 0, -1000, 1000000);
		public ValueInfoLimit<double> HomeZPosition { get => this.homezposition; set => this.homezposition = value; }

		/// <summary>
		/// The chamber flag and the two chamber numbers below are separate fields, and setting the
		/// flag does not change them.
		/// </summary>
		private ValueInfo<bool> hasheatedchamber = new ValueInfo<bool>(Enums.Edition.OPEN, false);
		public ValueInfo<bool> HasHeatedChamber { get => this.hasheatedchamber; set => this.hasheatedchamber = value; }

		private ValueInfoLimit<int> heatedchamberindex = new ValueInfoLimit<int>(Enums.Edition.OPEN, 0, 1, 999);
		public ValueInfoLimit<int> HeatedChamberIndex { get => this.heatedchamberindex; set => this.heatedchamberindex = value; }

		/// <summary>
		/// The third number, 1.1, is passed as a double literal, unlike the whole numbers used for
		/// most neighbouring limits.
		/// </summary>
		private ValueInfoLimit<double> chamberheatupspeed = new ValueInfoLimit<double>(Enums.Edition.OPEN, 1, 1.1, 100);
		public ValueInfoLimit<double> ChamberHeatupSpeed { get => this.chamberheatupspeed; set => this.chamberheatupspeed = value; }

		/// <summary>
		/// As with the chamber, the table flag and TableHeatupSpeed are stored independently of
		/// each other.
		/// </summary>
		private ValueInfo<bool> hasheatedtable = new ValueInfo<bool>(Enums.Edition.OPEN, false);
		public ValueInfo<bool> HasHeatedTable { get => this.hasheatedtable; set => this.hasheatedtable = value; }

		private ValueInfoLimit<double> tableheatupspeed = new ValueInfoLimit<double>(Enums.Edition.OPEN, 0.68, 0.1, 100);
		public ValueInfoLimit<double> TableHeatupSpeed { get => this.tableheatupspeed; set => this.tableheatupspeed = value; }

		private ValueInfoLimit<double> additionalretract = new ValueInfoLimit<double>(Enums.Edition.OPEN, 0, 0, 1000);
		public ValueInfoLimit<double> AdditionalRetract { get => this.additionalretract; set => this.additionalretract = value; }

		private ValueInfo<bool> dounretractbeforetoolchange = new ValueInfo<bool>(Enums.Edition.OPEN, false);
		public ValueInfo<bool> DoUnretractBeforeToolChange { get => this.dounretractbeforetoolchange; set => this.dounretractbeforetoolchange = value; }

		/// <summary>
		/// Both ZLiftOnToolChange and AdditionalRetract use 0 as their third number, unlike the
		/// travel speeds, which use 1.
		/// </summary>
		private ValueInfoLimit<double> zliftontoolchange = new ValueInfoLimit<double>(Enums.Edition.OPEN, 10, 0, 1000);
		public ValueInfoLimit<double> ZLiftOnToolChange { get => this.zliftontoolchange; set => this.zliftontoolchange = value; }

		/// <summary>
		/// Acceleration use starts enabled while UseJerks starts disabled, so a fresh profile
		/// differs between these two switches.
		/// </summary>
		private ValueInfo<bool> useaccelerations = new ValueInfo<bool>(Enums.Edition.OPEN, true);
		public ValueInfo<bool> UseAccelerations { get => this.useaccelerations; set => this.useaccelerations = value; }

		/// <summary>
		/// Inset0Acceleration and RegularAcceleration take the same range numbers and differ only
		/// in the second argument, 5000 versus 3000.
		/// </summary>
		private ValueInfoLimit<int> inset0acceleration = new ValueInfoLimit<int>(Enums.Edition.OPEN, 5000, 50, 10000);
		public ValueInfoLimit<int> Inset0Acceleration { get => this.inset0acceleration; set => this.inset0acceleration = value; }

		private ValueInfoLimit<int> regularacceleration = new ValueInfoLimit<int>(Enums.Edition.OPEN, 3000, 50, 10000);
		public ValueInfoLimit<int> RegularAcceleration { get => this.regularacceleration; set => this.regularacceleration = value; }

		private ValueInfo<bool> usejerks = new ValueInfo<bool>(Enums.Edition.OPEN, false);
		public ValueInfo<bool> UseJerks { get => this.usejerks; set => this.usejerks = value; }

		private ValueInfoLimit<int> inset0jerk = new ValueInfoLimit<int>(Enums.Edition.OPEN, 5, 1, 100);
		public ValueInfoLimit<int> Inset0Jerk { get => this.inset0jerk; set => this.inset0jerk = value; }

		private ValueInfoLimit<int> regularjerk = new ValueInfoLimit<int>(Enums.Edition.OPEN, 20, 1, 100);
		public ValueInfoLimit<int> RegularJerk { get => this.regularjerk; set => this.regularjerk = value; }

		/// <summary>
		/// This is qualified as Enums.KinematicsType for the same reason as Edition: the property
		/// of that name would otherwise be found first and has no CoreXY member.
		/// </summary>
		private ValueInfo<KinematicsType> kinematicstype = new ValueInfo<KinematicsType>(Enums.Edition.OPEN, Enums.KinematicsType.CoreXY);
		public ValueInfo<KinematicsType> KinematicsType { get => this.kinematicstype; set => this.kinematicstype = value; }

		private ValueInfoLimit<int> blocksbuffersize = new ValueInfoLimit<int>(Enums.Edition.OPEN, 16, 1, 50000);
		public ValueInfoLimit<int> BlocksBufferSize { get => this.blocksbuffersize; set => this.blocksbuffersize = value; }

		/// <summary>
		/// The per-axis defaults share the range numbers 1 and 500000; only the second argument
		/// varies, for example 45 for Z against 1000 for X and Y.
		/// </summary>
		private ValueInfoLimit<double> defaultaccelerationretract = new ValueInfoLimit<double>(Enums.Edition.OPEN, 10000, 1, 500000);
		public ValueInfoLimit<double> DefaultAccelerationRetract { get => this.defaultaccelerationretract; set => this.defaultaccelerationretract = value; }

		private ValueInfoLimit<double> defaultaccelerationx = new ValueInfoLimit<double>(Enums.Edition.OPEN, 1000, 1, 500000);
		public ValueInfoLimit<double> DefaultAccelerationX { get => this.defaultaccelerationx; set => this.defaultaccelerationx = value; }

		private ValueInfoLimit<double> defaultaccelerationy = new ValueInfoLimit<double>(Enums.Edition.OPEN, 1000, 1, 500000);
		public ValueInfoLimit<double> DefaultAccelerationY { get => this.defaultaccelerationy; set => this.defaultaccelerationy = value; }

		private ValueInfoLimit<double> defaultaccelerationz = new ValueInfoLimit<double>(Enums.Edition.OPEN, 45, 1, 500000);
		public ValueInfoLimit<double> DefaultAccelerationZ { get => this.defaultaccelerationz; set => this.defaultaccelerationz = value; }

		private ValueInfoLimit<double> defaultacceleratione = new ValueInfoLimit<double>(Enums.Edition.OPEN, 800, 1, 500000);
		public ValueInfoLimit<double> DefaultAccelerationE { get => this.defaultacceleratione; set => this.defaultacceleratione = value; }

		/// <summary>
		/// The X, Y and Z jerk wrappers use 0.01 as their third number, but DefaultJerkE further
		/// down uses 1.
		/// </summary>
		private ValueInfoLimit<double> defaultjerkx = new ValueInfoLimit<double>(Enums.Edition.OPEN, 10, 0.01, 5000);
		public ValueInfoLimit<double> DefaultJerkX { get => this.defaultjerkx; set => this.defaultjerkx = value; }

		private ValueInfoLimit<double> defaultjerky = new ValueInfoLimit<double>(Enums.Edition.OPEN, 10, 0.01, 5000);
		public ValueInfoLimit<double> DefaultJerkY { get => this.defaultjerky; set => this.defaultjerky = value; }

		private ValueInfoLimit<double> defaultjerkz = new ValueInfoLimit<double>(Enums.Edition.OPEN, 0.4, 0.01, 5000);
		public ValueInfoLimit<double> DefaultJerkZ { get => this.defaultjerkz; set => this.defaultjerkz = value; }

		private ValueInfoLimit<double> defaultjerke = new ValueInfoLimit<double>(Enums.Edition.OPEN, 5, 1, 5000);
		public ValueInfoLimit<double> DefaultJerkE { get => this.defaultjerke; set => this.defaultjerke = value; }

		/// <summary>
		/// Enums.PostprocessorType is needed here because the PostprocessorType property shadows
		/// the enum name in expressions.
		/// </summary>
		private ValueInfo<PostprocessorType> postprocessortype = new ValueInfo<PostprocessorType>(Enums.Edition.OPEN, Enums.PostprocessorType.MARLIN);
		public ValueInfo<PostprocessorType> PostprocessorType { get => this.postprocessortype; set => this.postprocessortype = value; }

		private ValueInfo<bool> userelativeextrusiondistances = new ValueInfo<bool>(Enums.Edition.OPEN, false);
		public ValueInfo<bool> UseRelativeExtrusionDistances { get => this.userelativeextrusiondistances; set => this.userelativeextrusiondistances = value; }

		/// <summary>
		/// StartGCode and EndGCode are tagged for EXT and OPEN only, leaving out NEAT, which Name
		/// and Description include. Through nameof, their placeholders are "*startgcode*" and
		/// "*endgcode*".
		/// </summary>
		private ValueInfo<string> startgcode = new ValueInfo<string>(Enums.Edition.EXT | Enums.Edition.OPEN, $"*{nameof(startgcode)}*");
		public ValueInfo<string> StartGCode { get => this.startgcode; set => this.startgcode = value; }

		private ValueInfo<string> endgcode = new ValueInfo<string>(Enums.Edition.EXT | Enums.Edition.OPEN, $"*{nameof(endgcode)}*");
		public ValueInfo<string> EndGCode { get => this.endgcode; set => this.endgcode = value; }

		/// <summary>
		/// Description starts as an empty string rather than a nameof placeholder like Name.
		/// </summary>
		private ValueInfo<string> description = new ValueInfo<string>(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, "");
		public ValueInfo<string> Description { get => this.description; set => this.description = value; }

		/// <summary>
		/// Version is one of the few fields tagged for all three editions, and it is held as an int
		/// wrapper with 0 as its third number.
		/// </summary>
		private ValueInfoLimit<int> version = new ValueInfoLimit<int>(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, 1, 0, 214748364);
		public ValueInfoLimit<int> Version { get => this.version; set => this.version = value; }
	}
}
