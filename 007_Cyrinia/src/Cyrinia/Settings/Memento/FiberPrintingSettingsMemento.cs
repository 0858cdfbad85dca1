/*
 * Holds a snapshot of fiber printing settings that can be built empty, copied from another
 * IFiberPrintingSettingsMemento, or filled by Newtonsoft.Json, and raises PropertyChanged when a
 * value changes. Each setting has two properties: a non-nullable True… property with a private
 * setter holds the effective value, and a nullable [JsonProperty] property is the only public way
 * to write it. Each nullable setter passes its input to a matching IsSame… helper. The helper
 * replaces null, or a value outside the SF.Default Min/Max bounds, with the SF.Default value and
 * reports whether the result equals what is stored. Only a real change is written and announced,
 * and because the getters return the stored value, the nullable properties never read back null.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Cyrinia.Settings.ValidValues;
using Newtonsoft.Json;

namespace Cyrinia.Settings.Memento
{
    /// <summary>
    /// Settings do not depend on one another: each setter reads and writes only its own True…
    /// property, so the order of assignments in the constructors and in SetDefault does not change
    /// the result.
    /// </summary>
    public class FiberPrintingSettingsMemento : IFiberPrintingSettingsMemento, INotifyPropertyChanged
    {
        public FiberPrintingSettingsMemento(IFiberPrintingSettingsMemento memento)
        {
            #region Части кода, которые не проверяются тестами, потому что они порождают свойства с идентичной логикой

            // Each value is read through the source's nullable property and passed through this
            // instance's setters, so it is normalized against SF.Default again rather than copied
            // raw. Nothing can have subscribed to PropertyChanged yet, so the events these setters
            // raise reach no handler.
            ExtrusionMultiplierP = memento.ExtrusionMultiplierP;
            FiberPrintOrder = memento.FiberPrintOrder;
            FinishMinSpeed = memento.FinishMinSpeed;
            PlasticAfterCutCoeff = memento.PlasticAfterCutCoeff;
            NormalMinSpeed = memento.NormalMinSpeed;
            StartMinLimitSpeed = memento.StartMinLimitSpeed;
            NormalMaxSpeed = memento.NormalMaxSpeed;
            StartLength = memento.StartLength;
            MinRadius = memento.MinRadius;
            SlowLength = memento.SlowLength;
            MaxArcSegmentLength = memento.MaxArcSegmentLength;
            FinishMaxSpeed = memento.FinishMaxSpeed;
            StartMaxSpeed = memento.StartMaxSpeed;
            NormalMinLimitSpeed = memento.NormalMinLimitSpeed;
            DoZHopAfterCut = memento.DoZHopAfterCut;
            StartMinSpeed = memento.StartMinSpeed;
            TensionLength = memento.TensionLength;
            FinishMinLimitSpeed = memento.FinishMinLimitSpeed;

            #endregion
        }

        /// <summary>
        /// Leaves every True… property at its CLR default (0, false, the enum's zero value), not at
        /// the SF.Default values; call SetDefault to load those.
        /// </summary>
        public FiberPrintingSettingsMemento() { }

        // Этот конструктор используется при сериализации
        [ExcludeFromCodeCoverage]
        [JsonConstructor]
        public FiberPrintingSettingsMemento(double? extrusionMultiplierP, bool? doZHopAfterCut,
        int? startMaxSpeed, int? startMinSpeed, int? startMinLimitSpeed, int? normalMaxSpeed,
        int? normalMinSpeed, int? normalMinLimitSpeed, int? finishMaxSpeed, int? finishMinSpeed, int? finishMinLimitSpeed,
        double? minRadius, double? maxArcSegmentLength,
        double? startLength, double? slowLength,
        double? tensionLength, double? plasticAfterCutCoeff, FiberPrintOrder? fiberPrintOrder
        )
        {
            #region Части кода, которые не проверяются тестами, потому что они порождают свойства с идентичной логикой

            // Newtonsoft.Json matches these parameters to JSON properties by name and passes null
            // for any property that is absent. The setters turn null into the SF.Default value, so
            // a file with missing or out-of-range entries still loads with usable values.
            ExtrusionMultiplierP = extrusionMultiplierP;
            StartMaxSpeed = startMaxSpeed;
            StartLength = startLength;
            FinishMaxSpeed = finishMaxSpeed;
            SlowLength = slowLength;
            PlasticAfterCutCoeff = plasticAfterCutCoeff;
            MaxArcSegmentLength = maxArcSegmentLength;
            StartMinSpeed = startMinSpeed;
            NormalMaxSpeed = normalMaxSpeed;
            TensionLength = tensionLength;
            MinRadius = minRadius;
            FinishMinLimitSpeed = finishMinLimitSpeed;
            FiberPrintOrder = fiberPrintOrder;
            DoZHopAfterCut = doZHopAfterCut;
            StartMinLimitSpeed = startMinLimitSpeed;
            NormalMinSpeed = normalMinSpeed;
            FinishMinSpeed = finishMinSpeed;
            NormalMinLimitSpeed = normalMinLimitSpeed;

            #endregion
        }


        /// <summary>
        /// Effective flag; it is excluded from JSON so the file carries only the nullable
        /// DoZHopAfterCut.
        /// </summary>
        [JsonIgnore]
        public bool TrueDoZHopAfterCut { get; private set; }

        [JsonProperty]
        public bool? DoZHopAfterCut
        {
            // Returns the stored bool, so a caller that wrote null reads back the default, not
            // null.
            get { return TrueDoZHopAfterCut; }
            set
            {
                // A bool has no range to check: null becomes SF.Default.DoZHopAfterCut, and
                // writing the value already stored raises no event.
                if (IsSameDoZHopAfterCut(value, out var toSet)) return;
                TrueDoZHopAfterCut = toSet;
                // CallerMemberName supplies "DoZHopAfterCut", so listeners receive the nullable
                // property's name, never TrueDoZHopAfterCut.
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The out value is always the normalized value, even when the method returns true; the
        /// setter discards it in that case.
        /// </summary>
        private bool IsSameDoZHopAfterCut(bool? x, out bool y)
        {
            y = x ?? SF.Default.DoZHopAfterCut;
            return y == TrueDoZHopAfterCut;
        }

        public double TrueExtrusionMultiplierP { get; private set; }

        [JsonProperty]
        public double? ExtrusionMultiplierP
        {
            get { return TrueExtrusionMultiplierP; }
            set
            {
                if (IsSameExtrusionMultiplierP(value, out var toSet)) return;
                TrueExtrusionMultiplierP = toSet;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Example of the tolerance: with 1.0 stored, writing 1.00005 differs by 0.00005, which is
        /// under 0.0001, so the stored value stays 1.0 and no event fires; writing 1.0002 is stored
        /// and announced.
        /// </summary>
        private bool IsSameExtrusionMultiplierP(double? x, out double y)
        {
            y = x ?? SF.Default.ExtrusionMultiplierP;
            // The bounds are inclusive, so a value exactly at Min or Max is kept. A value beyond
            // them is replaced by the default, not clamped: if Max were 2, writing 2.5 would store
            // SF.Default.ExtrusionMultiplierP, not 2.
            if (y > SF.Default.ExtrusionMultiplierPMax || y < SF.Default.ExtrusionMultiplierPMin) y = SF.Default.ExtrusionMultiplierP;
            return Math.Abs(TrueExtrusionMultiplierP - y) < 0.0001;
        }

        [JsonIgnore]
        public int TrueStartMaxSpeed { get; private set; }

        [JsonProperty]
        public int? StartMaxSpeed {
            get { return TrueStartMaxSpeed; }
            set
            {
                if (IsSameStartMaxSpeed(value, out var toSet)) return;
                TrueStartMaxSpeed = toSet;
                OnPropertyChanged();
            }
        }

        private bool IsSameStartMaxSpeed(int? x, out int y)
        {
            y = x ?? SF.Default.StartMaxSpeed;
            // Integer speeds use the same inclusive range rule and replace an out-of-range value
            // with the default; the comparison that follows is exact.
            if (y < SF.Default.StartMaxSpeedMin || y > SF.Default.StartMaxSpeedMax) y = SF.Default.StartMaxSpeed;
            return y == TrueStartMaxSpeed;
        }

        [JsonIgnore]
        public int TrueStartMinSpeed { get; private set; }

        /// <summary>
        /// Same pattern as StartMaxSpeed, with its own bounds and default from SF.Default.
        /// </summary>
        [JsonProperty]
        public int? StartMinSpeed {
            get { return TrueStartMinSpeed; }
            set
            {
                if (IsSameStartMinSpeed(value, out var toSet)) return;
                TrueStartMinSpeed = toSet;
                OnPropertyChanged();
            }
        }

        private bool IsSameStartMinSpeed(int? x, out int y)
        {
            y = x ?? SF.Default.StartMinSpeed;
            if (y < SF.Default.StartMinSpeedMin || y > SF.Default.StartMinSpeedMax) y = SF.Default.StartMinSpeed;
            return y == TrueStartMinSpeed;
        }

        [JsonIgnore]
        public int TrueStartMinLimitSpeed { get; private set; }

        [JsonProperty]
        public int? StartMinLimitSpeed {
            get { return TrueStartMinLimitSpeed; }
            set
            {
                if (IsSameStartMinLimitSpeed(value, out var toSet)) return;
                TrueStartMinLimitSpeed = toSet;
                OnPropertyChanged();
            }
        }

        private bool IsSameStartMinLimitSpeed(int? x, out int y)
        {
            y = x ?? SF.Default.StartMinLimitSpeed;
            // The MinLimit speeds are range-checked only against their own SF.Default bounds;
            // nothing here compares them with the matching Min or Max speed.
            if (y < SF.Default.StartMinLimitSpeedMin || y > SF.Default.StartMinLimitSpeedMax) y = SF.Default.StartMinLimitSpeed;
            return y == TrueStartMinLimitSpeed;
        }

        [JsonIgnore]
        public int TrueNormalMaxSpeed { get; private set; }

        [JsonProperty]
        public int? NormalMaxSpeed {
            get { return TrueNormalMaxSpeed; }
            set
            {
                if (IsSameNormalMaxSpeed(value, out var toSet)) return;
                TrueNormalMaxSpeed = toSet;
                OnPropertyChanged();
            }
        }

        private bool IsSameNormalMaxSpeed(int? x, out int y)
        {
            y = x ?? SF.Default.NormalMaxSpeed;
            // Normal speeds follow the StartMaxSpeed pattern with their own SF.Default bounds and
            // default.
            if (y < SF.Default.NormalMaxSpeedMin || y > SF.Default.NormalMaxSpeedMax) y = SF.Default.NormalMaxSpeed;
            return y == TrueNormalMaxSpeed;
        }

        [JsonIgnore]
        public int TrueNormalMinSpeed { get; private set; }

        [JsonProperty]
        public int? NormalMinSpeed {
            get { return TrueNormalMinSpeed; }
            set
            {
                if (IsSameNormalMinSpeed(value, out var toSet)) return;
                TrueNormalMinSpeed = toSet;
                OnPropertyChanged();
            }
        }

        private bool IsSameNormalMinSpeed(int? x, out int y)
        {
            y = x ?? SF.Default.NormalMinSpeed;
            if (y < SF.Default.NormalMinSpeedMin || y > SF.Default.NormalMinSpeedMax) y = SF.Default.NormalMinSpeed;
            return y == TrueNormalMinSpeed;
        }

        [JsonIgnore]
        public int TrueNormalMinLimitSpeed { get; private set; }

        [JsonProperty]
        public int? NormalMinLimitSpeed {
            get { return TrueNormalMinLimitSpeed; }
            set
            {
                if (IsSameNormalMinLimitSpeed(value, out var toSet)) return;
                TrueNormalMinLimitSpeed = toSet;
                OnPropertyChanged();
            }
        }

        private bool IsSameNormalMinLimitSpeed(int? x, out int y)
        {
            y = x ?? SF.Default.NormalMinLimitSpeed;
            // Null and an out-of-range value give the same result, SF.Default.NormalMinLimitSpeed,
            // so a listener cannot tell which one was written.
            if (y < SF.Default.NormalMinLimitSpeedMin || y > SF.Default.NormalMinLimitSpeedMax) y = SF.Default.NormalMinLimitSpeed;
            return y == TrueNormalMinLimitSpeed;
        }

        [JsonIgnore]
        public int TrueFinishMaxSpeed { get; private set; }

        [JsonProperty]
        public int? FinishMaxSpeed {
            get { return TrueFinishMaxSpeed; }
            set
            {
                if (IsSameFinishMaxSpeed(value, out var toSet)) return;
                TrueFinishMaxSpeed = toSet;
                OnPropertyChanged();
            }
        }

        private bool IsSameFinishMaxSpeed(int? x, out int y)
        {
            y = x ?? SF.Default.FinishMaxSpeed;
            // Finish speeds follow the StartMaxSpeed pattern with their own SF.Default bounds and
            // default.
            if (y < SF.Default.FinishMaxSpeedMin || y > SF.Default.FinishMaxSpeedMax) y = SF.Default.FinishMaxSpeed;
            return y == TrueFinishMaxSpeed;
        }

        [JsonIgnore]
        public int TrueFinishMinSpeed { get; private set; }

        [JsonProperty]
        public int? FinishMinSpeed {
            get { return TrueFinishMinSpeed; }
            set
            {
                if (IsSameFinishMinSpeed(value, out var toSet)) return;
                TrueFinishMinSpeed = toSet;
                OnPropertyChanged();
            }
        }

        private bool IsSameFinishMinSpeed(int? x, out int y)
        {
            y = x ?? SF.Default.FinishMinSpeed;
            if (y < SF.Default.FinishMinSpeedMin || y > SF.Default.FinishMinSpeedMax) y = SF.Default.FinishMinSpeed;
            return y == TrueFinishMinSpeed;
        }

        [JsonIgnore]
        public int TrueFinishMinLimitSpeed { get; private set; }

        [JsonProperty]
        public int? FinishMinLimitSpeed {
            get { return TrueFinishMinLimitSpeed; }
            set
            {
                if (IsSameFinishMinLimitSpeed(value, out var toSet)) return;
                TrueFinishMinLimitSpeed = toSet;
                OnPropertyChanged();
            }
        }

        private bool IsSameFinishMinLimitSpeed(int? x, out int y)
        {
            y = x ?? SF.Default.FinishMinLimitSpeed;
            // Returns true when the normalized value equals the stored one, so writing null while
            // the default is already stored changes nothing.
            if (y < SF.Default.FinishMinLimitSpeedMin || y > SF.Default.FinishMinLimitSpeedMax) y = SF.Default.FinishMinLimitSpeed;
            return y == TrueFinishMinLimitSpeed;
        }

        [JsonIgnore]
        public double TrueMinRadius { get; private set; }

        [JsonProperty]
        public double? MinRadius {
            get { return TrueMinRadius; }
            set
            {
                if (IsSameMinRadius(value, out var toSet)) return;
                TrueMinRadius = toSet;
                OnPropertyChanged();
            }
        }

        private bool IsSameMinRadius(double? x, out double y)
        {
            y = x ?? SF.Default.MinRadius;
            if (y < SF.Default.MinRadiusMin || y > SF.Default.MinRadiusMax) y = SF.Default.MinRadius;
            // Lengths and radii compare within 0.0001. A change smaller than that is dropped, and
            // the stored value keeps its earlier digits.
            return Math.Abs(y - TrueMinRadius) < 0.0001;
        }

        [JsonIgnore]
        public double TrueMaxArcSegmentLength { get; private set; }

        [JsonProperty]
        public double? MaxArcSegmentLength {
            get { return TrueMaxArcSegmentLength; }
            set
            {
                if (IsSameMaxArcSegmentLength(value, out var toSet)) return;
                TrueMaxArcSegmentLength = toSet;
                OnPropertyChanged();
            }
        }

        private bool IsSameMaxArcSegmentLength(double? x, out double y)
        {
            y = x ?? SF.Default.MaxArcSegmentLength;
            if (y < SF.Default.MaxArcSegmentLengthMin || y > SF.Default.MaxArcSegmentLengthMax) y = SF.Default.MaxArcSegmentLength;
            // Same inclusive range rule and 0.0001 tolerance as MinRadius, with its own SF.Default
            // bounds.
            return Math.Abs(y - TrueMaxArcSegmentLength) < 0.0001;
        }

        [JsonIgnore]
        public double TrueStartLength { get; private set; }

        [JsonProperty]
        public double? StartLength {
            get { return TrueStartLength; }
            set
            {
                if (IsSameStartLength(value, out var toSet)) return;
                TrueStartLength = toSet;
                OnPropertyChanged();
            }
        }

        private bool IsSameStartLength(double? x, out double y)
        {
            y = x ?? SF.Default.StartLength;
            if (y < SF.Default.StartLengthMin || y > SF.Default.StartLengthMax) y = SF.Default.StartLength;
            // Same rule as MinRadius, with StartLength's own bounds and default.
            return Math.Abs(y - TrueStartLength) < 0.0001;
        }

        [JsonIgnore]
        public double TrueSlowLength { get; private set; }

        [JsonProperty]
        public double? SlowLength {
            get { return TrueSlowLength; }
            set
            {
                if (IsSameSlowLength(value, out var toSet)) return;
                TrueSlowLength = toSet;
                OnPropertyChanged();
            }
        }

        private bool IsSameSlowLength(double? x, out double y)
        {
            y = x ?? SF.Default.SlowLength;
            if (y < SF.Default.SlowLengthMin || y > SF.Default.SlowLengthMax) y = SF.Default.SlowLength;
            // Same rule as MinRadius, with SlowLength's own bounds and default.
            return Math.Abs(y - TrueSlowLength) < 0.0001;
        }

        [JsonIgnore]
        public double TrueTensionLength { get; private set; }

        [JsonProperty]
        public double? TensionLength {
            get { return TrueTensionLength; }
            set
            {
                if (IsSameTensionLength(value, out var toSet)) return;
                TrueTensionLength = toSet;
                OnPropertyChanged();
            }
        }

        private bool IsSameTensionLength(double? x, out double y)
        {
            y = x ?? SF.Default.TensionLength;
            if (y < SF.Default.TensionLengthMin || y > SF.Default.TensionLengthMax) y = SF.Default.TensionLength;
            // Same rule as MinRadius, with TensionLength's own bounds and default.
            return Math.Abs(y - TrueTensionLength) < 0.0001;
        }

        [JsonIgnore]
        public double TruePlasticAfterCutCoeff { get; private set; }

        [JsonProperty]
        public double? PlasticAfterCutCoeff {
            get { return TruePlasticAfterCutCoeff; }
            set
            {
                if (IsSamePlasticAfterCutCoeff(value, out var toSet)) return;
                TruePlasticAfterCutCoeff = toSet;
                OnPropertyChanged();
            }
        }

        private bool IsSamePlasticAfterCutCoeff(double? x, out double y)
        {
            y = x ?? SF.Default.PlasticAfterCutCoeff;
            if (y < SF.Default.PlasticAfterCutCoeffMin || y > SF.Default.PlasticAfterCutCoeffMax) y = SF.Default.PlasticAfterCutCoeff;
            // Same rule as MinRadius, with PlasticAfterCutCoeff's own bounds and default.
            return Math.Abs(y - TruePlasticAfterCutCoeff) < 0.0001;
        }

        [JsonIgnore]
        public FiberPrintOrder TrueFiberPrintOrder { get; private set; }

        [JsonProperty]
        public FiberPrintOrder? FiberPrintOrder {
            get { return TrueFiberPrintOrder; }
            set
            {
                // This setting has no IsSame helper and no range check. The lifted == compares the
                // stored enum with the nullable input, and null never equals a stored value, so
                // writing null always goes on to store SF.Default.FiberPrintOrder and raise the
                // event, even when that default is already stored.
                if (TrueFiberPrintOrder == value) return;
                TrueFiberPrintOrder = value ?? SF.Default.FiberPrintOrder;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Raised synchronously from inside each setter after the new value is stored, so a handler
        /// that reads the property sees the new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // When no handler is attached, the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        [ExcludeFromCodeCoverage]
        public void SetDefault()
        {
            // Each value goes through its setter, so only settings whose stored value differs from
            // the default raise PropertyChanged. On an instance from the parameterless
            // constructor, every setting whose default is not 0 or false fires.
            ExtrusionMultiplierP = SF.Default.ExtrusionMultiplierP;
            PlasticAfterCutCoeff = SF.Default.PlasticAfterCutCoeff;
            FinishMinLimitSpeed = SF.Default.FinishMinLimitSpeed;
            MinRadius = SF.Default.MinRadius;
            FiberPrintOrder = SF.Default.FiberPrintOrder;
            NormalMinSpeed = SF.Default.NormalMinSpeed;
            StartMaxSpeed = SF.Default.StartMaxSpeed;
            MaxArcSegmentLength = SF.Default.MaxArcSegmentLength;
            NormalMaxSpeed = SF.Default.NormalMaxSpeed;
            FinishMinSpeed = SF.Default.FinishMinSpeed;
            SlowLength = SF.Default.SlowLength;
            TensionLength = SF.Default.TensionLength;
            FinishMaxSpeed = SF.Default.FinishMaxSpeed;
            DoZHopAfterCut = SF.Default.DoZHopAfterCut;
            StartMinLimitSpeed = SF.Default.StartMinLimitSpeed;
            NormalMinLimitSpeed = SF.Default.NormalMinLimitSpeed;
            StartMinSpeed = SF.Default.StartMinSpeed;
            StartLength = SF.Default.StartLength;
        }

        [ExcludeFromCodeCoverage]
        protected bool Equals(FiberPrintingSettingsMemento other)
        {
            // Compares effective values: integers, the bool and the enum exactly;
            // ExtrusionMultiplierP exactly through double.Equals; and the other six doubles within
            // 0.0001. FinishMinLimitSpeed is read through its nullable getter, which returns the
            // same stored int.
            return TrueExtrusionMultiplierP.Equals(other.TrueExtrusionMultiplierP)
                   && TrueDoZHopAfterCut == other.TrueDoZHopAfterCut
                   && TrueStartMaxSpeed == other.TrueStartMaxSpeed
                   && TrueStartMinSpeed == other.TrueStartMinSpeed
                   && TrueStartMinLimitSpeed == other.TrueStartMinLimitSpeed
                   && TrueNormalMaxSpeed == other.TrueNormalMaxSpeed
                   && TrueNormalMinSpeed == other.TrueNormalMinSpeed
                   && TrueNormalMinLimitSpeed == other.TrueNormalMinLimitSpeed
                   && TrueFinishMaxSpeed == other.TrueFinishMaxSpeed
                   && TrueFinishMinSpeed == other.TrueFinishMinSpeed
                   && FinishMinLimitSpeed == other.FinishMinLimitSpeed
                   && Math.Abs(TrueMinRadius - other.TrueMinRadius) < 0.0001
                   && Math.Abs(TrueMaxArcSegmentLength - other.TrueMaxArcSegmentLength) < 0.0001
                   && Math.Abs(TrueStartLength - other.TrueStartLength) < 0.0001
                   && Math.Abs(TrueSlowLength - other.TrueSlowLength) < 0.0001
                   && Math.Abs(TrueTensionLength - other.TrueTensionLength) < 0.0001
                   && Math.Abs(TruePlasticAfterCutCoeff - other.TruePlasticAfterCutCoeff) < 0.0001
                   && TrueFiberPrintOrder == other.TrueFiberPrintOrder;
        }

        [ExcludeFromCodeCoverage]
        public override bool Equals(object obj)
        {
            // A null argument is never equal; the next step returns true at once for the same
            // reference.
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The runtime types must match exactly, so an instance of a derived type never equals
            // a base instance, even with identical values.
            if (obj.GetType() != GetType()) return false;
            return Equals((FiberPrintingSettingsMemento)obj);
        }
    }
}
