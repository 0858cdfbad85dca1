/*
 * Two kinds of slot data; PLASTIC has value 0, so it is the default.
 */
namespace Cyrinia.SettingsDB.Enums;

public enum SlotDataType
{
    PLASTIC,
    COMPOSITE
}
