namespace Cyrinia.SettingsDB
{
    /// <summary>
    /// Messages of the settings store (the resource class the store's calls name)
    /// </summary>
    public static class Resource
    {
        public static string No_one_allowed_to_clone_this_item => "No one is allowed to clone this item";
    }
}
