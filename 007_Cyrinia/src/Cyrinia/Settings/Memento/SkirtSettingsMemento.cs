/*
 * Holds skirt settings (distance, loop count and extrusion multiplier) as a memento that reports
 * changes. Each nullable public property sends its setter through a normalizing helper that swaps
 * null or out-of-range input for the SSkirt.Default value. The setter then stores the result and
 * raises PropertyChanged only when it differs from the stored field. The constructors and
 * SetDefault all assign through those setters, so incoming values are normalized the same way.
 * Equality compares the stored non-nullable values, and PropertyChanged subscription uses a
 * lock-free compare-exchange loop.
 */
using System;
using System.ComponentModel;
using Cyrinia.Settings.ValidValues;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Cyrinia.Settings.Memento
{
    public class SkirtSettingsMemento : ISkirtSettingsMemento, INotifyPropertyChanged
    {
        private double _extrusionMultiplierP;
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
                // The helper returns true when the normalized value matches the stored one, and
                // then nothing is stored or raised. For example, stored 1.0 and incoming 1.00005
                // differ by less than 0.0001, so the assignment is skipped.
                if (IsValidExtrusionMultiplierP(value, out double extrusionMultiplierP)) return;
                TrueExtrusionMultiplierP = extrusionMultiplierP;
                RaisePropertyChanged(nameof(ExtrusionMultiplierP));
            }
        }

        /// <summary>
        /// Null becomes the default, and a value below the minimum or above the maximum also
        /// becomes the default rather than the nearest bound. The normalized result is written to y
        /// even when the method returns true.
        /// </summary>
        private bool IsValidExtrusionMultiplierP(double? x, out double y)
        {
            y = x ?? SSkirt.Default.ExtrusionMultiplierP;

            if (y < SSkirt.Default.ExtrusionMultiplierPMin) y = SSkirt.Default.ExtrusionMultiplierP;
            if (y > SSkirt.Default.ExtrusionMultiplierPMax) y = SSkirt.Default.ExtrusionMultiplierP;

            return Math.Abs(TrueExtrusionMultiplierP - y) < .0001;
        }

        private double _distance;
        [JsonIgnore]
        public double TrueDistance => _distance;

        [JsonProperty]
        public double? Distance
        {
            // The getter never yields null, so a null written through the setter reads back as the
            // default.
            get => _distance;
            set
            {
                if (IsValidDistance(value, out double distance)) return;
                _distance = distance;
                RaisePropertyChanged(nameof(Distance));
            }
        }

        private bool IsValidDistance(double? x, out double y)
        {
            y = x ?? SSkirt.Default.Distance;

            if (y < SSkirt.Default.DistanceMin) y = SSkirt.Default.Distance;
            if (y > SSkirt.Default.DistanceMax) y = SSkirt.Default.Distance;

            return Math.Abs(_distance - y) < .0001;
        }

        private int _loops;
        [JsonIgnore]
        public int TrueLoops => _loops;

        [JsonProperty]
        public int? Loops
        {
            get => _loops;
            set
            {
                if (IsValidLoops(value, out int loops)) return;
                _loops = loops;
                RaisePropertyChanged(nameof(Loops));
            }
        }

        private bool IsValidLoops(int? x, out int y)
        {
            y = x ?? SSkirt.Default.Loops;

            if (y < SSkirt.Default.LoopsMin) y = SSkirt.Default.Loops;
            if (y > SSkirt.Default.LoopsMax) y = SSkirt.Default.Loops;

            // Both sides are ints, so the 0.0001 tolerance amounts to exact equality.
            return Math.Abs(_loops - y) < .0001;
        }

        [ExcludeFromCodeCoverage]
        public SkirtSettingsMemento(ISkirtSettingsMemento iss)
        {
            // Copying through the setters normalizes the source's values again, and a null in the
            // source becomes the default.
            Distance = iss.Distance;
            Loops = iss.Loops;
            ExtrusionMultiplierP = iss.ExtrusionMultiplierP;
        }

        /// <summary>
        /// The fields stay at zero here and do not pass through the range checks.
        /// </summary>
        public SkirtSettingsMemento() { }

        /// <summary>
        /// Json.NET uses this constructor when reading, so deserialized values, including missing
        /// ones that arrive as null, are normalized by the setters.
        /// </summary>
        [ExcludeFromCodeCoverage]
        [JsonConstructor]
        public SkirtSettingsMemento(double? distance, int? loops, double? extrusionMultiplierP)
        {
            Distance = distance;
            Loops = loops;
            ExtrusionMultiplierP = extrusionMultiplierP;
        }

        [ExcludeFromCodeCoverage]
        public void SetDefault()
        {
            // Only properties whose stored value differs from the default raise PropertyChanged.
            Distance = SSkirt.Default.Distance;
            Loops = SSkirt.Default.Loops;
            ExtrusionMultiplierP = SSkirt.Default.ExtrusionMultiplierP;
        }

        // ReSharper disable once EventNeverSubscribedTo.Local
        private PropertyChangedEventHandler _propertyChanged;

        // ReSharper disable once EventNeverSubscribedTo.Global
        // ReSharper disable once UnusedMember.Global
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler use;
                PropertyChangedEventHandler comparand;
                var mimic = _propertyChanged;
                // CompareExchange swaps in the combined delegate only if the field still holds the
                // value that was read. If another thread changed the field, the returned value
                // differs and the loop retries from it.
                do
                {
                    comparand = mimic;
                    use = (PropertyChangedEventHandler)Delegate.Combine(comparand, value);
                    mimic = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, use, comparand);
                } while (mimic != comparand);
            }
            remove
            {
                PropertyChangedEventHandler use;
                PropertyChangedEventHandler comparand;
                var mimic = _propertyChanged;
                do
                {
                    comparand = mimic;
                    // This uses the same retry scheme as add, removing the handler instead of
                    // combining it.
                    use = (PropertyChangedEventHandler)Delegate.Remove(comparand, value);
                    mimic = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, use, comparand);
                } while (mimic != comparand);
            }
        }

        private void RaisePropertyChanged([CallerMemberName] string property = null)
        {
            // Reading the field once into a local stops a concurrent unsubscribe from nulling it
            // between the check and the call.
            var handlerCopy = _propertyChanged;
            handlerCopy?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        protected bool Equals(SkirtSettingsMemento other)
        {
            // Compares the stored values exactly, without the 0.0001 tolerance that the setters
            // use.
            return TrueDistance.Equals(other.TrueDistance) && 
                TrueLoops == other.TrueLoops && 
                TrueExtrusionMultiplierP.Equals(other.TrueExtrusionMultiplierP);
        }

        [ExcludeFromCodeCoverage]
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact runtime type, so an instance of a subclass never equals an
            // instance of this class.
            if (obj.GetType() != GetType()) return false;
            return Equals((SkirtSettingsMemento)obj);
        }
    }
}
