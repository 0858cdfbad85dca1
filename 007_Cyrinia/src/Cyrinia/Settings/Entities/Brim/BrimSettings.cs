/*
 * Derives brim extrusion settings for one extruder from a session's profile, printer and material
 * data. The constructor reads the brim switch and, only when it is on, looks up the extruder's
 * memento and its material, copies plain values, then sets EWCoeff. Setting EWCoeff cascades
 * through private setters: it recomputes EWUM through the calculator, and a changed EWUM
 * recomputes ExtrusionFilamentPerMM. All setters are private, so values are fixed after
 * construction.
 */
using System.Linq;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Settings.Memento;
using Cyrinia.Settings.Printer;

namespace Cyrinia.Settings.Entities.Brim
{
    public sealed class BrimSettings : IBrimSettings
    {
        private bool _generateBrim;
        private int _loops;
        private IExtruderP _extruder;
        private double _extrusionFilamentPerMM;
        private double _eWCoeff;
        private int _eWUM;
        private int _speed;
        private double _trimGapRatio;
        private readonly IExtrusionCalculator _extrusionCalculator;
        private readonly IExtruderPMemento _extruderPlasticMemento;
        private readonly IMaterialPMemento _materialPlasticMemento;
        private readonly int _filamentLayerHeightUM;
        private readonly ISessionMemento _session;

        public bool GenerateBrim
        {
            get { return _generateBrim; }
            private set { _generateBrim = value; }
        }

        public double ExtrusionFilamentPerMM
        {
            get { return _extrusionFilamentPerMM; }
            private set { _extrusionFilamentPerMM = value; }
        }

        public double EWCoeff
        {
            get { return _eWCoeff; }
            private set
            { 
                _eWCoeff = value;
                // Every coefficient change recomputes the width, which may recompute the extrusion
                // rate, so this setter needs the mementos and layer height already assigned.
                CalculateEWUM();
            }
        }

        public int EWUM
        {
            get { return _eWUM; }
            private set
            {
                // The guard compares with the previous width, which starts at 0; if the calculator
                // returns 0 the extrusion rate is never computed and stays 0.
                if (_eWUM == value)
                    return;

                _eWUM = value;
                CalculateExtrusionPlasticPerMM();
            }
        }

        public int LineSpacingUM => EWUM;

        public int Speed
        {
            get { return _speed; }
            private set { _speed = value; }
        }

        public double TrimGapRatio
        {
            get { return _trimGapRatio; }
            private set { _trimGapRatio = value; }
        }

        public int Loops
        {
            get { return _loops; }
            private set { _loops = value; }
        }

        public IExtruderP Extruder
        {
            get { return _extruder; }
            private set { _extruder = value; }
        }

        public BrimSettings(ISessionMemento session, IExtruderP extruder, IExtrusionCalculator calculator)
        {
            _session = session;
            _extrusionCalculator = calculator;
            Extruder = extruder;
            GenerateBrim = session.Profile.GlobalVariableSettingsMemento.TrueGenerateBrim;
            // When brim is off, Loops, Speed, EWCoeff, EWUM, TrimGapRatio and
            // ExtrusionFilamentPerMM keep their default of 0 and the mementos stay null.
            if (!GenerateBrim) return;
            var settingsPlastic = session.Profile.BrimSettingsMemento;
            // SingleOrDefault yields null when no printer extruder has this index and throws if
            // more than one does; the ?. below carries that null into the material lookup.
            var extruderPlasticMemento = session.Printer.ExtrudersP.SingleOrDefault(memento => memento.TrueExtruderIndex == Extruder.Id);
            var extruderPlasticMaterialMemento = session.ExtrudersPMaterials.SingleOrDefault(extruderPlasticMaterialMemento => extruderPlasticMaterialMemento.Index == extruderPlasticMemento?.TrueExtruderIndex);
            IMaterialPMemento materialPlasticMemento = extruderPlasticMaterialMemento?.Material;
            _materialPlasticMemento = materialPlasticMemento;
            _extruderPlasticMemento = extruderPlasticMemento;
            _filamentLayerHeightUM = session.Profile.GlobalSettingsMemento.TrueFLThickness.ToUM();
            Loops = settingsPlastic.TrueLoops;
            Speed = session.Profile.GlobalSettingsMemento.TrueFLSpeed;
            // Assigned last among the calculated values so the setter cascade finds the mementos
            // and _filamentLayerHeightUM already set.
            EWCoeff = settingsPlastic.TrueEWCoeff;
            TrimGapRatio = session.Profile.GlobalSettingsMemento.TrueTrimGapRatio;
        }

        private void CalculateEWUM()
        {
            EWUM = _extrusionCalculator.GetEWPlasticUM(
                EWCoeff, 
                _extruderPlasticMemento.TrueNozzleDiameter.ToUM());
        }

        private void CalculateExtrusionPlasticPerMM()
        {
            // The effective multiplier is the material's times the brim profile's, e.g. 1.0 × 0.95
            // gives 0.95.
            ExtrusionFilamentPerMM = _extrusionCalculator.GetExtrusionPlasticPerMMPlasticExtruder(
                EWUM,
                _materialPlasticMemento.TrueExtrusionMultiplierP * _session.Profile.BrimSettingsMemento.TrueExtrusionMultiplierP,
                _materialPlasticMemento.TrueFilamentDiameter.ToUM(),
                _filamentLayerHeightUM);
        }
    }
}
