namespace Cyrinia.SettingsDB.Enums
{
    public enum ActivationDeactivationType
    {
        ACTIVATION,
        DEACTIVATION
    }
}
