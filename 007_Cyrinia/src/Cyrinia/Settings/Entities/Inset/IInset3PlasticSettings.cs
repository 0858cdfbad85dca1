/*
 * Inset3 exposes a percent, filament per mm for normal and FL layers, an EWUM value and FL and
 * normal speeds.
 */
using Cyrinia.Settings.Memento;
using Cyrinia.Settings.Printer;

namespace Cyrinia.Settings.Entities.Inset;

public interface IInset3PlasticSettings
{
    int Percent { get; }
    double ExtrusionFilamentPerMM { get; }
    double ExtrusionFilamentPerMMFL { get; }
    int EWUM { get; }
    int SpeedFL { get; }
    int Speed { get; }
}
