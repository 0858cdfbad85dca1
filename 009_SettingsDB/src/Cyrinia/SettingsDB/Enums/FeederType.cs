namespace Cyrinia.SettingsDB.Enums
{
    public enum FeederType
    {
        PLASTIC,
        FIBER
    }
}
