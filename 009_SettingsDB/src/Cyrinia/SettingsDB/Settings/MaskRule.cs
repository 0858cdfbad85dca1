/*
 * Holds a set of layer and infill overrides tied by ParentGUID to an EntityWithLayupData parent,
 * ordered by Priority and LayerIndex. Each override is a value object whose attributes give its
 * stored column name, default, range, and the editions and mask types it applies to. SyncEdition
 * reads those attributes by reflection and sets each value's IsEnabled from the licensed edition
 * and, where tagged, the rule's current mask type. Constructors that subscribe to MaskType's
 * PropertyChanged rerun that sync whenever the mask type reports the matching change. The
 * profile-based constructor seeds every override from a ProfileSettings before the first sync.
 */
using Cyrinia.LM;
using Cyrinia.LM.Enums;
using Cyrinia.SettingsDB.Attributes;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Helpers;
using Cyrinia.SettingsDB.ValueGeneric;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Linq;
using System.Reflection;
using Cyrinia.SettingsDB.Settings.Profile;
using Cyrinia.SettingsDB.Settings.ProjectSettings;
using License = Cyrinia.LM.License;

namespace Cyrinia.SettingsDB.Settings
{
	[TableName("MaskRule")]
	public class MaskRule : BaseSettingsWithParent<EntityWithLayupData>
	{
		/// <summary>
		/// Builds the rule from a stored row. MaskType must be non-null once the base constructor
		/// returns, because the subscription dereferences it.
		/// </summary>
		public MaskRule(DataRow row)
			: base(row)
		{
			MaskType.PropertyChanged += OnMaskTypeOnPropertyChanged;
		}

		/// <summary>
		/// Creates a rule for a parent without attaching the mask-type handler. Mask-type changes
		/// on this instance won't resync enablement unless a handler is attached elsewhere.
		/// </summary>
		public MaskRule(Guid parentGuid, bool isTemp)
			: base(parentGuid, isTemp)
		{
		}

		/// <summary>
		/// Copies another settings object of the same parent type, then hooks mask-type changes on
		/// whatever MaskType instance the copy left in place.
		/// </summary>
		public MaskRule(BaseSettingsWithParent<EntityWithLayupData> settings)
			: base(settings)
		{
			MaskType.PropertyChanged += OnMaskTypeOnPropertyChanged;
		}

		public MaskRule(BaseSettingsWithParent<EntityWithLayupData> settings, Guid parentGuid, bool isTemp) : this(settings)
		{
			MaskType.PropertyChanged += OnMaskTypeOnPropertyChanged;
			// Assigned after the copy constructor runs, so these replace any parent and temp flag
			// the copied settings carried.
			ParentGUID = parentGuid;
			IsTemp = isTemp;
		}

		/// <summary>
		/// Leaves every value property null, so SyncEdition must not run on this instance until the
		/// Edition-tagged properties are assigned.
		/// </summary>
		public MaskRule()
		{
		}

		/// <summary>
		/// Creates a rule whose overrides start from the profile's current values, with the mask
		/// type fixed at INTERNAL_MASK whatever the profile holds.
		/// </summary>
		public MaskRule(int priority, int layerIndex, ProfileSettings profile, Guid parentGuid, bool isTemp) : base(parentGuid, isTemp)
		{
			Priority = priority;
			LayerIndex = layerIndex;
			MaskType = new ValueSimple<MaskType>(Enums.MaskType.INTERNAL_MASK, null);

			// Each profile value's Clone() result is cast back to the concrete value type. The
			// cast throws InvalidCastException if a Clone returns a different type.
			InfillSTopLayerCount = (ValueMaxMin<int>)profile.InfillSTopLayerCount.Clone();
			InfillSBottomLayerCount = (ValueMaxMin<int>)profile.InfillSBottomLayerCount.Clone();
			Inset0Count = (ValueMaxMin<int>)profile.Inset0Count.Clone();
			InsetXPCount = (ValueMaxMin<int>)profile.InsetXPCount.Clone();

			GenerateFiberPerimeters = (ValueSimple<bool>)profile.GenerateFiberPerimeters.Clone();
			InsetFOuterCount = (ValueMaxMin<int>)profile.InsetFOuterCount.Clone();
			InsetFInnerCount = (ValueMaxMin<int>)profile.InsetFInnerCount.Clone();
			InsetXPOuterWithFiberCount = (ValueMaxMin<int>)profile.InsetXPOuterWithFiberCount.Clone();
			InsetXPInnerWithFiberCount = (ValueMaxMin<int>)profile.InsetXPInnerWithFiberCount.Clone();

			GenerateFiberInfill = (ValueSimple<bool>)profile.GenerateFiberInfill.Clone();
			InfillFType = (ValueSimple<FiberInfillType>)profile.InfillFType.Clone();
			InfillFRhombicFillDensity = (ValueMaxMin<int>)profile.InfillFRhombicFillDensity.Clone();
			InfillFRhombicFirstRibAngle = (ValueMaxMin<int>)profile.InfillFRhombicFirstRibAngle.Clone();
			InfillFRhombicSecondRibAngle = (ValueMaxMin<int>)profile.InfillFRhombicSecondRibAngle.Clone();
			InfillFAnisogridFillDensity = (ValueMaxMin<int>)profile.InfillFAnisogridFillDensity.Clone();
			InfillFAnisogridFillAngle = (ValueMaxMin<int>)profile.InfillFAnisogridFillAngle.Clone();
			InfillFAnisogridRibsAngle = (ValueMaxMin<int>)profile.InfillFAnisogridRibsAngle.Clone();
			InfillFIsogridFillDensity = (ValueMaxMin<int>)profile.InfillFIsogridFillDensity.Clone();
			InfillFIsogridFillAngle = (ValueMaxMin<int>)profile.InfillFIsogridFillAngle.Clone();
			InfillFTetragridFillDensity = (ValueMaxMin<int>)profile.InfillFTetragridFillDensity.Clone();
			InfillFTetragridFillAngle = (ValueMaxMin<int>)profile.InfillFTetragridFillAngle.Clone();
			InfillFTetragridRibsAngle = (ValueMaxMin<int>)profile.InfillFTetragridRibsAngle.Clone();
			InfillFTetragridSideAngle = (ValueMaxMin<int>)profile.InfillFTetragridSideAngle.Clone();
			InfillFSolidAngleList = (ValueSimple<string>)profile.InfillFSolidAngleList.Clone();

			InfillPCellularFillDensity = (ValueMaxMin<int>)profile.InfillPCellularFillDensity.Clone();
			InfillPCellularFillType = (ValueSimple<InfillType>)profile.InfillPCellularFillType.Clone();
			InfillPCellularFillAngle = (ValueMaxMin<double>)profile.InfillPCellularFillAngle.Clone();
			InfillPCellularFillAngleStep = (ValueMaxMin<double>)profile.InfillPCellularFillAngleStep.Clone();

			// Must follow all the assignments above: SyncEdition dereferences every Edition-tagged
			// property and would throw on one still null.
			SyncEdition();
			SetPropertyChangedReference();

			// Subscribed last, so the initial sync above runs once directly rather than through
			// the handler.
			MaskType.PropertyChanged += OnMaskTypeOnPropertyChanged;
		}


		/// <summary>
		/// Stored under a DataName column but left out of JSON. The empty-string default keeps the
		/// ModelName.Equals call in EqualsWithoutTemp from starting on a null receiver.
		/// </summary>
		[JsonIgnore]
		[DataName("ModelName")]
		public string ModelName { get; set; } = "";

		[JsonIgnore]
		[DataName("ModelType")]
		public string ModelType { get; set; } = "";

		[JsonIgnore]
		[DataName("Model")]
		public string Model { get; set; } = "";

		/// <summary>
		/// A plain int rather than an IValue, so SyncEdition skips it even though it carries
		/// DataName.
		/// </summary>
		[DataName("LayerIndex")]
		public int LayerIndex { get; set; }

		#region Метод-события

		protected void OnMaskTypeOnPropertyChanged(object o, PropertyChangedEventArgs e)
		{
			// Reacts only to the property name returned by the resource lookup; any other change
			// notification from MaskType is ignored.
			if (e.PropertyName == ResourceStrings.atm(27255))
			{
				SyncEdition();
			}
		}

		#endregion

		#region Синхронизация редакции значений с -(LM)

		public override void SyncEdition()
		{
			// GetProperties returns public instance properties, including inherited ones, so
			// DataName-tagged properties of base classes are visited too.
			var properties = GetType().GetProperties().Where(e => e.GetCustomAttributes(typeof(DataNameAttribute), true).Any()).ToList();
			foreach (var prop in properties)
			{
				// An Edition attribute makes enablement depend on the license; otherwise the
				// branch below forces the value on.
				if (prop.GetCustomAttributes(typeof(EditionAttribute), true).Any())
				{
					var editionAttr = (EditionAttribute)prop.GetCustomAttribute(typeof(EditionAttribute));
					var edition = editionAttr.ValueEdition;

					// The MaskType attribute is optional. When present, a second flag test against
					// the rule's current mask value is combined with the edition test.
					var maskTypeAttr = (MaskTypeAttribute)prop.GetCustomAttribute(typeof(MaskTypeAttribute));
					MaskType? maskType = maskTypeAttr?.ValueMaskType;

					// Uses the non-short-circuit & on the two results, so both flag tests are
					// evaluated and the value is enabled only when both pass. For example,
					// Inset0Count carries only FULL_MASK, so its mask test compares FULL_MASK with
					// the rule's current mask, while InsetXPCount's test uses INTERNAL_MASK |
					// FULL_MASK.
					if (maskType != null)
					{
						((IValue)prop.GetValue(this)).IsEnabled = edition.ANDFlags(License.Edition) & maskType.Value.ANDFlags(MaskType.Total);
					}
					else
					{
						((IValue)prop.GetValue(this)).IsEnabled = edition.ANDFlags(License.Edition);
					}
				}
				else
				{
					// Properties without an Edition attribute are enabled whenever they hold an
					// IValue. Strings, ints, Guids and null values fail the pattern match and are
					// left untouched.
					if (prop.GetValue(this) is IValue value)
					{
						value.IsEnabled = true;
					}
				}
			}
		}

		#endregion

		#region Свойства правила

		/// <summary>
		/// Carries no MaskType attribute, so only the edition test governs it. Replacing this
		/// object through the protected setter leaves the subscribed handler on the old instance.
		/// </summary>
		[DataName("MaskType")]
		[Default(4)]
		[DataNameOver("MaskTypeOver")]
		[Edition(Edition.Nano | Edition.Standart | Edition.Multicolour)]
		[JsonProperty]
		public ValueSimple<MaskType> MaskType { get; protected set; }

		/// <summary>
		/// Restricted to the Multicolour edition and to FULL_MASK alone, so it stays disabled while
		/// the rule's mask value fails the FULL_MASK test.
		/// </summary>
		[DataName("Inset0Count")]
		[Default(1)]
		[MinValue(0)]
		[MaxValue(10000)]
		[DataNameOver("Inset0CountOver")]
		[Edition(Edition.Multicolour)]
		[MaskType(Enums.MaskType.FULL_MASK)]
		[JsonProperty]
		public ValueMaxMin<int> Inset0Count { get; protected set; }

		[DataName("GenerateFiberPerimeters")]
		[Default(false)]
		[DataNameOver("GenerateFiberPerimetersOver")]
		[Edition(Edition.Nano | Edition.Standart | Edition.Multicolour)]
		[MaskType(Enums.MaskType.INTERNAL_MASK | Enums.MaskType.FULL_MASK)]
		[JsonProperty]
		public ValueSimple<bool> GenerateFiberPerimeters { get; protected set; }

		[DataName("InsetXPCount")]
		[Default(2)]
		[MinValue(0)]
		[MaxValue(10000)]
		[DataNameOver("InsetXPCountOver")]
		[Edition(Edition.Nano | Edition.Standart | Edition.Multicolour)]
		[MaskType(Enums.MaskType.INTERNAL_MASK | Enums.MaskType.FULL_MASK)]
		[JsonProperty]
		public ValueMaxMin<int> InsetXPCount { get; protected set; }

		[DataName("InsetFOuterCount")]
		[Default(2)]
		[MinValue(0)]
		[MaxValue(10000)]
		[DataNameOver("InsetFOuterCountOver")]
		[Edition(Edition.Nano | Edition.Standart | Edition.Multicolour)]
		[MaskType(Enums.MaskType.INTERNAL_MASK | Enums.MaskType.FULL_MASK)]
		[JsonProperty]
		public ValueMaxMin<int> InsetFOuterCount { get; protected set; }

		[DataName("InsetFInnerCount")]
		[Default(2)]
		[MinValue(0)]
		[MaxValue(10000)]
		[DataNameOver("InsetFInnerCountOver")]
		[Edition(Edition.Nano | Edition.Standart | Edition.Multicolour)]
		[MaskType(Enums.MaskType.INTERNAL_MASK | Enums.MaskType.FULL_MASK)]
		[JsonProperty]
		public ValueMaxMin<int> InsetFInnerCount { get; protected set; }

		/// <summary>
		/// Omits Nano from its editions, unlike the inset counts above, so it is disabled under a
		/// Nano license regardless of mask type.
		/// </summary>
		[DataName("InsetXPOuterWithFiberCount")]
		[Default(1)]
		[MinValue(0)]
		[MaxValue(10000)]
		[DataNameOver("InsetXPOuterWithFiberCountOver")]
		[Edition(Edition.Standart | Edition.Multicolour)]
		[MaskType(Enums.MaskType.INTERNAL_MASK | Enums.MaskType.FULL_MASK)]
		[JsonProperty]
		public ValueMaxMin<int> InsetXPOuterWithFiberCount { get; protected set; }

		[DataName("InsetXPInnerWithFiberCount")]
		[Default(1)]
		[MinValue(0)]
		[MaxValue(10000)]
		[DataNameOver("InsetXPInnerWithFiberCountOver")]
		[Edition(Edition.Standart | Edition.Multicolour)]
		[MaskType(Enums.MaskType.INTERNAL_MASK | Enums.MaskType.FULL_MASK)]
		[JsonProperty]
		public ValueMaxMin<int> InsetXPInnerWithFiberCount { get; protected set; }

		[DataName("GenerateFiberInfill")]
		[Default(false)]
		[DataNameOver("GenerateFiberInfillOver")]
		[Edition(Edition.Nano | Edition.Standart | Edition.Multicolour)]
		[MaskType(Enums.MaskType.INTERNAL_MASK | Enums.MaskType.FULL_MASK)]
		[JsonProperty]
		public ValueSimple<bool> GenerateFiberInfill { get; protected set; }

		[DataName("InfillFType")]
		[Default(FiberInfillType.CELLULAR_ISOGRID)]
		[DataNameOver("InfillFTypeOver")]
		[Edition(Edition.Nano | Edition.Standart | Edition.Multicolour)]
		[MaskType(Enums.MaskType.INTERNAL_MASK | Enums.MaskType.FULL_MASK)]
		[JsonProperty]
		public ValueSimple<FiberInfillType> InfillFType { get; protected set; }

		[DataName("InfillFRhombicFillDensity")]
		[Default(30)]
		[MinValue(0)]
		[MaxValue(100)]
		[DataNameOver("InfillFRhombicFillDensityOver")]
		[Edition(Edition.Nano | Edition.Standart | Edition.Multicolour)]
		[MaskType(Enums.MaskType.INTERNAL_MASK | Enums.MaskType.FULL_MASK)]
		[JsonProperty]
		public ValueMaxMin<int> InfillFRhombicFillDensity { get; protected set; }

		[DataName("InfillFRhombicFirstRibAngle")]
		[Default(0)]
		[MinValue(0)]
		[MaxValue(180)]
		[DataNameOver("InfillFRhombicFirstRibAngleOver")]
		[Edition(Edition.Nano | Edition.Standart | Edition.Multicolour)]
		[MaskType(Enums.MaskType.INTERNAL_MASK | Enums.MaskType.FULL_MASK)]
		[JsonProperty]
		public ValueMaxMin<int> InfillFRhombicFirstRibAngle { get; protected set; }

		[DataName("InfillFRhombicSecondRibAngle")]
		[Default(90)]
		[MinValue(0)]
		[MaxValue(180)]
		[DataNameOver("InfillFRhombicSecondRibAngleOver")]
		[Edition(Edition.Nano | Edition.Standart | Edition.Multicolour)]
		[MaskType(Enums.MaskType.INTERNAL_MASK | Enums.MaskType.FULL_MASK)]
		[JsonProperty]
		public ValueMaxMin<int> InfillFRhombicSecondRibAngle { get; protected set; }

		[DataName("InfillFAnisogridFillDensity")]
		[Default(30)]
		[MinValue(0)]
		[MaxValue(100)]
		[DataNameOver("InfillFAnisogridFillDensityOver")]
		[Edition(Edition.Nano | Edition.Standart | Edition.Multicolour)]
		[MaskType(Enums.MaskType.INTERNAL_MASK | Enums.MaskType.FULL_MASK)]
		[JsonProperty]
		public ValueMaxMin<int> InfillFAnisogridFillDensity { get; protected set; }

		[DataName("InfillFAnisogridFillAngle")]
		[Default(0)]
		[MinValue(0)]
		[MaxValue(180)]
		[DataNameOver("InfillFAnisogridFillAngleOver")]
		[Edition(Edition.Nano | Edition.Standart | Edition.Multicolour)]
		[MaskType(Enums.MaskType.INTERNAL_MASK | Enums.MaskType.FULL_MASK)]
		[JsonProperty]
		public ValueMaxMin<int> InfillFAnisogridFillAngle { get; protected set; }

		[DataName("InfillFAnisogridRibsAngle")]
		[Default(30)]
		[MinValue(5)]
		[MaxValue(170)]
		[DataNameOver("InfillFAnisogridRibsAngleOver")]
		[Edition(Edition.Nano | Edition.Standart | Edition.Multicolour)]
		[MaskType(Enums.MaskType.INTERNAL_MASK | Enums.MaskType.FULL_MASK)]
		[JsonProperty]
		public ValueMaxMin<int> InfillFAnisogridRibsAngle { get; protected set; }

		[DataName("InfillFIsogridFillDensity")]
		[Default(30)]
		[MinValue(0)]
		[MaxValue(100)]
		[DataNameOver("InfillFIsogridFillDensityOver")]
		[Edition(Edition.Nano | Edition.Standart | Edition.Multicolour)]
		[MaskType(Enums.MaskType.INTERNAL_MASK | Enums.MaskType.FULL_MASK)]
		[JsonProperty]
		public ValueMaxMin<int> InfillFIsogridFillDensity { get; protected set; }

		[DataName("InfillFIsogridFillAngle")]
		[Default(0)]
		[MinValue(0)]
		[MaxValue(180)]
		[DataNameOver("InfillFIsogridFillAngleOver")]
		[Edition(Edition.Nano | Edition.Standart | Edition.Multicolour)]
		[MaskType(Enums.MaskType.INTERNAL_MASK | Enums.MaskType.FULL_MASK)]
		[JsonProperty]
		public ValueMaxMin<int> InfillFIsogridFillAngle { get; protected set; }

		/// <summary>
		/// The tetragrid group carries no MaskType attribute, so only the edition test governs its
		/// four values and mask-type changes leave them as they are.
		/// </summary>
		[DataName("InfillFTetragridFillDensity")]
		[Default(30)]
		[MinValue(0)]
		[MaxValue(80)]
		[DataNameOver("InfillFTetragridFillDensityOver")]
		[Edition(Edition.Nano | Edition.Standart | Edition.Multicolour)]
		[JsonProperty]
		public ValueMaxMin<int> InfillFTetragridFillDensity { get; protected set; }

		[DataName("InfillFTetragridFillAngle")]
		[Default(0)]
		[MinValue(0)]
		[MaxValue(180)]
		[DataNameOver("InfillFTetragridFillAngleOver")]
		[Edition(Edition.Nano | Edition.Standart | Edition.Multicolour)]
		[JsonProperty]
		public ValueMaxMin<int> InfillFTetragridFillAngle { get; protected set; }

		[DataName("InfillFTetragridRibsAngle")]
		[Default(30)]
		[MinValue(5)]
		[MaxValue(170)]
		[DataNameOver("InfillFTetragridRibsAngleOver")]
		[Edition(Edition.Nano | Edition.Standart | Edition.Multicolour)]
		[JsonProperty]
		public ValueMaxMin<int> InfillFTetragridRibsAngle { get; protected set; }

		/// <summary>
		/// Has a narrower range than the other angles, 10 to 89 rather than 0 to 180.
		/// </summary>
		[DataName("InfillFTetragridSideAngle")]
		[Default(60)]
		[MinValue(10)]
		[MaxValue(89)]
		[DataNameOver("InfillFTetragridSideAngleOver")]
		[Edition(Edition.Nano | Edition.Standart | Edition.Multicolour)]
		[JsonProperty]
		public ValueMaxMin<int> InfillFTetragridSideAngle { get; protected set; }

		/// <summary>
		/// Defaults to a string rather than a numeric value. The rule keeps it as text in a
		/// ValueSimple, with no range attributes applied.
		/// </summary>
		[DataName("InfillFSolidAngleList")]
		[Default("0/60/-60")]
		[DataNameOver("InfillFSolidAngleListOver")]
		[Edition(Edition.Nano | Edition.Standart | Edition.Multicolour)]
		[MaskType(Enums.MaskType.INTERNAL_MASK | Enums.MaskType.FULL_MASK)]
		[JsonProperty]
		public ValueSimple<string> InfillFSolidAngleList { get; protected set; }

		[DataName("InfillPCellularFillDensity")]
		[Default(50)]
		[MinValue(0)]
		[MaxValue(100)]
		[DataNameOver("InfillPCellularFillDensityOver")]
		[Edition(Edition.Nano | Edition.Standart | Edition.Multicolour)]
		[MaskType(Enums.MaskType.INTERNAL_MASK | Enums.MaskType.FULL_MASK)]
		[JsonProperty]
		public ValueMaxMin<int> InfillPCellularFillDensity { get; protected set; }

		[DataName("InfillPCellularFillType")]
		[Default(InfillType.GRID)]
		[DataNameOver("InfillPCellularFillTypeOver")]
		[Edition(Edition.Standart | Edition.Multicolour)]
		[MaskType(Enums.MaskType.INTERNAL_MASK | Enums.MaskType.FULL_MASK)]
		[JsonProperty]
		public ValueSimple<InfillType> InfillPCellularFillType { get; protected set; }

		/// <summary>
		/// The fill angle runs from 0 to 360, while the step below also allows negative values down
		/// to -360.
		/// </summary>
		[DataName("InfillPCellularFillAngle")]
		[Default(0d)]
		[MinValue(0d)]
		[MaxValue(360d)]
		[DataNameOver("InfillPCellularFillAngleOver")]
		[Edition(Edition.Standart | Edition.Multicolour)]
		[MaskType(Enums.MaskType.INTERNAL_MASK | Enums.MaskType.FULL_MASK)]
		[JsonProperty]
		public ValueMaxMin<double> InfillPCellularFillAngle { get; protected set; }

		[DataName("InfillPCellularFillAngleStep")]
		[Default(0d)]
		[MinValue(-360d)]
		[MaxValue(360d)]
		[DataNameOver("InfillPCellularFillAngleStepOver")]
		[Edition(Edition.Standart | Edition.Multicolour)]
		[MaskType(Enums.MaskType.INTERNAL_MASK | Enums.MaskType.FULL_MASK)]
		[JsonProperty]
		public ValueMaxMin<double> InfillPCellularFillAngleStep { get; protected set; }

		/// <summary>
		/// Like Inset0Count, the top and bottom counts are tagged FULL_MASK only, so they follow
		/// the stricter mask test.
		/// </summary>
		[DataName("InfillSTopLayerCount")]
		[Default(3)]
		[MinValue(0)]
		[MaxValue(10000)]
		[DataNameOver("InfillSTopLayerCountOver")]
		[Edition(Edition.Standart | Edition.Multicolour)]
		[MaskType(Enums.MaskType.FULL_MASK)]
		[JsonProperty]
		public ValueMaxMin<int> InfillSTopLayerCount { get; protected set; }

		[DataName("InfillSBottomLayerCount")]
		[Default(3)]
		[MinValue(0)]
		[MaxValue(10000)]
		[DataNameOver("InfillSBottomLayerCountOver")]
		[Edition(Edition.Standart | Edition.Multicolour)]
		[MaskType(Enums.MaskType.FULL_MASK)]
		[JsonProperty]
		public ValueMaxMin<int> InfillSBottomLayerCount { get; protected set; }

		/// <summary>
		/// Plain int with a notifying setter. It is not an IValue, so SyncEdition never touches it.
		/// </summary>
		[DataName("Priority")]
		public int Priority
		{
			get
			{
				return _priority;
			}
			set
			{
				_priority = value;
				// Raises the notification on every assignment, even when the value is unchanged,
				// under the name returned by the resource lookup.
				OnPropertyChanged(ResourceStrings.atm(27244));
			}
		}
		/// <summary>
		/// Writing this field directly bypasses the change notification raised by the setter.
		/// </summary>
		protected int _priority;

		#endregion

		#region Parent

		/// <summary>
		/// Overridden to attach the foreign-key link to the EntityWithLayupData table alongside its
		/// stored column name.
		/// </summary>
		[ForeignKey("EntityWithLayupData")]
		[DataName("ParentGUID")]
		public override Guid ParentGUID { get; set; }

		#endregion

		#region Equal

		public override bool EqualsWithoutTemp(object obj)
		{
			// The base comparison runs first, so any difference it detects returns false before
			// the rule-specific fields are read.
			if (!base.EqualsWithoutTemp(obj))
			{
				return false;
			}

			// The cast throws if obj is not a MaskRule, so it relies on the base check having
			// failed for other types.
			var f = (MaskRule)obj;
			// Compares only layer index, priority and the three model strings; the override value
			// objects aren't compared here. Both string tests are ordinal.
			return f.LayerIndex == LayerIndex
				   && f.Priority == Priority
				   && f.ModelName.Equals(ModelName)
				   && f.ModelType == ModelType
				   && f.Model == Model;
		}

		#endregion
	}
}
