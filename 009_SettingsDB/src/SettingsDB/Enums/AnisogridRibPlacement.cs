namespace Cyrinia.SettingsDB.Enums
{
    public enum AnisogridRibPlacement
    {
        NEAR_APEX,
        MIDDLE
    }
}
