namespace Cyrinia.Settings.ValidValues;

/// <summary>
/// Valid values of the global profile settings (GlobalSettingsMemento): the default of each setting and, where it has one, its range.
/// Values follow Aura.Models' Limits (ProfileLimits, LayupRuleLimits, ExtruderCLimits) and the SettingsDB defaults.
/// </summary>
public static class SGlobal
{
    public static class Default
    {
        public const bool GenerateFiber = false;
        public const bool EnableArcFitting = false;
        public const bool IsSpiralVase = false;
        public const double MacroLayerHeight = 0.3;
        public const double MacroLayerHeightMin = 0.1;
        public const double MacroLayerHeightMax = 100;
        public const int Inset0RatioToMacro = 4;
        public const int Inset0RatioToMacroMin = 1;
        public const int Inset0RatioToMacroMax = 10;
        public const int InsetPRatioToMacro = 2;
        public const int InsetPRatioToMacroMin = 1;
        public const int InsetPRatioToMacroMax = 10;
        public const int InfillPRatioToMacro = 2;
        public const int InfillPRatioToMacroMin = 1;
        public const int InfillPRatioToMacroMax = 10;
        public const int SSThickRatioToMacro = 2;
        public const int SSThickRatioToMacroMin = 1;
        public const int SSThickRatioToMacroMax = 10;
        public const double FLEWCoeffToNormal = 1.2;
        public const double FLEWCoeffToNormalMin = 0.1;
        public const double FLEWCoeffToNormalMax = 10;
        public const double FLThickness = 0.15;
        public const double FLThicknessMin = 0.1;
        public const double FLThicknessMax = 4;
        public const int FLSpeed = 20;
        public const int FLSpeedMin = 1;
        public const int FLSpeedMax = 1000;
        public const double FLExtrusionMultiplierP = 1.0;
        public const double FLExtrusionMultiplierPMin = 0.1;
        public const double FLExtrusionMultiplierPMax = 10;
        public const double FiberFLEWCoeffToNormal = 1.2;
        public const double FiberFLEWCoeffToNormalMin = 0.1;
        public const double FiberFLEWCoeffToNormalMax = 10;
        public const double FiberFLThickness = 0.3;
        public const double FiberFLThicknessMin = 0.1;
        public const double FiberFLThicknessMax = 4;
        public const double FiberFLSpeedCoeff = 1.0;
        public const double FiberFLSpeedCoeffMin = 0.1;
        public const double FiberFLSpeedCoeffMax = 10;
        public const double FiberFLExtrusionMultiplierP = 1.0;
        public const double FiberFLExtrusionMultiplierPMin = 0.1;
        public const double FiberFLExtrusionMultiplierPMax = 10;
        public const double TrimGapRatio = 0;
        public const double TrimGapRatioMin = 0;
        public const double TrimGapRatioMax = 2;
        public const bool DoZHop = false;
        public const bool DoAvoidCrossingPerimeters = false;
        public const double AvoidCrossingInnerOffsetCoeff = 1.45;
        public const double AvoidCrossingOuterOffsetCoeff = 2.5;
        public const double AvoidCrossingOffsetCoeffMin = 0.55;
        public const double AvoidCrossingOffsetCoeffMax = 10;
        public const bool DoRetractOnlyWhenCrossingPerimeters = false;
        public const bool DoRetractOnLayerChange = false;
        public const bool DoCoastAtEnd = false;
        public const bool DoWipeNozzle = false;
        public const int MinLayerTimeForSlowing = 30;
        public const int MinLayerTimeForSlowingMin = 0;
        public const int MinLayerTimeForSlowingMax = 1000000;
    }
}
