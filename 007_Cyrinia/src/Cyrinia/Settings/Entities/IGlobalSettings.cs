/*
 * Read-only global print parameters: FL-prefixed values for plastic and FiberFL-prefixed values
 * for fiber, the macro layer height as a double and an int UM form, the trim gap ratio, and
 * switches for wipe tower, retraction, coasting, wiping and layer-time slowing.
 */
namespace Cyrinia.Settings.Entities;

public interface IGlobalSettings
{
    double FLEWCoeffToNormal { get; }
    double FLThickness { get; }
    int FLThicknessUM { get; }
    int FLSpeed { get; }
    
    double FiberFLEWCoeffToNormal { get; }
    double FiberFLThickness { get; }
    int FiberFLThicknessUM { get; }
    /// <summary>
    /// The fiber FL group carries a speed coefficient as a double, where the plastic FL group
    /// carries an absolute int FLSpeed.
    /// </summary>
    double FiberFLSpeedCoeff { get; }
    
    double MacroLayerHeight { get; }
    int MacroLayerHeightUM { get; }
    
    double TrimGapRatio { get; }
    
    /// <summary>
    /// Only this member and DoAvoidCrossingPerimeters have setters, so they are the two values that
    /// can be changed through this interface; every other member is read-only.
    /// </summary>
    bool DoZHopWhenRetract { get; set; }
    bool DoAvoidCrossingPerimeters { get; set; }
    
    bool GenerateWipeTower { get; }
    bool DoRetractOnlyWhenCrossingPerimeters { get; }
    bool DoRetractOnLayerChange { get; }
    bool DoCoastBeforeRetract { get; }
    bool DoWipeNozzle { get; }
    double MinLayerTimeForSlowing { get; }
}
