/*
 * Exposes a read-only approval flag as ValueSimple<bool>.
 */
using Cyrinia.SettingsDB.ValueGeneric;

namespace Cyrinia.SettingsDB.Settings;

public interface IBelmetoApproved
{
    public ValueSimple<bool> IsBelmetoApproved { get; }
}
