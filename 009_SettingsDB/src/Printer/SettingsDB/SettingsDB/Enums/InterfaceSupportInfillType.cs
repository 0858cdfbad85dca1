namespace Cyrinia.SettingsDB.Enums;

public enum InterfaceSupportInfillType
{
    ZIGZAG,
    GRID,
    LINE
}
