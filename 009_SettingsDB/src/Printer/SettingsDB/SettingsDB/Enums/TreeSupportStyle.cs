namespace Cyrinia.SettingsDB.Enums;

public enum TreeSupportStyle
{
    SLIM,
    STRONG
}
