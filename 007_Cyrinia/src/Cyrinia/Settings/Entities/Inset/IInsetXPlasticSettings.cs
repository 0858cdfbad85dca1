/*
 * InsetX plastic parameters: a settable generate switch, filament per mm for normal, FL and
 * FL-without-solid cases, EWCoeff with FL and normal EWUM, FL and normal speeds, three inset
 * counts, a trim gap ratio and the IExtruderP used.
 */
using Cyrinia.Settings.Memento;
using Cyrinia.Settings.Printer;

namespace Cyrinia.Settings.Entities.Inset;

public interface IInsetXPlasticSettings
{
    bool Generate { get; set; }

    double ExtrusionFilamentPerMM { get; }
    double ExtrusionFilamentPerMMFL { get; }
    double ExtrusionFilamentNoSolidPerMMFL { get; }
    double EWCoeff { get; }
    int EWUMFL { get; }
    int EWUM { get; }
    int SpeedFL { get; }
    int Speed { get; }

    /// <summary>
    /// These two counts and OnlyPlasticCount are independent ints; nothing in the interface relates
    /// the counts used with fiber to the count used without it.
    /// </summary>
    int OuterPlasticWhenFiberCount { get; }
    int InnerPlasticWhenFiberCount { get; }

    int OnlyPlasticCount { get; }
    double TrimGapRatio { get; }

    IExtruderP Extruder { get; }
}
