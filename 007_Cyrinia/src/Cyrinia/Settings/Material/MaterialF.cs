/*
 * Copies a material's settings once, from the resolved True values of an IMaterialFMemento, into
 * read-only properties, and offers some millimetre values again as whole micrometres. It also
 * gives the material value equality. Equals(object) filters out null, self and other types before
 * the private overload compares every property. GetHashCode folds the same properties into one
 * number.
 */
using Cyrinia.Settings.Memento;
using System;

namespace Cyrinia.Settings.Material
{
    public sealed class MaterialF : IMaterialF
    {
        public string Name { get; private set; }
        public string FiberType { get; private set; }
        public double FiberDiameter { get; private set; }
        /// <summary>
        /// Computed on each read. The int cast truncates toward zero, so a product of 12.7 gives
        /// 12.
        /// </summary>
        public int FiberDiameterUM => (int)(FiberDiameter * Constants.Standards.MillimeterToMicrometerMultiplicator);
        public int ExtraSpeedF { get; private set; }
        public double ZHopF { get; private set; }
        public int ZHopFUM => (int)(ZHopF * Constants.Standards.MillimeterToMicrometerMultiplicator);
        public double ZHopFPauseAdhesion { get; private set; }
        public double EndPolygonEmptyDistanceMM { get; private set; }
        /// <summary>
        /// Unlike the casts above, Convert.ToInt32 rounds to the nearest integer and sends ties to
        /// the even one. A product of 12.7 gives 13, and 12.5 gives 12.
        /// </summary>
        public int EndPolygonEmptyDistanceUM => Convert.ToInt32(EndPolygonEmptyDistanceMM * Constants.Standards.MillimeterToMicrometerMultiplicator);
        /// <summary>
        /// DoPlasticRetract and FanSpeed have no setter, so only the constructor can assign them.
        /// </summary>
        public bool DoPlasticRetract { get; }
        public int FanSpeed { get; }
        public double LinearDensity { get; private set; }
        public double CostPerSpool { get; private set; }
        public double LengthPerSpool { get; private set; }
        public string Description { get; private set; }
        public int Version { get; private set; }
        public bool IsBelmetoApproved { get; private set; }

        /// <summary>
        /// Takes each numeric and flag value from the memento's True-prefixed member, and Name,
        /// FiberType and Description directly. A null material throws NullReferenceException on the
        /// first access.
        /// </summary>
        public MaterialF(IMaterialFMemento material)
        {
            this.Name = material.Name;
            this.LengthPerSpool = material.TrueLengthPerSpool;
            this.LinearDensity = material.TrueLinearDensity;
            this.FiberType = material.FiberType;
            this.ExtraSpeedF = material.TrueExtraSpeedF;
            this.EndPolygonEmptyDistanceMM = material.TrueEndPolygonEmptyDistanceMM;
            this.DoPlasticRetract = material.TrueDoPlasticRetract;
            this.FanSpeed = material.TrueFanSpeed;
            this.FiberDiameter = material.TrueFiberDiameter;
            this.ZHopF = material.TrueZHopF;
            this.Description = material.Description;
            this.ZHopFPauseAdhesion = material.TrueZHopFPauseAdhesion;
            this.IsBelmetoApproved = material.TrueIsBelmetoApproved;
            this.CostPerSpool = material.TrueCostPerSpool;
            this.Version = material.TrueVersion;
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        private bool Equals(MaterialF x)
        {
            return string.Equals(Name, x.Name)
                && string.Equals(FiberType, x.FiberType)
                && FiberDiameter.Equals(x.FiberDiameter)
                && ExtraSpeedF == x.ExtraSpeedF
                && Math.Abs(ZHopF - x.ZHopF) < 0.0001
                && FanSpeed == x.FanSpeed
                && LinearDensity.Equals(x.LinearDensity)
                && Math.Abs(ZHopF - x.ZHopF) < 0.0001
                && Math.Abs(EndPolygonEmptyDistanceMM - x.EndPolygonEmptyDistanceMM) < 0.0001
                && DoPlasticRetract == x.DoPlasticRetract
                && Math.Abs(ZHopFPauseAdhesion - x.ZHopFPauseAdhesion) < 0.0001
                && CostPerSpool.Equals(x.CostPerSpool)
                && LengthPerSpool.Equals(x.LengthPerSpool)
                && string.Equals(Description, x.Description)
                && Version == x.Version
                && IsBelmetoApproved == x.IsBelmetoApproved;
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Because MaterialF is sealed, the type test only matches MaterialF instances, never a
            // subclass.
            return obj is MaterialF && Equals((MaterialF)obj);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public override int GetHashCode()
        {
            // unchecked lets the repeated multiply-and-xor wrap on overflow instead of throwing in
            // a checked build. Each step multiplies the running value by the odd number 397 and
            // xors in one property. A null string adds 0.
            unchecked
            {
                int hashCode = (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (FiberType != null ? FiberType.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ FiberDiameter.GetHashCode();
                hashCode = (hashCode * 397) ^ ExtraSpeedF;
                hashCode = (hashCode * 397) ^ ZHopF.GetHashCode();
                hashCode = (hashCode * 397) ^ ZHopFPauseAdhesion.GetHashCode();
                hashCode = (hashCode * 397) ^ EndPolygonEmptyDistanceMM.GetHashCode();
                hashCode = (hashCode * 397) ^ DoPlasticRetract.GetHashCode();
                hashCode = (hashCode * 397) ^ FanSpeed.GetHashCode();
                hashCode = (hashCode * 397) ^ LinearDensity.GetHashCode();
                hashCode = (hashCode * 397) ^ CostPerSpool.GetHashCode();
                hashCode = (hashCode * 397) ^ LengthPerSpool.GetHashCode();
                hashCode = (hashCode * 397) ^ (Description != null ? Description.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ Version;
                hashCode = (hashCode * 397) ^ IsBelmetoApproved.GetHashCode();
                return hashCode;
            }
        }
    }
}
