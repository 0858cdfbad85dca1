/*
 * Holds the overhang inset settings (whether overhang perimeters are generated, their flow
 * multiplier and their print speed) as a JSON-serializable memento that raises change
 * notifications. Each public nullable property turns null or out-of-range input into the matching
 * SOverhangInset.Default value and stores it in a private field. The True* properties expose the
 * same fields as non-nullable values and stay out of JSON. The constructors and SetDefault all
 * write through these setters, so every path gets the same validation and notification.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Cyrinia.Settings.Session;
using Cyrinia.Settings.Stores;
using Cyrinia.Settings.ValidValues;
using Newtonsoft.Json;

namespace Cyrinia.Settings.Memento
{
    /// <summary>
    /// With opt-in serialization, only members marked JsonProperty are written or read.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class OverhangInsetSettingsMemento : IOverhangInsetSettingsMemento, INotifyPropertyChanged
    {
        private bool generateOverhangPerimeters;
        private double perimetersFlowMultiplier;
        private int perimetersPrintSpeed;

        [JsonIgnore]
        public bool TrueGenerateOverhangPerimeters
        {
            get => generateOverhangPerimeters;
            private set => generateOverhangPerimeters = value;
        }

        [JsonProperty]
        public bool? GenerateOverhangPerimeters
        {
            get => TrueGenerateOverhangPerimeters;
            set
            {
                // Comparing a bool with a null bool? is always false, so null input always stores
                // the default and notifies, even when that value is already stored.
                if (TrueGenerateOverhangPerimeters == value) return;
                TrueGenerateOverhangPerimeters = value ?? SOverhangInset.Default.GenerateOverhangPerimeters;
                NotifyPropertyChanged();
            }
        }
        [JsonIgnore]
        public double TruePerimetersFlowMultiplier => perimetersFlowMultiplier;

        [JsonProperty]
        public double? PerimetersFlowMultiplier
        {
            get => perimetersFlowMultiplier;
            set
            {
                // A true result means the validated value already matches the field, so nothing is
                // stored or raised; e.g. stored 1.0 and input 1.00005 differ by less than .0001
                // and are ignored.
                if (TryFindValidPerimetersFlowMultiplier(value, out double val)) return;
                perimetersFlowMultiplier = val;
                NotifyPropertyChanged();
            }
        }

        private bool TryFindValidPerimetersFlowMultiplier(double? input, out double val)
        {
            val = input ?? SOverhangInset.Default.PerimetersFlowMultiplier;
            // An out-of-range input is replaced by the default rather than by the nearest bound,
            // so a value above the maximum becomes the default, not the maximum.
            if (val < SOverhangInset.Default.PerimetersFlowMultiplierMin) val = SOverhangInset.Default.PerimetersFlowMultiplier;
            else if (val > SOverhangInset.Default.PerimetersFlowMultiplierMax) val = SOverhangInset.Default.PerimetersFlowMultiplier;
            return Math.Abs(perimetersFlowMultiplier - val) < .0001;
        }

        [JsonIgnore]
        public int TruePerimetersPrintSpeed => perimetersPrintSpeed;

        [JsonProperty]
        public int? PerimetersPrintSpeed
        {
            get => perimetersPrintSpeed;
            set
            {
                if (TryFindValidPerimetersPrintSpeed(value, out int val)) return;
                perimetersPrintSpeed = val;
                NotifyPropertyChanged();
            }
        }

        private bool TryFindValidPerimetersPrintSpeed(int? input, out int val)
        {
            val = input ?? SOverhangInset.Default.PerimetersPrintSpeed;
            if (val < SOverhangInset.Default.PerimetersPrintSpeedMin) val = SOverhangInset.Default.PerimetersPrintSpeed;
            else if (val > SOverhangInset.Default.PerimetersPrintSpeedMax) val = SOverhangInset.Default.PerimetersPrintSpeed;
            // Integers are compared exactly, unlike the tolerance used for the flow multiplier.
            return perimetersPrintSpeed == val;
        }

        /// <summary>
        /// The fields keep false and 0 until a setter or SetDefault runs.
        /// </summary>
        public OverhangInsetSettingsMemento()
        {
        }

        [ExcludeFromCodeCoverage]
        public OverhangInsetSettingsMemento(
            IOverhangInsetSettingsMemento memento)
        {
            // Copying through the setters validates the source values again instead of trusting
            // them.
            GenerateOverhangPerimeters = memento.GenerateOverhangPerimeters;
            PerimetersFlowMultiplier = memento.PerimetersFlowMultiplier;
            PerimetersPrintSpeed = memento.PerimetersPrintSpeed;
        }

        [ExcludeFromCodeCoverage]
        [JsonConstructor]
        public OverhangInsetSettingsMemento(
            bool? generateOverhangPerimeters,
            double? perimetersFlowMultiplier,
            int? perimetersPrintSpeed)
        {
            // Json.NET matches these parameters to JSON properties by name, and any that are
            // absent arrive as null and become defaults.
            GenerateOverhangPerimeters = generateOverhangPerimeters;
            PerimetersPrintSpeed = perimetersPrintSpeed;
            PerimetersFlowMultiplier = perimetersFlowMultiplier;
        }

        [ExcludeFromCodeCoverage]
        public void SetDefault()
        {
            GenerateOverhangPerimeters = SOverhangInset.Default.GenerateOverhangPerimeters;
            PerimetersFlowMultiplier = SOverhangInset.Default.PerimetersFlowMultiplier;
            PerimetersPrintSpeed = SOverhangInset.Default.PerimetersPrintSpeed;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The local copy keeps a handler removed on another thread between the null check and
            // the call from causing a null dereference.
            PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        [ExcludeFromCodeCoverage]
        protected bool Equals(OverhangInsetSettingsMemento other)
        {
            // The getters never return null, so these are plain value comparisons; the flow
            // multiplier is compared exactly here, not with the .0001 tolerance the setter uses.
            bool twoPartsAEqual =
                GenerateOverhangPerimeters == other.GenerateOverhangPerimeters &&
                PerimetersFlowMultiplier.Equals(other.PerimetersFlowMultiplier);
            if (twoPartsAEqual) return PerimetersPrintSpeed == other.PerimetersPrintSpeed;
            return false;
        }

        [ExcludeFromCodeCoverage]
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requiring the exact runtime type means an instance of a derived class never equals a
            // base instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((OverhangInsetSettingsMemento)obj);
        }
    }
}
