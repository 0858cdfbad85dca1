namespace Cyrinia.SettingsDB.Enums
{
    public enum ActivationDeactivationMethod
    {
        ONLINE,
        OFFLINE,
        // names the GUI (010) uses
        Online = ONLINE,
        Offline = OFFLINE
    }
}
