namespace Cyrinia.SettingsDB.Enums
{
    public enum CoordinateMode
    {
        ABSOLUTE,
        RELATIVE
    }
}
