namespace Cyrinia.Settings.ValidValues;

/// <summary>
/// Valid values of the profile's own settings (ProfileMemento): the default of each setting and, where it has one, its range.
/// Values follow Aura.Models' ProfileLimits.
/// </summary>
public static class SProfile
{
    public static class Default
    {
        public const string Name = "Profile";
        public const string Description = "";
        public const int Version = 1;
        public const int VersionMin = 0;
        public const int VersionMax = 214748364;
        public const bool IsBelmetoApproved = false;
    }
}
