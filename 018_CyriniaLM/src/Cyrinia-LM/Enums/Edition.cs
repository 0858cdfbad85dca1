using System;

namespace Cyrinia.LM.Enums
{
    [Flags]
    public enum Edition
    {
        NONE = 0,
        NEAT = 1,
        EXT = 2,
        OPEN = 4,
        // names the settings (009 SettingsDB) give the tiers: Basic/Nano < Pro/Standart < Universal/Multicolour
        Basic = NEAT,
        Nano = NEAT,
        Pro = EXT,
        Standart = EXT,
        Universal = OPEN,
        Multicolour = OPEN,
        // single-tier names of the settings: the value is there in every edition
        Package = NEAT | EXT | OPEN,
        Advanced = NEAT | EXT | OPEN,
        PackagePrint = NEAT | EXT | OPEN,
        PackageMaterial = NEAT | EXT | OPEN,
        FullEdition = NEAT | EXT | OPEN,
        XpressBasic = NEAT | EXT | OPEN,
        Professional = NEAT | EXT | OPEN,
        DiscoveryFree = NEAT | EXT | OPEN,
        Live = NEAT | EXT | OPEN,
        DPM = NEAT | EXT | OPEN,
        HighClass = NEAT | EXT | OPEN,
        Minimal = NEAT | EXT | OPEN,
        V4 = NEAT | EXT | OPEN,
        // names the GUI (010) uses: Free < Junior < Pro samples and tabs, Ext and Open editions
        FREE = NEAT,
        JUNIOR = EXT,
        PRO = OPEN,
        Ext = EXT,
        Open = OPEN,
    }
}
