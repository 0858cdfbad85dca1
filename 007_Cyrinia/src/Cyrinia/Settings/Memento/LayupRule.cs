/*
 * Holds one set of fiber layup settings as an observable object that Newtonsoft.Json can read and
 * write, where a missing value, or a number outside its bounds, falls back to SLayupRule.Default.
 * Each flag, count, angle and enum setting lives in one private field and is shown twice: a
 * non-nullable True… property that code reads, and a nullable property that JSON uses and that
 * every assignment goes through. That nullable setter turns null into the default, replaces an
 * out-of-range number with the default, returns early when nothing would change, and otherwise
 * stores the value and raises PropertyChanged. The constructors and SetDefault all assign through
 * those setters, so they share the same checks. The angle list stays a slash-separated string and
 * is parsed into integers only when CheckAngles is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Cyrinia.Settings.Entities.Infill;
using Cyrinia.Settings.ValidValues;
using Newtonsoft.Json;

namespace Cyrinia.Settings.Memento
{
    public class LayupRule : ILayupRule, INotifyPropertyChanged
    {
        /// <summary>
        /// The backing fields hold the resolved values. They start at the C# defaults (false, zero,
        /// null, the zero enum value) and change only through the private True… setters or, for
        /// _angleList, through the AngleList setter.
        /// </summary>
        private bool _useLayupRules;
        private bool _generateFiberPerimeters;
        private bool _generateFiberInfill;
        private int _inset0Count;
        private int _insetXPOnlyCount;
        private int _outerPlasticWhenFiberCount;
        private int _innerPlasticWhenFiberCount;
        private int _insetFOuterCount;
        private int _insetFInnerCount;
        private int _infillCPercent;
        private FiberInfillType _fiberInfillType;
        private string _angleList;
        private int _rombicGridFirstRibAngle;
        private int _rombicGridSecondRibAngle;
        private int _rombicGridDensity;
        private int _isogridOrientation;
        private int _isogridDensity;
        private int _anisogridOrientation;
        private int _anisogridAngleBetweenMainRibs;
        private int _anisogridDensity;
        /// <summary>
        /// Non-nullable view used by Equals and by readers. JsonIgnore keeps it out of JSON so each
        /// setting is written once, under its nullable name. The private setter leaves the nullable
        /// property as the only public way to change the value.
        /// </summary>
        [JsonIgnore]
        public bool TrueUseLayupRules
        {
            get
            {
                return _useLayupRules;
            }
            private set
            {
                _useLayupRules = value;
            }
        }

        /// <summary>
        /// The getter never returns null, because it wraps the stored bool. Null is only meaningful
        /// on the way in, where it means "use the default".
        /// </summary>
        [JsonProperty]
        public bool? UseLayupRules
        {
            get
            {
                return TrueUseLayupRules;
            }
            set
            {
                // The two-argument Equals here is the static object.Equals, which boxes both
                // sides. A null value never matches a stored bool, so assigning null always writes
                // the default and raises PropertyChanged, even when the stored value already
                // equals it.
                if (Equals(TrueUseLayupRules, value)) return;
                TrueUseLayupRules = value ?? SLayupRule.Default.UseLayupRules;
                // CallerMemberName fills in "UseLayupRules", so listeners see the nullable
                // property's name rather than TrueUseLayupRules; the same holds for every other
                // setter.
                NotifyPropertyChanged();
            }
        }

        [JsonIgnore]
        public bool TrueGenerateFiberPerimeters
        {
            get
            {
                return _generateFiberPerimeters;
            }
            private set
            {
                _generateFiberPerimeters = value;
            }
        }

        [JsonProperty]
        public bool? GenerateFiberPerimeters
        {
            get
            {
                return TrueGenerateFiberPerimeters;
            }
            set
            {
                // This is a lifted comparison: it is false when value is null. A null therefore
                // falls through, resets to the default and raises the event, as with
                // UseLayupRules.
                if (TrueGenerateFiberPerimeters == value) return;
                TrueGenerateFiberPerimeters = value ?? SLayupRule.Default.GenerateFiberPerimeters;
                NotifyPropertyChanged();
            }
        }

        [JsonIgnore]
        public bool TrueGenerateFiberInfill
        {
            get
            {
                return _generateFiberInfill;
            }
            private set
            {
                _generateFiberInfill = value;
            }
        }

        [JsonProperty]
        public bool? GenerateFiberInfill
        {
            get
            {
                return TrueGenerateFiberInfill;
            }
            set
            {
                // Same rule as GenerateFiberPerimeters: equal non-null values return early, and
                // null always stores the default and notifies.
                if (TrueGenerateFiberInfill == value) return;
                TrueGenerateFiberInfill = value ?? SLayupRule.Default.GenerateFiberInfill;
                NotifyPropertyChanged();
            }
        }

        [JsonIgnore]
        public int TrueInset0Count
        {
            get
            {
                return _inset0Count;
            }
            private set
            {
                _inset0Count = value;
            }
        }

        [JsonProperty]
        public int? Inset0Count
        {
            get
            {
                return TrueInset0Count;
            }
            set
            {
                // The check returns true when the resolved value equals the current one, meaning
                // there is nothing to do. Unlike the bool setters, null is resolved before the
                // comparison, so a null that maps to the stored default raises no event.
                if (CheckInset0Count(value, out var myValue)) return;
                TrueInset0Count = myValue;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Resolves the requested value and reports whether it matches the stored one. Null becomes
        /// the default. A value below the minimum or above the maximum is not clamped to the bound
        /// but replaced by the default. For example, with an illustrative range of 0 to 5 and a
        /// default of 2, 7 becomes 2, so if 2 is already stored the method returns true and the
        /// setter does nothing; 4 stays 4 and returns false unless 4 is stored.
        /// </summary>
        private bool CheckInset0Count(int? value, out int myValue)
        {
            myValue = value ?? SLayupRule.Default.Inset0Count;
            // Both bounds are inclusive: a value equal to the minimum or the maximum is kept as
            // is.
            if (myValue < SLayupRule.Default.Inset0CountMin)
            {
                myValue = SLayupRule.Default.Inset0Count;
                return TrueInset0Count == myValue;
            }

            if (myValue > SLayupRule.Default.Inset0CountMax)
            {
                myValue = SLayupRule.Default.Inset0Count;
                return TrueInset0Count == myValue;
            }

            return TrueInset0Count == myValue;
        }

        [JsonIgnore]
        public int TrueInsetXPOnlyCount
        {
            get
            {
                return _insetXPOnlyCount;
            }
            private set
            {
                _insetXPOnlyCount = value;
            }
        }

        [JsonProperty]
        public int? InsetXPOnlyCount
        {
            get
            {
                return TrueInsetXPOnlyCount;
            }
            set
            {
                // Same check-then-store pattern as Inset0Count, using the InsetXPOnlyCount default
                // and bounds.
                if (CheckInsetXPOnlyCount(value, out var myValue)) return;
                TrueInsetXPOnlyCount = myValue;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Resolves null and out-of-range values to SLayupRule.Default.InsetXPOnlyCount and returns
        /// true when the result already matches the stored count.
        /// </summary>
        private bool CheckInsetXPOnlyCount(int? value, out int myValue)
        {
            myValue = value ?? SLayupRule.Default.InsetXPOnlyCount;
            if (myValue < SLayupRule.Default.InsetXPOnlyCountMin)
            {
                myValue = SLayupRule.Default.InsetXPOnlyCount;
                return TrueInsetXPOnlyCount == myValue;
            }

            if (myValue > SLayupRule.Default.InsetXPOnlyCountMax)
            {
                myValue = SLayupRule.Default.InsetXPOnlyCount;
                return TrueInsetXPOnlyCount == myValue;
            }

            return TrueInsetXPOnlyCount == myValue;
        }

        [JsonIgnore]
        public int TrueOuterPlasticWhenFiberCount
        {
            get
            {
                return _outerPlasticWhenFiberCount;
            }
            private set
            {
                _outerPlasticWhenFiberCount = value;
            }
        }

        [JsonProperty]
        public int? OuterPlasticWhenFiberCount
        {
            get
            {
                return TrueOuterPlasticWhenFiberCount;
            }
            set
            {
                // A true result means the resolved value is already stored, so no event is raised.
                if (CheckOuterPlasticWhenFiberCount(value, out var myValue)) return;
                TrueOuterPlasticWhenFiberCount = myValue;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Same resolve-and-compare rule as CheckInset0Count, using the OuterPlasticWhenFiberCount
        /// default and inclusive bounds.
        /// </summary>
        private bool CheckOuterPlasticWhenFiberCount(int? value, out int myValue)
        {
            myValue = value ?? SLayupRule.Default.OuterPlasticWhenFiberCount;
            if (myValue < SLayupRule.Default.OuterPlasticWhenFiberCountMin)
            {
                myValue = SLayupRule.Default.OuterPlasticWhenFiberCount;
                return TrueOuterPlasticWhenFiberCount == myValue;
            }

            if (myValue > SLayupRule.Default.OuterPlasticWhenFiberCountMax)
            {
                myValue = SLayupRule.Default.OuterPlasticWhenFiberCount;
                return TrueOuterPlasticWhenFiberCount == myValue;
            }

            // Integer subtraction gives a whole number, so its absolute value is below 0.0001 only
            // when the difference is zero. This test therefore acts as plain equality.
            return Math.Abs(TrueOuterPlasticWhenFiberCount - myValue) < 0.0001;
        }

        [JsonIgnore]
        public int TrueInnerPlasticWhenFiberCount
        {
            get
            {
                return _innerPlasticWhenFiberCount;
            }
            private set
            {
                _innerPlasticWhenFiberCount = value;
            }
        }

        [JsonProperty]
        public int? InnerPlasticWhenFiberCount
        {
            get
            {
                return TrueInnerPlasticWhenFiberCount;
            }
            set
            {
                if (CheckInnerPlasticWhenFiberCount(value, out var myValue)) return;
                TrueInnerPlasticWhenFiberCount = myValue;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Same resolve-and-compare rule, using the InnerPlasticWhenFiberCount default and bounds.
        /// Its last comparison is again equivalent to equality, because both operands are ints.
        /// </summary>
        private bool CheckInnerPlasticWhenFiberCount(int? value, out int myValue)
        {
            myValue = value ?? SLayupRule.Default.InnerPlasticWhenFiberCount;
            if (myValue < SLayupRule.Default.InnerPlasticWhenFiberCountMin)
            {
                myValue = SLayupRule.Default.InnerPlasticWhenFiberCount;
                return TrueInnerPlasticWhenFiberCount == myValue;
            }

            if (myValue > SLayupRule.Default.InnerPlasticWhenFiberCountMax)
            {
                myValue = SLayupRule.Default.InnerPlasticWhenFiberCount;
                return TrueInnerPlasticWhenFiberCount == myValue;
            }

            return Math.Abs(TrueInnerPlasticWhenFiberCount - myValue) < 0.0001;
        }

        [JsonIgnore]
        public int TrueInsetFOuterCount
        {
            get
            {
                return _insetFOuterCount;
            }
            private set
            {
                _insetFOuterCount = value;
            }
        }

        [JsonProperty]
        public int? InsetFOuterCount
        {
            get
            {
                return TrueInsetFOuterCount;
            }
            set
            {
                // Same check-then-store pattern as the other counts, using the InsetFOuterCount
                // rules.
                if (CheckInsetFOuterCount(value, out var myValue)) return;
                TrueInsetFOuterCount = myValue;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Null and out-of-range values become SLayupRule.Default.InsetFOuterCount before the
        /// comparison with the stored count.
        /// </summary>
        private bool CheckInsetFOuterCount(int? value, out int myValue)
        {
            myValue = value ?? SLayupRule.Default.InsetFOuterCount;
            if (myValue < SLayupRule.Default.InsetFOuterCountMin)
            {
                myValue = SLayupRule.Default.InsetFOuterCount;
                return TrueInsetFOuterCount == myValue;
            }

            if (myValue > SLayupRule.Default.InsetFOuterCountMax)
            {
                myValue = SLayupRule.Default.InsetFOuterCount;
                return TrueInsetFOuterCount == myValue;
            }

            return TrueInsetFOuterCount == myValue;
        }

        [JsonIgnore]
        public int TrueInsetFInnerCount
        {
            get
            {
                return _insetFInnerCount;
            }
            private set
            {
                _insetFInnerCount = value;
            }
        }

        [JsonProperty]
        public int? InsetFInnerCount
        {
            get
            {
                return TrueInsetFInnerCount;
            }
            set
            {
                if (CheckInsetFInnerCount(value, out var myValue)) return;
                TrueInsetFInnerCount = myValue;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Same resolve-and-compare rule, using the InsetFInnerCount default and inclusive bounds.
        /// </summary>
        private bool CheckInsetFInnerCount(int? value, out int myValue)
        {
            myValue = value ?? SLayupRule.Default.InsetFInnerCount;
            if (myValue < SLayupRule.Default.InsetFInnerCountMin)
            {
                myValue = SLayupRule.Default.InsetFInnerCount;
                return TrueInsetFInnerCount == myValue;
            }

            if (myValue > SLayupRule.Default.InsetFInnerCountMax)
            {
                myValue = SLayupRule.Default.InsetFInnerCount;
                return TrueInsetFInnerCount == myValue;
            }

            return TrueInsetFInnerCount == myValue;
        }

        [JsonIgnore]
        public int TrueInfillCPercent
        {
            get
            {
                return _infillCPercent;
            }
            private set
            {
                _infillCPercent = value;
            }
        }

        [JsonProperty]
        public int? InfillCPercent
        {
            get
            {
                return TrueInfillCPercent;
            }
            set
            {
                if (CheckInfillCPercent(value, out var myValue)) return;
                TrueInfillCPercent = myValue;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Same resolve-and-compare rule, using the InfillCPercent default and its minimum and
        /// maximum. No other scaling or rounding is applied to the percentage.
        /// </summary>
        private bool CheckInfillCPercent(int? value, out int myValue)
        {
            myValue = value ?? SLayupRule.Default.InfillCPercent;
            if (myValue < SLayupRule.Default.InfillCPercentMin)
            {
                myValue = SLayupRule.Default.InfillCPercent;
                return TrueInfillCPercent == myValue;
            }

            if (myValue > SLayupRule.Default.InfillCPercentMax)
            {
                myValue = SLayupRule.Default.InfillCPercent;
                return TrueInfillCPercent == myValue;
            }

            return TrueInfillCPercent == myValue;
        }

        [JsonIgnore]
        public FiberInfillType TrueFiberInfillType
        {
            get
            {
                return _fiberInfillType;
            }
            private set
            {
                _fiberInfillType = value;
            }
        }

        [JsonProperty]
        public FiberInfillType? FiberInfillType
        {
            get
            {
                return TrueFiberInfillType;
            }
            set
            {
                // A lifted enum comparison, which is false for null. A null assignment therefore
                // always stores the default type and notifies, and the value is not checked
                // against any range.
                if (TrueFiberInfillType == value) return;
                TrueFiberInfillType = value ?? SLayupRule.Default.FiberInfillType;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Kept as the raw string, with no True… counterpart. The setter neither parses nor
        /// validates the angles, so an unparseable list is accepted here and is only detected by
        /// CheckAngleList() or GetTrueAngles.
        /// </summary>
        [JsonProperty]
        public string AngleList
        {
            get
            {
                return _angleList;
            }
            set
            {
                if (CheckAngleList(value, out var myValue)) return;
                _angleList = myValue;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Null becomes the default list, and the match uses ordinal string equality against the
        /// stored value. While _angleList is still null, as after the parameterless constructor,
        /// any non-null value compares unequal, so the first assignment always stores and notifies.
        /// </summary>
        private bool CheckAngleList(string value, out string myValue)
        {
            myValue = value ?? SLayupRule.Default.AngleList;
            return myValue.Equals(_angleList);
        }

        [JsonIgnore]
        public int TrueRombicGridFirstRibAngle
        {
            get
            {
                return _rombicGridFirstRibAngle;
            }
            private set
            {
                _rombicGridFirstRibAngle = value;
            }
        }

        [JsonProperty]
        public int? RombicGridFirstRibAngle
        {
            get
            {
                return TrueRombicGridFirstRibAngle;
            }
            set
            {
                // Same check-then-store pattern as the counts, using the RombicGridFirstRibAngle
                // default and bounds.
                if (CheckRombicGridFirstRibAngle(value, out var myValue)) return;
                TrueRombicGridFirstRibAngle = myValue;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// An out-of-range angle is replaced by the default angle, not wrapped or clamped. Both
        /// bounds are inclusive.
        /// </summary>
        private bool CheckRombicGridFirstRibAngle(int? value, out int myValue)
        {
            myValue = value ?? SLayupRule.Default.RombicGridFirstRibAngle;
            if (myValue < SLayupRule.Default.RombicGridFirstRibAngleMin)
            {
                myValue = SLayupRule.Default.RombicGridFirstRibAngle;
                return TrueRombicGridFirstRibAngle == myValue;
            }

            if (myValue > SLayupRule.Default.RombicGridFirstRibAngleMax)
            {
                myValue = SLayupRule.Default.RombicGridFirstRibAngle;
                return TrueRombicGridFirstRibAngle == myValue;
            }

            return TrueRombicGridFirstRibAngle == myValue;
        }

        [JsonIgnore]
        public int TrueRombicGridSecondRibAngle
        {
            get
            {
                return _rombicGridSecondRibAngle;
            }
            private set
            {
                _rombicGridSecondRibAngle = value;
            }
        }

        [JsonProperty]
        public int? RombicGridSecondRibAngle
        {
            get
            {
                return TrueRombicGridSecondRibAngle;
            }
            set
            {
                if (CheckRombicGridSecondRibAngle(value, out var myValue)) return;
                TrueRombicGridSecondRibAngle = myValue;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Same resolve-and-compare rule for the second rib angle. The operand order in the final
        /// comparison makes no difference.
        /// </summary>
        private bool CheckRombicGridSecondRibAngle(int? value, out int myValue)
        {
            myValue = value ?? SLayupRule.Default.RombicGridSecondRibAngle;
            if (myValue < SLayupRule.Default.RombicGridSecondRibAngleMin)
            {
                myValue = SLayupRule.Default.RombicGridSecondRibAngle;
                return TrueRombicGridSecondRibAngle == myValue;
            }

            if (myValue > SLayupRule.Default.RombicGridSecondRibAngleMax)
            {
                myValue = SLayupRule.Default.RombicGridSecondRibAngle;
                return TrueRombicGridSecondRibAngle == myValue;
            }

            return myValue == TrueRombicGridSecondRibAngle;
        }

        [JsonIgnore]
        public int TrueRombicGridDensity
        {
            get
            {
                return _rombicGridDensity;
            }
            private set
            {
                _rombicGridDensity = value;
            }
        }

        [JsonProperty]
        public int? RombicGridDensity
        {
            get
            {
                return TrueRombicGridDensity;
            }
            set
            {
                if (CheckRombicGridDensity(value, out var myValue)) return;
                TrueRombicGridDensity = myValue;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Same resolve-and-compare rule, using the RombicGridDensity default and bounds. The final
        /// Abs test is equivalent to integer equality.
        /// </summary>
        private bool CheckRombicGridDensity(int? value, out int myValue)
        {
            myValue = value ?? SLayupRule.Default.RombicGridDensity;
            if (myValue < SLayupRule.Default.RombicGridDensityMin)
            {
                myValue = SLayupRule.Default.RombicGridDensity;
                return TrueRombicGridDensity == myValue;
            }

            if (myValue > SLayupRule.Default.RombicGridDensityMax)
            {
                myValue = SLayupRule.Default.RombicGridDensity;
                return TrueRombicGridDensity == myValue;
            }

            return Math.Abs(TrueRombicGridDensity - myValue) < 0.0001;
        }

        [JsonIgnore]
        public int TrueIsogridOrientation
        {
            get
            {
                return _isogridOrientation;
            }
            private set
            {
                _isogridOrientation = value;
            }
        }

        [JsonProperty]
        public int? IsogridOrientation
        {
            get
            {
                return TrueIsogridOrientation;
            }
            set
            {
                if (CheckIsogridOrientation(value, out var myValue)) return;
                TrueIsogridOrientation = myValue;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Same resolve-and-compare rule, using the IsogridOrientation default and inclusive
        /// bounds.
        /// </summary>
        private bool CheckIsogridOrientation(int? value, out int myValue)
        {
            myValue = value ?? SLayupRule.Default.IsogridOrientation;
            if (myValue < SLayupRule.Default.IsogridOrientationMin)
            {
                myValue = SLayupRule.Default.IsogridOrientation;
                return myValue == TrueIsogridOrientation;
            }

            if (myValue > SLayupRule.Default.IsogridOrientationMax)
            {
                myValue = SLayupRule.Default.IsogridOrientation;
                return myValue == TrueIsogridOrientation;
            }

            return myValue == TrueIsogridOrientation;
        }

        [JsonIgnore]
        public int TrueIsogridDensity
        {
            get
            {
                return _isogridDensity;
            }
            private set
            {
                _isogridDensity = value;
            }
        }

        [JsonProperty]
        public int? IsogridDensity
        {
            get
            {
                return TrueIsogridDensity;
            }
            set
            {
                if (CheckIsogridDensity(value, out var myValue)) return;
                TrueIsogridDensity = myValue;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Same resolve-and-compare rule, using the IsogridDensity default and inclusive bounds.
        /// </summary>
        private bool CheckIsogridDensity(int? value, out int myValue)
        {
            myValue = value ?? SLayupRule.Default.IsogridDensity;
            if (myValue < SLayupRule.Default.IsogridDensityMin)
            {
                myValue = SLayupRule.Default.IsogridDensity;
                return myValue == TrueIsogridDensity;
            }

            if (myValue > SLayupRule.Default.IsogridDensityMax)
            {
                myValue = SLayupRule.Default.IsogridDensity;
                return myValue == TrueIsogridDensity;
            }

            return myValue == TrueIsogridDensity;
        }

        [JsonIgnore]
        public int TrueAnisogridOrientation
        {
            get
            {
                return _anisogridOrientation;
            }
            private set
            {
                _anisogridOrientation = value;
            }
        }

        [JsonProperty]
        public int? AnisogridOrientation
        {
            get
            {
                return TrueAnisogridOrientation;
            }
            set
            {
                if (CheckAnisogridOrientation(value, out var myValue)) return;
                TrueAnisogridOrientation = myValue;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Same resolve-and-compare rule, using the AnisogridOrientation default and inclusive
        /// bounds.
        /// </summary>
        private bool CheckAnisogridOrientation(int? value, out int myValue)
        {
            myValue = value ?? SLayupRule.Default.AnisogridOrientation;
            if (myValue < SLayupRule.Default.AnisogridOrientationMin)
            {
                myValue = SLayupRule.Default.AnisogridOrientation;
                return myValue == TrueAnisogridOrientation;
            }

            if (myValue > SLayupRule.Default.AnisogridOrientationMax)
            {
                myValue = SLayupRule.Default.AnisogridOrientation;
                return myValue == TrueAnisogridOrientation;
            }

            return myValue == TrueAnisogridOrientation;
        }

        [JsonIgnore]
        public int TrueAnisogridAngleBetweenMainRibs
        {
            get
            {
                return _anisogridAngleBetweenMainRibs;
            }
            private set
            {
                _anisogridAngleBetweenMainRibs = value;
            }
        }

        [JsonProperty]
        public int? AnisogridAngleBetweenMainRibs
        {
            get
            {
                return TrueAnisogridAngleBetweenMainRibs;
            }
            set
            {
                if (CheckAnisogridAngleBetweenMainRibs(value, out var myValue)) return;
                TrueAnisogridAngleBetweenMainRibs = myValue;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Same resolve-and-compare rule, using the AnisogridAngleBetweenMainRibs default and
        /// inclusive bounds.
        /// </summary>
        private bool CheckAnisogridAngleBetweenMainRibs(int? value, out int myValue)
        {
            myValue = value ?? SLayupRule.Default.AnisogridAngleBetweenMainRibs;
            if (myValue < SLayupRule.Default.AnisogridAngleBetweenMainRibsMin)
            {
                myValue = SLayupRule.Default.AnisogridAngleBetweenMainRibs;
                return myValue == TrueAnisogridAngleBetweenMainRibs;
            }

            if (myValue > SLayupRule.Default.AnisogridAngleBetweenMainRibsMax)
            {
                myValue = SLayupRule.Default.AnisogridAngleBetweenMainRibs;
                return myValue == TrueAnisogridAngleBetweenMainRibs;
            }

            return myValue == TrueAnisogridAngleBetweenMainRibs;
        }

        [JsonIgnore]
        public int TrueAnisogridDensity
        {
            get
            {
                return _anisogridDensity;
            }
            private set
            {
                _anisogridDensity = value;
            }
        }

        [JsonProperty]
        public int? AnisogridDensity
        {
            get
            {
                return TrueAnisogridDensity;
            }
            set
            {
                if (CheckAnisogridDensity(value, out var myValue)) return;
                TrueAnisogridDensity = myValue;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Same resolve-and-compare rule, using the AnisogridDensity default and inclusive bounds.
        /// </summary>
        private bool CheckAnisogridDensity(int? value, out int myValue)
        {
            myValue = value ?? SLayupRule.Default.AnisogridDensity;
            if (myValue < SLayupRule.Default.AnisogridDensityMin)
            {
                myValue = SLayupRule.Default.AnisogridDensity;
                return myValue == TrueAnisogridDensity;
            }

            if (myValue > SLayupRule.Default.AnisogridDensityMax)
            {
                myValue = SLayupRule.Default.AnisogridDensity;
                return myValue == TrueAnisogridDensity;
            }

            return myValue == TrueAnisogridDensity;
        }

        /// <summary>
        /// Leaves every field at its C# default rather than the SLayupRule defaults, so AngleList
        /// is null and every count is zero until SetDefault or the individual setters are called.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public LayupRule()
        {
        }

        /// <summary>
        /// Copies another instance through the public nullable setters, so each value is checked
        /// again: nulls and out-of-range numbers in the source become defaults here.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public LayupRule(ILayupRule memento)
        {
            // No setter reads another setting, so the order of these assignments does not change
            // the result. Nothing can have subscribed to PropertyChanged yet, so these
            // notifications reach no one.
            UseLayupRules = memento.UseLayupRules;
            FiberInfillType = memento.FiberInfillType;
            RombicGridSecondRibAngle = memento.RombicGridSecondRibAngle;
            GenerateFiberPerimeters = memento.GenerateFiberPerimeters;
            RombicGridFirstRibAngle = memento.RombicGridFirstRibAngle;
            AnisogridAngleBetweenMainRibs = memento.AnisogridAngleBetweenMainRibs;
            InsetFInnerCount = memento.InsetFInnerCount;
            InfillCPercent = memento.InfillCPercent;
            OuterPlasticWhenFiberCount = memento.OuterPlasticWhenFiberCount;
            Inset0Count = memento.Inset0Count;
            InsetXPOnlyCount = memento.InsetXPOnlyCount;
            AnisogridOrientation = memento.AnisogridOrientation;
            GenerateFiberInfill = memento.GenerateFiberInfill;
            RombicGridDensity = memento.RombicGridDensity;
            AngleList = memento.AngleList;
            InnerPlasticWhenFiberCount = memento.InnerPlasticWhenFiberCount;
            InsetFOuterCount = memento.InsetFOuterCount;
            IsogridDensity = memento.IsogridDensity;
            AnisogridDensity = memento.AnisogridDensity;
            IsogridOrientation = memento.IsogridOrientation;
        }

        /// <summary>
        /// Newtonsoft.Json calls this constructor and matches its parameters to JSON properties by
        /// name. A setting missing from the JSON arrives as null and resolves to its default, and a
        /// stored number outside its bounds is also replaced by the default on load.
        /// </summary>
        [ExcludeFromCodeCoverage]
        [JsonConstructor]
        public LayupRule(bool? generateFiberPerimeters, bool? generateFiberInfill, int? inset0Count,
            int? insetXPOnlyCount, int? outerPlasticWhenFiberCount, int? innerPlasticWhenFiberCount, int? insetFOuterCount,
            int? insetFInnerCount, int? infillCPercent, FiberInfillType? fiberInfillType, string angleList, int? rombicGridFirstRibAngle,
            int? rombicGridSecondRibAngle, int? rombicGridDensity, int? isogridOrientation, int? isogridDensity, int? anisogridOrientation,
            int? anisogridAngleBetweenMainRibs, int? anisogridDensity, bool? useLayupRules)
        {
            // Each assignment runs the same setter logic as a normal property set, so the checks
            // need no separate code for deserialization.
            UseLayupRules = useLayupRules;
            GenerateFiberPerimeters = generateFiberPerimeters;
            GenerateFiberInfill = generateFiberInfill;
            Inset0Count = inset0Count;
            InsetXPOnlyCount = insetXPOnlyCount;
            OuterPlasticWhenFiberCount = outerPlasticWhenFiberCount;
            InnerPlasticWhenFiberCount = innerPlasticWhenFiberCount;
            InsetFOuterCount = insetFOuterCount;
            InsetFInnerCount = insetFInnerCount;
            InfillCPercent = infillCPercent;
            FiberInfillType = fiberInfillType;
            AngleList = angleList;
            RombicGridFirstRibAngle = rombicGridFirstRibAngle;
            RombicGridSecondRibAngle = rombicGridSecondRibAngle;
            RombicGridDensity = rombicGridDensity;
            IsogridOrientation = isogridOrientation;
            IsogridDensity = isogridDensity;
            AnisogridOrientation = anisogridOrientation;
            AnisogridAngleBetweenMainRibs = anisogridAngleBetweenMainRibs;
            AnisogridDensity = anisogridDensity;
        }

        /// <summary>
        /// Raised by the nullable setters with the nullable property's name. It is not raised for
        /// the True… properties themselves.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copying the delegate to a local first means a subscriber removed between the null check
        /// and the call cannot cause a null invocation.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler == null) return;
            handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Assigns every default through the public setters. The counts, angles, densities and the
        /// angle list raise PropertyChanged only when the value actually changes; the bool and enum
        /// setters compare non-null defaults the same way, so they too stay silent when already at
        /// the default.
        /// </summary>
        public void SetDefault()
        {
            UseLayupRules = SLayupRule.Default.UseLayupRules;
            Inset0Count = SLayupRule.Default.Inset0Count;
            InsetFOuterCount = SLayupRule.Default.InsetFOuterCount;
            AnisogridDensity = SLayupRule.Default.AnisogridDensity;
            RombicGridFirstRibAngle = SLayupRule.Default.RombicGridFirstRibAngle;
            AnisogridAngleBetweenMainRibs = SLayupRule.Default.AnisogridAngleBetweenMainRibs;
            OuterPlasticWhenFiberCount = SLayupRule.Default.OuterPlasticWhenFiberCount;
            GenerateFiberInfill = SLayupRule.Default.GenerateFiberInfill;
            RombicGridDensity = SLayupRule.Default.RombicGridDensity;
            InsetXPOnlyCount = SLayupRule.Default.InsetXPOnlyCount;
            IsogridDensity = SLayupRule.Default.IsogridDensity;
            AnisogridOrientation = SLayupRule.Default.AnisogridOrientation;
            InfillCPercent = SLayupRule.Default.InfillCPercent;
            AngleList = SLayupRule.Default.AngleList;
            InnerPlasticWhenFiberCount = SLayupRule.Default.InnerPlasticWhenFiberCount;
            GenerateFiberPerimeters = SLayupRule.Default.GenerateFiberPerimeters;
            InsetFInnerCount = SLayupRule.Default.InsetFInnerCount;
            IsogridOrientation = SLayupRule.Default.IsogridOrientation;
            FiberInfillType = SLayupRule.Default.FiberInfillType;
            RombicGridSecondRibAngle = SLayupRule.Default.RombicGridSecondRibAngle;
        }

        /// <summary>
        /// Compares the stored values field by field, including the raw angle string. Two lists
        /// that describe the same angles differently, such as "45" and "45.0", are therefore
        /// unequal.
        /// </summary>
        [ExcludeFromCodeCoverage]
        [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode", Justification = "Auto-generated")]
        protected bool Equals(LayupRule other)
        {
            return TrueUseLayupRules == other.TrueUseLayupRules &&
                   TrueGenerateFiberPerimeters == other.TrueGenerateFiberPerimeters &&
                   TrueGenerateFiberInfill == other.TrueGenerateFiberInfill &&
                   TrueInset0Count == other.TrueInset0Count &&
                   TrueInsetXPOnlyCount == other.TrueInsetXPOnlyCount &&
                   TrueOuterPlasticWhenFiberCount == other.TrueOuterPlasticWhenFiberCount &&
                   TrueInnerPlasticWhenFiberCount == other.TrueInnerPlasticWhenFiberCount &&
                   TrueInsetFOuterCount == other.TrueInsetFOuterCount &&
                   TrueInsetFInnerCount == other.TrueInsetFInnerCount &&
                   TrueInfillCPercent == other.TrueInfillCPercent &&
                   TrueFiberInfillType == other.TrueFiberInfillType &&
                   _angleList == other._angleList &&
                   TrueRombicGridFirstRibAngle == other.TrueRombicGridFirstRibAngle &&
                   TrueRombicGridSecondRibAngle == other.TrueRombicGridSecondRibAngle &&
                   TrueIsogridOrientation == other.TrueIsogridOrientation &&
                   TrueRombicGridDensity == other.TrueRombicGridDensity &&
                   TrueIsogridDensity == other.TrueIsogridDensity &&
                   TrueAnisogridOrientation == other.TrueAnisogridOrientation &&
                   TrueAnisogridAngleBetweenMainRibs == other.TrueAnisogridAngleBetweenMainRibs &&
                   TrueAnisogridDensity == other.TrueAnisogridDensity;
        }

        /// <summary>
        /// GetType must match exactly, so an instance of a subclass never equals a plain LayupRule
        /// even when all its settings match.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((LayupRule) obj);
        }

        /// <summary>
        /// Reports only whether the current AngleList parses. A null or empty list counts as valid.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public bool CheckAngleList()
        {
            return CheckAngles(AngleList).Item1;
        }

        /// <summary>
        /// Returns the parsed angles. A null or empty list gives an empty list, and an unparseable
        /// one gives the single-element list [0] instead of null.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public List<int> GetTrueAngles()
        {
            var (isValid, angles) = CheckAngles(AngleList);

            if (!isValid)
                return new List<int> { 0 };

            return angles;
        }

        /// <summary>
        /// Parses a slash-separated list of angles into integers and returns (valid, angles); on
        /// failure it returns (false, null). Example: "0/45/-45/90" gives (true, [0, 45, -45, 90]),
        /// while "30/abc" gives (false, null).
        /// </summary>
        public static (bool, List<int>) CheckAngles(string angleStr, CultureInfo cultureInfo = null)
        {
            // With no culture given, the invariant culture applies, so "." is the decimal
            // separator. A caller-supplied culture changes which separator is accepted.
            var cultureInfo1 = cultureInfo ?? CultureInfo.InvariantCulture;

            var angles = new List<int>();
            // Null and the empty string both count as a valid, empty list rather than a failure.
            if (angleStr == null || !angleStr.Any())
                return (true, angles);

            // Empty segments are not skipped: "45//90" or a trailing "/" yields an empty part,
            // which fails both parses and makes the whole list invalid.
            var parts = angleStr.Split('/');
            for (var i = 0; i < parts.Length; ++i)
            {
                // Whitespace, thousands separators and exponents are not among the allowed styles,
                // so " 45" or "1e2" makes the list invalid.
                var part = parts[i];

                // int.TryParse with AllowDecimalPoint accepts "45.0" as 45 but rejects "45.5",
                // which then goes to the double parse. Math.Round there rounds halves to even, so
                // "22.5" becomes 22 and "67.5" becomes 68.
                if (int.TryParse(part, 
                    NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                    cultureInfo1, out var value))
                    angles.Add(value);
                else if (double.TryParse(part,
                             NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                             cultureInfo1, out var doubleValue))
                    angles.Add((int)Math.Round(doubleValue));
                else
                    return (false, null);
            }

            return (true, angles);
        }
    }
}
