/*
 * Holds one settings profile as an immutable record whose init-only properties are set through
 * object initializers, `with` expressions or Newtonsoft.Json deserialization. Most settings come
 * in pairs: a value that always has a default, and a nullable companion with the Over suffix of
 * the same underlying type, left null unless something assigns it. A few members have no
 * companion, namely the identity fields, the approval flag, Inset0PrintOrder and
 * MinLayerTimeForSlowing. Because the type is a record, equality compares every property, so the
 * paired values and companions all count.
 */
using System.Numerics;
using Cyrinia.Aura.Models.Enums;
using Newtonsoft.Json;

namespace Cyrinia.Aura.Models.DTO.Settings;

public partial record ProfileDTO
{
    /// <summary>
    /// The initializer runs on each plain construction, so two profiles built without an explicit
    /// Id get different Guids and never compare equal even with identical settings. A `with` copy
    /// does not rerun initializers and keeps the source Id. Newtonsoft constructs the object first,
    /// so a fresh Guid stays unless the JSON supplies Id.
    /// </summary>
    public Guid Id { get; init; } = Guid.NewGuid();
    /// <summary>
    /// These three links have no default and stay null until assigned, unlike Id, which always
    /// holds a value.
    /// </summary>
    public Guid? CompanyId { get; init; }
    public Guid? UserId { get; init; }
    public Guid? ProjectId { get; init; }
    /// <summary>
    /// A new profile starts at Edition.Develop with Version 0, since an int property without an
    /// initializer takes the type default.
    /// </summary>
    public Edition Edition { get; init; } = Edition.Develop;
    public int Version { get; init; }

    /// <summary>
    /// This flag has no Over companion, so only its single value can vary between profiles.
    /// </summary>
    public bool IsBelmetoApproved { get; init; } = false;

    public string Name { get; init; } = "";
    /// <summary>
    /// Unlike every other companion here, NameOver is a non-nullable string with an initializer. It
    /// therefore cannot be null, so its unset state cannot be told apart by a null check.
    /// </summary>
    public string NameOver { get; init; } = "";

    public bool IsUniversal { get; init; } = false;
    /// <summary>
    /// This starts the paired pattern that runs to the end of the record. The companion is declared
    /// as the nullable form of the base type (bool?, double?, int? or InfillType?) with no
    /// initializer, so it stays null until set, while the base property carries the default.
    /// </summary>
    public bool? IsUniversalOver { get; init; }
    
    public bool GenerateBrim { get; init; } = false;
    public bool? GenerateBrimOver { get; init; }
    
    public bool GenerateBrimInHoles { get; init; } = false;
    public bool? GenerateBrimInHolesOver { get; init; }
    
    public double BrimEWCoeff { get; init; } = 0.8;
    public double? BrimEWCoeffOver { get; init; }
    
    public double BrimExtrusionMultP { get; init; } = 111;
    public double? BrimExtrusionMultPOver { get; init; }
    
    public int BrimLoops { get; init; } = 10;
    public int? BrimLoopsOver { get; init; }
    
    public double BrimDistanceToPart { get; init; } = 0.2;
    public double? BrimDistanceToPartOver { get; init; }
    
    public double InfillFCellularEW { get; init; } = 0.8;
    public double? InfillFCellularEWOver { get; init; }
    
    public double InfillFCellularExtrusionFPercent { get; init; } = 100;
    public double? InfillFCellularExtrusionFPercentOver { get; init; }
    
    public double InfillFCellularSpeedCoeff { get; init; } = 1.0;
    public double? InfillFCellularSpeedCoeffOver { get; init; }
    
    public double InfillFCellularMinSegmentLength { get; init; } = 0.6;
    public double? InfillFCellularMinSegmentLengthOver { get; init; }
    
    public double InfillFCellularExtendIntoPerimeters { get; init; } = 0.0;
    public double? InfillFCellularExtendIntoPerimetersOver { get; init; }
    
    public double InfillPCellularExtrusionMultP { get; init; } = 111.0;
    public double? InfillPCellularExtrusionMultPOver { get; init; }
    
    public double InfillPCellularEWCoeff { get; init; } = 1.0;
    public double? InfillPCellularEWCoeffOver { get; init; }
    
    /// <summary>
    /// The enum setting follows the same pairing, with InfillType? as its companion.
    /// </summary>
    public InfillType InfillPCellularFillType { get; init; } = InfillType.Lines;
    public InfillType? InfillPCellularFillTypeOver { get; init; }
    
    public int InfillPCellularFillDensity { get; init; } = 20;
    public int? InfillPCellularFillDensityOver { get; init; }
    
    public double InfillPCellularFillAngle { get; init; } = 0;
    public double? InfillPCellularFillAngleOver { get; init; }
    
    public double InfillPCellularFillAngleStep { get; init; } = 0;
    public double? InfillPCellularFillAngleStepOver { get; init; }
    
    public int InfillPCellularSpeed { get; init; } = 100;
    public int? InfillPCellularSpeedOver { get; init; }
    
    /// <summary>
    /// Inset0PrintOrder is declared without an Over companion, breaking the pairing used by the
    /// Inset0 settings around it.
    /// </summary>
    public int Inset0PrintOrder { get; init; } = 3;

    public double Inset0ExtrusionMultP { get; init; } = 111.0;
    public double? Inset0ExtrusionMultPOver { get; init; }
    
    public double Inset0EWCoeff { get; init; } = 1.0;
    public double? Inset0EWCoeffOver { get; init; }

    public int Inset0Count { get; init; } = 3;
    public int? Inset0CountOver { get; init; }
    
    public int Inset0Speed { get; init; } = 100;
    public int? Inset0SpeedOver { get; init; }

    public double OuterContourExpansion { get; init; } = 0;
    public double? OuterContourExpansionOver { get; init; }
    
    public double HolesExpansion { get; init; } = 0;
    public double? HolesExpansionOver { get; init; }

    public double FLExtrusionMultP { get; init; } = 94;
    public double? FLExtrusionMultPOver { get; init; }

    public double FlewCoeff { get; init; } = 1.0;
    public double? FlewCoeffOver { get; init; }

    public double FLThickness { get; init; } = 0.2;
    public double? FLThicknessOver { get; init; }

    public int FLSpeed { get; init; } = 100;
    public int? FLSpeedOver { get; init; }

    public double FiberFLExtrusionMultP { get; init; } = 100;
    public double? FiberFLExtrusionMultPOver { get; init; }

    public double FiberFlewCoeff { get; init; } = 0.0;
    public double? FiberFlewCoeffOver { get; init; }

    public double FiberFLThickness { get; init; } = 0.2;
    public double? FiberFLThicknessOver { get; init; }

    public double FiberFLSpeedCoeff { get; init; } = 1.0;
    public double? FiberFLSpeedCoeffOver { get; init; }

    public bool GenerateSupportTopInterface { get; init; } = false;
    public bool? GenerateSupportTopInterfaceOver { get; init; }
    
    public bool GenerateSupportBottomInterface { get; init; } = false;
    public bool? GenerateSupportBottomInterfaceOver { get; init; }

    public int SupportTopInterfaceLayerCount { get; init; } = 5;
    public int? SupportTopInterfaceLayerCountOver { get; init; }
    
    public int SupportBottomInterfaceLayerCount { get; init; } = 3;
    public int? SupportBottomInterfaceLayerCountOver { get; init; }

    public double SupportInterfaceExtrusionMultrP { get; init; } = 94.0;
    public double? SupportInterfaceExtrusionMultrPOver { get; init; }

    public int SupportInterfaceShellLoopsCount { get; init; } = 1;
    public int? SupportInterfaceShellLoopsCountOver { get; init; }
    
    public double SupportInterfaceEWCoeff { get; init; } = 1.0;
    public double? SupportInterfaceEWCoeffOver { get; init; }
    
    public int SupportInterfaceFillDensity { get; init; } = 100;
    public int? SupportInterfaceFillDensityOver { get; init; }
    
    public int SupportInterfaceSpeed { get; init; } = 100;
    public int? SupportInterfaceSpeedOver { get; init; }
    
    public InfillType SupportInterfaceFillType { get; init; } = InfillType.Lines;
    public InfillType? SupportInterfaceFillTypeOver { get; init; }
    
    public double MacroLayerHeight { get; init; } = 1.4;
    public double? MacroLayerHeightOver { get; init; }
    
    /// <summary>
    /// These ratios are ints paired with int? companions, while MacroLayerHeight beside them is a
    /// double with a double? companion. Any arithmetic combining them mixes integer and floating
    /// types.
    /// </summary>
    public int Inset0RatioToMacro { get; init; } = 15;
    public int? Inset0RatioToMacroOver { get; init; }
    
    public int InsetXPRatioToMacro { get; init; } = 15;
    public int? InsetXPRatioToMacroOver { get; init; }
    
    public int InfillRatioToMacro { get; init; } = 40;
    public int? InfillRatioToMacroOver { get; init; }
    
    public int SupportThickRatioToMacro { get; init; } = 12;
    public int? SupportThickRatioToMacroOver { get; init; }
    
    /// <summary>
    /// The travel switches from here to DoWipeNozzle all default to false, with null companions.
    /// </summary>
    public bool DoZHop { get; init; } = false;
    public bool? DoZHopOver { get; init; }
    
    public bool DoAvoidCrossingPerimeters { get; init; } = false;
    public bool? DoAvoidCrossingPerimetersOver { get; init; }
    
    public double AvoidCrossingInnerOffsetCoeff { get; init; } = 0.4;
    public double? AvoidCrossingInnerOffsetCoeffOver { get; init; }
    
    public double AvoidCrossingOuterOffsetCoeff { get; init; } = 0.8;
    public double? AvoidCrossingOuterOffsetCoeffOver { get; init; }
    
    public bool DoRetractOnlyWhenCrossingPerimeters { get; init; } = false;
    public bool? DoRetractOnlyWhenCrossingPerimetersOver { get; init; }
    
    public bool DoRetractOnLayerChange { get; init; } = false;
    public bool? DoRetractOnLayerChangeOver { get; init; }
    
    public bool DoCoastAtEnd { get; init; } = false;
    public bool? DoCoastAtEndOver { get; init; }
    
    public bool DoWipeNozzle { get; init; } = false;
    public bool? DoWipeNozzleOver { get; init; }

    public double InfillExtensionIntoPerimeters { get; init; } = 0;
    public double? InfillExtensionIntoPerimetersOver { get; init; }

    /// <summary>
    /// This final member has no Over companion, like Inset0PrintOrder, and defaults to 6.
    /// </summary>
    public int MinLayerTimeForSlowing { get; init; } = 6;
}
