using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Models.DTO.Settings;

public partial record ProfileDTO
{
    #region Walls

    /// <summary>
    /// Nullable, so null (nothing supplied) stays distinct from an explicit 0. Because this is a
    /// record, value equality compares every property, the Over ones included. Two profiles that
    /// differ only in whether an Over value is null are therefore not equal.
    /// </summary>
    public double? InsetXFExtrusionFPercentOver { get; init; }

    /// <summary>
    /// Has no initializer, so an omitted coefficient reads 0. It does not default to a neutral 1
    /// the way SupportEWCoeff below does.
    /// </summary>
    public double InsetXFSpeedCoeff { get; init; }

    /// <summary>
    /// Nullable counterpart of InsetXFSpeedCoeff. Null and 0 are different states here.
    /// </summary>
    public double? InsetXFSpeedCoeffOver { get; init; }

    /// <summary>
    /// Defaults to 0 when the value is absent.
    /// </summary>
    public double MinimumPerimeterLength { get; init; }

    /// <summary>
    /// Null until a value is supplied. Each Over property in this file follows this pattern.
    /// </summary>
    public double? MinimumPerimeterLengthOver { get; init; }

    /// <summary>
    ///     Whether to generate skirt
    /// </summary>
    public bool GenerateSkirt { get; init; }

    /// <summary>
    ///     Override Flag for GenerateSkirt
    /// </summary>
    public bool? GenerateSkirtOver { get; init; }

    /// <summary>
    ///     Multiplier for skirt extrusion amount
    /// </summary>
    public double SkirtExtrusionMultP { get; init; }

    /// <summary>
    ///     Override Flag for SkirtExtrusionMultP
    /// </summary>
    public double? SkirtExtrusionMultPOver { get; init; }

    /// <summary>
    ///     Distance between skirt and model in mm
    /// </summary>
    public double SkirtDistance { get; init; }

    /// <summary>
    ///     Override Flag for SkirtDistance
    /// </summary>
    public double? SkirtDistanceOver { get; init; }

    /// <summary>
    ///     Loops for skirt
    /// </summary>
    public int SkirtLoops { get; init; }

    /// <summary>
    ///     Override Flag for SkirtLoops
    /// </summary>
    public int? SkirtLoopsOver { get; init; }

    #endregion Walls

    #region Infill

    /// <summary>
    /// Defaults to 0 when absent. Every base value in this region follows the same rule, because
    /// none has an initializer.
    /// </summary>
    public double InfillFSolidEW { get; init; }

    public double? InfillFSolidEWOver { get; init; }

    /// <summary>
    /// Stored as a plain double with no range attribute, so any value, negative ones included, is
    /// accepted as given.
    /// </summary>
    public double InfillFSolidExtrusionFPercent { get; init; }

    public double? InfillFSolidExtrusionFPercentOver { get; init; }

    public double InfillFSolidSpeedCoeff { get; init; }

    public double? InfillFSolidSpeedCoeffOver { get; init; }

    /// <summary>
    ///     Minimum length of solid infill “scanline” segment
    /// </summary>
    public double InfillFSolidMinSegmentLength { get; init; }

    /// <summary>
    ///     Override Flag for InfillFSolidMinSegmentLength
    /// </summary>
    public double? InfillFSolidMinSegmentLengthOver { get; init; }

    /// <summary>
    /// Same as above: no range check is applied at this level.
    /// </summary>
    public double InfillFSolidExtendIntoPerimeters { get; init; }

    /// <summary>
    /// Nullable counterpart. Null means no value was given.
    /// </summary>
    public double? InfillFSolidExtendIntoPerimetersOver { get; init; }

    public double InfillPSolidExtrusionMultP { get; init; }

    public double? InfillPSolidExtrusionMultPOver { get; init; }

    public double InfillPSolidEWCoeff { get; init; }

    public double? InfillPSolidEWCoeffOver { get; init; }

    /// <summary>
    /// Count of layers as an int. It is 0 when absent.
    /// </summary>
    public int InfillPSolidBottomTopLayerCount { get; init; }

    /// <summary>
    /// Stays null unless a layer count is supplied.
    /// </summary>
    public int? InfillPSolidBottomTopLayerCountOver { get; init; }

    /// <summary>
    /// Angle and step are stored independently and both start at 0.
    /// </summary>
    public double InfillPSolidFillAngle { get; init; }

    public double? InfillPSolidFillAngleOver { get; init; }

    /// <summary>
    /// Nothing here ties this step to InfillPSolidFillAngle. Each one is read or overridden on its
    /// own.
    /// </summary>
    public double InfillPSolidFillAngleStep { get; init; }

    /// <summary>
    /// Nullable counterpart of the angle step.
    /// </summary>
    public double? InfillPSolidFillAngleStepOver { get; init; }

    /// <summary>
    /// False unless it is set.
    /// </summary>
    public bool InfillPSolidDoThinLayersOnTop { get; init; }

    /// <summary>
    /// Three states: null, true, or false. Null is not the same as false here.
    /// </summary>
    public bool? InfillPSolidDoThinLayersOnTopOver { get; init; }

    /// <summary>
    /// Unlike the double-typed neighbours, this speed is an int. A fractional JSON value such as
    /// 1.5 cannot be bound to it, and System.Text.Json rejects it instead of rounding.
    /// </summary>
    public int InfillPSolidSpeed { get; init; }

    /// <summary>
    /// An int? like its base property, so the same whole-number rule applies when a value is given.
    /// Null means none was supplied.
    /// </summary>
    public int? InfillPSolidSpeedOver { get; init; }
    #endregion

    #region Support
    /// <summary>
    /// Has no initializer, so it is false whenever the value is absent. GenerateSupportOver is a
    /// separate nullable and only holds a value when one is supplied.
    /// </summary>
    public bool GenerateSupport { get; init; }

    /// <summary>
    ///     Override Flag for GenerateSupport
    /// </summary>
    public bool? GenerateSupportOver { get; init; }

    /// <summary>
    ///     Multiplier (percent) for support extrusion
    /// </summary>
    public double SupportExtrusionMultP { get; init; }

    /// <summary>
    ///     Override Flag for SupportExtrusionMultP
    /// </summary>
    public double? SupportExtrusionMultPOver { get; init; }

    /// <summary>
    ///     Infill line width coeff (5 * line width [mm] * coeff = infill line width) for support
    /// </summary>
    public double SupportEWCoeff { get; init; } = 1;

    /// <summary>
    ///     Override Flag for SupportEWCoeff
    /// </summary>
    public double? SupportEWCoeffOver { get; init; }

    /// <summary>
    ///     Set infill pattern type for support
    /// </summary>
    public InfillType SupportFillType { get; init; }

    /// <summary>
    ///     Override Flag for SupportFillType
    /// </summary>
    public InfillType? SupportFillTypeOver { get; init; }

    /// <summary>
    ///     Infill sparse density (%) for support
    /// </summary>
    public int SupportFillDensity { get; init; } = 0;

    /// <summary>
    ///     Override Flag for SupportFillDensity
    /// </summary>
    public int? SupportFillDensityOver { get; init; }

    /// <summary>
    ///     Support Infill Angle
    /// </summary>
    public int SupportFillAngle { get; init; }

    /// <summary>
    ///     Override Flag for SupportFillAngle
    /// </summary>
    public int? SupportFillAngleOver { get; init; }

    /// <summary>
    ///     Loops count around support part
    /// </summary>
    public int SupportShellLoopsCount { get; init; }

    /// <summary>
    ///     Override Flag for SupportShellLoopsCount
    /// </summary>
    public int? SupportShellLoopsCountOver { get; init; }

    /// <summary>
    ///     Print speed for support material (CALCULATED)
    /// </summary>
    public int SupportSpeed { get; init; }

    /// <summary>
    ///     Override Flag for SupportSpeed
    /// </summary>
    public int? SupportSpeedOver { get; init; }

    /// <summary>
    ///     Making air gaps at support bottom and top
    /// </summary>
    public bool SupportDoAirgaps { get; init; }

    /// <summary>
    ///     Override Flag for SupportDoAirgaps
    /// </summary>
    public bool? SupportDoAirgapsOver { get; init; }

    /// <summary>
    ///     Support air gap on top layers (count)
    /// </summary>
    public int SupportAirGapTop { get; init; } = 1;

    /// <summary>
    ///     Override Flag for SupportAirGapTop
    /// </summary>
    public int? SupportAirGapTopOver { get; init; }

    /// <summary>
    ///     Support air gap on bottom layers (count)
    /// </summary>
    public int SupportAirGapBottom { get; init; } = 0;

    /// <summary>
    ///     Override Flag for SupportAirGapBottom
    /// </summary>
    public int? SupportAirGapBottomOver { get; init; }

    /// <summary>
    ///     XY distance between support and model in mm
    /// </summary>
    public double SupportXYDistance { get; init; } = 0.8;

    /// <summary>
    ///     Override Flag for SupportXYDistance
    /// </summary>
    public double? SupportXYDistanceOver { get; init; }

    /// <summary>
    ///     Expansion coefficient (in mm, before and after cleanup) for main support solid
    /// </summary>
    public double SupportExpansion { get; init; }

    /// <summary>
    ///     Override Flag for SupportExpansion
    /// </summary>
    public double? SupportExpansionOver { get; init; }

    /// <summary>
    ///     Overhangs distance coefficient (for normal angle min-max 45-90)
    /// </summary>
    public double SelfSupportDistanceCoeff { get; init; } = 0.3;

    /// <summary>
    ///     Override Flag for SelfSupportDistanceCoeff
    /// </summary>
    public double? SelfSupportDistanceCoeffOver { get; init; }

    /// <summary>
    ///     Add internal support under floating layers
    /// </summary>
    public bool GenerateInternalSupport { get; init; }

    /// <summary>
    ///     Override Flag for GenerateInternalSupport
    /// </summary>
    public bool? GenerateInternalSupportOver { get; init; }
    #endregion

    #region WT
    /// <summary>
    ///     Enable Wipe-Tower generation
    /// </summary>
    public bool GenerateWipeTower { get; init; }

    /// <summary>
    ///     Override Flag for Wipe-Tower generation
    /// </summary>
    public bool? GenerateWipeTowerOver { get; init; }

    /// <summary>
    ///     Wipe-Tower X Position
    /// </summary>
    public double WipeTowerPosX { get; init; }

    /// <summary>
    ///     Override Flag for WipeTowerPosX
    /// </summary>
    public double? WipeTowerPosXOver { get; init; }

    /// <summary>
    ///     Wipe-Tower Y Position
    /// </summary>
    public double WipeTowerPosY { get; init; }

    /// <summary>
    ///     Override Flag for WipeTowerPosY
    /// </summary>
    public double? WipeTowerPosYOver { get; init; }

    /// <summary>
    ///     Wipe-Tower Width
    /// </summary>
    public double WipeTowerWidth { get; init; }

    /// <summary>
    ///     Override Flag for WipeTowerWidth
    /// </summary>
    public double? WipeTowerWidthOver { get; init; }

    /// <summary>
    ///     Wipe-Tower Length
    /// </summary>
    public double WipeTowerLength { get; init; }

    /// <summary>
    ///     Override Flag for WipeTowerLength
    /// </summary>
    public double? WipeTowerLengthOver { get; init; }

    /// <summary>
    ///     Wipe-Tower Loops
    /// </summary>
    public int WipeTowerLoopsCount { get; init; }

    /// <summary>
    ///     Override Flag for WipeTowerLoopsCount
    /// </summary>
    public int? WipeTowerLoopsCountOver { get; init; }

    /// <summary>
    ///     Wipe-Tower Brim Loops
    /// </summary>
    public int WipeTowerBrimLoopsCount { get; init; }

    /// <summary>
    ///     Override Flag for WipeTowerBrimLoopsCount
    /// </summary>
    public int? WipeTowerBrimLoopsCountOver { get; init; }
    #endregion

    #region Not Used Parameters
    /// <summary>
    /// Arc fitting subdivides long segments (effective on slow move)
    /// </summary>
    public bool EnableArcFitting { get; init; } = false;

    /// <summary>
    ///     Override Flag for EnableArcFitting
    /// </summary>
    public bool? EnableArcFittingOver { get; init; }

    /// <summary>
    ///     Spiral-Matrix
    /// </summary>
    public bool IsSpiralVase { get; init; }

    /// <summary>
    ///     Override Flag for IsSpiralVase
    /// </summary>
    public bool? IsSpiralVaseOver { get; init; }

    /// <summary>
    /// Starts at 2 rather than the int default of 0, so a record built or deserialized without this
    /// value carries 2. Its Over counterpart still starts as null.
    /// </summary>
    public int InsetXFCalcOrder { get; init; } = 2;

    /// <summary>
    ///     Override Flag for InsetXFCalcOrder
    /// </summary>
    public int? InsetXFCalcOrderOver { get; init; }

    /// <summary>
    /// Fiber paths CALCULATED
    /// </summary>
    public bool MustGenerateFiberPerimeters { get; init; }

    /// <summary>
    ///     Override Flag for MustGenerateFiberPerimeters
    /// </summary>
    public bool? MustGenerateFiberPerimetersOver { get; init; }
    #endregion
}
