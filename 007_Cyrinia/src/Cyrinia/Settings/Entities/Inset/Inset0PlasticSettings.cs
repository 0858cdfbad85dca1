/*
 * Derives outer-inset plastic extrusion values for one extruder from session profile settings
 * through a chain of property setters. Assigning EWCoeff computes EWUM through the calculator. The
 * EWUM setter then recomputes ExtrusionFilamentPerMM, resets EWUMFL (whose setter recomputes
 * ExtrusionFilamentPerMMFL) and recomputes ExtrusionFilamentNoSolidPerMMFL. The constructor caches
 * mementos, widths and coefficients first and assigns EWCoeff last, because every step of the
 * chain reads those fields.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Settings.Memento;
using Cyrinia.Settings.Printer;

namespace Cyrinia.Settings.Entities.Inset;

public class Inset0PlasticSettings : IInset0PlasticSettings
{
    private double _EWCoeff;
    private int _EWUM;
    private int _EWUMFL;
    private readonly IExtrusionCalculator _extrusionCalculator;
    private readonly IExtruderPMemento _extruderMemento;
    private readonly IMaterialPMemento _materialMemento;
    private readonly int _FLTickness;
    private readonly double _EWUMFLCoef;
    private readonly int _inset0MacroWidthUM;
    private readonly ISessionMemento _session;

    [ExcludeFromCodeCoverage]
    public bool Generate { get; set; } = true;

    public int LoopsCount { get; private set; }
    [ExcludeFromCodeCoverage]
    public double ExtrusionFilamentPerMM { get; private set; }
    [ExcludeFromCodeCoverage]
    public double ExtrusionFilamentPerMMFL { get; private set; }
    [ExcludeFromCodeCoverage]
    public double ExtrusionFilamentNoSolidPerMMFL { get; private set; }

    public double EWCoeff
    {
        get => _EWCoeff;
        private set
        {
            _EWCoeff = value;
            RecalcEW();
        } 
    }

    public int EWUM
    {
        get => _EWUM;
        [ExcludeFromCodeCoverage]
        private set
        {
            _EWUM = value;
            _Calculate();
            ResetEWUMFL();
            Calculate_noSolid();
        }
    }
    
    public int EWUMFL
    {
        get => _EWUMFL;
        [ExcludeFromCodeCoverage]
        private set
        {
            _EWUMFL = value;
            RecalcFL();
        }
    }

    public int SpeedFL { get; private set; }
    [ExcludeFromCodeCoverage]
    public int Speed { get; set; }

    public double TrimGapRatio { get; private set; }

    public IExtruderP Extruder { get; private set; }

    public Inset0PlasticSettings(ISessionMemento session, IExtruderP extruder, IExtrusionCalculator calculator)
    {
        _session = session;
        _extrusionCalculator = calculator;
        // SingleOrDefault throws when several printer extruders share this index. When none
        // matches it yields null, and RecalcEW then dereferences it, so exactly one match must
        // exist.
        _extruderMemento = session.Printer.ExtrudersP.SingleOrDefault(e => e.TrueExtruderIndex == extruder.Id);
        Extruder = extruder;
        _materialMemento = session.ExtrudersPMaterials.FirstOrDefault(e => e.Index == Extruder.Id)?.Material;

        // Integer division of the macro layer height (after ToUM) by the ratio truncates, e.g. 500
        // / 3 gives 166, and a zero ratio throws.
        _inset0MacroWidthUM = session.Profile.GlobalSettingsMemento.TrueMacroLayerHeight.ToUM() / session.Profile.GlobalSettingsMemento.TrueInset0RatioToMacro;
        _FLTickness = session.Profile.GlobalSettingsMemento.TrueFLThickness.ToUM();

        SpeedFL = _session.Profile.GlobalSettingsMemento.TrueFLSpeed;
        TrimGapRatio = _session.Profile.GlobalSettingsMemento.TrueTrimGapRatio;
        Speed = _session.Profile.Inset0PlasticSettingsMemento.TrueSpeed;
        _EWUMFLCoef = session.Profile.GlobalSettingsMemento.TrueFLEWCoeffToNormal;
        LoopsCount = session.Profile.LayupRule.TrueInset0Count;
        // Must stay the last assignment, because its setter starts the EW chain, which reads every
        // field set above.
        EWCoeff = session.Profile.Inset0PlasticSettingsMemento.TrueEWCoeff;
    }

    private void RecalcEW()
    {
        EWUM = _extrusionCalculator.GetEWPlasticUM(EWCoeff, _extruderMemento.TrueNozzleDiameter.ToUM());
    }

    /// <summary>
    /// Public so callers can discard a changed EWUMFL and restore the value derived from EWUM and
    /// _EWUMFLCoef. The EWUMFL setter then recomputes ExtrusionFilamentPerMMFL.
    /// </summary>
    public void ResetEWUMFL()
    {
        EWUMFL = _extrusionCalculator.GetEWUMFL(_EWUMFLCoef, EWUM);
    }

    private void _Calculate()
    {
        // The material multiplier and the inset-0 profile multiplier are multiplied, e.g. 0.95 ×
        // 1.1 = 1.045, and the height passed is the macro-derived inset width.
        ExtrusionFilamentPerMM =
            _extrusionCalculator.GetExtrusionPlasticPerMMPlasticExtruder(EWUM, _materialMemento.TrueExtrusionMultiplierP * _session.Profile.Inset0PlasticSettingsMemento.TrueExtrusionMultiplierP, _materialMemento.TrueFilamentDiameter.ToUM(),
                _inset0MacroWidthUM);
    }
    private void Calculate_noSolid()
    {
        // Uses EWUM rather than EWUMFL, with the first-layer thickness and multiplier, so this
        // value does not follow later changes to EWUMFL.
        ExtrusionFilamentNoSolidPerMMFL =
            _extrusionCalculator.GetExtrusionPlasticPerMMPlasticExtruder(EWUM, _materialMemento.TrueExtrusionMultiplierP * _session.Profile.GlobalSettingsMemento.TrueFLExtrusionMultiplierP, _materialMemento.TrueFilamentDiameter.ToUM(),
                _FLTickness);
    }

    private void RecalcFL()
    {
        ExtrusionFilamentPerMMFL =
            _extrusionCalculator.GetExtrusionPlasticPerMMPlasticExtruder(EWUMFL, _materialMemento.TrueExtrusionMultiplierP * _session.Profile.GlobalSettingsMemento.TrueFLExtrusionMultiplierP, _materialMemento.TrueFilamentDiameter.ToUM(),
                _FLTickness);
    }
}
