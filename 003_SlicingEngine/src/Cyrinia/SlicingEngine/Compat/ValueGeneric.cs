using System.Runtime.CompilerServices;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings;

namespace Cyrinia.SlicingEngine.Compat;

/// <summary>
/// Overrides ValueSimple to set IsEnabled to true as default.
/// Not sure why that isn't the default there.
/// </summary>
public class ValueSimple<T> : Cyrinia.SettingsDB.ValueGeneric.ValueSimple<T>
{
    public ValueSimple(T baseValue, object overrideValue) : base(baseValue, overrideValue)
    {
        // Assigned after the base constructor has run, so this replaces any IsEnabled value the
        // base set.
        IsEnabled = true;
    }
}

/// <summary>
/// Overrides ValueMaxMin to set IsEnabled to true as default.
/// Not sure why that isn't the default there.
/// </summary>
public class ValueMaxMin<T> : Cyrinia.SettingsDB.ValueGeneric.ValueMaxMin<T>
{
    public ValueMaxMin(T baseValue, object overrideValue, T maxValue, T minValue, T defaultValue) 
        : base(baseValue, overrideValue, maxValue, minValue, defaultValue)
    {
        // Same ordering as ValueSimple: this assignment wins over the base constructor.
        IsEnabled = true;
    }
}
