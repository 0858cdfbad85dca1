namespace Cyrinia.Settings.ValidValues;

/// <summary>
/// Valid values of the per-layup global settings (GlobalVariableSettingsMemento); constants because the memento tests them in relational patterns: the default of each setting and, where it has one, its range.
/// Values follow Aura.Models' Limits (ProfileLimits, LayupRuleLimits, ExtruderCLimits) and the SettingsDB defaults.
/// </summary>
public static class SGlobalVariable
{
    public static class Default
    {
        public const int InfillSTopLayerCount = 3;
        public const int InfillSTopLayerCountMin = 0;
        public const int InfillSTopLayerCountMax = 10000;
        public const int InfillSBottomLayerCount = 3;
        public const int InfillSBottomLayerCountMin = 0;
        public const int InfillSBottomLayerCountMax = 10000;
        public const bool GenerateBrim = true;
        public const bool GenerateSkirt = false;
        public const bool GenerateSupport = false;
        public const bool GenerateWipeTower = false;
    }
}
