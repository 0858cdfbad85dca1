/*
 * Overhang perimeter settings: a generate switch with its own flow multiplier and print speed.
 */
namespace Cyrinia.Settings.Entities.Overhang;

public interface IOverhangInsetSettings
{
    bool GenerateOverhangPerimeters { get; }
        
    double PerimetersFlowMultiplier { get; }
    int PerimetersPrintSpeed { get; }
}
