/*
 * Holds the cellular plastic infill settings for one plastic extruder. It copies profile values in
 * the constructor and derives the extrusion width and per-millimetre filament feed from them. The
 * values flow in one chain: setting EWCoeff computes EWUM from the nozzle diameter, and setting
 * EWUM recomputes the normal and FL feeds, each step running only when its input changes. The
 * constructor assigns the extruder memento, material, calculator, infill settings and FL thickness
 * before it sets EWCoeff, so the chain runs with everything it reads already in place.
 */
using System.Diagnostics.CodeAnalysis;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Settings.Memento;
using Cyrinia.Settings.Printer;

namespace Cyrinia.Settings.Entities.Infill;

public class InfillPlasticCellularSettings : IInfillPlasticCellularSettings
{
    #region Computables
    public double ExtrusionFilamentPerMM { get; private set; }

        public double ExtrusionFilamentPerMMFL { get; private set; }

        public int Percent
        {
            get => _percent;
            private set
            {
                if (value == _percent) return;
                _percent = value;
            }
        }

        public double EWCoeff
        {
            get => _ewCoeff;
            private set
            {
                // Changes smaller than 0.0001 are ignored; because the field starts at 0, a
                // profile coefficient within 0.0001 of zero leaves EWUM and both feeds at 0.
                if (Math.Abs(_ewCoeff - value) < 0.0001) return;
                _ewCoeff = value;
                UpdateEWUM();
            }
        }

        public int EWUM
        {
            get => _ewUM;
            private set
            {
                // Recomputes both feeds only on a new width; if a changed EWCoeff yields the same
                // micrometre width, the feeds stay as they were.
                if (_ewUM == value) return;
                _ewUM = value;
                UpdateExtrusionFilamentPerMM();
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

        public InfillType CellularType
        {
            get => _cellularType;
            private set
            {
                if (_cellularType == value) return;
                _cellularType = value;
            }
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

        public IExtruderP Extruder => _extruder;
    #endregion
    #region Dependancies

        private readonly IExtruderP _extruder;

        private readonly IExtruderPMemento _iExtruderPMemento;

        private readonly IMaterialPMemento? _iMaterialPMemento;

        private readonly IInfillSettings _infillSettings;

        private readonly IExtrusionCalculator _calculator;

        private readonly int _flThickness;

        private readonly ISessionMemento _session;

    #endregion
    #region Variables

        private double _ewCoeff;

        private int _ewUM;

        private int _percent;

        private double _startingAngle;

        private double _angleStep;

        private int _speedFL;

        private int _speed;

        private InfillType _cellularType;

    #endregion

        public InfillPlasticCellularSettings(ISessionMemento session, IExtruderP extruder,
            IExtrusionCalculator calculator, IInfillSettings infillSettings)
        {
            _infillSettings = infillSettings;
            _extruder = extruder;
            _session = session;
            // Requires at most one printer extruder memento whose TrueExtruderIndex matches the
            // extruder's Id, since SingleOrDefault throws when several match.
            _iExtruderPMemento = session.Printer.ExtrudersP.SingleOrDefault(e => e.TrueExtruderIndex == extruder.Id)!;
            // Precondition for the feed updates, which dereference this value: an
            // ExtrudersPMaterials entry whose Index equals the extruder's Id.
            _iMaterialPMemento = session.ExtrudersPMaterials.FirstOrDefault(extruderPMaterial => extruderPMaterial.Index == extruder.Id)?.Material;
            _calculator = calculator;
            _flThickness = session.Profile.GlobalSettingsMemento.TrueFLThickness.ToUM();
            // инит коэффициентов
            {
                // Percent, the angles and the speeds are copied as they are and trigger no
                // recomputation.
                Percent = session.Profile.LayupRule.TrueInfillCPercent;
                // настройки локальной херни
                StartingAngle = session.Profile.InfillPlasticCellularSettingsMemento.TrueStartingAngle;
                AngleStep = session.Profile.InfillPlasticCellularSettingsMemento.TrueAngleStep;
                SpeedFL = session.Profile.GlobalSettingsMemento.TrueFLSpeed;
                Speed = session.Profile.InfillPlasticCellularSettingsMemento.TrueSpeed;
                // настройки ew
                EWCoeff = session.Profile.InfillPlasticCellularSettingsMemento.TrueEWCoeff;
                CellularType = session.Profile.InfillPlasticCellularSettingsMemento.TrueInfillCType;
            }
        }

        private void UpdateEWUM()
        {
            // Computes the width in micrometres from the coefficient and the nozzle diameter
            // converted to micrometres; assigning it cascades into both feed updates.
            EWUM = _calculator.GetEWPlasticUM(EWCoeff, _iExtruderPMemento.TrueNozzleDiameter.ToUM());
        }

        private void UpdateExtrusionFilamentPerMM()
        {
            // The normal feed uses the material multiplier times the cellular infill multiplier,
            // at width EWUM and the micro layer height the infill settings report at this moment.
            // Later changes to that height are not reflected until EWUM changes.
            ExtrusionFilamentPerMM = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(EWUM, _iMaterialPMemento!.TrueExtrusionMultiplierP * _session.Profile.InfillPlasticCellularSettingsMemento.TrueExtrusionMultiplierP, _iMaterialPMemento.TrueFilamentDiameter.ToUM(), _infillSettings.MicroLayerHeightUM);
        }

        private void UpdateExtrusionFilamentPerMMFL()
        {
            // The FL feed uses the same width EWUM, but with the global FL multiplier and the FL
            // thickness in place of the infill multiplier and micro layer height.
            ExtrusionFilamentPerMMFL = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(EWUM, _iMaterialPMemento!.TrueExtrusionMultiplierP * _session.Profile.GlobalSettingsMemento.TrueFLExtrusionMultiplierP, _iMaterialPMemento.TrueFilamentDiameter.ToUM(), _flThickness);
        }
    }
