/*
 * Holds infill settings, computing the micro layer height once at construction from the session
 * profile's macro layer height and infill ratio.
 */
using System.Diagnostics.CodeAnalysis;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Settings.Memento;

namespace Cyrinia.Settings.Entities.Infill;

public class InfillSettings : IInfillSettings
{
    #region Setters&Getters
    [ExcludeFromCodeCoverage]
    public bool Generate { get; set; } = true;

    public int MicroLayerHeightUM { get; private set; }

    #endregion
    public InfillSettings(ISessionMemento session)
    {
        // Integer division truncates: 200 µm with a ratio of 3 gives 66. A ratio of zero throws.
        MicroLayerHeightUM = session.Profile.GlobalSettingsMemento.TrueMacroLayerHeight.ToUM() / session.Profile.GlobalSettingsMemento.TrueInfillRatioToMacro;
    }
}
