/*
 * Holds one extruder's settings as a JSON-serializable snapshot that checks every incoming value
 * and reports changes. Each setting lives in a private non-nullable field. A nullable public
 * property is what Newtonsoft.Json reads and writes, and its setter passes the value to a matching
 * IsUnchanged helper. That helper swaps null or out-of-range input for the default from
 * SExtruderPF.Default. The field is written and PropertyChanged raised only when the resolved
 * value differs from the stored one, and the constructors and SetDefault all assign through these
 * setters, so each entry path gets the same handling.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Cyrinia.Settings.ValidValues;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Cyrinia.Settings.Memento
{
    /// <summary>
    /// Implements several memento interfaces, but the ISettingsMemento members that compare or copy
    /// across mementos throw NotSupportedException instead of acting.
    /// </summary>
    public class ExtruderPFMemento : IExtruderPFMemento, INotifyPropertyChanged, IExtruderMemento, ISettingsMemento, INotifyPropertyChanging
    {
        /// <summary>
        /// Tolerance for treating two numbers as equal, used by the IsUnchanged helpers and by the
        /// typed Equals. For example, a stored offset of 1.0 and a new value of 1.00005 differ by
        /// 0.00005, which is under 0.0001, so the setter keeps 1.0 and raises no event.
        /// </summary>
        private const double WIGGLE_ROOM = 0.0001;

        /// <summary>
        /// Starts at 0 until a setter writes it, since the parameterless constructor assigns
        /// nothing.
        /// </summary>
        private int trueExtruderIndex;

        /// <summary>
        /// The resolved, non-nullable index for code that reads settings; excluded from JSON so
        /// that only ExtruderIndex is written.
        /// </summary>
        [JsonIgnore]
        public int TrueExtruderIndex { get => trueExtruderIndex; private set => trueExtruderIndex = value; }

        /// <summary>
        /// Serialized form of the index. The getter lifts the stored int and so never yields null,
        /// which means JSON output always holds a number even when the input held null.
        /// </summary>
        [JsonProperty]
        public int? ExtruderIndex
        {
            get => TrueExtruderIndex;
            set
            {
                // Returning here when the resolved value matches the stored one means repeated
                // assignments neither write nor notify.
                if (IsUnchangedExtruderIndex(value, out var newValue))
                    return;

                TrueExtruderIndex = newValue;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Resolves the value to store and reports whether it matches the current one. Null maps to
        /// the default index. A value below ExtruderIndexMin or above ExtruderIndexMax is not
        /// clamped to the nearest bound but also replaced by the default: if the range were 0 to 3,
        /// input 7 would become the default, not 3.
        /// </summary>
        private bool IsUnchangedExtruderIndex(int? newValue, out int result)
        {
            result = newValue ?? SExtruderPF.Default.ExtruderIndex;

            if (result < SExtruderPF.Default.ExtruderIndexMin)
            {
                result = SExtruderPF.Default.ExtruderIndex;
            }
            else if (result > SExtruderPF.Default.ExtruderIndexMax)
            {
                result = SExtruderPF.Default.ExtruderIndex;
            }

            // Both operands are ints here, so the tolerance test amounts to exact equality.
            return (Math.Abs(TrueExtruderIndex - result) < WIGGLE_ROOM);

        }

        private double trueOffsetX;

        [JsonIgnore]
        public double TrueOffsetX { get => trueOffsetX; private set => trueOffsetX = value; }

        [JsonProperty]
        public double? OffsetX
        {
            get => TrueOffsetX;
            set
            {
                if (IsUnchangedOffsetX(value, out var newValue))
                    return;

                TrueOffsetX = newValue;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Same resolution as for the index, using the OffsetX default and bounds. The comparison
        /// with the stored double uses WIGGLE_ROOM, so a change smaller than 0.0001 is dropped and
        /// the old value stays.
        /// </summary>
        private bool IsUnchangedOffsetX(double? newValue, out double result)
        {
            result = newValue ?? SExtruderPF.Default.OffsetX;

            if (result < SExtruderPF.Default.OffsetXMin)
            {
                result = SExtruderPF.Default.OffsetX;
            }
            else if (result > SExtruderPF.Default.OffsetXMax)
            {
                result = SExtruderPF.Default.OffsetX;
            }

            return (Math.Abs(TrueOffsetX - result) < WIGGLE_ROOM);

        }

        private double trueOffsetY;

        [JsonIgnore]
        public double TrueOffsetY { get => trueOffsetY; private set => trueOffsetY = value; }

        [JsonProperty]
        public double? OffsetY
        {
            get => TrueOffsetY;
            set
            {
                if (IsUnchangedOffsetY(value, out var newValue))
                    return;

                TrueOffsetY = newValue;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Same null, range and tolerance handling, against the OffsetY default and bounds.
        /// </summary>
        private bool IsUnchangedOffsetY(double? newValue, out double result)
        {
            result = newValue ?? SExtruderPF.Default.OffsetY;

            if (result < SExtruderPF.Default.OffsetYMin)
            {
                result = SExtruderPF.Default.OffsetY;
            }
            else if (result > SExtruderPF.Default.OffsetYMax)
            {
                result = SExtruderPF.Default.OffsetY;
            }

            return (Math.Abs(TrueOffsetY - result) < WIGGLE_ROOM);

        }

        private double trueOffsetZ;

        [JsonIgnore]
        public double TrueOffsetZ { get => trueOffsetZ; private set => trueOffsetZ = value; }

        [JsonProperty]
        public double? OffsetZ
        {
            get => TrueOffsetZ;
            set
            {
                if (IsUnchangedOffsetZ(value, out var newValue))
                    return;

                TrueOffsetZ = newValue;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Same null, range and tolerance handling, against the OffsetZ default and bounds.
        /// </summary>
        private bool IsUnchangedOffsetZ(double? newValue, out double result)
        {
            result = newValue ?? SExtruderPF.Default.OffsetZ;

            if (result < SExtruderPF.Default.OffsetZMin)
            {
                result = SExtruderPF.Default.OffsetZ;
            }
            else if (result > SExtruderPF.Default.OffsetZMax)
            {
                result = SExtruderPF.Default.OffsetZ;
            }

            return (Math.Abs(TrueOffsetZ - result) < WIGGLE_ROOM);

        }

        /// <summary>
        /// Plain auto-property: assignments skip the default-and-range handling and raise no
        /// PropertyChanged, and neither the constructors nor SetDefault assign it.
        /// </summary>
        [JsonProperty]
        public double NozzleCDiameter { get; set; }

        private double trueCutDistance;

        [JsonIgnore]
        public double TrueCutDistance { get => trueCutDistance; private set => trueCutDistance = value; }

        [JsonProperty]
        public double? CutDistance
        {
            get => TrueCutDistance;
            set
            {
                if (IsUnchangedCutDistance(value, out var newValue))
                    return;

                TrueCutDistance = newValue;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Out-of-range cut distances fall back to the default rather than the nearest bound, just
        /// like the other numeric settings.
        /// </summary>
        private bool IsUnchangedCutDistance(double? newValue, out double result)
        {
            result = newValue ?? SExtruderPF.Default.CutDistance;

            if (result < SExtruderPF.Default.CutDistanceMin)
            {
                result = SExtruderPF.Default.CutDistance;
            }
            else if (result > SExtruderPF.Default.CutDistanceMax)
            {
                result = SExtruderPF.Default.CutDistance;
            }

            return (Math.Abs(TrueCutDistance - result) < WIGGLE_ROOM);

        }

        private double trueExtraLengthF;

        [JsonIgnore]
        public double TrueExtraLengthF { get => trueExtraLengthF; private set => trueExtraLengthF = value; }

        [JsonProperty]
        public double? ExtraLengthF
        {
            get => TrueExtraLengthF;
            set
            {
                if (IsUnchangedExtraLengthF(value, out var newValue))
                    return;

                TrueExtraLengthF = newValue;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Same null, range and tolerance handling, against the ExtraLengthF default and bounds.
        /// </summary>
        private bool IsUnchangedExtraLengthF(double? newValue, out double result)
        {
            result = newValue ?? SExtruderPF.Default.ExtraLengthF;

            if (result < SExtruderPF.Default.ExtraLengthFMin)
            {
                result = SExtruderPF.Default.ExtraLengthF;
            }
            else if (result > SExtruderPF.Default.ExtraLengthFMax)
            {
                result = SExtruderPF.Default.ExtraLengthF;
            }

            return (Math.Abs(TrueExtraLengthF - result) < WIGGLE_ROOM);

        }

        private double trueHeatupSpeed;

        /// <summary>
        /// Read-only; HeatupSpeed reads and writes the backing field directly instead of through a
        /// private setter.
        /// </summary>
        [JsonIgnore]
        public double TrueHeatupSpeed => trueHeatupSpeed;

        [JsonProperty]
        public double? HeatupSpeed
        {
            get => trueHeatupSpeed;
            set
            {
                if (IsUnchangedHeatupSpeed(value, out var newValue))
                    return;

                trueHeatupSpeed = newValue;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Same null, range and tolerance handling, against the HeatupSpeed default and bounds.
        /// </summary>
        private bool IsUnchangedHeatupSpeed(double? newValue, out double result)
        {
            result = newValue ?? SExtruderPF.Default.HeatupSpeed;

            if (result < SExtruderPF.Default.HeatupSpeedMin)
            {
                result = SExtruderPF.Default.HeatupSpeed;
            }
            else if (result > SExtruderPF.Default.HeatupSpeedMax)
            {
                result = SExtruderPF.Default.HeatupSpeed;
            }

            return Math.Abs(trueHeatupSpeed - result) < WIGGLE_ROOM;

        }

        /// <summary>
        /// Returns the current cut distance under another name. It has no storage of its own, so it
        /// follows CutDistance, and no PropertyChanged is raised under this name.
        /// </summary>
        [JsonIgnore]
        public double FiberDelay => TrueCutDistance;

        private bool trueHasFan;

        [JsonIgnore]
        public bool TrueHasFan
        {
            get => trueHasFan;
            private set => trueHasFan = value;
        }

        /// <summary>
        /// No range applies to a bool, so null is the only input replaced by the default.
        /// </summary>
        [JsonProperty]
        public bool? HasFan
        {
            get => TrueHasFan;
            set
            {
                // The early return compares the raw input with the stored flag. A null input is
                // never equal to it, so null always reaches the assignment and raises
                // PropertyChanged.
                if (TrueHasFan == value)
                    return;

                TrueHasFan = value ?? SExtruderPF.Default.HasFan;

                OnPropertyChanged();
            }
        }

        private int trueFanIndex;

        [JsonIgnore]
        public int TrueFanIndex { get => trueFanIndex; private set => trueFanIndex = value; }

        [JsonProperty]
        public int? FanIndex
        {
            get => TrueFanIndex;
            set
            {
                if (IsUnchangedFanIndex(value, out var newValue))
                    return;

                TrueFanIndex = newValue;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Same null, range and equality handling, against the FanIndex default and bounds; both
        /// sides are ints, so the tolerance test is exact equality.
        /// </summary>
        private bool IsUnchangedFanIndex(int? newValue, out int result)
        {
            result = newValue ?? SExtruderPF.Default.FanIndex;

            if (result < SExtruderPF.Default.FanIndexMin)
            {
                result = SExtruderPF.Default.FanIndex;
            }
            else if (result > SExtruderPF.Default.FanIndexMax)
            {
                result = SExtruderPF.Default.FanIndex;
            }

            return (Math.Abs(TrueFanIndex - result) < WIGGLE_ROOM);

        }

        /// <summary>
        /// Unlike the numeric settings, this can still be null before the first assignment.
        /// </summary>
        private string cutCode;

        [JsonProperty]
        public string CutCode
        {
            get => cutCode;
            set
            {
                if (IsUnchangedCutCode(value, out var newValue))
                    return;

                cutCode = newValue;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Null or empty input becomes the default cut code. Every two-character backslash-n
        /// sequence is then replaced with Environment.NewLine, so text written on one line as
        /// M5\nG4 is stored as two lines. The replacement also applies to the default text.
        /// </summary>
        private bool IsUnchangedCutCode(string newValue, out string result)
        {
            result = newValue;
            if (result == null || result.Equals(string.Empty))
            {
                result = SExtruderPF.Default.CutCode;
            }

            result = result.Replace(@"\n", Environment.NewLine);
            // Ordinal, case-sensitive comparison with the stored text; while the stored value is
            // still null it compares unequal, so the first assignment always proceeds.
            return result.Equals(cutCode);
        }

        private double trueNozzleContactRadius;

        [JsonIgnore]
        public double TrueNozzleContactRadius { get => trueNozzleContactRadius; private set => trueNozzleContactRadius = value; }

        [JsonProperty]
        public double? NozzleContactRadius
        {
            get => TrueNozzleContactRadius;
            set
            {
                if (IsUnchangedNozzleContactRadius(value, out var newValue))
                    return;

                TrueNozzleContactRadius = newValue;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Same null, range and tolerance handling, against the NozzleContactRadius default and
        /// bounds.
        /// </summary>
        private bool IsUnchangedNozzleContactRadius(double? newValue, out double result)
        {
            result = newValue ?? SExtruderPF.Default.NozzleContactRadius;

            if (result < SExtruderPF.Default.NozzleContactRadiusMin)
            {
                result = SExtruderPF.Default.NozzleContactRadius;
            }
            else if (result > SExtruderPF.Default.NozzleContactRadiusMax)
            {
                result = SExtruderPF.Default.NozzleContactRadius;
            }

            return (Math.Abs(TrueNozzleContactRadius - result) < WIGGLE_ROOM);

        }

        private double trueNozzleContactRadiusExtended;

        [JsonIgnore]
        public double TrueNozzleContactRadiusExtended { get => trueNozzleContactRadiusExtended; private set => trueNozzleContactRadiusExtended = value; }

        [JsonProperty]
        public double? NozzleContactRadiusExtended
        {
            get => TrueNozzleContactRadiusExtended;
            set
            {
                if (IsUnchangedNozzleContactRadiusExtended(value, out var newValue))
                    return;

                TrueNozzleContactRadiusExtended = newValue;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Same null, range and tolerance handling, against the default and bounds for the extended
        /// contact radius.
        /// </summary>
        private bool IsUnchangedNozzleContactRadiusExtended(double? newValue, out double result)
        {
            result = newValue ?? SExtruderPF.Default.NozzleContactRadiusExtended;

            if (result < SExtruderPF.Default.NozzleContactRadiusExtendedMin)
            {
                result = SExtruderPF.Default.NozzleContactRadiusExtended;
            }
            else if (result > SExtruderPF.Default.NozzleContactRadiusExtendedMax)
            {
                result = SExtruderPF.Default.NozzleContactRadiusExtended;
            }

            return (Math.Abs(TrueNozzleContactRadiusExtended - result) < WIGGLE_ROOM);

        }

        /// <summary>
        /// Leaves every field at its type default (0, false or null) without consulting
        /// SExtruderPF.Default; SetDefault loads the defaults.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public ExtruderPFMemento()
        {
        }

        /// <summary>
        /// Copies through the public setters, so values from the source are checked again and any
        /// out-of-range ones become defaults. No listener can be attached yet, so the
        /// PropertyChanged calls reach nobody.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public ExtruderPFMemento(IExtruderPFMemento memento)
        {
            ExtruderIndex = memento.ExtruderIndex;
            OffsetX = memento.OffsetX;
            OffsetY = memento.OffsetY;
            OffsetZ = memento.OffsetZ;
            CutDistance = memento.CutDistance;
            ExtraLengthF = memento.ExtraLengthF;
            HeatupSpeed = memento.HeatupSpeed;
            HasFan = memento.HasFan;
            FanIndex = memento.FanIndex;
            CutCode = memento.CutCode;
            NozzleContactRadius = memento.NozzleContactRadius;
            NozzleContactRadiusExtended = memento.NozzleContactRadiusExtended;
        }

        /// <summary>
        /// Newtonsoft.Json calls this while deserializing, matching parameters to JSON properties
        /// by name and passing null for any that are absent; the setters then turn those nulls into
        /// defaults.
        /// </summary>
        [ExcludeFromCodeCoverage]
        [JsonConstructor]
        public ExtruderPFMemento(
            int? extruderIndex,
            double? offsetX,
            double? offsetY,
            double? offsetZ,
            double? cutDistance,
            double? extraLengthF,
            double? heatupSpeed,
            bool? hasFan,
            int? fanIndex,
            string cutCode,
            double? nozzleContactRadius,
            double? nozzleContactRadiusExtended,
            int? pauseForHeating
        )
        {
            ExtruderIndex = extruderIndex;
            OffsetX = offsetX;
            OffsetY = offsetY;
            OffsetZ = offsetZ;
            CutDistance = cutDistance;
            ExtraLengthF = extraLengthF;
            HeatupSpeed = heatupSpeed;
            HasFan = hasFan;
            FanIndex = fanIndex;
            CutCode = cutCode;
            NozzleContactRadius = nozzleContactRadius;
            NozzleContactRadiusExtended = nozzleContactRadiusExtended;
        }

        /// <summary>
        /// Assigns each default through its setter, so PropertyChanged fires only for the settings
        /// whose current value differs from the default.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void SetDefault()
        {
            ExtruderIndex = SExtruderPF.Default.ExtruderIndex;
            OffsetX = SExtruderPF.Default.OffsetX;
            OffsetY = SExtruderPF.Default.OffsetY;
            OffsetZ = SExtruderPF.Default.OffsetZ;
            CutDistance = SExtruderPF.Default.CutDistance;
            ExtraLengthF = SExtruderPF.Default.ExtraLengthF;
            HeatupSpeed = SExtruderPF.Default.HeatupSpeed;
            HasFan = SExtruderPF.Default.HasFan;
            FanIndex = SExtruderPF.Default.FanIndex;
            CutCode = SExtruderPF.Default.CutCode;
            NozzleContactRadius = SExtruderPF.Default.NozzleContactRadius;
            NozzleContactRadiusExtended = SExtruderPF.Default.NozzleContactRadiusExtended;
        }

        /// <summary>
        /// Offsets, heat-up speed and both contact radii are compared within WIGGLE_ROOM. Index,
        /// cut distance, extra length, fan flag, fan index and cut code must match exactly. Name,
        /// IsBelmetoApproved and NozzleCDiameter take no part in the comparison.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public bool Equals(ExtruderPFMemento other)
        {
            return
            other.ExtruderIndex == ExtruderIndex
            && Math.Abs(TrueOffsetX - other.TrueOffsetX) < WIGGLE_ROOM
            && Math.Abs(TrueHeatupSpeed - other.TrueHeatupSpeed) < WIGGLE_ROOM
            && Math.Abs(TrueOffsetZ - other.TrueOffsetZ) < WIGGLE_ROOM
            && Math.Abs(TrueOffsetY - other.TrueOffsetY) < WIGGLE_ROOM
            && CutDistance.Equals(other.CutDistance)
            && ExtraLengthF.Equals(other.ExtraLengthF)
            && HasFan == other.HasFan
            && FanIndex == other.FanIndex
            && CutCode == other.CutCode
            && Math.Abs(TrueNozzleContactRadius - other.TrueNozzleContactRadius) < WIGGLE_ROOM
            && Math.Abs(TrueNozzleContactRadiusExtended - other.TrueNozzleContactRadiusExtended) < WIGGLE_ROOM;
        }

        /// <summary>
        /// Requires the exact same runtime type before deferring to the typed overload, so an
        /// instance of a derived class never equals an ExtruderPFMemento, even with identical
        /// settings.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;
            return Equals((ExtruderPFMemento)obj);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so a call from the OffsetX setter
        /// reports "OffsetX". Copying the delegate to a local first means a listener removed on
        /// another thread between the null check and the call cannot cause a null invocation.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] String propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Excluded from JSON and from Equals; the constructors do not set it and SetDefault does
        /// not reset it.
        /// </summary>
        [JsonIgnore]
        public string Name { get; set; }

        [JsonIgnore]
        public bool? IsBelmetoApproved { get; set; }

        /// <summary>
        /// Always false, whatever IsBelmetoApproved holds.
        /// </summary>
        [JsonIgnore]
        public bool TrueIsBelmetoApproved => false;

        /// <summary>
        /// Comparison through ISettingsMemento that ignores name, version and approval throws
        /// NotSupportedException for this type; the typed Equals is the comparison it supports.
        /// </summary>
        public bool EqualsWithoutNameVersionApproved(ISettingsMemento other)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Copying from another memento through this interface method likewise throws; the copy
        /// constructor taking an IExtruderPFMemento duplicates settings instead.
        /// </summary>
        public void FillFromAnother(ISettingsMemento other)
        {
            throw new System.NotSupportedException();
        }

        public event PropertyChangingEventHandler PropertyChanging;
    }
}
