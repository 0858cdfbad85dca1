/*
 * Read-only brim parameters for the generator: a generate switch, filament per mm, EWCoeff and
 * EWUM, line spacing, speed, loop count, trim gap ratio and the IExtruderP that prints it.
 */
using Cyrinia.Settings.Printer;

namespace Cyrinia.Settings.Entities.Brim;

public interface IBrimSettings
{
    bool GenerateBrim { get; }
        
    double ExtrusionFilamentPerMM { get; }
    double EWCoeff { get; }
    int EWUM { get; }
    int LineSpacingUM { get; }
    int Speed { get; }
    int Loops { get; }
        
    double TrimGapRatio { get; }
        
    /// <summary>
    /// Extruder is an IExtruderP, the same type skirt, insets and plastic infill use, so brim
    /// cannot be handed an IExtruderPF through this interface.
    /// </summary>
    IExtruderP Extruder { get; }
}
