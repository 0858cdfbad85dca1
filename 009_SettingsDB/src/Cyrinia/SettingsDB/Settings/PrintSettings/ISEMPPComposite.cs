/*
 * Extends ISEMPP with composite settings, separate plastic and fiber extruder indices, and several
 * slot numbers.
 */
namespace Cyrinia.SettingsDB.Settings.PrintSettings;

public interface ISEMPPComposite : ISEMPP
{
    ExtruderCSettings ExtruderC { get; }

    CompositeSettings Composite { get; }
    
    int PlasticExtruderIndex { get; }
    
    int FiberExtruderIndex { get; }

    List<int> SlotNumbers { get; }
}
