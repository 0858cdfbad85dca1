namespace Cyrinia.SettingsDB.Enums
{
    public enum AnisogridRibPlacement
    {
        NEAR_APEX,
        MIDDLE,
        Normal = NEAR_APEX,
        // names the GUI (010) uses
        NearApex = NEAR_APEX,
        Middle = MIDDLE
    }
}
