/*
 * Inset0 plastic parameters: a settable generate switch and a loop count, filament per mm for
 * normal, FL and FL-without-solid cases, EWCoeff with FL and normal EWUM, FL and normal speeds, a
 * trim gap ratio and the IExtruderP used.
 */
using Cyrinia.Settings.Memento;
using Cyrinia.Settings.Printer;

namespace Cyrinia.Settings.Entities.Inset;

public interface IInset0PlasticSettings
{
    bool Generate { get; set; }
    int LoopsCount { get; }
        
    double ExtrusionFilamentPerMM { get; }
    double ExtrusionFilamentPerMMFL { get; }
    /// <summary>
    /// This is a third extrusion amount next to the normal and FL ones, so an FL layer has two
    /// possible filament values here.
    /// </summary>
    double ExtrusionFilamentNoSolidPerMMFL { get; }
    double EWCoeff { get; }
    int EWUMFL { get; }
    int EWUM { get; }
    int SpeedFL { get; }
    int Speed { get; }
    double TrimGapRatio { get; }
        
    IExtruderP Extruder { get; }
}
