/*
 * Holds one material's settings as pairs of properties: a committed value and a pending override
 * whose name ends in "Over", where null means there is no pending change. Edits are staged in the
 * override properties. FixChanges copies each non-null override onto its committed value and then
 * clears every override through ResetChanges. Calling ResetChanges alone drops the staged edits
 * and leaves the committed values as they were. Create builds a fresh instance with a new
 * identifier and committed defaults read from CompositeLimits. OverPropertyNames lists the
 * override properties by name.
 */
using Cyrinia.Aura.Models.Limits;
using System.Diagnostics.CodeAnalysis;
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Models.Entities
{
	/// <summary>
	/// Each setting appears in six places that must stay in step: the property pair, the full
	/// constructor, FixChanges, ResetChanges, Create and OverPropertyNames. When you add or rename
	/// a setting, update all six, or that setting will be skipped when overrides are applied,
	/// cleared or looked up by name.
	/// </summary>
	public class Composite : ISetting, IMaterial
	{
		/// <summary>
		/// Only constructors assign this field, and Id exposes it without a setter. Once an
		/// instance is built, its identity cannot change.
		/// </summary>
		private readonly Guid _id;
		public virtual Guid Id => _id;
		/// <summary>
		/// The private init accessor means only a constructor or an object initializer inside this
		/// class can set it, as Create does. No override property exists for it, so FixChanges and
		/// ResetChanges never touch it.
		/// </summary>
		public Cyrinia.Aura.Models.Enums.Edition Edition { get; private init; }
		/// <summary>
		/// Like Edition, this is fixed once the instance is built and has no override counterpart.
		/// Create always sets it to false. The full constructor takes it from the caller.
		/// </summary>
		public virtual bool IsBelmetoApproved { get; private init; }
		/// <summary>
		/// Version has a public setter but no override property. Applying or discarding changes
		/// therefore leaves it as it is, and any version bump has to be done by whoever calls
		/// FixChanges.
		/// </summary>
		public virtual int Version { get; set; }
		/// <summary>
		/// Name is the committed value. NameOver is the staged replacement, and a null NameOver
		/// means Name is kept when changes are applied.
		/// </summary>
		public virtual string Name { get; set; }
		public virtual string NameOver { get; set; }
		public virtual string FiberName { get; set; }
		public virtual string FiberNameOver { get; set; }
		public virtual string FiberType { get; set; }
		public virtual string FiberTypeOver { get; set; }
		public virtual string FiberManufacturer { get; set; }
		public virtual string FiberManufacturerOver { get; set; }
		public virtual string PlasticName { get; set; }
		public virtual string PlasticNameOver { get; set; }
		public virtual string PlasticType { get; set; }
		public virtual string PlasticTypeOver { get; set; }
		public virtual string PlasticManufacturer { get; set; }
		public virtual string PlasticManufacturerOver { get; set; }
		public virtual string Color { get; set; }
		public virtual string ColorOver { get; set; }
		/// <summary>
		/// For value-type settings, the committed property is non-nullable and its override is the
		/// nullable form of the same type. This lets null mean "no pending change" without taking
		/// away any real value. For example, an override of 0.0 is still applied.
		/// </summary>
		public virtual double FiberDiameter { get; set; }
		public virtual double? FiberDiameterOver { get; set; }
		public virtual double PlasticDiameter { get; set; }
		public virtual double? PlasticDiameterOver { get; set; }
		public virtual double ExtrusionMultiplierP { get; set; }
		public virtual double? ExtrusionMultiplierPOver { get; set; }
		public virtual int TemperaturePrint { get; set; }
		public virtual int? TemperaturePrintOver { get; set; }
		/// <summary>
		/// For flags, the nullable override has three states. Null keeps EnablePreheat as it is,
		/// while true or false replaces it when FixChanges runs.
		/// </summary>
		public virtual bool EnablePreheat { get; set; }
		public virtual bool? EnablePreheatOver { get; set; }
		public virtual int TemperaturePreheat { get; set; }
		public virtual int? TemperaturePreheatOver { get; set; }
		/// <summary>
		/// BedTemperature follows the same pattern. If BedTemperatureOver is 70 when FixChanges
		/// runs, BedTemperature becomes 70 and BedTemperatureOver goes back to null.
		/// </summary>
		public virtual int BedTemperature { get; set; }
		public virtual int? BedTemperatureOver { get; set; }
		public virtual int ChamberTemperature { get; set; }
		public virtual int? ChamberTemperatureOver { get; set; }
		public virtual int TemperatureWait { get; set; }
		public virtual int? TemperatureWaitOver { get; set; }
		public virtual double FirstLayersHeight { get; set; }
		public virtual double? FirstLayersHeightOver { get; set; }
		public virtual int TemperatureOnFLs { get; set; }
		public virtual int? TemperatureOnFLsOver { get; set; }
		public virtual int BedTemperatureOnFLs { get; set; }
		public virtual int? BedTemperatureOnFLsOver { get; set; }
		/// <summary>
		/// The same three-state rule applies to EnablePrintCooling: only a non-null
		/// EnablePrintCoolingOver changes the committed flag.
		/// </summary>
		public virtual bool EnablePrintCooling { get; set; }
		public virtual bool? EnablePrintCoolingOver { get; set; }
		public virtual int RegularFanSpeed { get; set; }
		public virtual int? RegularFanSpeedOver { get; set; }
		public virtual double FirstLayersFanHeight { get; set; }
		public virtual double? FirstLayersFanHeightOver { get; set; }
		public virtual int FirstLayersFanSpeed { get; set; }
		public virtual int? FirstLayersFanSpeedOver { get; set; }
		public virtual double RetractionLengthOnTravel { get; set; }
		public virtual double? RetractionLengthOnTravelOver { get; set; }
		public virtual double RetractionLengthOnToolChange { get; set; }
		public virtual double? RetractionLengthOnToolChangeOver { get; set; }
		public virtual int ExtrusionSpeedP { get; set; }
		public virtual int? ExtrusionSpeedPOver { get; set; }
		public virtual double ExtraLengthP { get; set; }
		public virtual double? ExtraLengthPOver { get; set; }
		public virtual double ExtraLengthPOnToolChange { get; set; }
		public virtual double? ExtraLengthPOnToolChangeOver { get; set; }
		public virtual int RetractionSpeed { get; set; }
		public virtual int? RetractionSpeedOver { get; set; }
		public virtual int ExtrusionSpeedF { get; set; }
		public virtual int? ExtrusionSpeedFOver { get; set; }
		public virtual double ZHopF { get; set; }
		public virtual double? ZHopFOver { get; set; }
		public virtual double ZHopFPauseAdhesion { get; set; }
		public virtual double? ZHopFPauseAdhesionOver { get; set; }
		public virtual double FinishIroningDistance { get; set; }
		public virtual double? FinishIroningDistanceOver { get; set; }
		/// <summary>
		/// These quantity settings are plain doubles with nullable overrides. The class stores them
		/// as given and checks no range against CompositeLimits.
		/// </summary>
		public virtual double LinearDensity { get; set; }
		public virtual double? LinearDensityOver { get; set; }
		public virtual double CostPerSpool { get; set; }
		public virtual double? CostPerSpoolOver { get; set; }
		public virtual double FiberSpoolLength { get; set; }
		public virtual double? FiberSpoolLengthOver { get; set; }
		public virtual double PrimingLineHeight { get; set; }
		public virtual double? PrimingLineHeightOver { get; set; }
		public virtual double PlasticDensity { get; set; }
		public virtual double? PlasticDensityOver { get; set; }
		public virtual double PlasticCostPerSpool { get; set; }
		public virtual double? PlasticCostPerSpoolOver { get; set; }
		public virtual double PlasticSpoolWeight { get; set; }
		public virtual double? PlasticSpoolWeightOver { get; set; }
		/// <summary>
		/// Description is the last pair in every list in this class: constructor, FixChanges,
		/// ResetChanges and OverPropertyNames. Keep that order when adding pairs.
		/// </summary>
		public virtual string Description { get; set; }
		public virtual string DescriptionOver { get; set; }

		/// <summary>
		/// This constructor sets nothing, so the identifier and every property keep their type
		/// defaults. Because it is protected, only derived classes can call it.
		/// </summary>
		protected Composite() { }
		/// <summary>
		/// Create uses this constructor so that it can set only the identifier and fill the rest,
		/// including the private-init Edition and IsBelmetoApproved, through an object initializer.
		/// </summary>
		private Composite(Guid id) => _id = id;
		/// <summary>
		/// Copies every argument one-to-one into the matching property without any check or
		/// defaulting. Override arguments are stored as passed, so an instance can start out with
		/// staged changes that a later FixChanges will apply.
		/// </summary>
		public Composite(Guid id, Cyrinia.Aura.Models.Enums.Edition edition, bool isBelmetoApproved, int version, string name, string nameOver, string fiberName, string fiberNameOver, string fiberType, string fiberTypeOver, string fiberManufacturer, string fiberManufacturerOver, string plasticName, string plasticNameOver, string plasticType, string plasticTypeOver, string plasticManufacturer, string plasticManufacturerOver, string color, string colorOver, double fiberDiameter, double? fiberDiameterOver, double plasticDiameter, double? plasticDiameterOver, double extrusionMultiplierP, double? extrusionMultiplierPOver, int temperaturePrint, int? temperaturePrintOver, bool enablePreheat, bool? enablePreheatOver, int temperaturePreheat, int? temperaturePreheatOver, int bedTemperature, int? bedTemperatureOver, int chamberTemperature, int? chamberTemperatureOver, int temperatureWait, int? temperatureWaitOver, double firstLayersHeight, double? firstLayersHeightOver, int temperatureOnFLs, int? temperatureOnFLsOver, int bedTemperatureOnFLs, int? bedTemperatureOnFLsOver, bool enablePrintCooling, bool? enablePrintCoolingOver, int regularFanSpeed, int? regularFanSpeedOver, double firstLayersFanHeight, double? firstLayersFanHeightOver, int firstLayersFanSpeed, int? firstLayersFanSpeedOver, double retractionLengthOnTravel, double? retractionLengthOnTravelOver, double retractionLengthOnToolChange, double? retractionLengthOnToolChangeOver, int extrusionSpeedP, int? extrusionSpeedPOver, double extraLengthP, double? extraLengthPOver, double extraLengthPOnToolChange, double? extraLengthPOnToolChangeOver, int retractionSpeed, int? retractionSpeedOver, int extrusionSpeedF, int? extrusionSpeedFOver, double zHopF, double? zHopFOver, double zHopFPauseAdhesion, double? zHopFPauseAdhesionOver, double finishIroningDistance, double? finishIroningDistanceOver, double linearDensity, double? linearDensityOver, double costPerSpool, double? costPerSpoolOver, double fiberSpoolLength, double? fiberSpoolLengthOver, double primingLineHeight, double? primingLineHeightOver, double plasticDensity, double? plasticDensityOver, double plasticCostPerSpool, double? plasticCostPerSpoolOver, double plasticSpoolWeight, double? plasticSpoolWeightOver, string description, string descriptionOver)
		{
			// Id has no setter, so the identifier goes straight into the backing field.
			_id = id;
			Edition = edition;
			IsBelmetoApproved = isBelmetoApproved;
			Version = version;
			Name = name;
			NameOver = nameOver;
			FiberName = fiberName;
			FiberNameOver = fiberNameOver;
			FiberType = fiberType;
			FiberTypeOver = fiberTypeOver;
			FiberManufacturer = fiberManufacturer;
			FiberManufacturerOver = fiberManufacturerOver;
			PlasticName = plasticName;
			PlasticNameOver = plasticNameOver;
			PlasticType = plasticType;
			PlasticTypeOver = plasticTypeOver;
			PlasticManufacturer = plasticManufacturer;
			PlasticManufacturerOver = plasticManufacturerOver;
			Color = color;
			ColorOver = colorOver;
			FiberDiameter = fiberDiameter;
			FiberDiameterOver = fiberDiameterOver;
			PlasticDiameter = plasticDiameter;
			PlasticDiameterOver = plasticDiameterOver;
			ExtrusionMultiplierP = extrusionMultiplierP;
			ExtrusionMultiplierPOver = extrusionMultiplierPOver;
			TemperaturePrint = temperaturePrint;
			TemperaturePrintOver = temperaturePrintOver;
			EnablePreheat = enablePreheat;
			EnablePreheatOver = enablePreheatOver;
			TemperaturePreheat = temperaturePreheat;
			TemperaturePreheatOver = temperaturePreheatOver;
			BedTemperature = bedTemperature;
			BedTemperatureOver = bedTemperatureOver;
			ChamberTemperature = chamberTemperature;
			ChamberTemperatureOver = chamberTemperatureOver;
			TemperatureWait = temperatureWait;
			TemperatureWaitOver = temperatureWaitOver;
			FirstLayersHeight = firstLayersHeight;
			FirstLayersHeightOver = firstLayersHeightOver;
			TemperatureOnFLs = temperatureOnFLs;
			TemperatureOnFLsOver = temperatureOnFLsOver;
			BedTemperatureOnFLs = bedTemperatureOnFLs;
			BedTemperatureOnFLsOver = bedTemperatureOnFLsOver;
			EnablePrintCooling = enablePrintCooling;
			EnablePrintCoolingOver = enablePrintCoolingOver;
			RegularFanSpeed = regularFanSpeed;
			RegularFanSpeedOver = regularFanSpeedOver;
			FirstLayersFanHeight = firstLayersFanHeight;
			FirstLayersFanHeightOver = firstLayersFanHeightOver;
			FirstLayersFanSpeed = firstLayersFanSpeed;
			FirstLayersFanSpeedOver = firstLayersFanSpeedOver;
			RetractionLengthOnTravel = retractionLengthOnTravel;
			RetractionLengthOnTravelOver = retractionLengthOnTravelOver;
			RetractionLengthOnToolChange = retractionLengthOnToolChange;
			RetractionLengthOnToolChangeOver = retractionLengthOnToolChangeOver;
			ExtrusionSpeedP = extrusionSpeedP;
			ExtrusionSpeedPOver = extrusionSpeedPOver;
			ExtraLengthP = extraLengthP;
			ExtraLengthPOver = extraLengthPOver;
			ExtraLengthPOnToolChange = extraLengthPOnToolChange;
			ExtraLengthPOnToolChangeOver = extraLengthPOnToolChangeOver;
			RetractionSpeed = retractionSpeed;
			RetractionSpeedOver = retractionSpeedOver;
			ExtrusionSpeedF = extrusionSpeedF;
			ExtrusionSpeedFOver = extrusionSpeedFOver;
			ZHopF = zHopF;
			ZHopFOver = zHopFOver;
			ZHopFPauseAdhesion = zHopFPauseAdhesion;
			ZHopFPauseAdhesionOver = zHopFPauseAdhesionOver;
			FinishIroningDistance = finishIroningDistance;
			FinishIroningDistanceOver = finishIroningDistanceOver;
			LinearDensity = linearDensity;
			LinearDensityOver = linearDensityOver;
			CostPerSpool = costPerSpool;
			CostPerSpoolOver = costPerSpoolOver;
			FiberSpoolLength = fiberSpoolLength;
			FiberSpoolLengthOver = fiberSpoolLengthOver;
			PrimingLineHeight = primingLineHeight;
			PrimingLineHeightOver = primingLineHeightOver;
			PlasticDensity = plasticDensity;
			PlasticDensityOver = plasticDensityOver;
			PlasticCostPerSpool = plasticCostPerSpool;
			PlasticCostPerSpoolOver = plasticCostPerSpoolOver;
			PlasticSpoolWeight = plasticSpoolWeight;
			PlasticSpoolWeightOver = plasticSpoolWeightOver;
			Description = description;
			DescriptionOver = descriptionOver;
		}

		/// <summary>
		/// Commits staged edits. For each pair, a non-null override replaces the committed value
		/// and a null one leaves it alone. For example, with TemperaturePrint 200 and
		/// TemperaturePrintOver 215, the result is TemperaturePrint 215; with TemperaturePrintOver
		/// null, it stays 200. Version, Edition, IsBelmetoApproved and Id are never changed here.
		/// </summary>
		public virtual void FixChanges()
		{
			// String overrides are reference types, so they are checked against null and assigned
			// directly, without .Value.
			if (NameOver != null) Name = NameOver;
			if (FiberNameOver != null) FiberName = FiberNameOver;
			if (FiberTypeOver != null) FiberType = FiberTypeOver;
			if (FiberManufacturerOver != null) FiberManufacturer = FiberManufacturerOver;
			if (PlasticNameOver != null) PlasticName = PlasticNameOver;
			if (PlasticTypeOver != null) PlasticType = PlasticTypeOver;
			if (PlasticManufacturerOver != null) PlasticManufacturer = PlasticManufacturerOver;
			if (ColorOver != null) Color = ColorOver;
			// Nullable overrides are read through .Value only after the null check has passed,
			// since .Value on a null nullable throws.
			if (FiberDiameterOver != null) FiberDiameter = FiberDiameterOver.Value;
			if (PlasticDiameterOver != null) PlasticDiameter = PlasticDiameterOver.Value;
			if (ExtrusionMultiplierPOver != null) ExtrusionMultiplierP = ExtrusionMultiplierPOver.Value;
			if (TemperaturePrintOver != null) TemperaturePrint = TemperaturePrintOver.Value;
			if (EnablePreheatOver != null) EnablePreheat = EnablePreheatOver.Value;
			if (TemperaturePreheatOver != null) TemperaturePreheat = TemperaturePreheatOver.Value;
			if (BedTemperatureOver != null) BedTemperature = BedTemperatureOver.Value;
			if (ChamberTemperatureOver != null) ChamberTemperature = ChamberTemperatureOver.Value;
			if (TemperatureWaitOver != null) TemperatureWait = TemperatureWaitOver.Value;
			if (FirstLayersHeightOver != null) FirstLayersHeight = FirstLayersHeightOver.Value;
			if (TemperatureOnFLsOver != null) TemperatureOnFLs = TemperatureOnFLsOver.Value;
			if (BedTemperatureOnFLsOver != null) BedTemperatureOnFLs = BedTemperatureOnFLsOver.Value;
			if (EnablePrintCoolingOver != null) EnablePrintCooling = EnablePrintCoolingOver.Value;
			if (RegularFanSpeedOver != null) RegularFanSpeed = RegularFanSpeedOver.Value;
			if (FirstLayersFanHeightOver != null) FirstLayersFanHeight = FirstLayersFanHeightOver.Value;
			if (FirstLayersFanSpeedOver != null) FirstLayersFanSpeed = FirstLayersFanSpeedOver.Value;
			if (RetractionLengthOnTravelOver != null) RetractionLengthOnTravel = RetractionLengthOnTravelOver.Value;
			if (RetractionLengthOnToolChangeOver != null) RetractionLengthOnToolChange = RetractionLengthOnToolChangeOver.Value;
			if (ExtrusionSpeedPOver != null) ExtrusionSpeedP = ExtrusionSpeedPOver.Value;
			if (ExtraLengthPOver != null) ExtraLengthP = ExtraLengthPOver.Value;
			if (ExtraLengthPOnToolChangeOver != null) ExtraLengthPOnToolChange = ExtraLengthPOnToolChangeOver.Value;
			if (RetractionSpeedOver != null) RetractionSpeed = RetractionSpeedOver.Value;
			if (ExtrusionSpeedFOver != null) ExtrusionSpeedF = ExtrusionSpeedFOver.Value;
			if (ZHopFOver != null) ZHopF = ZHopFOver.Value;
			if (ZHopFPauseAdhesionOver != null) ZHopFPauseAdhesion = ZHopFPauseAdhesionOver.Value;
			if (FinishIroningDistanceOver != null) FinishIroningDistance = FinishIroningDistanceOver.Value;
			if (LinearDensityOver != null) LinearDensity = LinearDensityOver.Value;
			if (CostPerSpoolOver != null) CostPerSpool = CostPerSpoolOver.Value;
			if (FiberSpoolLengthOver != null) FiberSpoolLength = FiberSpoolLengthOver.Value;
			if (PrimingLineHeightOver != null) PrimingLineHeight = PrimingLineHeightOver.Value;
			if (PlasticDensityOver != null) PlasticDensity = PlasticDensityOver.Value;
			if (PlasticCostPerSpoolOver != null) PlasticCostPerSpool = PlasticCostPerSpoolOver.Value;
			if (PlasticSpoolWeightOver != null) PlasticSpoolWeight = PlasticSpoolWeightOver.Value;
			if (DescriptionOver != null) Description = DescriptionOver;
			// Clearing runs only after every copy. If it ran earlier, all overrides would already
			// be null and nothing would be applied. Because ResetChanges is virtual, an overriding
			// version in a derived class also runs at this point.
			ResetChanges();
		}

		/// <summary>
		/// Drops all staged edits by setting every override to null, and leaves committed values
		/// untouched. Calling it on its own cancels pending changes. After it runs, a call to
		/// FixChanges changes nothing until new overrides are set.
		/// </summary>
		public virtual void ResetChanges()
		{
			// Every override in OverPropertyNames must also be nulled here. A missed one would
			// stay pending and be applied by the next FixChanges.
			NameOver = null;
			FiberNameOver = null;
			FiberTypeOver = null;
			FiberManufacturerOver = null;
			PlasticNameOver = null;
			PlasticTypeOver = null;
			PlasticManufacturerOver = null;
			ColorOver = null;
			FiberDiameterOver = null;
			PlasticDiameterOver = null;
			ExtrusionMultiplierPOver = null;
			TemperaturePrintOver = null;
			EnablePreheatOver = null;
			TemperaturePreheatOver = null;
			BedTemperatureOver = null;
			ChamberTemperatureOver = null;
			TemperatureWaitOver = null;
			FirstLayersHeightOver = null;
			TemperatureOnFLsOver = null;
			BedTemperatureOnFLsOver = null;
			EnablePrintCoolingOver = null;
			RegularFanSpeedOver = null;
			FirstLayersFanHeightOver = null;
			FirstLayersFanSpeedOver = null;
			RetractionLengthOnTravelOver = null;
			RetractionLengthOnToolChangeOver = null;
			ExtrusionSpeedPOver = null;
			ExtraLengthPOver = null;
			ExtraLengthPOnToolChangeOver = null;
			RetractionSpeedOver = null;
			ExtrusionSpeedFOver = null;
			ZHopFOver = null;
			ZHopFPauseAdhesionOver = null;
			FinishIroningDistanceOver = null;
			LinearDensityOver = null;
			CostPerSpoolOver = null;
			FiberSpoolLengthOver = null;
			PrimingLineHeightOver = null;
			PlasticDensityOver = null;
			PlasticCostPerSpoolOver = null;
			PlasticSpoolWeightOver = null;
			DescriptionOver = null;
		}

		/// <summary>
		/// The attribute keeps this factory out of code-coverage results.
		/// </summary>
		[ExcludeFromCodeCoverage]
		public static Composite Create()
		{
			// A new CompositeLimits is made on each call, and only each limit's DefaultValue is
			// read here.
			var limits = new CompositeLimits();
			// Each call gets a new Guid, so two created instances never share an identifier. Only
			// committed properties are set here, so every override starts null and the new
			// instance has no pending changes.
			return new Composite(Guid.NewGuid())
			{
				IsBelmetoApproved = false,
				Version = limits.Version.DefaultValue,
				Edition = limits.Edition.DefaultValue,
				Name = limits.Name.DefaultValue,
				FiberName = limits.FiberName.DefaultValue,
				FiberType = limits.FiberType.DefaultValue,
				FiberManufacturer = limits.FiberManufacturer.DefaultValue,
				PlasticName = limits.PlasticName.DefaultValue,
				PlasticType = limits.PlasticType.DefaultValue,
				PlasticManufacturer = limits.PlasticManufacturer.DefaultValue,
				Color = limits.Color.DefaultValue,
				FiberDiameter = limits.FiberDiameter.DefaultValue,
				PlasticDiameter = limits.PlasticDiameter.DefaultValue,
				ExtrusionMultiplierP = limits.ExtrusionMultiplierP.DefaultValue,
				TemperaturePrint = limits.TemperaturePrint.DefaultValue,
				EnablePreheat = limits.EnablePreheat.DefaultValue,
				TemperaturePreheat = limits.TemperaturePreheat.DefaultValue,
				BedTemperature = limits.BedTemperature.DefaultValue,
				ChamberTemperature = limits.ChamberTemperature.DefaultValue,
				TemperatureWait = limits.TemperatureWait.DefaultValue,
				FirstLayersHeight = limits.FirstLayersHeight.DefaultValue,
				TemperatureOnFLs = limits.TemperatureOnFLs.DefaultValue,
				BedTemperatureOnFLs = limits.BedTemperatureOnFLs.DefaultValue,
				EnablePrintCooling = limits.EnablePrintCooling.DefaultValue,
				RegularFanSpeed = limits.RegularFanSpeed.DefaultValue,
				FirstLayersFanHeight = limits.FirstLayersFanHeight.DefaultValue,
				FirstLayersFanSpeed = limits.FirstLayersFanSpeed.DefaultValue,
				RetractionLengthOnTravel = limits.RetractionLengthOnTravel.DefaultValue,
				RetractionLengthOnToolChange = limits.RetractionLengthOnToolChange.DefaultValue,
				ExtrusionSpeedP = limits.ExtrusionSpeedP.DefaultValue,
				ExtraLengthP = limits.ExtraLengthP.DefaultValue,
				ExtraLengthPOnToolChange = limits.ExtraLengthPOnToolChange.DefaultValue,
				RetractionSpeed = limits.RetractionSpeed.DefaultValue,
				ExtrusionSpeedF = limits.ExtrusionSpeedF.DefaultValue,
				ZHopF = limits.ZHopF.DefaultValue,
				ZHopFPauseAdhesion = limits.ZHopFPauseAdhesion.DefaultValue,
				FinishIroningDistance = limits.FinishIroningDistance.DefaultValue,
				LinearDensity = limits.LinearDensity.DefaultValue,
				CostPerSpool = limits.CostPerSpool.DefaultValue,
				FiberSpoolLength = limits.FiberSpoolLength.DefaultValue,
				PrimingLineHeight = limits.PrimingLineHeight.DefaultValue,
				PlasticDensity = limits.PlasticDensity.DefaultValue,
				PlasticCostPerSpool = limits.PlasticCostPerSpool.DefaultValue,
				PlasticSpoolWeight = limits.PlasticSpoolWeight.DefaultValue,
				Description = limits.Description.DefaultValue
			};
		}

		/// <summary>
		/// Holds the names of the override properties as plain strings, in the same order they are
		/// declared. The compiler does not check these strings, so renaming or adding an override
		/// property needs a matching edit here. The static readonly modifier stops the field from
		/// being reassigned, but the List itself can still be changed through the reference.
		/// </summary>
		public static readonly List<string> OverPropertyNames =
		[
			"NameOver", "FiberNameOver", "FiberTypeOver", "FiberManufacturerOver", "PlasticNameOver", "PlasticTypeOver", "PlasticManufacturerOver", "ColorOver", "FiberDiameterOver", "PlasticDiameterOver", "ExtrusionMultiplierPOver", "TemperaturePrintOver", "EnablePreheatOver", "TemperaturePreheatOver", "BedTemperatureOver", "ChamberTemperatureOver", "TemperatureWaitOver", "FirstLayersHeightOver", "TemperatureOnFLsOver", "BedTemperatureOnFLsOver", "EnablePrintCoolingOver", "RegularFanSpeedOver", "FirstLayersFanHeightOver", "FirstLayersFanSpeedOver", "RetractionLengthOnTravelOver", "RetractionLengthOnToolChangeOver", "ExtrusionSpeedPOver", "ExtraLengthPOver", "ExtraLengthPOnToolChangeOver", "RetractionSpeedOver", "ExtrusionSpeedFOver", "ZHopFOver", "ZHopFPauseAdhesionOver", "FinishIroningDistanceOver", "LinearDensityOver", "CostPerSpoolOver", "FiberSpoolLengthOver", "PrimingLineHeightOver", "PlasticDensityOver", "PlasticCostPerSpoolOver", "PlasticSpoolWeightOver", "DescriptionOver"
		];

	}
}
