/*
 * Read-only values shared by fiber infill: fiber and filament per mm, the FL filament amount, a
 * regular fiber percent, EWUM and a speed coefficient, plus minimum segment length and extension
 * into perimeters, each given as a double and as an int UM form.
 */
namespace Cyrinia.Settings.Entities.Infill;

public interface IInfillFiberSettingsBase
{
    double ExtrusionFiberPerMM { get; }
    double ExtrusionFilamentPerMM { get; }
    double ExtrusionFilamentPerMMFL { get; }
    double ExtrusionFiberRegularPercent { get; }
    int EWUM { get; }
    double SpeedCoefficient { get; }
        
    /// <summary>
    /// The interface does not tie a double to its UM partner, so an implementation has to keep each
    /// pair in step itself.
    /// </summary>
    double MinSegmentLength { get; }
    int MinSegmentLengthUM { get; }
    double ExtendIntoPerimeters { get; }
    int ExtendIntoPerimetersUM { get; }
}
