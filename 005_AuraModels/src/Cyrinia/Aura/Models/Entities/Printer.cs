/*
 * Holds one printer's settings as pairs: a base value such as AreaSizeX, and a nullable "Over"
 * twin such as AreaSizeXOver that carries a pending replacement. A new instance comes from Create
 * or from the full constructor. Create fills the base values from PrinterLimits defaults and
 * leaves every twin null, while the full constructor takes each value and twin as given.
 * FixChanges commits each non-null twin onto its base value and then calls ResetChanges, which
 * nulls every twin. Calling ResetChanges alone discards the pending edits instead. Id, Edition,
 * IsBelmetoApproved and Version have no twin, and neither method touches them.
 */
using System;
using System.Collections.Generic;
using Cyrinia.Aura.Models.Enums;
using Cyrinia.Aura.Models.Limits;

namespace Cyrinia.Aura.Models.Entities
{
    /// <summary>
    /// Base setting properties are non-nullable. Any that a constructor or Create does not assign
    /// read as their type default: 0, false, or null for strings.
    /// </summary>
    public class Printer : ISetting
    {
        /// <summary>
        /// Names of the override properties, built with nameof so that renaming a property updates
        /// its entry at compile time. This list and the bodies of FixChanges and ResetChanges cover
        /// the same 39 properties in the same order. Adding a setting means adding its name here, a
        /// line to each of those methods, a parameter pair to the full constructor and a default in
        /// Create. Otherwise the new twin is neither committed nor cleared. The list is static, so
        /// every Printer shares one instance.
        /// </summary>
        public static readonly List<string> OverPropertyNames = new()
        {
            nameof(NameOver), nameof(TravelSpeedXYOver), nameof(TravelSpeedZOver), nameof(AreaSizeXOver),
            nameof(AreaSizeYOver), nameof(AreaSizeZOver), nameof(HomeXPositionOver), nameof(HomeYPositionOver),
            nameof(HomeZPositionOver), nameof(HasHeatedChamberOver), nameof(HeatedChamberIndexOver),
            nameof(ChamberHeatupSpeedOver), nameof(HasHeatedTableOver), nameof(TableHeatupSpeedOver),
            nameof(AdditionalRetractOver), nameof(DoUnretractBeforeToolChangeOver), nameof(ZLiftOnToolchangeOver),
            nameof(UseAccelerationsOver), nameof(Inset0AccelerationOver), nameof(RegularAccelerationOver),
            nameof(UseJerksOver), nameof(Inset0JerkOver), nameof(RegularJerkOver), nameof(KinematicsTypeOver),
            nameof(BlocksBufferSizeOver), nameof(DefaultAccelerationRetractOver), nameof(DefaultAccelerationXOver),
            nameof(DefaultAccelerationYOver), nameof(DefaultAccelerationZOver), nameof(DefaultAccelerationEOver),
            nameof(DefaultJerkXOver), nameof(DefaultJerkYOver), nameof(DefaultJerkZOver), nameof(DefaultJerkEOver),
            nameof(PostprocessorTypeOver), nameof(UseRelativeExtrusionDistancesOver), nameof(StartGCodeOver),
            nameof(EndGCodeOver), nameof(DescriptionOver)
        };
        /// <summary>
        /// Backing field for Id. It is readonly, so only the constructors assign it, and the Guid
        /// stays fixed for the object's lifetime.
        /// </summary>
        private readonly Guid _id;
        /// <summary>
        /// Backing field for Edition. It is readonly like _id, so the private init accessor can
        /// write it only during construction or in an object initializer inside this class, as
        /// Create does.
        /// </summary>
        private readonly Edition _edition;
        public virtual Guid Id => _id;
        private readonly bool _isBelmetoApproved;
        public Edition Edition { get => _edition; private init => _edition = value; }
        /// <summary>
        /// Set from the constructor argument, or explicitly to false by Create. Because the
        /// accessor is init-only and private, nothing can change it after construction.
        /// </summary>
        public virtual bool IsBelmetoApproved { get => _isBelmetoApproved; private init => _isBelmetoApproved = value; }
        // To be updated manually during version change.
        public virtual int Version { get; set; }

        /// <summary>
        /// Name holds the committed value and NameOver the pending one. FixChanges copies NameOver
        /// here only when it is not null.
        /// </summary>
        public virtual string Name { get; set; }

        /// <summary>
        /// String twins use null to mean no pending change, so only a null NameOver is skipped. Any
        /// other text, whatever it contains, overwrites Name on FixChanges.
        /// </summary>
        public virtual string NameOver { get; set; }

        public virtual int TravelSpeedXY { get; set; }
        /// <summary>
        /// Value-type twins are nullable: null means no override, and FixChanges tests HasValue.
        /// For example, TravelSpeedXY 150 with TravelSpeedXYOver 200 becomes 200 after FixChanges,
        /// while a null TravelSpeedXYOver leaves it at 150.
        /// </summary>
        public virtual int? TravelSpeedXYOver { get; set; }

        public virtual int TravelSpeedZ { get; set; }
        public virtual int? TravelSpeedZOver { get; set; }

        public virtual double AreaSizeX { get; set; }
        public virtual double? AreaSizeXOver { get; set; }

        public virtual double AreaSizeY { get; set; }
        public virtual double? AreaSizeYOver { get; set; }

        public virtual double AreaSizeZ { get; set; }
        public virtual double? AreaSizeZOver { get; set; }

        public virtual double HomeXPosition { get; set; }
        public virtual double? HomeXPositionOver { get; set; }

        public virtual double HomeYPosition { get; set; }
        public virtual double? HomeYPositionOver { get; set; }

        public virtual double HomeZPosition { get; set; }
        public virtual double? HomeZPositionOver { get; set; }

        public virtual bool HasHeatedChamber { get; set; }
        public virtual bool? HasHeatedChamberOver { get; set; }

        /// <summary>
        /// HeatedChamberIndex and its twin are committed independently of HasHeatedChamber.
        /// FixChanges does not check one against the other.
        /// </summary>
        public virtual int HeatedChamberIndex { get; set; }
        public virtual int? HeatedChamberIndexOver { get; set; }

        public virtual double ChamberHeatupSpeed { get; set; }
        public virtual double? ChamberHeatupSpeedOver { get; set; }

        public virtual bool HasHeatedTable { get; set; }
        public virtual bool? HasHeatedTableOver { get; set; }

        public virtual double TableHeatupSpeed { get; set; }
        public virtual double? TableHeatupSpeedOver { get; set; }

        public virtual double AdditionalRetract { get; set; }
        public virtual double? AdditionalRetractOver { get; set; }

        public virtual bool DoUnretractBeforeToolChange { get; set; }
        public virtual bool? DoUnretractBeforeToolChangeOver { get; set; }

        public virtual double ZLiftOnToolchange { get; set; }
        public virtual double? ZLiftOnToolchangeOver { get; set; }

        /// <summary>
        /// UseAccelerations and the acceleration values are separate settings. FixChanges commits
        /// each one on its own, so an acceleration override is applied even when UseAccelerations
        /// ends up false.
        /// </summary>
        public virtual bool UseAccelerations { get; set; }
        public virtual bool? UseAccelerationsOver { get; set; }

        public virtual int Inset0Acceleration { get; set; }
        public virtual int? Inset0AccelerationOver { get; set; }
        
        public virtual int RegularAcceleration { get; set; }
        public virtual int? RegularAccelerationOver { get; set; }

        public virtual bool UseJerks { get; set; }
        public virtual bool? UseJerksOver { get; set; }

        public virtual int Inset0Jerk { get; set; }
        public virtual int? Inset0JerkOver { get; set; }
    
        public virtual int RegularJerk { get; set; }
        public virtual int? RegularJerkOver { get; set; }

        /// <summary>
        /// Enum twins are nullable, so null stays distinct from every enum value, including the one
        /// numbered 0. FixChanges copies any non-null value without checking that it is a defined
        /// member.
        /// </summary>
        public virtual KinematicsType KinematicsType { get; set; }
        public virtual KinematicsType? KinematicsTypeOver { get; set; }

        public virtual int BlocksBufferSize { get; set; }
        public virtual int? BlocksBufferSizeOver { get; set; }

        public virtual double DefaultAccelerationRetract { get; set; }
        public virtual double? DefaultAccelerationRetractOver { get; set; }

        public virtual double DefaultAccelerationX { get; set; }
        public virtual double? DefaultAccelerationXOver { get; set; }

        public virtual double DefaultAccelerationY { get; set; }
        public virtual double? DefaultAccelerationYOver { get; set; }

        public virtual double DefaultAccelerationZ { get; set; }
        public virtual double? DefaultAccelerationZOver { get; set; }

        public virtual double DefaultAccelerationE { get; set; }
        public virtual double? DefaultAccelerationEOver { get; set; }

        public virtual double DefaultJerkX { get; set; }
        public virtual double? DefaultJerkXOver { get; set; }

        public virtual double DefaultJerkY { get; set; }
        public virtual double? DefaultJerkYOver { get; set; }

        public virtual double DefaultJerkZ { get; set; }
        public virtual double? DefaultJerkZOver { get; set; }

        public virtual double DefaultJerkE { get; set; }
        public virtual double? DefaultJerkEOver { get; set; }

        public virtual PostprocessorType PostprocessorType { get; set; }
        public virtual PostprocessorType? PostprocessorTypeOver { get; set; }

        public virtual bool UseRelativeExtrusionDistances { get; set; }
        public virtual bool? UseRelativeExtrusionDistancesOver { get; set; }

        /// <summary>
        /// StartGCode and EndGCode are plain strings stored exactly as given. This class neither
        /// parses nor checks the text.
        /// </summary>
        public virtual string StartGCode { get; set; }
        public virtual string StartGCodeOver { get; set; }
        
        public virtual string EndGCode { get; set; }
        public virtual string EndGCodeOver { get; set; }

        public virtual string Description { get; set; }
        public virtual string DescriptionOver { get; set; }

        // Necessary for NH
        protected Printer()
        {
            // Purposefully do nothing here
        }


        /// <summary>
        /// Builds a printer with every value supplied by the caller, twins included, so an object
        /// created with pending overrides can later be committed or reset. Arguments come in
        /// value-then-twin order, and swapping two of the same type still compiles, so check the
        /// order when adding a pair. Edition and IsBelmetoApproved go through their private init
        /// accessors, which a constructor may call. _id is assigned directly because Id has no
        /// setter.
        /// </summary>
        public Printer(Guid id, Edition edition, bool isBelmetoApproved, int version, string name, string nameOver, int travelSpeedXY, int? travelSpeedXYOver, int travelSpeedZ,
            int? travelSpeedZOver, double areaSizeX, double? areaSizeXOver, double areaSizeY, double? areaSizeYOver, double areaSizeZ, double? areaSizeZOver,
            double homeXPosition, double? homeXPositionOver, double homeYPosition, double? homeYPositionOver, double homeZPosition, double? homeZPositionOver,
            bool hasHeatedChamber, bool? hasHeatedChamberOver, int heatedChamberIndex, int? heatedChamberIndexOver, double chamberHeatupSpeed, double? chamberHeatupSpeedOver,
            bool hasHeatedTable, bool? hasHeatedTableOver, double tableHeatupSpeed, double? tableHeatupSpeedOver, double additionalRetract, double? additionalRetractOver,
            bool doUnretractBeforeToolChange, bool? doUnretractBeforeToolChangeOver, double zLiftOnToolchange, double? zLiftOnToolchangeOver, bool useAccelerations, bool? useAccelerationsOver,
            int inset0Acceleration, int? inset0AccelerationOver, int regularAcceleration, int? regularAccelerationOver, bool useJerks, bool? useJerksOver,
            int inset0Jerk, int? inset0JerkOver, int regularJerk, int? regularJerkOver, KinematicsType kinematicsType, KinematicsType? kinematicsTypeOver,
            int blocksBufferSize, int? blocksBufferSizeOver, double defaultAccelerationRetract, double? defaultAccelerationRetractOver, double defaultAccelerationX, double? defaultAccelerationXOver,
            double defaultAccelerationY, double? defaultAccelerationYOver, double defaultAccelerationZ, double? defaultAccelerationZOver, double defaultAccelerationE, double? defaultAccelerationEOver,
            double defaultJerkX, double? defaultJerkXOver, double defaultJerkY, double? defaultJerkYOver, double defaultJerkZ, double? defaultJerkZOver,
            double defaultJerkE, double? defaultJerkEOver, PostprocessorType postprocessorType, PostprocessorType? postprocessorTypeOver, bool useRelativeExtrusionDistances, bool? useRelativeExtrusionDistancesOver,
            string startGCode, string startGCodeOver, string endGCode, string endGCodeOver, string description, string descriptionOver)
        {
            _id = id;
            Edition = edition;
            IsBelmetoApproved = isBelmetoApproved;
            Version = version;
            Name = name;
            NameOver = nameOver;
            TravelSpeedXY = travelSpeedXY;
            TravelSpeedXYOver = travelSpeedXYOver;
            TravelSpeedZ = travelSpeedZ;
            TravelSpeedZOver = travelSpeedZOver;
            AreaSizeX = areaSizeX;
            AreaSizeXOver = areaSizeXOver;
            AreaSizeY = areaSizeY;
            AreaSizeYOver = areaSizeYOver;
            AreaSizeZ = areaSizeZ;
            AreaSizeZOver = areaSizeZOver;
            HomeXPosition = homeXPosition;
            HomeXPositionOver = homeXPositionOver;
            HomeYPosition = homeYPosition;
            HomeYPositionOver = homeYPositionOver;
            HomeZPosition = homeZPosition;
            HomeZPositionOver = homeZPositionOver;
            HasHeatedChamber = hasHeatedChamber;
            HasHeatedChamberOver = hasHeatedChamberOver;
            HeatedChamberIndex = heatedChamberIndex;
            HeatedChamberIndexOver = heatedChamberIndexOver;
            ChamberHeatupSpeed = chamberHeatupSpeed;
            ChamberHeatupSpeedOver = chamberHeatupSpeedOver;
            HasHeatedTable = hasHeatedTable;
            HasHeatedTableOver = hasHeatedTableOver;
            TableHeatupSpeed = tableHeatupSpeed;
            TableHeatupSpeedOver = tableHeatupSpeedOver;
            AdditionalRetract = additionalRetract;
            AdditionalRetractOver = additionalRetractOver;
            DoUnretractBeforeToolChange = doUnretractBeforeToolChange;
            DoUnretractBeforeToolChangeOver = doUnretractBeforeToolChangeOver;
            ZLiftOnToolchange = zLiftOnToolchange;
            ZLiftOnToolchangeOver = zLiftOnToolchangeOver;
            UseAccelerations = useAccelerations;
            UseAccelerationsOver = useAccelerationsOver;
            Inset0Acceleration = inset0Acceleration;
            Inset0AccelerationOver = inset0AccelerationOver;
            RegularAcceleration = regularAcceleration;
            RegularAccelerationOver = regularAccelerationOver;
            UseJerks = useJerks;
            UseJerksOver = useJerksOver;
            Inset0Jerk = inset0Jerk;
            Inset0JerkOver = inset0JerkOver;
            RegularJerk = regularJerk;
            RegularJerkOver = regularJerkOver;
            KinematicsType = kinematicsType;
            KinematicsTypeOver = kinematicsTypeOver;
            BlocksBufferSize = blocksBufferSize;
            BlocksBufferSizeOver = blocksBufferSizeOver;
            DefaultAccelerationRetract = defaultAccelerationRetract;
            DefaultAccelerationRetractOver = defaultAccelerationRetractOver;
            DefaultAccelerationX = defaultAccelerationX;
            DefaultAccelerationXOver = defaultAccelerationXOver;
            DefaultAccelerationY = defaultAccelerationY;
            DefaultAccelerationYOver = defaultAccelerationYOver;
            DefaultAccelerationZ = defaultAccelerationZ;
            DefaultAccelerationZOver = defaultAccelerationZOver;
            DefaultAccelerationE = defaultAccelerationE;
            DefaultAccelerationEOver = defaultAccelerationEOver;
            DefaultJerkX = defaultJerkX;
            DefaultJerkXOver = defaultJerkXOver;
            DefaultJerkY = defaultJerkY;
            DefaultJerkYOver = defaultJerkYOver;
            DefaultJerkZ = defaultJerkZ;
            DefaultJerkZOver = defaultJerkZOver;
            DefaultJerkE = defaultJerkE;
            DefaultJerkEOver = defaultJerkEOver;
            PostprocessorType = postprocessorType;
            PostprocessorTypeOver = postprocessorTypeOver;
            UseRelativeExtrusionDistances = useRelativeExtrusionDistances;
            UseRelativeExtrusionDistancesOver = useRelativeExtrusionDistancesOver;
            StartGCode = startGCode;
            StartGCodeOver = startGCodeOver;
            EndGCode = endGCode;
            EndGCodeOver = endGCodeOver;
            Description = description;
            DescriptionOver = descriptionOver;
        }

        /// <summary>
        /// Sets only the identifier, so every other property keeps its type default until Create's
        /// object initializer fills it. The constructor is private, so outside this class only
        /// Create reaches it.
        /// </summary>
        private Printer(Guid id)
        {
            _id = id;
        }

        /// <summary>
        /// Commits pending edits: each twin that holds a value replaces its base value, and null
        /// twins leave the base untouched. For example, AreaSizeX 200 with AreaSizeXOver 250 and
        /// AreaSizeZOver null ends with AreaSizeX at 250, AreaSizeZ unchanged, and both twins null.
        /// Calling it again with no new twins changes nothing.
        /// </summary>
        public virtual void FixChanges()
        {
            // The four string pairs (Name, StartGCode, EndGCode, Description) are tested with !=
            // null instead of HasValue, because string is a reference type rather than a nullable
            // value type.
            if (NameOver != null) Name = NameOver;
            if (TravelSpeedXYOver.HasValue) TravelSpeedXY = TravelSpeedXYOver.Value;
            if (TravelSpeedZOver.HasValue) TravelSpeedZ = TravelSpeedZOver.Value;
            if (AreaSizeXOver.HasValue) AreaSizeX = AreaSizeXOver.Value;
            if (AreaSizeYOver.HasValue) AreaSizeY = AreaSizeYOver.Value;
            if (AreaSizeZOver.HasValue) AreaSizeZ = AreaSizeZOver.Value;
            if (HomeXPositionOver.HasValue) HomeXPosition = HomeXPositionOver.Value;
            if (HomeYPositionOver.HasValue) HomeYPosition = HomeYPositionOver.Value;
            if (HomeZPositionOver.HasValue) HomeZPosition = HomeZPositionOver.Value;
            if (HasHeatedChamberOver.HasValue) HasHeatedChamber = HasHeatedChamberOver.Value;
            if (HeatedChamberIndexOver.HasValue) HeatedChamberIndex = HeatedChamberIndexOver.Value;
            if (ChamberHeatupSpeedOver.HasValue) ChamberHeatupSpeed = ChamberHeatupSpeedOver.Value;
            if (HasHeatedTableOver.HasValue) HasHeatedTable = HasHeatedTableOver.Value;
            if (TableHeatupSpeedOver.HasValue) TableHeatupSpeed = TableHeatupSpeedOver.Value;
            if (AdditionalRetractOver.HasValue) AdditionalRetract = AdditionalRetractOver.Value;
            if (DoUnretractBeforeToolChangeOver.HasValue) DoUnretractBeforeToolChange = DoUnretractBeforeToolChangeOver.Value;
            if (ZLiftOnToolchangeOver.HasValue) ZLiftOnToolchange = ZLiftOnToolchangeOver.Value;
            if (UseAccelerationsOver.HasValue) UseAccelerations = UseAccelerationsOver.Value;
            if (Inset0AccelerationOver.HasValue) Inset0Acceleration = Inset0AccelerationOver.Value;
            if (RegularAccelerationOver.HasValue) RegularAcceleration = RegularAccelerationOver.Value;
            if (UseJerksOver.HasValue) UseJerks = UseJerksOver.Value;
            if (Inset0JerkOver.HasValue) Inset0Jerk = Inset0JerkOver.Value;
            if (RegularJerkOver.HasValue) RegularJerk = RegularJerkOver.Value;
            if (KinematicsTypeOver.HasValue) KinematicsType = KinematicsTypeOver.Value;
            if (BlocksBufferSizeOver.HasValue) BlocksBufferSize = BlocksBufferSizeOver.Value;
            if (DefaultAccelerationRetractOver.HasValue) DefaultAccelerationRetract = DefaultAccelerationRetractOver.Value;
            if (DefaultAccelerationXOver.HasValue) DefaultAccelerationX = DefaultAccelerationXOver.Value;
            if (DefaultAccelerationYOver.HasValue) DefaultAccelerationY = DefaultAccelerationYOver.Value;
            if (DefaultAccelerationZOver.HasValue) DefaultAccelerationZ = DefaultAccelerationZOver.Value;
            if (DefaultAccelerationEOver.HasValue) DefaultAccelerationE = DefaultAccelerationEOver.Value;
            if (DefaultJerkXOver.HasValue) DefaultJerkX = DefaultJerkXOver.Value;
            if (DefaultJerkYOver.HasValue) DefaultJerkY = DefaultJerkYOver.Value;
            if (DefaultJerkZOver.HasValue) DefaultJerkZ = DefaultJerkZOver.Value;
            if (DefaultJerkEOver.HasValue) DefaultJerkE = DefaultJerkEOver.Value;
            if (PostprocessorTypeOver.HasValue) PostprocessorType = PostprocessorTypeOver.Value;
            if (UseRelativeExtrusionDistancesOver.HasValue) UseRelativeExtrusionDistances = UseRelativeExtrusionDistancesOver.Value;
            if (StartGCodeOver != null) StartGCode = StartGCodeOver;
            if (EndGCodeOver != null) EndGCode = EndGCodeOver;
            if (DescriptionOver != null) Description = DescriptionOver;

            // Clearing comes last so that every twin is read before it is nulled. Calling
            // ResetChanges first would discard the edits and commit nothing. Without this call,
            // the twins would still report pending changes after being applied.
            ResetChanges();
        }
        /// <summary>
        /// Drops every pending edit by nulling all twins and leaves the base values as they were.
        /// For example, RegularJerk 10 with RegularJerkOver 20 keeps 10 and loses the 20.
        /// FixChanges relies on this method to finish, so a twin missing here would survive a
        /// commit.
        /// </summary>
        public virtual void ResetChanges()
        {
            NameOver = null;
            TravelSpeedXYOver = null;
            TravelSpeedZOver = null;
            AreaSizeXOver = null;
            AreaSizeYOver = null;
            AreaSizeZOver = null;
            HomeXPositionOver = null;
            HomeYPositionOver = null;
            HomeZPositionOver = null;
            HasHeatedChamberOver = null;
            HeatedChamberIndexOver = null;
            ChamberHeatupSpeedOver = null;
            HasHeatedTableOver = null;
            TableHeatupSpeedOver = null;
            AdditionalRetractOver = null;
            DoUnretractBeforeToolChangeOver = null;
            ZLiftOnToolchangeOver = null;
            UseAccelerationsOver = null;
            Inset0AccelerationOver = null;
            RegularAccelerationOver = null;
            UseJerksOver = null;
            Inset0JerkOver = null;
            RegularJerkOver = null;
            KinematicsTypeOver = null; // Is enum
            BlocksBufferSizeOver = null;
            DefaultAccelerationRetractOver = null;
            DefaultAccelerationXOver = null;
            DefaultAccelerationYOver = null;
            DefaultAccelerationZOver = null;
            DefaultAccelerationEOver = null;
            DefaultJerkXOver = null;
            DefaultJerkYOver = null;
            DefaultJerkZOver = null;
            DefaultJerkEOver = null;
            PostprocessorTypeOver = null; // Is enum
            UseRelativeExtrusionDistancesOver = null;
            StartGCodeOver = null;
            EndGCodeOver = null;
            DescriptionOver = null;
        }
        
        /// <summary>
        /// Builds a fresh printer with a new random Guid and takes each base value from the
        /// DefaultValue of the matching entry in a new PrinterLimits. Twins are not set, so they
        /// start null and nothing is pending, and the collection properties start as empty lists. A
        /// property added later gets only its type default here unless a line is added to this
        /// initializer.
        /// </summary>
        public static Printer Create()
        {
            var limits = new PrinterLimits();
            // The private constructor fixes Id first, and the initializer then runs the setters.
            // These include the private init accessors for Edition and IsBelmetoApproved, which
            // are allowed here because the initializer sits inside the class.
            return new Printer(Guid.NewGuid())
            {
                IsBelmetoApproved = false,
                Version = limits.Version.DefaultValue,
                Edition = limits.Edition.DefaultValue,
                Name = limits.Name.DefaultValue,
                TravelSpeedXY = limits.TravelSpeedXY.DefaultValue,
                TravelSpeedZ = limits.TravelSpeedZ.DefaultValue,
                AreaSizeX = limits.AreaSizeX.DefaultValue,
                AreaSizeY = limits.AreaSizeY.DefaultValue,
                AreaSizeZ = limits.AreaSizeZ.DefaultValue,
                HomeXPosition = limits.HomeXPosition.DefaultValue,
                HomeYPosition = limits.HomeYPosition.DefaultValue,
                HomeZPosition = limits.HomeZPosition.DefaultValue,
                HasHeatedChamber = limits.HasHeatedChamber.DefaultValue,
                HeatedChamberIndex = limits.HeatedChamberIndex.DefaultValue,
                ChamberHeatupSpeed = limits.ChamberHeatupSpeed.DefaultValue,
                HasHeatedTable = limits.HasHeatedTable.DefaultValue,
                TableHeatupSpeed = limits.TableHeatupSpeed.DefaultValue,
                AdditionalRetract = limits.AdditionalRetract.DefaultValue,
                DoUnretractBeforeToolChange = limits.DoUnretractBeforeToolChange.DefaultValue,
                ZLiftOnToolchange = limits.ZLiftOnToolChange.DefaultValue,
                UseAccelerations = limits.UseAccelerations.DefaultValue,
                Inset0Acceleration = limits.Inset0Acceleration.DefaultValue,
                RegularAcceleration = limits.RegularAcceleration.DefaultValue,
                UseJerks = limits.UseJerks.DefaultValue,
                Inset0Jerk = limits.Inset0Jerk.DefaultValue,
                RegularJerk = limits.RegularJerk.DefaultValue,
                KinematicsType = limits.KinematicsType.DefaultValue,
                BlocksBufferSize = limits.BlocksBufferSize.DefaultValue,
                DefaultAccelerationRetract = limits.DefaultAccelerationRetract.DefaultValue,
                DefaultAccelerationX = limits.DefaultAccelerationX.DefaultValue,
                DefaultAccelerationY = limits.DefaultAccelerationY.DefaultValue,
                DefaultAccelerationZ = limits.DefaultAccelerationZ.DefaultValue,
                DefaultAccelerationE = limits.DefaultAccelerationE.DefaultValue,
                DefaultJerkX = limits.DefaultJerkX.DefaultValue,
                DefaultJerkY = limits.DefaultJerkY.DefaultValue,
                DefaultJerkZ = limits.DefaultJerkZ.DefaultValue,
                DefaultJerkE = limits.DefaultJerkE.DefaultValue,
                PostprocessorType = limits.PostprocessorType.DefaultValue,
                UseRelativeExtrusionDistances = limits.UseRelativeExtrusionDistances.DefaultValue,
                StartGCode = limits.StartGCode.DefaultValue,
                EndGCode = limits.EndGCode.DefaultValue,
                Description = limits.Description.DefaultValue
            };
        }

        /// <summary>
        /// The property initializer runs for every constructor, including the protected one, so any
        /// new Printer enumerates an empty sequence rather than null. The property is typed
        /// IEnumerable, so through this type callers can replace the whole collection but not add
        /// items to it.
        /// </summary>
        public IEnumerable<Slot> Slots { get; set; } = new List<Slot>();

        /// <summary>
        /// The extruder collections start empty in the same way as Slots. FixChanges and
        /// ResetChanges do not visit any of the three collections, so they leave the related
        /// objects untouched.
        /// </summary>
        public IEnumerable<ExtruderP> ExtruderPs { get; set; } = new List<ExtruderP>();
        public IEnumerable<ExtruderC> ExtruderCs { get; set; } = new List<ExtruderC>();
    }
}
