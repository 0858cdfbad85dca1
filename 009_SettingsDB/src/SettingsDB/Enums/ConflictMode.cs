namespace Cyrinia.SettingsDB.Enums
{
    public enum ConflictMode
    {
        SAVE_NEW,           // Just add a new entry
        FILL_OLD_FROM_NEW   // ID is the same so fill the current entry with data from the new entry
    }
}
