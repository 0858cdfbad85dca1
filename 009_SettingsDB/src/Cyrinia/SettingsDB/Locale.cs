namespace Cyrinia.SettingsDB
{
    /// <summary>
    /// Messages of the settings import (the resource class the store's calls name)
    /// </summary>
    public static class Locale
    {
        public static string OldDbFormat => "The database format is outdated and cannot be migrated";
    }
}
