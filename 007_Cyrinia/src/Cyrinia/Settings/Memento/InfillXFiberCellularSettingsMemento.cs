/*
 * Holds six infill settings as a JSON-serializable object that raises change notifications, with
 * nullable public properties over non-nullable stored values. Each numeric setter sends its input
 * through a matching Chk method, which replaces null or anything outside the SInfillFCellular
 * minimum and maximum with the SInfillFCellular default. The setter then skips the store when the
 * result is within 1e-4 of the current value. Only a stored change raises PropertyChanged, under
 * the public property's name. The constructors and SetDefault all assign through these setters and
 * so get the same normalization, while Equals compares the stored values exactly.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Cyrinia.Settings.Entities.Infill;
using Cyrinia.Settings.ValidValues;
using Newtonsoft.Json;

namespace Cyrinia.Settings.Memento
{

    public class InfillXFiberCellularSettingsMemento : IInfillXFiberCellularSettingsMemento, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields start at zero and change only through the setters below.
        /// </summary>
        private double _ew;
        private double _extrusionFiberRegularPercent;
        private double _speedCoefficient;
        private double _minSegmentLength;
        private double _extendIntoPerimeters;
        private AnisogridRibPlacement _anisogridRibPlacement;

        /// <summary>
        /// The non-nullable view of EW. It is excluded from JSON so that only the nullable property
        /// is serialized.
        /// </summary>
        [JsonIgnore]
        public double TrueEW { get => _ew; private set => _ew = value; }

        /// <summary>
        /// The getter never yields null, because it wraps the stored double, so a round trip
        /// through JSON always writes a number.
        /// </summary>
        [JsonProperty] public double? EW
        {
            get => TrueEW;
            set
            {
                // A true result means the normalized value equals the current one, so nothing is
                // stored and no event fires.
                if (ChkEW(value, out var newValue))
                    return;
                TrueEW = newValue;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Out-of-range input is reset to the default rather than clamped to the nearest bound.
        /// Equality is judged within 1e-4, so for an in-range value, assigning 0.50005 when 0.5 is
        /// stored changes nothing, since the difference of 0.00005 is below the tolerance.
        /// </summary>
        private bool ChkEW(double? x, out double y)
        {
            y = x ?? SInfillFCellular.Default.EW;
            // The minimum and maximum checks both fall back to the same default.
            if (y < SInfillFCellular.Default.EWMin)
                y = SInfillFCellular.Default.EW;

            if (y > SInfillFCellular.Default.EWMax)
                y = SInfillFCellular.Default.EW;

            // The tolerance avoids firing events for floating-point noise, such as a value that
            // comes back slightly off after a JSON round trip.
            return Math.Abs(TrueEW - y) < 1e-4;
        }



        [JsonIgnore]
        public double TrueExtrusionFiberRegularPercent { get => _extrusionFiberRegularPercent; private set => _extrusionFiberRegularPercent = value; }

        [JsonProperty] public double? ExtrusionFiberRegularPercent
        {
            get => TrueExtrusionFiberRegularPercent;
            set
            {
                if (ChkExtrusionFiberRegularPercent(value, out var newValue))
                    return;
                TrueExtrusionFiberRegularPercent = newValue;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Same normalize-then-compare rule as ChkEW, using the ExtrusionFiberRegularPercent
        /// default and bounds.
        /// </summary>
        private bool ChkExtrusionFiberRegularPercent(double? x, out double y)
        {
            y = x ?? SInfillFCellular.Default.ExtrusionFiberRegularPercent;
            if (y < SInfillFCellular.Default.ExtrusionFiberRegularPercentMin)
                y = SInfillFCellular.Default.ExtrusionFiberRegularPercent;

            if (y > SInfillFCellular.Default.ExtrusionFiberRegularPercentMax)
                y = SInfillFCellular.Default.ExtrusionFiberRegularPercent;

            return Math.Abs(TrueExtrusionFiberRegularPercent - y) < 1e-4;
        }



        [JsonIgnore]
        public double TrueSpeedCoefficient { get => _speedCoefficient; private set => _speedCoefficient = value; }

        [JsonProperty] public double? SpeedCoefficient
        {
            get => TrueSpeedCoefficient;
            set
            {
                if (ChkSpeedCoefficient(value, out var newValue))
                    return;
                TrueSpeedCoefficient = newValue;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Reads the PrintingSpeedCoefficient default and bounds, which are named differently from
        /// this property.
        /// </summary>
        private bool ChkSpeedCoefficient(double? x, out double y)
        {
            y = x ?? SInfillFCellular.Default.PrintingSpeedCoefficient;
            if (y < SInfillFCellular.Default.PrintingSpeedCoefficientMin)
                y = SInfillFCellular.Default.PrintingSpeedCoefficient;

            if (y > SInfillFCellular.Default.PrintingSpeedCoefficientMax)
                y = SInfillFCellular.Default.PrintingSpeedCoefficient;

            return Math.Abs(TrueSpeedCoefficient - y) < 1e-4;
        }



        [JsonIgnore]
        public double TrueMinSegmentLength { get => _minSegmentLength; private set => _minSegmentLength = value; }

        [JsonProperty] public double? MinSegmentLength
        {
            get => TrueMinSegmentLength;
            set
            {
                if (ChkMinSegmentLength(value, out var newValue))
                    return;
                TrueMinSegmentLength = newValue;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Same rule, using the MinSegmentLength default and bounds.
        /// </summary>
        private bool ChkMinSegmentLength(double? x, out double y)
        {
            y = x ?? SInfillFCellular.Default.MinSegmentLength;
            if (y < SInfillFCellular.Default.MinSegmentLengthMin)
                y = SInfillFCellular.Default.MinSegmentLength;

            if (y > SInfillFCellular.Default.MinSegmentLengthMax)
                y = SInfillFCellular.Default.MinSegmentLength;

            return Math.Abs(TrueMinSegmentLength - y) < 1e-4;
        }



        [JsonIgnore]
        public double TrueExtendIntoPerimeters { get => _extendIntoPerimeters; private set => _extendIntoPerimeters = value; }

        [JsonProperty] public double? ExtendIntoPerimeters
        {
            get => TrueExtendIntoPerimeters;
            set
            {
                if (ChkExtendIntoPerimeters(value, out var newValue))
                    return;
                TrueExtendIntoPerimeters = newValue;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Same rule, using the ExtendIntoPerimeters default and bounds.
        /// </summary>
        private bool ChkExtendIntoPerimeters(double? x, out double y)
        {
            y = x ?? SInfillFCellular.Default.ExtendIntoPerimeters;
            if (y < SInfillFCellular.Default.ExtendIntoPerimetersMin)
                y = SInfillFCellular.Default.ExtendIntoPerimeters;

            if (y > SInfillFCellular.Default.ExtendIntoPerimetersMax)
                y = SInfillFCellular.Default.ExtendIntoPerimeters;

            return Math.Abs(TrueExtendIntoPerimeters - y) < 1e-4;
        }



        [JsonIgnore]
        [ExcludeFromCodeCoverage]
        public AnisogridRibPlacement TrueAnisogridRibPlacement { get => _anisogridRibPlacement; private set => _anisogridRibPlacement = value; }

        /// <summary>
        /// Unlike the numeric properties, this one has no range check, and its default comes from
        /// SLayupRule rather than SInfillFCellular.
        /// </summary>
        [JsonProperty] public AnisogridRibPlacement? AnisogridRibPlacement
        {
            get => TrueAnisogridRibPlacement;
            set
            {
                // A lifted nullable comparison: a null value never equals the stored enum, so null
                // always falls through to the default below.
                if (TrueAnisogridRibPlacement == value)
                    return;
                TrueAnisogridRibPlacement = value ?? SLayupRule.Default.AnisogridRibPlacement;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Leaves every stored value at zero without normalizing it. Call SetDefault to get the
        /// configured defaults.
        /// </summary>
        public InfillXFiberCellularSettingsMemento() { }

        /// <summary>
        /// Used by Json.NET. Each argument goes through its property setter, so null or
        /// out-of-range JSON values load as defaults.
        /// </summary>
        [ExcludeFromCodeCoverage]
        [JsonConstructor]
        public InfillXFiberCellularSettingsMemento(
                double? ewCoeff,
                double? extrusionFiberRegularPercent,
                double? speedCoefficient,
                double? minSegmentLength,
                double? extendIntoPerimeters,
                AnisogridRibPlacement? anisogridTransverseRibPlacement
            )
        {
            EW = ewCoeff;
            ExtrusionFiberRegularPercent = extrusionFiberRegularPercent;
            SpeedCoefficient = speedCoefficient;
            MinSegmentLength = minSegmentLength;
            ExtendIntoPerimeters = extendIntoPerimeters;
            AnisogridRibPlacement = anisogridTransverseRibPlacement;
        }

        /// <summary>
        /// Copies through the setters, so the source's values are normalized again rather than
        /// copied raw.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public InfillXFiberCellularSettingsMemento(IInfillXFiberCellularSettingsMemento memento)
        {
            EW = memento.EW;
            ExtrusionFiberRegularPercent = memento.ExtrusionFiberRegularPercent;
            SpeedCoefficient = memento.SpeedCoefficient;
            MinSegmentLength = memento.MinSegmentLength;
            ExtendIntoPerimeters = memento.ExtendIntoPerimeters;
            AnisogridRibPlacement = memento.AnisogridRibPlacement;
        }

        /// <summary>
        /// Subscribers receive the public property name, for example "EW", supplied by
        /// CallerMemberName in each setter.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? name = null)
        {
            // Reads the delegate once into a local, so an unsubscribe on another thread between
            // the null check and Invoke cannot cause a null dereference.
            var tmp = System.Threading.Volatile.Read(ref PropertyChanged);
            tmp?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Resets through the setters, so PropertyChanged fires only for the settings that actually
        /// differ from their defaults.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void SetDefault()
        {
            EW = SInfillFCellular.Default.EW;

            SpeedCoefficient = SInfillFCellular.Default.PrintingSpeedCoefficient;
            AnisogridRibPlacement = SLayupRule.Default.AnisogridRibPlacement;
            MinSegmentLength = SInfillFCellular.Default.MinSegmentLength;
            ExtrusionFiberRegularPercent = SInfillFCellular.Default.ExtrusionFiberRegularPercent;
            ExtendIntoPerimeters = SInfillFCellular.Default.ExtendIntoPerimeters;
        }

        /// <summary>
        /// Uses exact double equality on the stored values, so two instances that the setters' 1e-4
        /// tolerance would treat as equal can still compare unequal here.
        /// </summary>
        [ExcludeFromCodeCoverage]
        protected bool Equals(InfillXFiberCellularSettingsMemento other)
        {
            return TrueEW.Equals(other.TrueEW) && TrueExtrusionFiberRegularPercent.Equals(other.TrueExtrusionFiberRegularPercent) && TrueSpeedCoefficient.Equals(other.TrueSpeedCoefficient) && TrueMinSegmentLength.Equals(other.TrueMinSegmentLength) && TrueExtendIntoPerimeters.Equals(other.TrueExtendIntoPerimeters) && TrueAnisogridRibPlacement == other.TrueAnisogridRibPlacement;
        }

        [ExcludeFromCodeCoverage]
        public override bool Equals(object? obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact runtime type, so a derived instance never equals a base instance
            // even if every value matches.
            if (obj.GetType() != GetType()) return false;
            return Equals((InfillXFiberCellularSettingsMemento)obj);
        }
    }
}
