namespace Cyrinia.Settings.ValidValues;

/// <summary>
/// Valid values of the skirt (SkirtSettingsMemento): the default of each setting and, where it has one, its range.
/// Values follow Aura.Models' Limits (ProfileLimits, LayupRuleLimits, ExtruderCLimits) and the SettingsDB defaults.
/// </summary>
public static class SSkirt
{
    public static class Default
    {
        public const double ExtrusionMultiplierP = 1.0;
        public const double ExtrusionMultiplierPMin = 0.1;
        public const double ExtrusionMultiplierPMax = 10;
        public const double Distance = 6;
        public const double DistanceMin = 0;
        public const double DistanceMax = 1000;
        public const int Loops = 2;
        public const int LoopsMin = 0;
        public const int LoopsMax = 1000;
    }
}
