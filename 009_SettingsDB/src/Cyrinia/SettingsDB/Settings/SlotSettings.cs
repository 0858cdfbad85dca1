/*
 * Describes one slot belonging to a printer, stored in the Slots table and linked to its owning
 * PrinterSettings through ParentGUID. It carries an index bounded by attributes to 0 through 256
 * and a slot type.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using Cyrinia.LM.Enums;
using Cyrinia.SettingsDB.Attributes;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.ValueGeneric;
using Newtonsoft.Json;

namespace Cyrinia.SettingsDB.Settings;

[TableName("Slots")]
public class SlotSettings : BaseSettingsWithParent<PrinterSettings>
{
	private ValueMaxMin<int> _slotIndex;

	private ValueSimple<SlotType> _slotType;

	[ForeignKey("Printer")]
	[DataName("ParentGUID")]
	public override Guid ParentGUID
	{
		get
		{
			return _parentGuid;
		}
		set
		{
			// Unlike the session setters, this one raises OnPropertyChanged on every assignment,
			// even when the GUID is unchanged.
			_parentGuid = value;
			OnPropertyChanged("ParentGUID");
		}
	}

	[DataName("SlotIndex")]
	[DataNameOver("SlotIndexOver")]
	[Default(0)]
	[MinValue(0)]
	[MaxValue(256)]
	[JsonProperty]
	public ValueMaxMin<int> SlotIndex
	{
		get
		{
			return _slotIndex;
		}
		// Because the setter is protected, only this class and subclasses can replace the wrapper
		// object.
		protected set
		{
			_slotIndex = value;
		}
	}

	[DataName("SlotType")]
	[DataNameOver("SlotTypeOver")]
	[Default(0)]
	[Edition(Edition.V4)]
	[JsonProperty]
	public ValueSimple<SlotType> SlotType
	{
		get
		{
			return _slotType;
		}
		protected set
		{
			_slotType = value;
		}
	}

	public SlotSettings(Guid parentGuid, bool isTemp)
		: base(parentGuid, isTemp)
	{
	}

	public SlotSettings(DataRow row)
		: base(row)
	{
	}

	/// <summary>
	/// settings is passed to the base constructor, and then ParentGUID is overwritten so the new
	/// instance belongs to newParentGuid. This raises one change notification.
	/// </summary>
	public SlotSettings(SlotSettings settings, Guid newParentGuid)
		: base(settings)
	{
		ParentGUID = newParentGuid;
	}

	public SlotSettings()
	{
	}
}
