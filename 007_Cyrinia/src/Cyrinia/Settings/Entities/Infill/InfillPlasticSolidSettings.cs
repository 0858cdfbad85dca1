/*
 * Holds the solid plastic infill settings for one plastic extruder: profile values for perimeter
 * overlap, top and bottom layer counts, angles and speeds, plus extrusion widths and filament
 * feeds derived from them. Setting EWCoeff computes EWUM from the nozzle diameter, then EWUMFL
 * from EWUM and the FL coefficient. Each width setter, on a changed value, recomputes its own
 * feed: the normal one at the micro layer height and the FL one at the FL thickness. The
 * constructor sets every field these updates read before it assigns EWCoeff, which starts the
 * chain.
 */
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Settings.Memento;
using Cyrinia.Settings.Printer;

namespace Cyrinia.Settings.Entities.Infill;

    public sealed class InfillPlasticSolidSettings:IInfillPlasticSolidSettings
    {
        #region Computables

        public double ExtrusionFilamentPerMM {
            get => _extrusionFilamentPerMM;
            private set => _extrusionFilamentPerMM = value;
        }

        public double ExtrusionFilamentPerMMFL
        {
            get => _extrusionFilamentPerMMFL;
            private set => _extrusionFilamentPerMMFL = value;
        }

        public double EWCoeff
        {
            get => _ewCoeff;
            private set
            {
                // There is no equality guard, so each assignment reruns both width updates;
                // UpdateEWUM must run first because UpdateEWUMFL reads the new EWUM.
                _ewCoeff = value;
                UpdateEWUM();
                UpdateEWUMFL();
            }
        }

        public int EWUM
        {
            get => _ewum;
            private set
            {
                // Skips the feed recomputation when the width is unchanged; since the field starts
                // at 0, a computed width of 0 leaves ExtrusionFilamentPerMM at 0.
                if (_ewum == value) return;
                _ewum = value;
                UpdateExtrusionFilamentPerMM();
            }
        }

        public int EWUMFL
        {
            get => _ewumFL;
            private set
            {
                // The FL width is guarded independently, so the FL feed is recomputed only when
                // EWUMFL itself changes, even if EWUM changed.
                if (_ewumFL == value) return;
                _ewumFL = value;
                UpdateExtrusionFilamentPerMMFL();
            }
        }

        public int SpeedFL
        {
            get => _speedFL;
            private set => _speedFL = value;
        }

        public int Speed
        {
            get => _speed;
            private set => _speed = value;
        }

        public double ExtendIntoPerimeter
        {
            get => _extendIntoPerimeter;
            private set => _extendIntoPerimeter = value;
        }

        /// <summary>
        /// Converts millimetres to micrometres, truncated toward zero by the int cast.
        /// </summary>
        public int ExtendIntoPerimeterUM => (int)(ExtendIntoPerimeter * Constants.Standards.MillimeterToMicrometerMultiplicator);

        public int SolidTopLayerCount
        {
            get => _solidTopLayerCount;
            private set => _solidTopLayerCount = value;
        }

        public int SolidBottomLayerCount
        {
            get => _solidBottomLayerCount;
            private set => _solidBottomLayerCount = value;
        }

        public double StartingAngle
        {
            get => _startingAngle;
            private set => _startingAngle = value;
        }

        public double AngleStep
        {
            get => _angleStep;
            private set => _angleStep = value;
        }

        public IExtruderP Extruder
        {
            get => _extruder;
            private set => _extruder = value;
        }

        #endregion
        #region Dependancies

        private readonly IExtrusionCalculator _calculator;

        private readonly IExtruderPMemento _iExtruderPMemento;

        private readonly IMaterialPMemento? _iMaterialPMemento;

        private readonly IInfillSettings _infillSettings;

        private readonly int _flThickness;

        /// <summary>
        /// Coefficient relating the FL width to the normal width, passed with EWUM to the
        /// calculator to derive EWUMFL.
        /// </summary>
        private readonly double _flEWCoeffToNormal;

        private readonly ISessionMemento _session;
        
        #endregion
        #region Variables

        private double _extrusionFilamentPerMM;

        private double _extrusionFilamentPerMMFL;

        private double _ewCoeff;

        private int _ewum;

        private int _ewumFL;

        private int _speedFL;

        private int _speed;

        private double _extendIntoPerimeter;

        private int _solidTopLayerCount;

        private int _solidBottomLayerCount;

        private double _startingAngle;

        private double _angleStep;

        private IExtruderP _extruder;

        #endregion

        public InfillPlasticSolidSettings(ISessionMemento session,IExtruderP extruder, IExtrusionCalculator calculator, IInfillSettings infillSettings)
        {
            _session = session;
            _infillSettings = infillSettings;
            _calculator = calculator;
            // Expects at most one printer extruder memento with the extruder's Id, since
            // SingleOrDefault throws when several match; UpdateEWUM reads its nozzle diameter.
            _iExtruderPMemento = session.Printer.ExtrudersP.SingleOrDefault(e => e.TrueExtruderIndex == extruder.Id)!;
            // Both feed updates dereference this material, so an ExtrudersPMaterials entry with
            // the extruder's Id must exist.
            _iMaterialPMemento = session.ExtrudersPMaterials.FirstOrDefault(extruderPMaterial => extruderPMaterial.Index == extruder.Id)?.Material;
            Extruder = extruder;
            _flThickness = session.Profile.GlobalSettingsMemento.TrueFLThickness.ToUM();
            // инит коэффициентов
            {
                // настройки локальной херни
                ExtendIntoPerimeter = session.Profile.InfillPlasticSolidSettingsMemento.TrueExtendIntoPerimeter;

                // The layer counts come from the global variable settings, not from the solid
                // infill memento.
                SolidTopLayerCount = session.Profile.GlobalVariableSettingsMemento.TrueInfillSTopLayerCount;

                SolidBottomLayerCount = session.Profile.GlobalVariableSettingsMemento.TrueInfillSBottomLayerCount;

                StartingAngle = session.Profile.InfillPlasticSolidSettingsMemento.TrueStartingAngle;

                AngleStep = session.Profile.InfillPlasticSolidSettingsMemento.TrueAngleStep;

                SpeedFL = session.Profile.GlobalSettingsMemento.TrueFLSpeed;
                Speed = session.Profile.InfillPlasticSolidSettingsMemento.TrueSpeed;

                // Assigned before EWCoeff below, because that setter immediately runs
                // UpdateEWUMFL, which reads this coefficient.
                _flEWCoeffToNormal = session.Profile.GlobalSettingsMemento.TrueFLEWCoeffToNormal;
                // настройки ew
                EWCoeff = session.Profile.InfillPlasticSolidSettingsMemento.TrueEWCoeff;
            }
        }

        private void UpdateEWUM()
        {
            EWUM = _calculator.GetEWPlasticUM(EWCoeff, _iExtruderPMemento.TrueNozzleDiameter.ToUM());
        }

        private void UpdateEWUMFL()
        {
           // Derived from the already updated EWUM, so on each call it sees the width UpdateEWUM
           // just computed.
           EWUMFL = _calculator.GetEWUMFL(_flEWCoeffToNormal, EWUM);
        }

        private void UpdateExtrusionFilamentPerMM()
        {
            // The normal feed uses the material multiplier times the solid infill multiplier, at
            // width EWUM and the micro layer height the infill settings report at call time.
            ExtrusionFilamentPerMM = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(EWUM, _iMaterialPMemento!.TrueExtrusionMultiplierP * _session.Profile.InfillPlasticSolidSettingsMemento.TrueExtrusionMultiplierP, _iMaterialPMemento.TrueFilamentDiameter.ToUM(), _infillSettings.MicroLayerHeightUM);
        }

        private void UpdateExtrusionFilamentPerMMFL()
        {
           // The FL feed uses width EWUMFL, the material multiplier times the global FL
           // multiplier, and the FL thickness as the layer height.
           ExtrusionFilamentPerMMFL =  _calculator.GetExtrusionPlasticPerMMPlasticExtruder(EWUMFL, _iMaterialPMemento!.TrueExtrusionMultiplierP * _session.Profile.GlobalSettingsMemento.TrueFLExtrusionMultiplierP, _iMaterialPMemento.TrueFilamentDiameter.ToUM(), _flThickness);
        }
    }
