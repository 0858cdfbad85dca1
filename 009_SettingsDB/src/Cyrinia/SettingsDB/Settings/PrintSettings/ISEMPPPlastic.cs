/*
 * Extends ISEMPP with plastic settings, one extruder index and one slot number.
 */
namespace Cyrinia.SettingsDB.Settings.PrintSettings;

public interface ISEMPPPlastic : ISEMPP
{
    ExtruderPSettings ExtruderP { get; }

    PlasticSettings Plastic { get; }
    
    int ExtruderIndex { get; }

    int SlotNumber { get; }
}
