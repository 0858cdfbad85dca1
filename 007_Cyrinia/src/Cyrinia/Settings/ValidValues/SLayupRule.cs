using Cyrinia.Settings.Entities.Infill;

namespace Cyrinia.Settings.ValidValues;

/// <summary>
/// Valid values of the layup rule (LayupRule, InfillXFiberCellularSettingsMemento): the default of each setting and, where it has one, its range.
/// Values follow Aura.Models' Limits (ProfileLimits, LayupRuleLimits, ExtruderCLimits) and the SettingsDB defaults.
/// </summary>
public static class SLayupRule
{
    public static class Default
    {
        public const bool UseLayupRules = true;
        public const bool GenerateFiberPerimeters = false;
        public const bool GenerateFiberInfill = false;
        public const int Inset0Count = 2;
        public const int Inset0CountMin = 0;
        public const int Inset0CountMax = 10000;
        public const int InsetXPOnlyCount = 1;
        public const int InsetXPOnlyCountMin = 0;
        public const int InsetXPOnlyCountMax = 10000;
        public const int OuterPlasticWhenFiberCount = 1;
        public const int OuterPlasticWhenFiberCountMin = 0;
        public const int OuterPlasticWhenFiberCountMax = 10000;
        public const int InnerPlasticWhenFiberCount = 1;
        public const int InnerPlasticWhenFiberCountMin = 0;
        public const int InnerPlasticWhenFiberCountMax = 10000;
        public const int InsetFOuterCount = 2;
        public const int InsetFOuterCountMin = 0;
        public const int InsetFOuterCountMax = 10000;
        public const int InsetFInnerCount = 2;
        public const int InsetFInnerCountMin = 0;
        public const int InsetFInnerCountMax = 10000;
        public const int InfillCPercent = 50;
        public const int InfillCPercentMin = 0;
        public const int InfillCPercentMax = 100;
        public const FiberInfillType FiberInfillType = FiberInfillType.CELLULAR_ISOGRID;
        public const string AngleList = "0/60/-60";
        public const int RombicGridFirstRibAngle = 0;
        public const int RombicGridFirstRibAngleMin = 0;
        public const int RombicGridFirstRibAngleMax = 180;
        public const int RombicGridSecondRibAngle = 90;
        public const int RombicGridSecondRibAngleMin = 0;
        public const int RombicGridSecondRibAngleMax = 180;
        public const int RombicGridDensity = 30;
        public const int RombicGridDensityMin = 0;
        public const int RombicGridDensityMax = 80;
        public const int IsogridOrientation = 0;
        public const int IsogridOrientationMin = 0;
        public const int IsogridOrientationMax = 180;
        public const int IsogridDensity = 30;
        public const int IsogridDensityMin = 0;
        public const int IsogridDensityMax = 80;
        public const int AnisogridOrientation = 0;
        public const int AnisogridOrientationMin = 0;
        public const int AnisogridOrientationMax = 180;
        public const int AnisogridAngleBetweenMainRibs = 30;
        public const int AnisogridAngleBetweenMainRibsMin = 5;
        public const int AnisogridAngleBetweenMainRibsMax = 170;
        public const int AnisogridDensity = 30;
        public const int AnisogridDensityMin = 0;
        public const int AnisogridDensityMax = 80;
        public const AnisogridRibPlacement AnisogridRibPlacement = AnisogridRibPlacement.NEAR_APEX;
    }
}
