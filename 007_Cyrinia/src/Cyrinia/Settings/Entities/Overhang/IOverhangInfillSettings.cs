/*
 * Overhang infill settings: a generate switch, flow multiplier, print speed, and a fan speed with
 * a NeedOverrideFanSpeed flag alongside it.
 */
namespace Cyrinia.Settings.Entities.Overhang;

public interface IOverhangInfillSettings
{
    bool GenerateOverhangInfill { get; }
        
    double InfillFlowMultiplier { get; }
    int InfillPrintSpeed { get; }
        
    int InfillFanSpeed { get; }
    bool NeedOverrideFanSpeed { get; }
}
