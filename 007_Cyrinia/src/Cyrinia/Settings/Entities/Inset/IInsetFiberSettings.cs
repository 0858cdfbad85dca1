/*
 * Exposes fiber inset settings as get-only properties, so callers can read the values but not set
 * them through this interface. The values cover extrusion rates, perimeter counts, speed limits
 * for three phases, arc geometry, lengths and an extruder.
 */
using Cyrinia.Settings.Memento;
using Cyrinia.Settings.Printer;

namespace Cyrinia.Settings.Entities.Inset;

public interface IInsetFiberSettings
{
    bool GenerateFiberPerimeters { get; }
        
    double ExtrusionFiberPerMM { get; }
    double ExtrusionFilamentPerMM { get; }
    double ExtrusionFilamentPerMMFL { get; }
    double ExtrusionFiberRegularPercent { get; }
    int EWUM { get; }
    double SpeedCoefficient { get; }
        
    int OuterCount { get; }
    int InnerCount { get; }
        
    /// <summary>
    /// Speeds in every phase are integers, while the radius and lengths below are doubles.
    /// </summary>
    int StartMaxSpeed { get; }
    int StartMinSpeed { get; }
    int StartMinLimitSpeed { get; }
        
    int NormalMaxSpeed { get; }
    int NormalMinSpeed { get; }
    int NormalMinLimitSpeed { get; }
        
    int FinishMinSpeed { get; }
    int FinishMinLimitSpeed { get; }
    int FinishMaxSpeed { get; }
        
    double MinRadius { get; }
    double MaxArcSegmentLength { get; }
        
    double StartLength { get; }
    double SlowLength { get; }
    double TensionLength { get; }
    double PlasticAfterCutCoeff { get; }
        
    /// <summary>
    /// IExtruderPF comes from the Printer settings namespace imported above.
    /// </summary>
    IExtruderPF Extruder { get; }
}
