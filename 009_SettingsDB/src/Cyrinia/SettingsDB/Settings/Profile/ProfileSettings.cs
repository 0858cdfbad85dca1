/*
 * Defines the profile-level settings record. Most members are ValueSimple or ValueMaxMin wrappers,
 * each tagged with attributes that give a data name, a paired "Over" name, a default, optional min
 * and max bounds, the editions it belongs to, and JSON inclusion. No logic for handling those
 * attributes appears in this class. A few computed integer properties multiply a length's Total by
 * 1000 and truncate it. A static parser turns the slash-separated solid-angle list into integers,
 * and two instance helpers wrap that parser to validate the list or read it with a fallback. The
 * constructors pass their arguments to BaseSettings; one also assigns a fixed GUID.
 */
using Cyrinia.LM.Enums;
using Cyrinia.SettingsDB.Attributes;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Properties;
using Cyrinia.SettingsDB.ValueGeneric;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

namespace Cyrinia.SettingsDB.Settings.Profile;

/// <summary>
/// Bound to the table name Profile through TableName. The three interfaces are satisfied by members
/// of this class or its base; no explicit interface implementations appear here.
/// </summary>
[TableName("Profile")]
public class ProfileSettings : BaseSettings, IBelmetoApproved, IBaseSettingsWithName, ILicensedSettings
{
    /// <summary>
    /// Every wrapped setting here is exposed with a protected setter (Inset0PrintOrder is the one
    /// public exception), so only the class hierarchy can replace a wrapper. Values are read
    /// through Total, as the computed properties in this class do. Brim generation defaults to true
    /// and lists all three editions.
    /// </summary>
    [DataName("GenerateBrim")]
    [DataNameOver("GenerateBrimOver")]
    [Default(true)]
    [Edition(Edition.Basic | Edition.Pro | Edition.Universal)]
    [JsonProperty]
    public ValueSimple<bool> GenerateBrim { get; protected set; }

    /// <summary>
    /// Defaults to false, the opposite of GenerateBrim above, while sharing its edition list.
    /// </summary>
    [DataName("GenerateBrimInHoles")]
    [DataNameOver("GenerateBrimInHolesOver")]
    [Default(false)]
    [Edition(Edition.Basic | Edition.Pro | Edition.Universal)]
    [JsonProperty]
    public ValueSimple<bool> GenerateBrimInHoles { get; protected set; }

    /// <summary>
    /// Bounded 0.1 to 10.0 with default 1.3, the highest default among the EWCoeff settings in this
    /// class; the others default to 1.0, 1.05 or 1.2.
    /// </summary>
    [DataName("BrimEWCoeff")]
    [DataNameOver("BrimEWCoeffOver")]
    [Default( 1.3 )]
    [MinValue( 0.1 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> BrimEWCoeff { get; protected set; }

    /// <summary>
    /// The ExtrusionMult settings in this class all share the 0.1 to 10.0 bound and a 1.0 default.
    /// The one exception is FiberAfterCutExtrusionMultP, which is bounded 0.01 to 1.5 with default
    /// 1.1.
    /// </summary>
    [DataName("BrimExtrusionMultP")]
    [DataNameOver("BrimExtrusionMultPOver")]
    [Default(1.0)]
    [MinValue(0.1)]
    [MaxValue(10.0)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<double> BrimExtrusionMultP { get; protected set; }

    /// <summary>
    /// Integer loop count from 0 to 1000 with default 10. Zero is inside the bounds, so
    /// GenerateBrim can be true while this count is 0.
    /// </summary>
    [DataName("BrimLoops")]
    [DataNameOver("BrimLoopsOver")]
    [Default( 10 )]
    [MinValue(0)]
    [MaxValue(1000)]
    [Edition(Edition.Pro | Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<int> BrimLoops { get; protected set; }

    /// <summary>
    /// A distance from 0.0 to 100000.0 with default 0.0. Unlike SkirtDistance, it has no scaled
    /// integer counterpart in this class.
    /// </summary>
    [DataName("BrimDistanceToPart")]
    [DataNameOver("BrimDistanceToPartOver")]
    [Default( 0.0 )]
    [MinValue( 0.0 )]
    [MaxValue( 100000.0 )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> BrimDistanceToPart { get; protected set; }

    /// <summary>
    /// Has no Coeff in its name and allows values up to 100.0. Its default 0.78 and its bounds
    /// match InsetXFEW and InfillFSolidEW.
    /// </summary>
    [DataName("InfillFCellularEW")]
    [DataNameOver("InfillFCellularEWOver")]
    [Default( 0.78 )]
    [MinValue( 0.1 )]
    [MaxValue( 100.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> InfillFCellularEW { get; protected set; }

    /// <summary>
    /// A percentage bounded 1 to 200, so values above 100 are accepted. The cellular value defaults
    /// to 80, while InsetXFExtrusionFPercent and InfillFSolidExtrusionFPercent default to 100.
    /// </summary>
    [DataName("InfillFCellularExtrusionFPercent")]
    [DataNameOver("InfillFCellularExtrusionFPercentOver")]
    [Default( 80.0 )]
    [MinValue( 1.0 )]
    [MaxValue( 200.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> InfillFCellularExtrusionFPercent { get; protected set; }

    /// <summary>
    /// A multiplier from 0.1 to 10.0 with default 1.0, the same bounds and default as
    /// InsetXFSpeedCoeff, InfillFSolidSpeedCoeff and FiberFLSpeedCoeff.
    /// </summary>
    [DataName("InfillFCellularSpeedCoeff")]
    [DataNameOver("InfillFCellularSpeedCoeffOver")]
    [Default( 1.0 )]
    [MinValue( 0.1 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> InfillFCellularSpeedCoeff { get; protected set; }

    /// <summary>
    /// The default of 10.0 reaches InfillFCellularMinSegmentLengthUM below as 10000.
    /// </summary>
    [DataName("InfillFCellularMinSegmentLength")]
    [DataNameOver("InfillFCellularMinSegmentLengthOver")]
    [Default( 10.0 )]
    [MinValue( 0.1 )]
    [MaxValue( 100000.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> InfillFCellularMinSegmentLength { get; protected set; }

    /// <summary>
    /// Multiplies by 1000 and casts to int, which truncates toward zero. For example, 10.0 gives
    /// 10000, and the 100000.0 maximum gives 100000000, which still fits in an int.
    /// </summary>
    [JsonIgnore]
    public int InfillFCellularMinSegmentLengthUM => (int)(InfillFCellularMinSegmentLength.Total * 1000);

    /// <summary>
    /// Bounded from -4.0 to 4.0, so negative values are valid; the default is 0.0.
    /// </summary>
    [DataName("InfillFCellularExtendIntoPerimeters")]
    [DataNameOver("InfillFCellularExtendIntoPerimetersOver")]
    [Default( 0.0 )]
    [MinValue( -4.0 )]
    [MaxValue( 4.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> InfillFCellularExtendIntoPerimeters { get; protected set; }

    /// <summary>
    /// Truncation toward zero matters for negative values: -0.0015 becomes -1 rather than -2. The
    /// bounds map to -4000 through 4000.
    /// </summary>
    [JsonIgnore]
    public int InfillFCellularExtendIntoPerimetersUM => (int)(InfillFCellularExtendIntoPerimeters.Total * 1000);

    /// <summary>
    /// A plain runtime flag rather than a wrapped setting. It has no DataName, Default or bounds,
    /// is skipped by JSON, starts true on every instance, and is excluded from coverage.
    /// </summary>
    [JsonIgnore]
    [ExcludeFromCodeCoverage]
    public bool InfillGenerate { get; set; } = true;

    /// <summary>
    /// Uses the shared multiplier bounds and default described at BrimExtrusionMultP.
    /// </summary>
    [DataName("InfillPCellularExtrusionMultP")]
    [DataNameOver("InfillPCellularExtrusionMultPOver")]
    [Default( 1.0 )]
    [MinValue( 0.1 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> InfillPCellularExtrusionMultP { get; protected set; }

    /// <summary>
    /// Default 1.2, within the common 0.1 to 10.0 coefficient bounds.
    /// </summary>
    [DataName("InfillPCellularEWCoeff")]
    [DataNameOver("InfillPCellularEWCoeffOver")]
    [Default( 1.2 )]
    [MinValue( 0.1 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> InfillPCellularEWCoeff { get; protected set; }

    /// <summary>
    /// The default pattern GRID comes from the attribute. Only Pro and Universal are listed here,
    /// whereas the density just below also lists Basic.
    /// </summary>
    [DataName("InfillPCellularFillType")]
    [DataNameOver("InfillPCellularFillTypeOver")]
    [Default( InfillType.GRID )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueSimple<InfillType> InfillPCellularFillType { get; protected set; }

    /// <summary>
    /// An integer percentage from 0 to 100 with default 50; zero is inside the bounds.
    /// </summary>
    [DataName("InfillPCellularFillDensity")]
    [DataNameOver("InfillPCellularFillDensityOver")]
    [Default( 50 )]
    [MinValue( 0 )]
    [MaxValue( 100 )]
    [Edition( Edition.Basic | Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> InfillPCellularFillDensity { get; protected set; }

    /// <summary>
    /// A base angle from 0.0 to 360.0 with default 0.0.
    /// </summary>
    [DataName("InfillPCellularFillAngle")]
    [DataNameOver("InfillPCellularFillAngleOver")]
    [Default( 0.0 )]
    [MinValue( 0.0 )]
    [MaxValue( 360.0 )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> InfillPCellularFillAngle { get; protected set; }

    /// <summary>
    /// The step may be negative down to -360.0, while the base angle starts at 0.0. Both default to
    /// 0 here, whereas the solid counterparts default to 45 and 90.
    /// </summary>
    [DataName("InfillPCellularFillAngleStep")]
    [DataNameOver("InfillPCellularFillAngleStepOver")]
    [Default( 0.0 )]
    [MinValue( -360.0 )]
    [MaxValue( 360.0 )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> InfillPCellularFillAngleStep { get; protected set; }

    /// <summary>
    /// Speeds in this class are integers, while coefficients and lengths are doubles. This one is
    /// bounded 1 to 1000 with default 50.
    /// </summary>
    [DataName("InfillPCellularSpeed")]
    [DataNameOver("InfillPCellularSpeedOver")]
    [Default( 50 )]
    [MinValue( 1 )]
    [MaxValue( 1000 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> InfillPCellularSpeed { get; protected set; }


    /// <summary>
    /// A runtime flag in the same form as InfillGenerate: not serialized, no attributes beyond
    /// coverage exclusion, and initially true.
    /// </summary>
    [JsonIgnore]
    [ExcludeFromCodeCoverage]
    public bool Inset0Generate { get; set; } = true;

    /// <summary>
    /// A two-state selector held as an int constrained to 0 or 1. Its setter is public, unlike the
    /// protected setters on the other wrapped settings.
    /// </summary>
    [DataName("Inset0PrintOrder")]
    [DataNameOver("Inset0PrintOrderOver")]
    [Default(0)]
    [MinValue(0)]
    [MaxValue(1)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<int> Inset0PrintOrder { get; set; }

    /// <summary>
    /// Uses the shared ExtrusionMult bounds and default.
    /// </summary>
    [DataName("Inset0ExtrusionMultP")]
    [DataNameOver("Inset0ExtrusionMultPOver")]
    [Default( 1.0 )]
    [MinValue( 0.1 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> Inset0ExtrusionMultP { get; protected set; }

    /// <summary>
    /// Default 1.05, the only EWCoeff default in this class that is neither 1.0, 1.2 nor 1.3.
    /// </summary>
    [DataName("Inset0EWCoeff")]
    [DataNameOver("Inset0EWCoeffOver")]
    [Default( 1.05 )]
    [MinValue( 0.1 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> Inset0EWCoeff { get; protected set; }

    /// <summary>
    /// A count from 0 to 10000 with default 1; 0 is accepted.
    /// </summary>
    [DataName("Inset0Count")]
    [DataNameOver("Inset0CountOver")]
    [Default( 1 )]
    [MinValue( 0 )]
    [MaxValue( 10000 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> Inset0Count { get; protected set; }

    /// <summary>
    /// Defaults to 40, below InsetXPSpeed's 50, with the same 1 to 1000 bounds.
    /// </summary>
    [DataName("Inset0Speed")]
    [DataNameOver("Inset0SpeedOver")]
    [Default( 40 )]
    [MinValue( 1 )]
    [MaxValue( 1000 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> Inset0Speed { get; protected set; }

    /// <summary>
    /// Symmetric bounds of -100.0 to 100.0, so negative values are accepted alongside positive
    /// ones; listed for Pro and Universal.
    /// </summary>
    [DataName("OuterContourExpansion")]
    [DataNameOver("OuterContourExpansionOver")]
    [Default( 0.0 )]
    [MinValue( -100.0 )]
    [MaxValue( 100.0 )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> OuterContourExpansion { get; protected set; }

    /// <summary>
    /// Uses the same -100.0 to 100.0 bounds and 0.0 default as OuterContourExpansion above.
    /// </summary>
    [DataName("HolesExpansion")]
    [DataNameOver("HolesExpansionOver")]
    [Default( 0.0 )]
    [MinValue( -100.0 )]
    [MaxValue( 100.0 )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> HolesExpansion { get; protected set; }

    /// <summary>
    /// Uses the shared ExtrusionMult bounds and default.
    /// </summary>
    [DataName("FLExtrusionMultP")]
    [DataNameOver("FLExtrusionMultPOver")]
    [Default( 1.0 )]
    [MinValue( 0.1 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> FLExtrusionMultP { get; protected set; }

    /// <summary>
    /// The property name FLEWCoeffToNormal differs from its DataName, FLEWCoeff. Anything keyed on
    /// the attribute string depends on that string, not on the property name, so renaming the
    /// property leaves the key unchanged.
    /// </summary>
    [DataName("FLEWCoeff")]
    [DataNameOver("FLEWCoeffOver")]
    [Default( 1.2 )]
    [MinValue( 0.1 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> FLEWCoeffToNormal { get; protected set; }

    /// <summary>
    /// Bounded 0.1 to 4.0 with default 0.15, half of FiberFLThickness's 0.3 default.
    /// </summary>
    [DataName("FLThickness")]
    [DataNameOver("FLThicknessOver")]
    [Default( 0.15 )]
    [MinValue( 0.1 )]
    [MaxValue( 4.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> FLThickness { get; protected set; }
    /// <summary>
    /// With the default 0.15 this yields 150, and the 0.1 to 4.0 bounds map to 100 through 4000.
    /// </summary>
    public int FLThicknessUM => (int)(FLThickness.Total * 1000);

    /// <summary>
    /// Defaults to 20, the lowest default speed among the integer speed settings in this class.
    /// </summary>
    [DataName("FLSpeed")]
    [DataNameOver("FLSpeedOver")]
    [Default( 20 )]
    [MinValue( 1 )]
    [MaxValue( 1000 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> FLSpeed { get; protected set; }

    /// <summary>
    /// Uses the shared ExtrusionMult bounds and default.
    /// </summary>
    [DataName("FiberFLExtrusionMultP")]
    [DataNameOver("FiberFLExtrusionMultPOver")]
    [Default( 1.0 )]
    [MinValue( 0.1 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> FiberFLExtrusionMultP { get; protected set; }

    /// <summary>
    /// The property name FiberFLEWCoeffToNormal differs from its DataName, FiberFLEWCoeff, in the
    /// same way as FLEWCoeffToNormal.
    /// </summary>
    [DataName("FiberFLEWCoeff")]
    [DataNameOver("FiberFLEWCoeffOver")]
    [Default( 1.2 )]
    [MinValue( 0.1 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> FiberFLEWCoeffToNormal { get; protected set; }

    /// <summary>
    /// Same 0.1 to 4.0 bounds as FLThickness, but the default 0.3 is twice as large.
    /// </summary>
    [DataName("FiberFLThickness")]
    [DataNameOver("FiberFLThicknessOver")]
    [Default( 0.3 )]
    [MinValue( 0.1 )]
    [MaxValue( 4.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> FiberFLThickness { get; protected set; }
    /// <summary>
    /// The default 0.3 gives 300.
    /// </summary>
    public int FiberFLThicknessUM => (int)(FiberFLThickness.Total * 1000);

    /// <summary>
    /// Expressed as a multiplier from 0.1 to 10.0, whereas FLSpeed is an absolute integer speed.
    /// </summary>
    [DataName("FiberFLSpeedCoeff")]
    [DataNameOver("FiberFLSpeedCoeffOver")]
    [Default( 1.0 )]
    [MinValue( 0.1 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> FiberFLSpeedCoeff { get; protected set; }

    /// <summary>
    /// Top and bottom support interfaces both default to false and list Pro and Universal.
    /// </summary>
    [DataName("GenerateSupportTopInterface")]
    [DataNameOver("GenerateSupportTopInterfaceOver")]
    [Default( false )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueSimple<bool> GenerateSupportTopInterface { get; protected set; }

    [DataName("GenerateSupportBottomInterface")]
    [DataNameOver("GenerateSupportBottomInterfaceOver")]
    [Default( false )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueSimple<bool> GenerateSupportBottomInterface { get; protected set; }

    /// <summary>
    /// The top count is capped at 3 and may be 0. The bottom count below must be at least 1 and may
    /// reach 1000.
    /// </summary>
    [DataName("SupportTopInterfaceLayerCount")]
    [DataNameOver("SupportTopInterfaceLayerCountOver")]
    [Default( 3 )]
    [MinValue( 0 )]
    [MaxValue( 3 )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> SupportTopInterfaceLayerCount { get; protected set; }

    /// <summary>
    /// Default 2, bounded 1 to 1000.
    /// </summary>
    [DataName("SupportBottomInterfaceLayerCount")]
    [DataNameOver("SupportBottomInterfaceLayerCountOver")]
    [Default( 2 )]
    [MinValue( 1 )]
    [MaxValue( 1000 )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> SupportBottomInterfaceLayerCount { get; protected set; }


    /// <summary>
    /// Uses the shared ExtrusionMult bounds and default; the property name and its data names use
    /// the same spelling.
    /// </summary>
    [DataName("SupportInterfaceExtrusionMultrP")]
    [DataNameOver("SupportInterfaceExtrusionMultrPOver")]
    [Default( 1.0 )]
    [MinValue( 0.1 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> SupportInterfaceExtrusionMultrP { get; protected set; }

    /// <summary>
    /// Defaults to 3 shell loops, while SupportShellLoopsCount for regular support defaults to 0.
    /// </summary>
    [DataName("SupportInterfaceShellLoopsCount")]
    [DataNameOver("SupportInterfaceShellLoopsCountOver")]
    [Default( 3 )]
    [MinValue( 0 )]
    [MaxValue( 10000 )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> SupportInterfaceShellLoopsCount { get; protected set; }

    /// <summary>
    /// Default 1.0, the same as SupportEWCoeff.
    /// </summary>
    [DataName("SupportInterfaceEWCoeff")]
    [DataNameOver("SupportInterfaceEWCoeffOver")]
    [Default( 1.0 )]
    [MinValue( 0.1 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> SupportInterfaceEWCoeff { get; protected set; }

    /// <summary>
    /// The lower bound is 1, unlike InfillPCellularFillDensity, which accepts 0. The default is 40.
    /// </summary>
    [DataName("SupportInterfaceFillDensity")]
    [DataNameOver("SupportInterfaceFillDensityOver")]
    [Default( 40 )]
    [MinValue( 1 )]
    [MaxValue( 100 )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> SupportInterfaceFillDensity { get; protected set; }

    /// <summary>
    /// Capped at 200 rather than the 1000 used by most speeds; SupportSpeed shares this cap and the
    /// 40 default.
    /// </summary>
    [DataName("SupportInterfaceSpeed")]
    [DataNameOver("SupportInterfaceSpeedOver")]
    [Default( 40 )]
    [MinValue( 1 )]
    [MaxValue( 200 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> SupportInterfaceSpeed { get; protected set; }


    /// <summary>
    /// Uses InterfaceSupportInfillType, a different enum from SupportFillType's SupportInfillType,
    /// with default ZIGZAG.
    /// </summary>
    [DataName("SupportInterfaceFillType")]
    [DataNameOver("SupportInterfaceFillTypeOver")]
    [Default( InterfaceSupportInfillType.ZIGZAG )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueSimple<InterfaceSupportInfillType> SupportInterfaceFillType { get; protected set; }


    /// <summary>
    /// A double from 0.1 to 100.0 with default 0.3.
    /// </summary>
    [DataName("MacroLayerHeight")]
    [DataNameOver("MacroLayerHeightOver")]
    [Default( 0.3 )]
    [MinValue( 0.1 )]
    [MaxValue( 100.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> MacroLayerHeight { get; protected set; }

    /// <summary>
    /// The default 0.3 yields 300; values are truncated, not rounded.
    /// </summary>
    [JsonIgnore]
    public int MacroLayerHeightUM => (int)(MacroLayerHeight.Total * 1000);

    /// <summary>
    /// The four RatioToMacro integers share the bounds 1 to 10. This one defaults to 4 and the
    /// other three default to 2.
    /// </summary>
    [DataName("Inset0RatioToMacro")]
    [DataNameOver("Inset0RatioToMacroOver")]
    [Default(4)]
    [MinValue(1)]
    [MaxValue(10)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<int> Inset0RatioToMacro { get; protected set; }

    /// <summary>
    /// Defaults to 2, within the shared 1 to 10 ratio bounds.
    /// </summary>
    [DataName("InsetXPRatioToMacro")]
    [DataNameOver("InsetXPRatioToMacroOver")]
    [Default(2)]
    [MinValue(1)]
    [MaxValue(10)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<int> InsetXPRatioToMacro { get; protected set; }

    /// <summary>
    /// Defaults to 2, within the shared 1 to 10 ratio bounds.
    /// </summary>
    [DataName("InfillRatioToMacro")]
    [DataNameOver("InfillRatioToMacroOver")]
    [Default(2)]
    [MinValue(1)]
    [MaxValue(10)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<int> InfillRatioToMacro { get; protected set; }

    /// <summary>
    /// Defaults to 2, within the shared 1 to 10 ratio bounds.
    /// </summary>
    [DataName("SupportThickRatioToMacro")]
    [DataNameOver("SupportThickRatioToMacroOver")]
    [Default(2)]
    [MinValue(1)]
    [MaxValue(10)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<int> SupportThickRatioToMacro { get; protected set; }

    /// <summary>
    /// The travel-related boolean flags from here through DoWipeNozzle all default to false and
    /// list Pro and Universal.
    /// </summary>
    [DataName("DoZHop")]
    [DataNameOver("DoZHopOver")]
    [Default( false )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueSimple<bool> DoZHop { get; protected set; }

    [DataName("DoAvoidCrossingPerimeters")]
    [DataNameOver("DoAvoidCrossingPerimetersOver")]
    [Default( false )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueSimple<bool> DoAvoidCrossingPerimeters { get; protected set; }

    /// <summary>
    /// Both avoid-crossing offset coefficients have a lower bound of 0.55 instead of the 0.1 used
    /// by most coefficients. The inner one defaults to 1.45 and the outer one to 2.5.
    /// </summary>
    [DataName("AvoidCrossingInnerOffsetCoeff")]
    [DataNameOver("AvoidCrossingInnerOffsetCoeffOver")]
    [Default( 1.45 )]
    [MinValue( 0.55 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> AvoidCrossingInnerOffsetCoeff { get; protected set; }

    /// <summary>
    /// Default 2.5, with the same 0.55 to 10.0 bounds as the inner coefficient.
    /// </summary>
    [DataName("AvoidCrossingOuterOffsetCoeff")]
    [DataNameOver("AvoidCrossingOuterOffsetCoeffOver")]
    [Default( 2.5 )]
    [MinValue( 0.55 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> AvoidCrossingOuterOffsetCoeff { get; protected set; }

    /// <summary>
    /// Defaults to false, like the other travel flags.
    /// </summary>
    [DataName("DoRetractOnlyWhenCrossingPerimeters")]
    [DataNameOver("DoRetractOnlyWhenCrossingPerimetersOver")]
    [Default( false )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueSimple<bool> DoRetractOnlyWhenCrossingPerimeters { get; protected set; }

    /// <summary>
    /// Defaults to false, like the other travel flags.
    /// </summary>
    [DataName("DoRetractOnLayerChange")]
    [DataNameOver("DoRetractOnLayerChangeOver")]
    [Default( false )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueSimple<bool> DoRetractOnLayerChange { get; protected set; }

    /// <summary>
    /// Defaults to false, like the other travel flags.
    /// </summary>
    [DataName("DoCoastAtEnd")]
    [DataNameOver("DoCoastAtEndOver")]
    [Default( false )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueSimple<bool> DoCoastAtEnd { get; protected set; }

    /// <summary>
    /// Defaults to false, like the other travel flags.
    /// </summary>
    [DataName("DoWipeNozzle")]
    [DataNameOver("DoWipeNozzleOver")]
    [Default( false )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueSimple<bool> DoWipeNozzle { get; protected set; }

    /// <summary>
    /// Accepts -4.0 to 4.0 with default 0.0, the same bounds as the two fiber
    /// extend-into-perimeters settings.
    /// </summary>
    [DataName("InfillExtensionIntoPerimeters")]
    [DataNameOver("InfillExtensionIntoPerimetersOver")]
    [Default( 0.0 )]
    [MinValue( -4.0 )]
    [MaxValue( 4.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> InfillExtensionIntoPerimeters { get; protected set; }

    /// <summary>
    /// Multiplies by 1000 and truncates toward zero, so the bounds of -4.0 and 4.0 become -4000 and
    /// 4000.
    /// </summary>
    [JsonIgnore]
    public int InfillExtendIntoPerimeterUM => (int)(InfillExtensionIntoPerimeters.Total * 1000);

    /// <summary>
    /// An integer from 0 to 1000000 with default 30; 0 is inside the bounds.
    /// </summary>
    [DataName("MinLayerTimeForSlowing")]
    [DataNameOver("MinLayerTimeForSlowingOver")]
    [Default( 30 )]
    [MinValue( 0 )]
    [MaxValue( 1000000 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> MinLayerTimeForSlowing { get; protected set; }

    /// <summary>
    /// The DataName is InsetTrimRatio, not the property name TrimGapRatio, and the property is
    /// bound 0.0 to 2.0 with default 0.0.
    /// </summary>
    [DataName("InsetTrimRatio")]
    [DataNameOver("InsetTrimRatioOver")]
    [Default( 0.0 )]
    [MinValue( 0.0 )]
    [MaxValue( 2.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> TrimGapRatio { get; protected set; }


    /// <summary>
    /// Carries CantBeFilledFrom and, unlike its neighbours, no Edition attribute; defaults to
    /// false.
    /// </summary>
    [DataName("IsBelmetoApproved")]
    [DataNameOver("IsBelmetoApprovedOver")]
    [Default(false)]
    [CantBeFilledFrom]
    [JsonProperty]
    public ValueSimple<bool> IsBelmetoApproved { get; protected set; }

    /// <summary>
    /// A free-text setting listed for Pro and Universal, paired with EndGCode below.
    /// </summary>
    [DataName("StartGCode")]
    [DataNameOver("StartGCodeOver")]
    [Default( "" )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueSimple<string> StartGCode { get; protected set; }

    [DataName("EndGCode")]
    [DataNameOver("EndGCodeOver")]
    [Default( "" )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueSimple<string> EndGCode { get; protected set; }

    /// <summary>
    /// An integer bounded 0 to 214748364 with default 1, available to all three editions.
    /// </summary>
    [DataName("Version")]
    [DataNameOver("VersionOver")]
    [Default( 1 )]
    [MinValue( 0 )]
    [MaxValue( 214748364 )]
    [Edition( Edition.Basic | Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> Version { get; protected set; }

    /// <summary>
    /// Answers the base class's version query with this instance's Version.Total.
    /// </summary>
    public override int GetVersion() => Version.Total;

    /// <summary>
    /// Free text, available to all three editions.
    /// </summary>
    [DataName("Description")]
    [DataNameOver("DescriptionOver")]
    [Default( "" )]
    [Edition( Edition.Basic | Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueSimple<string> Description { get; protected set; }

    /// <summary>
    /// Overhang insets default to false, while GenerateOverhangInfill below defaults to true.
    /// </summary>
    [DataName("GenerateOverhangInsets")]
    [DataNameOver("GenerateOverhangInsetsOver")]
    [Default(false)]
    [Edition(Edition.Pro | Edition.Universal)]
    [JsonProperty]
    public ValueSimple<bool> GenerateOverhangInsets { get; protected set; }

    /// <summary>
    /// Named FlowMultiplier rather than ExtrusionMult, but uses the same 0.1 to 10.0 bounds and 1.0
    /// default.
    /// </summary>
    [DataName("OverhangInsetPFlowMultiplier")]
    [DataNameOver("OverhangInsetPFlowMultiplierOver")]
    [Default( 1.0 )]
    [MinValue( 0.1 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> OverhangInsetPFlowMultiplier { get; protected set; }

    /// <summary>
    /// Defaults to 30, the same as OverhangInfillPSpeed.
    /// </summary>
    [DataName("OverhangInsetPSpeed")]
    [DataNameOver("OverhangInsetPSpeedOver")]
    [Default( 30 )]
    [MinValue( 1 )]
    [MaxValue( 1000 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> OverhangInsetPSpeed { get; protected set; }

    [DataName("GenerateOverhangInfill")]
    [DataNameOver("GenerateOverhangInfillOver")]
    [Default(true)]
    [Edition(Edition.Pro | Edition.Universal)]
    [JsonProperty]
    public ValueSimple<bool> GenerateOverhangInfill { get; protected set; }

    /// <summary>
    /// A signed integer shift from -100 to 100 with default 0.
    /// </summary>
    [DataName("OverhangInfillTemperatureShift")]
    [DataNameOver("OverhangInfillTemperatureShiftOver")]
    [Default( 0 )]
    [MinValue( -100 )]
    [MaxValue( 100 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> OverhangInfillTemperatureShift { get; protected set; }

    /// <summary>
    /// Uses the shared ExtrusionMult bounds and default.
    /// </summary>
    [DataName("OverhangInfillPExtrusionMult")]
    [DataNameOver("OverhangInfillPExtrusionMultOver")]
    [Default( 1.0 )]
    [MinValue( 0.1 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> OverhangInfillPExtrusionMult { get; protected set; }

    [DataName("OverhangInfillPSpeed")]
    [DataNameOver("OverhangInfillPSpeedOver")]
    [Default( 30 )]
    [MinValue( 1 )]
    [MaxValue( 1000 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> OverhangInfillPSpeed { get; protected set; }

    /// <summary>
    /// An integer from 0 to 100 with default 100, paired with the override flag below, which
    /// defaults to false.
    /// </summary>
    [DataName("OverhangInfillPFanSpeed")]
    [DataNameOver("OverhangInfillPFanSpeedOver")]
    [Default( 100 )]
    [MinValue( 0 )]
    [MaxValue( 100 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> OverhangInfillPFanSpeed { get; protected set; }

    [DataName("OverhangInfillPOverrideFanSpeed")]
    [DataNameOver("OverhangInfillPOverrideFanSpeedOver")]
    [Default( false )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueSimple<bool> OverhangInfillPOverrideFanSpeed { get; protected set; }


    /// <summary>
    /// A runtime flag like InfillGenerate and Inset0Generate, but without the coverage-exclusion
    /// attribute.
    /// </summary>
    [JsonIgnore]
    public bool InsetXPGenerate { get; set; } = true;

    [DataName("InsetXPExtrusionMultP")]
    [DataNameOver("InsetXPExtrusionMultPOver")]
    [Default( 1.0 )]
    [MinValue( 0.1 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> InsetXPExtrusionMultP { get; protected set; }

    /// <summary>
    /// Default 1.2, within the common coefficient bounds.
    /// </summary>
    [DataName("InsetXPEWCoeff")]
    [DataNameOver("InsetXPEWCoeffOver")]
    [Default( 1.2 )]
    [MinValue( 0.1 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> InsetXPEWCoeff { get; protected set; }

    /// <summary>
    /// Listed for all three editions, unlike most inset settings, with default 2 and bounds 0 to
    /// 10000.
    /// </summary>
    [DataName("InsetXPCount")]
    [DataNameOver("InsetXPCountOver")]
    [Default( 2 )]
    [MinValue( 0 )]
    [MaxValue( 10000 )]
    [Edition( Edition.Basic | Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> InsetXPCount { get; protected set; }

    /// <summary>
    /// Default 50, bounded 1 to 1000.
    /// </summary>
    [DataName("InsetXPSpeed")]
    [DataNameOver("InsetXPSpeedOver")]
    [Default(50)]
    [MinValue(1)]
    [MaxValue(1000)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<int> InsetXPSpeed { get; protected set; }

    /// <summary>
    /// Not serialized to JSON, yet tagged with DataName and a Default of Edition.Universal. It has
    /// no DataNameOver, and its value is kept in the protected _editionPackage field at the end of
    /// the class.
    /// </summary>
    [JsonIgnore]
    [DataName("EditionPackage")]
    [Default(Edition.Universal)]
    public EditionPackage EditionPackage 
    { 
        get => _editionPackage; 
        protected set
        {
            // Returning early on an equal value means a no-op assignment raises no change
            // notification.
            if (_editionPackage == value)
                return;

            // The field is assigned before the notification is raised, so a handler that reads
            // EditionPackage sees the new value.
            _editionPackage = value;
            OnPropertyChanged(nameof(EditionPackage));
        }
    }

    /// <summary>
    /// Default name "Profile", available to all three editions.
    /// </summary>
    [DataName("Name")]
    [DataNameOver("NameOver")]
    [Default( "Profile" )]
    [Edition( Edition.Basic | Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueSimple<string> Name { get; protected set; }

    /// <summary>
    /// isTemp is passed straight to BaseSettings; no constructor here sets any wrapper property
    /// directly.
    /// </summary>
    public ProfileSettings( bool isTemp ) : base( isTemp ) { }
    /// <summary>
    /// All reading from the row is done by the BaseSettings row constructor.
    /// </summary>
    public ProfileSettings(DataRow row) : base( row ) {}
    /// <summary>
    /// Copying is done entirely by the BaseSettings copy constructor.
    /// </summary>
    public ProfileSettings(ProfileSettings settings) : base( settings ) { }

    /// <summary>
    /// Calls base(isTemp) first and assigns GUID afterwards, so the caller's guid replaces any
    /// value the base constructor set.
    /// </summary>
    public ProfileSettings(Guid guid, bool isTemp) : base(isTemp) { GUID = guid; }
    /// <summary>
    /// Chains implicitly to the parameterless BaseSettings constructor.
    /// </summary>
    public ProfileSettings() { }

    /// <summary>
    /// The fiber flags from here through IsSpiralVase default to false and list only Universal.
    /// </summary>
    [DataName("AllowGenerateFiber")]
    [DataNameOver("AllowGenerateFiberOver")]
    [Default( false )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueSimple<bool> AllowGenerateFiber { get; protected set; }

    [DataName("EnableArcFitting")]
    [DataNameOver("EnableArcFittingOver")]
    [Default( false )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueSimple<bool> EnableArcFitting { get; protected set; }

    [DataName("IsSpiralVase")]
    [DataNameOver("IsSpiralVaseOver")]
    [Default( false )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueSimple<bool> IsSpiralVase { get; protected set; }

    /// <summary>
    /// Defaults to true and lists only Universal.
    /// </summary>
    [DataName("IsUniversal")]
    [DataNameOver("IsUniversalOver")]
    [Default(true)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueSimple<bool> IsUniversal { get; protected set; }



    /// <summary>
    /// Defaults to false and lists only Universal.
    /// </summary>
    [DataName("FiberDoZHopAfterCut")]
    [DataNameOver("FiberDoZHopAfterCutOver")]
    [Default(false)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueSimple<bool> FiberDoZHopAfterCut { get; protected set; }

    /// <summary>
    /// The default names the enum as Enums.FiberPrintOrder so the attribute refers to the enum type
    /// explicitly, since this property has the same name.
    /// </summary>
    [DataName("FiberPrintOrder")]
    [DataNameOver("FiberPrintOrderOver")]
    [Default(Enums.FiberPrintOrder.FiberFirst)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueSimple<FiberPrintOrder> FiberPrintOrder { get; protected set; }



    /// <summary>
    /// The fiber speed DataNames end in F while the property names do not. Each of the nine values
    /// is bounded separately to 1 to 1000; no attribute relates min to max. The defaults are start
    /// 8/3/2, normal 10/5/2 and finish 8/1/2 for max, min and min-limit, so FiberFinishMinSpeed (1)
    /// starts below FiberFinishMinLimitSpeed (2).
    /// </summary>
    [DataName("FiberStartMaxSpeedF")]
    [DataNameOver("FiberStartMaxSpeedFOver")]
    [Default(8)]
    [MinValue(1)]
    [MaxValue(1000)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<int> FiberStartMaxSpeed { get; protected set; }

    /// <summary>
    /// Default 3, between the start max of 8 and the start limit of 2.
    /// </summary>
    [DataName("FiberStartMinSpeedF")]
    [DataNameOver("FiberStartMinSpeedFOver")]
    [Default(3)]
    [MinValue(1)]
    [MaxValue(1000)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<int> FiberStartMinSpeed { get; protected set; }

    /// <summary>
    /// Default 2, the same as the normal and finish limits.
    /// </summary>
    [DataName("FiberStartMinLimitSpeedF")]
    [DataNameOver("FiberStartMinLimitSpeedFOver")]
    [Default(2)]
    [MinValue(1)]
    [MaxValue(1000)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<int> FiberStartMinLimitSpeed { get; protected set; }

    /// <summary>
    /// Default 10, the highest default among the nine fiber speeds.
    /// </summary>
    [DataName("FiberNormalMaxSpeedF")]
    [DataNameOver("FiberNormalMaxSpeedFOver")]
    [Default(10)]
    [MinValue(1)]
    [MaxValue(1000)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<int> FiberNormalMaxSpeed { get; protected set; }

    [DataName("FiberNormalMinSpeedF")]
    [DataNameOver("FiberNormalMinSpeedFOver")]
    [Default(5)]
    [MinValue(1)]
    [MaxValue(1000)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<int> FiberNormalMinSpeed { get; protected set; }

    [DataName("FiberNormalMinLimitSpeedF")]
    [DataNameOver("FiberNormalMinLimitSpeedFOver")]
    [Default(2)]
    [MinValue(1)]
    [MaxValue(1000)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<int> FiberNormalMinLimitSpeed { get; protected set; }

    /// <summary>
    /// Default 8, the same as the start max.
    /// </summary>
    [DataName("FiberFinishMaxSpeedF")]
    [DataNameOver("FiberFinishMaxSpeedFOver")]
    [Default(8)]
    [MinValue(1)]
    [MaxValue(1000)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<int> FiberFinishMaxSpeed { get; protected set; }

    /// <summary>
    /// Default 1, the lowest of the nine fiber speed defaults.
    /// </summary>
    [DataName("FiberFinishMinSpeedF")]
    [DataNameOver("FiberFinishMinSpeedFOver")]
    [Default(1)]
    [MinValue(1)]
    [MaxValue(1000)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<int> FiberFinishMinSpeed { get; protected set; }

    [DataName("FiberFinishMinLimitSpeedF")]
    [DataNameOver("FiberFinishMinLimitSpeedFOver")]
    [Default(2)]
    [MinValue(1)]
    [MaxValue(1000)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<int> FiberFinishMinLimitSpeed { get; protected set; }

    /// <summary>
    /// Defaults to false and is paired with the two correction settings below.
    /// </summary>
    [DataName("OverrideCorrectionSegmentSpeed")]
    [DataNameOver("OverrideCorrectionSegmentSpeedOver")]
    [Default(false)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueSimple<bool> OverrideCorrectionSegmentSpeed { get; protected set; }

    /// <summary>
    /// A double from 0.1 to 1000.0 with default 2.0.
    /// </summary>
    [DataName("CorrectionMoveSpeed")]
    [DataNameOver("CorrectionMoveSpeedOver")]
    [Default(2d)]
    [MinValue(0.1)]
    [MaxValue(1000d)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<double> CorrectionMoveSpeed { get; protected set; }

    /// <summary>
    /// Bounded 0.0 to 500.0 with default 0.0, so zero is both allowed and the starting value.
    /// </summary>
    [DataName("CorrectionMoveFiberFeedrate")]
    [DataNameOver("CorrectionMoveFiberFeedrateOver")]
    [Default(0d)]
    [MinValue(0d)]
    [MaxValue(500d)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<double> CorrectionMoveFiberFeedrate { get; protected set; }
    /// <summary>
    /// Bounded 0.01 to 100.0 with default 5.0; the DataName again ends in F.
    /// </summary>
    [DataName("FiberMinRadiusF")]
    [DataNameOver("FiberMinRadiusFOver")]
    [Default(5d)]
    [MinValue(0.01)]
    [MaxValue(100d)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<double> FiberMinRadius { get; protected set; }

    /// <summary>
    /// Bounded 0.01 to 100.0 with default 4.0.
    /// </summary>
    [DataName("FiberMaxArcSegmentLengthF")]
    [DataNameOver("FiberMaxArcSegmentLengthFOver")]
    [Default(4d)]
    [MinValue(0.01)]
    [MaxValue(100d)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<double> FiberMaxArcSegmentLength { get; protected set; }

    /// <summary>
    /// Start length defaults to 5.0 and slow length to 7.0; both are bounded 0.1 to 1000.0.
    /// </summary>
    [DataName("FiberStartLengthF")]
    [DataNameOver("FiberStartLengthFOver")]
    [Default(5d)]
    [MinValue(0.1)]
    [MaxValue(1000d)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<double> FiberStartLength { get; protected set; }

    [DataName("FiberSlowLengthF")]
    [DataNameOver("FiberSlowLengthFOver")]
    [Default(7d)]
    [MinValue(0.1)]
    [MaxValue(1000d)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<double> FiberSlowLength { get; protected set; }

    /// <summary>
    /// A tension length from 0.0 to 20.0 with default 0.0.
    /// </summary>
    [DataName("FiberTensionLengthF")]
    [DataNameOver("FiberTensionLengthFOver")]
    [Default(0d)]
    [MinValue(0d)]
    [MaxValue(20d)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<double> FiberTensionLength { get; protected set; }

    /// <summary>
    /// Bounded 0.0 to 100.0 with default 0.0.
    /// </summary>
    [DataName("FiberTensionFFeedrate")]
    [DataNameOver("FiberTensionFFeedrateOver")]
    [Default(0d)]
    [MinValue(0d)]
    [MaxValue(100d)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<double> FiberTensionFFeedrate { get; protected set; }

    /// <summary>
    /// Bounded 0.0 to 100.0 with default 100.0, the top of its range.
    /// </summary>
    [DataName("FiberTensionReleaseFraction")]
    [DataNameOver("FiberTensionReleaseFractionOver")]
    [Default(100d)]
    [MinValue(0d)]
    [MaxValue(100d)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<double> FiberTensionReleaseFraction { get; protected set; }

    /// <summary>
    /// The narrowest multiplier range in this class, 0.01 to 1.5, and the only ExtrusionMult whose
    /// default (1.1) is not 1.0.
    /// </summary>
    [DataName("FiberAfterCutExtrusionMultP")]
    [DataNameOver("FiberAfterCutExtrusionMultPOver")]
    [Default(1.1)]
    [MinValue(0.01)]
    [MaxValue(1.5)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<double> FiberAfterCutExtrusionMultP { get; protected set; }


    /// <summary>
    /// Defaults to false and is available to all three editions.
    /// </summary>
    [DataName("GenerateFiberInfill")]
    [DataNameOver("GenerateFiberInfillOver")]
    [Default( false )]
    [Edition( Edition.Basic | Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueSimple<bool> GenerateFiberInfill { get; protected set; }

    /// <summary>
    /// Default CELLULAR_ISOGRID. The rhombic, anisogrid, isogrid and tetragrid groups below each
    /// have their own density, capped at 80, and their own angles.
    /// </summary>
    [DataName("InfillFType")]
    [DataNameOver("InfillFTypeOver")]
    [Default( FiberInfillType.CELLULAR_ISOGRID )]
    [Edition( Edition.Basic | Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueSimple<FiberInfillType> InfillFType { get; protected set; }

    /// <summary>
    /// Density bounded 0 to 80 with default 30.
    /// </summary>
    [DataName("InfillFRhombicFillDensity")]
    [DataNameOver("InfillFRhombicFillDensityOver")]
    [Default( 30 )]
    [MinValue( 0 )]
    [MaxValue(80 )]
    [Edition( Edition.Basic | Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> InfillFRhombicFillDensity { get; protected set; }


    /// <summary>
    /// The two rhombic rib angles default to 0 and 90 and are each bounded 0 to 180.
    /// </summary>
    [DataName("InfillFRhombicFirstRibAngle")]
    [DataNameOver("InfillFRhombicFirstRibAngleOver")]
    [Default( 0 )]
    [MinValue( 0 )]
    [MaxValue( 180 )]
    [Edition( Edition.Basic | Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> InfillFRhombicFirstRibAngle { get; protected set; }

    [DataName("InfillFRhombicSecondRibAngle")]
    [DataNameOver("InfillFRhombicSecondRibAngleOver")]
    [Default( 90 )]
    [MinValue( 0 )]
    [MaxValue( 180 )]
    [Edition( Edition.Basic | Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> InfillFRhombicSecondRibAngle { get; protected set; }

    /// <summary>
    /// Density bounded 0 to 80 with default 30.
    /// </summary>
    [DataName("InfillFAnisogridFillDensity")]
    [DataNameOver("InfillFAnisogridFillDensityOver")]
    [Default( 30 )]
    [MinValue( 0 )]
    [MaxValue(80 )]
    [Edition( Edition.Basic | Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> InfillFAnisogridFillDensity { get; protected set; }

    [DataName("InfillFAnisogridFillAngle")]
    [DataNameOver("InfillFAnisogridFillAngleOver")]
    [Default( 0 )]
    [MinValue( 0 )]
    [MaxValue( 180 )]
    [Edition( Edition.Basic | Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> InfillFAnisogridFillAngle { get; protected set; }

    /// <summary>
    /// Bounded 5 to 170 rather than 0 to 180, with default 30; InfillFTetragridRibsAngle shares
    /// these values.
    /// </summary>
    [DataName("InfillFAnisogridRibsAngle")]
    [DataNameOver("InfillFAnisogridRibsAngleOver")]
    [Default( 30 )]
    [MinValue( 5 )]
    [MaxValue( 170 )]
    [Edition( Edition.Basic | Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> InfillFAnisogridRibsAngle { get; protected set; }

    /// <summary>
    /// Density bounded 0 to 80 with default 30.
    /// </summary>
    [DataName("InfillFIsogridFillDensity")]
    [DataNameOver("InfillFIsogridFillDensityOver")]
    [Default( 30 )]
    [MinValue( 0 )]
    [MaxValue(80)]
    [Edition( Edition.Basic | Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> InfillFIsogridFillDensity { get; protected set; }

    [DataName("InfillFIsogridFillAngle")]
    [DataNameOver("InfillFIsogridFillAngleOver")]
    [Default( 0 )]
    [MinValue( 0 )]
    [MaxValue( 180 )]
    [Edition( Edition.Basic | Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> InfillFIsogridFillAngle { get; protected set; }

    /// <summary>
    /// Density bounded 0 to 80 with default 30.
    /// </summary>
    [DataName("InfillFTetragridFillDensity")]
    [DataNameOver("InfillFTetragridFillDensityOver")]
    [Default( 30 )]
    [MinValue( 0 )]
    [MaxValue(80)]
    [Edition( Edition.Basic | Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> InfillFTetragridFillDensity { get; protected set; }

    [DataName("InfillFTetragridFillAngle")]
    [DataNameOver("InfillFTetragridFillAngleOver")]
    [Default( 0 )]
    [MinValue( 0 )]
    [MaxValue( 180 )]
    [Edition( Edition.Basic | Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> InfillFTetragridFillAngle { get; protected set; }

    [DataName("InfillFTetragridRibsAngle")]
    [DataNameOver("InfillFTetragridRibsAngleOver")]
    [Default( 30 )]
    [MinValue( 5 )]
    [MaxValue( 170 )]
    [Edition( Edition.Basic | Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> InfillFTetragridRibsAngle { get; protected set; }

    /// <summary>
    /// Bounded 10 to 89 with default 60.
    /// </summary>
    [DataName("InfillFTetragridSideAngle")]
    [DataNameOver("InfillFTetragridSideAngleOver")]
    [Default( 60 )]
    [MinValue( 10 )]
    [MaxValue( 89 )]
    [Edition( Edition.Basic | Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> InfillFTetragridSideAngle { get; protected set; }

    /// <summary>
    /// A slash-separated list of angles parsed by CheckAngles. The default "0/60/-60" parses to [0,
    /// 60, -60].
    /// </summary>
    [DataName("InfillFSolidAngleList")]
    [DataNameOver("InfillFSolidAngleListOver")]
    [Default( "0/60/-60" )]
    [Edition( Edition.Basic | Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueSimple<string> InfillFSolidAngleList { get; protected set; }

    /// <summary>
    /// Default NEAR_APEX, listed for Pro and Universal only.
    /// </summary>
    [DataName("InfillFAnisogridRibPlacement")]
    [DataNameOver("InfillFAnisogridRibPlacementOver")]
    [Default( AnisogridRibPlacement.NEAR_APEX )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueSimple<AnisogridRibPlacement> InfillFAnisogridRibPlacement { get; protected set; }

    /// <summary>
    /// Returns only the success flag, so an empty or null list string counts as valid.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public bool CheckAngleList()
        => CheckAngles(InfillFSolidAngleList.Total).Item1;

    /// <summary>
    /// Returns the parsed angles, or [0] when parsing fails.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public List<int> GetTrueAngles()
    {
        // The tuple is deconstructed so that the null list returned on failure is never passed to
        // the caller.
        var (success, angles) = CheckAngles(InfillFSolidAngleList.Total);

        // A parse failure yields [0], but an empty setting yields an empty list because
        // CheckAngles reports success for it; callers may receive either.
        return success ? angles : [0];
    }

    /// <summary>
    /// Returns (success, angles). On success the list holds one integer per slash-separated
    /// segment, in order; on failure the list is null. The culture defaults to invariant.
    /// </summary>
    public static (bool, List<int>) CheckAngles(string angleStr, CultureInfo cultureInfo = null!)
    {
        // The null default is replaced by the invariant culture, so '.' is the decimal separator
        // unless a culture is supplied. Under a culture that uses ',' as its separator, "60,5"
        // would parse, while the default culture rejects it.
        cultureInfo ??= CultureInfo.InvariantCulture;

        List<int> list = [];

        // Null or empty input is treated as success with no angles, not as an error.
        if (string.IsNullOrEmpty(angleStr) || !angleStr.Any())
        {
            return (true, list);
        }

        // Split keeps empty segments, so "0//60" or a trailing '/' produces an empty piece that
        // fails both parses and makes the whole call fail.
        var strArray = angleStr.Split('/');

        foreach (var s in strArray)
        {
            // The int parse runs first. With AllowDecimalPoint it accepts "60.0" as 60 because the
            // fractional digits are zero, but rejects "60.5", which then falls through. No
            // whitespace style is allowed, so " 60" fails both parses.
            if (int.TryParse(s, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, cultureInfo, out var v))
            {
                list.Add(v);
            }
            else if (double.TryParse(s, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, cultureInfo, out var v2))
            {
                // Math.Round uses round-half-to-even by default: "60.5" becomes 60, "45.5" becomes
                // 46 and "-30.7" becomes -31.
                list.Add((int)Math.Round(v2));
            }
            else
            {
                // Any segment that cannot be parsed ends the call immediately with a null list,
                // and segments already parsed are discarded.
                return (false, null!);
            }
        }

        // For "0/60/-60" each segment parses as an int, giving (true, [0, 60, -60]).
        return (true, list);
    }



    /// <summary>
    /// Defaults to false and is available to all three editions.
    /// </summary>
    [DataName("GenerateFiberPerimeters")]
    [DataNameOver("GenerateFiberPerimetersOver")]
    [Default( false )]
    [Edition( Edition.Basic | Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueSimple<bool> GenerateFiberPerimeters { get; protected set; }


    /// <summary>
    /// Outer and inner fiber inset counts both default to 2, bounded 0 to 10000.
    /// </summary>
    [DataName("InsetFOuterCount")]
    [DataNameOver("InsetFOuterCountOver")]
    [Default( 2 )]
    [MinValue( 0 )]
    [MaxValue( 10000 )]
    [Edition( Edition.Basic | Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> InsetFOuterCount { get; protected set; }

    [DataName("InsetFInnerCount")]
    [DataNameOver("InsetFInnerCountOver")]
    [Default( 2 )]
    [MinValue( 0 )]
    [MaxValue( 10000 )]
    [Edition( Edition.Basic | Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> InsetFInnerCount { get; protected set; }


    /// <summary>
    /// A two-state selector held as an int constrained to 0 or 1.
    /// </summary>
    [DataName("InsetXFCalcOrder")]
    [DataNameOver("InsetXFCalcOrderOver")]
    [Default( 0 )]
    [MinValue( 0 )]
    [MaxValue( 1 )]
    [Edition( Edition.Basic | Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> InsetXFCalcOrder { get; protected set; }


    /// <summary>
    /// Defaults to false and is separate from GenerateFiberPerimeters above.
    /// </summary>
    [DataName("MustGenerateFiberPerimeters")]
    [DataNameOver("MustGenerateFiberPerimetersOver")]
    [Default( false )]
    [Edition( Edition.Basic | Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueSimple<bool> MustGenerateFiberPerimeters { get; protected set; }


    /// <summary>
    /// The outer and inner counts both default to 1 and list Pro and Universal.
    /// </summary>
    [DataName("InsetXPOuterWithFiberCount")]
    [DataNameOver("InsetXPOuterWithFiberCountOver")]
    [Default( 1 )]
    [MinValue( 0 )]
    [MaxValue( 10000 )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> InsetXPOuterWithFiberCount { get; protected set; }

    [DataName("InsetXPInnerWithFiberCount")]
    [DataNameOver("InsetXPInnerWithFiberCountOver")]
    [Default( 1 )]
    [MinValue( 0 )]
    [MaxValue( 10000 )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> InsetXPInnerWithFiberCount { get; protected set; }


    /// <summary>
    /// Default 0.78 with bounds 0.1 to 100.0, matching the cellular and solid fiber infill widths.
    /// </summary>
    [DataName("InsetXFEW")]
    [DataNameOver("InsetXFEWOver")]
    [Default( 0.78 )]
    [MinValue( 0.1 )]
    [MaxValue( 100.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> InsetXFEW { get; protected set; }

    /// <summary>
    /// Defaults to 100 within 1 to 200, unlike the cellular percentage, which defaults to 80.
    /// </summary>
    [DataName("InsetXFExtrusionFPercent")]
    [DataNameOver("InsetXFExtrusionFPercentOver")]
    [Default( 100.0 )]
    [MinValue( 1.0 )]
    [MaxValue( 200.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> InsetXFExtrusionFPercent { get; protected set; }

    [DataName("InsetXFSpeedCoeff")]
    [DataNameOver("InsetXFSpeedCoeffOver")]
    [Default( 1.0 )]
    [MinValue( 0.1 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> InsetXFSpeedCoeff { get; protected set; }


    /// <summary>
    /// A length from 0.1 to 100000.0 with default 45.0.
    /// </summary>
    [DataName("MinimumPerimeterLength")]
    [DataNameOver("MinimumPerimeterLengthOver")]
    [Default( 45.0 )]
    [MinValue( 0.1 )]
    [MaxValue( 100000.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> MinimumPerimeterLength { get; protected set; }

    /// <summary>
    /// Skirt generation defaults to false and lists Pro and Universal.
    /// </summary>
    [DataName("GenerateSkirt")]
    [DataNameOver("GenerateSkirtOver")]
    [Default(false)]
    [Edition(Edition.Pro | Edition.Universal)]
    [JsonProperty]
    public ValueSimple<bool> GenerateSkirt { get; protected set; }

    [DataName("SkirtExtrusionMultP")]
    [DataNameOver("SkirtExtrusionMultPOver")]
    [Default(1.0)]
    [MinValue(0.1)]
    [MaxValue(10.0)]
    [Edition(Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<double> SkirtExtrusionMultP { get; protected set; }

    /// <summary>
    /// Default 6.0, bounded 0.0 to 1000.0.
    /// </summary>
    [DataName("SkirtDistance")]
    [DataNameOver("SkirtDistanceOver")]
    [Default(6.0)]
    [MinValue(0.0)]
    [MaxValue(1000.0)]
    [Edition(Edition.Pro | Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<double> SkirtDistance { get; protected set; }

    /// <summary>
    /// The default 6.0 gives 6000, and the 1000.0 maximum gives 1000000.
    /// </summary>
    [JsonIgnore]
    public int SkirtDistanceUM => (int)(SkirtDistance.Total * 1000);

    /// <summary>
    /// Loop count from 0 to 1000 with default 2.
    /// </summary>
    [DataName("SkirtLoops")]
    [DataNameOver("SkirtLoopsOver")]
    [Default(2)]
    [MinValue(0)]
    [MaxValue(1000)]
    [Edition(Edition.Pro | Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<int> SkirtLoops { get; protected set; }


    /// <summary>
    /// The solid fiber infill settings mirror the cellular ones in width, percentage, speed,
    /// segment length and extension, except that this percentage defaults to 100.
    /// </summary>
    [DataName("InfillFSolidEW")]
    [DataNameOver("InfillFSolidEWOver")]
    [Default( 0.78 )]
    [MinValue( 0.1 )]
    [MaxValue( 100.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> InfillFSolidEW { get; protected set; }


    [DataName("InfillFSolidExtrusionFPercent")]
    [DataNameOver("InfillFSolidExtrusionFPercentOver")]
    [Default( 100.0 )]
    [MinValue( 1.0 )]
    [MaxValue( 200.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> InfillFSolidExtrusionFPercent { get; protected set; }


    [DataName("InfillFSolidSpeedCoeff")]
    [DataNameOver("InfillFSolidSpeedCoeffOver")]
    [Default( 1.0 )]
    [MinValue( 0.1 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> InfillFSolidSpeedCoeff { get; protected set; }

    /// <summary>
    /// The default 10.0 gives 10000 in the scaled property below.
    /// </summary>
    [DataName("InfillFSolidMinSegmentLength")]
    [DataNameOver("InfillFSolidMinSegmentLengthOver")]
    [Default( 10.0 )]
    [MinValue( 0.1 )]
    [MaxValue( 100000.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> InfillFSolidMinSegmentLength { get; protected set; }

    /// <summary>
    /// Truncates toward zero after multiplying by 1000.
    /// </summary>
    [JsonIgnore]
    public int InfillFSolidMinSegmentLengthUM => (int)(InfillFSolidMinSegmentLength.Total * 1000);

    /// <summary>
    /// Bounded -4.0 to 4.0 with default 0.0.
    /// </summary>
    [DataName("InfillFSolidExtendIntoPerimeters")]
    [DataNameOver("InfillFSolidExtendIntoPerimetersOver")]
    [Default( 0.0 )]
    [MinValue( -4.0 )]
    [MaxValue( 4.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> InfillFSolidExtendIntoPerimeters { get; protected set; }

    /// <summary>
    /// Multiplies by 1000 and truncates toward zero, so the bounds become -4000 and 4000.
    /// </summary>
    [JsonIgnore]
    public int InfillFSolidExtendIntoPerimetersUM => (int)(InfillFSolidExtendIntoPerimeters.Total * 1000);

    [DataName("InfillPSolidExtrusionMultP")]
    [DataNameOver("InfillPSolidExtrusionMultPOver")]
    [Default( 1.0 )]
    [MinValue( 0.1 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> InfillPSolidExtrusionMultP { get; protected set; }

    /// <summary>
    /// Default 1.2, the same as the cellular EWCoeff.
    /// </summary>
    [DataName("InfillPSolidEWCoeff")]
    [DataNameOver("InfillPSolidEWCoeffOver")]
    [Default( 1.2 )]
    [MinValue( 0.1 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> InfillPSolidEWCoeff { get; protected set; }

    /// <summary>
    /// Top and bottom solid layer counts both default to 3 and accept 0 up to 10000.
    /// </summary>
    [DataName("InfillSTopLayerCount")]
    [DataNameOver("InfillSTopLayerCountOver")]
    [Default( 3 )]
    [MinValue( 0 )]
    [MaxValue( 10000 )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> InfillSTopLayerCount { get; protected set; }

    [DataName("InfillSBottomLayerCount")]
    [DataNameOver("InfillSBottomLayerCountOver")]
    [Default( 3 )]
    [MinValue( 0 )]
    [MaxValue( 10000 )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> InfillSBottomLayerCount { get; protected set; }

    /// <summary>
    /// Defaults to 45.0 with a step default of 90.0 below, where the cellular pair both default to
    /// 0.
    /// </summary>
    [DataName("InfillPSolidFillAngle")]
    [DataNameOver("InfillPSolidFillAngleOver")]
    [Default( 45.0 )]
    [MinValue( 0.0 )]
    [MaxValue( 360.0 )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> InfillPSolidFillAngle { get; protected set; }

    /// <summary>
    /// The step may be negative down to -360.0.
    /// </summary>
    [DataName("InfillPSolidFillAngleStep")]
    [DataNameOver("InfillPSolidFillAngleStepOver")]
    [Default( 90.0 )]
    [MinValue( -360.0 )]
    [MaxValue( 360.0 )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> InfillPSolidFillAngleStep { get; protected set; }

    /// <summary>
    /// Defaults to false, listed for Pro and Universal.
    /// </summary>
    [DataName("InfillPSolidDoThinLayersOnTop")]
    [DataNameOver("InfillPSolidDoThinLayersOnTopOver")]
    [Default( false )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueSimple<bool> InfillPSolidDoThinLayersOnTop { get; protected set; }

    /// <summary>
    /// Default 50, bounded 1 to 1000.
    /// </summary>
    [DataName("InfillPSolidSpeedStep")]
    [DataNameOver("InfillPSolidSpeedOver")]
    [Default( 50 )]
    [MinValue( 1 )]
    [MaxValue( 1000 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> InfillPSolidSpeed { get; protected set; }

    /// <summary>
    /// Support generation defaults to false and is available to all three editions.
    /// </summary>
    [DataName("GenerateSupport")]
    [DataNameOver("GenerateSupportOver")]
    [Default( false )]
    [Edition( Edition.Basic | Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueSimple<bool> GenerateSupport { get; protected set; }

    [DataName("SupportExtrusionMultP")]
    [DataNameOver("SupportExtrusionMultPOver")]
    [Default( 1.0 )]
    [MinValue( 0.1 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> SupportExtrusionMultP { get; protected set; }

    /// <summary>
    /// Default 1.0, the same as SupportInterfaceEWCoeff.
    /// </summary>
    [DataName("SupportEWCoeff")]
    [DataNameOver("SupportEWCoeffOver")]
    [Default( 1.0 )]
    [MinValue( 0.1 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> SupportEWCoeff { get; protected set; }

    /// <summary>
    /// Uses SupportInfillType with default GRID, listed for Universal only.
    /// </summary>
    [DataName("SupportFillType")]
    [DataNameOver("SupportFillTypeOver")]
    [Default( SupportInfillType.GRID )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueSimple<SupportInfillType> SupportFillType { get; protected set; }

    /// <summary>
    /// Density bounded 1 to 100 with default 15.
    /// </summary>
    [DataName("SupportFillDensity")]
    [DataNameOver("SupportFillDensityOver")]
    [Default( 15 )]
    [MinValue( 1 )]
    [MaxValue( 100 )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> SupportFillDensity { get; protected set; }

    /// <summary>
    /// The support angle is an int from 0 to 360 with default 90, whereas the infill angles are
    /// doubles.
    /// </summary>
    [DataName("SupportFillAngle")]
    [DataNameOver("SupportFillAngleOver")]
    [Default( 90 )]
    [MinValue( 0 )]
    [MaxValue( 360 )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> SupportFillAngle { get; protected set; }

    /// <summary>
    /// Defaults to 0 shell loops, unlike the interface's 3.
    /// </summary>
    [DataName("SupportShellLoopsCount")]
    [DataNameOver("SupportShellLoopsCountOver")]
    [Default( 0 )]
    [MinValue( 0 )]
    [MaxValue( 10000 )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> SupportShellLoopsCount { get; protected set; }

    /// <summary>
    /// Capped at 200 with default 40, matching SupportInterfaceSpeed.
    /// </summary>
    [DataName("SupportSpeed")]
    [DataNameOver("SupportSpeedOver")]
    [Default( 40 )]
    [MinValue( 1 )]
    [MaxValue( 200 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> SupportSpeed { get; protected set; }

    /// <summary>
    /// Defaults to true, unlike most support flags here.
    /// </summary>
    [DataName("SupportDoAirgaps")]
    [DataNameOver("SupportDoAirgapsOver")]
    [Default(true)]
    [Edition(Edition.Pro | Edition.Universal)]
    [JsonProperty]
    public ValueSimple<bool> SupportDoAirgaps { get; protected set; }

    /// <summary>
    /// The top air gap is bounded 0 to 3 with default 3, the same bounds and default as
    /// SupportTopInterfaceLayerCount. The bottom gap below allows 0 to 1000 with default 2.
    /// </summary>
    [DataName("SupportAirGapTop")]
    [DataNameOver("SupportAirGapTopOver")]
    [Default(3)]
    [MinValue(0)]
    [MaxValue(3)]
    [Edition(Edition.Pro | Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<int> SupportAirGapTop { get; protected set; }

    [DataName("SupportAirGapBottom")]
    [DataNameOver("SupportAirGapBottomOver")]
    [Default(2)]
    [MinValue(0)]
    [MaxValue(1000)]
    [Edition(Edition.Pro | Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<int> SupportAirGapBottom { get; protected set; }

    /// <summary>
    /// Bounded 0.0 to 5.0 with default 0.4.
    /// </summary>
    [DataName("SupportXYDistance")]
    [DataNameOver("SupportXYDistanceOver")]
    [Default(0.4)]
    [MinValue(0.0)]
    [MaxValue(5.0)]
    [Edition(Edition.Pro | Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<double> SupportXYDistance { get; protected set; }

    /// <summary>
    /// Bounded 0.0 to 5.0, so it cannot be negative, unlike OuterContourExpansion; the default is
    /// 0.0.
    /// </summary>
    [DataName("SupportExpansion")]
    [DataNameOver("SupportExpansionOver")]
    [Default(0.0)]
    [MinValue(0.0)]
    [MaxValue(5.0)]
    [Edition(Edition.Pro | Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<double> SupportExpansion { get; protected set; }

    /// <summary>
    /// Bounded 0.0 to 1000.0 with default 0.5.
    /// </summary>
    [DataName("SelfSupportDistanceCoeff")]
    [DataNameOver("SelfSupportDistanceCoeffOver")]
    [Default(0.5)]
    [MinValue(0.0)]
    [MaxValue(1000.0)]
    [Edition(Edition.Pro | Edition.Universal)]
    [JsonProperty]
    public ValueMaxMin<double> SelfSupportDistanceCoeff { get; protected set; }

    /// <summary>
    /// Defaults to true and lists Pro and Universal.
    /// </summary>
    [DataName("GenerateInternalSupport")]
    [DataNameOver("GenerateInternalSupportOver")]
    [Default( true )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueSimple<bool> GenerateInternalSupport { get; protected set; }

    /// <summary>
    /// Default SLIM, listed for Pro and Universal.
    /// </summary>
    [DataName("CurrentTreeSupportStyle")]
    [DataNameOver("CurrentTreeSupportStyleOver")]
    [Default( TreeSupportStyle.SLIM )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueSimple<TreeSupportStyle> CurrentTreeSupportStyle { get; protected set; }

    /// <summary>
    /// An integer angle from 1 to 90 with default 30.
    /// </summary>
    [DataName("TreeSupportThresholdAngle")]
    [DataNameOver("TreeSupportThresholdAngleOver")]
    [Default( 30 )]
    [MinValue( 1 )]
    [MaxValue( 90 )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> TreeSupportThresholdAngle { get; protected set; }

    /// <summary>
    /// Branch distance and diameter are both bounded 1.0 to 10.0, with defaults 5.0 and 2.0.
    /// </summary>
    [DataName("TreeSupportBranchDistance")]
    [DataNameOver("TreeSupportBranchDistanceOver")]
    [Default( 5.0 )]
    [MinValue( 1.0 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> TreeSupportBranchDistance { get; protected set; }

    [DataName("TreeSupportBranchDiameter")]
    [DataNameOver("TreeSupportBranchDiameterOver")]
    [Default( 2.0 )]
    [MinValue( 1.0 )]
    [MaxValue( 10.0 )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> TreeSupportBranchDiameter { get; protected set; }

    /// <summary>
    /// Bounded 0.0 to 60.0 with default 45.0.
    /// </summary>
    [DataName("TreeSupportBranchAngle")]
    [DataNameOver("TreeSupportBranchAngleOver")]
    [Default( 45.0 )]
    [MinValue( 0.0 )]
    [MaxValue( 60.0 )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> TreeSupportBranchAngle { get; protected set; }

    /// <summary>
    /// Bounded 0.0 to 15.0 with default 5.0.
    /// </summary>
    [DataName("TreeSupportBranchDiameterAngle")]
    [DataNameOver("TreeSupportBranchDiameterAngleOver")]
    [Default( 5.0 )]
    [MinValue( 0.0 )]
    [MaxValue( 15.0 )]
    [Edition( Edition.Pro | Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> TreeSupportBranchDiameterAngle { get; protected set; }


    /// <summary>
    /// Wipe tower generation defaults to false and lists only Universal, as do all wipe tower
    /// settings below.
    /// </summary>
    [DataName("GenerateWipeTower")]
    [DataNameOver("GenerateWipeTowerOver")]
    [Default( false )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueSimple<bool> GenerateWipeTower { get; protected set; }

    /// <summary>
    /// Print speed bounded 10 to 500 with default 70, the highest default speed in this class.
    /// </summary>
    [DataName("WipeTowerPrintSpeed")]
    [DataNameOver("WipeTowerPrintSpeedOver")]
    [Default( 70 )]
    [MinValue( 10 )]
    [MaxValue( 500 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> WipeTowerPrintSpeed { get; protected set; }

    /// <summary>
    /// The X and Y positions default to 20.0 and 30.0, each bounded 0.0 to 100000.0.
    /// </summary>
    [DataName("WipeTowerPosX")]
    [DataNameOver("WipeTowerPosXOver")]
    [Default( 20.0 )]
    [MinValue( 0.0 )]
    [MaxValue( 100000.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> WipeTowerPosX { get; protected set; }

    [DataName("WipeTowerPosY")]
    [DataNameOver("WipeTowerPosYOver")]
    [Default( 30.0 )]
    [MinValue( 0.0 )]
    [MaxValue( 100000.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> WipeTowerPosY { get; protected set; }

    /// <summary>
    /// Width and length both default to 10.0, with a minimum of 1.0.
    /// </summary>
    [DataName("WipeTowerWidth")]
    [DataNameOver("WipeTowerWidthOver")]
    [Default( 10.0 )]
    [MinValue( 1.0 )]
    [MaxValue( 100000.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> WipeTowerWidth { get; protected set; }

    [DataName("WipeTowerLength")]
    [DataNameOver("WipeTowerLengthOver")]
    [Default( 10.0 )]
    [MinValue( 1.0 )]
    [MaxValue( 100000.0 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<double> WipeTowerLength { get; protected set; }

    /// <summary>
    /// Loop count from 1 to 100 with default 4. The brim loop count below requires at least 5 and
    /// defaults to 24.
    /// </summary>
    [DataName("WipeTowerLoopsCount")]
    [DataNameOver("WipeTowerLoopsCountOver")]
    [Default( 4 )]
    [MinValue( 1 )]
    [MaxValue( 100 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> WipeTowerLoopsCount { get; protected set; }

    [DataName("WipeTowerBrimLoopsCount")]
    [DataNameOver("WipeTowerBrimLoopsCountOver")]
    [Default( 24 )]
    [MinValue( 5 )]
    [MaxValue( 100 )]
    [Edition( Edition.Universal )]
    [JsonProperty]
    public ValueMaxMin<int> WipeTowerBrimLoopsCount { get; protected set; }

    /// <summary>
    /// Backing store for EditionPackage. It is protected, so a subclass that assigns it directly
    /// bypasses the equality check and the change notification in the setter.
    /// </summary>
    protected EditionPackage _editionPackage;
}
