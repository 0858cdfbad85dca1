namespace Cyrinia.SettingsDB.Enums;

public enum SupportInfillType
{
    GRID,
    ZIGZAG,
    TREE
}
