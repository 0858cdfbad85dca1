using Cyrinia.Settings.Memento;

namespace Cyrinia.Settings.ValidValues;

/// <summary>
/// Valid values of the fibre printing (FiberPrintingSettingsMemento): the default of each setting and, where it has one, its range.
/// Values follow Aura.Models' Limits (ProfileLimits, LayupRuleLimits, ExtruderCLimits) and the SettingsDB defaults.
/// </summary>
public static class SF
{
    public static class Default
    {
        public const double ExtrusionMultiplierP = 1.0;
        public const double ExtrusionMultiplierPMin = 0.1;
        public const double ExtrusionMultiplierPMax = 10;
        public const bool DoZHopAfterCut = false;
        public const int StartMaxSpeed = 8;
        public const int StartMaxSpeedMin = 1;
        public const int StartMaxSpeedMax = 1000;
        public const int StartMinSpeed = 3;
        public const int StartMinSpeedMin = 1;
        public const int StartMinSpeedMax = 1000;
        public const int StartMinLimitSpeed = 2;
        public const int StartMinLimitSpeedMin = 1;
        public const int StartMinLimitSpeedMax = 1000;
        public const int NormalMaxSpeed = 10;
        public const int NormalMaxSpeedMin = 1;
        public const int NormalMaxSpeedMax = 1000;
        public const int NormalMinSpeed = 5;
        public const int NormalMinSpeedMin = 1;
        public const int NormalMinSpeedMax = 1000;
        public const int NormalMinLimitSpeed = 2;
        public const int NormalMinLimitSpeedMin = 1;
        public const int NormalMinLimitSpeedMax = 1000;
        public const int FinishMaxSpeed = 8;
        public const int FinishMaxSpeedMin = 1;
        public const int FinishMaxSpeedMax = 1000;
        public const int FinishMinSpeed = 1;
        public const int FinishMinSpeedMin = 1;
        public const int FinishMinSpeedMax = 1000;
        public const int FinishMinLimitSpeed = 2;
        public const int FinishMinLimitSpeedMin = 1;
        public const int FinishMinLimitSpeedMax = 1000;
        public const double MinRadius = 5;
        public const double MinRadiusMin = 0.01;
        public const double MinRadiusMax = 100;
        public const double MaxArcSegmentLength = 4;
        public const double MaxArcSegmentLengthMin = 0.01;
        public const double MaxArcSegmentLengthMax = 100;
        public const double StartLength = 5;
        public const double StartLengthMin = 0.1;
        public const double StartLengthMax = 1000;
        public const double SlowLength = 7;
        public const double SlowLengthMin = 0.1;
        public const double SlowLengthMax = 1000;
        public const double TensionLength = 0;
        public const double TensionLengthMin = 0;
        public const double TensionLengthMax = 20;
        public const double PlasticAfterCutCoeff = 1.1;
        public const double PlasticAfterCutCoeffMin = 0.01;
        public const double PlasticAfterCutCoeffMax = 1.5;
        public const FiberPrintOrder FiberPrintOrder = FiberPrintOrder.FiberFirst;
    }
}
