/*
 * Derives per-millimetre fiber and filament extrusion amounts for cellular fiber infill from the
 * session profile and the materials on the infill fiber extruder. The constructor copies profile
 * values into fields. It assigns EWUM last, and that setter runs ComputeExtrusions, which passes
 * layer heights, width, fiber and filament diameters and the plastic multiplier to the extrusion
 * calculator. If either material or the extruder index is missing, the constructor returns early
 * and every computed value stays at zero.
 */
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Settings.Material;
using Cyrinia.Settings.Memento;

namespace Cyrinia.Settings.Entities.Infill;

public class InfillFiberCellularSettings : IInfillFiberSettingsBase
{
    public double ExtrusionFiberPerMM { get; private set; }

    public double ExtrusionFilamentPerMM { get; private set; }

    public double ExtrusionFilamentPerMMFL { get; private set; }

    /// <summary>
    /// Each assignment recomputes both filament rates, so it must come after the layer heights and
    /// material mementos are set.
    /// </summary>
    public int EWUM
    {
        get;
        private set
        {
            field = value;
            ComputeExtrusions();
        }
    }

    /// <summary>
    /// Stored as a percentage and mirrored as a fraction: 85 gives ExtrusionFiberPerMM 0.85.
    /// </summary>
    public double ExtrusionFiberRegularPercent
    {
        get;
        private set
        {
            field = value;

            ExtrusionFiberPerMM = field / 100;
        }
    }

    public double SpeedCoefficient { get; private set; }

    public double MinSegmentLength { get; private set; }

    /// <summary>
    /// The int cast truncates toward zero when converting millimetres to whole micrometres.
    /// </summary>
    public int MinSegmentLengthUM => (int)(MinSegmentLength * Constants.Standards.MillimeterToMicrometerMultiplicator);

    public double ExtendIntoPerimeters => _extendIntoPerimeters;

    public int ExtendIntoPerimetersUM => (int)(ExtendIntoPerimeters * Constants.Standards.MillimeterToMicrometerMultiplicator);

    private readonly double _extendIntoPerimeters;

    private readonly IExtrusionCalculator _calculator;

    private readonly IMaterialPMemento _materialPMemento;

    private readonly IMaterialFMemento _materialFMemento;

    private readonly int _macroLayerHeightUM;

    private readonly int _fLHeightUM;

    private ISessionMemento _session;

    public InfillFiberCellularSettings(ISessionMemento session, IExtrusionCalculator calculator)
    {
        _session = session;
        _calculator = calculator;

        // Both this lookup and the next use the same extruder index; one supplies the plastic
        // material and the other the fiber material.
        var extruderPFMaterial = session.ExtrudersPFMaterials.FirstOrDefault(d => d.Index == session.InfillFiberExtruder);

        var fMaterial = session.ExtrudersPFMaterials.FirstOrDefault(d => d.Index == session.InfillFiberExtruder);

        _materialPMemento = extruderPFMaterial?.MaterialP;

        _materialFMemento = fMaterial?.MaterialF;

        // If no entry matches or the index is null, nothing below runs, so EWUM is never set and
        // ComputeExtrusions never touches the null mementos.
        if (_materialPMemento == null || _materialFMemento == null || !session.InfillFiberExtruder.HasValue) return;

        _macroLayerHeightUM = session.Profile.GlobalSettingsMemento.TrueMacroLayerHeight.ToUM();

        _extendIntoPerimeters = session.Profile.InfillXFiberCellularSettingsMemento.TrueExtendIntoPerimeters;

        SpeedCoefficient = session.Profile.InfillXFiberCellularSettingsMemento.TrueSpeedCoefficient;

        MinSegmentLength = session.Profile.InfillXFiberCellularSettingsMemento.TrueMinSegmentLength;

        _fLHeightUM = session.Profile.GlobalSettingsMemento.TrueFLThickness.ToUM();

        ExtrusionFiberRegularPercent = session.Profile.InfillXFiberCellularSettingsMemento.TrueExtrusionFiberRegularPercent;

        // Assigned last because its setter runs ComputeExtrusions, which reads the material
        // mementos and both layer heights set above.
        EWUM = (int)(session.Profile.InfillXFiberCellularSettingsMemento.TrueEW * Constants.Standards.MillimeterToMicrometerMultiplicator);
    }

    private void ComputeExtrusions()
    {
        var fiberDiameterUM = _materialFMemento.TrueFiberDiameter.ToUM();

        var filamentDiameterUM = _materialPMemento.TrueFilamentDiameter.ToUM();

        ExtrusionFilamentPerMM = _calculator.GetExtrusionPlasticPerMMCompositeExtruder(_macroLayerHeightUM,
            EWUM,
            fiberDiameterUM,
            filamentDiameterUM,
            _session.Profile.FiberPrintingSettingsMemento.TrueExtrusionMultiplierP);

        // The first-layer rate swaps the macro layer height for the first-layer thickness and is
        // then multiplied by 1.35.
        ExtrusionFilamentPerMMFL = _calculator.GetExtrusionPlasticPerMMCompositeExtruder(
            _fLHeightUM,
            EWUM,
            fiberDiameterUM,
            filamentDiameterUM,
            _session.Profile.FiberPrintingSettingsMemento.TrueExtrusionMultiplierP) * 1.35;
    }
}
