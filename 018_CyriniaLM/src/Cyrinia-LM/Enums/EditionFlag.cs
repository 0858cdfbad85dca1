namespace Cyrinia.LM.Enums
{
    public enum EditionFlag
    {
        NONE = 0,
        OPEN_FREE = 1,
        DEVELOPER = 2,
        DISTRIBUTOR = 4,
        LEGACY = 8,
        TRIAL = 16,
        // names the GUI (010) uses: the licences that may switch the demonstration edition, and the trial
        Ext = DEVELOPER,
        Open = DISTRIBUTOR,
        Trial = TRIAL,
    }
}
