/*
 * Reads the overhang perimeter flag, flow multiplier and print speed from the profile's overhang
 * inset memento once, at construction, into privately set properties.
 */
using Cyrinia.Settings.Memento;

namespace Cyrinia.Settings.Entities.Overhang;

public sealed class OverhangInsetSettings : IOverhangInsetSettings
{
    public bool GenerateOverhangPerimeters { get; private set; }

    public double PerimetersFlowMultiplier { get; private set; }

    public int PerimetersPrintSpeed { get; private set; }

    /// <summary>
    /// session and its Profile are dereferenced directly, so a null for either throws here.
    /// </summary>
    public OverhangInsetSettings(ISessionMemento session)
    {
        GenerateOverhangPerimeters = session.Profile.OverhangInsetSettingsMemento.TrueGenerateOverhangPerimeters;

        PerimetersFlowMultiplier = session.Profile.OverhangInsetSettingsMemento.TruePerimetersFlowMultiplier;

        PerimetersPrintSpeed = session.Profile.OverhangInsetSettingsMemento.TruePerimetersPrintSpeed;
    }
}
