/*
 * Holds plastic-only inset settings for one plastic extruder, deriving extrusion widths and
 * per-millimetre filament amounts from the profile, the extruder's nozzle and its material. Values
 * cascade through property setters. EWCoeff computes EWUM from the nozzle diameter. EWUM sets the
 * first-layer width EWUMFL, which recomputes the first-layer rate, and then recomputes the normal
 * and no-solid first-layer rates. The constructor therefore reads every field those setters need
 * before it assigns EWCoeff. Counts, speeds and the trim gap ratio are plain copies from the
 * profile.
 */
using System.Diagnostics.CodeAnalysis;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Settings.Material;
using Cyrinia.Settings.Memento;
using Cyrinia.Settings.Printer;
using Cyrinia.Settings.Session;

namespace Cyrinia.Settings.Entities.Inset;

public sealed class InsetXPlasticSettings : IInsetXPlasticSettings
{
    public bool Generate { get; set; } = true;

    public double ExtrusionFilamentPerMM { get; private set; }

    public double ExtrusionFilamentPerMMFL { get; private set; }

    [ExcludeFromCodeCoverage]
    public double ExtrusionFilamentNoSolidPerMMFL { get; private set; }

    public double EWCoeff
    {
        get;
        private set
        {
            field = value;
            ComputeEW();
        }
    }

    public int EWUMFL
    {
        get;
        private set
        {
            field = value;
            ComputeExtrusionFilamentPerMMFL();
        }
    }

    /// <summary>
    /// Inside the setter, EWUMFL is updated first and recomputes ExtrusionFilamentPerMMFL; after
    /// that come the two rates that use EWUM itself.
    /// </summary>
    public int EWUM
    {
        get;
        private set
        {
            field = value;
            ComputeEWUMFL();
            ComputeExtrusionFilamentPerMM();
            ComputeExtrusionFilamentNoSolidPerMMFL();
        }
    }

    public int SpeedFL { get; private set; }

    public int Speed { get; private set; }

    public int OuterPlasticWhenFiberCount { get; private set; }

    public int InnerPlasticWhenFiberCount { get; private set; }

    public int OnlyPlasticCount { get; private set; }

    public double TrimGapRatio { get; private set; }

    public IExtruderP Extruder { get; private set; }

    private readonly IExtrusionCalculator _calculator;

    private readonly IExtruderPMemento _extruderMemento;

    private readonly IMaterialPMemento? _materialMemento;

    private readonly int _macroLayerHeightUM;

    private readonly int _fLHeightUM;

    private readonly double _flEWToNormal;

    private readonly ISessionMemento _session;

    public InsetXPlasticSettings(ISessionMemento session, IExtruderP extruder, IExtrusionCalculator calculator)
    {
        _calculator = calculator;

        Extruder = extruder;

        _session = session;

        // SingleOrDefault throws InvalidOperationException when more than one printer extruder
        // matches extruder.Id.
        _extruderMemento = session.Printer.ExtrudersP.SingleOrDefault(d => d.TrueExtruderIndex == extruder.Id);

        _materialMemento = session.ExtrudersPMaterials.FirstOrDefault(d => d.Index == extruder.Id)?.Material;

        // The result is stored in an int, so the division truncates: 300 µm with a ratio of 2
        // gives 150, and 250 with 3 gives 83.
        _macroLayerHeightUM = session.Profile.GlobalSettingsMemento.TrueMacroLayerHeight.ToUM() / session.Profile.GlobalSettingsMemento.TrueInsetXPRatioToMacro;

        _fLHeightUM = session.Profile.GlobalSettingsMemento.TrueFLThickness.ToUM();

        _flEWToNormal = session.Profile.GlobalSettingsMemento.TrueFLEWCoeffToNormal;

        // Assigned after every field above because this setter starts the cascade of width and
        // extrusion calculations that reads them.
        EWCoeff = session.Profile.InsetXPlasticSettingsMemento.TrueEWCoeff;

        SpeedFL = session.Profile.GlobalSettingsMemento.TrueFLSpeed;

        Speed = session.Profile.InsetXPlasticSettingsMemento.TrueSpeed;

        OuterPlasticWhenFiberCount = session.Profile.LayupRule.TrueOuterPlasticWhenFiberCount;

        InnerPlasticWhenFiberCount = session.Profile.LayupRule.TrueInnerPlasticWhenFiberCount;

        OnlyPlasticCount = session.Profile.LayupRule.TrueInsetXPOnlyCount;

        TrimGapRatio = session.Profile.GlobalSettingsMemento.TrueTrimGapRatio;
    }

    private void ComputeEW()
    {
        EWUM = _calculator.GetEWPlasticUM(EWCoeff, _extruderMemento.TrueNozzleDiameter.ToUM());
    }

    private void ComputeEWUMFL()
    {
        // The first-layer width is derived from the already computed EWUM using the profile's
        // first-layer-to-normal coefficient.
        EWUMFL = _calculator.GetEWUMFL(_flEWToNormal, EWUM);
    }

    private void ComputeExtrusionFilamentPerMM()
    {
        // The material multiplier and the inset profile multiplier are multiplied together; for
        // example, 1.0 and 0.95 give 0.95.
        ExtrusionFilamentPerMM = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(EWUM, _materialMemento.TrueExtrusionMultiplierP * _session.Profile.InsetXPlasticSettingsMemento.TrueExtrusionMultiplierP,
            _materialMemento.TrueFilamentDiameter.ToUM(),
            _macroLayerHeightUM);
    }

    private void ComputeExtrusionFilamentNoSolidPerMMFL()
    {
        // Unlike ComputeExtrusionFilamentPerMMFL, this uses the normal width EWUM, combined with
        // the first-layer height and the first-layer multiplier.
        ExtrusionFilamentNoSolidPerMMFL = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(EWUM, _materialMemento.TrueExtrusionMultiplierP * _session.Profile.GlobalSettingsMemento.TrueFLExtrusionMultiplierP,
            _materialMemento.TrueFilamentDiameter.ToUM(),
            _fLHeightUM);
    }

    private void ComputeExtrusionFilamentPerMMFL()
    {
        // Uses EWUMFL, so it runs from the EWUMFL setter rather than directly from the EWUM
        // setter.
        ExtrusionFilamentPerMMFL = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(EWUMFL, _materialMemento.TrueExtrusionMultiplierP * _session.Profile.GlobalSettingsMemento.TrueFLExtrusionMultiplierP,
            _materialMemento.TrueFilamentDiameter.ToUM(),
            _fLHeightUM);
    }
}
