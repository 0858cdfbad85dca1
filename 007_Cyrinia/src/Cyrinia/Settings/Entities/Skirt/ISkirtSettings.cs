/*
 * Read-only skirt parameters: a generate switch, filament per mm, EWUM, speed, distance as a
 * double and an int UM form, loop count and the extruder.
 */
using Cyrinia.Settings.Printer;

namespace Cyrinia.Settings.Entities.Skirt;

public interface ISkirtSettings
{
    bool GenerateSkirt { get; }
        
    double ExtrusionFilamentPerMM { get; }
    int EWUM { get; }
    int Speed { get; }
    double Distance { get; }
    int DistanceUM { get; }
    int Loops { get; }
        
    IExtruderP Extruder { get; }
}
