/*
 * Holds one session's choices as nullable GUID references, mapped to the Session table: one to a
 * printer, one to a profile, and ten to SlotExtruderMaterial rows for different printed features.
 * Each property setter stores the value and raises a change notification through the base
 * container only when the new value differs, so assigning the same GUID again stays silent. An
 * instance is built from the isTemp flag alone, from a database row, or from a live session model
 * whose referenced objects are reduced to their GUIDs.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using Cyrinia.SettingsDB.Attributes;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings.Profile;

namespace Cyrinia.SettingsDB.Settings;

[TableName("Session")]
public class SessionSettings : BaseSettingsContainer
{
	/// <summary>
	/// The backing fields start as null, meaning no printer, profile or slot is chosen. Only the
	/// property setters below write them, including when the constructors assign through those
	/// setters.
	/// </summary>
	protected Guid? _printerGuid;

	protected Guid? _profileGuid;

	protected Guid? _inset0SlotGuid;

	protected Guid? _insetPlasticSlotGuid;

	protected Guid? _infillSolidSlotGuid;

	protected Guid? _infillPlasticCellularSlotGuid;

	protected Guid? _supportSlotGuid;

	protected Guid? _interfaceSupportSlotGuid;

	protected Guid? _brimSlotGuid;

	protected Guid? _skirtSlotGuid;

	protected Guid? _insetFiberSlotGuid;

	protected Guid? _infillFiberSlotGuid;

	/// <summary>
	/// Foreign key to the Printer table, stored under the column named by DataName. Null means no
	/// printer is referenced.
	/// </summary>
	[ForeignKey("Printer")]
	[DataName("PrinterGuid")]
	public Guid? PrinterGuid
	{
		get
		{
			return _printerGuid;
		}
		set
		{
			// Guid? equality treats null == null as true and matches a Guid only to an equal Guid.
			// So assigning the same value twice raises OnPropertyChanged once, and replacing null
			// with null raises nothing. Every setter below uses this same pattern.
			if (!(_printerGuid == value))
			{
				_printerGuid = value;
				OnPropertyChanged("PrinterGuid");
			}
		}
	}

	[ForeignKey("Profile")]
	[DataName("ProfileGuid")]
	public Guid? ProfileGuid
	{
		get
		{
			return _profileGuid;
		}
		set
		{
			if (!(_profileGuid == value))
			{
				_profileGuid = value;
				OnPropertyChanged("ProfileGuid");
			}
		}
	}

	/// <summary>
	/// The ten slot properties all point at the SlotExtruderMaterial table, one per printed
	/// feature. Nothing here stops two of them from holding the same GUID.
	/// </summary>
	[ForeignKey("SlotExtruderMaterial")]
	[DataName("Inset0SlotGuid")]
	public Guid? Inset0SlotGuid
	{
		get
		{
			return _inset0SlotGuid;
		}
		set
		{
			if (!(_inset0SlotGuid == value))
			{
				_inset0SlotGuid = value;
				OnPropertyChanged("Inset0SlotGuid");
			}
		}
	}

	[ForeignKey("SlotExtruderMaterial")]
	[DataName("InsetPlasticSlotGuid")]
	public Guid? InsetPlasticSlotGuid
	{
		get
		{
			return _insetPlasticSlotGuid;
		}
		set
		{
			if (!(_insetPlasticSlotGuid == value))
			{
				_insetPlasticSlotGuid = value;
				OnPropertyChanged("InsetPlasticSlotGuid");
			}
		}
	}

	[ForeignKey("SlotExtruderMaterial")]
	[DataName("InfillSolidSlotGuid")]
	public Guid? InfillSolidSlotGuid
	{
		get
		{
			return _infillSolidSlotGuid;
		}
		set
		{
			if (!(_infillSolidSlotGuid == value))
			{
				_infillSolidSlotGuid = value;
				OnPropertyChanged("InfillSolidSlotGuid");
			}
		}
	}

	[ForeignKey("SlotExtruderMaterial")]
	[DataName("InfillPlasticCellularSlotGuid")]
	public Guid? InfillPlasticCellularSlotGuid
	{
		get
		{
			return _infillPlasticCellularSlotGuid;
		}
		set
		{
			if (!(_infillPlasticCellularSlotGuid == value))
			{
				_infillPlasticCellularSlotGuid = value;
				OnPropertyChanged("InfillPlasticCellularSlotGuid");
			}
		}
	}

	[ForeignKey("SlotExtruderMaterial")]
	[DataName("SupportSlotGuid")]
	public Guid? SupportSlotGuid
	{
		get
		{
			return _supportSlotGuid;
		}
		set
		{
			if (!(_supportSlotGuid == value))
			{
				_supportSlotGuid = value;
				OnPropertyChanged("SupportSlotGuid");
			}
		}
	}

	[ForeignKey("SlotExtruderMaterial")]
	[DataName("InterfaceSupportSlotGuid")]
	public Guid? InterfaceSupportSlotGuid
	{
		get
		{
			return _interfaceSupportSlotGuid;
		}
		set
		{
			if (!(_interfaceSupportSlotGuid == value))
			{
				_interfaceSupportSlotGuid = value;
				OnPropertyChanged("InterfaceSupportSlotGuid");
			}
		}
	}

	[ForeignKey("SlotExtruderMaterial")]
	[DataName("BrimSlotGuid")]
	public Guid? BrimSlotGuid
	{
		get
		{
			return _brimSlotGuid;
		}
		set
		{
			if (!(_brimSlotGuid == value))
			{
				_brimSlotGuid = value;
				OnPropertyChanged("BrimSlotGuid");
			}
		}
	}

	[ForeignKey("SlotExtruderMaterial")]
	[DataName("SkirtSlotGuid")]
	public Guid? SkirtSlotGuid
	{
		get
		{
			return _skirtSlotGuid;
		}
		set
		{
			if (!(_skirtSlotGuid == value))
			{
				_skirtSlotGuid = value;
				OnPropertyChanged("SkirtSlotGuid");
			}
		}
	}

	[ForeignKey("SlotExtruderMaterial")]
	[DataName("InsetFiberSlotGuid")]
	public Guid? InsetFiberSlotGuid
	{
		get
		{
			return _insetFiberSlotGuid;
		}
		set
		{
			if (!(_insetFiberSlotGuid == value))
			{
				_insetFiberSlotGuid = value;
				OnPropertyChanged("InsetFiberSlotGuid");
			}
		}
	}

	[ForeignKey("SlotExtruderMaterial")]
	[DataName("InfillFiberSlotGuid")]
	public Guid? InfillFiberSlotGuid
	{
		get
		{
			return _infillFiberSlotGuid;
		}
		set
		{
			if (!(_infillFiberSlotGuid == value))
			{
				_infillFiberSlotGuid = value;
				OnPropertyChanged("InfillFiberSlotGuid");
			}
		}
	}

	/// <summary>
	/// isTemp is handed to the base container unchanged, and all references stay null.
	/// </summary>
	public SessionSettings(bool isTemp)
		: base(isTemp)
	{
	}

	/// <summary>
	/// This class reads no columns itself. Anything the row supplies is applied by the base
	/// constructor.
	/// </summary>
	public SessionSettings(DataRow row)
		: base(row)
	{
	}

	/// <summary>
	/// Copies the GUID of each object the session model references, in this order: printer,
	/// profile, then the ten slots. A missing object yields a null GUID. Because the fields start
	/// null, that assignment raises no notification, while each present object raises one change
	/// event. A null sessionModel throws NullReferenceException at the first member access.
	/// </summary>
	public SessionSettings(ISessionModel sessionModel, bool isTemp)
		: base(isTemp)
	{
		Guid? printerGuid;
		// guid is only a null placeholder reused by every branch below.
		Guid? guid;
		// Example: a model with a printer but no profile sets PrinterGuid to the printer's GUID
		// and leaves ProfileGuid null without an event.
		if (sessionModel.Printer == null)
		{
			guid = null;
			printerGuid = guid;
		}
		else
		{
			printerGuid = sessionModel.Printer.GUID;
		}
		PrinterGuid = printerGuid;
		ProfileSettings profile = sessionModel.Profile;
		Guid? profileGuid;
		if (profile == null)
		{
			guid = null;
			profileGuid = guid;
		}
		else
		{
			profileGuid = profile.GUID;
		}
		ProfileGuid = profileGuid;
		// Each slot block below repeats the printer pattern for one ISEMModel reference.
		ISEMModel inset0Slot = sessionModel.Inset0Slot;
		Guid? inset0SlotGuid;
		if (inset0Slot == null)
		{
			guid = null;
			inset0SlotGuid = guid;
		}
		else
		{
			inset0SlotGuid = inset0Slot.GUID;
		}
		Inset0SlotGuid = inset0SlotGuid;
		ISEMModel insetPlasticSlot = sessionModel.InsetPlasticSlot;
		Guid? insetPlasticSlotGuid;
		if (insetPlasticSlot == null)
		{
			guid = null;
			insetPlasticSlotGuid = guid;
		}
		else
		{
			insetPlasticSlotGuid = insetPlasticSlot.GUID;
		}
		InsetPlasticSlotGuid = insetPlasticSlotGuid;
		ISEMModel infillSolidSlot = sessionModel.InfillSolidSlot;
		Guid? infillSolidSlotGuid;
		if (infillSolidSlot == null)
		{
			guid = null;
			infillSolidSlotGuid = guid;
		}
		else
		{
			infillSolidSlotGuid = infillSolidSlot.GUID;
		}
		InfillSolidSlotGuid = infillSolidSlotGuid;
		ISEMModel infillPlasticCellularSlot = sessionModel.InfillPlasticCellularSlot;
		Guid? infillPlasticCellularSlotGuid;
		if (infillPlasticCellularSlot == null)
		{
			guid = null;
			infillPlasticCellularSlotGuid = guid;
		}
		else
		{
			infillPlasticCellularSlotGuid = infillPlasticCellularSlot.GUID;
		}
		InfillPlasticCellularSlotGuid = infillPlasticCellularSlotGuid;
		ISEMModel supportSlot = sessionModel.SupportSlot;
		Guid? supportSlotGuid;
		if (supportSlot == null)
		{
			guid = null;
			supportSlotGuid = guid;
		}
		else
		{
			supportSlotGuid = supportSlot.GUID;
		}
		SupportSlotGuid = supportSlotGuid;
		ISEMModel interfaceSupportSlot = sessionModel.InterfaceSupportSlot;
		Guid? interfaceSupportSlotGuid;
		if (interfaceSupportSlot == null)
		{
			guid = null;
			interfaceSupportSlotGuid = guid;
		}
		else
		{
			interfaceSupportSlotGuid = interfaceSupportSlot.GUID;
		}
		InterfaceSupportSlotGuid = interfaceSupportSlotGuid;
		ISEMModel brimSlot = sessionModel.BrimSlot;
		Guid? brimSlotGuid;
		if (brimSlot == null)
		{
			guid = null;
			brimSlotGuid = guid;
		}
		else
		{
			brimSlotGuid = brimSlot.GUID;
		}
		BrimSlotGuid = brimSlotGuid;
		ISEMModel skirtSlot = sessionModel.SkirtSlot;
		Guid? skirtSlotGuid;
		if (skirtSlot == null)
		{
			guid = null;
			skirtSlotGuid = guid;
		}
		else
		{
			skirtSlotGuid = skirtSlot.GUID;
		}
		SkirtSlotGuid = skirtSlotGuid;
		ISEMModel insetFiberSlot = sessionModel.InsetFiberSlot;
		Guid? insetFiberSlotGuid;
		if (insetFiberSlot == null)
		{
			guid = null;
			insetFiberSlotGuid = guid;
		}
		else
		{
			insetFiberSlotGuid = insetFiberSlot.GUID;
		}
		InsetFiberSlotGuid = insetFiberSlotGuid;
		ISEMModel infillFiberSlot = sessionModel.InfillFiberSlot;
		Guid? infillFiberSlotGuid;
		if (infillFiberSlot == null)
		{
			guid = null;
			infillFiberSlotGuid = guid;
		}
		else
		{
			infillFiberSlotGuid = infillFiberSlot.GUID;
		}
		// After this last assignment every property mirrors the model's references as they stood
		// at construction. Later changes to the model are not followed, because only Guid values
		// were copied.
		InfillFiberSlotGuid = infillFiberSlotGuid;
	}
}
