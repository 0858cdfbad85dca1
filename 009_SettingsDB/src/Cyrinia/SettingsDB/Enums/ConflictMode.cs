namespace Cyrinia.SettingsDB.Enums
{
    public enum ConflictMode
    {
        SAVE_NEW,           // Just add a new entry
        FILL_OLD_FROM_NEW,  // ID is the same so fill the current entry with data from the new entry
        WRITE = SAVE_NEW,   // write the new entry beside the old one
        OVERRIDE = SAVE_NEW,
        NOT_SAVE = 2        // leave the new entry out
    }
}
