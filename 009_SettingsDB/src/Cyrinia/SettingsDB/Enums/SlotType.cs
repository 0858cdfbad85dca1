/*
 * Slot kinds. SingleMaterial is an alias of Plastic, so both have value 0 and compare equal.
 */
namespace Cyrinia.SettingsDB.Enums;

public enum SlotType
{
    Plastic,
    Composite,
    Any,
    SingleMaterial = Plastic
}
