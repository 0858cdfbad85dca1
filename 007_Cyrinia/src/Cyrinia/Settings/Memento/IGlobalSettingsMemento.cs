/*
 * Global overrides, each a nullable settable value paired with a non-nullable True getter: fiber,
 * arc fitting and spiral vase switches, the macro layer height and per-feature ratios to it, FL
 * and FiberFL values, trim gap ratio, z-hop, avoid-crossing options, retraction, coasting and
 * wiping switches, and layer-time slowing. Implementations raise PropertyChanged, and SetDefault
 * takes no arguments.
 */
using System.ComponentModel;

namespace Cyrinia.Settings.Memento;

public interface IGlobalSettingsMemento : INotifyPropertyChanged
{
    bool? AllowGenerateFiber { get; set; }
    bool TrueAllowGenerateFiber { get; }
        
    bool? EnableArcFitting { get; set; }
    bool TrueEnableArcFitting { get; }
        
    bool? IsSpiralVase { get; set; }
    bool TrueIsSpiralVase { get; }

    /// <summary>
    /// MacroLayerHeight is a double, while the four RatioToMacro values below are separate ints, so
    /// setting one never touches another through this interface.
    /// </summary>
    double? MacroLayerHeight { get; set; }
    double TrueMacroLayerHeight { get; }
        
    /// <summary>
    /// Inset0, InsetXP, infill and thick support each carry their own int ratio.
    /// </summary>
    int? Inset0RatioToMacro { get; set; }
    int TrueInset0RatioToMacro { get; }
        
    int? InsetXPRatioToMacro { get; set; }
    int TrueInsetXPRatioToMacro { get; }
        
    int? InfillRatioToMacro { get; set; }
    int TrueInfillRatioToMacro { get; }
        
    int? SupportThickRatioToMacro { get; set; }
    int TrueSupportThickRatioToMacro { get; }
        
    /// <summary>
    /// The FL group holds an EW coefficient, thickness, an int speed and an extrusion multiplier;
    /// the FiberFL group repeats this set with a double speed coefficient in place of the speed.
    /// </summary>
    double? FLEWCoeffToNormal { get; set; }
    double TrueFLEWCoeffToNormal { get; }
        
    double? FLThickness { get; set; }
    double TrueFLThickness { get; }
        
    int? FLSpeed { get; set; }
    int TrueFLSpeed { get; }
        
    double? FLExtrusionMultiplierP { get; set; }
    double TrueFLExtrusionMultiplierP { get; }
        
    double? FiberFLEWCoeffToNormal { get; set; }
    double TrueFiberFLEWCoeffToNormal { get; }
        
    double? FiberFLThickness { get; set; }
    double TrueFiberFLThickness { get; }
        
    double? FiberFLSpeedCoeff { get; set; }
    double TrueFiberFLSpeedCoeff { get; }
        
    double? FiberFLExtrusionMultiplierP { get; set; }
    double TrueFiberFLExtrusionMultiplierP { get; }
        
    double? TrimGapRatio { get; set; }
    double TrueTrimGapRatio { get; }
        
    /// <summary>
    /// The DoZHop pair here sits under a different name from IGlobalSettings.DoZHopWhenRetract, and
    /// this interface does not link the two.
    /// </summary>
    bool? DoZHop { get; set; }
    bool TrueDoZHop { get; }
        
    bool? DoAvoidCrossingPerimeters { get; set; }
    bool TrueDoAvoidCrossingPerimeters { get; }
        
    /// <summary>
    /// Inner and outer offset coefficients are independent doubles beside the
    /// DoAvoidCrossingPerimeters switch.
    /// </summary>
    double? AvoidCrossingInnerOffsetCoeff { get; set; }
    double TrueAvoidCrossingInnerOffsetCoeff { get; }
        
    double? AvoidCrossingOuterOffsetCoeff { get; set; }
    double TrueAvoidCrossingOuterOffsetCoeff { get; }
        
    bool? DoRetractOnlyWhenCrossingPerimeters { get; set; }
    bool TrueDoRetractOnlyWhenCrossingPerimeters { get; }
        
    bool? DoRetractOnLayerChange { get; set; }
    bool TrueDoRetractOnLayerChange { get; }
        
    bool? DoCoastAtEnd { get; set; }
    bool TrueDoCoastAtEnd { get; }

    bool? DoWipeNozzle { get; set; }
    bool TrueDoWipeNozzle { get; }
        
    /// <summary>
    /// MinLayerTimeForSlowing is an int here, while IGlobalSettings exposes a double of the same
    /// name.
    /// </summary>
    int? MinLayerTimeForSlowing { get; set; }
    int TrueMinLayerTimeForSlowing { get; }
        
    void SetDefault();
}
