/*
 * Builds fiber infill settings from the session profile and keeps the given extruder with them;
 * every value is read once in the constructor rather than on each access.
 */
using Cyrinia.Settings.Memento;
using Cyrinia.Settings.Printer;

namespace Cyrinia.Settings.Entities.Infill;

public class InfillFiberSettings : IInfillFiberSettings
{
    public bool GenerateFiberInfill { get; private set; }

    public FiberInfillType FiberInfillType { get; }

    public AnisogridRibPlacement AnisogridRibPlacement { get; }

    public IExtruderPF Extruder { get; private set; }

    public InfillFiberSettings(ISessionMemento session, IExtruderPF extruderPF)
    {
        Extruder = extruderPF;

        GenerateFiberInfill = session.Profile.LayupRule.TrueGenerateFiberInfill;

        // Rib placement comes from the cellular infill memento, while the generate flag and infill
        // type come from the profile's layup rule.
        AnisogridRibPlacement = session.Profile.InfillXFiberCellularSettingsMemento.TrueAnisogridRibPlacement;

        FiberInfillType = session.Profile.LayupRule.TrueFiberInfillType;
    }
}
