/*
 * Holds five numeric settings for solid fiber infill, each kept as a plain double and exposed as a
 * nullable double for Json.NET. Every public setter sends its input through a matching Set*
 * helper. The helper turns null or any out-of-range value into the default from
 * ValidValues.SInfillFSolid.Default and reports whether the result differs from the stored value.
 * Only then does the setter write the value and raise PropertyChanged. The constructors and
 * SetDefault all go through those setters, and equality compares the stored doubles.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Cyrinia.Settings.Memento
{
    /// <summary>
    /// An instance made with the parameterless constructor holds 0 for every setting until a setter
    /// or SetDefault runs.
    /// </summary>
    public class InfillXFiberSolidSettingsMemento : IInfillXFiberSolidSettingsMemento, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields that hold the validated values; the True* properties read them.
        /// </summary>
        private double _ew;
        private double _extrusionFiberRegularPercent;
        private double _speedCoefficient;
        private double _minSegmentLength;
        private double _extendIntoPerimeters;

        #region EW

        /// <summary>
        /// Non-nullable view of the stored value, left out of JSON; its private setter writes
        /// without validation, and only the EW setter calls it.
        /// </summary>
        [JsonIgnore]
        public double TrueEW
        {
            get => _ew;
            private set => _ew = value;
        }

        /// <summary>
        /// Serialized form of the setting; the getter never yields null, because it widens the
        /// stored double.
        /// </summary>
        [JsonProperty]
        public double? EW
        {
            get => TrueEW;
            set
            {
                // When the helper reports no meaningful change, nothing is written and no
                // PropertyChanged is raised.
                if (!SetEW(value, out var newValue)) return;
                TrueEW = newValue;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Resolves the candidate in two steps: null becomes Default.EW, and then a value outside
        /// [EWMin, EWMax] is replaced by Default.EW rather than clamped to the bound. For example,
        /// were EWMax 1.0, passing 1.5 would store Default.EW, not 1.0.
        /// </summary>
        private bool SetEW(double? value, out double newValue)
        {
            newValue = value ?? ValidValues.SInfillFSolid.Default.EW;
            newValue = newValue < ValidValues.SInfillFSolid.Default.EWMin ? ValidValues.SInfillFSolid.Default.EW // if EW below min make it default
            : newValue > ValidValues.SInfillFSolid.Default.EWMax ? ValidValues.SInfillFSolid.Default.EW // above max
            : newValue;
            // A change counts only at 0.0001 or more: with 0.4 stored, setting 0.40005 returns
            // false and leaves 0.4 in place.
            return !(Math.Abs(TrueEW - newValue) < 0.0001);
        }

        #endregion

        #region Extrusion fiber regular percent

        [JsonIgnore]
        public double TrueExtrusionFiberRegularPercent
        {
            get => _extrusionFiberRegularPercent;
            private set => _extrusionFiberRegularPercent = value;
        }

        [JsonProperty]
        public double? ExtrusionFiberRegularPercent
        {
            get => TrueExtrusionFiberRegularPercent;
            set
            {
                if (!SetExtrusionFiberRegularPercent(value, out var newValue)) return;
                TrueExtrusionFiberRegularPercent = newValue;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Same null-or-out-of-range-to-default rule and 0.0001 change tolerance as SetEW, using
        /// the ExtrusionFiberRegularPercent bounds.
        /// </summary>
        private bool SetExtrusionFiberRegularPercent(double? value, out double newValue)
        {
            newValue = value ?? ValidValues.SInfillFSolid.Default.ExtrusionFiberRegularPercent;
            newValue = newValue < ValidValues.SInfillFSolid.Default.ExtrusionFiberRegularPercentMin ? ValidValues.SInfillFSolid.Default.ExtrusionFiberRegularPercent // if extrusion percentage below min, make it default
            : newValue > ValidValues.SInfillFSolid.Default.ExtrusionFiberRegularPercentMax ? ValidValues.SInfillFSolid.Default.ExtrusionFiberRegularPercent // above max
            : newValue;
            return !(Math.Abs(TrueExtrusionFiberRegularPercent - newValue) < 0.0001);
        }

        #endregion

        #region Speed coefficient

        [JsonIgnore]
        public double TrueSpeedCoefficient
        {
            get => _speedCoefficient;
            private set => _speedCoefficient = value;
        }

        [JsonProperty]
        public double? SpeedCoefficient
        {
            get => TrueSpeedCoefficient;
            set
            {
                if (!SetSpeedCoefficient(value, out var newValue)) return;
                TrueSpeedCoefficient = newValue;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Same rule as SetEW, but the default and bounds come from the PrintingSpeedCoefficient
        /// members, not from members named SpeedCoefficient.
        /// </summary>
        private bool SetSpeedCoefficient(double? value, out double newValue)
        {
            newValue = value ?? ValidValues.SInfillFSolid.Default.PrintingSpeedCoefficient;
            newValue = newValue < ValidValues.SInfillFSolid.Default.PrintingSpeedCoefficientMin ? ValidValues.SInfillFSolid.Default.PrintingSpeedCoefficient //If speed coefficient < min, make it default
            : newValue > ValidValues.SInfillFSolid.Default.PrintingSpeedCoefficientMax ? ValidValues.SInfillFSolid.Default.PrintingSpeedCoefficient // above max
            : newValue;
            return !(Math.Abs(TrueSpeedCoefficient - newValue) < 0.0001);
        }

        #endregion

        #region Min segment length

        [JsonIgnore]
        public double TrueMinSegmentLength
        {
            get => _minSegmentLength;
            private set => _minSegmentLength = value;
        }

        [JsonProperty]
        public double? MinSegmentLength
        {
            get => TrueMinSegmentLength;
            set
            {
                if (!SetMinSegmentLength(value, out var newValue)) return;
                TrueMinSegmentLength = newValue;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Same default substitution and tolerance as SetEW, checked against the MinSegmentLength
        /// bounds.
        /// </summary>
        private bool SetMinSegmentLength(double? value, out double newValue)
        {
            newValue = value ?? ValidValues.SInfillFSolid.Default.MinSegmentLength;
            newValue = newValue < ValidValues.SInfillFSolid.Default.MinSegmentLengthMin ? ValidValues.SInfillFSolid.Default.MinSegmentLength // below min
            : newValue > ValidValues.SInfillFSolid.Default.MinSegmentLengthMax ? ValidValues.SInfillFSolid.Default.MinSegmentLength // above max
            : newValue;
            return !(Math.Abs(TrueMinSegmentLength - newValue) < 0.0001);
        }

        #endregion

        #region Extend into perimeters

        [JsonIgnore]
        public double TrueExtendIntoPerimeters
        {
            get => _extendIntoPerimeters;
            private set => _extendIntoPerimeters = value;
        }

        [JsonProperty]
        public double? ExtendIntoPerimeters
        {
            get => TrueExtendIntoPerimeters;
            set
            {
                if (!SetExtendIntoPerimeters(value, out var newValue)) return;
                TrueExtendIntoPerimeters = newValue;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Same default substitution and tolerance as SetEW, checked against the
        /// ExtendIntoPerimeters bounds.
        /// </summary>
        private bool SetExtendIntoPerimeters(double? value, out double newValue)
        {
            newValue = value ?? ValidValues.SInfillFSolid.Default.ExtendIntoPerimeters;
            newValue = newValue < ValidValues.SInfillFSolid.Default.ExtendIntoPerimetersMin ? ValidValues.SInfillFSolid.Default.ExtendIntoPerimeters // below min
            : newValue > ValidValues.SInfillFSolid.Default.ExtendIntoPerimetersMax ? ValidValues.SInfillFSolid.Default.ExtendIntoPerimeters // above max
            : newValue;
            return !(Math.Abs(TrueExtendIntoPerimeters - newValue) < 0.0001);
        }

        #endregion

        #region Constructors

        [SuppressMessage("ReSharper", "MergeCastWithTypeCheck")]
        [ExcludeFromCodeCoverage]
        public InfillXFiberSolidSettingsMemento(IInfillXFiberSolidSettingsMemento memento)
        {
            EW = memento.EW;
            ExtrusionFiberRegularPercent = memento.ExtrusionFiberRegularPercent;
            MinSegmentLength = memento.MinSegmentLength;
            SpeedCoefficient = memento.SpeedCoefficient;
            ExtendIntoPerimeters = memento.ExtendIntoPerimeters;
        }

        [ExcludeFromCodeCoverage]
        public InfillXFiberSolidSettingsMemento()
        { }

        /// <summary>
        /// Json.NET matches these parameters to the JSON properties by name; a property missing
        /// from the JSON arrives as null and so ends up as its default.
        /// </summary>
        [ExcludeFromCodeCoverage]
        [JsonConstructor]
        public InfillXFiberSolidSettingsMemento(double? ew, double? extrusionFiberRegularPercent, double? speedCoefficient, double? minSegmentLength, double? extendIntoPerimeters)
        {
            // The assignment order differs from the field order, but each setter touches only its
            // own value, so the order has no effect.
            EW = ew;
            ExtrusionFiberRegularPercent = extrusionFiberRegularPercent;
            ExtendIntoPerimeters = extendIntoPerimeters;
            SpeedCoefficient = speedCoefficient;
            MinSegmentLength = minSegmentLength;
        }

        #endregion

        #region NotifyPropertyChange
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the public nullable property's name, such as "EW", so
        /// listeners never see the True* names.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the null check and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Set Default

        [ExcludeFromCodeCoverage]
        public void SetDefault()
        {
            // Each assignment goes through its setter, so a setting already within 0.0001 of its
            // default raises no PropertyChanged.
            EW = ValidValues.SInfillFSolid.Default.EW;
            ExtrusionFiberRegularPercent = ValidValues.SInfillFSolid.Default.ExtrusionFiberRegularPercent;
            SpeedCoefficient = ValidValues.SInfillFSolid.Default.PrintingSpeedCoefficient;
            MinSegmentLength = ValidValues.SInfillFSolid.Default.MinSegmentLength;
            ExtendIntoPerimeters = ValidValues.SInfillFSolid.Default.ExtendIntoPerimeters;
        }
        #endregion

        #region Equals
        [ExcludeFromCodeCoverage]
        protected bool Equals(InfillXFiberSolidSettingsMemento other)
        {
            // Compares the stored doubles exactly with double.Equals, unlike the 0.0001 tolerance
            // the setters use, so two values that differ by less than 0.0001 still make the
            // instances unequal.
            return TrueEW.Equals(other.TrueEW) && TrueExtrusionFiberRegularPercent.Equals(other.TrueExtrusionFiberRegularPercent) && TrueSpeedCoefficient.Equals(other.TrueSpeedCoefficient) && TrueMinSegmentLength.Equals(other.TrueMinSegmentLength) && TrueExtendIntoPerimeters.Equals(other.TrueExtendIntoPerimeters);
        }

        [ExcludeFromCodeCoverage]
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Comparing exact runtime types means an instance of a derived type never equals a
            // base instance, even when all five values match.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((InfillXFiberSolidSettingsMemento)obj);
        }
        #endregion

    }
}
