/*
 * Holds one layup rule of a parent EntityWithLayupData: a layer index, a priority, a start and end
 * height in millimetres, and a set of perimeter and infill settings wrapped in ValueMaxMin and
 * ValueSimple objects. Settings are filled in one of two ways: cloned one by one from a
 * ProfileSettings, or copied from another rule by reflection over properties marked with
 * DataNameAttribute. In the reflection copy, a null source value falls back to that property's
 * DefaultAttribute. Both of these constructors finish by calling SyncEdition and then
 * SetPropertyChangedReference. Heights are rounded to thousandths when set, and CheckAngles parses
 * the slash-separated solid infill angle list.
 */
using Cyrinia.LM.Enums;
using Cyrinia.SettingsDB.Attributes;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Helpers;
using Cyrinia.SettingsDB.Settings.Profile;
using Cyrinia.SettingsDB.Settings.ProjectSettings;
using Cyrinia.SettingsDB.ValueGeneric;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;

namespace Cyrinia.SettingsDB.Settings
{
    /// <summary>
    /// Stored under the table name LayupRule. The base class is generic over the parent type, and
    /// ParentGUID below is tied to EntityWithLayupData through ForeignKeyAttribute.
    /// </summary>
    [TableName("LayupRule")]
    public class LayupRule : BaseSettingsWithParent<EntityWithLayupData>
    {
        /// <summary>
        /// [Private] <see cref="LayerIndex"/>
        /// </summary>
        private int _layerIndex;
        /// <summary>
        /// [Private] <see cref="StartHeightMM"/>
        /// </summary>
        protected double _startHeightMM;
        /// <summary>
        /// [Private] <see cref="EndHeightMM"/>
        /// </summary>
        protected double _endHeightMM;
        /// <summary>
        /// [Private] <see cref="Priority"/>
        /// </summary>
        protected int _priority;

        #region PerimetersProcessor

        /// <summary>
        /// [Private] <see cref="Inset0Count"/>
        /// </summary>
        private ValueMaxMin<int> _Inset0Count;

        /// <summary>
        /// [Private] <see cref="InsetXPCount"/>
        /// </summary>
        private ValueMaxMin<int> _InsetXPCount;

        /// <summary>
        /// [Private] <see cref="GenerateFiberPerimeters"/>
        /// </summary>
        private ValueSimple<bool> _GenerateFiberPerimeters;

        /// <summary>
        /// [Private] <see cref="InsetFOuterCount"/>
        /// </summary>
        private ValueMaxMin<int> _InsetFOuterCount;

        /// <summary>
        /// [Private] <see cref="InsetFInnerCount"/>
        /// </summary>
        private ValueMaxMin<int> _InsetFInnerCount;

        /// <summary>
        /// [Private] <see cref="InsetXPOuterWithFiberCount"/>
        /// </summary>
        private ValueMaxMin<int> _InsetXPOuterWithFiberCount;

        /// <summary>
        /// [Private] <see cref="InsetXPInnerWithFiberCount"/>
        /// </summary>
        private ValueMaxMin<int> _InsetXPInnerWithFiberCount;

        #endregion

        #region InfillProcessor

        /// <summary>
        /// [Private] <see cref="GenerateFiberInfill"/>
        /// </summary>
        private ValueSimple<bool> _GenerateFiberInfill;

        /// <summary>
        /// [Private] <see cref="InfillFType"/>
        /// </summary>
        private ValueSimple<FiberInfillType> _InfillFType;

        /// <summary>
        /// [Private] <see cref="InfillFRhombicFillDensity"/>
        /// </summary>
        private ValueMaxMin<int> _InfillFRhombicFillDensity;

        /// <summary>
        /// [Private] <see cref="InfillFRhombicFirstRibAngle"/>
        /// </summary>
        private ValueMaxMin<int> _InfillFRhombicFirstRibAngle;

        /// <summary>
        /// [Private] <see cref="InfillFRhombicSecondRibAngle"/>
        /// </summary>
        private ValueMaxMin<int> _InfillFRhombicSecondRibAngle;

        /// <summary>
        /// [Private] <see cref="InfillFAnisogridFillDensity"/>
        /// </summary>
        private ValueMaxMin<int> _InfillFAnisogridFillDensity;

        /// <summary>
        /// [Private] <see cref="InfillFAnisogridFillAngle"/>
        /// </summary>
        private ValueMaxMin<int> _InfillFAnisogridFillAngle;

        /// <summary>
        /// [Private] <see cref="InfillFAnisogridRibsAngle"/>
        /// </summary>
        private ValueMaxMin<int> _InfillFAnisogridRibsAngle;

        /// <summary>
        /// [Private] <see cref="InfillFIsogridFillDensity"/>
        /// </summary>
        private ValueMaxMin<int> _InfillFIsogridFillDensity;

        /// <summary>
        /// [Private] <see cref="InfillFIsogridFillAngle"/>
        /// </summary>
        private ValueMaxMin<int> _InfillFIsogridFillAngle;

        /// <summary>
        /// [Private] <see cref="InfillFTetragridFillDensity"/>
        /// </summary>
        private ValueMaxMin<int> _InfillFTetragridFillDensity;

        /// <summary>
        /// [Private] <see cref="InfillFTetragridFillAngle"/>
        /// </summary>
        private ValueMaxMin<int> _InfillFTetragridFillAngle;

        /// <summary>
        /// [Private] <see cref="InfillFTetragridRibsAngle"/>
        /// </summary>
        private ValueMaxMin<int> _InfillFTetragridRibsAngle;

        /// <summary>
        /// [Private] <see cref="InfillFTetragridSideAngle"/>
        /// </summary>
        private ValueMaxMin<int> _InfillFTetragridSideAngle;

        /// <summary>
        /// [Private] <see cref="InfillFSolidAngleList"/>
        /// </summary>
        private ValueSimple<string> _InfillFSolidAngleList;

        /// <summary>
        /// [Private] <see cref="InfillPCellularFillDensity"/>
        /// </summary>
        private ValueMaxMin<int> _InfillPCellularFillDensity;

        /// <summary>
        /// [Private] <see cref="InfillPCellularFillType"/>
        /// </summary>
        private ValueSimple<InfillType> _InfillPCellularFillType;

        /// <summary>
        /// [Private] <see cref="InfillPCellularFillAngle"/>
        /// </summary>
        private ValueMaxMin<double> _InfillPCellularFillAngle;

        /// <summary>
        /// [Private] <see cref="InfillPCellularFillAngleStep"/>
        /// </summary>
        private ValueMaxMin<double> _InfillPCellularFillAngleStep;

        #endregion

        #region PerimetersProcessor

        /// <summary>
        /// Each setting carries the same set of attributes: DataName, a matching name ending in
        /// Over, a Default, an Edition and JsonProperty, plus MinValue and MaxValue for ranged
        /// values. The reflection copy constructor picks properties by DataNameAttribute and reads
        /// DefaultAttribute from here. A setting without DataName is therefore never copied, and
        /// one without Default stays unset when the source is null. Here the default is 1 and the
        /// range is 0 to 10000.
        /// </summary>
        [DataName("Inset0Count")]
        [DataNameOver("Inset0CountOver")]
        [Default(1)]
        [MinValue(0)]
        [MaxValue(10000)]
        [Edition(Edition.Minimal)]
        [JsonProperty]
        public ValueMaxMin<int> Inset0Count
        {
            get { return _Inset0Count; }
            // The setter is protected, so outside code cannot replace the value object. Because of
            // JsonProperty, Newtonsoft.Json can still assign it during deserialization through the
            // parameterless constructor.
            protected set { _Inset0Count = value; }
        }

        /// <summary>
        /// Defaults to 2 with the same 0 to 10000 bounds as Inset0Count, but is tagged Edition.DPM
        /// rather than Edition.Minimal.
        /// </summary>
        [DataName("InsetXPCount")]
        [DataNameOver("InsetXPCountOver")]
        [Default(2)]
        [MinValue(0)]
        [MaxValue(10000)]
        [Edition(Edition.DPM)]
        [JsonProperty]
        public ValueMaxMin<int> InsetXPCount
        {
            get { return _InsetXPCount; }
            protected set { _InsetXPCount = value; }
        }

        /// <summary>
        /// A plain boolean with no bounds, so it is a ValueSimple rather than a ValueMaxMin. The
        /// default is false.
        /// </summary>
        [DataName("GenerateFiberPerimeters")]
        [DataNameOver("GenerateFiberPerimetersOver")]
        [Default(false)]
        [Edition(Edition.DPM)]
        [JsonProperty]
        public ValueSimple<bool> GenerateFiberPerimeters
        {
            get { return _GenerateFiberPerimeters; }
            protected set { _GenerateFiberPerimeters = value; }
        }

        [DataName("InsetFOuterCount")]
        [DataNameOver("InsetFOuterCountOver")]
        [Default(2)]
        [MinValue(0)]
        [MaxValue(10000)]
        [Edition(Edition.DPM)]
        [JsonProperty]
        public ValueMaxMin<int> InsetFOuterCount
        {
            get { return _InsetFOuterCount; }
            protected set { _InsetFOuterCount = value; }
        }

        [DataName("InsetFInnerCount")]
        [DataNameOver("InsetFInnerCountOver")]
        [Default(2)]
        [MinValue(0)]
        [MaxValue(10000)]
        [Edition(Edition.DPM)]
        [JsonProperty]
        public ValueMaxMin<int> InsetFInnerCount
        {
            get { return _InsetFInnerCount; }
            protected set { _InsetFInnerCount = value; }
        }

        /// <summary>
        /// This setting and InsetXPInnerWithFiberCount are the only perimeter settings tagged
        /// Edition.HighClass; both default to 1.
        /// </summary>
        [DataName("InsetXPOuterWithFiberCount")]
        [DataNameOver("InsetXPOuterWithFiberCountOver")]
        [Default(1)]
        [MinValue(0)]
        [MaxValue(10000)]
        [Edition(Edition.HighClass)]
        [JsonProperty]
        public ValueMaxMin<int> InsetXPOuterWithFiberCount
        {
            get { return _InsetXPOuterWithFiberCount; }
            protected set { _InsetXPOuterWithFiberCount = value; }
        }

        [DataName("InsetXPInnerWithFiberCount")]
        [DataNameOver("InsetXPInnerWithFiberCountOver")]
        [Default(1)]
        [MinValue(0)]
        [MaxValue(10000)]
        [Edition(Edition.HighClass)]
        [JsonProperty]
        public ValueMaxMin<int> InsetXPInnerWithFiberCount
        {
            get { return _InsetXPInnerWithFiberCount; }
            protected set { _InsetXPInnerWithFiberCount = value; }
        }

        #endregion

        #region InfillProcessor

        [DataName("GenerateFiberInfill")]
        [DataNameOver("GenerateFiberInfillOver")]
        [Default(false)]
        [Edition(Edition.DPM)]
        [JsonProperty]
        public ValueSimple<bool> GenerateFiberInfill
        {
            get { return _GenerateFiberInfill; }
            protected set { _GenerateFiberInfill = value; }
        }

        /// <summary>
        /// Defaults to FiberInfillType.CELLULAR_ISOGRID. The Rhombic, Anisogrid, Isogrid and
        /// Tetragrid groups below each keep their own density and angle settings side by side,
        /// whichever type is chosen here.
        /// </summary>
        [DataName("InfillFType")]
        [DataNameOver("InfillFTypeOver")]
        [Default(FiberInfillType.CELLULAR_ISOGRID)]
        [Edition(Edition.DPM)]
        [JsonProperty]
        public ValueSimple<FiberInfillType> InfillFType
        {
            get { return _InfillFType; }
            protected set { _InfillFType = value; }
        }

        /// <summary>
        /// Every fiber infill density in this region allows 0 to 80 with default 30.
        /// InfillPCellularFillDensity below allows 0 to 100 with default 50 instead.
        /// </summary>
        [DataName("InfillFRhombicFillDensity")]
        [DataNameOver("InfillFRhombicFillDensityOver")]
        [Default(30)]
        [MinValue(0)]
        [MaxValue(80)]
        [Edition(Edition.DPM)]
        [JsonProperty]
        public ValueMaxMin<int> InfillFRhombicFillDensity
        {
            get { return _InfillFRhombicFillDensity; }
            protected set { _InfillFRhombicFillDensity = value; }
        }

        /// <summary>
        /// Rib and fill angles are whole degrees from 0 to 180. The Rhombic pair defaults to 0 and
        /// 90.
        /// </summary>
        [DataName("InfillFRhombicFirstRibAngle")]
        [DataNameOver("InfillFRhombicFirstRibAngleOver")]
        [Default(0)]
        [MinValue(0)]
        [MaxValue(180)]
        [Edition(Edition.DPM)]
        [JsonProperty]
        public ValueMaxMin<int> InfillFRhombicFirstRibAngle
        {
            get { return _InfillFRhombicFirstRibAngle; }
            protected set { _InfillFRhombicFirstRibAngle = value; }
        }

        [DataName("InfillFRhombicSecondRibAngle")]
        [DataNameOver("InfillFRhombicSecondRibAngleOver")]
        [Default(90)]
        [MinValue(0)]
        [MaxValue(180)]
        [Edition(Edition.DPM)]
        [JsonProperty]
        public ValueMaxMin<int> InfillFRhombicSecondRibAngle
        {
            get { return _InfillFRhombicSecondRibAngle; }
            protected set { _InfillFRhombicSecondRibAngle = value; }
        }

        [DataName("InfillFAnisogridFillDensity")]
        [DataNameOver("InfillFAnisogridFillDensityOver")]
        [Default(30)]
        [MinValue(0)]
        [MaxValue(80)]
        [Edition(Edition.DPM)]
        [JsonProperty]
        public ValueMaxMin<int> InfillFAnisogridFillDensity
        {
            get { return _InfillFAnisogridFillDensity; }
            protected set { _InfillFAnisogridFillDensity = value; }
        }

        [DataName("InfillFAnisogridFillAngle")]
        [DataNameOver("InfillFAnisogridFillAngleOver")]
        [Default(0)]
        [MinValue(0)]
        [MaxValue(180)]
        [Edition(Edition.DPM)]
        [JsonProperty]
        public ValueMaxMin<int> InfillFAnisogridFillAngle
        {
            get { return _InfillFAnisogridFillAngle; }
            protected set { _InfillFAnisogridFillAngle = value; }
        }

        /// <summary>
        /// Unlike the fill angles, the rib angle is bounded 5 to 170 with default 30.
        /// InfillFTetragridRibsAngle uses the same bounds.
        /// </summary>
        [DataName("InfillFAnisogridRibsAngle")]
        [DataNameOver("InfillFAnisogridRibsAngleOver")]
        [Default(30)]
        [MinValue(5)]
        [MaxValue(170)]
        [Edition(Edition.DPM)]
        [JsonProperty]
        public ValueMaxMin<int> InfillFAnisogridRibsAngle
        {
            get { return _InfillFAnisogridRibsAngle; }
            protected set { _InfillFAnisogridRibsAngle = value; }
        }

        [DataName("InfillFIsogridFillDensity")]
        [DataNameOver("InfillFIsogridFillDensityOver")]
        [Default(30)]
        [MinValue(0)]
        [MaxValue(80)]
        [Edition(Edition.DPM)]
        [JsonProperty]
        public ValueMaxMin<int> InfillFIsogridFillDensity
        {
            get { return _InfillFIsogridFillDensity; }
            protected set { _InfillFIsogridFillDensity = value; }
        }

        [DataName("InfillFIsogridFillAngle")]
        [DataNameOver("InfillFIsogridFillAngleOver")]
        [Default(0)]
        [MinValue(0)]
        [MaxValue(180)]
        [Edition(Edition.DPM)]
        [JsonProperty]
        public ValueMaxMin<int> InfillFIsogridFillAngle
        {
            get { return _InfillFIsogridFillAngle; }
            protected set { _InfillFIsogridFillAngle = value; }
        }

        [DataName("InfillFTetragridFillDensity")]
        [DataNameOver("InfillFTetragridFillDensityOver")]
        [Default(30)]
        [MinValue(0)]
        [MaxValue(80)]
        [Edition(Edition.DPM)]
        [JsonProperty]
        public ValueMaxMin<int> InfillFTetragridFillDensity
        {
            get { return _InfillFTetragridFillDensity; }
            protected set { _InfillFTetragridFillDensity = value; }
        }

        [DataName("InfillFTetragridFillAngle")]
        [DataNameOver("InfillFTetragridFillAngleOver")]
        [Default(0)]
        [MinValue(0)]
        [MaxValue(180)]
        [Edition(Edition.DPM)]
        [JsonProperty]
        public ValueMaxMin<int> InfillFTetragridFillAngle
        {
            get { return _InfillFTetragridFillAngle; }
            protected set { _InfillFTetragridFillAngle = value; }
        }

        [DataName("InfillFTetragridRibsAngle")]
        [DataNameOver("InfillFTetragridRibsAngleOver")]
        [Default(30)]
        [MinValue(5)]
        [MaxValue(170)]
        [Edition(Edition.DPM)]
        [JsonProperty]
        public ValueMaxMin<int> InfillFTetragridRibsAngle
        {
            get { return _InfillFTetragridRibsAngle; }
            protected set { _InfillFTetragridRibsAngle = value; }
        }

        /// <summary>
        /// The narrowest range in the class: 10 to 89, with default 60.
        /// </summary>
        [DataName("InfillFTetragridSideAngle")]
        [DataNameOver("InfillFTetragridSideAngleOver")]
        [Default(60)]
        [MinValue(10)]
        [MaxValue(89)]
        [Edition(Edition.DPM)]
        [JsonProperty]
        public ValueMaxMin<int> InfillFTetragridSideAngle
        {
            get { return _InfillFTetragridSideAngle; }
            protected set { _InfillFTetragridSideAngle = value; }
        }

        /// <summary>
        /// Stored as free text rather than as a ranged value. The default 0/60/-60 parses through
        /// CheckAngles into the angles 0, 60 and -60. The attributes put no bound on the text, so
        /// it is validated only through CheckAngleList and GetTrueAngles.
        /// </summary>
        [DataName("InfillFSolidAngleList")]
        [DataNameOver("InfillFSolidAngleListOver")]
        [Default("0/60/-60")]
        [Edition(Edition.DPM)]
        [JsonProperty]
        public ValueSimple<string> InfillFSolidAngleList
        {
            get { return _InfillFSolidAngleList; }
            protected set { _InfillFSolidAngleList = value; }
        }

        [DataName("InfillPCellularFillDensity")]
        [DataNameOver("InfillPCellularFillDensityOver")]
        [Default(50)]
        [MinValue(0)]
        [MaxValue(100)]
        [Edition(Edition.DPM)]
        [JsonProperty]
        public ValueMaxMin<int> InfillPCellularFillDensity
        {
            get { return _InfillPCellularFillDensity; }
            protected set { _InfillPCellularFillDensity = value; }
        }

        /// <summary>
        /// Defaults to InfillType.GRID. This setting and the two cellular angle settings after it
        /// are tagged Edition.HighClass, while InfillPCellularFillDensity above is Edition.DPM.
        /// </summary>
        [DataName("InfillPCellularFillType")]
        [DataNameOver("InfillPCellularFillTypeOver")]
        [Default(InfillType.GRID)]
        [Edition(Edition.HighClass)]
        [JsonProperty]
        public ValueSimple<InfillType> InfillPCellularFillType
        {
            get { return _InfillPCellularFillType; }
            protected set { _InfillPCellularFillType = value; }
        }

        /// <summary>
        /// One of the only two double-valued ranged settings, so Default, MinValue and MaxValue use
        /// double literals. Here the range is 0 to 360 with default 0.
        /// </summary>
        [DataName("InfillPCellularFillAngle")]
        [DataNameOver("InfillPCellularFillAngleOver")]
        [Default(0d)]
        [MinValue(0d)]
        [MaxValue(360d)]
        [Edition(Edition.HighClass)]
        [JsonProperty]
        public ValueMaxMin<double> InfillPCellularFillAngle
        {
            get { return _InfillPCellularFillAngle; }
            protected set { _InfillPCellularFillAngle = value; }
        }

        /// <summary>
        /// The step may be negative, from -360 to 360, with default 0.
        /// </summary>
        [DataName("InfillPCellularFillAngleStep")]
        [DataNameOver("InfillPCellularFillAngleStepOver")]
        [Default(0d)]
        [MinValue(-360d)]
        [MaxValue(360d)]
        [Edition(Edition.HighClass)]
        [JsonProperty]
        public ValueMaxMin<double> InfillPCellularFillAngleStep
        {
            get { return _InfillPCellularFillAngleStep; }
            protected set { _InfillPCellularFillAngleStep = value; }
        }

        #endregion

        #region Part3: Инициализация из БД

        /// <summary>
        /// Инициализировать класс на основе <see cref="System.Data.DataRow"/>, полученного через middleware-обращение к БД 
        /// </summary>
        /// <param name="row"><see cref="System.Data.DataRow"/></param>
        public LayupRule(System.Data.DataRow row) : base(row) { }

        #endregion

        #region Part4: Конструкторы

        /// <summary>
        /// Creates a rule under the given parent. This constructor assigns no value property
        /// itself.
        /// </summary>
        public LayupRule(System.Guid parentGuid, bool isTemp) : base(parentGuid, isTemp) { }

        /// <summary>
        /// All copying is left to the base constructor. Unlike the three-argument copy constructor
        /// below, ParentGUID and IsTemp are not reassigned afterwards.
        /// </summary>
        public LayupRule(LayupRule settings) : base(settings) { }

        /// <summary>
        /// Копировать профиль в программе.
        /// </summary>
        /// <param name="parentGuid">GUID элемента СГК, содержащего данный слой</param>
        /// <param name="isTemp">True - профиль временный, False - профиль не временный, будет сохранен в БД</param>
        public LayupRule(LayupRule settings, System.Guid parentGuid, bool isTemp) : base(settings)
        {
            // These assignments run after the base copy, so the given parent and temp flag replace
            // whatever the base copied from settings. Clone relies on this to carry over its own
            // ParentGUID and IsTemp.
            ParentGUID = parentGuid;
            IsTemp = isTemp;
        }
        /// <summary>
        /// Chains to the profile constructor first, so the settings are cloned and SyncEdition and
        /// SetPropertyChangedReference have already run. Only then are the layer index, priority
        /// and heights assigned. The height setters round to thousandths, e.g. a startHeightMM of
        /// 0.30049 is stored as 0.3.
        /// </summary>
        public LayupRule(int layerIndex, int priority, double startHeightMM, double endHeightMM, ProfileSettings profile, 
                        System.Guid parentGuid, bool isTemp) : this(profile, parentGuid, isTemp)
        {
            LayerIndex = layerIndex;
            Priority = priority;

            StartHeightMM = startHeightMM;
            EndHeightMM = endHeightMM;
        }

        /// <summary>
        /// Публичный конструктор для сериализации класса в JSON
        /// </summary>
        public LayupRule()
        {

        }

        /// <summary>
        /// Builds a rule from a profile. LayerIndex, Priority and both heights are not set here and
        /// stay 0 unless a chaining constructor assigns them.
        /// </summary>
        public LayupRule(ProfileSettings profile, System.Guid parentGuid, bool isTemp) : base(parentGuid, isTemp)
        {
            // Each setting is taken through Clone on the profile's value and cast back to the
            // property's declared type. The cast throws InvalidCastException if Clone returns a
            // different type, and a null profile value throws NullReferenceException.
            Inset0Count = (ValueMaxMin<int>)profile.Inset0Count.Clone();
            InsetXPCount = (ValueMaxMin<int>)profile.InsetXPCount.Clone();
            GenerateFiberPerimeters = (ValueSimple<bool>)profile.GenerateFiberPerimeters.Clone();
            InsetFOuterCount = (ValueMaxMin<int>)profile.InsetFOuterCount.Clone();
            InsetFInnerCount = (ValueMaxMin<int>)profile.InsetFInnerCount.Clone();
            InsetXPOuterWithFiberCount = (ValueMaxMin<int>)profile.InsetXPOuterWithFiberCount.Clone();
            InsetXPInnerWithFiberCount = (ValueMaxMin<int>)profile.InsetXPInnerWithFiberCount.Clone();

            GenerateFiberInfill = (ValueSimple<bool>)profile.GenerateFiberInfill.Clone();
            InfillFType = (ValueSimple<FiberInfillType>)profile.InfillFType.Clone();
            InfillFRhombicFillDensity = (ValueMaxMin<int>)profile.InfillFRhombicFillDensity.Clone();
            InfillFRhombicFirstRibAngle = (ValueMaxMin<int>)profile.InfillFRhombicFirstRibAngle.Clone();
            InfillFRhombicSecondRibAngle = (ValueMaxMin<int>)profile.InfillFRhombicSecondRibAngle.Clone();
            InfillFAnisogridFillDensity = (ValueMaxMin<int>)profile.InfillFAnisogridFillDensity.Clone();
            InfillFAnisogridFillAngle = (ValueMaxMin<int>)profile.InfillFAnisogridFillAngle.Clone();
            InfillFAnisogridRibsAngle = (ValueMaxMin<int>)profile.InfillFAnisogridRibsAngle.Clone();
            InfillFIsogridFillDensity = (ValueMaxMin<int>)profile.InfillFIsogridFillDensity.Clone();
            InfillFIsogridFillAngle = (ValueMaxMin<int>)profile.InfillFIsogridFillAngle.Clone();
            InfillFTetragridFillDensity = (ValueMaxMin<int>)profile.InfillFTetragridFillDensity.Clone();
            InfillFTetragridFillAngle = (ValueMaxMin<int>)profile.InfillFTetragridFillAngle.Clone();
            InfillFTetragridRibsAngle = (ValueMaxMin<int>)profile.InfillFTetragridRibsAngle.Clone();
            InfillFTetragridSideAngle = (ValueMaxMin<int>)profile.InfillFTetragridSideAngle.Clone();
            InfillFSolidAngleList = (ValueSimple<string>)profile.InfillFSolidAngleList.Clone();
            InfillPCellularFillDensity = (ValueMaxMin<int>)profile.InfillPCellularFillDensity.Clone();
            InfillPCellularFillType = (ValueSimple<InfillType>)profile.InfillPCellularFillType.Clone();
            InfillPCellularFillAngle = (ValueMaxMin<double>)profile.InfillPCellularFillAngle.Clone();
            InfillPCellularFillAngleStep = (ValueMaxMin<double>)profile.InfillPCellularFillAngleStep.Clone();

            // Called only after every value property has been assigned, so both calls see the full
            // set of settings. SetPropertyChangedReference comes last here, as it does in the
            // reflection constructor.
            SyncEdition();
            SetPropertyChangedReference();
        }

        /// <summary>
        /// Копировать слой в программе.
        /// </summary>
        public LayupRule(LayupRule partLayupRule, System.Guid parentGuid) : base(parentGuid, false)
        {
            // GetProperties returns public properties, including those declared in base classes,
            // and the inherit flag also finds DataNameAttribute on overridden members. This
            // selects every setting above plus LayerIndex, StartHeightMM, EndHeightMM, Priority,
            // ParentGUID and any base property carrying the attribute.
            var properties = GetType().GetProperties().Where(e => e.GetCustomAttributes(typeof(DataNameAttribute), true).Any()).ToList();
            foreach (PropertyInfo property in properties)
            {
                // Value-typed properties such as LayerIndex or Priority come back boxed and are
                // never null, so they always take the copy branch. Only the reference-typed value
                // objects can reach the default fallback.
                var value = property.GetValue(partLayupRule);
                if (value != null)
                {
                    // Only properties declared in LayupRule are copied. ParentGUID counts as
                    // declared here because of its override, so it is excluded by name to keep the
                    // parentGuid passed to the base constructor. ICloneable values are cloned;
                    // plain values such as int and double are assigned as they are. StartHeightMM
                    // and EndHeightMM are assigned through their rounding setters.
                    if (property.DeclaringType == typeof(LayupRule) && property.Name != nameof(ParentGUID))
                        property.SetValue(this, value is ICloneable cloneable ? cloneable.Clone() : value);
                    // This continue also ends handling for non-null properties declared in a base
                    // class, so those are neither copied nor defaulted.
                    continue;
                }
                // A null source value falls back to the property's DefaultAttribute. For example,
                // a null InfillFType on the source becomes FiberInfillType.CELLULAR_ISOGRID. This
                // fallback applies to base-declared properties too.
                var attr = (DefaultAttribute?)property.GetCustomAttribute(typeof(DefaultAttribute));
                var defaultValue = attr?.Value;

                // A property with no DefaultAttribute, or with a null default, is left as the base
                // constructor set it.
                if (defaultValue == null) continue;
                // The raw attribute value is handed to PropertyParserHelper.SetValue rather than
                // to property.SetValue, because reflection would reject a bare int assigned to a
                // ValueMaxMin<int> property.
                PropertyParserHelper.SetValue(property, this, defaultValue);
            }

            // As in the profile constructor, SyncEdition and SetPropertyChangedReference run once,
            // after all assignments are done.
            SyncEdition();
            SetPropertyChangedReference();
        }

        #endregion

        #region Part7: Clone + Equals

        /// <include file='SPECIAL.xml' path='doc/Clone/*'/>
        public LayupRule Clone()
        {
            // Delegates to the copy constructor that takes a parent and temp flag, passing this
            // rule's own ParentGUID and IsTemp so the copy keeps both.
            return new LayupRule(this, ParentGUID, IsTemp);
        }

        /// <include file='SPECIAL.xml' path='doc/Clone_Id/*'/>
        public LayupRule Clone(System.Guid guid)
        {
            // The object initializer runs after the constructor, so the given guid replaces
            // whatever GUID the copy constructor produced.
            return new LayupRule(this, ParentGUID, IsTemp) { GUID = guid };
        }

        /// <include file='SPECIAL.xml' path='doc/Clone/*'/>
        public override bool EqualsWithoutTemp(object obj)
        {
            // The base comparison runs first. The rule's own fields are compared only when it
            // passes.
            if (!base.EqualsWithoutTemp(obj))
                return false;

            var profile = (LayupRule)obj;
            // Heights are compared with an absolute tolerance of 0.00001 rather than exact
            // equality. Since the setters round to thousandths, inputs of 1.2341 and 1.2339 are
            // both stored as 1.234 and compare equal.
            if (profile.Priority != Priority || !(Math.Abs(profile.StartHeightMM - StartHeightMM) < 0.00001) || 
                !(Math.Abs(profile.EndHeightMM - EndHeightMM) < 0.00001) || profile.Priority != Priority)
                return false;
            // LayerIndex is compared last, and exactly.
            return profile.LayerIndex == LayerIndex;
        }

        #endregion

        /// <summary>
        /// Получить стартовую высоту в микронах (микропримечание: псевдоиндекс файла в хранилище G-кодов)
        /// </summary>
        public int StartHeightUM => (int)(StartHeightMM * 1000);
        /// <summary>
        /// Получить конечную высоту в микронах (микропримечание: псевдоиндекс файла в хранилище G-кодов)
        /// </summary>
        public int EndHeightUM => (int)(EndHeightMM * 1000);

        /// <summary>
        /// В каком слое была/будет произведена ламинация. Return {0} if no match.
        /// </summary>
        [DataName("LayerIndex")]
        public int LayerIndex { get => _layerIndex; set => _layerIndex = value; }

        /// <summary>
        /// Высота начала. Return {0} if no match.
        /// </summary>
        [DataName("StartHeightMM")]
        public double StartHeightMM { get => _startHeightMM; set 
            {
                // Math.Round with three digits uses the default midpoint rule, which rounds ties
                // to even; e.g. 12.3456 becomes 12.346. The field is written before
                // OnPropertyChanged, so listeners read the rounded value.
                _startHeightMM = Math.Round(value, 3);
                OnPropertyChanged(nameof(StartHeightMM));
            } 
        }
        /// <summary>
        /// Высота конца. Return {0} if no match.
        /// </summary>
        [DataName("EndHeightMM")]
        public double EndHeightMM
        {
            get => _endHeightMM; set
            {
                // Uses the same rounding and notification order as StartHeightMM. The two heights
                // are set independently, so keeping them in order is up to the caller.
                _endHeightMM = Math.Round(value, 3);
                OnPropertyChanged(nameof(EndHeightMM));
            }
        }
        /// <summary>
        /// Приоритет действия правила в слое. Return {0} if no match.
        /// </summary>
        [DataName("Priority")]
        public int Priority
        {
            get => _priority; set
            {
                // Stored exactly as given, with no rounding or range; EqualsWithoutTemp compares
                // it exactly.
                _priority = value;
                OnPropertyChanged(nameof(Priority));
            }
        }

        #region Parent

        /// <summary>
        /// GUID настроек родителя. В данный момент родитель <see cref="EntityWithLayupData"/> только потому,
        /// что параметр является частью другого параметра, в котором есть ссылка на таблицу со слоями
        /// <para>Return {0} if no match.</para>
        /// </summary>
        [ForeignKey("EntityWithLayupData")]
        [DataName("ParentGUID")]
        [JsonIgnore]
        public override System.Guid ParentGUID
        {
            // JsonIgnore keeps the parent reference out of JSON, so a deserialized rule needs its
            // parent attached separately, for example through SetParentGuid.
            get { return _parentGuid; }
            set
            {
                _parentGuid = value;
                OnPropertyChanged(nameof(ParentGUID));
            }
        }

        /// <summary>
        /// Привязать родителя.
        /// </summary>
        /// <param name="guid">GUID родителя</param>
        public void SetParentGuid(System.Guid guid)
        {
            // Goes through the property setter, so the ParentGUID change notification is raised.
            ParentGUID = guid;
        }

        #endregion


        #region CheckAngleList

        /// <summary>
        /// Проверка строки списка углов.
        /// Функция предназначена, чтобы определить, является ли параметр <see cref="InfillFSolidAngleList"/> корректным.
        /// </summary>
        /// <returns>True - корректный, False - некорректный.</returns>
        [ExcludeFromCodeCoverage]
        public bool CheckAngleList()
        {
            // Only the validity flag is used. A null or empty list counts as valid.
            return CheckAngles(InfillFSolidAngleList.Total).Item1;
        }

        /// <summary>
        /// Получить корректные углы списка углов заполнения фрезерованного слоя.
        /// </summary>
        /// <returns>Углы заполнения фрезерованного слоя</returns>
        [ExcludeFromCodeCoverage]
        public List<int> GetTrueAngles()
        {
            // An invalid list yields a single 0 angle. An empty list is valid and yields an empty
            // list, not a single 0. For example, 0/60/-60 gives 0, 60 and -60, while 0/x gives 0.
            var (flag, angles) = CheckAngles(InfillFSolidAngleList.Total);
            return flag ? angles : new List<int> { 0 };
        }


        /// <summary>
        /// Проверка строки списка углов.
        /// Функция предназначена, чтобы определить, является ли параметр <see cref="InfillFSolidAngleList"/> корректным.
        /// </summary>
        /// <param name="angleStr">Угол</param>
        /// <returns>Логическое значение true или false в первом значении кортежа (True - корректный, False - некорректный). 
        /// Если угол корректный, то углы, получившиеся из списка углов, вернутся во втором значении кортежа.</returns>
        public static (bool,List<int>) CheckAngles(string angleStr, CultureInfo? cultureInfo = null)
        {
            // Without a culture the invariant culture is used, so the decimal separator is a
            // point: 22.5 parses, but 22,5 does not.
            cultureInfo ??= CultureInfo.InvariantCulture;
            var angles = new List<int>();
            // Null or empty input is valid and yields an empty list.
            if (angleStr == null || !angleStr.Any()) return (true, angles);
            // Splitting on the slash keeps empty pieces. So 0//60, or a trailing slash, produces
            // an empty piece that fails both parses and makes the whole list invalid.
            string[] strs = angleStr.Split('/');
            foreach (string str in strs)
            {
                // Only a leading sign and a decimal point are allowed, so spaces, thousands
                // separators and exponents fail both parses. AllowDecimalPoint lets int.TryParse
                // accept 45.0 as 45. A non-zero fraction such as 45.5 fails here and is handled as
                // a double.
                bool isInt = int.TryParse(str, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, cultureInfo, out int angle);
                if (isInt) angles.Add(angle);
                else
                {
                    bool isDouble = double.TryParse(str, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, cultureInfo, out double angleD);
                    // The first bad piece stops parsing and returns false with a null list.
                    // Callers must check the flag before using the list, as GetTrueAngles does.
                    if (!isDouble) return (false, null)!;

                    // Rounds to the nearest integer with ties to even: 22.5 gives 22, 23.5 gives
                    // 24, and -7.6 gives -8. No range is applied, so 400 is kept as 400.
                    angles.Add((int)Math.Round(angleD));
                }
            }
            // Every piece parsed. The angles keep their input order and any duplicates.
            return (true, angles);
        }

        #endregion
    }
}
