/*
 * Derives support extrusion widths and per-length filament amounts for a support extruder and an
 * interface extruder from a session's profile, printer and materials. The constructor fixes three
 * layer heights and a self-support distance, then, only when support generation is on, finds each
 * extruder's memento and material and assigns EWUMRegular, EWUMInterface and EWUMFL in that order.
 * Each width setter, on a change, runs its calculation methods: the regular width feeds both the
 * thick and thin rates, the interface width feeds the interface rate, and EWUMFL, derived from the
 * regular width, feeds ExtrusionFilamentPerMMFL.
 */
using Cyrinia.Settings.Memento;
using Cyrinia.Settings.Printer;
using System;
using System.Linq;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Settings.Entities.Inset;

#nullable enable

namespace Cyrinia.Settings.Entities.Support
{
    public class SupportCalculatedSettings : ISupportCalculatedSettings
    {
        private readonly IExtrusionCalculator _extrusionCalculator;
        private readonly ISessionMemento _session;
        private double _extrusionFilamentThickPerMM;
        private double _extrusionFilamentThinPerMM;
        private double _extrusionFilamentInterfacePerMM;
        private double _extrusionFilamentPerMMFL;
        private int _eWUMRegular;
        private int _eWUMFL;
        private int _eWUMInterface;
        private int _selfSupportDistanceUM;
        private IExtruderP? _extruder;
        private IExtruderP? _extruderInterface;

        /// <summary>
        /// These stay null when support generation is off; only the calculation methods read them.
        /// </summary>
        private readonly IExtruderPMemento? _extruderPlasticMementoSupport;
        private readonly IMaterialPMemento? _materialPlasticMementoSupport;
        private readonly IExtruderPMemento? _extruderPlasticMementoInterface;
        private readonly IMaterialPMemento? _materialPlasticMementoInterface;

        private readonly double _eWCoeffToNormalFL;


        /// <summary>
        /// The thin and interface rates use _filamentLayerHeightUM, the thick rate uses
        /// _platformLayerHeightUM, and the EWUMFL rate uses _platformThickUM.
        /// </summary>
        private readonly int _filamentLayerHeightUM;
        private readonly int _platformLayerHeightUM;
        private readonly int _platformThickUM;

        public double ExtrusionFilamentThickPerMM
        {
            get { return _extrusionFilamentThickPerMM; }
            private set { _extrusionFilamentThickPerMM = value; }
        }

        public double ExtrusionFilamentThinPerMM
        {
            get { return _extrusionFilamentThinPerMM; }
            private set { _extrusionFilamentThinPerMM = value; }
        }

        public double ExtrusionFilamentInterfacePerMM
        {
            get { return _extrusionFilamentInterfacePerMM; }
            private set { _extrusionFilamentInterfacePerMM = value; }
        }

        public double ExtrusionFilamentPerMMFL
        {
            get { return _extrusionFilamentPerMMFL; }
            private set { _extrusionFilamentPerMMFL = value; }
        }

        public int EWUMRegular
        {
            get { return _eWUMRegular; }
            private set
            {
                // Compares with the prior width, initially 0, so a 0 result leaves both rates at
                // 0; thick and thin are recomputed together because they share width and
                // multiplier and differ only in layer height.
                if (_eWUMRegular == value)
                    return;

                _eWUMRegular = value;
                CalculateExtrusionPlasticThickPerMM();
                CalculateExtrusionPlasticThinPerMM();
            }
        }

        public int EWUMFL
        {
            get { return _eWUMFL; }
            private set
            {
                if (_eWUMFL == value)
                    return;

                _eWUMFL = value;
                CalculateExtrusionPlasticPerMMFL();
            }
        }

        public int EWUMInterface
        {
            get { return _eWUMInterface; }
            private set
            {
                if (_eWUMInterface == value)
                    return;

                _eWUMInterface = value;
                CalculateExtrusionPlasticInterfacePerMM();
            }
        }

        public int SelfSupportDistanceUM
        {
            get { return _selfSupportDistanceUM; }
            private set { _selfSupportDistanceUM = value; }
        }

        public IExtruderP Extruder
        {
            get => _extruder;
            private set => _extruder = value;
        }

        public IExtruderP ExtruderInterface
        {
            get => _extruderInterface;
            private set => _extruderInterface = value;
        }

        public SupportCalculatedSettings(
            ISessionMemento session, 
            IExtruderP supportExtruder, 
            IExtruderP interfaceExtruder, 
            IExtrusionCalculator calculator,
            IInset0PlasticSettings inset0settings)
        {
            _extrusionCalculator = calculator;

            // Integer division truncates: a macro height of 300 with ratio 2 gives 150, with ratio
            // 7 gives 42; a ratio of 0 throws DivideByZeroException.
            _filamentLayerHeightUM = session.Profile.GlobalSettingsMemento.TrueMacroLayerHeight.ToUM() / session.Profile.GlobalSettingsMemento.TrueInset0RatioToMacro;
            _platformLayerHeightUM = session.Profile.GlobalSettingsMemento.TrueMacroLayerHeight.ToUM() / session.Profile.GlobalSettingsMemento.TrueSupportThickRatioToMacro;
            _platformThickUM = session.Profile.GlobalSettingsMemento.TrueFLThickness.ToUM();


            _session = session;

            // Computed before the support check, so it is set even when support is off, and it
            // scales the inset-0 width rather than this class's widths. Math.Round rounds halves
            // to even: 1.25 × 450 = 562.5 becomes 562.
            SelfSupportDistanceUM = (int)Math.Round(session.Profile.SSMemento.TrueSelfSupportDistanceCoeff * inset0settings.EWUM);
            Extruder = supportExtruder;
            ExtruderInterface = interfaceExtruder;
            // After this return all widths and rates stay 0 and the memento fields stay null,
            // while Extruder, ExtruderInterface and SelfSupportDistanceUM are already set.
            if (!session.Profile.GlobalVariableSettingsMemento.TrueGenerateSupport) return;
            // SingleOrDefault throws if two printer extruders share the index, while the material
            // lookups use FirstOrDefault and take the first of any duplicates.
            _extruderPlasticMementoSupport = session.Printer.ExtrudersP.SingleOrDefault(memento => memento.TrueExtruderIndex == supportExtruder.Id);
            var extruderPlasticMaterialMementoSupport = session.ExtrudersPMaterials.FirstOrDefault(extruderPlasticMaterialMemento => extruderPlasticMaterialMemento.Index == _extruderPlasticMementoSupport?.TrueExtruderIndex);
            _materialPlasticMementoSupport = extruderPlasticMaterialMementoSupport?.Material;
            _extruderPlasticMementoInterface = session.Printer.ExtrudersP.SingleOrDefault(memento => memento.TrueExtruderIndex == interfaceExtruder.Id);
            var extruderPlasticMaterialMementoInterface = session.ExtrudersPMaterials.FirstOrDefault(extruderPlasticMaterialMemento => extruderPlasticMaterialMemento.Index == _extruderPlasticMementoInterface?.TrueExtruderIndex);
            _materialPlasticMementoInterface = extruderPlasticMaterialMementoInterface?.Material;
            var settingPlastic = session.Profile.SSMemento;
            // Setting EWUMRegular runs both thick and thin calculations at once, so the support
            // material memento and both layer heights must be assigned before this line.
            EWUMRegular = calculator.GetEWPlasticUM(settingPlastic.TrueEWCoeff, _extruderPlasticMementoSupport.TrueNozzleDiameter.ToUM());
            EWUMInterface = _extrusionCalculator.GetEWPlasticUM(settingPlastic.TrueInterfaceEWCoeff, _extruderPlasticMementoInterface.TrueNozzleDiameter.ToUM());
            _eWCoeffToNormalFL = session.Profile.GlobalSettingsMemento.TrueFLEWCoeffToNormal;
            // Must follow EWUMRegular because EWUMFL is derived from it.
            EWUMFL = _extrusionCalculator.GetEWUMFL(_eWCoeffToNormalFL, EWUMRegular);
        }


        private void CalculateExtrusionPlasticPerMMFL()
        {
            // Uses the support material with the global FL multiplier instead of the support
            // profile's, and _platformThickUM as height, e.g. material 1.0 × FL 1.1 gives 1.1.
            ExtrusionFilamentPerMMFL = _extrusionCalculator.GetExtrusionPlasticPerMMPlasticExtruder(
                EWUMFL,
                _materialPlasticMementoSupport.TrueExtrusionMultiplierP * _session.Profile.GlobalSettingsMemento.TrueFLExtrusionMultiplierP,
                _materialPlasticMementoSupport.TrueFilamentDiameter.ToUM(),
                _platformThickUM);
        }

        private void CalculateExtrusionPlasticThinPerMM()
        {
            // Differs from the thick rate only in the last argument, the height from the inset-0
            // ratio, e.g. 150 when the macro height is 300 and the ratio is 2.
            ExtrusionFilamentThinPerMM = _extrusionCalculator.GetExtrusionPlasticPerMMPlasticExtruder(
                EWUMRegular,
                _materialPlasticMementoSupport.TrueExtrusionMultiplierP * _session.Profile.SSMemento.TrueExtrusionMultiplierP,
                _materialPlasticMementoSupport.TrueFilamentDiameter.ToUM(),
                _filamentLayerHeightUM);
        }

        private void CalculateExtrusionPlasticThickPerMM()
        {
            // Same inputs as the thin rate except the height from the support-thick ratio, e.g.
            // 100 when the macro height is 300 and the ratio is 3.
            ExtrusionFilamentThickPerMM = _extrusionCalculator.GetExtrusionPlasticPerMMPlasticExtruder(
                EWUMRegular,
                _materialPlasticMementoSupport.TrueExtrusionMultiplierP * _session.Profile.SSMemento.TrueExtrusionMultiplierP,
                _materialPlasticMementoSupport.TrueFilamentDiameter.ToUM(),
                _platformLayerHeightUM);
        }

        private void CalculateExtrusionPlasticInterfacePerMM()
        {
            // Reads the interface extruder's material and the support profile's interface
            // multiplier but shares the thin rate's layer height.
            ExtrusionFilamentInterfacePerMM = _extrusionCalculator.GetExtrusionPlasticPerMMPlasticExtruder(
                EWUMInterface,
                _materialPlasticMementoInterface.TrueExtrusionMultiplierP * _session.Profile.SSMemento.TrueInterfaceExtrusionMultiplierP,
                _materialPlasticMementoInterface.TrueFilamentDiameter.ToUM(),
                _filamentLayerHeightUM);
        }
    }
}
