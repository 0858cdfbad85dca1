namespace Cyrinia.Settings.ValidValues;

/// <summary>
/// Valid values of the outer plastic perimeter (Inset0PlasticSettingsMemento): the default of each setting and, where it has one, its range.
/// Values follow Aura.Models' Limits (ProfileLimits, LayupRuleLimits, ExtruderCLimits) and the SettingsDB defaults.
/// </summary>
public static class SInset0
{
    public static class Default
    {
        public const double EWCoeff = 1.05;
        public const double EWCoeffMin = 0.1;
        public const double EWCoeffMax = 10;
        public const double ExtrusionMultiplierP = 1.0;
        public const double ExtrusionMultiplierPMin = 0.1;
        public const double ExtrusionMultiplierPMax = 10;
        public const int Speed = 40;
        public const int SpeedMin = 0;
        public const int SpeedMax = 10000;
        public const double OuterContourExpansion = 0;
        public const double OuterContourExpansionMin = -100;
        public const double OuterContourExpansionMax = 100;
        public const double HolesExpansion = 0;
        public const double HolesExpansionMin = -100;
        public const double HolesExpansionMax = 100;
    }
}
