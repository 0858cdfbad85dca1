/*
 * Exposes a name as ValueSimple<string>; it does not extend IBaseSettings.
 */
using Cyrinia.SettingsDB.ValueGeneric;

namespace Cyrinia.SettingsDB.Settings;

public interface IBaseSettingsWithName
{
    ValueSimple<string> Name { get; }
}
