/*
 * Base for settings objects whose stored values are the properties marked with DataNameAttribute,
 * found by reflection on the runtime type. An instance is built in one of four ways: new with
 * DefaultAttribute values, read column by column from a DataRow, copied from another settings
 * object, or deserialized from JSON. Each of these paths ends in SyncEdition, so IsEnabled follows
 * the licensed edition. Values that carry a DataNameOverAttribute have their PropertyChanged
 * routed into OnPropertyChanged(object, ...), which re-raises the change on this object and keeps
 * IsOverriden current. The Fill methods copy base or total values from another settings object,
 * and equality compares the marked properties one by one.
 */
using Cyrinia.SettingsDB.Attributes;
using Cyrinia.SettingsDB.Helpers;
using Cyrinia.SettingsDB.ValueGeneric;
using Cyrinia.LM;
using Cyrinia.LM.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using License = Cyrinia.LM.License;
namespace Cyrinia.SettingsDB.Settings;

public abstract class BaseSettings : IBaseSettings, INotifyPropertyChanged, IBaseSettingsUpdate
{
	/// <summary>
	/// Each backing field raises PropertyChanged only when its setter receives a different value.
	/// </summary>
	private Guid _guid;

	private bool _isTemp;

	private bool _isOverriden;

	/// <summary>
	/// The KeyAttribute makes CopyValuesFrom generate a fresh Guid, makes the Fill methods skip
	/// this property and makes EqualsWithoutTemp compare it as a Guid.
	/// </summary>
	[Key]
	[DataName("GUID")]
	[JsonProperty]
	public Guid GUID
	{
		get
		{
			return _guid;
		}
		protected set
		{
			if (_guid == value)
			{
				return;
			}
			_guid = value;
			OnPropertyChanged(nameof(GUID));
		}
	}

	/// <summary>
	/// Public route to the protected GUID setter, so a change still raises a notification.
	/// </summary>
	public void SetGuid(Guid guid)
	{
		GUID = guid;
	}

	/// <summary>
	/// Not serialized. Equals compares it and EqualsWithoutTemp ignores it; FillFrom raises no
	/// notification when it is true.
	/// </summary>
	[JsonIgnore]
	public bool IsTemp
	{
		get
		{
			return _isTemp;
		}
		set
		{
			if (_isTemp == value)
			{
				return;
			}
			_isTemp = value;
			OnPropertyChanged(nameof(IsTemp));
		}
	}

	[JsonIgnore]
	public bool IsOverriden
	{
		get
		{
			return _isOverriden;
		}
		// Set only by the DataRow constructor and by HasOverride notifications from the value
		// objects.
		private set
		{
			if (_isOverriden == value)
			{
				return;
			}
			_isOverriden = value;
			OnPropertyChanged(nameof(IsOverriden));
		}
	}

    /// <summary>
    /// Returns true at the first marked property whose value is an IValue with IsOverrideValue not
    /// false. Null values and values of other types fail the pattern and are skipped, so a settings
    /// object with no IValue properties yields false.
    /// </summary>
    protected virtual bool CalculteIsOverriden()
	{
		foreach (var item in (from p in GetType().GetProperties()
			where p.GetCustomAttributes(typeof(DataNameAttribute), inherit: true).Any()
			select p).ToList())
		{
			if (item.GetValue(this) is IValue { IsOverrideValue: not false })
			{
				return true;
			}
		}

		return false;
	}

    /// <summary>
    /// Sets no GUID, no defaults and no handlers. The OnDeserialized hook below supplies defaults
    /// and the edition sync for objects filled by a serializer.
    /// </summary>
    protected BaseSettings()
	{
	}

	/// <summary>
	/// Defaults are set before handlers are wired because SetPropertyChangedReference calls GetType
	/// on each over-value and needs them to be non-null. SyncEdition runs last so IsEnabled is set
	/// on the final value objects.
	/// </summary>
	public BaseSettings(bool isTemp)
	{
		IsTemp = isTemp;
		GUID = Guid.NewGuid();
		SetDefaultValues();
		SetPropertyChangedReference();
		SyncEdition();
	}

    protected void SetDefaultValues()
	{
		foreach (var item in (from p in GetType().GetProperties()
			where p.GetCustomAttributes(typeof(DataNameAttribute), inherit: true).Any()
			select p).ToList())
		{
			DefaultAttribute defaultAttribute = (DefaultAttribute)item.GetCustomAttribute(typeof(DefaultAttribute));
			object obj = ((defaultAttribute == null) ? null : defaultAttribute.Value);
			// Properties without a DefaultAttribute, or with a null default, keep the value they
			// already hold.
			if (obj != null)
			{
				PropertyParserHelper.SetValue(item, this, obj);
			}
		}
	}

	[OnDeserialized]
	private void OnDeserialized(StreamingContext context)
	{
		// values a JSON file leaves out take their defaults; then the edition decides which values count
		foreach (var item in (from p in GetType().GetProperties()
			where p.GetCustomAttributes(typeof(DataNameAttribute), inherit: true).Any() && p.GetValue(this) == null
			select p).ToList())
		{
			// Only properties that are still null reach this point, so a value read from JSON is
			// never replaced by its default.
			object obj = ((DefaultAttribute)item.GetCustomAttribute(typeof(DefaultAttribute)))?.Value;
			if (obj != null)
			{
				PropertyParserHelper.SetValue(item, this, obj);
			}
		}
		SyncEdition();
	}

    /// <summary>
    /// GUID is not generated here; it is read from the "GUID" column like any other marked
    /// property. IsOverriden is computed once from the loaded values, before handlers exist to
    /// update it.
    /// </summary>
    public BaseSettings(DataRow row)
	{
		SetValues(row);
		IsOverriden = CalculteIsOverriden();
		SetPropertyChangedReference();
		SyncEdition();
	}

    protected virtual void SetValues(DataRow row)
	{
		foreach (var item in (from p in GetType().GetProperties()
			where p.GetCustomAttributes(typeof(DataNameAttribute), inherit: true).Any()
			select p).ToList())
		{
			// Each property reads the column named by its DataName and, if it also has a
			// DataNameOver, a second column that is passed as the override source. For example,
			// GUID reads row["GUID"] and no second column.
			DataNameAttribute dataNameAttribute = (DataNameAttribute)item.GetCustomAttribute(typeof(DataNameAttribute));
			string value = ((dataNameAttribute == null) ? null : dataNameAttribute.Value);
			DataNameOverAttribute dataNameOverAttribute = (DataNameOverAttribute)item.GetCustomAttribute(typeof(DataNameOverAttribute));
			string valueOver = ((dataNameOverAttribute == null) ? null : dataNameOverAttribute.Value);
			try
			{
				// An unknown column name makes the DataRow indexer throw. That error and any
				// conversion failure are wrapped with the property, column and type names.
				PropertyParserHelper.SetValue(item, this, row[value], (valueOver != null) ? row[valueOver] : null);
			}
			catch (Exception ex)
			{
				throw new Exception($"Error Setting Value {item.Name} [{value}] for {GetType().Name}", ex);
			}
		}
	}

    /// <summary>
    /// The copy gets a new GUID and cloned value objects, and the handlers are wired to those
    /// clones. When the copied IsBelmetoApproved total is false, it is written again and FixChanges
    /// is called on it before the edition sync.
    /// </summary>
    public BaseSettings(BaseSettings settings)
	{
		IsTemp = settings.IsTemp;
		CopyValuesFrom(settings);
		SetPropertyChangedReference();
		if (this is IBelmetoApproved belmetoApproved && !belmetoApproved.IsBelmetoApproved.Total)
		{
			belmetoApproved.IsBelmetoApproved.Total = false;
			belmetoApproved.IsBelmetoApproved.FixChanges();
		}
		SyncEdition();
	}

	private void CopyValuesFrom(BaseSettings settings)
	{
		List<System.Reflection.PropertyInfo> list = (from p in GetType().GetProperties()
			where p.GetCustomAttributes(typeof(DataNameAttribute), inherit: true).Any()
			select p).ToList();
		foreach (System.Reflection.PropertyInfo p in list)
		{
			DataNameAttribute dataNameAttribute = (DataNameAttribute)p.GetCustomAttribute(typeof(DataNameAttribute));
			string text = ((dataNameAttribute == null) ? null : dataNameAttribute.Value);
			// Marked properties whose DataName value is null are left at this object's own value.
			if (text == null)
			{
				continue;
			}
			object value = p.GetValue(settings);
			KeyAttribute keyAttribute = (KeyAttribute)p.GetCustomAttribute(typeof(KeyAttribute));
			// A copy never shares its key with the source. The value is set through the property,
			// so the protected setter raises PropertyChanged.
			if (keyAttribute != null)
			{
				p.SetValue(this, Guid.NewGuid());
				continue;
			}
			ForeignKeyAttribute foreignKeyAttribute = (ForeignKeyAttribute)p.GetCustomAttribute(typeof(ForeignKeyAttribute));
			// Foreign keys are copied as they are, so the copy points at the same parent as the
			// source.
			if (foreignKeyAttribute != null)
			{
				p.SetValue(this, value);
				continue;
			}
			// Cloning keeps the copy's value objects apart from the source's, so later edits and
			// handler wiring do not reach the original.
			if (value is ICloneable cloneable)
			{
				p.SetValue(this, cloneable.Clone());
				continue;
			}
			if (value is EditionPackage)
			{
				p.SetValue(this, (EditionPackage)value);
				continue;
			}
			if (value is int)
			{
				p.SetValue(this, value);
				continue;
			}
			if (value is double)
			{
				p.SetValue(this, value);
				continue;
			}
			// Any other type, including null, stops the copy. A marked property of a new type
			// needs a branch above.
			throw new Exception();
		}
	}

    /// <summary>
    /// Binds by name to this object's OnPropertyChanged overload whose signature matches the
    /// event's handler type. Each over-value must be non-null and expose a PropertyChanged event.
    /// Calling this twice subscribes twice, and then each change is forwarded twice.
    /// </summary>
    protected void SetPropertyChangedReference()
	{
		List<System.Reflection.PropertyInfo> list = (from p in GetType().GetProperties()
			where p.GetCustomAttributes(typeof(DataNameAttribute), inherit: true).Any()
			select p).ToList();
		foreach (System.Reflection.PropertyInfo p in list)
		{
			DataNameOverAttribute dataNameOverAttribute = (DataNameOverAttribute)p.GetCustomAttribute(typeof(DataNameOverAttribute));
			string text = ((dataNameOverAttribute == null) ? null : dataNameOverAttribute.Value);
			if (text != null)
			{
				object value = p.GetValue(this);
				System.Reflection.EventInfo eventInfo = value.GetType().GetEvent("PropertyChanged");
				Delegate handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, "OnPropertyChanged");
				eventInfo.AddEventHandler(value, handler);
			}
		}
	}

	public virtual void ResetAllToBase()
	{
		foreach (System.Reflection.PropertyInfo item in (from p in GetType().GetProperties()
			where p.GetCustomAttributes(typeof(DataNameAttribute), inherit: true).Any()
			select p).ToList())
		{
			object value = item.GetValue(this);
			if (value is IValue value2)
			{
				// The values are reset silently; the notification below names each property,
				// including those that are not IValues.
				value2.SilentResetToBase();
			}
			PropertyChanged?.Invoke(this, new(item.Name));
		}
	}

    public virtual void FixChanges()
	{
		foreach (System.Reflection.PropertyInfo item in (from p in GetType().GetProperties()
			where p.GetCustomAttributes(typeof(DataNameAttribute), inherit: true).Any()
			select p).ToList())
		{
			object value = item.GetValue(this);
			if (value is IValue value2)
			{
				value2.FixChanges();
			}
		}
		// An empty property name tells listeners that every property may have changed.
		PropertyChanged?.Invoke(this, new(""));
	}

	/// <summary>
	/// Because the loop uses this type's PropertyInfo to read from settings, settings must be an
	/// instance of that type. IValueDB properties receive the other object's base value. An
	/// EditionPackage is replaced only when both sides hold one, and any other combination throws.
	/// </summary>
	public void FillFrom(IBaseSettings settings)
	{
		foreach (System.Reflection.PropertyInfo item in (from p in GetType().GetProperties()
			where p.GetCustomAttributes(typeof(DataNameAttribute), inherit: true).Any()
			select p).ToList())
		{
			if (item.GetCustomAttribute(typeof(KeyAttribute)) != null || item.GetCustomAttribute(typeof(ForeignKeyAttribute)) != null)
			{
				continue;
			}
			if (item.GetValue(settings) is IValueDB valueDB && item.GetValue(this) is IValueDB valueDB2)
			{
				valueDB2.SetBaseValue(valueDB);
				continue;
			}
			object value = item.GetValue(settings);
			if (value is EditionPackage)
			{
				EditionPackage entity = (EditionPackage)value;
				if (item.GetValue(this) is EditionPackage)
				{
					item.SetValue(this, entity);
					continue;
				}
			}
			throw new Exception();
		}
		if (!IsTemp)
		{
			PropertyChanged?.Invoke(this, new(string.Empty));
		}
	}

	/// <summary>
	/// Like FillFrom, but it also writes the total value, honours CantBeFilledFromAttribute and
	/// raises no notification of its own.
	/// </summary>
	public virtual void FillFromAndSetToBaseAndOverride(IBaseSettings settings)
	{
		foreach (System.Reflection.PropertyInfo item in (from p in GetType().GetProperties()
			where p.GetCustomAttributes(typeof(DataNameAttribute), inherit: true).Any()
			select p).ToList())
		{
			if (item.GetCustomAttribute(typeof(KeyAttribute)) != null || item.GetCustomAttribute(typeof(ForeignKeyAttribute)) != null || item.GetCustomAttribute(typeof(CantBeFilledFromAttribute)) != null)
			{
				continue;
			}
			if (item.GetValue(settings) is IValueDB valueDB && item.GetValue(this) is IValueDB valueDB2)
			{
				valueDB2.SetBaseValue(valueDB);
				valueDB2.SetTotalValue(valueDB);
				continue;
			}
			object value = item.GetValue(settings);
			if (value is EditionPackage)
			{
				EditionPackage entity = (EditionPackage)value;
				value = item.GetValue(this);
				if (value is EditionPackage)
				{
					item.SetValue(this, entity);
					continue;
				}
			}
			throw new Exception();
		}
	}

	/// <summary>
	/// Writes only total values; properties that are not IValueDB on both sides are passed over
	/// without an exception.
	/// </summary>
	public virtual void FillFromAndSetToOverride(IBaseSettings settings)
	{
		foreach (System.Reflection.PropertyInfo item in (from p in GetType().GetProperties()
			where p.GetCustomAttributes(typeof(DataNameAttribute), inherit: true).Any()
			select p).ToList())
		{
			if (item.GetCustomAttribute(typeof(KeyAttribute)) != null || item.GetCustomAttribute(typeof(ForeignKeyAttribute)) != null || item.GetCustomAttribute(typeof(CantBeFilledFromAttribute)) != null)
			{
				continue;
			}
			if (item.GetValue(settings) is IValueDB valueDB && item.GetValue(this) is IValueDB valueDB2)
			{
				valueDB2.SetTotalValue(valueDB);
			}
		}
	}

    /// <summary>
    /// A property with an EditionAttribute must hold an IValue and name an edition, or the cast or
    /// the .Value call throws. IsEnabled takes the result of ANDFlags on that edition and
    /// License.Edition. An IValue without the attribute is always enabled.
    /// </summary>
    public virtual void SyncEdition()
	{
		foreach (System.Reflection.PropertyInfo item in (from p in GetType().GetProperties()
			where p.GetCustomAttributes(typeof(DataNameAttribute), inherit: true).Any()
			select p).ToList())
		{
			if (item.GetCustomAttributes(typeof(EditionAttribute), inherit: true).Any())
			{
				EditionAttribute editionAttribute = (EditionAttribute)item.GetCustomAttribute(typeof(EditionAttribute));
				Edition? entity = editionAttribute?.ValueEdition;
				((IValue)item.GetValue(this)).IsEnabled = EnumExtensions.ANDFlags(entity.Value, License.Edition);
			}
			else if (item.GetValue(this) is IValue value)
			{
				value.IsEnabled = true;
			}
		}
	}

	/// <summary>
	/// True when some edition-gated property with an over column is disabled for the current
	/// edition yet still has an override.
	/// </summary>
	public virtual bool CheckDowngradeSettings()
	{
		foreach (System.Reflection.PropertyInfo item in (from p in GetType().GetProperties()
			where p.GetCustomAttributes(typeof(DataNameAttribute), inherit: true).Any()
			select p).ToList())
		{
			if (item.GetCustomAttribute(typeof(EditionAttribute)) == null)
			{
				continue;
			}
			DataNameOverAttribute dataNameOverAttribute = (DataNameOverAttribute)item.GetCustomAttribute(typeof(DataNameOverAttribute));
			string text = ((dataNameOverAttribute == null) ? null : dataNameOverAttribute.Value);
			if (text != null)
			{
				IValue value = (IValue)item.GetValue(this);
				if (!value.IsEnabled && value.HasOverride)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// -1 unless a subclass overrides this.
	/// </summary>
	public virtual int GetVersion()
	{
		return -1;
	}

	public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Changes to IsOverrideValue are dropped. HasOverride recomputes IsOverriden, and the sender's
    /// own flag skips the scan when it is set. OverrideValue is re-raised under the name of the
    /// property that holds the sender, so listeners get "Foo" rather than "OverrideValue". Every
    /// other name, and OverrideValue when no property holds the sender, is re-raised unchanged.
    /// </summary>
    protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (sender is IValue value)
		{
			if (e.PropertyName == "IsOverrideValue")
			{
				return;
			}
			if (e.PropertyName == "HasOverride")
			{
				IsOverriden = value.IsOverrideValue || CalculteIsOverriden();
			}
			if (e.PropertyName == "OverrideValue")
			{
				List<System.Reflection.PropertyInfo> list = (from p in GetType().GetProperties()
					where p.GetCustomAttributes(typeof(DataNameAttribute), inherit: true).Any()
					select p).ToList();
				foreach (System.Reflection.PropertyInfo propertyInfo in list)
				{
					object value2 = propertyInfo.GetValue(this);
					// Comparison by reference: the property must hold this exact value object.
					if (value2 != value)
					{
						continue;
					}
					PropertyChanged?.Invoke(this, new(propertyInfo.Name));
					return;
				}
			}
		}
		PropertyChanged?.Invoke(this, new(e.PropertyName));
	}

	/// <summary>
	/// When no name is passed, CallerMemberName fills in the calling member's name.
	/// </summary>
	protected virtual void OnPropertyChanged([CallerMemberName] string caller = null)
	{
		PropertyChanged?.Invoke(this, new(caller));
	}

	public override string ToString()
	{
		return $"Settings GUID: {GUID}";
	}

	/// <summary>
	/// Adds to EqualsWithoutTemp the rule that IsTemp must match when obj is an IBaseSettings.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (!EqualsWithoutTemp(obj))
		{
			return false;
		}
		if (obj is IBaseSettings baseSettings && IsTemp != baseSettings.IsTemp)
		{
			return false;
		}
		return true;
	}

    public virtual bool EqualsWithoutTemp(object obj)
	{
		if (obj == null)
		{
			return false;
		}
		if (this == obj)
		{
			return true;
		}
		// The runtime types must match exactly, so a base instance never equals a subclass
		// instance.
		if (obj.GetType() != GetType())
		{
			return false;
		}
		List<System.Reflection.PropertyInfo> list = (from p in GetType().GetProperties()
			where p.GetCustomAttributes(typeof(DataNameAttribute), inherit: true).Any()
			select p).ToList();
		foreach (System.Reflection.PropertyInfo item in list)
		{
			DataNameAttribute dataNameAttribute = (DataNameAttribute)item.GetCustomAttribute(typeof(DataNameAttribute));
			string value = ((dataNameAttribute == null) ? null : dataNameAttribute.Value);
			if (value == null)
			{
				continue;
			}
			object value2 = item.GetValue(this);
			object value3 = item.GetValue(obj);
			if (item.GetCustomAttribute(typeof(KeyAttribute)) != null)
			{
				if ((Guid)value2 == (Guid)value3)
				{
					continue;
				}
				return false;
			}
			if (item.GetCustomAttribute(typeof(ForeignKeyAttribute)) != null)
			{
				// A null foreign key on either side counts as a match; otherwise the Guid values
				// must be equal.
				if (value2 == null || value3 == null || ((Guid?)value2).Value == ((Guid?)value3).Value)
				{
					continue;
				}
				return false;
			}
			// This resolves to the static object.Equals, so the result depends on the IValue
			// implementation's Equals.
			if (value2 is IValue && value3 is IValue && Equals((IValue)value2, (IValue)value3))
			{
				continue;
			}
			if (value2 is EditionPackage)
			{
				EditionPackage entity = (EditionPackage)value2;
				if (value3 is EditionPackage)
				{
					EditionPackage editionPackage = (EditionPackage)value3;
					if (entity == editionPackage)
					{
						continue;
					}
				}
			}
			// A pair that none of the branches above settles makes the two objects unequal.
			return false;
		}
		return true;
	}

	/// <summary>
	/// Two entries use nameof and follow renames. The SetValues and OnPropertyChanged literals,
	/// like the one in SetPropertyChangedReference, must be edited by hand if those members are
	/// renamed.
	/// </summary>
	public static class PrivateNames
	{
		public static string CalculteIsOverridenName => nameof(CalculteIsOverriden);

		public static string SetValuesName => "SetValues";

		public static string SetPropertyChangedReferenceName => nameof(SetPropertyChangedReference);

		public static string OnPropertyChangedName => "OnPropertyChanged";
	}
}
