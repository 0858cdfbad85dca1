/*
 * Read-only fiber infill choices: whether to generate it, the FiberInfillType pattern, the
 * AnisogridRibPlacement and the IExtruderPF that lays it.
 */
using Cyrinia.Settings.Printer;

namespace Cyrinia.Settings.Entities.Infill;

public interface IInfillFiberSettings
{
    bool GenerateFiberInfill { get; }
        
    FiberInfillType FiberInfillType { get; }
        
    AnisogridRibPlacement AnisogridRibPlacement { get; }
        
    IExtruderPF Extruder { get; }
}
