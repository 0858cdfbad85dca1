namespace Cyrinia.Settings.ValidValues;

/// <summary>
/// Valid values of the wipe tower (GlobalVariableSettingsMemento): the default of each setting and, where it has one, its range.
/// Values follow Aura.Models' Limits (ProfileLimits, LayupRuleLimits, ExtruderCLimits) and the SettingsDB defaults.
/// </summary>
public static class SWipeTower
{
    public static class Default
    {
        public const int WipeTowerPrintSpeed = 70;
        public const int WipeTowerPrintSpeedMin = 10;
        public const int WipeTowerPrintSpeedMax = 500;
        public const double PosX = 20;
        public const double PosXMin = 0;
        public const double PosXMax = 1000000;
        public const double PosY = 30;
        public const double PosYMin = 0;
        public const double PosYMax = 1000000;
        public const double Width = 10;
        public const double WidthMin = 1;
        public const double WidthMax = 1000000;
        public const double Length = 10;
        public const double LengthMin = 1;
        public const double LengthMax = 1000000;
        public const int LoopsCount = 4;
        public const int LoopsCountMin = 1;
        public const int LoopsCountMax = 100;
        public const int BrimLoopsCount = 24;
        public const int BrimLoopsCountMin = 5;
        public const int BrimLoopsCountMax = 100;
    }
}
