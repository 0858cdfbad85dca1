/*
 * Holds three inset settings (EWCoeff, ExtrusionMultiplierP, Speed) as nullable JSON properties
 * over non-null backing values. Every write goes through a TryQuickReturn helper, which swaps null
 * or out-of-range input for the SInsetP.Default value. The write is skipped when the result is
 * within 0.0001 of what is stored; otherwise the field is updated and PropertyChanged is raised.
 * The constructors and SetDefault all assign through these setters, and equality compares the
 * stored values.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Cyrinia.Settings.ValidValues;
using Newtonsoft.Json;

namespace Cyrinia.Settings.Memento
{
    public class InsetXPlasticSettingsMemento : IInsetXPlasticSettingsMemento, INotifyPropertyChanged
    {
        // EW
        private double _ewCoeff;

        /// <summary>
        /// Excluded from JSON, so only the nullable EWCoeff is written out.
        /// </summary>
        [JsonIgnore]
        public double TrueEWCoeff => _ewCoeff;

        [JsonProperty]
        public double? EWCoeff
        {
            // The getter never returns null: writing null stores the default.
            get => _ewCoeff;
            set
            {
                // Returns early when nothing effectively changes, so listeners are not told about
                // no-op writes.
                if (TryQuickReturnEWCoeff(value, out var newValue))
                {
                    return;
                }
                _ewCoeff = newValue;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Null becomes the default, and so does a value outside the inclusive Min..Max range.
        /// Returns true when the result is within 0.0001 of the stored value: with 1.0 stored,
        /// input 1.00005 differs by 0.00005, so the field keeps 1.0.
        /// </summary>
        private bool TryQuickReturnEWCoeff(double? x, out double y)
        {
            y = x ?? SInsetP.Default.EWCoeff;
            if (y < SInsetP.Default.EWCoeffMin || y > SInsetP.Default.EWCoeffMax)
            {
                y = SInsetP.Default.EWCoeff;
            }
            return Math.Abs(TrueEWCoeff - y) < 0.0001;
        }

        // Extrusion multiplier
        private double _extrusionMultiplierP;

        /// <summary>
        /// The private setter means only the validated ExtrusionMultiplierP setter writes this
        /// value.
        /// </summary>
        public double TrueExtrusionMultiplierP
        {
            get => _extrusionMultiplierP;
            private set => _extrusionMultiplierP = value;
        }

        [JsonProperty]
        public double? ExtrusionMultiplierP
        {
            get => TrueExtrusionMultiplierP;
            set
            {
                if (TryQuickReturnExtrusionMultiplierP(value, out var newValue))
                {
                    return;
                }
                TrueExtrusionMultiplierP = newValue;
                OnPropertyChanged();
            }
        }

        private bool TryQuickReturnExtrusionMultiplierP(double? x, out double y)
        {
            y = x ?? SInsetP.Default.ExtrusionMultiplierP;
            if (y < SInsetP.Default.ExtrusionMultiplierPMin || y > SInsetP.Default.ExtrusionMultiplierPMax)
            {
                y = SInsetP.Default.ExtrusionMultiplierP;
            }
            return Math.Abs(TrueExtrusionMultiplierP - y) < 0.0001;
        }
        #region Speed

            private int _speed;

            [JsonIgnore]
            public int TrueSpeed => _speed;

            [JsonProperty]
            public int? Speed
            {
                get => _speed;
                set
                {
                    if (TryQuickReturnSpeed(value, out var newValue))
                    {
                        return;
                    }
                    _speed = newValue;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Same rule for integers: a difference below 0.0001 between two ints means they are
            /// equal.
            /// </summary>
            private bool TryQuickReturnSpeed(int? x, out int y)
            {
                y = x ?? SInsetP.Default.Speed;
                if (y < SInsetP.Default.SpeedMin || y > SInsetP.Default.SpeedMax)
                {
                    y = SInsetP.Default.Speed;
                }
                return Math.Abs(TrueSpeed - y) < 0.0001;
            }
        #endregion

        /// <summary>
        /// Each value goes through its setter, so copied values are range-checked again, and a null
        /// in the source becomes the default.
        /// </summary>
        public InsetXPlasticSettingsMemento(IInsetXPlasticSettingsMemento memento)
        {
            EWCoeff = memento.EWCoeff;
            ExtrusionMultiplierP = memento.ExtrusionMultiplierP;
            Speed = memento.Speed;
        }

        [SuppressMessage("Minor Code Smell", "S1144:Unused private types or members should be removed", Justification = "This constructor is used for deserialization.")]
        [ExcludeFromCodeCoverage]
        [JsonConstructor]
        public InsetXPlasticSettingsMemento(double? ewCoeff, double? extrusionMultiplierP, int? speed)
        {
            EWCoeff = ewCoeff;
            ExtrusionMultiplierP = extrusionMultiplierP;
            Speed = speed;
        }

        /// <summary>
        /// The backing fields stay at 0, so a later write of a valid value within tolerance of 0 is
        /// skipped without an event.
        /// </summary>
        public InsetXPlasticSettingsMemento()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, for example "Speed".
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        [ExcludeFromCodeCoverage]
        public void SetDefault()
        {
            // Goes through the setters, so PropertyChanged fires only for values that were not
            // already at their defaults.
            EWCoeff = SInsetP.Default.EWCoeff;
            ExtrusionMultiplierP = SInsetP.Default.ExtrusionMultiplierP;
            Speed = SInsetP.Default.Speed;
        }

        /// <summary>
        /// Compares the stored values exactly, without the 0.0001 tolerance the setters use.
        /// </summary>
        protected bool Equals(InsetXPlasticSettingsMemento other)
        {
            if (!TrueEWCoeff.Equals(other.EWCoeff))
            {
                return false;
            }
            if (TrueSpeed != other.TrueSpeed)
            {
                return false;
            }
            return TrueExtrusionMultiplierP.Equals(other.TrueExtrusionMultiplierP);
        }

        [ExcludeFromCodeCoverage]
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // The exact type check means an instance of a derived type never equals a base
            // instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((InsetXPlasticSettingsMemento)obj);
        }
    }
}
