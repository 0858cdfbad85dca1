using Cyrinia.Settings.Entities.Infill;

namespace Cyrinia.Settings.ValidValues;

/// <summary>
/// Valid values of the cellular plastic infill (InfillPlasticCellularSettingsMemento): the default of each setting and, where it has one, its range.
/// Values follow Aura.Models' Limits (ProfileLimits, LayupRuleLimits, ExtruderCLimits) and the SettingsDB defaults.
/// </summary>
public static class SInfillPC
{
    public static class Default
    {
        public const double EWCoeff = 1.2;
        public const double EWCoeffMin = 0.1;
        public const double EWCoeffMax = 10;
        public const double ExtrusionMultiplierP = 1.0;
        public const double ExtrusionMultiplierPMin = 0.1;
        public const double ExtrusionMultiplierPMax = 10;
        public const int Speed = 50;
        public const int SpeedMin = 1;
        public const int SpeedMax = 1000;
        public const InfillType InfillCType = InfillType.GRID;
        public const double StartingAngle = 0;
        public const double StartingAngleMin = 0;
        public const double StartingAngleMax = 360;
        public const double AngleStep = 0;
        public const double AngleStepMin = -360;
        public const double AngleStepMax = 360;
    }
}
