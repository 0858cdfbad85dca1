using System;
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Models.DTO.Settings;

public partial record ProfileDTO
{
    /// <summary>
    /// Profile ID.
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// Company ID.
    /// </summary>
    public Guid? CompanyId { get; set; }

    /// <summary>
    /// User ID.
    /// </summary>
    public Guid? UserId { get; set; }

    /// <summary>
    /// Project ID.
    /// </summary>
    public Guid? ProjectId { get; set; }

    /// <summary>
    /// Profile edition.
    /// </summary>
    public Edition Edition { get; set; }

    /// <summary>
    /// Profile version.
    /// </summary>
    public int Version { get; set; }

    /// <summary>
    /// Whether the profile is approved by the vendor.
    /// </summary>
    public bool IsBelmetoApproved { get; set; }

    /// <summary>
    /// Profile name.
    /// </summary>
    public string Name { get; set; } = default!;

    /// <summary>
    /// Profile name override.
    /// </summary>
    public string? NameOver { get; set; }

    /// <summary>
    /// Whether the profile is universal.
    /// </summary>
    public bool IsUniversal { get; set; }

    /// <summary>
    /// Whether the profile is universal, override.
    /// </summary>
    public bool? IsUniversalOver { get; set; }

    /// <summary>
    /// Whether generate brim.
    /// </summary>
    public bool GenerateBrim { get; set; }

    /// <summary>
    /// Whether generate brim, override.
    /// </summary>
    public bool? GenerateBrimOver { get; set; }

    /// <summary>
    /// Whether generate brim in holes.
    /// </summary>
    public bool GenerateBrimInHoles { get; set; }

    /// <summary>
    /// Whether generate brim in holes, override.
    /// </summary>
    public bool? GenerateBrimInHolesOver { get; set; }

    /// <summary>
    /// Profile brim extrusion width coefficient and layer height ratio.
    /// </summary>
    public double BrimEWCoeff { get; set; }

    /// <summary>
    /// Profile brim extrusion width coefficient and layer height ratio.
    /// </summary>
    public double? BrimEWCoeffOver { get; set; }

    /// <summary>
    /// Profile brim extrusion multiplication.
    /// </summary>
    public double BrimExtrusionMultP { get; set; }

    /// <summary>
    /// Profile brim extrusion multiplication.
    /// </summary>
    public double? BrimExtrusionMultPOver { get; set; }

    /// <summary>
    /// Profile brim loops.
    /// </summary>
    public int BrimLoops { get; set; }

    /// <summary>
    /// Profile brim loops override.
    /// </summary>
    public int? BrimLoopsOver { get; set; }

    /// <summary>
    /// Profile brim distance to part.
    /// </summary>
    public double BrimDistanceToPart { get; set; }

    /// <summary>
    /// Profile brim distance to part override.
    /// </summary>
    public double? BrimDistanceToPartOver { get; set; }

    /// <summary>
    /// Profile ew for cellular-infill.
    /// </summary>
    public double InfillFCellularEW { get; set; }

    /// <summary>
    /// Profile ew for cellular-infill.
    /// </summary>
    public double? InfillFCellularEWOver { get; set; }

    /// <summary>
    /// Profile fraction for cellular-infill.
    /// </summary>
    public double InfillFCellularExtrusionFPercent { get; set; }

    /// <summary>
    /// Profile fraction for cellular-infill.
    /// </summary>
    public double? InfillFCellularExtrusionFPercentOver { get; set; }

    /// <summary>
    /// Profile speed coefficient for cellular-infill.
    /// </summary>
    public double InfillFCellularSpeedCoeff { get; set; }

    /// <summary>
    /// Profile speed coefficient for cellular-infill.
    /// </summary>
    public double? InfillFCellularSpeedCoeffOver { get; set; }

    /// <summary>
    /// Profile min segment length for cellular-infill.
    /// </summary>
    public double InfillFCellularMinSegmentLength { get; set; }

    /// <summary>
    /// Profile min segment length for cellular-infill.
    /// </summary>
    public double? InfillFCellularMinSegmentLengthOver { get; set; }

    /// <summary>
    /// Extend into perimeters for F infill cellular.
    /// </summary>
    public double InfillFCellularExtendIntoPerimeters { get; set; }

    /// <summary>
    /// Profile extend into perimeters for cellular-infill.
    /// </summary>
    public double? InfillFCellularExtendIntoPerimetersOver { get; set; }

    /// <summary>
    /// Profile extrusion multiplication for infill cellular.
    /// </summary>
    public double InfillPCellularExtrusionMultP { get; set; }

    /// <summary>
    /// Profile extrusion multiplication for infill cellular, override.
    /// </summary>
    public double? InfillPCellularExtrusionMultPOver { get; set; }

    /// <summary>
    /// Profile extrusion width coefficient for infill cellular.
    /// </summary>
    public double InfillPCellularEWCoeff { get; set; }

    /// <summary>
    /// Profile extrusion width coefficient for infill cellular, override.
    /// </summary>
    public double? InfillPCellularEWCoeffOver { get; set; }

    /// <summary>
    /// Profile fill type for infill cellular.
    /// </summary>
    public InfillType InfillPCellularFillType { get; set; }

    /// <summary>
    /// Profile fill type for infill cellular, override.
    /// </summary>
    public InfillType? InfillPCellularFillTypeOver { get; set; }

    /// <summary>
    /// Profile fill density for infill cellular.
    /// </summary>
    public int InfillPCellularFillDensity { get; set; }

    /// <summary>
    /// Profile fill density for infill cellular, override.
    /// </summary>
    public int? InfillPCellularFillDensityOver { get; set; }

    /// <summary>
    /// Profile fill angle for infill cellular.
    /// </summary>
    public double InfillPCellularFillAngle { get; set; }

    /// <summary>
    /// Profile fill angle for infill cellular, override.
    /// </summary>
    public double? InfillPCellularFillAngleOver { get; set; }

    /// <summary>
    /// Profile fill angle step for infill p cellular.
    /// </summary>
    public double InfillPCellularFillAngleStep { get; set; }

    /// <summary>
    /// Profile fill angle step for infill p cellular, override.
    /// </summary>
    public double? InfillPCellularFillAngleStepOver { get; set; }

    /// <summary>
    /// Profile infill speed for infill cellular.
    /// </summary>
    public int InfillPCellularSpeed { get; set; }

    /// <summary>
    /// Profile infill speed for infill cellular, override.
    /// </summary>
    public int? InfillPCellularSpeedOver { get; set; }

    /// <summary>
    /// Profile inset0 print order.
    /// </summary>
    public int Inset0PrintOrder { get; set; }

    /// <summary>
    /// Profile inset extrusion multiplication.
    /// </summary>
    public double Inset0ExtrusionMultP { get; set; }

    /// <summary>
    /// Profile inset extrusion multiplication, override.
    /// </summary>
    public double? Inset0ExtrusionMultPOver { get; set; }

    /// <summary>
    /// Profile inset extrusion width coefficient and layer height ratio.
    /// </summary>
    public double Inset0EWCoeff { get; set; }

    /// <summary>
    /// Profile inset extrusion width coefficient and layer height ratio.
    /// </summary>
    public double? Inset0EWCoeffOver { get; set; }

    /// <summary>
    /// Profile inset0 count.
    /// </summary>
    public int Inset0Count { get; set; }

    /// <summary>
    /// Profile inset0 count, override.
    /// </summary>
    public int? Inset0CountOver { get; set; }

    /// <summary>
    /// Profile inset0 speed.
    /// </summary>
    public int Inset0Speed { get; set; }

    /// <summary>
    /// Profile inset0 speed, override.
    /// </summary>
    public int? Inset0SpeedOver { get; set; }

    /// <summary>
    /// Profile outer contour extension.
    /// </summary>
    public double OuterContourExpansion { get; set; }

    /// <summary>
    /// Profile outer contour extension.
    /// </summary>
    public double? OuterContourExpansionOver { get; set; }

    /// <summary>
    /// Profile holes extension.
    /// </summary>
    public double HolesExpansion { get; set; }

    /// <summary>
    /// Profile holes extension.
    /// </summary>
    public double? HolesExpansionOver { get; set; }

    /// <summary>
    /// Profile fermat spiral infill extrusion multiplication.
    /// </summary>
    public double FLExtrusionMultP { get; set; }

    /// <summary>
    /// Profile fermat spiral infill extrusion multiplication, override.
    /// </summary>
    public double? FLExtrusionMultPOver { get; set; }

    /// <summary>
    /// Fermat spiral fly coeff.
    /// </summary>
    public double FlewCoeff { get; set; }

    /// <summary>
    /// Fermat spiral fly coeff.
    /// </summary>
    public double? FlewCoeffOver { get; set; }

    /// <summary>
    /// Profile fermat spiral layer height.
    /// </summary>
    public double FLThickness { get; set; }

    /// <summary>
    /// Profile fermat spiral layer height, override.
    /// </summary>
    public double? FLThicknessOver { get; set; }

    /// <summary>
    /// Profile speed for fermat spiral.
    /// </summary>
    public int FLSpeed { get; set; }

    /// <summary>
    /// Profile speed for fermat spiral.
    /// </summary>
    public int? FLSpeedOver { get; set; }

    /// <summary>
    /// Profile fiber fermat spiral extrusion multiplication.
    /// </summary>
    public double FiberFLExtrusionMultP { get; set; }

    /// <summary>
    /// Profile fiber fermat spiral extrusion multiplication, override.
    /// </summary>
    public double? FiberFLExtrusionMultPOver { get; set; }

    /// <summary>
    /// Fermat spiral fly coeff.
    /// </summary>
    public double FiberFlewCoeff { get; set; }

    /// <summary>
    /// Fermat spiral fly coeff, override.
    /// </summary>
    public double? FiberFlewCoeffOver { get; set; }

    /// <summary>
    /// Profile fermat spiral layer height.
    /// </summary>
    public double FiberFLThickness { get; set; }

    /// <summary>
    /// Profile fermat spiral layer height, override.
    /// </summary>
    public double? FiberFLThicknessOver { get; set; }

    /// <summary>
    /// Fermat spiral speed coeff.
    /// </summary>
    public double FiberFLSpeedCoeff { get; set; }

    /// <summary>
    /// Fermat spiral speed coeff, override.
    /// </summary>
    public double? FiberFLSpeedCoeffOver { get; set; }

    /// <summary>
    /// Whether generate support top interface.
    /// </summary>
    public bool GenerateSupportTopInterface { get; set; }

    /// <summary>
    /// Whether generate support top interface, override.
    /// </summary>
    public bool? GenerateSupportTopInterfaceOver { get; set; }

    /// <summary>
    /// Whether generate support bottom interface.
    /// </summary>
    public bool GenerateSupportBottomInterface { get; set; }

    /// <summary>
    /// Whether generate support bottom interface, override.
    /// </summary>
    public bool? GenerateSupportBottomInterfaceOver { get; set; }

    /// <summary>
    /// Number of support top interface layers.
    /// </summary>
    public int SupportTopInterfaceLayerCount { get; set; }

    /// <summary>
    /// Number of support top interface layers, override.
    /// </summary>
    public int? SupportTopInterfaceLayerCountOver { get; set; }

    /// <summary>
    /// Number of support bottom interface layers.
    /// </summary>
    public int SupportBottomInterfaceLayerCount { get; set; }

    /// <summary>
    /// Number of support bottom interface layers, override.
    /// </summary>
    public int? SupportBottomInterfaceLayerCountOver { get; set; }

    /// <summary>
    /// Support interface extrusion multiplication.
    /// </summary>
    public double SupportInterfaceExtrusionMultrP { get; set; }

    /// <summary>
    /// Support interface extrusion multiplication, override.
    /// </summary>
    public double? SupportInterfaceExtrusionMultrPOver { get; set; }

    /// <summary>
    /// Support interface shell loops count.
    /// </summary>
    public int SupportInterfaceShellLoopsCount { get; set; }

    /// <summary>
    /// Support interface shell loops count, override.
    /// </summary>
    public int? SupportInterfaceShellLoopsCountOver { get; set; }

    /// <summary>
    /// Support interface extrusion width coefficient.
    /// </summary>
    public double SupportInterfaceEWCoeff { get; set; }

    /// <summary>
    /// Support interface extrusion width coefficient, override.
    /// </summary>
    public double? SupportInterfaceEWCoeffOver { get; set; }

    /// <summary>
    /// Support interface fill density.
    /// </summary>
    public int SupportInterfaceFillDensity { get; set; }

    /// <summary>
    /// Support interface fill density, override.
    /// </summary>
    public int? SupportInterfaceFillDensityOver { get; set; }

    /// <summary>
    /// Support interface speed.
    /// </summary>
    public int SupportInterfaceSpeed { get; set; }

    /// <summary>
    /// Support interface speed, override.
    /// </summary>
    public int? SupportInterfaceSpeedOver { get; set; }

    /// <summary>
    /// Support interface fill type.
    /// </summary>
    public InfillType SupportInterfaceFillType { get; set; }

    /// <summary>
    /// Support interface fill type, override.
    /// </summary>
    public InfillType? SupportInterfaceFillTypeOver { get; set; }

    /// <summary>
    /// Profile macro layer height.
    /// </summary>
    public double MacroLayerHeight { get; set; }

    /// <summary>
    /// Profile macro layer height, override.
    /// </summary>
    public double? MacroLayerHeightOver { get; set; }

    /// <summary>
    /// Profile inset0 ratio to macro.
    /// </summary>
    public int Inset0RatioToMacro { get; set; }

    /// <summary>
    /// Inset0RatioToMacroOver.
    /// </summary>
    public int? Inset0RatioToMacroOver { get; set; }

    /// <summary>
    /// Profile macro inset ratio to macro.
    /// </summary>
    public int InsetXPRatioToMacro { get; set; }

    /// <summary>
    /// InsetXPRatioToMacroOver.
    /// </summary>
    public int? InsetXPRatioToMacroOver { get; set; }

    /// <summary>
    /// Profile infill ratio to macro.
    /// </summary>
    public int InfillRatioToMacro { get; set; }

    /// <summary>
    /// InfillRatioToMacroOver.
    /// </summary>
    public int? InfillRatioToMacroOver { get; set; }

    /// <summary>
    /// Profile support thicness ratio to macro.
    /// </summary>
    public int SupportThickRatioToMacro { get; set; }

    /// <summary>
    /// SupportThickRatioToMacroOver.
    /// </summary>
    public int? SupportThickRatioToMacroOver { get; set; }

    /// <summary>
    /// Whether the Z hop operation is needed.
    /// </summary>
    public bool DoZHop { get; set; }

    /// <summary>
    /// DoZHopOver.
    /// </summary>
    public bool? DoZHopOver { get; set; }

    /// <summary>
    /// DoAvoidCrossingPerimeters.
    /// </summary>
    public bool DoAvoidCrossingPerimeters { get; set; }

    /// <summary>
    /// DoAvoidCrossingPerimetersOver.
    /// </summary>
    public bool? DoAvoidCrossingPerimetersOver { get; set; }

    /// <summary>
    /// AvoidCrossingInnerOffsetCoeff.
    /// </summary>
    public double AvoidCrossingInnerOffsetCoeff { get; set; }

    /// <summary>
    /// AvoidCrossingInnerOffsetCoeffOver.
    /// </summary>
    public double? AvoidCrossingInnerOffsetCoeffOver { get; set; }

    /// <summary>
    /// AvoidCrossingOuterOffsetCoeff.
    /// </summary>
    public double AvoidCrossingOuterOffsetCoeff { get; set; }

    /// <summary>
    /// AvoidCrossingOuterOffsetCoeffOver.
    /// </summary>
    public double? AvoidCrossingOuterOffsetCoeffOver { get; set; }

    /// <summary>
    /// Whether retract only when crossing perimeters.
    /// </summary>
    public bool DoRetractOnlyWhenCrossingPerimeters { get; set; }

    /// <summary>
    /// Whether retract only when crossing perimeters, override.
    /// </summary>
    public bool? DoRetractOnlyWhenCrossingPerimetersOver { get; set; }

    /// <summary>
    /// Whether retract on layer change.
    /// </summary>
    public bool DoRetractOnLayerChange { get; set; }

    /// <summary>
    /// Whether retract on layer change, override.
    /// </summary>
    public bool? DoRetractOnLayerChangeOver { get; set; }

    /// <summary>
    /// Whether coast at end.
    /// </summary>
    public bool DoCoastAtEnd { get; set; }

    /// <summary>
    /// Whether coast at end, override.
    /// </summary>
    public bool? DoCoastAtEndOver { get; set; }

    /// <summary>
    /// Whether wipe nozzle.
    /// </summary>
    public bool DoWipeNozzle { get; set; }

    /// <summary>
    /// Whether wipe nozzle, override.
    /// </summary>
    public bool? DoWipeNozzleOver { get; set; }

    /// <summary>
    /// Infill extension into perimeters.
    /// </summary>
    public double InfillExtensionIntoPerimeters { get; set; }

    /// <summary>
    /// Infill extension into perimeters, override.
    /// </summary>
    public double? InfillExtensionIntoPerimetersOver { get; set; }

    /// <summary>
    /// Min layer time for slowing.
    /// </summary>
    public int MinLayerTimeForSlowing { get; set; }

    /// <summary>
    /// Min layer time for slowing, override.
    /// </summary>
    public int? MinLayerTimeForSlowingOver { get; set; }

    /// <summary>
    /// Trim gap ratio.
    /// </summary>
    public double TrimGapRatio { get; set; }

    /// <summary>
    /// Trim gap ratio, override.
    /// </summary>
    public double? TrimGapRatioOver { get; set; }

    /// <summary>
    /// Start G-code.
    /// </summary>
    public string StartGcode { get; set; } = default!;

    /// <summary>
    /// Start G-code, override.
    /// </summary>
    public string? StartGcodeOver { get; set; }

    /// <summary>
    /// End G-code.
    /// </summary>
    public string EndGCode { get; set; } = default!;

    /// <summary>
    /// End G-code, override.
    /// </summary>
    public string? EndGCodeOver { get; set; }

    /// <summary>
    /// Profile description.
    /// </summary>
    public string Description { get; set; } = default!;

    /// <summary>
    /// Profile description, override.
    /// </summary>
    public string? DescriptionOver { get; set; }

    /// <summary>
    /// Whether generate overhang insets.
    /// </summary>
    public bool GenerateOverhangInsets { get; set; }

    /// <summary>
    /// Whether generate overhang insets, override.
    /// </summary>
    public bool? GenerateOverhangInsetsOver { get; set; }

    /// <summary>
    /// Overhang inset flow multiplier.
    /// </summary>
    public double OverhangInsetPFlowMultiplier { get; set; }

    /// <summary>
    /// Overhang inset flow multiplier, override.
    /// </summary>
    public double? OverhangInsetPFlowMultiplierOver { get; set; }

    /// <summary>
    /// Overhang inset speed.
    /// </summary>
    public int OverhangInsetPSpeed { get; set; }

    /// <summary>
    /// Overhang inset speed, override.
    /// </summary>
    public int? OverhangInsetPSpeedOver { get; set; }

    /// <summary>
    /// Whether generate overhang infill.
    /// </summary>
    public bool GenerateOverhangInfill { get; set; }

    /// <summary>
    /// Whether generate overhang infill, override.
    /// </summary>
    public bool? GenerateOverhangInfillOver { get; set; }

    /// <summary>
    /// Overhang infill temperature shift.
    /// </summary>
    public int OverhangInfillTemperatureShift { get; set; }

    /// <summary>
    /// Overhang infill temperature shift, override.
    /// </summary>
    public int? OverhangInfillTemperatureShiftOver { get; set; }

    /// <summary>
    /// Overhang infill extrusion multiplication.
    /// </summary>
    public double OverhangInfillPExtrusionMult { get; set; }

    /// <summary>
    /// Overhang infill extrusion multiplication, override.
    /// </summary>
    public double? OverhangInfillPExtrusionMultOver { get; set; }

    /// <summary>
    /// Overhang infill speed.
    /// </summary>
    public int OverhangInfillPSpeed { get; set; }

    /// <summary>
    /// Overhang infill speed, override.
    /// </summary>
    public int? OverhangInfillPSpeedOver { get; set; }

    /// <summary>
    /// Overhang infill fan speed.
    /// </summary>
    public int OverhangInfillPFanSpeed { get; set; }

    /// <summary>
    /// Overhang infill fan speed, override.
    /// </summary>
    public int? OverhangInfillPFanSpeedOver { get; set; }

    /// <summary>
    /// Whether the fan speed is overridden for overhang infill.
    /// </summary>
    public bool OverhangInfillPOverrideFanSpeed { get; set; }

    /// <summary>
    /// Whether the fan speed is overridden for overhang infill, override.
    /// </summary>
    public bool? OverhangInfillPOverrideFanSpeedOver { get; set; }

    /// <summary>
    /// Profile macro inset extrusion multiplication.
    /// </summary>
    public double InsetXPExtrusionMultP { get; set; }

    /// <summary>
    /// Profile macro inset extrusion multiplication, override.
    /// </summary>
    public double? InsetXPExtrusionMultPOver { get; set; }

    /// <summary>
    /// A multiplier that increases the extrusion of the perimeter of holes within the XP infill area.
    /// </summary>
    public double InsetXPEWCoeff { get; set; }

    /// <summary>
    /// A multiplier that increases the extrusion of the perimeter of holes within the XP infill area, override.
    /// </summary>
    public double? InsetXPEWCoeffOver { get; set; }

    /// <summary>
    /// Profile macro inset pcount.
    /// </summary>
    public int InsetXPCount { get; set; }

    /// <summary>
    /// Profile macro inset pcount, override.
    /// </summary>
    public int? InsetXPCountOver { get; set; }

    /// <summary>
    /// Profile macro inset pspeed.
    /// </summary>
    public int InsetXPSpeed { get; set; }

    /// <summary>
    /// Profile macro inset pspeed, override.
    /// </summary>
    public int? InsetXPSpeedOver { get; set; }

    /// <summary>
    /// Whether the Z hop operation is needed after fiber cut.
    /// </summary>
    public bool FiberDoZHopAfterCut { get; set; }

    /// <summary>
    /// Whether the Z hop operation is needed after fiber cut, override.
    /// </summary>
    public bool? FiberDoZHopAfterCutOver { get; set; }

    /// <summary>
    /// Profile folow fiber print order.
    /// </summary>
    public FiberPrintOrder FiberPrintOrder { get; set; }

    /// <summary>
    /// Profile folow fiber print order, override.
    /// </summary>
    public FiberPrintOrder? FiberPrintOrderOver { get; set; }

    /// <summary>
    /// Profile folow fiber max start speed.
    /// </summary>
    public int FiberStartMaxSpeed { get; set; }

    /// <summary>
    /// Profile folow fiber overmax start speed.
    /// </summary>
    public int? FiberStartMaxSpeedOver { get; set; }

    /// <summary>
    /// Profile folow fiber min start speed.
    /// </summary>
    public int FiberStartMinSpeed { get; set; }

    /// <summary>
    /// Profile folow fiber overmin start speed.
    /// </summary>
    public int? FiberStartMinSpeedOver { get; set; }

    /// <summary>
    /// Profile folow fiber min limit start speed.
    /// </summary>
    public int FiberStartMinLimitSpeed { get; set; }

    /// <summary>
    /// Profile folow fiber overmin limit start speed.
    /// </summary>
    public int? FiberStartMinLimitSpeedOver { get; set; }

    /// <summary>
    /// Profile folow fiber max normal speed.
    /// </summary>
    public int FiberNormalMaxSpeed { get; set; }

    /// <summary>
    /// Profile folow fiber overmax normal speed.
    /// </summary>
    public int? FiberNormalMaxSpeedOver { get; set; }

    /// <summary>
    /// Profile folow fiber min normal speed.
    /// </summary>
    public int FiberNormalMinSpeed { get; set; }

    /// <summary>
    /// Profile folow fiber overmin normal speed.
    /// </summary>
    public int? FiberNormalMinSpeedOver { get; set; }

    /// <summary>
    /// Profile folow fiber min limit normal speed.
    /// </summary>
    public int FiberNormalMinLimitSpeed { get; set; }

    /// <summary>
    /// Profile folow fiber overmin normal limit speed.
    /// </summary>
    public int? FiberNormalMinLimitSpeedOver { get; set; }

    /// <summary>
    /// Profile folow fiber max finish speed.
    /// </summary>
    public int FiberFinishMaxSpeed { get; set; }

    /// <summary>
    /// Profile folow fiber overmax finish speed.
    /// </summary>
    public int? FiberFinishMaxSpeedOver { get; set; }

    /// <summary>
    /// Profile folow fiber min finish speed.
    /// </summary>
    public int FiberFinishMinSpeed { get; set; }

    /// <summary>
    /// Profile folow fiber overmin finish speed.
    /// </summary>
    public int? FiberFinishMinSpeedOver { get; set; }

    /// <summary>
    /// Profile folow fiber min limit finish speed.
    /// </summary>
    public int FiberFinishMinLimitSpeed { get; set; }

    /// <summary>
    /// Profile folow fiber overmin limit finish speed.
    /// </summary>
    public int? FiberFinishMinLimitSpeedOver { get; set; }

    /// <summary>
    /// Whether the speed should be overridden for the correction segment.
    /// </summary>
    public bool OverrideCorrectionSegmentSpeed { get; set; }

    /// <summary>
    /// Whether the speed should be overridden for the correction segment, override.
    /// </summary>
    public bool? OverrideCorrectionSegmentSpeedOver { get; set; }

    /// <summary>
    /// Correction move speed.
    /// </summary>
    public double CorrectionMoveSpeed { get; set; }

    /// <summary>
    /// Correction move speed, override.
    /// </summary>
    public double? CorrectionMoveSpeedOver { get; set; }

    /// <summary>
    /// Correction move fiber feedrate.
    /// </summary>
    public double CorrectionMoveFiberFeedrate { get; set; }

    /// <summary>
    /// Correction move fiber feedrate, override.
    /// </summary>
    public double? CorrectionMoveFiberFeedrateOver { get; set; }

    /// <summary>
    /// Min radius which can be passed at correction move speed.
    /// </summary>
    public double FiberMinRadius { get; set; }

    /// <summary>
    /// Min radius which can be passed at correction move speed, override.
    /// </summary>
    public double? FiberMinRadiusOver { get; set; }

    /// <summary>
    /// Max length of one segment for correction move.
    /// </summary>
    public double FiberMaxArcSegmentLength { get; set; }

    /// <summary>
    /// Max length of one segment for correction move, override.
    /// </summary>
    public double? FiberMaxArcSegmentLengthOver { get; set; }

    /// <summary>
    /// Fiber start length.
    /// </summary>
    public double FiberStartLength { get; set; }

    /// <summary>
    /// Fiber start length, override.
    /// </summary>
    public double? FiberStartLengthOver { get; set; }

    /// <summary>
    /// Min length for normal speed for correction move.
    /// </summary>
    public double FiberSlowLength { get; set; }

    /// <summary>
    /// Min length for normal speed for correction move, override.
    /// </summary>
    public double? FiberSlowLengthOver { get; set; }

    /// <summary>
    /// Profile tension length.
    /// </summary>
    public double FiberTensionLength { get; set; }

    /// <summary>
    /// Profile tension length overridden.
    /// </summary>
    public double? FiberTensionLengthOver { get; set; }

    /// <summary>
    /// Profile tension feed rate.
    /// </summary>
    public double FiberTensionFeedrate { get; set; }

    /// <summary>
    /// Profile tension feed rate overridden.
    /// </summary>
    public double? FiberTensionFeedrateOver { get; set; }

    /// <summary>
    /// Profile tension release fraction.
    /// </summary>
    public double FiberTensionReleaseFraction { get; set; }

    /// <summary>
    /// Profile tension release fraction overridden.
    /// </summary>
    public double? FiberTensionReleaseFractionOver { get; set; }

    /// <summary>
    /// Profile fiber after cut extrusion multiplication.
    /// </summary>
    public double FiberAfterCutExtrusionMultP { get; set; }

    /// <summary>
    /// Profile fiber after cut extrusion multiplication over.
    /// </summary>
    public double? FiberAfterCutExtrusionMultPOver { get; set; }

    /// <summary>
    /// Is need generate fiber infill.
    /// </summary>
    public bool GenerateFiberInfill { get; set; }

    /// <summary>
    /// Is need generate fiber infill, override.
    /// </summary>
    public bool? GenerateFiberInfillOver { get; set; }

    /// <summary>
    /// Fiber infill type.
    /// </summary>
    public FiberInfillType InfillFType { get; set; }

    /// <summary>
    /// Fiber infill type, override.
    /// </summary>
    public FiberInfillType? InfillFTypeOver { get; set; }

    /// <summary>
    /// Profile rhombic fill density.
    /// </summary>
    public int InfillFRhombicFillDensity { get; set; }

    /// <summary>
    /// Profile rhombic fill density, override.
    /// </summary>
    public int? InfillFRhombicFillDensityOver { get; set; }

    /// <summary>
    /// Profile first rib angle for rhombic-infill.
    /// </summary>
    public int InfillFRhombicFirstRibAngle { get; set; }

    /// <summary>
    /// Profile first rib angle for rhombic-infill, override.
    /// </summary>
    public int? InfillFRhombicFirstRibAngleOver { get; set; }

    /// <summary>
    /// Profile second rib angle for rhombic-infill.
    /// </summary>
    public int InfillFRhombicSecondRibAngle { get; set; }

    /// <summary>
    /// Profile second rib angle for rhombic-infill, override.
    /// </summary>
    public int? InfillFRhombicSecondRibAngleOver { get; set; }

    /// <summary>
    /// Profile fill density for anisogrid-infill.
    /// </summary>
    public int InfillFAnisogridFillDensity { get; set; }

    /// <summary>
    /// Profile fill density for anisogrid-infill, override.
    /// </summary>
    public int? InfillFAnisogridFillDensityOver { get; set; }

    /// <summary>
    /// Profile fill angle for anisogrid-infill.
    /// </summary>
    public int InfillFAnisogridFillAngle { get; set; }

    /// <summary>
    /// Profile fill angle for anisogrid-infill, override.
    /// </summary>
    public int? InfillFAnisogridFillAngleOver { get; set; }

    /// <summary>
    /// Ribs angle for anisogrid-infill.
    /// </summary>
    public int InfillFAnisogridRibsAngle { get; set; }

    /// <summary>
    /// Ribs angle for anisogrid-infill, override.
    /// </summary>
    public int? InfillFAnisogridRibsAngleOver { get; set; }

    /// <summary>
    /// Profile fill density for isogrid-infill.
    /// </summary>
    public int InfillFIsogridFillDensity { get; set; }

    /// <summary>
    /// Profile fill density for isogrid-infill, override.
    /// </summary>
    public int? InfillFIsogridFillDensityOver { get; set; }

    /// <summary>
    /// Profile fill angle for isogrid-infill.
    /// </summary>
    public int InfillFIsogridFillAngle { get; set; }

    /// <summary>
    /// Profile fill angle for isogrid-infill, override.
    /// </summary>
    public int? InfillFIsogridFillAngleOver { get; set; }

    /// <summary>
    /// Profile fill density for tetragrid-infill.
    /// </summary>
    public int InfillFTetragridFillDensity { get; set; }

    /// <summary>
    /// Profile fill density for tetragrid-infill, override.
    /// </summary>
    public int? InfillFTetragridFillDensityOver { get; set; }

    /// <summary>
    /// Profile fill angle for tetragrid-infill.
    /// </summary>
    public int InfillFTetragridFillAngle { get; set; }

    /// <summary>
    /// Profile fill angle for tetragrid-infill, override.
    /// </summary>
    public int? InfillFTetragridFillAngleOver { get; set; }

    /// <summary>
    /// Ribs angle for tetragrid-infill.
    /// </summary>
    public int InfillFTetragridRibsAngle { get; set; }

    /// <summary>
    /// Ribs angle for tetragrid-infill, override.
    /// </summary>
    public int? InfillFTetragridRibsAngleOver { get; set; }

    /// <summary>
    /// Side angle for tetragrid-infill.
    /// </summary>
    public int InfillFTetragridSideAngle { get; set; }

    /// <summary>
    /// Side angle for tetragrid-infill, override.
    /// </summary>
    public int? InfillFTetragridSideAngleOver { get; set; }

    /// <summary>
    /// Angle list for solid-infill.
    /// </summary>
    public string InfillFSolidAngleList { get; set; } = default!;

    /// <summary>
    /// Angle list for solid-infill, override.
    /// </summary>
    public string? InfillFSolidAngleListOver { get; set; }

    /// <summary>
    /// Ribs placement style for anisogrid-infill.
    /// </summary>
    public AnisogridRibPlacement InfillFAnisogridRibPlacement { get; set; }

    /// <summary>
    /// Ribs placement style for anisogrid-infill, override.
    /// </summary>
    public AnisogridRibPlacement? InfillFAnisogridRibPlacementOver { get; set; }

    /// <summary>
    /// Whether generate fiber perimeters.
    /// </summary>
    public bool GenerateFiberPerimeters { get; set; }

    /// <summary>
    /// Whether generate fiber perimeters, override.
    /// </summary>
    public bool? GenerateFiberPerimetersOver { get; set; }

    /// <summary>
    /// The number of outer fiber perimeters.
    /// </summary>
    public int InsetFOuterCount { get; set; }

    /// <summary>
    /// The number of outer fiber perimeters, override.
    /// </summary>
    public int? InsetFOuterCountOver { get; set; }

    /// <summary>
    /// The number of inner fiber perimeters.
    /// </summary>
    public int InsetFInnerCount { get; set; }

    /// <summary>
    /// The number of inner fiber perimeters, override.
    /// </summary>
    public int? InsetFInnerCountOver { get; set; }

    /// <summary>
    /// The number of outer perimeters within the XP infill area with fibers is generated.
    /// </summary>
    public int InsetXPOuterWithFiberCount { get; set; }

    /// <summary>
    /// The number of outer perimeters within the XP infill area with fibers is generated, override.
    /// </summary>
    public int? InsetXPOuterWithFiberCountOver { get; set; }

    /// <summary>
    /// The number of inner perimeters within the XP infill area with fibers is generated.
    /// </summary>
    public int InsetXPInnerWithFiberCount { get; set; }

    /// <summary>
    /// The number of inner perimeters within the XP infill area with fibers is generated, override.
    /// </summary>
    public int? InsetXPInnerWithFiberCountOver { get; set; }

    /// <summary>
    /// Fiber inset extrusion width coefficient.
    /// </summary>
    public double InsetXFEW { get; set; }

    /// <summary>
    /// Fiber inset extrusion width coefficient, override.
    /// </summary>
    public double? InsetXFEWOver { get; set; }

    /// <summary>
    /// Fiber inset extrusion multiplication.
    /// </summary>
    public double InsetXFExtrusionFPercent { get; set; }

    /// <summary>
    /// Fiber inset extrusion multiplication, override.
    /// </summary>
    public double? InsetXFExtrusionFPercentOver { get; set; }

    /// <summary>
    /// Fiber inset speed coefficient.
    /// </summary>
    public double InsetXFSpeedCoeff { get; set; }

    /// <summary>
    /// Fiber inset speed coefficient, override.
    /// </summary>
    public double? InsetXFSpeedCoeffOver { get; set; }

    /// <summary>
    /// Minimum perimeter length.
    /// </summary>
    public double MinimumPerimeterLength { get; set; }

    /// <summary>
    /// Minimum perimeter length, override.
    /// </summary>
    public double? MinimumPerimeterLengthOver { get; set; }

    /// <summary>
    /// Whether generate skirt.
    /// </summary>
    public bool GenerateSkirt { get; set; }

    /// <summary>
    /// Whether generate skirt, override.
    /// </summary>
    public bool? GenerateSkirtOver { get; set; }

    /// <summary>
    /// Skirt extrusion multiplication.
    /// </summary>
    public double SkirtExtrusionMultP { get; set; }

    /// <summary>
    /// Skirt extrusion multiplication, override.
    /// </summary>
    public double? SkirtExtrusionMultPOver { get; set; }

    /// <summary>
    /// Skirt distance.
    /// </summary>
    public double SkirtDistance { get; set; }

    /// <summary>
    /// Skirt distance, override.
    /// </summary>
    public double? SkirtDistanceOver { get; set; }

    /// <summary>
    /// Number of skirt loops.
    /// </summary>
    public int SkirtLoops { get; set; }

    /// <summary>
    /// Number of skirt loops, override.
    /// </summary>
    public int? SkirtLoopsOver { get; set; }

    /// <summary>
    /// Profile ew for solid-infill.
    /// </summary>
    public double InfillFSolidEW { get; set; }

    /// <summary>
    /// Profile ew for solid-infill.
    /// </summary>
    public double? InfillFSolidEWOver { get; set; }

    /// <summary>
    /// Profile fraction for solid-infill.
    /// </summary>
    public double InfillFSolidExtrusionFPercent { get; set; }

    /// <summary>
    /// Profile fraction for solid-infill.
    /// </summary>
    public double? InfillFSolidExtrusionFPercentOver { get; set; }

    /// <summary>
    /// Profile speed coefficient for solid-infill.
    /// </summary>
    public double InfillFSolidSpeedCoeff { get; set; }

    /// <summary>
    /// Profile speed coefficient for solid-infill, override.
    /// </summary>
    public double? InfillFSolidSpeedCoeffOver { get; set; }

    /// <summary>
    /// Profile min segment length for solid-infill.
    /// </summary>
    public double InfillFSolidMinSegmentLength { get; set; }

    /// <summary>
    /// Profile min segment length for solid-infill, override.
    /// </summary>
    public double? InfillFSolidMinSegmentLengthOver { get; set; }

    /// <summary>
    /// Profile extend into perimeters for solid-infill.
    /// </summary>
    public double InfillFSolidExtendIntoPerimeters { get; set; }

    /// <summary>
    /// Profile extend into perimeters for solid-infill, override.
    /// </summary>
    public double? InfillFSolidExtendIntoPerimetersOver { get; set; }

    /// <summary>
    /// Profile solid infill extrusion multiplication.
    /// </summary>
    public double InfillPSolidExtrusionMultP { get; set; }

    /// <summary>
    /// Profile solid infill extrusion multiplication, override.
    /// </summary>
    public double? InfillPSolidExtrusionMultPOver { get; set; }

    /// <summary>
    /// Profile solid infill extrusion width coefficient.
    /// </summary>
    public double InfillPSolidEWCoeff { get; set; }

    /// <summary>
    /// Profile solid infill extrusion width coefficient, override.
    /// </summary>
    public double? InfillPSolidEWCoeffOver { get; set; }

    /// <summary>
    /// Number of bottom and top solid layers.
    /// </summary>
    public int InfillPSolidBottomTopLayerCount { get; set; }

    /// <summary>
    /// Number of bottom and top solid layers, override.
    /// </summary>
    public int? InfillPSolidBottomTopLayerCountOver { get; set; }

    /// <summary>
    /// Profile solid infill fill angle.
    /// </summary>
    public double InfillPSolidFillAngle { get; set; }

    /// <summary>
    /// Profile solid infill fill angle, override.
    /// </summary>
    public double? InfillPSolidFillAngleOver { get; set; }

    /// <summary>
    /// Profile solid infill fill angle step.
    /// </summary>
    public double InfillPSolidFillAngleStep { get; set; }

    /// <summary>
    /// Profile solid infill fill angle step, override.
    /// </summary>
    public double? InfillPSolidFillAngleStepOver { get; set; }

    /// <summary>
    /// Whether do thin layers on top of solid infill.
    /// </summary>
    public bool InfillPSolidDoThinLayersOnTop { get; set; }

    /// <summary>
    /// Whether do thin layers on top of solid infill, override.
    /// </summary>
    public bool? InfillPSolidDoThinLayersOnTopOver { get; set; }

    /// <summary>
    /// Profile solid infill speed.
    /// </summary>
    public int InfillPSolidSpeed { get; set; }

    /// <summary>
    /// Profile solid infill speed, override.
    /// </summary>
    public int? InfillPSolidSpeedOver { get; set; }

    /// <summary>
    /// Whether generate support.
    /// </summary>
    public bool GenerateSupport { get; set; }

    /// <summary>
    /// Whether generate support, override.
    /// </summary>
    public bool? GenerateSupportOver { get; set; }

    /// <summary>
    /// Profile support extrusion multiplication.
    /// </summary>
    public double SupportExtrusionMultP { get; set; }

    /// <summary>
    /// Profile support extrusion multiplication.
    /// </summary>
    public double? SupportExtrusionMultPOver { get; set; }

    /// <summary>
    /// Profile support extrusion width coefficient.
    /// </summary>
    public double SupportEWCoeff { get; set; }

    /// <summary>
    /// Profile support extrusion width coefficient, override.
    /// </summary>
    public double? SupportEWCoeffOver { get; set; }

    /// <summary>
    /// Profile support fill type.
    /// </summary>
    public InfillType SupportFillType { get; set; }

    /// <summary>
    /// Profile support fill type, override.
    /// </summary>
    public InfillType? SupportFillTypeOver { get; set; }

    /// <summary>
    /// Profile support fill density.
    /// </summary>
    public int SupportFillDensity { get; set; }

    /// <summary>
    /// Profile support fill density, override.
    /// </summary>
    public int? SupportFillDensityOver { get; set; }

    /// <summary>
    /// Profile support fill angle.
    /// </summary>
    public int SupportFillAngle { get; set; }

    /// <summary>
    /// Profile support fill angle, override.
    /// </summary>
    public int? SupportFillAngleOver { get; set; }

    /// <summary>
    /// Support shell loops count.
    /// </summary>
    public int SupportShellLoopsCount { get; set; }

    /// <summary>
    /// Support shell loops count, override.
    /// </summary>
    public int? SupportShellLoopsCountOver { get; set; }

    /// <summary>
    /// Support speed.
    /// </summary>
    public int SupportSpeed { get; set; }

    /// <summary>
    /// Support speed, override.
    /// </summary>
    public int? SupportSpeedOver { get; set; }

    /// <summary>
    /// Whether support air gaps are made.
    /// </summary>
    public bool SupportDoAirgaps { get; set; }

    /// <summary>
    /// Whether support air gaps are made, override.
    /// </summary>
    public bool? SupportDoAirgapsOver { get; set; }

    /// <summary>
    /// How may air gaps should be on top of the support.
    /// </summary>
    public int SupportAirGapTop { get; set; }

    /// <summary>
    /// How may air gaps should be on top of the support, override.
    /// </summary>
    public int? SupportAirGapTopOver { get; set; }

    /// <summary>
    /// How may air gaps should be under the support.
    /// </summary>
    public int SupportAirGapBottom { get; set; }

    /// <summary>
    /// How may air gaps should be under the support, override.
    /// </summary>
    public int? SupportAirGapBottomOver { get; set; }

    /// <summary>
    /// Support XY distance.
    /// </summary>
    public double SupportXYDistance { get; set; }

    /// <summary>
    /// Support XY distance, override.
    /// </summary>
    public double? SupportXYDistanceOver { get; set; }

    /// <summary>
    /// Support expansion.
    /// </summary>
    public double SupportExpansion { get; set; }

    /// <summary>
    /// Support expansion, override.
    /// </summary>
    public double? SupportExpansionOver { get; set; }

    /// <summary>
    /// Coefficient to calculate safe distance between outer inset and support.
    /// </summary>
    public double SelfSupportDistanceCoeff { get; set; }

    /// <summary>
    /// Coefficient to calculate safe distance between outer inset and support, override.
    /// </summary>
    public double? SelfSupportDistanceCoeffOver { get; set; }

    /// <summary>
    /// Whether generate internal support.
    /// </summary>
    public bool GenerateInternalSupport { get; set; }

    /// <summary>
    /// Whether generate internal support, override.
    /// </summary>
    public bool? GenerateInternalSupportOver { get; set; }

    /// <summary>
    /// Whether generate wipe tower.
    /// </summary>
    public bool GenerateWipeTower { get; set; }

    /// <summary>
    /// Whether generate wipe tower, override.
    /// </summary>
    public bool? GenerateWipeTowerOver { get; set; }

    /// <summary>
    /// Profile wipe tower position.
    /// </summary>
    public double WipeTowerPosX { get; set; }

    /// <summary>
    /// Profile wipe tower position, override.
    /// </summary>
    public double? WipeTowerPosXOver { get; set; }

    /// <summary>
    /// Profile wipe tower position.
    /// </summary>
    public double WipeTowerPosY { get; set; }

    /// <summary>
    /// Profile wipe tower position, override.
    /// </summary>
    public double? WipeTowerPosYOver { get; set; }

    /// <summary>
    /// Wipe tower width.
    /// </summary>
    public double WipeTowerWidth { get; set; }

    /// <summary>
    /// Wipe tower width, override.
    /// </summary>
    public double? WipeTowerWidthOver { get; set; }

    /// <summary>
    /// Wipe tower length.
    /// </summary>
    public double WipeTowerLength { get; set; }

    /// <summary>
    /// Wipe tower length, override.
    /// </summary>
    public double? WipeTowerLengthOver { get; set; }

    /// <summary>
    /// Loops count for wipe tower.
    /// </summary>
    public int WipeTowerLoopsCount { get; set; }

    /// <summary>
    /// Loops count for wipe tower, override.
    /// </summary>
    public int? WipeTowerLoopsCountOver { get; set; }

    /// <summary>
    /// Wipe tower brim loops count.
    /// </summary>
    public int WipeTowerBrimLoopsCount { get; set; }

    /// <summary>
    /// Wipe tower brim loops count, override.
    /// </summary>
    public int? WipeTowerBrimLoopsCountOver { get; set; }

    /// <summary>
    /// Whether arc fitting is enabled.
    /// </summary>
    public bool EnableArcFitting { get; set; }

    /// <summary>
    /// Whether arc fitting is enabled, override.
    /// </summary>
    public bool? EnableArcFittingOver { get; set; }

    /// <summary>
    /// Profile spiral vase.
    /// </summary>
    public bool IsSpiralVase { get; set; }

    /// <summary>
    /// Profile spiral vase, override.
    /// </summary>
    public bool? IsSpiralVaseOver { get; set; }

    /// <summary>
    /// Fiber inset calculation order.
    /// </summary>
    public int InsetXFCalcOrder { get; set; }

    /// <summary>
    /// Fiber inset calculation order, override.
    /// </summary>
    public int? InsetXFCalcOrderOver { get; set; }

    /// <summary>
    /// Forced need for the entire model to be perimeter.
    /// </summary>
    public bool MustGenerateFiberPerimeters { get; set; }

    /// <summary>
    /// Forced need for the entire model to be perimeter over.
    /// </summary>
    public bool? MustGenerateFiberPerimetersOver { get; set; }
}
