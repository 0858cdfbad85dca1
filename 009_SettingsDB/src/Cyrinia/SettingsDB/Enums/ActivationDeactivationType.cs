namespace Cyrinia.SettingsDB.Enums
{
    public enum ActivationDeactivationType
    {
        ACTIVATION,
        DEACTIVATION,
        // names the GUI (010) uses
        Activation = ACTIVATION,
        Deactivation = DEACTIVATION
    }
}
