/*
 * Keeps three numeric inset fiber settings as a serializable, change-notifying snapshot: EW,
 * extrusion fiber regular percent and speed coefficient. Json.NET reads and writes each public
 * nullable property. Each setter passes its input through a matching Validate method, which maps
 * null or an out-of-range value to the SInsetF.Default value. That method also reports whether the
 * result lies within 0.0001 of the stored value. Only when it does not does the setter store the
 * result in the matching JsonIgnore'd True property and raise PropertyChanged. The value-taking
 * constructors and SetDefault assign through these setters, so every value they supply is
 * range-checked.
 */
using Cyrinia.Settings.Session;
using Cyrinia.Settings.ValidValues;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Cyrinia.Settings.Memento
{
    public class InsetXFiberSettingsMemento: IInsetXFiberSettingsMemento, INotifyPropertyChanged
    {
        #region Prop

        /// <summary>
        /// Holds the validated value; the nullable EW wrapper is the serialized form.
        /// </summary>
        [JsonIgnore]
        public double TrueEW { get; private set; }
        
        [JsonProperty]
        public double? EW
        {
            get => TrueEW;
            set
            {
                // A true result means the validated value already matches the stored one, so
                // nothing is written and no event fires. For example, a stored 1.0 and an incoming
                // 1.00005 differ by 0.00005, which is under the 0.0001 tolerance, so the input is
                // ignored.
                if(ValidateEW(value, out var actual)) return;
                
                TrueEW = actual;
                OnPropertyChanged();
            }
        }
        
        bool ValidateEW(double? x, out double y)
        {
            y = x ?? SInsetF.Default.EW;
            // Values outside EWMin to EWMax are reset to the default rather than clamped to the
            // nearer bound. The bounds themselves are accepted, since only strict comparisons
            // reject a value.
            if(y < SInsetF.Default.EWMin) y = SInsetF.Default.EW;
            else if(y > SInsetF.Default.EWMax) y = SInsetF.Default.EW;
            return Math.Abs(TrueEW - y) < 0.0001;
        }
        
        #endregion

        #region Prop
        [JsonIgnore]
        public double TrueExtrusionFiberRegularPercent { get; private set; }

        [JsonProperty]
        public double? ExtrusionFiberRegularPercent
        {
            get => TrueExtrusionFiberRegularPercent;
            set
            {
                if(ValidateExtrusionFiberRegularPercent(value, out var actual)) return;

                TrueExtrusionFiberRegularPercent = actual;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Applies the same null, range-reset and tolerance rules as ValidateEW, using the
        /// extrusion fiber regular percent bounds and default.
        /// </summary>
        bool ValidateExtrusionFiberRegularPercent(double? x, out double y)
        {
            y = x ?? SInsetF.Default.ExtrusionFiberRegularPercent;
            if(y < SInsetF.Default.ExtrusionFiberRegularPercentMin) y = SInsetF.Default.ExtrusionFiberRegularPercent;
            else if(y > SInsetF.Default.ExtrusionFiberRegularPercentMax) y = SInsetF.Default.ExtrusionFiberRegularPercent;
            return Math.Abs(TrueExtrusionFiberRegularPercent - y) < 0.0001;
        }

        [JsonIgnore]
        public double TrueSpeedCoefficient { get; private set; }

        [JsonProperty]
        public double? SpeedCoefficient
        {
            get => TrueSpeedCoefficient;
            set
            {
                if(ValidateSpeedCoefficient(value, out var actual)) return;

                TrueSpeedCoefficient = actual;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Checks the speed coefficient against the PrintingSpeedCoefficient bounds and default in
        /// SInsetF.
        /// </summary>
        bool ValidateSpeedCoefficient(double? x, out double y)
        {
            y = x ?? SInsetF.Default.PrintingSpeedCoefficient;
            if(y < SInsetF.Default.PrintingSpeedCoefficientMin) y = SInsetF.Default.PrintingSpeedCoefficient;
            else if(y > SInsetF.Default.PrintingSpeedCoefficientMax) y = SInsetF.Default.PrintingSpeedCoefficient;
            return Math.Abs(TrueSpeedCoefficient - y) < 0.0001;
        }

        /// <summary>
        /// Copies through the setters, so the source's values are validated again here and
        /// out-of-range ones revert to defaults.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public InsetXFiberSettingsMemento(IInsetXFiberSettingsMemento memento)
        {
            EW = memento.EW;
            ExtrusionFiberRegularPercent = memento.ExtrusionFiberRegularPercent;
            SpeedCoefficient = memento.SpeedCoefficient;
        }

        /// <summary>
        /// No setter runs, so every True value stays at 0; call SetDefault to load the SInsetF
        /// defaults.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public InsetXFiberSettingsMemento() { }

        #endregion

        #region Ctor
        /// <summary>
        /// Json.NET passes the nullable JSON values here, giving null for missing properties. The
        /// setters then turn any null into the matching default.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [JsonConstructor]
        public InsetXFiberSettingsMemento(double? ew, double? extrusionFiberRegularPercent, double? speedCoefficient)
        {
            EW = ew;
            ExtrusionFiberRegularPercent = extrusionFiberRegularPercent;
            SpeedCoefficient = speedCoefficient;
        }

        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler? PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string? name = null)
        { 
            if (PropertyChanged == null) return;
            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void SetDefault()
        {
            // Assigning the defaults through the setters raises PropertyChanged only for values
            // that actually differ from the current ones.
            EW = SInsetF.Default.EW;
            ExtrusionFiberRegularPercent = SInsetF.Default.ExtrusionFiberRegularPercent;
            SpeedCoefficient = SInsetF.Default.PrintingSpeedCoefficient;
        }
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        protected bool Equals(InsetXFiberSettingsMemento other) {
            // EW and extrusion fiber regular percent must match exactly, while the speed
            // coefficient only has to be within the 0.0001 tolerance.
            return TrueEW.Equals(other.TrueEW) && TrueExtrusionFiberRegularPercent.Equals(other.TrueExtrusionFiberRegularPercent) && Math.Abs(TrueSpeedCoefficient - other.TrueSpeedCoefficient) < 0.0001;
        }
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((InsetXFiberSettingsMemento) obj);
        }
        #endregion
    }
}
