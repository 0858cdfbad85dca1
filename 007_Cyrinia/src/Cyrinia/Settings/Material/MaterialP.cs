/*
 * Copies a material's settings out of an IMaterialPMemento once, at construction, and exposes them
 * as read-only properties with value equality. The constructor reads the memento's True-prefixed
 * values (plain ones for name, plastic type, color and description) and stores them through
 * private setters. It also stores two millimetre lengths converted to whole micrometres, while
 * four other micrometre values are converted on every read instead. Nothing in the class changes a
 * value after the constructor returns, so the results of Equals and GetHashCode, which compare and
 * fold the stored properties, stay the same for the object's lifetime.
 */
using System;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using Cyrinia.Settings.Memento;

namespace Cyrinia.Settings.Material
{
    public sealed class MaterialP : IMaterialP
    {
        /// <summary>
        /// Backing fields for the properties below; in this class each one is written only by the
        /// constructor, through the private setters or, for the two readonly preheat fields,
        /// directly.
        /// </summary>
        private string _mName;
        private string _mPlasticType; 
        private Color _mColor;
        private double _mFilamentDiameter;
        private double _mExtrusionMultiplierP;
        private int _mTemperaturePrint;
        private int _mTemperatureOnFLs;
        private double _mFirstLayersHeightMM;
        private int _mFirstLayersHeightUM;
        /// <summary>
        /// Readonly, so unlike the others these two can only be assigned in the constructor, and
        /// their properties have getters and no setter of any kind.
        /// </summary>
        private readonly bool _mEnablePreheat;
        private readonly int _mTemperaturePreheat;
        private int _mTemperatureWait;
        private int _mBedHeatupTemperature;
        private int _mBedHeatupOnFLs;
        private int _mRetractionSpeed;
        private double _mRetractionLengthOnTravel;
        private double _mRetractionLengthOnChangingExtruder;
        private double _mRetractMinimumTravelOnCrossing;
        private double _mRetractMinimumTravelNoCrossing;
        private double _mCoastBeforeRetractLength;
        private double _mWipeNozzleLength;
        private int _mExtraSpeedP;
        private double _mExtraLengthP;
        private double _mExtraLengthPOnToolChange;
        private double _mZHopP;
        private bool _mEnablePrintCooling;
        private double _mFirstLayersFanHeightMM;
        private int _mFirstLayersFanHeightUM;
        private int _mFirstLayersFanSpeed;
        private int _mMinimumFanSpeed;
        private int _mMaximumFanSpeed;
        private double _mMinLayerTimeForCooling;
        private double _mDensity;
        private double _mCostPerSpool;
        private double _mSpoolWeight;
        private string _mDescription;
        private int _mVersion;

        public string Name
        {
            get => _mName;
            private set => _mName = value;
        }

        /// <summary>
        /// ExcludeFromCodeCoverage only tells coverage tools to skip this member; it has no effect
        /// at run time.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public string PlasticType
        {
            get => _mPlasticType;
            private set => _mPlasticType = value;
        }

        public Color Color
        {
            get => _mColor;
            private set => _mColor = value;
        }

        public double FilamentDiameter
        {
            get => _mFilamentDiameter;
            private set => _mFilamentDiameter = value;
        }

        /// <summary>
        /// Recomputed from FilamentDiameter on every read; the int cast truncates toward zero, so a
        /// product of 1749.9 gives 1749, not 1750. It is not compared in Equals, but it depends
        /// only on FilamentDiameter, which is.
        /// </summary>
        public int FilamentDiameterUM => (int)(FilamentDiameter * Constants.Standards.MillimeterToMicrometerMultiplicator);

        public double ExtrusionMultiplierP
        {
            get => _mExtrusionMultiplierP;
            private set => _mExtrusionMultiplierP = value;
        }

        public int TemperaturePrint
        {
            get => _mTemperaturePrint;
            private set => _mTemperaturePrint = value;
        }

        public int TemperatureOnFLs
        {
            get => _mTemperatureOnFLs;
            private set => _mTemperatureOnFLs = value;
        }

        public double FirstLayersHeightMM
        {
            get => _mFirstLayersHeightMM;
            private set => _mFirstLayersHeightMM = value;
        }

        /// <summary>
        /// Unlike the computed micrometre properties, this is a snapshot the constructor takes from
        /// FirstLayersHeightMM, and it takes part in both Equals and GetHashCode.
        /// </summary>
        public int FirstLayersHeightUM
        {
            get => _mFirstLayersHeightUM;
            private set => _mFirstLayersHeightUM = value;
        }

        public bool EnablePreheat => _mEnablePreheat;

        public int TemperaturePreheat => _mTemperaturePreheat;

        public int TemperatureWait
        {
            get => _mTemperatureWait;
            private set => _mTemperatureWait = value;
        }

        public int BedHeatupTemperature
        {
            get => _mBedHeatupTemperature;
            private set => _mBedHeatupTemperature = value;
        }

        public int BedHeatupOnFLs
        {
            get => _mBedHeatupOnFLs;
            private set => _mBedHeatupOnFLs = value;
        }

        public int RetractionSpeed
        {
            get => _mRetractionSpeed;
            private set => _mRetractionSpeed = value;
        }

        public double RetractionLengthOnTravel
        {
            get => _mRetractionLengthOnTravel;
            private set => _mRetractionLengthOnTravel = value;
        }

        public double RetractionLengthOnChangingExtruder
        {
            get => _mRetractionLengthOnChangingExtruder;
            private set => _mRetractionLengthOnChangingExtruder = value;
        }

        public double RetractMinimumTravelOnCrossing
        {
            get => _mRetractMinimumTravelOnCrossing;
            private set => _mRetractMinimumTravelOnCrossing = value;
        }

        public double RetractMinimumTravelNoCrossing
        {
            get => _mRetractMinimumTravelNoCrossing;
            private set => _mRetractMinimumTravelNoCrossing = value;
        }

        public double CoastBeforeRetractLength
        {
            get => _mCoastBeforeRetractLength;
            private set => _mCoastBeforeRetractLength = value;
        }

        /// <summary>
        /// Computed on each read from CoastBeforeRetractLength, which the constructor fills from
        /// the memento's TrueCoastAtEndLength; truncation works as for FilamentDiameterUM.
        /// </summary>
        public int CoastBeforeRetractLengthUM => (int)(CoastBeforeRetractLength * Constants.Standards.MillimeterToMicrometerMultiplicator);

        public double WipeNozzleLength
        {
            get => _mWipeNozzleLength;
            private set => _mWipeNozzleLength = value;
        }

        /// <summary>
        /// Same truncating conversion, done on each read; a length of 0 gives 0.
        /// </summary>
        public int WipeNozzleLengthUM => (int)(WipeNozzleLength * Constants.Standards.MillimeterToMicrometerMultiplicator);

        public int ExtraSpeedP
        {
            get => _mExtraSpeedP;
            private set => _mExtraSpeedP = value;
        }

        public double ExtraLengthP
        {
            get => _mExtraLengthP;
            private set => _mExtraLengthP = value;
        }

        public double ExtraLengthPOnToolChange
        {
            get => _mExtraLengthPOnToolChange;
            private set => _mExtraLengthPOnToolChange = value;
        }

        public double ZHopP
        {
            get => _mZHopP;
            private set => _mZHopP = value;
        }

        /// <summary>
        /// Same conversion for ZHopP, which the constructor fills from the memento's TrueZhopP.
        /// </summary>
        public int ZHopPUM => (int)(ZHopP * Constants.Standards.MillimeterToMicrometerMultiplicator);

        public bool EnablePrintCooling
        {
            get => _mEnablePrintCooling;
            private set => _mEnablePrintCooling = value;
        }

        public double FirstLayersFanHeightMM
        {
            get => _mFirstLayersFanHeightMM;
            private set => _mFirstLayersFanHeightMM = value;
        }

        /// <summary>
        /// Stored snapshot like FirstLayersHeightUM; it is compared in Equals but, together with
        /// the other cooling settings, not folded into GetHashCode.
        /// </summary>
        public int FirstLayersFanHeightUM
        {
            get => _mFirstLayersFanHeightUM;
            private set => _mFirstLayersFanHeightUM = value;
        }

        public int FirstLayersFanSpeed
        {
            get => _mFirstLayersFanSpeed;
            private set => _mFirstLayersFanSpeed = value;
        }

        /// <summary>
        /// The constructor fills this from the memento's TrueRegularFanSpeed.
        /// </summary>
        public int MinimumFanSpeed
        {
            get => _mMinimumFanSpeed;
            private set => _mMinimumFanSpeed = value;
        }

        public int MaximumFanSpeed
        {
            get => _mMaximumFanSpeed;
            private set => _mMaximumFanSpeed = value;
        }

        public double MinLayerTimeForCooling
        {
            get => _mMinLayerTimeForCooling;
            private set => _mMinLayerTimeForCooling = value;
        }

        public double Density
        {
            get => _mDensity;
            private set => _mDensity = value;
        }

        public double CostPerSpool
        {
            get => _mCostPerSpool;
            private set => _mCostPerSpool = value;
        }

        public double SpoolWeight
        {
            get => _mSpoolWeight;
            private set => _mSpoolWeight = value;
        }

        public string Description
        {
            get => _mDescription;
            private set => _mDescription = value;
        }

        public int Version
        {
            get => _mVersion;
            private set => _mVersion = value;
        }

        /// <summary>
        /// Reads every value from the memento in one pass; a null memento throws
        /// NullReferenceException at the first member access, before any property is set. Only
        /// Name, PlasticType, Color and Description are read from members without the True prefix.
        /// </summary>
        public MaterialP(IMaterialPMemento material)
        {
            Name = material.Name;
            PlasticType = material.PlasticType;
            
            Color = material.Color;

            // FilamentDiameterUM is not stored, so it needs no step here; it follows this value on
            // each read.
            FilamentDiameter = material.TrueFilamentDiameter;
            ExtrusionMultiplierP = material.TrueExtrusionMultiplierP;

            TemperaturePrint = material.TrueTemperaturePrint;
            TemperatureOnFLs = material.TrueTemperatureOnFLs;

            FirstLayersHeightMM = material.TrueFirstLayersHeightMM;
            // Has to run after FirstLayersHeightMM is assigned, because it reads that property;
            // moved earlier it would convert the default 0.0 and store 0.
            FirstLayersHeightUM = (int) (FirstLayersHeightMM * Constants.Standards.MillimeterToMicrometerMultiplicator);

            // The readonly fields are set straight from the memento here, bypassing the property
            // setters used for the rest.
            _mEnablePreheat = material.TrueEnablePreheat;
            _mTemperaturePreheat = material.TrueTemperaturePreheat;
            TemperatureWait = material.TrueTemperatureWait;
            BedHeatupTemperature = material.TrueBedHeatupTemperature;
            BedHeatupOnFLs = material.TrueBedHeatupOnFLs;
            RetractionSpeed = material.TrueRetractionSpeed;
            RetractionLengthOnTravel = material.TrueRetractionLengthOnTravel;
            RetractionLengthOnChangingExtruder = material.TrueRetractionLengthOnChangingExtruder;
            RetractMinimumTravelOnCrossing = material.TrueRetractMinimumTravelOnCrossing;
            RetractMinimumTravelNoCrossing = material.TrueRetractMinimumTravelNoCrossing;
            CoastBeforeRetractLength = material.TrueCoastAtEndLength;
            WipeNozzleLength = material.TrueWipeNozzleLength;

            ExtraSpeedP = material.TrueExtraSpeedP;
            ExtraLengthP = material.TrueExtraLengthP;
            ExtraLengthPOnToolChange = material.TrueExtraLengthPOnToolChange;
            ZHopP = material.TrueZhopP;

            EnablePrintCooling = material.TrueEnablePrintCooling;
            FirstLayersFanHeightMM = material.TrueFirstLayersFanHeight;
            MinLayerTimeForCooling = material.TrueMinLayerTimeForCooling;
            // Depends on FirstLayersFanHeightMM being set two lines above, which the memento
            // exposes as TrueFirstLayersFanHeight; the line in between doesn't touch it, so this
            // stores the converted height rather than 0.
            FirstLayersFanHeightUM = (int)(FirstLayersFanHeightMM * Constants.Standards.MillimeterToMicrometerMultiplicator);
            FirstLayersFanSpeed = material.TrueFirstLayersFanSpeed;
            MinimumFanSpeed = material.TrueRegularFanSpeed;
            MaximumFanSpeed = material.TrueMaximumFanSpeed;
            Density = material.TrueDensity;
            CostPerSpool = material.TrueCostPerSpool;
            SpoolWeight = material.TrueSpoolWeight;
            Description = material.Description;
            Version = material.TrueVersion;
        }

        /// <summary>
        /// Compares the stored properties one by one and stops at the first mismatch; Equals has
        /// already ruled out null and other types before calling it.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private bool EqualsInternal(MaterialP x)
        {
            // Strings go through static string.Equals, so two null names count as equal; doubles
            // use Equals rather than ==, so NaN matches NaN; System.Drawing's Color.Equals also
            // compares how a color was created, not only its ARGB value. The extra parentheses
            // inside the chain don't change the result, since every operator is &&.
            return string.Equals(Name, x.Name)
                   && string.Equals(PlasticType, x.PlasticType)
                   && Color.Equals(x.Color)
                   && FilamentDiameter.Equals(x.FilamentDiameter)
                   && ExtrusionMultiplierP.Equals(x.ExtrusionMultiplierP)
                   && TemperaturePrint == x.TemperaturePrint
                   && (TemperatureOnFLs == x.TemperatureOnFLs
                   && FirstLayersHeightMM.Equals(x.FirstLayersHeightMM)
                   && FirstLayersHeightUM == x.FirstLayersHeightUM
                   && EnablePreheat == x.EnablePreheat
                   && TemperaturePreheat == x.TemperaturePreheat
                   && TemperatureWait == x.TemperatureWait
                   && BedHeatupTemperature == x.BedHeatupTemperature
                   && BedHeatupOnFLs == x.BedHeatupOnFLs
                   && RetractionSpeed == x.RetractionSpeed
                   && RetractionLengthOnTravel.Equals(x.RetractionLengthOnTravel)
                   && RetractionLengthOnChangingExtruder.Equals(x.RetractionLengthOnChangingExtruder)
                   && RetractMinimumTravelOnCrossing.Equals(x.RetractMinimumTravelOnCrossing)
                   && RetractMinimumTravelNoCrossing.Equals(x.RetractMinimumTravelNoCrossing)
                   && CoastBeforeRetractLength.Equals(x.CoastBeforeRetractLength)
                   && WipeNozzleLength.Equals(x.WipeNozzleLength)
                   && ExtraSpeedP == x.ExtraSpeedP
                   && ExtraLengthP.Equals(x.ExtraLengthP)
                   && ExtraLengthPOnToolChange.Equals(x.ExtraLengthPOnToolChange)
                   && ZHopP.Equals(x.ZHopP)
                   && EnablePrintCooling == x.EnablePrintCooling
                   && FirstLayersFanHeightMM.Equals(x.FirstLayersFanHeightMM)
                   && FirstLayersFanHeightUM == x.FirstLayersFanHeightUM
                   && FirstLayersFanSpeed == x.FirstLayersFanSpeed
                   && MinimumFanSpeed == x.MinimumFanSpeed
                   && MaximumFanSpeed == x.MaximumFanSpeed
                   && MinLayerTimeForCooling.Equals(x.MinLayerTimeForCooling)
                   && Density.Equals(x.Density)
                   && CostPerSpool.Equals(x.CostPerSpool)
                   && SpoolWeight.Equals(x.SpoolWeight)
                   && string.Equals(Description, x.Description)
                   && (Version == x.Version));
        }

        /// <summary>
        /// Returns false for null, true for the same instance, and otherwise compares field by
        /// field only when obj is a MaterialP; since the class is sealed, that test admits exactly
        /// this type.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) { return false; }
            if (ReferenceEquals(this, obj)) return true;
            return obj is MaterialP && EqualsInternal((MaterialP)obj);
        }

        /// <summary>
        /// Folds fields with the multiply-by-397-then-XOR pattern; every field hashed here is also
        /// compared in EqualsInternal, so equal objects always get equal hashes.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override int GetHashCode()
        {
            // unchecked lets the repeated multiplication wrap around instead of throwing
            // OverflowException when the project builds with overflow checking turned on.
            unchecked
            {
                // A null Name contributes 0 instead of being dereferenced; for example, with a
                // null Name the next line yields 0 * 397 ^ PlasticType's hash, which is just that
                // hash.
                var hashCode = Name?.GetHashCode() ?? 0;
                hashCode = (hashCode * 397) ^ (PlasticType?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ Color.GetHashCode();
                hashCode = (hashCode * 397) ^ FilamentDiameter.GetHashCode();
                hashCode = (hashCode * 397) ^ ExtrusionMultiplierP.GetHashCode();
                // Int fields are XORed in directly, since an int's hash is its own value.
                hashCode = (hashCode * 397) ^ TemperaturePrint;
                hashCode = (hashCode * 397) ^ TemperatureOnFLs;
                // Bool and double fields go through GetHashCode so they can be mixed into the int
                // accumulator.
                hashCode = (hashCode * 397) ^ EnablePreheat.GetHashCode();
                hashCode = (hashCode * 397) ^ TemperaturePreheat;
                hashCode = (hashCode * 397) ^ FirstLayersHeightMM.GetHashCode();
                hashCode = (hashCode * 397) ^ FirstLayersHeightUM;
                hashCode = (hashCode * 397) ^ TemperatureWait;
                hashCode = (hashCode * 397) ^ BedHeatupTemperature;
                hashCode = (hashCode * 397) ^ BedHeatupOnFLs;
                hashCode = (hashCode * 397) ^ RetractionSpeed;
                hashCode = (hashCode * 397) ^ RetractionLengthOnTravel.GetHashCode();
                hashCode = (hashCode * 397) ^ RetractionLengthOnChangingExtruder.GetHashCode();
                hashCode = (hashCode * 397) ^ RetractMinimumTravelOnCrossing.GetHashCode();
                hashCode = (hashCode * 397) ^ RetractMinimumTravelNoCrossing.GetHashCode();
                hashCode = (hashCode * 397) ^ CoastBeforeRetractLength.GetHashCode();
                hashCode = (hashCode * 397) ^ WipeNozzleLength.GetHashCode();
                hashCode = (hashCode * 397) ^ ExtraSpeedP;
                hashCode = (hashCode * 397) ^ ExtraLengthP.GetHashCode();
                hashCode = (hashCode * 397) ^ ExtraLengthPOnToolChange.GetHashCode();
                hashCode = (hashCode * 397) ^ ZHopP.GetHashCode();
                // The cooling settings (EnablePrintCooling, both fan heights, the three fan speeds
                // and MinLayerTimeForCooling) are not folded in, so materials differing only there
                // share a hash and are told apart by Equals. A field added here also has to be
                // compared in EqualsInternal, or equal objects could hash differently.
                hashCode = (hashCode * 397) ^ Density.GetHashCode();
                hashCode = (hashCode * 397) ^ CostPerSpool.GetHashCode();
                hashCode = (hashCode * 397) ^ SpoolWeight.GetHashCode();
                hashCode = (hashCode * 397) ^ (Description?.GetHashCode() ?? 0);
                // Version is folded last; nothing is cached, so each call recomputes the whole
                // chain from the current properties.
                hashCode = (hashCode * 397) ^ Version;
                return hashCode;
            }
        }
    }
}
