/*
 * Read-only support values: filament per mm for thick, thin, interface and FL lines, EWUM for
 * regular, interface and FL lines, a self-support distance, and two extruder members.
 */
using Cyrinia.Settings.Printer;

namespace Cyrinia.Settings.Entities.Support;

public interface ISupportCalculatedSettings
{
    double ExtrusionFilamentThickPerMM { get; }
    double ExtrusionFilamentThinPerMM { get; }
    double ExtrusionFilamentInterfacePerMM { get; }
    double ExtrusionFilamentPerMMFL { get; }
    int EWUMRegular { get; }
    int EWUMInterface { get; }
    int EWUMFL { get; }
    int SelfSupportDistanceUM { get; }
        
    IExtruderP Extruder { get; }
    /// <summary>
    /// ExtruderInterface is a separate member from Extruder, so interface lines can be given their
    /// own IExtruderP; the interface does not say whether the two may be the same object.
    /// </summary>
    IExtruderP ExtruderInterface { get; }
}
