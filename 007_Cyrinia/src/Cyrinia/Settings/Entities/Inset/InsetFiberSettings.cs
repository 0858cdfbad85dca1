/*
 * Collects fiber-inset settings for the composite extruder from the session profile: speed limits,
 * arc and length parameters, loop counts and extrusion amounts. The constructor looks up the
 * plastic and fiber materials for session.InsetFiberExtruder. It stops early if either material or
 * the extruder index is missing, leaving every value at its default and _session null. Otherwise
 * it copies the profile values and sets ExtrusionFiberRegularPercent and EWUM, whose setters
 * derive ExtrusionFiberPerMM and the two filament rates.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Settings.Memento;
using Cyrinia.Settings.Printer;
using Cyrinia.Settings.Session;

namespace Cyrinia.Settings.Entities.Inset;

public class InsetFiberSettings : IInsetFiberSettings
{
    private int _EWUM;
    private double _extrusionFiberRegularPercent;
    private readonly IExtrusionCalculator _extrusionCalculator;
    private readonly IMaterialPMemento _materialP;
    private readonly IMaterialFMemento _materialF;
    /// <summary>
    /// TrueMacroLayerHeight after ToUM, used as the layer height for the regular filament rate.
    /// </summary>
    private readonly int _uiHeight;
    /// <summary>
    /// Holds TrueFLThickness after ToUM, which serves as the layer height for the FL filament rate.
    /// </summary>
    private readonly int _inset0Thickness;
    private readonly ISessionMemento _session;

    [ExcludeFromCodeCoverage]
    public bool GenerateFiberPerimeters { get; set; }

    public double ExtrusionFiberPerMM { get; private set; }
    public double ExtrusionFilamentPerMM { get; private set; }
    public double ExtrusionFilamentPerMMFL { get; private set; }

    public int EWUM
    {
        get => _EWUM;
        private set
        {
            _EWUM = value;
            Recalc();
        }
    }

    public double ExtrusionFiberRegularPercent
    {
        get => _extrusionFiberRegularPercent;
        private set
        {
            _extrusionFiberRegularPercent = value;
            // Converts the percent to a fraction, e.g. 95 becomes 0.95.
            ExtrusionFiberPerMM = _extrusionFiberRegularPercent / 100.0;
        }
    }

    public double SpeedCoefficient { get; private set; }
    public int OuterCount { get; private set; }
    public int InnerCount { get; private set; }


    /// <summary>
    /// These speed, radius and length values are get-only and set only in the constructor, so after
    /// the early return they stay 0.
    /// </summary>
    public int StartMaxSpeed { get; }
    public int StartMinSpeed { get; }
    public int StartMinLimitSpeed { get; }
    public int NormalMaxSpeed { get; }
    public int NormalMinSpeed { get; }
    public int NormalMinLimitSpeed { get; }
    public int FinishMinSpeed { get; }
    public int FinishMinLimitSpeed { get; }
    public int FinishMaxSpeed { get; }
    public double MinRadius { get; }

    public double MaxArcSegmentLength { get; }

    public double StartLength { get; }
    public double SlowLength { get; }
    public double TensionLength { get; }

    public double PlasticAfterCutCoeff { get; }

    public IExtruderPF Extruder { get; private set; }

    public InsetFiberSettings(ISessionMemento session, IExtruderPF extruder, IExtrusionCalculator calculator)
    {
        _inset0Thickness = session.Profile.GlobalSettingsMemento.TrueFLThickness.ToUM();
        _uiHeight = session.Profile.GlobalSettingsMemento.TrueMacroLayerHeight.ToUM();
        _extrusionCalculator = calculator;
        Extruder = extruder;
        // Both lookups take the first entry whose Index matches, so later duplicate entries are
        // ignored.
        _materialP = session.ExtrudersPFMaterials.FirstOrDefault(e => e.Index == session.InsetFiberExtruder)?.MaterialP;
        _materialF = session.ExtrudersPFMaterials.FirstOrDefault(e => e.Index == session.InsetFiberExtruder)?.MaterialF;

        if (_materialP == null || _materialF == null || session.InsetFiberExtruder == null)
            return;
        // Assigned only after the check, so on the early return _session stays null. EWUM must be
        // set below this line because Recalc reads _session.
        _session = session;

        StartMaxSpeed = session.Profile.FiberPrintingSettingsMemento.TrueStartMaxSpeed;
        StartMinSpeed = session.Profile.FiberPrintingSettingsMemento.TrueStartMinSpeed;
        StartMinLimitSpeed = session.Profile.FiberPrintingSettingsMemento.TrueStartMinLimitSpeed;
        NormalMaxSpeed = session.Profile.FiberPrintingSettingsMemento.TrueNormalMaxSpeed;
        NormalMinSpeed = session.Profile.FiberPrintingSettingsMemento.TrueNormalMinSpeed;
        NormalMinLimitSpeed = session.Profile.FiberPrintingSettingsMemento.TrueNormalMinLimitSpeed;
        FinishMinSpeed = session.Profile.FiberPrintingSettingsMemento.TrueFinishMinSpeed;
        FinishMinLimitSpeed = session.Profile.FiberPrintingSettingsMemento.TrueFinishMinLimitSpeed;
        FinishMaxSpeed = session.Profile.FiberPrintingSettingsMemento.TrueFinishMaxSpeed;
        MinRadius = session.Profile.FiberPrintingSettingsMemento.TrueMinRadius;
        MaxArcSegmentLength = session.Profile.FiberPrintingSettingsMemento.TrueMaxArcSegmentLength;
    
        StartLength = session.Profile.FiberPrintingSettingsMemento.TrueStartLength;
        SlowLength = session.Profile.FiberPrintingSettingsMemento.TrueSlowLength;
        TensionLength = session.Profile.FiberPrintingSettingsMemento.TrueTensionLength;
        
        PlasticAfterCutCoeff = session.Profile.FiberPrintingSettingsMemento.TruePlasticAfterCutCoeff;

        GenerateFiberPerimeters = session.Profile.LayupRule.TrueGenerateFiberPerimeters;

        ExtrusionFiberRegularPercent = session.Profile.InsetXFiberSettingsMemento.TrueExtrusionFiberRegularPercent;
        // After TrueEW is converted with the millimetre-to-micrometre multiplier, the cast
        // truncates toward zero, and this assignment runs Recalc.
        EWUM = (int)(session.Profile.InsetXFiberSettingsMemento.TrueEW * Constants.Standards.MillimeterToMicrometerMultiplicator);
        
        SpeedCoefficient = session.Profile.InsetXFiberSettingsMemento.TrueSpeedCoefficient;
        OuterCount = session.Profile.LayupRule.TrueInsetFOuterCount;
        InnerCount = session.Profile.LayupRule.TrueInsetFInnerCount;
    }

    /// <summary>
    /// Computes both filament rates from the same EWUM, material diameters and multiplier,
    /// differing only in the layer height passed. The FL rate is then scaled by 1.35 and rounded to
    /// three decimals with Math.Round's default to-even midpoint rule, e.g. 0.1234 × 1.35 = 0.16659
    /// becomes 0.167.
    /// </summary>
    private void Recalc()
    {
        ExtrusionFilamentPerMM = _extrusionCalculator.GetExtrusionPlasticPerMMCompositeExtruder(_uiHeight, EWUM,
            _materialF.TrueFiberDiameter.ToUM(), _materialP.TrueFilamentDiameter.ToUM(), _session.Profile.FiberPrintingSettingsMemento.TrueExtrusionMultiplierP);
        
        ExtrusionFilamentPerMMFL = Math.Round( _extrusionCalculator.GetExtrusionPlasticPerMMCompositeExtruder(_inset0Thickness, EWUM,
            _materialF.TrueFiberDiameter.ToUM(), _materialP.TrueFilamentDiameter.ToUM(), _session.Profile.FiberPrintingSettingsMemento.TrueExtrusionMultiplierP) * 1.35, 3);
    }
}
