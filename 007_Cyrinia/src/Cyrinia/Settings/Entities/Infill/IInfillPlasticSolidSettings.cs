/*
 * Read-only solid plastic infill parameters: filament per mm and EWUM for normal and FL layers,
 * EWCoeff, FL and normal speeds, perimeter overlap as a double and an int UM form, top and bottom
 * solid layer counts, angle settings and the extruder.
 */
using Cyrinia.Settings.Printer;

namespace Cyrinia.Settings.Entities.Infill;

public interface IInfillPlasticSolidSettings
{
    double ExtrusionFilamentPerMM { get; }
    double ExtrusionFilamentPerMMFL { get; }
    double EWCoeff { get; }
    int EWUMFL { get; }
    int EWUM { get; }
    int SpeedFL { get; }
    int Speed { get; }
    double ExtendIntoPerimeter { get; }
    int ExtendIntoPerimeterUM { get; }
    /// <summary>
    /// Top and bottom counts are separate ints, so the two solid shells can be set independently.
    /// </summary>
    int SolidTopLayerCount { get; }
    int SolidBottomLayerCount { get; }
    double StartingAngle { get; }
    double AngleStep { get; }
        
    IExtruderP Extruder { get; }
}
