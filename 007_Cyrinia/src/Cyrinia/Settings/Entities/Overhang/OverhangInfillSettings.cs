/*
 * Copies the overhang infill options from the profile's overhang infill memento into properties
 * once, in the constructor; their setters are private and nothing else in the class assigns them,
 * so each instance keeps the values it was built with.
 */
using Cyrinia.Settings.Entities.Inset;
using Cyrinia.Settings.Memento;

namespace Cyrinia.Settings.Entities.Overhang;

public sealed class OverhangInfillSettings : IOverhangInfillSettings
{
    public bool GenerateOverhangInfill { get; private set; }

    public double InfillFlowMultiplier { get; private set; }

    public int InfillPrintSpeed { get; private set; }

    public int InfillFanSpeed { get; private set; }

    public bool NeedOverrideFanSpeed { get; private set; }

    public OverhangInfillSettings(ISessionMemento session, IInset0PlasticSettings inset0Plastic, IInsetXPlasticSettings insetXPlasticSettings)
    {
        GenerateOverhangInfill = session.Profile.OverhangInfillSettingsMemento.TrueGenerateOverhangInfill;

        InfillPrintSpeed = session.Profile.OverhangInfillSettingsMemento.TrueInfillPrintSpeed;

        // The override flag and the fan speed are read independently, so InfillFanSpeed is set
        // even when NeedOverrideFanSpeed is false.
        NeedOverrideFanSpeed = session.Profile.OverhangInfillSettingsMemento.TrueNeedOverrideFanSpeed;

        InfillFlowMultiplier = session.Profile.OverhangInfillSettingsMemento.TrueInfillFlowMultiplier;

        InfillFanSpeed = session.Profile.OverhangInfillSettingsMemento.TrueInfillFanSpeed;
    }
}
