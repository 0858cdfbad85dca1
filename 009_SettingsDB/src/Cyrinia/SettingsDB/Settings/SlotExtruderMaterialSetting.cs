/*
 * Links one printer slot to up to two extruders and two materials by Guid, stored in the
 * SlotExtruderMaterial table through attribute-mapped foreign keys. A record is loaded from a
 * DataRow, created for a parent slot, or copied onto another slot. The IsContainerFor overloads
 * then test whether it belongs to a given slot, slot list, extruder or material. Each test needs
 * both a Guid match and the same IsTemp flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Linq;
using Cyrinia.SettingsDB.Attributes;
using Cyrinia.SettingsDB.Settings.Profile;
using Cyrinia.SettingsDB.ValueGeneric;

namespace Cyrinia.SettingsDB.Settings;

[TableName("SlotExtruderMaterial")]
public class SlotExtruderMaterialSetting : BaseSettingsContainer
{
	protected Guid _printerSlotGuid;

	protected Guid? _extruderCGuid;

	protected Guid? _extruderPGuid;

	protected Guid? _plasticGuid;

	protected Guid? _compositeGuid;

	[ForeignKey("Slots")]
	[DataName("PrinterSlotGuid")]
	public Guid PrinterSlotGuid
	{
		get
		{
			return _printerSlotGuid;
		}
		// Unlike the nullable setters below, this raises a change notification even when the value
		// is unchanged.
		protected set
		{
			_printerSlotGuid = value;
			OnPropertyChanged("PrinterSlotGuid");
		}
	}

	[ForeignKey("ExtruderC")]
	[DataName("ExtruderCGuid")]
	public Guid? ExtruderCGuid
	{
		get
		{
			return _extruderCGuid;
		}
		set
		{
			// Lifted equality on Guid? treats two nulls as equal, so assigning null over null
			// raises no notification.
			if (!(_extruderCGuid == value))
			{
				_extruderCGuid = value;
				OnPropertyChanged("ExtruderCGuid");
			}
		}
	}

	[ForeignKey("ExtruderP")]
	[DataName("ExtruderPGuid")]
	public Guid? ExtruderPGuid
	{
		get
		{
			return _extruderPGuid;
		}
		set
		{
			if (!(_extruderPGuid == value))
			{
				_extruderPGuid = value;
				OnPropertyChanged("ExtruderPGuid");
			}
		}
	}

	[ForeignKey("Plastic")]
	[DataName("PlasticGuid")]
	public Guid? PlasticGuid
	{
		get
		{
			return _plasticGuid;
		}
		set
		{
			if (!(_plasticGuid == value))
			{
				_plasticGuid = value;
				OnPropertyChanged("PlasticGuid");
			}
		}
	}

	[ForeignKey("Composite")]
	[DataName("CompositeGuid")]
	public Guid? CompositeGuid
	{
		get
		{
			return _compositeGuid;
		}
		set
		{
			if (!(_compositeGuid == value))
			{
				_compositeGuid = value;
				OnPropertyChanged("CompositeGuid");
			}
		}
	}

	public SlotExtruderMaterialSetting(DataRow row)
		: base(row)
	{
	}

	/// <summary>
	/// Copies all four links but attaches the copy to newParentGuid, and carries over the source's
	/// temp flag through the base constructor.
	/// </summary>
	public SlotExtruderMaterialSetting(SlotExtruderMaterialSetting settings, Guid newParentGuid)
		: base(settings.IsTemp)
	{
		PrinterSlotGuid = newParentGuid;
		ExtruderCGuid = settings.ExtruderCGuid;
		ExtruderPGuid = settings.ExtruderPGuid;
		PlasticGuid = settings.PlasticGuid;
		CompositeGuid = settings.CompositeGuid;
	}

	public SlotExtruderMaterialSetting(Guid parentGuid, bool isTemp)
		: base(isTemp)
	{
		PrinterSlotGuid = parentGuid;
	}

	public SlotExtruderMaterialSetting()
	{
	}

	public bool IsContainerFor(SlotSettings slot)
	{
		if (PrinterSlotGuid == slot.GUID)
		{
			return IsTemp == slot.IsTemp;
		}
		return false;
	}

	public bool IsContainerFor(List<SlotSettings> slots)
	{
		// True if any slot in the list matches both Guid and temp flag; an empty list gives false.
		return slots.Where((SlotSettings e) => PrinterSlotGuid == e.GUID && IsTemp == e.IsTemp).Any();
	}

	public bool IsContainerFor(IExtruder extruder)
	{
		// Either extruder role counts as a match, but a matching Guid with a different temp flag
		// still returns false.
		if (ExtruderPGuid == extruder.GUID || ExtruderCGuid == extruder.GUID)
		{
			return IsTemp == extruder.IsTemp;
		}
		return false;
	}

	public bool IsContainerFor(IMaterial material)
	{
		// Either material role counts, and the temp flags must also agree.
		if (PlasticGuid == material.GUID || CompositeGuid == material.GUID)
		{
			return IsTemp == material.IsTemp;
		}
		return false;
	}
}
