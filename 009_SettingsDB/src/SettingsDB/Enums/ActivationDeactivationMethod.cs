namespace Cyrinia.SettingsDB.Enums
{
    public enum ActivationDeactivationMethod
    {
        ONLINE,
        OFFLINE
    }
}
