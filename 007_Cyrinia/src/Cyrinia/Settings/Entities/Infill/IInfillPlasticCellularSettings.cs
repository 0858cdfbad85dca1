/*
 * Read-only cellular plastic infill parameters: filament per mm for normal and FL layers, fill
 * percent, EWCoeff and EWUM, FL and normal speeds, the pattern type, starting angle, angle step
 * and the extruder.
 */
using Cyrinia.Settings.Printer;

namespace Cyrinia.Settings.Entities.Infill;

public interface IInfillPlasticCellularSettings
{
    double ExtrusionFilamentPerMM { get; }
    double ExtrusionFilamentPerMMFL { get; }
    int Percent { get; }
    double EWCoeff { get; }
    int EWUM { get; }
    int SpeedFL { get; }
    int Speed { get; }
    /// <summary>
    /// CellularType takes one of the four InfillType values declared next to IInfillSettings.
    /// </summary>
    InfillType CellularType { get; }
    double StartingAngle { get; }
    double AngleStep { get; }
        
    IExtruderP Extruder { get; }
}
