/*
 * Builds the solid fiber infill settings for the session's infill fiber extruder. It reads profile
 * values once in the constructor and derives per-millimetre extrusion amounts from them. Setting
 * EWUM triggers UpdateExtrusionFilamentPerMM, which asks the extrusion calculator for the plastic
 * feed at the macro layer height and at the FL thickness. The layer heights and both material
 * mementos must therefore be in place before EWUM is assigned. When no fiber extruder is set or
 * either material is missing, the constructor stops early and the computed values keep their
 * defaults.
 */
using System.Diagnostics.CodeAnalysis;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Settings.Memento;
using Cyrinia.Settings.Session;

namespace Cyrinia.Settings.Entities.Infill;

public class InfillFiberSolidSettings : IInfillFiberSettingsBase
{
    #region Сomputables
        /// <summary>
        /// Fiber extrusion ratio derived from ExtrusionFiberRegularPercent; for example, 80 percent
        /// gives 0.8.
        /// </summary>
        public double ExtrusionFiberPerMM { get; private set; }

        public double ExtrusionFilamentPerMM { get; private set; }

        /// <summary>
        /// Plastic feed per millimetre for the FL layer, computed at _flThickness instead of the
        /// macro layer height and then multiplied by 1.35.
        /// </summary>
        public double ExtrusionFilamentPerMMFL { get; private set; }

        private int _ewUM;

        [ExcludeFromCodeCoverage]
        public int EWUM
        {
            get => _ewUM;
            // Every assignment, even of an unchanged value, recomputes both plastic extrusion
            // values.
            private set
            {
                _ewUM = value;
                UpdateExtrusionFilamentPerMM();
            }
        }

        [ExcludeFromCodeCoverage]
        public double ExtrusionFiberRegularPercent
        {
            get => _extrusionFiberRegularPercent;
            private set
            {
                _extrusionFiberRegularPercent = value;
                ExtrusionFiberPerMM = _extrusionFiberRegularPercent / 100;
            }
        }

        [ExcludeFromCodeCoverage]
        public double SpeedCoefficient
        {
            get => _speedCoefficient;
            private set => _speedCoefficient = value;
        }

        public double MinSegmentLength
        {
            get => _minSegmentLength;
            private set => _minSegmentLength = value;
        }

        /// <summary>
        /// Converts the millimetre length to micrometres; the int cast truncates any fractional
        /// micrometre.
        /// </summary>
        public int MinSegmentLengthUM => (int)(MinSegmentLength * Constants.Standards.MillimeterToMicrometerMultiplicator);

        public double ExtendIntoPerimeters => _extendIntoPerimeters;

        public int ExtendIntoPerimetersUM => (int)(ExtendIntoPerimeters * Constants.Standards.MillimeterToMicrometerMultiplicator);

    #endregion
    #region Dependncies

        private readonly double _extendIntoPerimeters;

        private readonly IExtrusionCalculator _calculator;

        private readonly IMaterialPMemento? _iMaterialPMemento;

        private readonly IMaterialFMemento? _iMaterialFMemento;

        private readonly int _currentMacroLayerHeight;

        private readonly int _flThickness;

        private readonly ISessionMemento _session;

    #endregion
    #region Varibales

        private double _extrusionFiberRegularPercent;

        private double _speedCoefficient;
        private double _minSegmentLength;

    #endregion

    public InfillFiberSolidSettings(ISessionMemento session, IExtrusionCalculator calculator)
    {
        _session     = session;
        _calculator  = calculator;
        // Looks up the fiber extruder's entry by index; a missing entry leaves the material null
        // through the null-conditional access.
        _iMaterialPMemento = session.ExtrudersPFMaterials.FirstOrDefault(e => e.Index == session.InfillFiberExtruder)?.MaterialP;

        _iMaterialFMemento = session.ExtrudersPFMaterials.FirstOrDefault(e => e.Index == session.InfillFiberExtruder)?.MaterialF;

        // The remaining steps, including the EWUM setter's calculator call that dereferences both
        // materials, run only when both materials and the fiber extruder index are present.
        if (_iMaterialPMemento == null || _iMaterialFMemento == null || session.InfillFiberExtruder == null) return;

        // Both thicknesses are converted to micrometres here, before EWUM is set, because its
        // setter feeds them into the calculator.
        _currentMacroLayerHeight = session.Profile.GlobalSettingsMemento.TrueMacroLayerHeight.ToUM();
        _flThickness = session.Profile.GlobalSettingsMemento.TrueFLThickness.ToUM();
        SpeedCoefficient = session.Profile.InfillXFiberSolidSettingsMemento.TrueSpeedCoefficient;
        MinSegmentLength = session.Profile.InfillXFiberSolidSettingsMemento.TrueMinSegmentLength;
        ExtrusionFiberRegularPercent = session.Profile.InfillXFiberSolidSettingsMemento.TrueExtrusionFiberRegularPercent;
        // Converts the width from millimetres to micrometres with truncation; this assignment
        // computes ExtrusionFilamentPerMM and ExtrusionFilamentPerMMFL.
        EWUM = (int)(session.Profile.InfillXFiberSolidSettingsMemento.TrueEW * Constants.Standards.MillimeterToMicrometerMultiplicator);
        _extendIntoPerimeters = session.Profile.InfillXFiberSolidSettingsMemento.TrueExtendIntoPerimeters;
        _session = session;
    }

    [ExcludeFromCodeCoverage]
    private void UpdateExtrusionFilamentPerMM()
    {
        // Both calls share the width, the fiber and filament diameters and the fiber printing
        // multiplier; only the layer height differs.
        ExtrusionFilamentPerMM = _calculator.GetExtrusionPlasticPerMMCompositeExtruder(_currentMacroLayerHeight, EWUM,
                                          _iMaterialFMemento.TrueFiberDiameter.ToUM(), _iMaterialPMemento.TrueFilamentDiameter.ToUM(),
                                          _session.Profile.FiberPrintingSettingsMemento.TrueExtrusionMultiplierP);

        ExtrusionFilamentPerMMFL = _calculator.GetExtrusionPlasticPerMMCompositeExtruder(_flThickness, EWUM,
                                           _iMaterialFMemento.TrueFiberDiameter.ToUM(), _iMaterialPMemento.TrueFilamentDiameter.ToUM(),
                                           _session.Profile.FiberPrintingSettingsMemento.TrueExtrusionMultiplierP) *
                                   1.35;
    }
}
