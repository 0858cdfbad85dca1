namespace Cyrinia.Settings.ValidValues;

/// <summary>
/// Valid values of the insets (InsetSettingsMemento): the default of each setting and, where it has one, its range.
/// Values follow Aura.Models' Limits (ProfileLimits, LayupRuleLimits, ExtruderCLimits) and the SettingsDB defaults.
/// </summary>
public static class SInset
{
    public static class Default
    {
        public const bool ExpandThinWalls = false;
    }
}
