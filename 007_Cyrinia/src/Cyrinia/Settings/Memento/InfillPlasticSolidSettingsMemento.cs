/*
 * Holds solid-infill plastic settings as nullable public properties, each backed by a non-nullable
 * "True" value that is what the getter actually returns. Every setter runs its value through a
 * matching ValidateAndSet method: null or out-of-range input is replaced with the value from
 * SInfillPS.Default. The setter then stores the result and raises PropertyChanged only if it
 * differs from the current stored value. The constructors, SetDefault and JSON deserialization all
 * go through these setters, so stored values always sit within the configured ranges. Equality
 * compares the stored values exactly.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Cyrinia.Settings.ValidValues;
using Newtonsoft.Json;

namespace Cyrinia.Settings.Memento
{
    public class InfillPlasticSolidSettingsMemento : IInfillPlasticSolidSettingsMemento, INotifyPropertyChanged
    {
        /// <summary>
        /// Stored coefficient; the nullable EWCoeff is only the validated entry point to it.
        /// </summary>
        [JsonIgnore]
        public double TrueEWCoeff { get; private set; }

        /// <summary>
        /// Reading never yields null, because the getter returns the stored value. Writing null
        /// means "use the default".
        /// </summary>
        [JsonProperty]
        public double? EWCoeff
        {
            get { return TrueEWCoeff; }
            set
            {
                // A true result means the validated value matches what is stored, so nothing is
                // assigned and no change notification is sent.
                if (ValidateAndSetEWCoeff(value, out var newValue))
                {
                    return;
                }
                TrueEWCoeff = newValue;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Despite the name, this only computes the value to store in y; the caller does the
        /// assignment. Out-of-range input is reset to the default, not clamped to the nearest
        /// bound. If the maximum were 2.0, then 2.5 would become the default rather than 2.0.
        /// </summary>
        private bool ValidateAndSetEWCoeff(double? x, out double y)
        {
            y = x ?? SInfillPS.Default.EWCoeff;
            if (y > SInfillPS.Default.EWCoeffMax)
            {
                y = SInfillPS.Default.EWCoeff;
            }
            else if (y < SInfillPS.Default.EWCoeffMin)
            {
                y = SInfillPS.Default.EWCoeff;
            }
            // Returns true when the difference is under 0.0001. For example, with 0.45 stored,
            // assigning 0.45005 counts as unchanged and is ignored.
            return Math.Abs(TrueEWCoeff - y) < .0001;
        }

        /// <summary>
        /// Backing value for ExtrusionMultiplierP, read and written the same way as the other
        /// stored values.
        /// </summary>
        public double TrueExtrusionMultiplierP { get; private set; }

        [JsonProperty]
        public double? ExtrusionMultiplierP
        {
            get { return TrueExtrusionMultiplierP; }
            set
            {
                if (ValidateAndSetExtrusionMultiplierP(value, out var newValue))
                {
                    return;
                }
                TrueExtrusionMultiplierP = newValue;
                OnPropertyChanged();
            }
        }

        private bool ValidateAndSetExtrusionMultiplierP(double? x, out double y)
        {
            y = x ?? SInfillPS.Default.ExtrusionMultiplierP;
            if (y > SInfillPS.Default.ExtrusionMultiplierPMax)
            {
                y = SInfillPS.Default.ExtrusionMultiplierP;
            }
            else if (y < SInfillPS.Default.ExtrusionMultiplierPMin)
            {
                y = SInfillPS.Default.ExtrusionMultiplierP;
            }
            // Uses the same 0.0001 tolerance as EWCoeff to decide whether anything changed.
            return Math.Abs(TrueExtrusionMultiplierP - y) < .0001;
        }

        [JsonIgnore]
        public int TrueSpeed { get; private set; }

        [JsonProperty]
        public int? Speed
        {
            get { return TrueSpeed; }
            set
            {
                if (ValidateAndSetSpeed(value, out var newValue))
                {
                    return;
                }
                TrueSpeed = newValue;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Integers need no tolerance, so the unchanged check is exact. With 40 stored, assigning
        /// 40 does nothing, while assigning null stores the default speed.
        /// </summary>
        private bool ValidateAndSetSpeed(int? x, out int y)
        {
            y = x ?? SInfillPS.Default.Speed;
            if (y > SInfillPS.Default.SpeedMax)
            {
                y = SInfillPS.Default.Speed;
            }
            else if (y < SInfillPS.Default.SpeedMin)
            {
                y = SInfillPS.Default.Speed;
            }
            return TrueSpeed == y;
        }

        [JsonIgnore]
        public double TrueExtendIntoPerimeter { get; private set; }

        [JsonProperty]
        public double? ExtendIntoPerimeter
        {
            get { return TrueExtendIntoPerimeter; }
            set
            {
                if (ValidateAndSetExtendIntoPerimeter(value, out var newValue))
                {
                    return;
                }
                TrueExtendIntoPerimeter = newValue;
                OnPropertyChanged();
            }
        }

        private bool ValidateAndSetExtendIntoPerimeter(double? x, out double y)
        {
            y = x ?? SInfillPS.Default.ExtendIntoPerimeter;
            if (y > SInfillPS.Default.ExtendIntoPerimeterMax)
            {
                y = SInfillPS.Default.ExtendIntoPerimeter;
            }
            else if (y < SInfillPS.Default.ExtendIntoPerimeterMin)
            {
                y = SInfillPS.Default.ExtendIntoPerimeter;
            }
            // Same 0.0001 tolerance as the other length-like values.
            return Math.Abs(TrueExtendIntoPerimeter - y) < .0001;
        }

        [JsonIgnore]
        public double TrueStartingAngle { get; private set; }

        [JsonProperty]
        public double? StartingAngle
        {
            get { return TrueStartingAngle; }
            set
            {
                if (ValidateAndSetStartingAngle(value, out var newValue))
                {
                    return;
                }
                TrueStartingAngle = newValue;
                OnPropertyChanged();
            }
        }

        private bool ValidateAndSetStartingAngle(double? x, out double y)
        {
            y = x ?? SInfillPS.Default.StartingAngle;
            if (y > SInfillPS.Default.StartingAngleMax)
            {
                y = SInfillPS.Default.StartingAngle;
            }
            else if (y < SInfillPS.Default.StartingAngleMin)
            {
                y = SInfillPS.Default.StartingAngle;
            }
            // Angles use a coarser 0.001 tolerance, so a change smaller than a thousandth of a
            // unit is treated as no change.
            return Math.Abs(TrueStartingAngle - y) < 0.001;
        }

        [JsonIgnore]
        public double TrueAngleStep { get; private set; }

        [JsonProperty]
        public double? AngleStep
        {
            get { return TrueAngleStep; }
            set
            {
                if (ValidateAndSetAngleStep(value, out var newValue))
                {
                    return;
                }
                TrueAngleStep = newValue;
                OnPropertyChanged();
            }
        }

        private bool ValidateAndSetAngleStep(double? x, out double y)
        {
            y = x ?? SInfillPS.Default.AngleStep;
            if (y > SInfillPS.Default.AngleStepMax)
            {
                y = SInfillPS.Default.AngleStep;
            }
            else if (y < SInfillPS.Default.AngleStepMin)
            {
                y = SInfillPS.Default.AngleStep;
            }
            // Same 0.001 tolerance as StartingAngle.
            return Math.Abs(TrueAngleStep - y) < .001;
        }

        [JsonIgnore]
        public bool TrueDoThinSolidOnEdges { get; private set; }

        [JsonProperty]
        public bool? DoThinSolidOnEdges
        {
            get { return TrueDoThinSolidOnEdges; }
            set
            {
                if (ValidateAndSetDoThinSolidOnWallEdges(value, out var newValue))
                {
                    return;
                }
                TrueDoThinSolidOnEdges = newValue;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A boolean has no range to check, so only null is replaced, by the default flag.
        /// </summary>
        private bool ValidateAndSetDoThinSolidOnWallEdges(bool? x, out bool y)
        {
            y = x ?? SInfillPS.Default.DoThinSolidOnEdges;
            return TrueDoThinSolidOnEdges == y;
        }

        /// <summary>
        /// Stored values start at 0 and false here rather than at the defaults. Call SetDefault or
        /// assign properties to get validated values.
        /// </summary>
        public InfillPlasticSolidSettingsMemento() { }

        /// <summary>
        /// Copies through the validating setters, so null or out-of-range values in the source
        /// become defaults in the copy. No PropertyChanged handler can be attached yet, so no
        /// events fire.
        /// </summary>
        public InfillPlasticSolidSettingsMemento(IInfillPlasticSolidSettingsMemento memento)
        {
            EWCoeff = memento.EWCoeff;
            ExtrusionMultiplierP = memento.ExtrusionMultiplierP;
            Speed = memento.Speed;
            DoThinSolidOnEdges = memento.DoThinSolidOnEdges;
            ExtendIntoPerimeter = memento.ExtendIntoPerimeter;
            StartingAngle = memento.StartingAngle;
            AngleStep = memento.AngleStep;
        }

        /// <summary>
        /// Used when deserializing JSON. A value missing from the JSON arrives as null and is
        /// stored as its default through the setters.
        /// </summary>
        [ExcludeFromCodeCoverage]
        [JsonConstructor]
        public InfillPlasticSolidSettingsMemento(double? ewCoeff, double? extendxtrusionMultiplierP, int? speed, double? extendIntoPerimeter,
            double? startingAngle, double? angleStep, bool? doThinSolidOnEdges)
        {
            EWCoeff = ewCoeff;
            ExtrusionMultiplierP = extendxtrusionMultiplierP;
            Speed = speed;
            ExtendIntoPerimeter = extendIntoPerimeter;
            StartingAngle = startingAngle;
            AngleStep = angleStep;
            DoThinSolidOnEdges = doThinSolidOnEdges;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling setter's property name. A call from the Speed
        /// setter reports "Speed".
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Assigns each default through its setter. Properties already at their default raise no
        /// event; the others each raise one.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void SetDefault()
        {
            EWCoeff = SInfillPS.Default.EWCoeff;
            ExtendIntoPerimeter = SInfillPS.Default.ExtendIntoPerimeter;
            DoThinSolidOnEdges = SInfillPS.Default.DoThinSolidOnEdges;
            AngleStep = SInfillPS.Default.AngleStep;
            StartingAngle = SInfillPS.Default.StartingAngle;
            ExtrusionMultiplierP = SInfillPS.Default.ExtrusionMultiplierP;
            Speed = SInfillPS.Default.Speed;
        }

        /// <summary>
        /// Compares stored values with exact Equals, not the setter tolerances. Two instances that
        /// differ by 0.00005 in EWCoeff are unequal, even though assigning one value over the other
        /// would be ignored.
        /// </summary>
        [ExcludeFromCodeCoverage]
        protected bool Equals(InfillPlasticSolidSettingsMemento other)
        {
            return TrueEWCoeff.Equals(other.TrueEWCoeff) && TrueExtendIntoPerimeter.Equals(other.TrueExtendIntoPerimeter) && TrueSpeed == other.TrueSpeed && TrueStartingAngle.Equals(other.TrueStartingAngle)
                   && TrueAngleStep.Equals(other.TrueAngleStep) && TrueDoThinSolidOnEdges == other.TrueDoThinSolidOnEdges && TrueExtrusionMultiplierP.Equals(other.TrueExtrusionMultiplierP);
        }

        [ExcludeFromCodeCoverage]
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if ((object)this == obj)
            {
                return true;
            }
            // Requires identical runtime types, so an instance of a derived class never equals a
            // base instance with the same values.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }
            return Equals((InfillPlasticSolidSettingsMemento)obj);
        }
    }
}
