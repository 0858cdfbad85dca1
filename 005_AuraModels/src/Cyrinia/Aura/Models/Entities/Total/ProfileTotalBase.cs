/*
 * Resolves a flat set of print-profile settings into properties that outside code can read but not
 * set, and lets derived types build variants of that set. The Profile constructor takes, for each
 * setting, the override value when it is non-null and the base value otherwise. The two copy
 * constructors first assign every property from an already resolved instance and only then lay a
 * MaskPart or a LayupRule over a subset of perimeter and infill fields. That order matters,
 * because the overlay values must be the ones that remain. GetTrueAngles turns the slash-separated
 * solid fiber infill angle string into whole-number angles through the shared static parser
 * CheckAngles.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Cyrinia.Aura.Models.Entities.Project;
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Models.Entities.Total;

/// <summary>
/// Every property is virtual with a protected setter, and every constructor is protected, so values
/// are assigned only inside this class or a derived class. The three populating constructors differ
/// only in where values come from and which ones are overlaid afterwards.
/// </summary>
public class ProfileTotalBase
{
    /// <summary>
    /// Brim values are never touched by the mask or layup overlays, so a derived instance always
    /// carries the source's brim settings.
    /// </summary>
    public virtual bool GenerateBrim { get; protected set; }
    public virtual bool GenerateBrimInHoles { get; protected set; }
    public virtual double BrimEWCoeff { get; protected set; }
    public virtual double BrimExtrusionMultP { get; protected set; }
    public virtual int BrimLoops { get; protected set; }
    public virtual double BrimDistanceToPart { get; protected set; }
    /// <summary>
    /// Fiber cellular infill width, percent, speed and segment values are never overlaid by a mask
    /// or layup rule. Only the type-specific density and angle fields further down are.
    /// </summary>
    public virtual double InfillFCellularEW { get; protected set; }
    public virtual double InfillFCellularExtrusionFPercent { get; protected set; }
    public virtual double InfillFCellularSpeedCoeff { get; protected set; }
    public virtual double InfillFCellularMinSegmentLength { get; protected set; }
    /// <summary>
    /// Computed on every read as the stored value times 1000, cast to int. The cast truncates
    /// toward zero rather than rounding: 1.2345 gives 1234.5 and then 1234, and -0.0015 gives -1.5
    /// and then -1. Because it reads through the virtual getter, a derived class that overrides the
    /// stored property changes this result too.
    /// </summary>
    public virtual int InfillFCellularMinSegmentLengthUM => (int)(InfillFCellularMinSegmentLength * 1000);
    public virtual double InfillFCellularExtendIntoPerimeters { get; protected set; }
    /// <summary>
    /// Uses the same times-1000 truncation as the value above, applied to the extension distance; a
    /// stored 0.0499 yields 49.9 and then 49.
    /// </summary>
    public virtual int InfillFCellularExtendIntoPerimetersUM => (int)(InfillFCellularExtendIntoPerimeters * 1000);
    public virtual double InfillPCellularExtrusionMultP { get; protected set; }
    public virtual double InfillPCellularEWCoeff { get; protected set; }
    /// <summary>
    /// This value is replaced as a group, together with the fill density, angle and angle step
    /// below, whenever a mask or layup rule has fiber infill switched off. The cellular speed,
    /// multiplier and width coefficient are not part of that group.
    /// </summary>
    public virtual InfillType InfillPCellularFillType { get; protected set; }
    public virtual int InfillPCellularFillDensity { get; protected set; }
    public virtual double InfillPCellularFillAngle { get; protected set; }
    public virtual double InfillPCellularFillAngleStep { get; protected set; }
    public virtual int InfillPCellularSpeed { get; protected set; }
    public virtual double Inset0ExtrusionMultP { get; protected set; }
    public virtual double Inset0EWCoeff { get; protected set; }
    /// <summary>
    /// The layup constructor always replaces this count with the rule's value, and a FULL_MASK mask
    /// replaces it as well. An INTERNAL_MASK mask leaves it as copied.
    /// </summary>
    public virtual int Inset0Count { get; protected set; }
    public virtual int Inset0Speed { get; protected set; }
    public virtual double OuterContourExpansion { get; protected set; }
    public virtual double HolesExpansion { get; protected set; }
    public virtual double FLExtrusionMultP { get; protected set; }
    public virtual double FLEWCoeff { get; protected set; }
    public virtual double FLThickness { get; protected set; }
    /// <summary>
    /// Times 1000, truncated toward zero; a stored 0.25 gives 250.
    /// </summary>
    public virtual int FLThicknessUM => (int)(FLThickness * 1000);
    public virtual int FLSpeed { get; protected set; }
    public virtual double FiberFLExtrusionMultP { get; protected set; }
    public virtual double FiberFLEWCoeff { get; protected set; }
    public virtual double FiberFLThickness { get; protected set; }
    /// <summary>
    /// Uses the same conversion as FLThicknessUM but reads FiberFLThickness. The two are
    /// independent, and neither reads the other.
    /// </summary>
    public virtual int FiberFLThicknessUM => (int)(FiberFLThickness * 1000);
    public virtual double FiberFLSpeedCoeff { get; protected set; }
    public virtual bool GenerateSupportTopInterface { get; protected set; }
    public virtual bool GenerateSupportBottomInterface { get; protected set; }
    public virtual int SupportTopInterfaceLayerCount { get; protected set; }
    public virtual int SupportBottomInterfaceLayerCount { get; protected set; }
    /// <summary>
    /// The Profile members read in the first constructor use this same spelling, so renaming the
    /// property means renaming those references too.
    /// </summary>
    public virtual double SupportInterfaceExtrusionMultrP { get; protected set; }
    public virtual int SupportInterfaceShellLoopsCount { get; protected set; }
    public virtual double SupportInterfaceEWCoeff { get; protected set; }
    public virtual int SupportInterfaceFillDensity { get; protected set; }
    public virtual int SupportInterfaceSpeed { get; protected set; }
    public virtual InterfaceSupportInfillType SupportInterfaceFillType { get; protected set; }
    /// <summary>
    /// The height resolves independently of the four ratios below, so an override of the height
    /// does not rescale them.
    /// </summary>
    public virtual double MacroLayerHeight { get; protected set; }
    /// <summary>
    /// Integer form of MacroLayerHeight, times 1000 and truncated toward zero.
    /// </summary>
    public virtual int MacroLayerHeightUM => (int)(MacroLayerHeight * 1000);
    /// <summary>
    /// The four ratio settings are plain ints taken from the source. No code here relates them to
    /// MacroLayerHeight or checks their range.
    /// </summary>
    public virtual int Inset0RatioToMacro { get; protected set; }
    public virtual int InsetXPRatioToMacro { get; protected set; }
    public virtual int InfillRatioToMacro { get; protected set; }
    public virtual int SupportThickRatioToMacro { get; protected set; }
    public virtual bool DoZHop { get; protected set; }
    public virtual bool DoAvoidCrossingPerimeters { get; protected set; }
    public virtual double AvoidCrossingInnerOffsetCoeff { get; protected set; }
    public virtual double AvoidCrossingOuterOffsetCoeff { get; protected set; }
    public virtual bool DoRetractOnlyWhenCrossingPerimeters { get; protected set; }
    public virtual bool DoRetractOnLayerChange { get; protected set; }
    public virtual bool DoCoastAtEnd { get; protected set; }
    public virtual bool DoWipeNozzle { get; protected set; }
    public virtual double InfillExtensionIntoPerimeters { get; protected set; }
    /// <summary>
    /// The name differs from the stored property it uses: it reads InfillExtensionIntoPerimeters,
    /// times 1000, truncated toward zero.
    /// </summary>
    public virtual int InfillExtendIntoPerimeterUM => (int)(InfillExtensionIntoPerimeters * 1000);
    public virtual int MinLayerTimeForSlowing { get; protected set; }
    public virtual double TrimGapRatio { get; protected set; }
    /// <summary>
    /// StartGCode and EndGCode are passed through as whole strings. An override replaces the base
    /// text entirely rather than being joined to it.
    /// </summary>
    public virtual string StartGCode { get; protected set; }
    public virtual string EndGCode { get; protected set; }
    public virtual bool GenerateOverhangInsets { get; protected set; }
    public virtual double OverhangInsetPFlowMultiplier { get; protected set; }
    public virtual int OverhangInsetPSpeed { get; protected set; }
    public virtual int OverhangInfillTemperatureShift { get; protected set; }
    public virtual bool GenerateOverhangInfill { get; protected set; }
    public virtual double OverhangInfillPExtrusionMult { get; protected set; }
    public virtual int OverhangInfillPSpeed { get; protected set; }
    public virtual int OverhangInfillPFanSpeed { get; protected set; }
    public virtual bool OverhangInfillPOverrideFanSpeed { get; protected set; }
    public virtual double InsetXPExtrusionMultP { get; protected set; }
    public virtual double InsetXPEWCoeff { get; protected set; }
    /// <summary>
    /// Taken from a mask or layup rule only when that source has fiber perimeters off; otherwise it
    /// keeps the copied value.
    /// </summary>
    public virtual int InsetXPCount { get; protected set; }
    public virtual int InsetXPSpeed { get; protected set; }
    public virtual bool FiberDoZHopAfterCut { get; protected set; }
    public virtual FiberPrintOrder FiberPrintOrder { get; protected set; }
    /// <summary>
    /// These nine fiber speed limits form start, normal and finish groups, and each resolves on its
    /// own. Nothing here checks that a minimum stays below its maximum.
    /// </summary>
    public virtual int FiberStartMaxSpeed { get; protected set; }
    public virtual int FiberStartMinSpeed { get; protected set; }
    public virtual int FiberStartMinLimitSpeed { get; protected set; }
    public virtual int FiberNormalMaxSpeed { get; protected set; }
    public virtual int FiberNormalMinSpeed { get; protected set; }
    public virtual int FiberNormalMinLimitSpeed { get; protected set; }
    public virtual int FiberFinishMaxSpeed { get; protected set; }
    public virtual int FiberFinishMinSpeed { get; protected set; }
    public virtual int FiberFinishMinLimitSpeed { get; protected set; }
    public virtual bool OverrideCorrectionSegmentSpeed { get; protected set; }
    public virtual double CorrectionMoveSpeed { get; protected set; }
    public virtual double CorrectionMoveFiberFeedrate { get; protected set; }
    public virtual double FiberMinRadius { get; protected set; }
    public virtual double FiberMaxArcSegmentLength { get; protected set; }
    public virtual double FiberStartLength { get; protected set; }
    public virtual double FiberSlowLength { get; protected set; }
    public virtual double FiberTensionLength { get; protected set; }
    public virtual double FiberTensionFeedrate { get; protected set; }
    public virtual double FiberTensionReleaseFraction { get; protected set; }
    public virtual double FiberAfterCutExtrusionMultP { get; protected set; }
    public virtual bool GenerateFiberInfill { get; protected set; }
    /// <summary>
    /// Selects which density and angle group a mask or layup rule writes. The layup path handles
    /// SOLID, CELLULAR_RHOMBIC, CELLULAR_ISOGRID and CELLULAR_ANISOGRID. SetInternalMask also
    /// handles CELLULAR_TETRAGRID and throws for any other value.
    /// </summary>
    public virtual FiberInfillType InfillFType { get; protected set; }
    public virtual int InfillFRhombicFillDensity { get; protected set; }
    public virtual int InfillFRhombicFirstRibAngle { get; protected set; }
    public virtual int InfillFRhombicSecondRibAngle { get; protected set; }
    public virtual int InfillFAnisogridFillDensity { get; protected set; }
    public virtual int InfillFAnisogridFillAngle { get; protected set; }
    public virtual int InfillFAnisogridRibsAngle { get; protected set; }
    public virtual int InfillFIsogridFillDensity { get; protected set; }
    public virtual int InfillFIsogridFillAngle { get; protected set; }
    /// <summary>
    /// Holds the slash-separated angle list read by GetTrueAngles. It is stored as given and parsed
    /// only when GetTrueAngles is called, so a bad entry shows up there, not at construction.
    /// </summary>
    public virtual string InfillFSolidAngleList { get; protected set; }
    public virtual AnisogridRibPlacement InfillFAnisogridRibPlacement { get; protected set; }
    public virtual int InfillFTetragridFillDensity { get; protected set; }
    public virtual int InfillFTetragridFillAngle { get; protected set; }
    public virtual int InfillFTetragridRibsAngle { get; protected set; }
    public virtual int InfillFTetragridSideAngle { get; protected set; }
    /// <summary>
    /// This flag and GenerateFiberInfill decide which branch a layup rule or mask takes. A layup
    /// rule replaces both outright, while SetInternalMask can only switch them from false to true.
    /// </summary>
    public virtual bool GenerateFiberPerimeters { get; protected set; }
    /// <summary>
    /// These four counts are taken from a mask or layup rule only when that source enables fiber
    /// perimeters.
    /// </summary>
    public virtual int InsetFOuterCount { get; protected set; }
    public virtual int InsetFInnerCount { get; protected set; }
    public virtual int InsetXPOuterWithFiberCount { get; protected set; }
    public virtual int InsetXPInnerWithFiberCount { get; protected set; }
    public virtual double InsetXFEW { get; protected set; }
    public virtual double InsetXFExtrusionFPercent { get; protected set; }
    public virtual double InsetXFSpeedCoeff { get; protected set; }
    public virtual double MinimumPerimeterLength { get; protected set; }
    public virtual bool GenerateSkirt { get; protected set; }
    public virtual double SkirtExtrusionMultP { get; protected set; }
    public virtual double SkirtDistance { get; protected set; }
    /// <summary>
    /// Times 1000 from SkirtDistance, truncated toward zero.
    /// </summary>
    public virtual int SkirtDistanceUM => (int)(SkirtDistance * 1000);
    public virtual int SkirtLoops { get; protected set; }
    public virtual double InfillFSolidEW { get; protected set; }
    public virtual double InfillFSolidExtrusionFPercent { get; protected set; }
    public virtual double InfillFSolidSpeedCoeff { get; protected set; }
    public virtual double InfillFSolidMinSegmentLength { get; protected set; }
    /// <summary>
    /// Times-1000 truncated form of the solid fiber infill minimum segment length; a stored 0.5
    /// gives 500.
    /// </summary>
    public virtual int InfillFSolidMinSegmentLengthUM => (int)(InfillFSolidMinSegmentLength * 1000);
    public virtual double InfillFSolidExtendIntoPerimeters { get; protected set; }
    /// <summary>
    /// Applies the same times-1000 truncation to the solid fiber infill extension distance.
    /// </summary>
    public virtual int InfillFSolidExtendIntoPerimetersUM => (int)(InfillFSolidExtendIntoPerimeters * 1000);
    public virtual double InfillPSolidExtrusionMultP { get; protected set; }
    public virtual double InfillPSolidEWCoeff { get; protected set; }
    /// <summary>
    /// Replaced only by a FULL_MASK mask. Layup rules and INTERNAL_MASK masks leave it as copied.
    /// </summary>
    public virtual int InfillSBottomTopLayerCount { get; protected set; }
    public virtual double InfillPSolidFillAngle { get; protected set; }
    public virtual double InfillPSolidFillAngleStep { get; protected set; }
    public virtual bool InfillPSolidDoThinLayersOnTop { get; protected set; }
    public virtual int InfillPSolidSpeed { get; protected set; }
    public virtual bool GenerateSupport { get; protected set; }
    public virtual double SupportExtrusionMultP { get; protected set; }
    public virtual double SupportEWCoeff { get; protected set; }
    public virtual SupportInfillType SupportFillType { get; protected set; }
    public virtual int SupportFillDensity { get; protected set; }
    public virtual int SupportFillAngle { get; protected set; }
    public virtual int SupportShellLoopsCount { get; protected set; }
    public virtual int SupportSpeed { get; protected set; }
    public virtual bool SupportDoAirgaps { get; protected set; }
    public virtual int SupportAirGapTop { get; protected set; }
    public virtual int SupportAirGapBottom { get; protected set; }
    public virtual double SupportXYDistance { get; protected set; }
    public virtual double SupportExpansion { get; protected set; }
    public virtual double SelfSupportDistanceCoeff { get; protected set; }
    public virtual bool GenerateInternalSupport { get; protected set; }
    public virtual bool GenerateWipeTower { get; protected set; }
    public virtual double WipeTowerPosX { get; protected set; }
    public virtual double WipeTowerPosY { get; protected set; }
    public virtual double WipeTowerWidth { get; protected set; }
    public virtual double WipeTowerLength { get; protected set; }
    public virtual int WipeTowerLoopsCount { get; protected set; }
    public virtual int WipeTowerBrimLoopsCount { get; protected set; }
    public virtual bool EnableArcFitting { get; protected set; }
    public virtual bool IsSpiralVase { get; protected set; }
    public virtual int InsetXFCalcOrder { get; protected set; }
    /// <summary>
    /// Stored like the other settings. Nothing in this class reads it or ties it to
    /// GenerateFiberPerimeters.
    /// </summary>
    public virtual bool MustGenerateFiberPerimeters { get; protected set; }

    // Retorna os ângulos como ints, ou angulo 0 se a lista não puder ser lida
    public virtual List<int> GetTrueAngles()
    {
        (bool success, List<int> angleValues) = CheckAngles(InfillFSolidAngleList);

        // The parser reports failure for the whole string if any single segment cannot be read. In
        // that case no partly parsed list reaches this method.
        if (!success)
        {
            // The fallback is a one-element list holding 0. For example, "0 / 90" fails because
            // the parse style allows no spaces, so it yields {0} rather than {0, 90}.
            return new List<int>() { 0 };
        }

        // On success this is the parser's list in input order, with duplicates kept; each call
        // builds a new list. A null or empty InfillFSolidAngleList gives an empty list here, not
        // the {0} fallback, so callers can receive zero angles.
        return angleValues;
    }

    /// <summary>
    /// Splits the string on '/' and parses each segment with the invariant culture, trying int
    /// first and then double rounded to the nearest int. It returns (true, list) when every segment
    /// parses and (false, null) at the first failure. Because it is static and protected, derived
    /// classes can validate an angle string the same way without an instance.
    /// </summary>
    protected static (bool, List<int>) CheckAngles(string angleStr)
    {
        // Only a leading sign and a decimal point are accepted: no surrounding whitespace,
        // thousands separators or exponent. So "-45" and "22.5" parse, but " 90", "1,000" and
        // "1e2" fail and make the whole string invalid.
        NumberStyles style = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint;
        // The invariant culture fixes '.' as the decimal separator whatever the machine's locale,
        // so "22,5" is rejected everywhere.
        CultureInfo culture = CultureInfo.InvariantCulture;

        // Created before the empty check so that the empty-input case can return it as an empty
        // list.
        List<int> angleValues = new();

        // Null, or a string with no characters, counts as success with an empty list. A
        // whitespace-only string is not empty here; it falls through to the split, where it fails
        // to parse.
        if (angleStr == null || !angleStr.Any())
        {
            return (true, angleValues);
        }

        // The split keeps empty entries, so "0//90" or a trailing slash as in "0/90/" produces an
        // empty segment. That segment fails to parse and rejects the whole string.
        string[] angleSplit = angleStr.Split('/');

        string angle;
        int angleInt;
        // Segments are processed left to right and added in that order. There is no range check,
        // so 450 or -90 are returned as given.
        for (int i = 0; i < angleSplit.Length; i++)
        {
            // The int attempt comes first, so whole numbers skip floating-point parsing. With
            // AllowDecimalPoint it also accepts a zero fraction, reading "45.0" as 45. "45.5"
            // fails as an int and goes to the double attempt, where Math.Round's default to-even
            // midpoint rule gives 46; "22.5" gives 22.
            angle = angleSplit[i];

            // Primeiro, tenta todos como Int
            if (int.TryParse(angle, style, culture, out angleInt))
            {
                // Se for sucesso, adiciona e vai para o próximo
                angleValues.Add(angleInt);
            }
            // Se falhar, tenta como double
            else if (double.TryParse(angle, style, culture, out double angleDouble))
            {
                // Se for sucesso, arredonda e adiciona e vai para o próximo
                angleValues.Add((int)Math.Round(angleDouble));
            }
            // Se falhar
            else
            {
                // Returning null instead of the values parsed so far means a caller never sees a
                // partial list; GetTrueAngles checks the flag before using the list.
                return (false, null);
            }
        }

        // Reached only when every segment parsed, so the list length equals the number of
        // segments: "0/45/-45/90" gives four entries.
        return (true, angleValues);
    }

    /// <summary>
    /// Leaves every stored property at its default: false, 0, null for strings, and the zero value
    /// of each enum, which need not be a named member.
    /// </summary>
    protected ProfileTotalBase()
    {
    }

    /// <summary>
    /// Resolves each setting from a Profile: the matching Over value when it has one, else the base
    /// value. For example, BrimLoopsOver null with BrimLoops 3 gives 3, and BrimLoopsOver 5 gives 5
    /// whatever BrimLoops is. A null profile throws NullReferenceException at the first assignment.
    /// No assignment reads another property, so their order here carries no meaning.
    /// </summary>
    protected ProfileTotalBase(Profile profile)
    {
        // The fallback is chosen per setting, so one profile can mix override and base values
        // freely. A false or 0 override still wins, because only null falls back.
        GenerateBrim = profile.GenerateBrimOver ?? profile.GenerateBrim;
        GenerateBrimInHoles = profile.GenerateBrimInHolesOver ?? profile.GenerateBrimInHoles;
        BrimEWCoeff = profile.BrimEWCoeffOver ?? profile.BrimEWCoeff;
        BrimExtrusionMultP = profile.BrimExtrusionMultPOver ?? profile.BrimExtrusionMultP;
        BrimLoops = profile.BrimLoopsOver ?? profile.BrimLoops;
        BrimDistanceToPart = profile.BrimDistanceToPartOver ?? profile.BrimDistanceToPart;
        InfillFCellularEW = profile.InfillFCellularEWOver ?? profile.InfillFCellularEW;
        InfillFCellularExtrusionFPercent = profile.InfillFCellularExtrusionFPercentOver ?? profile.InfillFCellularExtrusionFPercent;
        InfillFCellularSpeedCoeff = profile.InfillFCellularSpeedCoeffOver ?? profile.InfillFCellularSpeedCoeff;
        InfillFCellularMinSegmentLength = profile.InfillFCellularMinSegmentLengthOver ?? profile.InfillFCellularMinSegmentLength;
        InfillFCellularExtendIntoPerimeters = profile.InfillFCellularExtendIntoPerimetersOver ?? profile.InfillFCellularExtendIntoPerimeters;
        InfillPCellularExtrusionMultP = profile.InfillPCellularExtrusionMultPOver ?? profile.InfillPCellularExtrusionMultP;
        InfillPCellularEWCoeff = profile.InfillPCellularEWCoeffOver ?? profile.InfillPCellularEWCoeff;
        InfillPCellularFillType = profile.InfillPCellularFillTypeOver ?? profile.InfillPCellularFillType;
        InfillPCellularFillDensity = profile.InfillPCellularFillDensityOver ?? profile.InfillPCellularFillDensity;
        InfillPCellularFillAngle = profile.InfillPCellularFillAngleOver ?? profile.InfillPCellularFillAngle;
        InfillPCellularFillAngleStep = profile.InfillPCellularFillAngleStepOver ?? profile.InfillPCellularFillAngleStep;
        InfillPCellularSpeed = profile.InfillPCellularSpeedOver ?? profile.InfillPCellularSpeed;
        Inset0ExtrusionMultP = profile.Inset0ExtrusionMultPOver ?? profile.Inset0ExtrusionMultP;
        Inset0EWCoeff = profile.Inset0EWCoeffOver ?? profile.Inset0EWCoeff;
        Inset0Count = profile.Inset0CountOver ?? profile.Inset0Count;
        Inset0Speed = profile.Inset0SpeedOver ?? profile.Inset0Speed;
        OuterContourExpansion = profile.OuterContourExpansionOver ?? profile.OuterContourExpansion;
        HolesExpansion = profile.HolesExpansionOver ?? profile.HolesExpansion;
        FLExtrusionMultP = profile.FLExtrusionMultPOver ?? profile.FLExtrusionMultP;
        FLEWCoeff = profile.FLEWCoeffOver ?? profile.FLEWCoeff;
        FLThickness = profile.FLThicknessOver ?? profile.FLThickness;
        FLSpeed = profile.FLSpeedOver ?? profile.FLSpeed;
        FiberFLExtrusionMultP = profile.FiberFLExtrusionMultPOver ?? profile.FiberFLExtrusionMultP;
        FiberFLEWCoeff = profile.FiberFLEWCoeffOver ?? profile.FiberFLEWCoeff;
        FiberFLThickness = profile.FiberFLThicknessOver ?? profile.FiberFLThickness;
        FiberFLSpeedCoeff = profile.FiberFLSpeedCoeffOver ?? profile.FiberFLSpeedCoeff;
        GenerateSupportTopInterface = profile.GenerateSupportTopInterfaceOver ?? profile.GenerateSupportTopInterface;
        GenerateSupportBottomInterface = profile.GenerateSupportBottomInterfaceOver ?? profile.GenerateSupportBottomInterface;
        SupportTopInterfaceLayerCount = profile.SupportTopInterfaceLayerCountOver ?? profile.SupportTopInterfaceLayerCount;
        SupportBottomInterfaceLayerCount = profile.SupportBottomInterfaceLayerCountOver ?? profile.SupportBottomInterfaceLayerCount;
        SupportInterfaceExtrusionMultrP = profile.SupportInterfaceExtrusionMultrPOver ?? profile.SupportInterfaceExtrusionMultrP;
        SupportInterfaceShellLoopsCount = profile.SupportInterfaceShellLoopsCountOver ?? profile.SupportInterfaceShellLoopsCount;
        SupportInterfaceEWCoeff = profile.SupportInterfaceEWCoeffOver ?? profile.SupportInterfaceEWCoeff;
        SupportInterfaceFillDensity = profile.SupportInterfaceFillDensityOver ?? profile.SupportInterfaceFillDensity;
        SupportInterfaceSpeed = profile.SupportInterfaceSpeedOver ?? profile.SupportInterfaceSpeed;
        SupportInterfaceFillType = profile.SupportInterfaceFillTypeOver ?? profile.SupportInterfaceFillType;
        // MacroLayerHeightUM follows whichever height wins here, since it is computed from this
        // property on each read.
        MacroLayerHeight = profile.MacroLayerHeightOver ?? profile.MacroLayerHeight;
        Inset0RatioToMacro = profile.Inset0RatioToMacroOver ?? profile.Inset0RatioToMacro;
        InsetXPRatioToMacro = profile.InsetXPRatioToMacroOver ?? profile.InsetXPRatioToMacro;
        InfillRatioToMacro = profile.InfillRatioToMacroOver ?? profile.InfillRatioToMacro;
        SupportThickRatioToMacro = profile.SupportThickRatioToMacroOver ?? profile.SupportThickRatioToMacro;
        DoZHop = profile.DoZHopOver ?? profile.DoZHop;
        DoAvoidCrossingPerimeters = profile.DoAvoidCrossingPerimetersOver ?? profile.DoAvoidCrossingPerimeters;
        AvoidCrossingInnerOffsetCoeff = profile.AvoidCrossingInnerOffsetCoeffOver ?? profile.AvoidCrossingInnerOffsetCoeff;
        AvoidCrossingOuterOffsetCoeff = profile.AvoidCrossingOuterOffsetCoeffOver ?? profile.AvoidCrossingOuterOffsetCoeff;
        DoRetractOnlyWhenCrossingPerimeters = profile.DoRetractOnlyWhenCrossingPerimetersOver ?? profile.DoRetractOnlyWhenCrossingPerimeters;
        DoRetractOnLayerChange = profile.DoRetractOnLayerChangeOver ?? profile.DoRetractOnLayerChange;
        DoCoastAtEnd = profile.DoCoastAtEndOver ?? profile.DoCoastAtEnd;
        DoWipeNozzle = profile.DoWipeNozzleOver ?? profile.DoWipeNozzle;
        InfillExtensionIntoPerimeters = profile.InfillExtensionIntoPerimetersOver ?? profile.InfillExtensionIntoPerimeters;
        MinLayerTimeForSlowing = profile.MinLayerTimeForSlowingOver ?? profile.MinLayerTimeForSlowing;
        TrimGapRatio = profile.TrimGapRatioOver ?? profile.TrimGapRatio;
        // For the G-code strings the fallback also triggers only on null, so any non-null override
        // text replaces the base text.
        StartGCode = profile.StartGCodeOver ?? profile.StartGCode;
        EndGCode = profile.EndGCodeOver ?? profile.EndGCode;
        GenerateOverhangInsets = profile.GenerateOverhangInsetsOver ?? profile.GenerateOverhangInsets;
        OverhangInsetPFlowMultiplier = profile.OverhangInsetPFlowMultiplierOver ?? profile.OverhangInsetPFlowMultiplier;
        OverhangInsetPSpeed = profile.OverhangInsetPSpeedOver ?? profile.OverhangInsetPSpeed;
        OverhangInfillTemperatureShift = profile.OverhangInfillTemperatureShiftOver ?? profile.OverhangInfillTemperatureShift;
        GenerateOverhangInfill = profile.GenerateOverhangInfillOver ?? profile.GenerateOverhangInfill;
        OverhangInfillPExtrusionMult = profile.OverhangInfillPExtrusionMultOver ?? profile.OverhangInfillPExtrusionMult;
        OverhangInfillPSpeed = profile.OverhangInfillPSpeedOver ?? profile.OverhangInfillPSpeed;
        OverhangInfillPFanSpeed = profile.OverhangInfillPFanSpeedOver ?? profile.OverhangInfillPFanSpeed;
        OverhangInfillPOverrideFanSpeed = profile.OverhangInfillPOverrideFanSpeedOver ?? profile.OverhangInfillPOverrideFanSpeed;
        InsetXPExtrusionMultP = profile.InsetXPExtrusionMultPOver ?? profile.InsetXPExtrusionMultP;
        InsetXPEWCoeff = profile.InsetXPEWCoeffOver ?? profile.InsetXPEWCoeff;
        InsetXPCount = profile.InsetXPCountOver ?? profile.InsetXPCount;
        InsetXPSpeed = profile.InsetXPSpeedOver ?? profile.InsetXPSpeed;
        FiberDoZHopAfterCut = profile.FiberDoZHopAfterCutOver ?? profile.FiberDoZHopAfterCut;
        FiberPrintOrder = profile.FiberPrintOrderOver ?? profile.FiberPrintOrder;
        FiberStartMaxSpeed = profile.FiberStartMaxSpeedOver ?? profile.FiberStartMaxSpeed;
        FiberStartMinSpeed = profile.FiberStartMinSpeedOver ?? profile.FiberStartMinSpeed;
        FiberStartMinLimitSpeed = profile.FiberStartMinLimitSpeedOver ?? profile.FiberStartMinLimitSpeed;
        FiberNormalMaxSpeed = profile.FiberNormalMaxSpeedOver ?? profile.FiberNormalMaxSpeed;
        FiberNormalMinSpeed = profile.FiberNormalMinSpeedOver ?? profile.FiberNormalMinSpeed;
        FiberNormalMinLimitSpeed = profile.FiberNormalMinLimitSpeedOver ?? profile.FiberNormalMinLimitSpeed;
        FiberFinishMaxSpeed = profile.FiberFinishMaxSpeedOver ?? profile.FiberFinishMaxSpeed;
        FiberFinishMinSpeed = profile.FiberFinishMinSpeedOver ?? profile.FiberFinishMinSpeed;
        FiberFinishMinLimitSpeed = profile.FiberFinishMinLimitSpeedOver ?? profile.FiberFinishMinLimitSpeed;
        OverrideCorrectionSegmentSpeed = profile.OverrideCorrectionSegmentSpeedOver ?? profile.OverrideCorrectionSegmentSpeed;
        CorrectionMoveSpeed = profile.CorrectionMoveSpeedOver ?? profile.CorrectionMoveSpeed;
        CorrectionMoveFiberFeedrate = profile.CorrectionMoveFiberFeedrateOver ?? profile.CorrectionMoveFiberFeedrate;
        FiberMinRadius = profile.FiberMinRadiusOver ?? profile.FiberMinRadius;
        FiberMaxArcSegmentLength = profile.FiberMaxArcSegmentLengthOver ?? profile.FiberMaxArcSegmentLength;
        FiberStartLength = profile.FiberStartLengthOver ?? profile.FiberStartLength;
        FiberSlowLength = profile.FiberSlowLengthOver ?? profile.FiberSlowLength;
        FiberTensionLength = profile.FiberTensionLengthOver ?? profile.FiberTensionLength;
        FiberTensionFeedrate = profile.FiberTensionFeedrateOver ?? profile.FiberTensionFeedrate;
        FiberTensionReleaseFraction = profile.FiberTensionReleaseFractionOver ?? profile.FiberTensionReleaseFraction;
        FiberAfterCutExtrusionMultP = profile.FiberAfterCutExtrusionMultPOver ?? profile.FiberAfterCutExtrusionMultP;
        GenerateFiberInfill = profile.GenerateFiberInfillOver ?? profile.GenerateFiberInfill;
        InfillFType = profile.InfillFTypeOver ?? profile.InfillFType;
        InfillFRhombicFillDensity = profile.InfillFRhombicFillDensityOver ?? profile.InfillFRhombicFillDensity;
        InfillFRhombicFirstRibAngle = profile.InfillFRhombicFirstRibAngleOver ?? profile.InfillFRhombicFirstRibAngle;
        InfillFRhombicSecondRibAngle = profile.InfillFRhombicSecondRibAngleOver ?? profile.InfillFRhombicSecondRibAngle;
        InfillFAnisogridFillDensity = profile.InfillFAnisogridFillDensityOver ?? profile.InfillFAnisogridFillDensity;
        InfillFAnisogridFillAngle = profile.InfillFAnisogridFillAngleOver ?? profile.InfillFAnisogridFillAngle;
        InfillFAnisogridRibsAngle = profile.InfillFAnisogridRibsAngleOver ?? profile.InfillFAnisogridRibsAngle;
        InfillFIsogridFillDensity = profile.InfillFIsogridFillDensityOver ?? profile.InfillFIsogridFillDensity;
        InfillFIsogridFillAngle = profile.InfillFIsogridFillAngleOver ?? profile.InfillFIsogridFillAngle;
        // The angle list is chosen as a whole string, not merged segment by segment, and it is not
        // validated here.
        InfillFSolidAngleList = profile.InfillFSolidAngleListOver ?? profile.InfillFSolidAngleList;
        InfillFAnisogridRibPlacement = profile.InfillFAnisogridRibPlacementOver ?? profile.InfillFAnisogridRibPlacement;
        InfillFTetragridFillDensity = profile.InfillFTetragridFillDensityOver ?? profile.InfillFTetragridFillDensity;
        InfillFTetragridFillAngle = profile.InfillFTetragridFillAngleOver ?? profile.InfillFTetragridFillAngle;
        InfillFTetragridRibsAngle = profile.InfillFTetragridRibsAngleOver ?? profile.InfillFTetragridRibsAngle;
        InfillFTetragridSideAngle = profile.InfillFTetragridSideAngleOver ?? profile.InfillFTetragridSideAngle;
        GenerateFiberPerimeters = profile.GenerateFiberPerimetersOver ?? profile.GenerateFiberPerimeters;
        InsetFOuterCount = profile.InsetFOuterCountOver ?? profile.InsetFOuterCount;
        InsetFInnerCount = profile.InsetFInnerCountOver ?? profile.InsetFInnerCount;
        InsetXPOuterWithFiberCount = profile.InsetXPOuterWithFiberCountOver ?? profile.InsetXPOuterWithFiberCount;
        InsetXPInnerWithFiberCount = profile.InsetXPInnerWithFiberCountOver ?? profile.InsetXPInnerWithFiberCount;
        InsetXFEW = profile.InsetXFEWOver ?? profile.InsetXFEW;
        InsetXFExtrusionFPercent = profile.InsetXFExtrusionFPercentOver ?? profile.InsetXFExtrusionFPercent;
        InsetXFSpeedCoeff = profile.InsetXFSpeedCoeffOver ?? profile.InsetXFSpeedCoeff;
        MinimumPerimeterLength = profile.MinimumPerimeterLengthOver ?? profile.MinimumPerimeterLength;
        GenerateSkirt = profile.GenerateSkirtOver ?? profile.GenerateSkirt;
        SkirtExtrusionMultP = profile.SkirtExtrusionMultPOver ?? profile.SkirtExtrusionMultP;
        SkirtDistance = profile.SkirtDistanceOver ?? profile.SkirtDistance;
        SkirtLoops = profile.SkirtLoopsOver ?? profile.SkirtLoops;
        InfillFSolidEW = profile.InfillFSolidEWOver ?? profile.InfillFSolidEW;
        InfillFSolidExtrusionFPercent = profile.InfillFSolidExtrusionFPercentOver ?? profile.InfillFSolidExtrusionFPercent;
        InfillFSolidSpeedCoeff = profile.InfillFSolidSpeedCoeffOver ?? profile.InfillFSolidSpeedCoeff;
        InfillFSolidMinSegmentLength = profile.InfillFSolidMinSegmentLengthOver ?? profile.InfillFSolidMinSegmentLength;
        InfillFSolidExtendIntoPerimeters = profile.InfillFSolidExtendIntoPerimetersOver ?? profile.InfillFSolidExtendIntoPerimeters;
        InfillPSolidExtrusionMultP = profile.InfillPSolidExtrusionMultPOver ?? profile.InfillPSolidExtrusionMultP;
        InfillPSolidEWCoeff = profile.InfillPSolidEWCoeffOver ?? profile.InfillPSolidEWCoeff;
        InfillSBottomTopLayerCount = profile.InfillSBottomTopLayerCountOver ?? profile.InfillSBottomTopLayerCount;
        InfillPSolidFillAngle = profile.InfillPSolidFillAngleOver ?? profile.InfillPSolidFillAngle;
        InfillPSolidFillAngleStep = profile.InfillPSolidFillAngleStepOver ?? profile.InfillPSolidFillAngleStep;
        InfillPSolidDoThinLayersOnTop = profile.InfillPSolidDoThinLayersOnTopOver ?? profile.InfillPSolidDoThinLayersOnTop;
        InfillPSolidSpeed = profile.InfillPSolidSpeedOver ?? profile.InfillPSolidSpeed;
        GenerateSupport = profile.GenerateSupportOver ?? profile.GenerateSupport;
        SupportExtrusionMultP = profile.SupportExtrusionMultPOver ?? profile.SupportExtrusionMultP;
        SupportEWCoeff = profile.SupportEWCoeffOver ?? profile.SupportEWCoeff;
        SupportFillType = profile.SupportFillTypeOver ?? profile.SupportFillType;
        SupportFillDensity = profile.SupportFillDensityOver ?? profile.SupportFillDensity;
        SupportFillAngle = profile.SupportFillAngleOver ?? profile.SupportFillAngle;
        SupportShellLoopsCount = profile.SupportShellLoopsCountOver ?? profile.SupportShellLoopsCount;
        SupportSpeed = profile.SupportSpeedOver ?? profile.SupportSpeed;
        SupportDoAirgaps = profile.SupportDoAirgapsOver ?? profile.SupportDoAirgaps;
        SupportAirGapTop = profile.SupportAirGapTopOver ?? profile.SupportAirGapTop;
        SupportAirGapBottom = profile.SupportAirGapBottomOver ?? profile.SupportAirGapBottom;
        SupportXYDistance = profile.SupportXYDistanceOver ?? profile.SupportXYDistance;
        SupportExpansion = profile.SupportExpansionOver ?? profile.SupportExpansion;
        SelfSupportDistanceCoeff = profile.SelfSupportDistanceCoeffOver ?? profile.SelfSupportDistanceCoeff;
        GenerateInternalSupport = profile.GenerateInternalSupportOver ?? profile.GenerateInternalSupport;
        GenerateWipeTower = profile.GenerateWipeTowerOver ?? profile.GenerateWipeTower;
        WipeTowerPosX = profile.WipeTowerPosXOver ?? profile.WipeTowerPosX;
        WipeTowerPosY = profile.WipeTowerPosYOver ?? profile.WipeTowerPosY;
        WipeTowerWidth = profile.WipeTowerWidthOver ?? profile.WipeTowerWidth;
        WipeTowerLength = profile.WipeTowerLengthOver ?? profile.WipeTowerLength;
        WipeTowerLoopsCount = profile.WipeTowerLoopsCountOver ?? profile.WipeTowerLoopsCount;
        WipeTowerBrimLoopsCount = profile.WipeTowerBrimLoopsCountOver ?? profile.WipeTowerBrimLoopsCount;
        EnableArcFitting = profile.EnableArcFittingOver ?? profile.EnableArcFitting;
        IsSpiralVase = profile.IsSpiralVaseOver ?? profile.IsSpiralVase;
        InsetXFCalcOrder = profile.InsetXFCalcOrderOver ?? profile.InsetXFCalcOrder;
        // A newly added property needs a line in this constructor as well; otherwise it stays at
        // its default in instances built from a Profile.
        MustGenerateFiberPerimeters = profile.MustGenerateFiberPerimetersOver ?? profile.MustGenerateFiberPerimeters;
    }

    /// <summary>
    /// Builds a copy of an already resolved instance, then applies a mask part on top of it. The
    /// copy reads through the source's virtual getters, so a derived source that overrides a getter
    /// passes the overridden value on.
    /// </summary>
    protected ProfileTotalBase(ProfileTotalBase profile, MaskPart mask)
    {
        // This block must list the same properties as the other copy constructor. Any property
        // missing here keeps its default rather than the source's value in masked instances.
        GenerateBrim = profile.GenerateBrim;
        GenerateBrimInHoles = profile.GenerateBrimInHoles;
        BrimEWCoeff = profile.BrimEWCoeff;
        BrimExtrusionMultP = profile.BrimExtrusionMultP;
        BrimLoops = profile.BrimLoops;
        BrimDistanceToPart = profile.BrimDistanceToPart;
        InfillFCellularEW = profile.InfillFCellularEW;
        InfillFCellularExtrusionFPercent = profile.InfillFCellularExtrusionFPercent;
        InfillFCellularSpeedCoeff = profile.InfillFCellularSpeedCoeff;
        InfillFCellularMinSegmentLength = profile.InfillFCellularMinSegmentLength;
        InfillFCellularExtendIntoPerimeters = profile.InfillFCellularExtendIntoPerimeters;
        InfillPCellularExtrusionMultP = profile.InfillPCellularExtrusionMultP;
        InfillPCellularEWCoeff = profile.InfillPCellularEWCoeff;
        InfillPCellularFillType = profile.InfillPCellularFillType;
        InfillPCellularFillDensity = profile.InfillPCellularFillDensity;
        InfillPCellularFillAngle = profile.InfillPCellularFillAngle;
        InfillPCellularFillAngleStep = profile.InfillPCellularFillAngleStep;
        InfillPCellularSpeed = profile.InfillPCellularSpeed;
        Inset0ExtrusionMultP = profile.Inset0ExtrusionMultP;
        Inset0EWCoeff = profile.Inset0EWCoeff;
        Inset0Count = profile.Inset0Count;
        Inset0Speed = profile.Inset0Speed;
        OuterContourExpansion = profile.OuterContourExpansion;
        HolesExpansion = profile.HolesExpansion;
        FLExtrusionMultP = profile.FLExtrusionMultP;
        FLEWCoeff = profile.FLEWCoeff;
        FLThickness = profile.FLThickness;
        FLSpeed = profile.FLSpeed;
        FiberFLExtrusionMultP = profile.FiberFLExtrusionMultP;
        FiberFLEWCoeff = profile.FiberFLEWCoeff;
        FiberFLThickness = profile.FiberFLThickness;
        FiberFLSpeedCoeff = profile.FiberFLSpeedCoeff;
        GenerateSupportTopInterface = profile.GenerateSupportTopInterface;
        GenerateSupportBottomInterface = profile.GenerateSupportBottomInterface;
        SupportTopInterfaceLayerCount = profile.SupportTopInterfaceLayerCount;
        SupportBottomInterfaceLayerCount = profile.SupportBottomInterfaceLayerCount;
        SupportInterfaceExtrusionMultrP = profile.SupportInterfaceExtrusionMultrP;
        SupportInterfaceShellLoopsCount = profile.SupportInterfaceShellLoopsCount;
        SupportInterfaceEWCoeff = profile.SupportInterfaceEWCoeff;
        SupportInterfaceFillDensity = profile.SupportInterfaceFillDensity;
        SupportInterfaceSpeed = profile.SupportInterfaceSpeed;
        SupportInterfaceFillType = profile.SupportInterfaceFillType;
        MacroLayerHeight = profile.MacroLayerHeight;
        Inset0RatioToMacro = profile.Inset0RatioToMacro;
        InsetXPRatioToMacro = profile.InsetXPRatioToMacro;
        InfillRatioToMacro = profile.InfillRatioToMacro;
        SupportThickRatioToMacro = profile.SupportThickRatioToMacro;
        DoZHop = profile.DoZHop;
        DoAvoidCrossingPerimeters = profile.DoAvoidCrossingPerimeters;
        AvoidCrossingInnerOffsetCoeff = profile.AvoidCrossingInnerOffsetCoeff;
        AvoidCrossingOuterOffsetCoeff = profile.AvoidCrossingOuterOffsetCoeff;
        DoRetractOnlyWhenCrossingPerimeters = profile.DoRetractOnlyWhenCrossingPerimeters;
        DoRetractOnLayerChange = profile.DoRetractOnLayerChange;
        DoCoastAtEnd = profile.DoCoastAtEnd;
        DoWipeNozzle = profile.DoWipeNozzle;
        InfillExtensionIntoPerimeters = profile.InfillExtensionIntoPerimeters;
        MinLayerTimeForSlowing = profile.MinLayerTimeForSlowing;
        TrimGapRatio = profile.TrimGapRatio;
        StartGCode = profile.StartGCode;
        EndGCode = profile.EndGCode;
        GenerateOverhangInsets = profile.GenerateOverhangInsets;
        OverhangInsetPFlowMultiplier = profile.OverhangInsetPFlowMultiplier;
        OverhangInsetPSpeed = profile.OverhangInsetPSpeed;
        OverhangInfillTemperatureShift = profile.OverhangInfillTemperatureShift;
        GenerateOverhangInfill = profile.GenerateOverhangInfill;
        OverhangInfillPExtrusionMult = profile.OverhangInfillPExtrusionMult;
        OverhangInfillPSpeed = profile.OverhangInfillPSpeed;
        OverhangInfillPFanSpeed = profile.OverhangInfillPFanSpeed;
        OverhangInfillPOverrideFanSpeed = profile.OverhangInfillPOverrideFanSpeed;
        InsetXPExtrusionMultP = profile.InsetXPExtrusionMultP;
        InsetXPEWCoeff = profile.InsetXPEWCoeff;
        InsetXPCount = profile.InsetXPCount;
        InsetXPSpeed = profile.InsetXPSpeed;
        FiberDoZHopAfterCut = profile.FiberDoZHopAfterCut;
        FiberPrintOrder = profile.FiberPrintOrder;
        FiberStartMaxSpeed = profile.FiberStartMaxSpeed;
        FiberStartMinSpeed = profile.FiberStartMinSpeed;
        FiberStartMinLimitSpeed = profile.FiberStartMinLimitSpeed;
        FiberNormalMaxSpeed = profile.FiberNormalMaxSpeed;
        FiberNormalMinSpeed = profile.FiberNormalMinSpeed;
        FiberNormalMinLimitSpeed = profile.FiberNormalMinLimitSpeed;
        FiberFinishMaxSpeed = profile.FiberFinishMaxSpeed;
        FiberFinishMinSpeed = profile.FiberFinishMinSpeed;
        FiberFinishMinLimitSpeed = profile.FiberFinishMinLimitSpeed;
        OverrideCorrectionSegmentSpeed = profile.OverrideCorrectionSegmentSpeed;
        CorrectionMoveSpeed = profile.CorrectionMoveSpeed;
        CorrectionMoveFiberFeedrate = profile.CorrectionMoveFiberFeedrate;
        FiberMinRadius = profile.FiberMinRadius;
        FiberMaxArcSegmentLength = profile.FiberMaxArcSegmentLength;
        FiberStartLength = profile.FiberStartLength;
        FiberSlowLength = profile.FiberSlowLength;
        FiberTensionLength = profile.FiberTensionLength;
        FiberTensionFeedrate = profile.FiberTensionFeedrate;
        FiberTensionReleaseFraction = profile.FiberTensionReleaseFraction;
        FiberAfterCutExtrusionMultP = profile.FiberAfterCutExtrusionMultP;
        GenerateFiberInfill = profile.GenerateFiberInfill;
        InfillFType = profile.InfillFType;
        InfillFRhombicFillDensity = profile.InfillFRhombicFillDensity;
        InfillFRhombicFirstRibAngle = profile.InfillFRhombicFirstRibAngle;
        InfillFRhombicSecondRibAngle = profile.InfillFRhombicSecondRibAngle;
        InfillFAnisogridFillDensity = profile.InfillFAnisogridFillDensity;
        InfillFAnisogridFillAngle = profile.InfillFAnisogridFillAngle;
        InfillFAnisogridRibsAngle = profile.InfillFAnisogridRibsAngle;
        InfillFIsogridFillDensity = profile.InfillFIsogridFillDensity;
        InfillFIsogridFillAngle = profile.InfillFIsogridFillAngle;
        InfillFSolidAngleList = profile.InfillFSolidAngleList;
        InfillFAnisogridRibPlacement = profile.InfillFAnisogridRibPlacement;
        InfillFTetragridFillDensity = profile.InfillFTetragridFillDensity;
        InfillFTetragridFillAngle = profile.InfillFTetragridFillAngle;
        InfillFTetragridRibsAngle = profile.InfillFTetragridRibsAngle;
        InfillFTetragridSideAngle = profile.InfillFTetragridSideAngle;
        GenerateFiberPerimeters = profile.GenerateFiberPerimeters;
        InsetFOuterCount = profile.InsetFOuterCount;
        InsetFInnerCount = profile.InsetFInnerCount;
        InsetXPOuterWithFiberCount = profile.InsetXPOuterWithFiberCount;
        InsetXPInnerWithFiberCount = profile.InsetXPInnerWithFiberCount;
        InsetXFEW = profile.InsetXFEW;
        InsetXFExtrusionFPercent = profile.InsetXFExtrusionFPercent;
        InsetXFSpeedCoeff = profile.InsetXFSpeedCoeff;
        MinimumPerimeterLength = profile.MinimumPerimeterLength;
        GenerateSkirt = profile.GenerateSkirt;
        SkirtExtrusionMultP = profile.SkirtExtrusionMultP;
        SkirtDistance = profile.SkirtDistance;
        SkirtLoops = profile.SkirtLoops;
        InfillFSolidEW = profile.InfillFSolidEW;
        InfillFSolidExtrusionFPercent = profile.InfillFSolidExtrusionFPercent;
        InfillFSolidSpeedCoeff = profile.InfillFSolidSpeedCoeff;
        InfillFSolidMinSegmentLength = profile.InfillFSolidMinSegmentLength;
        InfillFSolidExtendIntoPerimeters = profile.InfillFSolidExtendIntoPerimeters;
        InfillPSolidExtrusionMultP = profile.InfillPSolidExtrusionMultP;
        InfillPSolidEWCoeff = profile.InfillPSolidEWCoeff;
        InfillSBottomTopLayerCount = profile.InfillSBottomTopLayerCount;
        InfillPSolidFillAngle = profile.InfillPSolidFillAngle;
        InfillPSolidFillAngleStep = profile.InfillPSolidFillAngleStep;
        InfillPSolidDoThinLayersOnTop = profile.InfillPSolidDoThinLayersOnTop;
        InfillPSolidSpeed = profile.InfillPSolidSpeed;
        GenerateSupport = profile.GenerateSupport;
        SupportExtrusionMultP = profile.SupportExtrusionMultP;
        SupportEWCoeff = profile.SupportEWCoeff;
        SupportFillType = profile.SupportFillType;
        SupportFillDensity = profile.SupportFillDensity;
        SupportFillAngle = profile.SupportFillAngle;
        SupportShellLoopsCount = profile.SupportShellLoopsCount;
        SupportSpeed = profile.SupportSpeed;
        SupportDoAirgaps = profile.SupportDoAirgaps;
        SupportAirGapTop = profile.SupportAirGapTop;
        SupportAirGapBottom = profile.SupportAirGapBottom;
        SupportXYDistance = profile.SupportXYDistance;
        SupportExpansion = profile.SupportExpansion;
        SelfSupportDistanceCoeff = profile.SelfSupportDistanceCoeff;
        GenerateInternalSupport = profile.GenerateInternalSupport;
        GenerateWipeTower = profile.GenerateWipeTower;
        WipeTowerPosX = profile.WipeTowerPosX;
        WipeTowerPosY = profile.WipeTowerPosY;
        WipeTowerWidth = profile.WipeTowerWidth;
        WipeTowerLength = profile.WipeTowerLength;
        WipeTowerLoopsCount = profile.WipeTowerLoopsCount;
        WipeTowerBrimLoopsCount = profile.WipeTowerBrimLoopsCount;
        EnableArcFitting = profile.EnableArcFitting;
        IsSpiralVase = profile.IsSpiralVase;
        InsetXFCalcOrder = profile.InsetXFCalcOrder;
        MustGenerateFiberPerimeters = profile.MustGenerateFiberPerimeters;

        // The mask is applied only after the full copy so that its values win; in the reverse
        // order the copy would overwrite them. Any MaskType other than these two leaves the result
        // identical to the source.
        if (mask.MaskType == MaskType.FULL_MASK)
        {
            // FULL_MASK applies everything INTERNAL_MASK does, plus Inset0Count and
            // InfillSBottomTopLayerCount.
            SetFullMask(mask);
        }
        else if (mask.MaskType == MaskType.INTERNAL_MASK)
        {
            // INTERNAL_MASK changes only the fiber flags, inset counts and infill fields handled
            // by SetInternalMask. If that method throws for an unhandled fiber infill type,
            // construction fails and no instance is returned.
            SetInternalMask(mask);
        }
    }

    /// <summary>
    /// Builds a copy of a resolved instance and overlays the values of a layup rule. Unlike
    /// SetInternalMask, this path replaces the fiber flags outright and has no default branch, so
    /// an unlisted fiber infill type never throws here.
    /// </summary>
    protected ProfileTotalBase(ProfileTotalBase profile, LayupRule layupRule)
    {
        // This is the same full copy as in the mask constructor. It has to run before the layup
        // overlay below so that the rule's values are the ones kept.
        GenerateBrim = profile.GenerateBrim;
        GenerateBrimInHoles = profile.GenerateBrimInHoles;
        BrimEWCoeff = profile.BrimEWCoeff;
        BrimExtrusionMultP = profile.BrimExtrusionMultP;
        BrimLoops = profile.BrimLoops;
        BrimDistanceToPart = profile.BrimDistanceToPart;
        InfillFCellularEW = profile.InfillFCellularEW;
        InfillFCellularExtrusionFPercent = profile.InfillFCellularExtrusionFPercent;
        InfillFCellularSpeedCoeff = profile.InfillFCellularSpeedCoeff;
        InfillFCellularMinSegmentLength = profile.InfillFCellularMinSegmentLength;
        InfillFCellularExtendIntoPerimeters = profile.InfillFCellularExtendIntoPerimeters;
        InfillPCellularExtrusionMultP = profile.InfillPCellularExtrusionMultP;
        InfillPCellularEWCoeff = profile.InfillPCellularEWCoeff;
        InfillPCellularFillType = profile.InfillPCellularFillType;
        InfillPCellularFillDensity = profile.InfillPCellularFillDensity;
        InfillPCellularFillAngle = profile.InfillPCellularFillAngle;
        InfillPCellularFillAngleStep = profile.InfillPCellularFillAngleStep;
        InfillPCellularSpeed = profile.InfillPCellularSpeed;
        Inset0ExtrusionMultP = profile.Inset0ExtrusionMultP;
        Inset0EWCoeff = profile.Inset0EWCoeff;
        Inset0Count = profile.Inset0Count;
        Inset0Speed = profile.Inset0Speed;
        OuterContourExpansion = profile.OuterContourExpansion;
        HolesExpansion = profile.HolesExpansion;
        FLExtrusionMultP = profile.FLExtrusionMultP;
        FLEWCoeff = profile.FLEWCoeff;
        FLThickness = profile.FLThickness;
        FLSpeed = profile.FLSpeed;
        FiberFLExtrusionMultP = profile.FiberFLExtrusionMultP;
        FiberFLEWCoeff = profile.FiberFLEWCoeff;
        FiberFLThickness = profile.FiberFLThickness;
        FiberFLSpeedCoeff = profile.FiberFLSpeedCoeff;
        GenerateSupportTopInterface = profile.GenerateSupportTopInterface;
        GenerateSupportBottomInterface = profile.GenerateSupportBottomInterface;
        SupportTopInterfaceLayerCount = profile.SupportTopInterfaceLayerCount;
        SupportBottomInterfaceLayerCount = profile.SupportBottomInterfaceLayerCount;
        SupportInterfaceExtrusionMultrP = profile.SupportInterfaceExtrusionMultrP;
        SupportInterfaceShellLoopsCount = profile.SupportInterfaceShellLoopsCount;
        SupportInterfaceEWCoeff = profile.SupportInterfaceEWCoeff;
        SupportInterfaceFillDensity = profile.SupportInterfaceFillDensity;
        SupportInterfaceSpeed = profile.SupportInterfaceSpeed;
        SupportInterfaceFillType = profile.SupportInterfaceFillType;
        MacroLayerHeight = profile.MacroLayerHeight;
        Inset0RatioToMacro = profile.Inset0RatioToMacro;
        InsetXPRatioToMacro = profile.InsetXPRatioToMacro;
        InfillRatioToMacro = profile.InfillRatioToMacro;
        SupportThickRatioToMacro = profile.SupportThickRatioToMacro;
        DoZHop = profile.DoZHop;
        DoAvoidCrossingPerimeters = profile.DoAvoidCrossingPerimeters;
        AvoidCrossingInnerOffsetCoeff = profile.AvoidCrossingInnerOffsetCoeff;
        AvoidCrossingOuterOffsetCoeff = profile.AvoidCrossingOuterOffsetCoeff;
        DoRetractOnlyWhenCrossingPerimeters = profile.DoRetractOnlyWhenCrossingPerimeters;
        DoRetractOnLayerChange = profile.DoRetractOnLayerChange;
        DoCoastAtEnd = profile.DoCoastAtEnd;
        DoWipeNozzle = profile.DoWipeNozzle;
        InfillExtensionIntoPerimeters = profile.InfillExtensionIntoPerimeters;
        MinLayerTimeForSlowing = profile.MinLayerTimeForSlowing;
        TrimGapRatio = profile.TrimGapRatio;
        StartGCode = profile.StartGCode;
        EndGCode = profile.EndGCode;
        GenerateOverhangInsets = profile.GenerateOverhangInsets;
        OverhangInsetPFlowMultiplier = profile.OverhangInsetPFlowMultiplier;
        OverhangInsetPSpeed = profile.OverhangInsetPSpeed;
        OverhangInfillTemperatureShift = profile.OverhangInfillTemperatureShift;
        GenerateOverhangInfill = profile.GenerateOverhangInfill;
        OverhangInfillPExtrusionMult = profile.OverhangInfillPExtrusionMult;
        OverhangInfillPSpeed = profile.OverhangInfillPSpeed;
        OverhangInfillPFanSpeed = profile.OverhangInfillPFanSpeed;
        OverhangInfillPOverrideFanSpeed = profile.OverhangInfillPOverrideFanSpeed;
        InsetXPExtrusionMultP = profile.InsetXPExtrusionMultP;
        InsetXPEWCoeff = profile.InsetXPEWCoeff;
        InsetXPCount = profile.InsetXPCount;
        InsetXPSpeed = profile.InsetXPSpeed;
        FiberDoZHopAfterCut = profile.FiberDoZHopAfterCut;
        FiberPrintOrder = profile.FiberPrintOrder;
        FiberStartMaxSpeed = profile.FiberStartMaxSpeed;
        FiberStartMinSpeed = profile.FiberStartMinSpeed;
        FiberStartMinLimitSpeed = profile.FiberStartMinLimitSpeed;
        FiberNormalMaxSpeed = profile.FiberNormalMaxSpeed;
        FiberNormalMinSpeed = profile.FiberNormalMinSpeed;
        FiberNormalMinLimitSpeed = profile.FiberNormalMinLimitSpeed;
        FiberFinishMaxSpeed = profile.FiberFinishMaxSpeed;
        FiberFinishMinSpeed = profile.FiberFinishMinSpeed;
        FiberFinishMinLimitSpeed = profile.FiberFinishMinLimitSpeed;
        OverrideCorrectionSegmentSpeed = profile.OverrideCorrectionSegmentSpeed;
        CorrectionMoveSpeed = profile.CorrectionMoveSpeed;
        CorrectionMoveFiberFeedrate = profile.CorrectionMoveFiberFeedrate;
        FiberMinRadius = profile.FiberMinRadius;
        FiberMaxArcSegmentLength = profile.FiberMaxArcSegmentLength;
        FiberStartLength = profile.FiberStartLength;
        FiberSlowLength = profile.FiberSlowLength;
        FiberTensionLength = profile.FiberTensionLength;
        FiberTensionFeedrate = profile.FiberTensionFeedrate;
        FiberTensionReleaseFraction = profile.FiberTensionReleaseFraction;
        FiberAfterCutExtrusionMultP = profile.FiberAfterCutExtrusionMultP;
        GenerateFiberInfill = profile.GenerateFiberInfill;
        InfillFType = profile.InfillFType;
        InfillFRhombicFillDensity = profile.InfillFRhombicFillDensity;
        InfillFRhombicFirstRibAngle = profile.InfillFRhombicFirstRibAngle;
        InfillFRhombicSecondRibAngle = profile.InfillFRhombicSecondRibAngle;
        InfillFAnisogridFillDensity = profile.InfillFAnisogridFillDensity;
        InfillFAnisogridFillAngle = profile.InfillFAnisogridFillAngle;
        InfillFAnisogridRibsAngle = profile.InfillFAnisogridRibsAngle;
        InfillFIsogridFillDensity = profile.InfillFIsogridFillDensity;
        InfillFIsogridFillAngle = profile.InfillFIsogridFillAngle;
        InfillFSolidAngleList = profile.InfillFSolidAngleList;
        InfillFAnisogridRibPlacement = profile.InfillFAnisogridRibPlacement;
        InfillFTetragridFillDensity = profile.InfillFTetragridFillDensity;
        InfillFTetragridFillAngle = profile.InfillFTetragridFillAngle;
        InfillFTetragridRibsAngle = profile.InfillFTetragridRibsAngle;
        InfillFTetragridSideAngle = profile.InfillFTetragridSideAngle;
        GenerateFiberPerimeters = profile.GenerateFiberPerimeters;
        InsetFOuterCount = profile.InsetFOuterCount;
        InsetFInnerCount = profile.InsetFInnerCount;
        InsetXPOuterWithFiberCount = profile.InsetXPOuterWithFiberCount;
        InsetXPInnerWithFiberCount = profile.InsetXPInnerWithFiberCount;
        InsetXFEW = profile.InsetXFEW;
        InsetXFExtrusionFPercent = profile.InsetXFExtrusionFPercent;
        InsetXFSpeedCoeff = profile.InsetXFSpeedCoeff;
        MinimumPerimeterLength = profile.MinimumPerimeterLength;
        GenerateSkirt = profile.GenerateSkirt;
        SkirtExtrusionMultP = profile.SkirtExtrusionMultP;
        SkirtDistance = profile.SkirtDistance;
        SkirtLoops = profile.SkirtLoops;
        InfillFSolidEW = profile.InfillFSolidEW;
        InfillFSolidExtrusionFPercent = profile.InfillFSolidExtrusionFPercent;
        InfillFSolidSpeedCoeff = profile.InfillFSolidSpeedCoeff;
        InfillFSolidMinSegmentLength = profile.InfillFSolidMinSegmentLength;
        InfillFSolidExtendIntoPerimeters = profile.InfillFSolidExtendIntoPerimeters;
        InfillPSolidExtrusionMultP = profile.InfillPSolidExtrusionMultP;
        InfillPSolidEWCoeff = profile.InfillPSolidEWCoeff;
        InfillSBottomTopLayerCount = profile.InfillSBottomTopLayerCount;
        InfillPSolidFillAngle = profile.InfillPSolidFillAngle;
        InfillPSolidFillAngleStep = profile.InfillPSolidFillAngleStep;
        InfillPSolidDoThinLayersOnTop = profile.InfillPSolidDoThinLayersOnTop;
        InfillPSolidSpeed = profile.InfillPSolidSpeed;
        GenerateSupport = profile.GenerateSupport;
        SupportExtrusionMultP = profile.SupportExtrusionMultP;
        SupportEWCoeff = profile.SupportEWCoeff;
        SupportFillType = profile.SupportFillType;
        SupportFillDensity = profile.SupportFillDensity;
        SupportFillAngle = profile.SupportFillAngle;
        SupportShellLoopsCount = profile.SupportShellLoopsCount;
        SupportSpeed = profile.SupportSpeed;
        SupportDoAirgaps = profile.SupportDoAirgaps;
        SupportAirGapTop = profile.SupportAirGapTop;
        SupportAirGapBottom = profile.SupportAirGapBottom;
        SupportXYDistance = profile.SupportXYDistance;
        SupportExpansion = profile.SupportExpansion;
        SelfSupportDistanceCoeff = profile.SelfSupportDistanceCoeff;
        GenerateInternalSupport = profile.GenerateInternalSupport;
        GenerateWipeTower = profile.GenerateWipeTower;
        WipeTowerPosX = profile.WipeTowerPosX;
        WipeTowerPosY = profile.WipeTowerPosY;
        WipeTowerWidth = profile.WipeTowerWidth;
        WipeTowerLength = profile.WipeTowerLength;
        WipeTowerLoopsCount = profile.WipeTowerLoopsCount;
        WipeTowerBrimLoopsCount = profile.WipeTowerBrimLoopsCount;
        EnableArcFitting = profile.EnableArcFitting;
        IsSpiralVase = profile.IsSpiralVase;
        InsetXFCalcOrder = profile.InsetXFCalcOrder;
        MustGenerateFiberPerimeters = profile.MustGenerateFiberPerimeters;

        // Inset0Count is taken from the rule in every case, whatever the fiber flags say.
        Inset0Count = layupRule.Inset0Count;
        // Both flags are replaced even when the rule sets them to false. A source with fiber
        // perimeters on and a rule with them off therefore ends with them off.
        GenerateFiberPerimeters = layupRule.GenerateFiberPerimeters;
        GenerateFiberInfill = layupRule.GenerateFiberInfill;
        // The branch reads the rule's flag, which after the assignment above equals the stored
        // one.
        if (layupRule.GenerateFiberPerimeters)
        {
            // Only the fiber-perimeter counts change here; InsetXPCount keeps the source value.
            InsetFOuterCount = layupRule.InsetFOuterCount;
            InsetFInnerCount = layupRule.InsetFInnerCount;
            InsetXPOuterWithFiberCount = layupRule.InsetXPOuterWithFiberCount;
            InsetXPInnerWithFiberCount = layupRule.InsetXPInnerWithFiberCount;
        }
        else
        {
            // With fiber perimeters off, only the plain inset count comes from the rule; the four
            // fiber-related counts stay as copied.
            InsetXPCount = layupRule.InsetXPCount;
        }
        // With fiber infill on, the fiber infill type and its matching group are taken from the
        // rule. The plastic cellular fields keep their copied values.
        if (layupRule.GenerateFiberInfill)
        {
            InfillFType = layupRule.InfillFType;
            // SOLID is handled outside the switch. For SOLID the switch below matches no case and
            // changes nothing further.
            if (layupRule.InfillFType == FiberInfillType.SOLID)
            {
                InfillFSolidAngleList = layupRule.InfillFSolidAngleList;
            }
            // Only rhombic, isogrid and anisogrid are matched. Any other type, CELLULAR_TETRAGRID
            // included, keeps the copied density and angle fields while InfillFType still takes
            // the rule's value.
            switch (layupRule.InfillFType)
            {
                case FiberInfillType.CELLULAR_RHOMBIC:
                    InfillFRhombicFillDensity = layupRule.InfillFRhombicFillDensity;
                    InfillFRhombicFirstRibAngle = layupRule.InfillFRhombicFirstRibAngle;
                    InfillFRhombicSecondRibAngle = layupRule.InfillFRhombicSecondRibAngle;
                    break;
                case FiberInfillType.CELLULAR_ISOGRID:
                    InfillFIsogridFillDensity = layupRule.InfillFIsogridFillDensity;
                    InfillFIsogridFillAngle = layupRule.InfillFIsogridFillAngle;
                    break;
                case FiberInfillType.CELLULAR_ANISOGRID:
                    InfillFAnisogridFillDensity = layupRule.InfillFAnisogridFillDensity;
                    InfillFAnisogridFillAngle = layupRule.InfillFAnisogridFillAngle;
                    InfillFAnisogridRibsAngle = layupRule.InfillFAnisogridRibsAngle;
                    break;
            }
        }
        else
        {
            // With fiber infill off, fill type, angle, angle step and density come from the rule.
            // InfillPCellularSpeed, the extrusion multiplier and the width coefficient stay as
            // copied.
            InfillPCellularFillType = layupRule.InfillPCellularFillType;
            InfillPCellularFillAngle = layupRule.InfillPCellularFillAngle;
            InfillPCellularFillAngleStep = layupRule.InfillPCellularFillAngleStep;
            InfillPCellularFillDensity = layupRule.InfillPCellularFillDensity;
        }
    }

    /// <summary>
    /// Applies the perimeter and infill parts of a mask part to this instance. It is protected, so
    /// derived types can call it on an already built instance. It writes through the virtual
    /// setters, so a derived class that overrides a setter sees these writes.
    /// </summary>
    protected void SetInternalMask(MaskPart mask)
    {
        // The flags are only ever switched on here; a mask with the flag false leaves the current
        // value. Source false with mask true gives true, and source true with mask false also
        // gives true.
        if (mask.GenerateFiberPerimeters)
        {
            GenerateFiberPerimeters = mask.GenerateFiberPerimeters;
        }
        if (mask.GenerateFiberInfill)
        {
            GenerateFiberInfill = mask.GenerateFiberInfill;
        }

        // This branch reads the mask's flag, not the stored one. With a copied true flag and a
        // mask that has it false, the flag stays true, InsetXPCount comes from the mask, and the
        // four fiber counts keep their copied values.
        if (mask.GenerateFiberPerimeters)
        {
            InsetFOuterCount = mask.InsetFOuterCount;
            InsetFInnerCount = mask.InsetFInnerCount;
            InsetXPOuterWithFiberCount = mask.InsetXPOuterWithFiberCount;
            InsetXPInnerWithFiberCount = mask.InsetXPInnerWithFiberCount;
        }
        else
        {
            // The plain inset count is taken whenever the mask does not enable fiber perimeters.
            InsetXPCount = mask.InsetXPCount;
        }

        // This branch is also keyed on the mask's own flag. With that flag false, the plastic
        // cellular group is taken from the mask even if the copied GenerateFiberInfill is true.
        if (mask.GenerateFiberInfill)
        {
            // InfillFType is assigned before the switch, so if the switch throws, this instance
            // already holds the new type. That matters to a caller that runs this method on an
            // existing instance and catches the exception.
            InfillFType = mask.InfillFType;
            switch (mask.InfillFType)
            {
                // Unlike the layup path, SOLID is one of the switch cases here.
                case FiberInfillType.SOLID:
                    InfillFSolidAngleList = mask.InfillFSolidAngleList;
                    break;
                case FiberInfillType.CELLULAR_RHOMBIC:
                    InfillFRhombicFillDensity = mask.InfillFRhombicFillDensity;
                    InfillFRhombicFirstRibAngle = mask.InfillFRhombicFirstRibAngle;
                    InfillFRhombicSecondRibAngle = mask.InfillFRhombicSecondRibAngle;
                    break;
                case FiberInfillType.CELLULAR_ISOGRID:
                    InfillFIsogridFillDensity = mask.InfillFIsogridFillDensity;
                    InfillFIsogridFillAngle = mask.InfillFIsogridFillAngle;
                    break;
                case FiberInfillType.CELLULAR_ANISOGRID:
                    InfillFAnisogridFillDensity = mask.InfillFAnisogridFillDensity;
                    InfillFAnisogridFillAngle = mask.InfillFAnisogridFillAngle;
                    InfillFAnisogridRibsAngle = mask.InfillFAnisogridRibsAngle;
                    break;
                // Tetragrid values are written only by masks; the layup path has no case for this
                // type.
                case FiberInfillType.CELLULAR_TETRAGRID:
                    InfillFTetragridFillDensity = mask.InfillFTetragridFillDensity;
                    InfillFTetragridFillAngle = mask.InfillFTetragridFillAngle;
                    InfillFTetragridRibsAngle = mask.InfillFTetragridRibsAngle;
                    InfillFTetragridSideAngle = mask.InfillFTetragridSideAngle;
                    break;
                // Any fiber infill type not listed throws, including an undefined enum value cast
                // from an int. The flags, inset counts and InfillFType written earlier stay as
                // written.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        else
        {
            // Plastic cellular speed, extrusion multiplier and width coefficient are not part of
            // the mask and stay as copied.
            InfillPCellularFillType = mask.InfillPCellularFillType;
            InfillPCellularFillAngle = mask.InfillPCellularFillAngle;
            InfillPCellularFillAngleStep = mask.InfillPCellularFillAngleStep;
            InfillPCellularFillDensity = mask.InfillPCellularFillDensity;
        }
    }

    /// <summary>
    /// Full masks add two counts on top of the internal mask fields.
    /// </summary>
    private void SetFullMask(MaskPart mask)
    {
        // Runs first, so an exception for an unknown fiber infill type stops before the two counts
        // below are written.
        SetInternalMask(mask);
        // SetInternalMask never touches Inset0Count or InfillSBottomTopLayerCount, so these two
        // fields are the only difference between a full mask and an internal one.
        Inset0Count = mask.Inset0Count;
        InfillSBottomTopLayerCount = mask.InfillSBottomTopLayerCount;
    }
}
