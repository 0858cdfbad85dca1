/*
 * Two material kinds; PLASTIC has value 0, so it is the default.
 */
namespace Cyrinia.SettingsDB.Enums;

public enum MaterialType
{
    PLASTIC,
    FIBER
}
