/*
 * Holds one slicing profile as a flat set of settings, most of them paired with a nullable twin
 * whose name ends in Over and which carries a pending replacement value. Create fills the base
 * values from the DefaultValue entries of a new ProfileLimits, and the long constructor takes base
 * and twin values positionally. FixChanges copies each twin that holds a value onto its base and
 * then calls ResetChanges to null the twins. FixChangesSetup and ResetChangesSetup do the same for
 * a smaller group of counts, fill choices and generate flags. OverPropertyNames lists the twin
 * names as strings, and CheckAngles is a standalone parser that turns slash-separated text into
 * whole numbers.
 */
using Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland;
using Cyrinia.Aura.Models.DTO.Settings;
using Cyrinia.Aura.Models.Enums;
using Cyrinia.Aura.Models.Limits;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Cyrinia.Aura.Models.Entities.Total;
using Cyrinia.Aura.Models.DTO;

namespace Cyrinia.Aura.Models.Entities {
    /// <summary>
    /// No member of the class checks a value against a range; setters and the full constructor
    /// store exactly what they are given. Values only move between a base property and its twin
    /// inside the commit and reset methods further down, so reading a base property before a commit
    /// returns the last committed value, not the pending one.
    /// </summary>
    public class Profile : ISetting {
        /// <summary>
        /// Getter-only, so it can be assigned only inside a constructor. Profile(Guid) and the full
        /// constructor set it, and Create passes a fresh Guid.NewGuid(). The protected
        /// parameterless constructor leaves it at its default value. There is no twin for it, and
        /// none of the commit or reset methods touch it.
        /// </summary>
        public virtual System.Guid Id { get; } = default!;

        //step 0 - Main
        public Edition Edition { get; private init; } = default!;
        /// <summary>
        /// Like Edition just above, this flag has a private init accessor, so code outside the
        /// class cannot change it after construction. Inside the class it is set by the full
        /// constructor and by the object initializer in Create, which sets it to false directly.
        /// Neither it nor Edition has an Over twin, so the commit and reset methods leave both
        /// alone.
        /// </summary>
        public virtual bool IsBelmetoApproved { get; private init; } = default!;
        /// <summary>
        /// A plain settable number with no Over twin. Create seeds it from
        /// limits.Version.DefaultValue, and nothing in this class raises it when settings are
        /// committed, so it changes only through this setter or the full constructor.
        /// </summary>
        public virtual int Version { get; set; } = default!;
        /// <summary>
        /// The default! initializer leaves it null until a constructor or Create assigns it; Create
        /// takes limits.Name.DefaultValue, and Profile(Guid) alone does not set it.
        /// </summary>
        public virtual string Name { get; set; } = default!;
        /// <summary>
        /// Pending replacement for Name. Because it is a reference rather than a nullable value
        /// type, FixChanges tests it with is not null instead of HasValue, and any non-null string
        /// replaces Name. ResetChanges sets it back to null. It is not in the subset that
        /// FixChangesSetup commits, so a pending rename waits for FixChanges.
        /// </summary>
        public virtual string? NameOver { get; set; } = default!;

        /// <summary>
        /// Parses slash-separated text into a list of integers and returns a success flag with that
        /// list. Each piece is tried as an int first and then as a double rounded by Math.Round,
        /// whose default midpoint rule picks the even neighbour. Example with the invariant
        /// culture: "0/+45/-90/22.5" gives (true, [0, 45, -90, 22]) because 22.5 rounds to the even
        /// 22, while "67.5" would give 68. A single piece that neither parse accepts makes the
        /// whole call fail.
        /// </summary>
        public static (bool, List<int>) CheckAngles(string angleStr, System.Globalization.CultureInfo? cultureInfo = null) {
            // With no culture argument the invariant culture is used, so the decimal separator is
            // a period. A culture whose separator is a comma would read "22,5" as 22.5 instead,
            // while the slash used for splitting stays the same in any culture.
            var cInfo = cultureInfo ?? System.Globalization.CultureInfo.InvariantCulture;
            List<int> angles = new List<int>();
            // Any() here enumerates the string's characters, so it is true as soon as there is one
            // character. An empty string counts as valid and returns an empty list, which means a
            // true flag does not promise at least one angle; check the list count where one is
            // required. A string of only "/" passes this check and then fails on its empty pieces.
            if (!angleStr.Any()) {
                return (true, angles);
            }
            // Only a leading sign and a decimal point are allowed: no leading or trailing
            // whitespace, no thousands separator and no exponent. So " 45", "45 " or "1,000" fails
            // both parses and makes the call return false, while "+45" and "-45" are accepted.
            var styles = System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint;
            // Split on a single char keeps empty entries, so "45//90" or a trailing slash as in
            // "45/" produces an empty piece that neither parse accepts, and the call fails. A
            // leading slash such as "/45" fails the same way.
            string[] stringAngles = angleStr.Split('/');
            for (int i = 0; i < stringAngles.Length; i++) {
                var stringAngle = stringAngles[i];
                // The int attempt takes plain whole numbers without going through a double. With
                // AllowDecimalPoint an int parse can also accept a point followed only by zeros,
                // and "45.0" ends as 45 whichever of the two parses takes it.
                if (int.TryParse(stringAngle, styles, cInfo, out int iAngle)) { angles.Add(iAngle); continue; }
                // Reached only when the int parse fails, for example for "22.5" or "-10.4". The
                // double is rounded and then cast, so "-10.4" becomes -10 and "-22.5" becomes -22
                // under the round-to-even rule.
                if (double.TryParse(stringAngle, styles, cInfo, out double dAngle)) { angles.Add((int)Math.Round(dAngle)); continue; }
                // A piece that neither parse accepts ends the loop at once. The angles already
                // collected are dropped and a new empty list is returned with false, so a caller
                // given false gets no partial result: "0/abc/90" yields (false, []) even though 0
                // had already been parsed.
                return (false, new List<int>());
            }
            // Reached only when every piece parsed. The list keeps input order and keeps
            // duplicates, so "0/0/90" gives [0, 0, 90]; nothing sorts, normalises or limits the
            // range of the values, so "720" stays 720.
            return (true, angles);
        }

        //step 1 - Interface
        public virtual bool IsUniversal { get; set; } = default!;
        /// <summary>
        /// First of the Over twins. A twin is null while nothing is pending; a value here replaces
        /// IsUniversal when FixChanges runs and is then nulled by ResetChanges. Until that call,
        /// IsUniversal keeps its committed value and code reading it does not see the pending one.
        /// </summary>
        public virtual bool? IsUniversalOver { get; set; } = default!;
        public virtual bool GenerateBrim { get; set; } = default!;
        /// <summary>
        /// One of the twins that FixChangesSetup also commits, so a pending brim flag can be
        /// applied on its own while the other brim twins, such as BrimLoopsOver and
        /// BrimDistanceToPartOver, stay pending for FixChanges.
        /// </summary>
        public virtual bool? GenerateBrimOver { get; set; } = default!;
        public virtual bool GenerateBrimInHoles { get; set; } = default!;
        public virtual bool? GenerateBrimInHolesOver { get; set; } = default!;
        public virtual double BrimEWCoeff { get; set; } = default!;
        public virtual double? BrimEWCoeffOver { get; set; } = default!;
        public virtual double BrimExtrusionMultP { get; set; } = default!;
        public virtual double? BrimExtrusionMultPOver { get; set; } = default!;
        /// <summary>
        /// The brim loop count is an int while the brim coefficients around it are doubles; no
        /// range is enforced here, so whatever count the setter or constructor receives is stored
        /// and later committed as is.
        /// </summary>
        public virtual int BrimLoops { get; set; } = default!;
        public virtual int? BrimLoopsOver { get; set; } = default!;
        public virtual double BrimDistanceToPart { get; set; } = default!;
        public virtual double? BrimDistanceToPartOver { get; set; } = default!;

        //step 2 - Infill
        public virtual double InfillFCellularEW { get; set; } = default!;
        /// <summary>
        /// Twin of the fiber cellular value above. Together with the four twins that follow, it is
        /// committed only by FixChanges and is cleared in the large Interface, Slicing, GCode
        /// region of ResetChanges; FixChangesSetup does not touch the fiber cellular group.
        /// </summary>
        public virtual double? InfillFCellularEWOver { get; set; } = default!;
        public virtual double InfillFCellularExtrusionFPercent { get; set; } = default!;
        public virtual double? InfillFCellularExtrusionFPercentOver { get; set; } = default!;
        public virtual double InfillFCellularSpeedCoeff { get; set; } = default!;
        public virtual double? InfillFCellularSpeedCoeffOver { get; set; } = default!;
        public virtual double InfillFCellularMinSegmentLength { get; set; } = default!;
        public virtual double? InfillFCellularMinSegmentLengthOver { get; set; } = default!;
        public virtual double InfillFCellularExtendIntoPerimeters { get; set; } = default!;
        public virtual double? InfillFCellularExtendIntoPerimetersOver { get; set; } = default!;
        public virtual double InfillPCellularExtrusionMultP { get; set; } = default!;
        public virtual double? InfillPCellularExtrusionMultPOver { get; set; } = default!;
        public virtual double InfillPCellularEWCoeff { get; set; } = default!;
        public virtual double? InfillPCellularEWCoeffOver { get; set; } = default!;
        /// <summary>
        /// Enum-typed setting; the default! initializer gives the enum's zero value until Create or
        /// a constructor assigns it. Its twin InfillPCellularFillTypeOver is committed only by
        /// FixChanges, not by FixChangesSetup, even though the fill density next to it is in the
        /// setup subset.
        /// </summary>
        public virtual InfillType InfillPCellularFillType { get; set; } = default!;
        public virtual InfillType? InfillPCellularFillTypeOver { get; set; } = default!;
        /// <summary>
        /// The fill density is the one setting of this cellular group whose twin FixChangesSetup
        /// commits; the fill angle, angle step, type, speed and coefficient twins wait for
        /// FixChanges.
        /// </summary>
        public virtual int InfillPCellularFillDensity { get; set; } = default!;
        public virtual int? InfillPCellularFillDensityOver { get; set; } = default!;
        /// <summary>
        /// The fill angle and angle step here are doubles, while the fiber infill angles and
        /// SupportFillAngle further down are ints. Moving a value from here to one of those needs
        /// an explicit conversion in C#, which drops the fraction.
        /// </summary>
        public virtual double InfillPCellularFillAngle { get; set; } = default!;
        public virtual double? InfillPCellularFillAngleOver { get; set; } = default!;
        public virtual double InfillPCellularFillAngleStep { get; set; } = default!;
        public virtual double? InfillPCellularFillAngleStepOver { get; set; } = default!;
        public virtual int InfillPCellularSpeed { get; set; } = default!;
        public virtual int? InfillPCellularSpeedOver { get; set; } = default!;

        //step 3 - Inset
        public virtual int Inset0PrintOrder { get; set; } = default!;
        public virtual double Inset0ExtrusionMultP { get; set; } = default!;
        public virtual double? Inset0ExtrusionMultPOver { get; set; } = default!;
        public virtual double Inset0EWCoeff { get; set; } = default!;
        public virtual double? Inset0EWCoeffOver { get; set; } = default!;
        /// <summary>
        /// Inset0CountOver is in the setup subset, so FixChangesSetup can commit this count while
        /// the Inset0 speed, multiplier and coefficient twins stay pending.
        /// </summary>
        public virtual int Inset0Count { get; set; } = default!;
        public virtual int? Inset0CountOver { get; set; } = default!;
        public virtual int Inset0Speed { get; set; } = default!;
        public virtual int? Inset0SpeedOver { get; set; } = default!;

        //step 4 - Fuzz skin
        public virtual double OuterContourExpansion { get; set; } = default!;
        /// <summary>
        /// OuterContourExpansion and HolesExpansion are separate doubles with separate twins;
        /// committing one does not change the other, and nothing here relates their signs or sizes.
        /// </summary>
        public virtual double? OuterContourExpansionOver { get; set; } = default!;
        public virtual double HolesExpansion { get; set; } = default!;
        public virtual double? HolesExpansionOver { get; set; } = default!;

        //step 5 - 1st layer
        public virtual double FLExtrusionMultP { get; set; } = default!;
        public virtual double? FLExtrusionMultPOver { get; set; } = default!;
        /// <summary>
        /// Create fills this from limits.FLEWCoeffToNormal rather than from an entry named
        /// FLEWCoeff, and FiberFLEWCoeff likewise from FiberFLEWCoeffToNormal. Renaming a property
        /// or a limit entry means keeping this mapping in step by hand, because nothing derives it.
        /// </summary>
        public virtual double FLEWCoeff { get; set; } = default!;
        public virtual double? FLEWCoeffOver { get; set; } = default!;
        public virtual double FLThickness { get; set; } = default!;
        public virtual double? FLThicknessOver { get; set; } = default!;
        /// <summary>
        /// FLSpeed is an int, whereas its fiber counterpart FiberFLSpeedCoeff below is a double;
        /// the plain and Fiber first-layer sets are parallel properties with separate twins, and
        /// ResetChanges clears both sets together in its 1stLayer region.
        /// </summary>
        public virtual int FLSpeed { get; set; } = default!;
        public virtual int? FLSpeedOver { get; set; } = default!;
        public virtual double FiberFLExtrusionMultP { get; set; } = default!;
        public virtual double? FiberFLExtrusionMultPOver { get; set; } = default!;
        public virtual double FiberFLEWCoeff { get; set; } = default!;
        public virtual double? FiberFLEWCoeffOver { get; set; } = default!;
        public virtual double FiberFLThickness { get; set; } = default!;
        public virtual double? FiberFLThicknessOver { get; set; } = default!;
        public virtual double FiberFLSpeedCoeff { get; set; } = default!;
        public virtual double? FiberFLSpeedCoeffOver { get; set; } = default!;

        //step 6 - Support interface
        public virtual bool GenerateSupportTopInterface { get; set; } = default!;
        /// <summary>
        /// The support-interface twins are cleared in their own region at the top of ResetChanges,
        /// and none of them is in the FixChangesSetup subset, so they are applied only by
        /// FixChanges.
        /// </summary>
        public virtual bool? GenerateSupportTopInterfaceOver { get; set; } = default!;
        public virtual bool GenerateSupportBottomInterface { get; set; } = default!;
        public virtual bool? GenerateSupportBottomInterfaceOver { get; set; } = default!;
        public virtual int SupportTopInterfaceLayerCount { get; set; } = default!;
        public virtual int? SupportTopInterfaceLayerCountOver { get; set; } = default!;
        public virtual int SupportBottomInterfaceLayerCount { get; set; } = default!;
        public virtual int? SupportBottomInterfaceLayerCountOver { get; set; } = default!;
        public virtual double SupportInterfaceExtrusionMultrP { get; set; } = default!;
        public virtual double? SupportInterfaceExtrusionMultrPOver { get; set; } = default!;
        public virtual int SupportInterfaceShellLoopsCount { get; set; } = default!;
        public virtual int? SupportInterfaceShellLoopsCountOver { get; set; } = default!;
        public virtual double SupportInterfaceEWCoeff { get; set; } = default!;
        public virtual double? SupportInterfaceEWCoeffOver { get; set; } = default!;
        public virtual int SupportInterfaceFillDensity { get; set; } = default!;
        public virtual int? SupportInterfaceFillDensityOver { get; set; } = default!;
        public virtual int SupportInterfaceSpeed { get; set; } = default!;
        public virtual int? SupportInterfaceSpeedOver { get; set; } = default!;
        /// <summary>
        /// The interface fill type uses InterfaceSupportInfillType while the main support fill
        /// below uses SupportInfillType; being different enum types, values cannot be assigned
        /// between the two without an explicit cast.
        /// </summary>
        public virtual InterfaceSupportInfillType SupportInterfaceFillType { get; set; } = default!;
        public virtual InterfaceSupportInfillType? SupportInterfaceFillTypeOver { get; set; } = default!;

        //step 7 - Model
        public virtual double MacroLayerHeight { get; set; } = default!;
        /// <summary>
        /// MacroLayerHeight is a double while the four RatioToMacro settings below are ints. Each
        /// has its own twin, so overriding the height alone leaves the committed ratios untouched;
        /// nothing here recomputes one from the other.
        /// </summary>
        public virtual double? MacroLayerHeightOver { get; set; } = default!;
        public virtual int Inset0RatioToMacro { get; set; } = default!;
        public virtual int? Inset0RatioToMacroOver { get; set; } = default!;
        public virtual int InsetXPRatioToMacro { get; set; } = default!;
        public virtual int? InsetXPRatioToMacroOver { get; set; } = default!;
        public virtual int InfillRatioToMacro { get; set; } = default!;
        public virtual int? InfillRatioToMacroOver { get; set; } = default!;
        public virtual int SupportThickRatioToMacro { get; set; } = default!;
        public virtual int? SupportThickRatioToMacroOver { get; set; } = default!;
        public virtual bool DoZHop { get; set; } = default!;
        /// <summary>
        /// A twin holding false is a real override. FixChanges tests HasValue, not the value, so
        /// DoZHopOver set to false turns DoZHop off on commit; only null means no change. The same
        /// holds for the other Do flags in this group.
        /// </summary>
        public virtual bool? DoZHopOver { get; set; } = default!;
        public virtual bool DoAvoidCrossingPerimeters { get; set; } = default!;
        public virtual bool? DoAvoidCrossingPerimetersOver { get; set; } = default!;
        public virtual double AvoidCrossingInnerOffsetCoeff { get; set; } = default!;
        public virtual double? AvoidCrossingInnerOffsetCoeffOver { get; set; } = default!;
        public virtual double AvoidCrossingOuterOffsetCoeff { get; set; } = default!;
        public virtual double? AvoidCrossingOuterOffsetCoeffOver { get; set; } = default!;
        public virtual bool DoRetractOnlyWhenCrossingPerimeters { get; set; } = default!;
        public virtual bool? DoRetractOnlyWhenCrossingPerimetersOver { get; set; } = default!;
        public virtual bool DoRetractOnLayerChange { get; set; } = default!;
        public virtual bool? DoRetractOnLayerChangeOver { get; set; } = default!;
        public virtual bool DoCoastAtEnd { get; set; } = default!;
        public virtual bool? DoCoastAtEndOver { get; set; } = default!;
        public virtual bool DoWipeNozzle { get; set; } = default!;
        public virtual bool? DoWipeNozzleOver { get; set; } = default!;
        public virtual double InfillExtensionIntoPerimeters { get; set; } = default!;
        public virtual double? InfillExtensionIntoPerimetersOver { get; set; } = default!;
        /// <summary>
        /// An int, unlike the double settings around it; its twin is committed only by FixChanges.
        /// </summary>
        public virtual int MinLayerTimeForSlowing { get; set; } = default!;
        public virtual int? MinLayerTimeForSlowingOver { get; set; } = default!;
        public virtual double TrimGapRatio { get; set; } = default!;
        public virtual double? TrimGapRatioOver { get; set; } = default!;

        //step 8 - Special
        public virtual string StartGCode { get; set; } = default!;
        /// <summary>
        /// The text settings start null through default!, and Create replaces that with
        /// limits.StartGCode.DefaultValue and the matching entries for EndGCode and Description.
        /// Their twins, like NameOver, are committed by a null test, and the override replaces the
        /// whole text rather than being merged into it.
        /// </summary>
        public virtual string? StartGCodeOver { get; set; } = default!;
        public virtual string EndGCode { get; set; } = default!;
        public virtual string? EndGCodeOver { get; set; } = default!;
        public virtual string Description { get; set; } = default!;
        public virtual string? DescriptionOver { get; set; } = default!;
        public virtual bool GenerateOverhangInsets { get; set; } = default!;
        /// <summary>
        /// The overhang twins are cleared in a region of their own in ResetChanges, and
        /// FixChangesSetup commits none of them.
        /// </summary>
        public virtual bool? GenerateOverhangInsetsOver { get; set; } = default!;
        public virtual double OverhangInsetPFlowMultiplier { get; set; } = default!;
        public virtual double? OverhangInsetPFlowMultiplierOver { get; set; } = default!;
        public virtual int OverhangInsetPSpeed { get; set; } = default!;
        public virtual int? OverhangInsetPSpeedOver { get; set; } = default!;
        public virtual bool GenerateOverhangInfill { get; set; } = default!;
        public virtual bool? GenerateOverhangInfillOver { get; set; } = default!;
        /// <summary>
        /// A signed int, so a negative shift can be stored; the class applies no bounds to it.
        /// </summary>
        public virtual int OverhangInfillTemperatureShift { get; set; } = default!;
        public virtual int? OverhangInfillTemperatureShiftOver { get; set; } = default!;
        public virtual double OverhangInfillPExtrusionMult { get; set; } = default!;
        public virtual double? OverhangInfillPExtrusionMultOver { get; set; } = default!;
        public virtual int OverhangInfillPSpeed { get; set; } = default!;
        public virtual int? OverhangInfillPSpeedOver { get; set; } = default!;
        public virtual int OverhangInfillPFanSpeed { get; set; } = default!;
        /// <summary>
        /// The fan speed and the flag below are separate settings with separate twins, so
        /// FixChanges can commit a pending fan speed while the override flag keeps its old value,
        /// or the other way round.
        /// </summary>
        public virtual int? OverhangInfillPFanSpeedOver { get; set; } = default!;
        public virtual bool OverhangInfillPOverrideFanSpeed { get; set; } = default!;
        public virtual bool? OverhangInfillPOverrideFanSpeedOver { get; set; } = default!;

        #region Inset X0P

        public virtual double InsetXPExtrusionMultP { get; set; } = default!;
        public virtual double? InsetXPExtrusionMultPOver { get; set; } = default!;
        public virtual double InsetXPEWCoeff { get; set; } = default!;
        public virtual double? InsetXPEWCoeffOver { get; set; } = default!;
        /// <summary>
        /// InsetXPCountOver is in the setup subset, while the multiplier, coefficient and speed
        /// twins of this region are committed only by FixChanges.
        /// </summary>
        public virtual int InsetXPCount { get; set; } = default!;
        public virtual int? InsetXPCountOver { get; set; } = default!;
        public virtual int InsetXPSpeed { get; set; } = default!;
        public virtual int? InsetXPSpeedOver { get; set; } = default!;
        public virtual bool FiberDoZHopAfterCut { get; set; } = default!;
        public virtual bool? FiberDoZHopAfterCutOver { get; set; } = default!;
        /// <summary>
        /// The property has the same name as its enum type. C# resolves the name from context, so
        /// in the twin's declaration FiberPrintOrder? refers to the enum type, and in the
        /// constructor the left side of the assignment refers to this property.
        /// </summary>
        public virtual FiberPrintOrder FiberPrintOrder { get; set; } = default!;
        public virtual FiberPrintOrder? FiberPrintOrderOver { get; set; } = default!;
        #endregion

        #region Fiber XYZ Feed
        /// <summary>
        /// Nine int speeds grouped as Start, Normal and Finish, each with Max, Min and MinLimit.
        /// Nothing here keeps Min at or below Max or orders the phases, so a committed set can hold
        /// any combination the setters received.
        /// </summary>
        public virtual int FiberStartMaxSpeed { get; set; } = default!;
        public virtual int? FiberStartMaxSpeedOver { get; set; } = default!;
        public virtual int FiberStartMinSpeed { get; set; } = default!;
        public virtual int? FiberStartMinSpeedOver { get; set; } = default!;
        public virtual int FiberStartMinLimitSpeed { get; set; } = default!;
        public virtual int? FiberStartMinLimitSpeedOver { get; set; } = default!;
        public virtual int FiberNormalMaxSpeed { get; set; } = default!;
        public virtual int? FiberNormalMaxSpeedOver { get; set; } = default!;
        public virtual int FiberNormalMinSpeed { get; set; } = default!;
        public virtual int? FiberNormalMinSpeedOver { get; set; } = default!;
        public virtual int FiberNormalMinLimitSpeed { get; set; } = default!;
        public virtual int? FiberNormalMinLimitSpeedOver { get; set; } = default!;
        public virtual int FiberFinishMaxSpeed { get; set; } = default!;
        public virtual int? FiberFinishMaxSpeedOver { get; set; } = default!;
        public virtual int FiberFinishMinSpeed { get; set; } = default!;
        public virtual int? FiberFinishMinSpeedOver { get; set; } = default!;
        public virtual int FiberFinishMinLimitSpeed { get; set; } = default!;
        public virtual int? FiberFinishMinLimitSpeedOver { get; set; } = default!;

        #endregion

        #region Correction

        public virtual bool OverrideCorrectionSegmentSpeed { get; set; } = default!;
        public virtual bool? OverrideCorrectionSegmentSpeedOver { get; set; } = default!;
        /// <summary>
        /// The correction move speed and fiber feedrate are doubles, while the fiber phase speeds
        /// just above are ints; the flag OverrideCorrectionSegmentSpeed is a separate setting and
        /// committing it does not change these two values.
        /// </summary>
        public virtual double CorrectionMoveSpeed { get; set; } = default!;
        public virtual double? CorrectionMoveSpeedOver { get; set; } = default!;
        public virtual double CorrectionMoveFiberFeedrate { get; set; } = default!;
        public virtual double? CorrectionMoveFiberFeedrateOver { get; set; } = default!;
        public virtual double FiberMinRadius { get; set; } = default!;
        public virtual double? FiberMinRadiusOver { get; set; } = default!;
        public virtual double FiberMaxArcSegmentLength { get; set; } = default!;
        public virtual double? FiberMaxArcSegmentLengthOver { get; set; } = default!;
        public virtual double FiberStartLength { get; set; } = default!;
        public virtual double? FiberStartLengthOver { get; set; } = default!;
        public virtual double FiberSlowLength { get; set; } = default!;
        public virtual double? FiberSlowLengthOver { get; set; } = default!;
        public virtual double FiberTensionLength { get; set; } = default!;
        public virtual double? FiberTensionLengthOver { get; set; } = default!;
        public virtual double FiberTensionFeedrate { get; set; } = default!;
        public virtual double? FiberTensionFeedrateOver { get; set; } = default!;
        /// <summary>
        /// Stored as any double; the class does not clamp it, so a value outside zero to one is
        /// kept as given.
        /// </summary>
        public virtual double FiberTensionReleaseFraction { get; set; } = default!;
        public virtual double? FiberTensionReleaseFractionOver { get; set; } = default!;

        #endregion

        #region FiberInfill

        public virtual double FiberAfterCutExtrusionMultP { get; set; } = default!;
        public virtual double? FiberAfterCutExtrusionMultPOver { get; set; } = default!;
        /// <summary>
        /// GenerateFiberInfillOver and InfillFTypeOver are both in the setup subset.
        /// FixChangesSetup commits the fiber infill flag in its Inset + Fiber region, then the type
        /// further down, and ResetChangesSetup clears both.
        /// </summary>
        public virtual bool GenerateFiberInfill { get; set; } = default!;
        public virtual bool? GenerateFiberInfillOver { get; set; } = default!;
        public virtual FiberInfillType InfillFType { get; set; } = default!;
        public virtual FiberInfillType? InfillFTypeOver { get; set; } = default!;
        /// <summary>
        /// Each fiber infill pattern (Rhombic, Anisogrid, Isogrid, Tetragrid) keeps its own density
        /// and angle settings, so changing InfillFType does not carry a density from one pattern to
        /// another. All the density and angle twins of these four patterns are in the setup subset.
        /// </summary>
        public virtual int InfillFRhombicFillDensity { get; set; } = default!;
        public virtual int? InfillFRhombicFillDensityOver { get; set; } = default!;
        public virtual int InfillFRhombicFirstRibAngle { get; set; } = default!;
        public virtual int? InfillFRhombicFirstRibAngleOver { get; set; } = default!;
        public virtual int InfillFRhombicSecondRibAngle { get; set; } = default!;
        public virtual int? InfillFRhombicSecondRibAngleOver { get; set; } = default!;
        public virtual int InfillFAnisogridFillDensity { get; set; } = default!;
        public virtual int? InfillFAnisogridFillDensityOver { get; set; } = default!;
        public virtual int InfillFAnisogridFillAngle { get; set; } = default!;
        public virtual int? InfillFAnisogridFillAngleOver { get; set; } = default!;
        public virtual int InfillFAnisogridRibsAngle { get; set; } = default!;
        public virtual int? InfillFAnisogridRibsAngleOver { get; set; } = default!;
        public virtual int InfillFIsogridFillDensity { get; set; } = default!;
        public virtual int? InfillFIsogridFillDensityOver { get; set; } = default!;
        public virtual int InfillFIsogridFillAngle { get; set; } = default!;
        public virtual int? InfillFIsogridFillAngleOver { get; set; } = default!;
        public virtual int InfillFTetragridFillDensity { get; set; } = default!;
        public virtual int? InfillFTetragridFillDensityOver { get; set; } = default!;
        public virtual int InfillFTetragridFillAngle { get; set; } = default!;
        public virtual int? InfillFTetragridFillAngleOver { get; set; } = default!;
        public virtual int InfillFTetragridRibsAngle { get; set; } = default!;
        public virtual int? InfillFTetragridRibsAngleOver { get; set; } = default!;
        public virtual int InfillFTetragridSideAngle { get; set; } = default!;
        public virtual int? InfillFTetragridSideAngleOver { get; set; } = default!;
        /// <summary>
        /// Held as raw text; nothing in this class parses or checks it, and CheckAngles is not
        /// called on it here.
        /// </summary>
        public virtual string InfillFSolidAngleList { get; set; } = default!;
        /// <summary>
        /// Declared without a question mark, yet used as a nullable twin: the constructor takes a
        /// string? for it, FixChanges and FixChangesSetup apply it only when it is not null, and
        /// both reset methods set it to null. A null here means no pending list.
        /// </summary>
        public virtual string InfillFSolidAngleListOver { get; set; } = default!;
        public virtual AnisogridRibPlacement InfillFAnisogridRibPlacement { get; set; } = default!;
        /// <summary>
        /// Tested with != null in FixChanges, which for a nullable enum means the same as HasValue.
        /// Unlike the pattern density and angle twins above, it is not in the setup subset, so it
        /// is applied only by FixChanges.
        /// </summary>
        public virtual AnisogridRibPlacement? InfillFAnisogridRibPlacementOver { get; set; } = default!;

        #endregion

        #region Inset + Fiber = InsetXF

        public virtual bool GenerateFiberPerimeters { get; set; } = default!;
        /// <summary>
        /// GenerateFiberPerimetersOver is the first twin FixChangesSetup commits. It is a different
        /// setting from MustGenerateFiberPerimeters in the Expert region, whose twin is committed
        /// only by FixChanges.
        /// </summary>
        public virtual bool? GenerateFiberPerimetersOver { get; set; } = default!;
        /// <summary>
        /// Four counts follow whose twins are all in the setup subset; together with
        /// Inset0CountOver and InsetXPCountOver, FixChangesSetup commits six inset counts in one
        /// call.
        /// </summary>
        public virtual int InsetFOuterCount { get; set; } = default!;
        public virtual int? InsetFOuterCountOver { get; set; } = default!;
        public virtual int InsetFInnerCount { get; set; } = default!;
        public virtual int? InsetFInnerCountOver { get; set; } = default!;
        public virtual int InsetXPOuterWithFiberCount { get; set; } = default!;
        public virtual int? InsetXPOuterWithFiberCountOver { get; set; } = default!;
        public virtual int InsetXPInnerWithFiberCount { get; set; } = default!;
        public virtual int? InsetXPInnerWithFiberCountOver { get; set; } = default!;
        /// <summary>
        /// The constructor fills this from a parameter spelled insetXfew, and InsetXPEWCoeff from
        /// insetXpewCoeff; positional calls are matched by position, so the parameter spelling does
        /// not affect which property receives a value.
        /// </summary>
        public virtual double InsetXFEW { get; set; } = default!;
        public virtual double? InsetXFEWOver { get; set; } = default!;
        public virtual double InsetXFExtrusionFPercent { get; set; } = default!;
        public virtual double? InsetXFExtrusionFPercentOver { get; set; } = default!;
        public virtual double InsetXFSpeedCoeff { get; set; } = default!;
        public virtual double? InsetXFSpeedCoeffOver { get; set; } = default!;
        public virtual double MinimumPerimeterLength { get; set; } = default!;
        public virtual double? MinimumPerimeterLengthOver { get; set; } = default!;
        public virtual bool GenerateSkirt { get; set; } = default!;
        /// <summary>
        /// GenerateSkirtOver is in the setup subset; the skirt multiplier, distance and loop twins
        /// are not. Example: with GenerateSkirtOver true and SkirtLoopsOver 3, FixChangesSetup
        /// turns GenerateSkirt on and clears its twin, while SkirtLoopsOver keeps 3 until
        /// FixChanges.
        /// </summary>
        public virtual bool? GenerateSkirtOver { get; set; } = default!;
        public virtual double SkirtExtrusionMultP { get; set; } = default!;
        public virtual double? SkirtExtrusionMultPOver { get; set; } = default!;
        public virtual double SkirtDistance { get; set; } = default!;
        public virtual double? SkirtDistanceOver { get; set; } = default!;
        public virtual int SkirtLoops { get; set; } = default!;
        public virtual int? SkirtLoopsOver { get; set; } = default!;
        #endregion

        #region Solid
        /// <summary>
        /// The fiber solid settings here (EW, ExtrusionFPercent, SpeedCoeff, MinSegmentLength,
        /// ExtendIntoPerimeters) mirror the fiber cellular group near the top but are separate
        /// properties with separate twins, so committing one group never changes the other.
        /// </summary>
        public virtual double InfillFSolidEW { get; set; } = default!;
        public virtual double? InfillFSolidEWOver { get; set; } = default!;
        public virtual double InfillFSolidExtrusionFPercent { get; set; } = default!;
        public virtual double? InfillFSolidExtrusionFPercentOver { get; set; } = default!;
        public virtual double InfillFSolidSpeedCoeff { get; set; } = default!;
        public virtual double? InfillFSolidSpeedCoeffOver { get; set; } = default!;
        public virtual double InfillFSolidMinSegmentLength { get; set; } = default!;
        public virtual double? InfillFSolidMinSegmentLengthOver { get; set; } = default!;
        public virtual double InfillFSolidExtendIntoPerimeters { get; set; } = default!;
        public virtual double? InfillFSolidExtendIntoPerimetersOver { get; set; } = default!;
        public virtual double InfillPSolidExtrusionMultP { get; set; } = default!;
        public virtual double? InfillPSolidExtrusionMultPOver { get; set; } = default!;
        public virtual double InfillPSolidEWCoeff { get; set; } = default!;
        public virtual double? InfillPSolidEWCoeffOver { get; set; } = default!;
        /// <summary>
        /// The only setting of this region whose twin is in the setup subset. Create reads its
        /// default from limits.InfillPSolidBottomTopLayerCount, an entry whose name differs from
        /// this property's, so that mapping has to be kept in step by hand.
        /// </summary>
        public virtual int InfillSBottomTopLayerCount { get; set; } = default!;
        public virtual int? InfillSBottomTopLayerCountOver { get; set; } = default!;
        /// <summary>
        /// Like the cellular fill angle, the solid fill angle and its step are doubles, while the
        /// support fill angle below is an int.
        /// </summary>
        public virtual double InfillPSolidFillAngle { get; set; } = default!;
        public virtual double? InfillPSolidFillAngleOver { get; set; } = default!;
        public virtual double InfillPSolidFillAngleStep { get; set; } = default!;
        public virtual double? InfillPSolidFillAngleStepOver { get; set; } = default!;
        public virtual bool InfillPSolidDoThinLayersOnTop { get; set; } = default!;
        public virtual bool? InfillPSolidDoThinLayersOnTopOver { get; set; } = default!;
        public virtual int InfillPSolidSpeed { get; set; } = default!;
        public virtual int? InfillPSolidSpeedOver { get; set; } = default!;

        #endregion

        #region Support
        /// <summary>
        /// GenerateSupportOver is in the setup subset and is the last twin FixChangesSetup commits
        /// before it calls ResetChangesSetup; the rest of the support twins are committed only by
        /// FixChanges.
        /// </summary>
        public virtual bool GenerateSupport { get; set; } = default!;
        public virtual bool? GenerateSupportOver { get; set; } = default!;
        public virtual double SupportExtrusionMultP { get; set; } = default!;
        public virtual double? SupportExtrusionMultPOver { get; set; } = default!;
        public virtual double SupportEWCoeff { get; set; } = default!;
        public virtual double? SupportEWCoeffOver { get; set; } = default!;
        /// <summary>
        /// The main support fill uses SupportInfillType, a different enum from the
        /// InterfaceSupportInfillType used by the interface fill, so the two types cannot be
        /// assigned to each other without a cast.
        /// </summary>
        public virtual SupportInfillType SupportFillType { get; set; } = default!;
        public virtual SupportInfillType? SupportFillTypeOver { get; set; } = default!;
        public virtual int SupportFillDensity { get; set; } = default!;
        public virtual int? SupportFillDensityOver { get; set; } = default!;
        public virtual int SupportFillAngle { get; set; } = default!;
        public virtual int? SupportFillAngleOver { get; set; } = default!;
        public virtual int SupportShellLoopsCount { get; set; } = default!;
        public virtual int? SupportShellLoopsCountOver { get; set; } = default!;
        public virtual int SupportSpeed { get; set; } = default!;
        public virtual int? SupportSpeedOver { get; set; } = default!;
        public virtual bool SupportDoAirgaps { get; set; } = default!;
        public virtual bool? SupportDoAirgapsOver { get; set; } = default!;
        /// <summary>
        /// The air gaps are ints while SupportXYDistance is a double. SupportDoAirgaps is a
        /// separate flag, and nothing here sets the gaps to zero when that flag is false.
        /// </summary>
        public virtual int SupportAirGapTop { get; set; } = default!;
        public virtual int? SupportAirGapTopOver { get; set; } = default!;
        public virtual int SupportAirGapBottom { get; set; } = default!;
        public virtual int? SupportAirGapBottomOver { get; set; } = default!;
        public virtual double SupportXYDistance { get; set; } = default!;
        public virtual double? SupportXYDistanceOver { get; set; } = default!;
        public virtual double SupportExpansion { get; set; } = default!;
        public virtual double? SupportExpansionOver { get; set; } = default!;
        public virtual double SelfSupportDistanceCoeff { get; set; } = default!;
        public virtual double? SelfSupportDistanceCoeffOver { get; set; } = default!;
        public virtual bool GenerateInternalSupport { get; set; } = default!;
        public virtual bool? GenerateInternalSupportOver { get; set; } = default!;
        public virtual bool GenerateWipeTower { get; set; } = default!;
        public virtual bool? GenerateWipeTowerOver { get; set; } = default!;
        /// <summary>
        /// The wipe tower position and size are four independent doubles, each with its own twin;
        /// committing a new X leaves Y, width and length as they were, and no bound keeps the tower
        /// inside any area.
        /// </summary>
        public virtual double WipeTowerPosX { get; set; } = default!;
        public virtual double? WipeTowerPosXOver { get; set; } = default!;
        public virtual double WipeTowerPosY { get; set; } = default!;
        public virtual double? WipeTowerPosYOver { get; set; } = default!;
        public virtual double WipeTowerWidth { get; set; } = default!;
        public virtual double? WipeTowerWidthOver { get; set; } = default!;
        public virtual double WipeTowerLength { get; set; } = default!;
        public virtual double? WipeTowerLengthOver { get; set; } = default!;
        public virtual int WipeTowerLoopsCount { get; set; } = default!;
        public virtual int? WipeTowerLoopsCountOver { get; set; } = default!;
        public virtual int WipeTowerBrimLoopsCount { get; set; } = default!;
        public virtual int? WipeTowerBrimLoopsCountOver { get; set; } = default!;

        #endregion
        
        #region Cutting  
        public virtual bool EnableArcFitting { get; set; } = default!;
        /// <summary>
        /// Its twin is committed only by FixChanges and cleared in the Inset + Fiber region of
        /// ResetChanges.
        /// </summary>
        public virtual bool? EnableArcFittingOver { get; set; } = default!;
        #endregion
        
        #region Expert
        public virtual bool IsSpiralVase { get; set; } = default!;
        public virtual bool? IsSpiralVaseOver { get; set; } = default!;
        /// <summary>
        /// An int with its own twin; like the other Expert settings, its twin is not in the setup
        /// subset.
        /// </summary>
        public virtual int InsetXFCalcOrder { get; set; } = default!;
        public virtual int? InsetXFCalcOrderOver { get; set; } = default!;
        public virtual bool MustGenerateFiberPerimeters { get; set; } = default!;
        public virtual bool? MustGenerateFiberPerimetersOver { get; set; } = default!;
        #endregion

        /// <summary>
        /// Not virtual and without a twin. Neither constructor nor Create assigns it, so it stays
        /// null from the default! initializer until a caller sets it, and none of the commit or
        /// reset methods touch it.
        /// </summary>
        public IEnumerable<ProfileMaterial> ProfileMaterials { get; set; } = default!;

        

        /// <summary>
        /// Leaves every property at its initializer value, meaning zero, false, an enum's zero
        /// value or null, with Id at its default. Being protected, only this class and derived
        /// types can call it.
        /// </summary>
        protected Profile() { }

        /// <summary>
        /// Sets only the Id. Create calls it and then assigns the base values in an object
        /// initializer, which runs after this body has finished.
        /// </summary>
        public Profile(Guid id) {
            Id = id;
        }

        /// <summary>
        /// Takes each base value followed by its twin in declaration order and copies them
        /// unchanged, with no range checks and no defaults filled in. Many neighbouring parameters
        /// share a type, so swapping two of them still compiles and stores values in the wrong
        /// properties; named arguments avoid that. ProfileMaterials is not a parameter, so it stays
        /// null after this constructor.
        /// </summary>
        public Profile(Guid id, Edition edition, bool isBelmetoApproved, int version, string name, string nameOver,
            bool isUniversal, bool? isUniversalOver, bool generateBrim, bool? generateBrimOver,
            bool generateBrimInHoles, bool? generateBrimInHolesOver, double brimEWCoeff, double? brimEWCoeffOver,
            double brimExtrusionMultP, double? brimExtrusionMultPOver, int brimLoops, int? brimLoopsOver,
            double brimDistanceToPart, double? brimDistanceToPartOver,
            double infillFCellularEW, double? infillFCellularEWOver, double infillFCellularExtrusionFPercent,
            double? infillFCellularExtrusionFPercentOver,
            double infillFCellularSpeedCoeff, double? infillFCellularSpeedCoeffOver,
            double infillFCellularMinSegmentLength, double? infillFCellularMinSegmentLengthOver,
            double infillFCellularExtendIntoPerimeters, double? infillFCellularExtendIntoPerimetersOver,
            double infillPCellularExtrusionMultP, double? infillPCellularExtrusionMultPOver,
            double infillPCellularEWCoeff, double? infillPCellularEWCoeffOver,
            InfillType infillPCellularFillType, InfillType? infillPCellularFillTypeOver, int infillPCellularFillDensity,
            int? infillPCellularFillDensityOver, double infillPCellularFillAngle, double? infillPCellularFillAngleOver,
            double infillPCellularFillAngleStep, double? infillPCellularFillAngleStepOver,
            int infillPCellularSpeed, int? infillPCellularSpeedOver,
            double inset0ExtrusionMultP, double? inset0ExtrusionMultPOver, double inset0EWCoeff, double? inset0EWCoeffOver,
            int inset0Count, int? inset0CountOver, int inset0Speed, int? inset0SpeedOver,
            double outerContourExpansion, double? outerContourExpansionOver,
            double holesExpansion, double? holesExpansionOver,
            double flExtrusionMultP, double? flExtrusionMultPOver, double flewCoeff, double? flewCoeffOver,
            double flThickness, double? flThicknessOver, int flSpeed, int? flSpeedOver, double fiberFlExtrusionMultP,
            double? fiberFlExtrusionMultPOver, double fiberFlewCoeff, double? fiberFlewCoeffOver,
            double fiberFlThickness, double? fiberFlThicknessOver, double fiberFLSpeedCoeff, 
            double? fiberFLSpeedCoeffOver,
            bool generateSupportTopInterface, bool? generateSupportTopInterfaceOver,
            bool generateSupportBottomInterface, bool? generateSupportBottomInterfaceOver,
            int supportTopInterfaceLayerCount, int? supportTopInterfaceLayerCountOver,
            int supportBottomInterfaceLayerCount, int? supportBottomInterfaceLayerCountOver,
            double supportInterfaceExtrusionMultrP, double? supportInterfaceExtrusionMultrPOver,
            int supportInterfaceShellLoopsCount, int? supportInterfaceShellLoopsCountOver,
            double supportInterfaceEWCoeff, double? supportInterfaceEWCoeffOver,
            int supportInterfaceFillDensity, int? supportInterfaceFillDensityOver,
            int supportInterfaceSpeed, int? supportInterfaceSpeedOver,
            InterfaceSupportInfillType supportInterfaceFillType, InterfaceSupportInfillType? supportInterfaceFillTypeOver,
            double macroLayerHeight, double? macroLayerHeightOver,
            int inset0RatioToMacro, int? inset0RatioToMacroOver,
            int insetXPRatioToMacro, int? insetXPRatioToMacroOver,
            int infillRatioToMacro, int? infillRatioToMacroOver,
            int supportThickRatioToMacro, int? supportThickRatioToMacroOver,
            bool doZHop, bool? doZHopOver, bool doAvoidCrossingPerimeters, bool? doAvoidCrossingPerimetersOver,
            double avoidCrossingInnerOffsetCoeff, double? avoidCrossingInnerOffsetCoeffOver,
            double avoidCrossingOuterOffsetCoeff, double? avoidCrossingOuterOffsetCoeffOver,
            bool doRetractOnlyWhenCrossingPerimeters, bool? doRetractOnlyWhenCrossingPerimetersOver,
            bool doRetractOnLayerChange, bool? doRetractOnLayerChangeOver, 
            bool doCoastAtEnd, bool? doCoastAtEndOver, bool doWipeNozzle, bool? doWipeNozzleOver,
            double infillExtensionIntoPerimeters, double? infillExtensionIntoPerimetersOver,
            int minLayerTimeForSlowing, int? minLayerTimeForSlowingOver,
            double trimGapRatio, double? trimGapRatioOver,
            string startGCode, string? startGCodeOver, string endGCode, string? endGCodeOver,
            string description, string? descriptionOver,
            bool generateOverhangInsets, bool? generateOverhangInsetsOver,
            double overhangInsetPFlowMultiplier, double? overhangInsetPFlowMultiplierOver,
            int overhangInsetPSpeed, int? overhangInsetPSpeedOver,
            bool generateOverhangInfill, bool? generateOverhangInfillOver,
            int overhangInfillTemperatureShift, int? overhangInfillTemperatureShiftOver,
            double overhangInfillPExtrusionMult, double? overhangInfillPExtrusionMultOver,
            int overhangInfillPSpeed, int? overhangInfillPSpeedOver,
            int overhangInfillPFanSpeed, int? overhangInfillPFanSpeedOver, bool overhangInfillPOverrideFanSpeed, 
            bool? overhangInfillPOverrideFanSpeedOver,
            double insetXPExtrusionMultP, double? insetXPExtrusionMultPOver, 
            double insetXpewCoeff, double? insetXpewCoeffOver, int insetXPCount, int? insetXPCountOver, 
            int insetXPSpeed, int? insetXPSpeedOver, bool fiberDoZHopAfterCut, bool? fiberDoZHopAfterCutOver,
            FiberPrintOrder fiberPrintOrder, FiberPrintOrder? fiberPrintOrderOver,
            int fiberStartMaxSpeed, int? fiberStartMaxSpeedOver,
            int fiberStartMinSpeed, int? fiberStartMinSpeedOver,
            int fiberStartMinLimitSpeed, int? fiberStartMinLimitSpeedOver,
            int fiberNormalMaxSpeed, int? fiberNormalMaxSpeedOver,
            int fiberNormalMinSpeed, int? fiberNormalMinSpeedOver,
            int fiberNormalMinLimitSpeed, int? fiberNormalMinLimitSpeedOver,
            int fiberFinishMaxSpeed, int? fiberFinishMaxSpeedOver,
            int fiberFinishMinSpeed, int? fiberFinishMinSpeedOver,
            int fiberFinishMinLimitSpeed, int? fiberFinishMinLimitSpeedOver,
            bool overrideCorrectionSegmentSpeed, bool? overrideCorrectionSegmentSpeedOver,
            double correctionMoveSpeed, double? correctionMoveSpeedOver,
            double correctionMoveFiberFeedrate, double? correctionMoveFiberFeedrateOver,
            double fiberMinRadius, double? fiberMinRadiusOver,
            double fiberMaxArcSegmentLength, double? fiberMaxArcSegmentLengthOver,
            double fiberStartLength, double? fiberStartLengthOver,
            double fiberSlowLength, double? fiberSlowLengthOver,
            double fiberTensionLength, double? fiberTensionLengthOver,
            double fiberTensionFeedrate, double? fiberTensionFeedrateOver,
            double fiberTensionReleaseFraction, double? fiberTensionReleaseFractionOver,
            double fiberAfterCutExtrusionMultP, double? fiberAfterCutExtrusionMultPOver,
            bool generateFiberInfill, bool? generateFiberInfillOver,
            FiberInfillType infillFType, FiberInfillType? infillFTypeOver,
            int infillFRhombicFillDensity, int? infillFRhombicFillDensityOver,
            int infillFRhombicFirstRibAngle, int? infillFRhombicFirstRibAngleOver,
            int infillFRhombicSecondRibAngle, int? infillFRhombicSecondRibAngleOver,
            int infillFAnisogridFillDensity, int? infillFAnisogridFillDensityOver,
            int infillFAnisogridFillAngle, int? infillFAnisogridFillAngleOver,
            int infillFAnisogridRibsAngle, int? infillFAnisogridRibsAngleOver,
            int infillFIsogridFillDensity, int? infillFIsogridFillDensityOver,
            int infillFIsogridFillAngle, int? infillFIsogridFillAngleOver,
            int infillFTetragridFillDensity, int? infillFTetragridFillDensityOver,
            int infillFTetragridFillAngle, int? infillFTetragridFillAngleOver,
            int infillFTetragridRibsAngle, int? infillFTetragridRibsAngleOver, 
            int infillFTetragridSideAngle, int? infillFTetragridSideAngleOver,
            string infillFSolidAngleList, string? infillFSolidAngleListOver, 
            AnisogridRibPlacement infillFAnisogridRibPlacement, AnisogridRibPlacement? infillFAnisogridRibPlacementOver,
            bool generateFiberPerimeters, bool? generateFiberPerimetersOver,
            int insetFOuterCount, int? insetFOuterCountOver, 
            int insetFInnerCount, int? insetFInnerCountOver,
            int insetXPOuterWithFiberCount, int? insetXPOuterWithFiberCountOver,
            int insetXPInnerWithFiberCount, int? insetXPInnerWithFiberCountOver,
            double insetXfew, double? insetXfewOver,
            double insetXFExtrusionFPercent, double? insetXFExtrusionFPercentOver,
            double insetXFSpeedCoeff, double? insetXFSpeedCoeffOver,
            double minimumPerimeterLength, double? minimumPerimeterLengthOver,
            bool generateSkirt, bool? generateSkirtOver,
            double skirtExtrusionMultP, double? skirtExtrusionMultPOver,
            double skirtDistance, double? skirtDistanceOver,
            int skirtLoops, int? skirtLoopsOver, double infillFSolidEW, 
            double? infillFSolidEWOver,
            double infillFSolidExtrusionFPercent, double? infillFSolidExtrusionFPercentOver,
            double infillFSolidSpeedCoeff, double? infillFSolidSpeedCoeffOver,
            double infillFSolidMinSegmentLength, double? infillFSolidMinSegmentLengthOver,
            double infillFSolidExtendIntoPerimeters, double? infillFSolidExtendIntoPerimetersOver,
            double infillPSolidExtrusionMultP, double? infillPSolidExtrusionMultPOver,
            double infillPSolidEWCoeff, double? infillPSolidEWCoeffOver,
            int infillSBottomTopLayerCount, int? infillSBottomTopLayerCountOver,
            double infillPSolidFillAngle, double? infillPSolidFillAngleOver,
            double infillPSolidFillAngleStep, double? infillPSolidFillAngleStepOver,
            bool infillPSolidDoThinLayersOnTop, bool? infillPSolidDoThinLayersOnTopOver,
            int infillPSolidSpeed, int? infillPSolidSpeedOver,
            bool generateSupport, bool? generateSupportOver, double supportExtrusionMultP, 
            double? supportExtrusionMultPOver,
            double supportEWCoeff, double? supportEWCoeffOver,
            SupportInfillType supportFillType, SupportInfillType? supportFillTypeOver,
            int supportFillDensity, int? supportFillDensityOver,
            int supportFillAngle, int? supportFillAngleOver,
            int supportShellLoopsCount, int? supportShellLoopsCountOver,
            int supportSpeed, int? supportSpeedOver,
            bool supportDoAirgaps, bool? supportDoAirgapsOver,
            int supportAirGapTop, int? supportAirGapTopOver,
            int supportAirGapBottom, int? supportAirGapBottomOver,
            double supportXYDistance, double? supportXYDistanceOver,
            double supportExpansion, double? supportExpansionOver,
            double selfSupportDistanceCoeff, double? selfSupportDistanceCoeffOver,
            bool generateInternalSupport, bool? generateInternalSupportOver,
            bool generateWipeTower, bool? generateWipeTowerOver,
            double wipeTowerPosX, double? wipeTowerPosXOver,
            double wipeTowerPosY, double? wipeTowerPosYOver,
            double wipeTowerWidth, double? wipeTowerWidthOver,
            double wipeTowerLength, double? wipeTowerLengthOver,
            int wipeTowerLoopsCount, int? wipeTowerLoopsCountOver,
            int wipeTowerBrimLoopsCount, int? wipeTowerBrimLoopsCountOver,
            bool enableArcFitting, bool? enableArcFittingOver,
            bool isSpiralVase, bool? isSpiralVaseOver, int insetXFCalcOrder, int? insetXFCalcOrderOver,
            bool mustGenerateFiberPerimeters, bool? mustGenerateFiberPerimetersOver) {
            // Id has no setter; this assignment compiles only because it runs inside a
            // constructor.
            Id = id;
            Edition = edition;
            // The private init accessors of Edition and the approval flag accept these assignments
            // because they run during construction.
            IsBelmetoApproved = isBelmetoApproved;
            Version = version;
            Name = name;
            // Stored as given; a non-null value here is a pending rename that the next FixChanges
            // applies to Name and then clears.
            NameOver = nameOver;
            IsUniversal = isUniversal;
            IsUniversalOver = isUniversalOver;
            GenerateBrim = generateBrim;
            GenerateBrimOver = generateBrimOver;
            GenerateBrimInHoles = generateBrimInHoles;
            GenerateBrimInHolesOver = generateBrimInHolesOver;
            BrimEWCoeff = brimEWCoeff;
            BrimEWCoeffOver = brimEWCoeffOver;
            BrimExtrusionMultP = brimExtrusionMultP;
            BrimExtrusionMultPOver = brimExtrusionMultPOver;
            BrimLoops = brimLoops;
            BrimLoopsOver = brimLoopsOver;
            BrimDistanceToPart = brimDistanceToPart;
            BrimDistanceToPartOver = brimDistanceToPartOver;
            InfillFCellularEW = infillFCellularEW;
            InfillFCellularEWOver = infillFCellularEWOver;
            InfillFCellularExtrusionFPercent = infillFCellularExtrusionFPercent;
            InfillFCellularExtrusionFPercentOver = infillFCellularExtrusionFPercentOver;
            InfillFCellularSpeedCoeff = infillFCellularSpeedCoeff;
            InfillFCellularSpeedCoeffOver = infillFCellularSpeedCoeffOver;
            InfillFCellularMinSegmentLength = infillFCellularMinSegmentLength;
            InfillFCellularMinSegmentLengthOver = infillFCellularMinSegmentLengthOver;
            InfillFCellularExtendIntoPerimeters = infillFCellularExtendIntoPerimeters;
            InfillFCellularExtendIntoPerimetersOver = infillFCellularExtendIntoPerimetersOver;
            InfillPCellularExtrusionMultP = infillPCellularExtrusionMultP;
            InfillPCellularExtrusionMultPOver = infillPCellularExtrusionMultPOver;
            InfillPCellularEWCoeff = infillPCellularEWCoeff;
            InfillPCellularEWCoeffOver = infillPCellularEWCoeffOver;
            InfillPCellularFillType = infillPCellularFillType;
            InfillPCellularFillTypeOver = infillPCellularFillTypeOver;
            InfillPCellularFillDensity = infillPCellularFillDensity;
            InfillPCellularFillDensityOver = infillPCellularFillDensityOver;
            InfillPCellularFillAngle = infillPCellularFillAngle;
            InfillPCellularFillAngleOver = infillPCellularFillAngleOver;
            InfillPCellularFillAngleStep = infillPCellularFillAngleStep;
            InfillPCellularFillAngleStepOver = infillPCellularFillAngleStepOver;
            InfillPCellularSpeed = infillPCellularSpeed;
            InfillPCellularSpeedOver = infillPCellularSpeedOver;
            Inset0ExtrusionMultP = inset0ExtrusionMultP;
            Inset0ExtrusionMultPOver = inset0ExtrusionMultPOver;
            Inset0EWCoeff = inset0EWCoeff;
            Inset0EWCoeffOver = inset0EWCoeffOver;
            Inset0Count = inset0Count;
            Inset0CountOver = inset0CountOver;
            Inset0Speed = inset0Speed;
            Inset0SpeedOver = inset0SpeedOver;
            OuterContourExpansion = outerContourExpansion;
            OuterContourExpansionOver = outerContourExpansionOver;
            HolesExpansion = holesExpansion;
            HolesExpansionOver = holesExpansionOver;
            FLExtrusionMultP = flExtrusionMultP;
            FLExtrusionMultPOver = flExtrusionMultPOver;
            // Parameter flewCoeff feeds FLEWCoeff, and fiberFlewCoeff below feeds FiberFLEWCoeff;
            // the parameter spellings differ from the properties but the mapping is one to one.
            FLEWCoeff = flewCoeff;
            FLEWCoeffOver = flewCoeffOver;
            FLThickness = flThickness;
            FLThicknessOver = flThicknessOver;
            FLSpeed = flSpeed;
            FLSpeedOver = flSpeedOver;
            FiberFLExtrusionMultP = fiberFlExtrusionMultP;
            FiberFLExtrusionMultPOver = fiberFlExtrusionMultPOver;
            FiberFLEWCoeff = fiberFlewCoeff;
            FiberFLEWCoeffOver = fiberFlewCoeffOver;
            FiberFLThickness = fiberFlThickness;
            FiberFLThicknessOver = fiberFlThicknessOver;
            FiberFLSpeedCoeff = fiberFLSpeedCoeff;
            FiberFLSpeedCoeffOver = fiberFLSpeedCoeffOver;
            GenerateSupportTopInterface = generateSupportTopInterface;
            GenerateSupportTopInterfaceOver = generateSupportTopInterfaceOver;
            GenerateSupportBottomInterface = generateSupportBottomInterface;
            GenerateSupportBottomInterfaceOver = generateSupportBottomInterfaceOver;
            SupportTopInterfaceLayerCount = supportTopInterfaceLayerCount;
            SupportTopInterfaceLayerCountOver = supportTopInterfaceLayerCountOver;
            SupportBottomInterfaceLayerCount = supportBottomInterfaceLayerCount;
            SupportBottomInterfaceLayerCountOver = supportBottomInterfaceLayerCountOver;
            SupportInterfaceExtrusionMultrP = supportInterfaceExtrusionMultrP;
            SupportInterfaceExtrusionMultrPOver = supportInterfaceExtrusionMultrPOver;
            SupportInterfaceShellLoopsCount = supportInterfaceShellLoopsCount;
            SupportInterfaceShellLoopsCountOver = supportInterfaceShellLoopsCountOver;
            SupportInterfaceEWCoeff = supportInterfaceEWCoeff;
            SupportInterfaceEWCoeffOver = supportInterfaceEWCoeffOver;
            SupportInterfaceFillDensity = supportInterfaceFillDensity;
            SupportInterfaceFillDensityOver = supportInterfaceFillDensityOver;
            SupportInterfaceSpeed = supportInterfaceSpeed;
            SupportInterfaceSpeedOver = supportInterfaceSpeedOver;
            SupportInterfaceFillType = supportInterfaceFillType;
            SupportInterfaceFillTypeOver = supportInterfaceFillTypeOver;
            // The height and the ratio settings are copied independently; passing a new height
            // here does not alter the ratios passed beside it.
            MacroLayerHeight = macroLayerHeight;
            MacroLayerHeightOver = macroLayerHeightOver;
            Inset0RatioToMacro = inset0RatioToMacro;
            Inset0RatioToMacroOver = inset0RatioToMacroOver;
            InsetXPRatioToMacro = insetXPRatioToMacro;
            InsetXPRatioToMacroOver = insetXPRatioToMacroOver;
            InfillRatioToMacro = infillRatioToMacro;
            InfillRatioToMacroOver = infillRatioToMacroOver;
            SupportThickRatioToMacro = supportThickRatioToMacro;
            SupportThickRatioToMacroOver = supportThickRatioToMacroOver;
            DoZHop = doZHop;
            DoZHopOver = doZHopOver;
            DoAvoidCrossingPerimeters = doAvoidCrossingPerimeters;
            DoAvoidCrossingPerimetersOver = doAvoidCrossingPerimetersOver;
            AvoidCrossingInnerOffsetCoeff = avoidCrossingInnerOffsetCoeff;
            AvoidCrossingInnerOffsetCoeffOver = avoidCrossingInnerOffsetCoeffOver;
            AvoidCrossingOuterOffsetCoeff = avoidCrossingOuterOffsetCoeff;
            AvoidCrossingOuterOffsetCoeffOver = avoidCrossingOuterOffsetCoeffOver;
            DoRetractOnlyWhenCrossingPerimeters = doRetractOnlyWhenCrossingPerimeters;
            DoRetractOnlyWhenCrossingPerimetersOver = doRetractOnlyWhenCrossingPerimetersOver;
            DoRetractOnLayerChange = doRetractOnLayerChange;
            DoRetractOnLayerChangeOver = doRetractOnLayerChangeOver;
            DoCoastAtEnd = doCoastAtEnd;
            DoCoastAtEndOver = doCoastAtEndOver;
            DoWipeNozzle = doWipeNozzle;
            DoWipeNozzleOver = doWipeNozzleOver;
            InfillExtensionIntoPerimeters = infillExtensionIntoPerimeters;
            InfillExtensionIntoPerimetersOver = infillExtensionIntoPerimetersOver;
            MinLayerTimeForSlowing = minLayerTimeForSlowing;
            MinLayerTimeForSlowingOver = minLayerTimeForSlowingOver;
            TrimGapRatio = trimGapRatio;
            TrimGapRatioOver = trimGapRatioOver;
            StartGCode = startGCode;
            StartGCodeOver = startGCodeOver;
            EndGCode = endGCode;
            EndGCodeOver = endGCodeOver;
            Description = description;
            DescriptionOver = descriptionOver;
            GenerateOverhangInsets = generateOverhangInsets;
            GenerateOverhangInsetsOver = generateOverhangInsetsOver;
            OverhangInsetPFlowMultiplier = overhangInsetPFlowMultiplier;
            OverhangInsetPFlowMultiplierOver = overhangInsetPFlowMultiplierOver;
            OverhangInsetPSpeed = overhangInsetPSpeed;
            OverhangInsetPSpeedOver = overhangInsetPSpeedOver;
            GenerateOverhangInfill = generateOverhangInfill;
            GenerateOverhangInfillOver = generateOverhangInfillOver;
            OverhangInfillTemperatureShift = overhangInfillTemperatureShift;
            OverhangInfillTemperatureShiftOver = overhangInfillTemperatureShiftOver;
            OverhangInfillPExtrusionMult = overhangInfillPExtrusionMult;
            OverhangInfillPExtrusionMultOver = overhangInfillPExtrusionMultOver;
            OverhangInfillPSpeed = overhangInfillPSpeed;
            OverhangInfillPSpeedOver = overhangInfillPSpeedOver;
            OverhangInfillPFanSpeed = overhangInfillPFanSpeed;
            OverhangInfillPFanSpeedOver = overhangInfillPFanSpeedOver;
            OverhangInfillPOverrideFanSpeed = overhangInfillPOverrideFanSpeed;
            OverhangInfillPOverrideFanSpeedOver = overhangInfillPOverrideFanSpeedOver;
            InsetXPExtrusionMultP = insetXPExtrusionMultP;
            InsetXPExtrusionMultPOver = insetXPExtrusionMultPOver;
            // Parameter insetXpewCoeff feeds InsetXPEWCoeff; the spelling differs from the
            // property but only position matters to a positional caller.
            InsetXPEWCoeff = insetXpewCoeff;
            InsetXPEWCoeffOver = insetXpewCoeffOver;
            InsetXPCount = insetXPCount;
            InsetXPCountOver = insetXPCountOver;
            InsetXPSpeed = insetXPSpeed;
            InsetXPSpeedOver = insetXPSpeedOver;
            FiberDoZHopAfterCut = fiberDoZHopAfterCut;
            FiberDoZHopAfterCutOver = fiberDoZHopAfterCutOver;
            FiberPrintOrder = fiberPrintOrder;
            FiberPrintOrderOver = fiberPrintOrderOver;
            FiberStartMaxSpeed = fiberStartMaxSpeed;
            FiberStartMaxSpeedOver = fiberStartMaxSpeedOver;
            FiberStartMinSpeed = fiberStartMinSpeed;
            FiberStartMinSpeedOver = fiberStartMinSpeedOver;
            FiberStartMinLimitSpeed = fiberStartMinLimitSpeed;
            FiberStartMinLimitSpeedOver = fiberStartMinLimitSpeedOver;
            FiberNormalMaxSpeed = fiberNormalMaxSpeed;
            FiberNormalMaxSpeedOver = fiberNormalMaxSpeedOver;
            FiberNormalMinSpeed = fiberNormalMinSpeed;
            FiberNormalMinSpeedOver = fiberNormalMinSpeedOver;
            FiberNormalMinLimitSpeed = fiberNormalMinLimitSpeed;
            FiberNormalMinLimitSpeedOver = fiberNormalMinLimitSpeedOver;
            FiberFinishMaxSpeed = fiberFinishMaxSpeed;
            FiberFinishMaxSpeedOver = fiberFinishMaxSpeedOver;
            FiberFinishMinSpeed = fiberFinishMinSpeed;
            FiberFinishMinSpeedOver = fiberFinishMinSpeedOver;
            FiberFinishMinLimitSpeed = fiberFinishMinLimitSpeed;
            FiberFinishMinLimitSpeedOver = fiberFinishMinLimitSpeedOver;
            OverrideCorrectionSegmentSpeed = overrideCorrectionSegmentSpeed;
            OverrideCorrectionSegmentSpeedOver = overrideCorrectionSegmentSpeedOver;
            CorrectionMoveSpeed = correctionMoveSpeed;
            CorrectionMoveSpeedOver = correctionMoveSpeedOver;
            CorrectionMoveFiberFeedrate = correctionMoveFiberFeedrate;
            CorrectionMoveFiberFeedrateOver = correctionMoveFiberFeedrateOver;
            FiberMinRadius = fiberMinRadius;
            FiberMinRadiusOver = fiberMinRadiusOver;
            FiberMaxArcSegmentLength = fiberMaxArcSegmentLength;
            FiberMaxArcSegmentLengthOver = fiberMaxArcSegmentLengthOver;
            FiberStartLength = fiberStartLength;
            FiberStartLengthOver = fiberStartLengthOver;
            FiberSlowLength = fiberSlowLength;
            FiberSlowLengthOver = fiberSlowLengthOver;
            FiberTensionLength = fiberTensionLength;
            FiberTensionLengthOver = fiberTensionLengthOver;
            FiberTensionFeedrate = fiberTensionFeedrate;
            FiberTensionFeedrateOver = fiberTensionFeedrateOver;
            FiberTensionReleaseFraction = fiberTensionReleaseFraction;
            FiberTensionReleaseFractionOver = fiberTensionReleaseFractionOver;
            FiberAfterCutExtrusionMultP = fiberAfterCutExtrusionMultP;
            FiberAfterCutExtrusionMultPOver = fiberAfterCutExtrusionMultPOver;
            GenerateFiberInfill = generateFiberInfill;
            GenerateFiberInfillOver = generateFiberInfillOver;
            InfillFType = infillFType;
            InfillFTypeOver = infillFTypeOver;
            InfillFRhombicFillDensity = infillFRhombicFillDensity;
            InfillFRhombicFillDensityOver = infillFRhombicFillDensityOver;
            InfillFRhombicFirstRibAngle = infillFRhombicFirstRibAngle;
            InfillFRhombicFirstRibAngleOver = infillFRhombicFirstRibAngleOver;
            InfillFRhombicSecondRibAngle = infillFRhombicSecondRibAngle;
            InfillFRhombicSecondRibAngleOver = infillFRhombicSecondRibAngleOver;
            InfillFAnisogridFillDensity = infillFAnisogridFillDensity;
            InfillFAnisogridFillDensityOver = infillFAnisogridFillDensityOver;
            InfillFAnisogridFillAngle = infillFAnisogridFillAngle;
            InfillFAnisogridFillAngleOver = infillFAnisogridFillAngleOver;
            InfillFAnisogridRibsAngle = infillFAnisogridRibsAngle;
            InfillFAnisogridRibsAngleOver = infillFAnisogridRibsAngleOver;
            InfillFIsogridFillDensity = infillFIsogridFillDensity;
            InfillFIsogridFillDensityOver = infillFIsogridFillDensityOver;
            InfillFIsogridFillAngle = infillFIsogridFillAngle;
            InfillFIsogridFillAngleOver = infillFIsogridFillAngleOver;
            InfillFTetragridFillDensity = infillFTetragridFillDensity;
            InfillFTetragridFillDensityOver = infillFTetragridFillDensityOver;
            InfillFTetragridFillAngle = infillFTetragridFillAngle;
            InfillFTetragridFillAngleOver = infillFTetragridFillAngleOver;
            InfillFTetragridRibsAngle = infillFTetragridRibsAngle;
            InfillFTetragridRibsAngleOver = infillFTetragridRibsAngleOver;
            InfillFTetragridSideAngle = infillFTetragridSideAngle;
            InfillFTetragridSideAngleOver = infillFTetragridSideAngleOver;
            InfillFSolidAngleList = infillFSolidAngleList;
            // The string? parameter may be null, which leaves no pending list override; FixChanges
            // then keeps InfillFSolidAngleList as passed just above.
            InfillFSolidAngleListOver = infillFSolidAngleListOver;
            InfillFAnisogridRibPlacement = infillFAnisogridRibPlacement;
            InfillFAnisogridRibPlacementOver = infillFAnisogridRibPlacementOver;
            GenerateFiberPerimeters = generateFiberPerimeters;
            GenerateFiberPerimetersOver = generateFiberPerimetersOver;
            InsetFOuterCount = insetFOuterCount;
            InsetFOuterCountOver = insetFOuterCountOver;
            InsetFInnerCount = insetFInnerCount;
            InsetFInnerCountOver = insetFInnerCountOver;
            InsetXPOuterWithFiberCount = insetXPOuterWithFiberCount;
            InsetXPOuterWithFiberCountOver = insetXPOuterWithFiberCountOver;
            InsetXPInnerWithFiberCount = insetXPInnerWithFiberCount;
            InsetXPInnerWithFiberCountOver = insetXPInnerWithFiberCountOver;
            // Parameter insetXfew feeds InsetXFEW, matching the property by position rather than
            // spelling.
            InsetXFEW = insetXfew;
            InsetXFEWOver = insetXfewOver;
            InsetXFExtrusionFPercent = insetXFExtrusionFPercent;
            InsetXFExtrusionFPercentOver = insetXFExtrusionFPercentOver;
            InsetXFSpeedCoeff = insetXFSpeedCoeff;
            InsetXFSpeedCoeffOver = insetXFSpeedCoeffOver;
            MinimumPerimeterLength = minimumPerimeterLength;
            MinimumPerimeterLengthOver = minimumPerimeterLengthOver;
            GenerateSkirt = generateSkirt;
            GenerateSkirtOver = generateSkirtOver;
            SkirtExtrusionMultP = skirtExtrusionMultP;
            SkirtExtrusionMultPOver = skirtExtrusionMultPOver;
            SkirtDistance = skirtDistance;
            SkirtDistanceOver = skirtDistanceOver;
            SkirtLoops = skirtLoops;
            SkirtLoopsOver = skirtLoopsOver;
            InfillFSolidEW = infillFSolidEW;
            InfillFSolidEWOver = infillFSolidEWOver;
            InfillFSolidExtrusionFPercent = infillFSolidExtrusionFPercent;
            InfillFSolidExtrusionFPercentOver = infillFSolidExtrusionFPercentOver;
            InfillFSolidSpeedCoeff = infillFSolidSpeedCoeff;
            InfillFSolidSpeedCoeffOver = infillFSolidSpeedCoeffOver;
            InfillFSolidMinSegmentLength = infillFSolidMinSegmentLength;
            InfillFSolidMinSegmentLengthOver = infillFSolidMinSegmentLengthOver;
            InfillFSolidExtendIntoPerimeters = infillFSolidExtendIntoPerimeters;
            InfillFSolidExtendIntoPerimetersOver = infillFSolidExtendIntoPerimetersOver;
            InfillPSolidExtrusionMultP = infillPSolidExtrusionMultP;
            InfillPSolidExtrusionMultPOver = infillPSolidExtrusionMultPOver;
            InfillPSolidEWCoeff = infillPSolidEWCoeff;
            InfillPSolidEWCoeffOver = infillPSolidEWCoeffOver;
            InfillSBottomTopLayerCount = infillSBottomTopLayerCount;
            InfillSBottomTopLayerCountOver = infillSBottomTopLayerCountOver;
            InfillPSolidFillAngle = infillPSolidFillAngle;
            InfillPSolidFillAngleOver = infillPSolidFillAngleOver;
            InfillPSolidFillAngleStep = infillPSolidFillAngleStep;
            InfillPSolidFillAngleStepOver = infillPSolidFillAngleStepOver;
            InfillPSolidDoThinLayersOnTop = infillPSolidDoThinLayersOnTop;
            InfillPSolidDoThinLayersOnTopOver = infillPSolidDoThinLayersOnTopOver;
            InfillPSolidSpeed = infillPSolidSpeed;
            InfillPSolidSpeedOver = infillPSolidSpeedOver;
            GenerateSupport = generateSupport;
            GenerateSupportOver = generateSupportOver;
            SupportExtrusionMultP = supportExtrusionMultP;
            SupportExtrusionMultPOver = supportExtrusionMultPOver;
            SupportEWCoeff = supportEWCoeff;
            SupportEWCoeffOver = supportEWCoeffOver;
            SupportFillType = supportFillType;
            SupportFillTypeOver = supportFillTypeOver;
            SupportFillDensity = supportFillDensity;
            SupportFillDensityOver = supportFillDensityOver;
            SupportFillAngle = supportFillAngle;
            SupportFillAngleOver = supportFillAngleOver;
            SupportShellLoopsCount = supportShellLoopsCount;
            SupportShellLoopsCountOver = supportShellLoopsCountOver;
            SupportSpeed = supportSpeed;
            SupportSpeedOver = supportSpeedOver;
            SupportDoAirgaps = supportDoAirgaps;
            SupportDoAirgapsOver = supportDoAirgapsOver;
            SupportAirGapTop = supportAirGapTop;
            SupportAirGapTopOver = supportAirGapTopOver;
            SupportAirGapBottom = supportAirGapBottom;
            SupportAirGapBottomOver = supportAirGapBottomOver;
            SupportXYDistance = supportXYDistance;
            SupportXYDistanceOver = supportXYDistanceOver;
            SupportExpansion = supportExpansion;
            SupportExpansionOver = supportExpansionOver;
            SelfSupportDistanceCoeff = selfSupportDistanceCoeff;
            SelfSupportDistanceCoeffOver = selfSupportDistanceCoeffOver;
            GenerateInternalSupport = generateInternalSupport;
            GenerateInternalSupportOver = generateInternalSupportOver;
            GenerateWipeTower = generateWipeTower;
            GenerateWipeTowerOver = generateWipeTowerOver;
            WipeTowerPosX = wipeTowerPosX;
            WipeTowerPosXOver = wipeTowerPosXOver;
            WipeTowerPosY = wipeTowerPosY;
            WipeTowerPosYOver = wipeTowerPosYOver;
            WipeTowerWidth = wipeTowerWidth;
            WipeTowerWidthOver = wipeTowerWidthOver;
            WipeTowerLength = wipeTowerLength;
            WipeTowerLengthOver = wipeTowerLengthOver;
            WipeTowerLoopsCount = wipeTowerLoopsCount;
            WipeTowerLoopsCountOver = wipeTowerLoopsCountOver;
            WipeTowerBrimLoopsCount = wipeTowerBrimLoopsCount;
            WipeTowerBrimLoopsCountOver = wipeTowerBrimLoopsCountOver;
            EnableArcFitting = enableArcFitting;
            EnableArcFittingOver = enableArcFittingOver;
            IsSpiralVase = isSpiralVase;
            IsSpiralVaseOver = isSpiralVaseOver;
            InsetXFCalcOrder = insetXFCalcOrder;
            InsetXFCalcOrderOver = insetXFCalcOrderOver;
            MustGenerateFiberPerimeters = mustGenerateFiberPerimeters;
            MustGenerateFiberPerimetersOver = mustGenerateFiberPerimetersOver;
        }

        /// <summary>
        /// Commits pending overrides: for each twin that holds a value the base property takes it,
        /// then ResetChanges clears the twins. Example: with BrimLoops 2 and BrimLoopsOver 5, after
        /// the call BrimLoops is 5 and BrimLoopsOver is null; with BrimLoopsOver null, BrimLoops
        /// stays 2. The copy lines are independent, so their order does not change the result, but
        /// ResetChanges has to come last or pending values would be discarded before being applied.
        /// </summary>
        public virtual void FixChanges() {
            // Reference twins (NameOver, StartGCodeOver, EndGCodeOver, DescriptionOver and
            // InfillFSolidAngleListOver) are tested for null; value twins use HasValue. Both mean
            // the same thing: null is the only value that means no change.
            if (NameOver is not null) Name = NameOver;
            // A twin holding false or zero is still applied, since HasValue checks presence rather
            // than the value.
            if (IsUniversalOver.HasValue) IsUniversal = IsUniversalOver.Value;
            if (GenerateBrimOver.HasValue) GenerateBrim = GenerateBrimOver.Value;
            if (GenerateBrimInHolesOver.HasValue) GenerateBrimInHoles = GenerateBrimInHolesOver.Value;
            if (BrimEWCoeffOver.HasValue) BrimEWCoeff = BrimEWCoeffOver.Value;
            if (BrimExtrusionMultPOver.HasValue) BrimExtrusionMultP = BrimExtrusionMultPOver.Value;
            if (BrimLoopsOver.HasValue) BrimLoops = BrimLoopsOver.Value;
            if (BrimDistanceToPartOver.HasValue) BrimDistanceToPart = BrimDistanceToPartOver.Value;
            if (InfillFCellularEWOver.HasValue) InfillFCellularEW = InfillFCellularEWOver.Value;
            // The fiber cellular twins are committed here and nowhere else, because
            // FixChangesSetup does not cover this group.
            if (InfillFCellularExtrusionFPercentOver.HasValue)
                InfillFCellularExtrusionFPercent = InfillFCellularExtrusionFPercentOver.Value;
            if (InfillFCellularSpeedCoeffOver.HasValue) InfillFCellularSpeedCoeff = InfillFCellularSpeedCoeffOver.Value;
            if (InfillFCellularMinSegmentLengthOver.HasValue)
                InfillFCellularMinSegmentLength = InfillFCellularMinSegmentLengthOver.Value;
            if (InfillFCellularExtendIntoPerimetersOver.HasValue)
                InfillFCellularExtendIntoPerimeters = InfillFCellularExtendIntoPerimetersOver.Value;
            if (InfillPCellularExtrusionMultPOver.HasValue)
                InfillPCellularExtrusionMultP = InfillPCellularExtrusionMultPOver.Value;
            if (InfillPCellularEWCoeffOver.HasValue) InfillPCellularEWCoeff = InfillPCellularEWCoeffOver.Value;
            if (InfillPCellularFillTypeOver.HasValue) InfillPCellularFillType = InfillPCellularFillTypeOver.Value;
            if (InfillPCellularFillDensityOver.HasValue) InfillPCellularFillDensity = InfillPCellularFillDensityOver.Value;
            if (InfillPCellularFillAngleOver.HasValue) InfillPCellularFillAngle = InfillPCellularFillAngleOver.Value;
            if (InfillPCellularFillAngleStepOver.HasValue) InfillPCellularFillAngleStep = InfillPCellularFillAngleStepOver.Value;
            if (InfillPCellularSpeedOver.HasValue) InfillPCellularSpeed = InfillPCellularSpeedOver.Value;
            if (Inset0ExtrusionMultPOver.HasValue) Inset0ExtrusionMultP = Inset0ExtrusionMultPOver.Value;
            if (Inset0EWCoeffOver.HasValue) Inset0EWCoeff = Inset0EWCoeffOver.Value;
            if (Inset0CountOver.HasValue) Inset0Count = Inset0CountOver.Value;
            if (Inset0SpeedOver.HasValue) Inset0Speed = Inset0SpeedOver.Value;
            if (OuterContourExpansionOver.HasValue) OuterContourExpansion = OuterContourExpansionOver.Value;
            if (HolesExpansionOver.HasValue) HolesExpansion = HolesExpansionOver.Value;
            if (FLExtrusionMultPOver.HasValue) FLExtrusionMultP = FLExtrusionMultPOver.Value;
            if (FLEWCoeffOver.HasValue) FLEWCoeff = FLEWCoeffOver.Value;
            if (FLThicknessOver.HasValue) FLThickness = FLThicknessOver.Value;
            if (FLSpeedOver.HasValue) FLSpeed = FLSpeedOver.Value;
            if (FiberFLExtrusionMultPOver.HasValue) FiberFLExtrusionMultP = FiberFLExtrusionMultPOver.Value;
            if (FiberFLEWCoeffOver.HasValue) FiberFLEWCoeff = FiberFLEWCoeffOver.Value;
            if (FiberFLThicknessOver.HasValue) FiberFLThickness = FiberFLThicknessOver.Value;
            if (FiberFLSpeedCoeffOver.HasValue) FiberFLSpeedCoeff = FiberFLSpeedCoeffOver.Value;
            if (GenerateSupportTopInterfaceOver.HasValue) GenerateSupportTopInterface = GenerateSupportTopInterfaceOver.Value;
            if (GenerateSupportBottomInterfaceOver.HasValue) GenerateSupportBottomInterface = GenerateSupportBottomInterfaceOver.Value;
            if (SupportTopInterfaceLayerCountOver.HasValue) SupportTopInterfaceLayerCount = SupportTopInterfaceLayerCountOver.Value;
            if (SupportBottomInterfaceLayerCountOver.HasValue) SupportBottomInterfaceLayerCount = SupportBottomInterfaceLayerCountOver.Value;
            if (SupportInterfaceExtrusionMultrPOver.HasValue) SupportInterfaceExtrusionMultrP = SupportInterfaceExtrusionMultrPOver.Value;
            if (SupportInterfaceShellLoopsCountOver.HasValue) SupportInterfaceShellLoopsCount = SupportInterfaceShellLoopsCountOver.Value;
            if (SupportInterfaceEWCoeffOver.HasValue) SupportInterfaceEWCoeff = SupportInterfaceEWCoeffOver.Value;
            if (SupportInterfaceFillDensityOver.HasValue) SupportInterfaceFillDensity = SupportInterfaceFillDensityOver.Value;
            if (SupportInterfaceSpeedOver.HasValue) SupportInterfaceSpeed = SupportInterfaceSpeedOver.Value;
            if (SupportInterfaceFillTypeOver.HasValue) SupportInterfaceFillType = SupportInterfaceFillTypeOver.Value;
            // Example: with MacroLayerHeight 0.2, MacroLayerHeightOver 0.3 and
            // InfillRatioToMacroOver null, the height becomes 0.3 and the infill ratio keeps its
            // old value; no ratio is recomputed from the new height.
            if (MacroLayerHeightOver.HasValue) MacroLayerHeight = MacroLayerHeightOver.Value;
            if (Inset0RatioToMacroOver.HasValue) Inset0RatioToMacro = Inset0RatioToMacroOver.Value;
            if (InsetXPRatioToMacroOver.HasValue) InsetXPRatioToMacro = InsetXPRatioToMacroOver.Value;
            if (InfillRatioToMacroOver.HasValue) InfillRatioToMacro = InfillRatioToMacroOver.Value;
            if (SupportThickRatioToMacroOver.HasValue) SupportThickRatioToMacro = SupportThickRatioToMacroOver.Value;
            if (DoZHopOver.HasValue) DoZHop = DoZHopOver.Value;
            if (DoAvoidCrossingPerimetersOver.HasValue) DoAvoidCrossingPerimeters = DoAvoidCrossingPerimetersOver.Value;
            if (AvoidCrossingInnerOffsetCoeffOver.HasValue)
                AvoidCrossingInnerOffsetCoeff = AvoidCrossingInnerOffsetCoeffOver.Value;
            if (AvoidCrossingOuterOffsetCoeffOver.HasValue)
                AvoidCrossingOuterOffsetCoeff = AvoidCrossingOuterOffsetCoeffOver.Value;
            if (DoRetractOnlyWhenCrossingPerimetersOver.HasValue)
                DoRetractOnlyWhenCrossingPerimeters = DoRetractOnlyWhenCrossingPerimetersOver.Value;
            if (DoRetractOnLayerChangeOver.HasValue) DoRetractOnLayerChange = DoRetractOnLayerChangeOver.Value;
            if (DoCoastAtEndOver.HasValue) DoCoastAtEnd = DoCoastAtEndOver.Value;
            if (DoWipeNozzleOver.HasValue) DoWipeNozzle = DoWipeNozzleOver.Value;
            if (InfillExtensionIntoPerimetersOver.HasValue)
                InfillExtensionIntoPerimeters = InfillExtensionIntoPerimetersOver.Value;
            if (MinLayerTimeForSlowingOver.HasValue) MinLayerTimeForSlowing = MinLayerTimeForSlowingOver.Value;
            if (TrimGapRatioOver.HasValue) TrimGapRatio = TrimGapRatioOver.Value;
            // Each text override replaces its base whole; there is no merging of old and new text.
            if (StartGCodeOver != null) StartGCode = StartGCodeOver;
            if (EndGCodeOver != null) EndGCode = EndGCodeOver;
            if (DescriptionOver != null) Description = DescriptionOver;
            if (GenerateOverhangInsetsOver.HasValue) GenerateOverhangInsets = GenerateOverhangInsetsOver.Value;
            if (OverhangInsetPFlowMultiplierOver.HasValue)
                    OverhangInsetPFlowMultiplier = OverhangInsetPFlowMultiplierOver.Value;
            if (OverhangInsetPSpeedOver.HasValue) OverhangInsetPSpeed = OverhangInsetPSpeedOver.Value;
            if (GenerateOverhangInfillOver.HasValue) GenerateOverhangInfill = GenerateOverhangInfillOver.Value;
            if (OverhangInfillTemperatureShiftOver.HasValue) OverhangInfillTemperatureShift = OverhangInfillTemperatureShiftOver.Value;
            if (OverhangInfillPExtrusionMultOver.HasValue) OverhangInfillPExtrusionMult = OverhangInfillPExtrusionMultOver.Value;
                if (OverhangInfillPSpeedOver.HasValue) OverhangInfillPSpeed = OverhangInfillPSpeedOver.Value;
            if (OverhangInfillPFanSpeedOver.HasValue) OverhangInfillPFanSpeed = OverhangInfillPFanSpeedOver.Value;
            if (OverhangInfillPOverrideFanSpeedOver.HasValue) OverhangInfillPOverrideFanSpeed = OverhangInfillPOverrideFanSpeedOver.Value;
                #region Inset + Fiber
            // The lines from here apply the fiber, inset, infill, skirt, support and wipe tower
            // twins; some of them may already be null if FixChangesSetup ran earlier, in which
            // case their lines change nothing.
            if (InsetXPExtrusionMultPOver.HasValue) InsetXPExtrusionMultP = InsetXPExtrusionMultPOver.Value;
                if (InsetXPEWCoeffOver.HasValue) InsetXPEWCoeff = InsetXPEWCoeffOver.Value;
            if (InsetXPCountOver.HasValue) InsetXPCount = InsetXPCountOver.Value;
            if (InsetXPSpeedOver.HasValue) InsetXPSpeed = InsetXPSpeedOver.Value;
                if (FiberDoZHopAfterCutOver.HasValue) FiberDoZHopAfterCut = FiberDoZHopAfterCutOver.Value;
                if (FiberPrintOrderOver.HasValue) FiberPrintOrder = FiberPrintOrderOver.Value;
            // Each phase speed is committed on its own. Example: FiberNormalMaxSpeed 40 with
            // FiberNormalMinSpeedOver 50 leaves Max at 40 and sets Min to 50; the pair is not
            // compared or reordered here.
            if (FiberStartMaxSpeedOver.HasValue) FiberStartMaxSpeed = FiberStartMaxSpeedOver.Value;
            if (FiberStartMinSpeedOver.HasValue) FiberStartMinSpeed = FiberStartMinSpeedOver.Value;
            if (FiberStartMinLimitSpeedOver.HasValue) FiberStartMinLimitSpeed = FiberStartMinLimitSpeedOver.Value;
            if (FiberNormalMaxSpeedOver.HasValue) FiberNormalMaxSpeed = FiberNormalMaxSpeedOver.Value;
            if (FiberNormalMinSpeedOver.HasValue) FiberNormalMinSpeed = FiberNormalMinSpeedOver.Value;
            if (FiberNormalMinLimitSpeedOver.HasValue) FiberNormalMinLimitSpeed = FiberNormalMinLimitSpeedOver.Value;
            if (FiberFinishMaxSpeedOver.HasValue) FiberFinishMaxSpeed = FiberFinishMaxSpeedOver.Value;
            if (FiberFinishMinSpeedOver.HasValue) FiberFinishMinSpeed = FiberFinishMinSpeedOver.Value;
            if (FiberFinishMinLimitSpeedOver.HasValue) FiberFinishMinLimitSpeed = FiberFinishMinLimitSpeedOver.Value;
            if (OverrideCorrectionSegmentSpeedOver.HasValue) OverrideCorrectionSegmentSpeed = OverrideCorrectionSegmentSpeedOver.Value;
            if (CorrectionMoveSpeedOver.HasValue) CorrectionMoveSpeed = CorrectionMoveSpeedOver.Value;
            if (CorrectionMoveFiberFeedrateOver.HasValue) CorrectionMoveFiberFeedrate = CorrectionMoveFiberFeedrateOver.Value;
            if (FiberMinRadiusOver.HasValue) FiberMinRadius = FiberMinRadiusOver.Value;
            if (FiberMaxArcSegmentLengthOver.HasValue) FiberMaxArcSegmentLength = FiberMaxArcSegmentLengthOver.Value;
            if (FiberStartLengthOver.HasValue) FiberStartLength = FiberStartLengthOver.Value;
            if (FiberSlowLengthOver.HasValue) FiberSlowLength = FiberSlowLengthOver.Value;
            if (FiberTensionLengthOver.HasValue) FiberTensionLength = FiberTensionLengthOver.Value;
            if (FiberTensionFeedrateOver.HasValue) FiberTensionFeedrate = FiberTensionFeedrateOver.Value;
            if (FiberTensionReleaseFractionOver.HasValue) FiberTensionReleaseFraction = FiberTensionReleaseFractionOver.Value;
            if (FiberAfterCutExtrusionMultPOver.HasValue) FiberAfterCutExtrusionMultP = FiberAfterCutExtrusionMultPOver.Value;
            // If FixChangesSetup already committed this twin, ResetChangesSetup will have nulled
            // it, so it is not applied a second time here.
            if (GenerateFiberInfillOver.HasValue) GenerateFiberInfill = GenerateFiberInfillOver.Value;
            if (InfillFTypeOver.HasValue) InfillFType = InfillFTypeOver.Value;
            if (InfillFRhombicFillDensityOver.HasValue) InfillFRhombicFillDensity = InfillFRhombicFillDensityOver.Value;
            if (InfillFRhombicFirstRibAngleOver.HasValue) InfillFRhombicFirstRibAngle = InfillFRhombicFirstRibAngleOver.Value;
            if (InfillFRhombicSecondRibAngleOver.HasValue) InfillFRhombicSecondRibAngle = InfillFRhombicSecondRibAngleOver.Value;
            if (InfillFAnisogridFillDensityOver.HasValue) InfillFAnisogridFillDensity = InfillFAnisogridFillDensityOver.Value;
            if (InfillFAnisogridFillAngleOver.HasValue) InfillFAnisogridFillAngle = InfillFAnisogridFillAngleOver.Value;
            if (InfillFAnisogridRibsAngleOver.HasValue) InfillFAnisogridRibsAngle = InfillFAnisogridRibsAngleOver.Value;
            if (InfillFIsogridFillDensityOver.HasValue) InfillFIsogridFillDensity = InfillFIsogridFillDensityOver.Value;
            if (InfillFIsogridFillAngleOver.HasValue) InfillFIsogridFillAngle = InfillFIsogridFillAngleOver.Value;
            if (InfillFTetragridFillDensityOver.HasValue) InfillFTetragridFillDensity = InfillFTetragridFillDensityOver.Value;
            if (InfillFTetragridFillAngleOver.HasValue) InfillFTetragridFillAngle = InfillFTetragridFillAngleOver.Value;
            if (InfillFTetragridRibsAngleOver.HasValue) InfillFTetragridRibsAngle = InfillFTetragridRibsAngleOver.Value;
            if (InfillFTetragridSideAngleOver.HasValue) InfillFTetragridSideAngle = InfillFTetragridSideAngleOver.Value;
            // The property is declared non-nullable but can hold null after a reset, so this !=
            // null test is what decides whether the list is replaced.
            if (InfillFSolidAngleListOver != null) InfillFSolidAngleList = InfillFSolidAngleListOver;
            // For a nullable enum this != null test is the same as HasValue.
            if (InfillFAnisogridRibPlacementOver != null) InfillFAnisogridRibPlacement = InfillFAnisogridRibPlacementOver.Value;
            // The fiber perimeter flag and the six inset count twins handled by FixChangesSetup
            // are also committed here, so FixChanges alone is enough to apply them when no setup
            // step ran first.
            if (GenerateFiberPerimetersOver.HasValue) GenerateFiberPerimeters = GenerateFiberPerimetersOver.Value;
            if (InsetFOuterCountOver.HasValue) InsetFOuterCount = InsetFOuterCountOver.Value;
            if (InsetFInnerCountOver.HasValue) InsetFInnerCount = InsetFInnerCountOver.Value;
            if (InsetXPOuterWithFiberCountOver.HasValue) InsetXPOuterWithFiberCount = InsetXPOuterWithFiberCountOver.Value;
            if (InsetXPInnerWithFiberCountOver.HasValue) InsetXPInnerWithFiberCount = InsetXPInnerWithFiberCountOver.Value;
            if (InsetXFEWOver.HasValue) InsetXFEW = InsetXFEWOver.Value;
            if (InsetXFExtrusionFPercentOver.HasValue) InsetXFExtrusionFPercent = InsetXFExtrusionFPercentOver.Value;
            if (InsetXFSpeedCoeffOver.HasValue) InsetXFSpeedCoeff = InsetXFSpeedCoeffOver.Value;
            if (MinimumPerimeterLengthOver.HasValue) MinimumPerimeterLength = MinimumPerimeterLengthOver.Value;
            if (GenerateSkirtOver.HasValue) GenerateSkirt = GenerateSkirtOver.Value;
            if (SkirtExtrusionMultPOver.HasValue) SkirtExtrusionMultP = SkirtExtrusionMultPOver.Value;
            if (SkirtDistanceOver.HasValue) SkirtDistance = SkirtDistanceOver.Value;
            if (SkirtLoopsOver.HasValue) SkirtLoops = SkirtLoopsOver.Value;
            if (InfillFSolidEWOver.HasValue) InfillFSolidEW = InfillFSolidEWOver.Value;
            if (InfillFSolidExtrusionFPercentOver.HasValue) InfillFSolidExtrusionFPercent = InfillFSolidExtrusionFPercentOver.Value;
            if (InfillFSolidSpeedCoeffOver.HasValue) InfillFSolidSpeedCoeff = InfillFSolidSpeedCoeffOver.Value;
            if (InfillFSolidMinSegmentLengthOver.HasValue) InfillFSolidMinSegmentLength = InfillFSolidMinSegmentLengthOver.Value;
            if (InfillFSolidExtendIntoPerimetersOver.HasValue) InfillFSolidExtendIntoPerimeters = InfillFSolidExtendIntoPerimetersOver.Value;
            if (InfillPSolidExtrusionMultPOver.HasValue) InfillPSolidExtrusionMultP = InfillPSolidExtrusionMultPOver.Value;
            if (InfillPSolidEWCoeffOver.HasValue) InfillPSolidEWCoeff = InfillPSolidEWCoeffOver.Value;
            if (InfillSBottomTopLayerCountOver.HasValue) InfillSBottomTopLayerCount = InfillSBottomTopLayerCountOver.Value;
            if (InfillPSolidFillAngleOver.HasValue) InfillPSolidFillAngle = InfillPSolidFillAngleOver.Value;
            if (InfillPSolidFillAngleStepOver.HasValue) InfillPSolidFillAngleStep = InfillPSolidFillAngleStepOver.Value;
            if (InfillPSolidDoThinLayersOnTopOver.HasValue) InfillPSolidDoThinLayersOnTop = InfillPSolidDoThinLayersOnTopOver.Value;
            if (InfillPSolidSpeedOver.HasValue) InfillPSolidSpeed = InfillPSolidSpeedOver.Value;
            // Example: GenerateSupportOver false with SupportSpeedOver 30 sets GenerateSupport to
            // false and SupportSpeed to 30; a setting whose feature is switched off still receives
            // its pending value.
            if (GenerateSupportOver.HasValue) GenerateSupport = GenerateSupportOver.Value;
            if (SupportExtrusionMultPOver.HasValue) SupportExtrusionMultP = SupportExtrusionMultPOver.Value;
            if (SupportEWCoeffOver.HasValue) SupportEWCoeff = SupportEWCoeffOver.Value;
            if (SupportFillTypeOver.HasValue) SupportFillType = SupportFillTypeOver.Value;
            if (SupportFillDensityOver.HasValue) SupportFillDensity = SupportFillDensityOver.Value;
            if (SupportFillAngleOver.HasValue) SupportFillAngle = SupportFillAngleOver.Value;
            if (SupportShellLoopsCountOver.HasValue) SupportShellLoopsCount = SupportShellLoopsCountOver.Value;
            if (SupportSpeedOver.HasValue) SupportSpeed = SupportSpeedOver.Value;
            if (SupportDoAirgapsOver.HasValue) SupportDoAirgaps = SupportDoAirgapsOver.Value;
            if (SupportAirGapTopOver.HasValue) SupportAirGapTop = SupportAirGapTopOver.Value;
            if (SupportAirGapBottomOver.HasValue) SupportAirGapBottom = SupportAirGapBottomOver.Value;
            if (SupportXYDistanceOver.HasValue) SupportXYDistance = SupportXYDistanceOver.Value;
            if (SupportExpansionOver.HasValue) SupportExpansion = SupportExpansionOver.Value;
            if (SelfSupportDistanceCoeffOver.HasValue) SelfSupportDistanceCoeff = SelfSupportDistanceCoeffOver.Value;
            if (GenerateInternalSupportOver.HasValue) GenerateInternalSupport = GenerateInternalSupportOver.Value;
            // Example: WipeTowerPosXOver 10 with WipeTowerPosYOver null moves only X; the Y
            // position, width and length keep their committed values.
            if (GenerateWipeTowerOver.HasValue) GenerateWipeTower = GenerateWipeTowerOver.Value;
            if (WipeTowerPosXOver.HasValue) WipeTowerPosX = WipeTowerPosXOver.Value;
            if (WipeTowerPosYOver.HasValue) WipeTowerPosY = WipeTowerPosYOver.Value;
            if (WipeTowerWidthOver.HasValue) WipeTowerWidth = WipeTowerWidthOver.Value;
            if (WipeTowerLengthOver.HasValue) WipeTowerLength = WipeTowerLengthOver.Value;
            if (WipeTowerLoopsCountOver.HasValue) WipeTowerLoopsCount = WipeTowerLoopsCountOver.Value;
            if (WipeTowerBrimLoopsCountOver.HasValue) WipeTowerBrimLoopsCount = WipeTowerBrimLoopsCountOver.Value;
            // EnableArcFitting, IsSpiralVase, InsetXFCalcOrder and MustGenerateFiberPerimeters
            // close the list; none of their twins is in the setup subset.
            if (EnableArcFittingOver.HasValue) EnableArcFitting = EnableArcFittingOver.Value;
            if (IsSpiralVaseOver.HasValue) IsSpiralVase = IsSpiralVaseOver.Value;
            if (InsetXFCalcOrderOver.HasValue) InsetXFCalcOrder = InsetXFCalcOrderOver.Value;
            if (MustGenerateFiberPerimetersOver.HasValue) MustGenerateFiberPerimeters = MustGenerateFiberPerimetersOver.Value;
                #endregion

            // Clears the twins only after all copies above. A second FixChanges straight after
            // finds nothing pending and changes no base value.
            ResetChanges();
        }


        /// <summary>
        /// Commits only a subset of overrides: the fiber perimeter and fiber infill flags, the six
        /// inset counts, the cellular fill density, the fiber infill type and its pattern densities
        /// and angles, the solid angle list, the bottom and top layer count, and the brim, skirt
        /// and support flags. ResetChangesSetup then clears that same subset. Other twins, such as
        /// BrimLoopsOver or SupportSpeedOver, stay pending for a later FixChanges.
        /// </summary>
        public virtual void FixChangesSetup() {
            #region Inset + Fiber
            if (GenerateFiberPerimetersOver.HasValue) GenerateFiberPerimeters = GenerateFiberPerimetersOver.Value;
            if (GenerateFiberInfillOver.HasValue) GenerateFiberInfill = GenerateFiberInfillOver.Value;
            #endregion

            // Inset0Count and InsetXPCount join the four fiber-related counts below, so the six
            // inset counts commit together.
            if (Inset0CountOver.HasValue) Inset0Count = Inset0CountOver.Value;
            if (InsetXPCountOver.HasValue) InsetXPCount = InsetXPCountOver.Value;
            if (InsetFOuterCountOver.HasValue) InsetFOuterCount = InsetFOuterCountOver.Value;
            if (InsetFInnerCountOver.HasValue) InsetFInnerCount = InsetFInnerCountOver.Value;
            if (InsetXPOuterWithFiberCountOver.HasValue) InsetXPOuterWithFiberCount = InsetXPOuterWithFiberCountOver.Value;
            if (InsetXPInnerWithFiberCountOver.HasValue) InsetXPInnerWithFiberCount = InsetXPInnerWithFiberCountOver.Value;
            // Only the density of the cellular fill is in this subset; its angle, step, type and
            // speed twins are left for FixChanges.
            if (InfillPCellularFillDensityOver.HasValue) InfillPCellularFillDensity = InfillPCellularFillDensityOver.Value;
            if (InfillFTypeOver.HasValue) InfillFType = InfillFTypeOver.Value;
            if (InfillFRhombicFillDensityOver.HasValue) InfillFRhombicFillDensity = InfillFRhombicFillDensityOver.Value;
            if (InfillFRhombicFirstRibAngleOver.HasValue) InfillFRhombicFirstRibAngle = InfillFRhombicFirstRibAngleOver.Value;
            if (InfillFRhombicSecondRibAngleOver.HasValue) InfillFRhombicSecondRibAngle = InfillFRhombicSecondRibAngleOver.Value;
            if (InfillFAnisogridFillDensityOver.HasValue) InfillFAnisogridFillDensity = InfillFAnisogridFillDensityOver.Value;
            if (InfillFAnisogridFillAngleOver.HasValue) InfillFAnisogridFillAngle = InfillFAnisogridFillAngleOver.Value;
            if (InfillFAnisogridRibsAngleOver.HasValue) InfillFAnisogridRibsAngle = InfillFAnisogridRibsAngleOver.Value;
            if (InfillFIsogridFillDensityOver.HasValue) InfillFIsogridFillDensity = InfillFIsogridFillDensityOver.Value;
            if (InfillFIsogridFillAngleOver.HasValue) InfillFIsogridFillAngle = InfillFIsogridFillAngleOver.Value;
            if (InfillFTetragridFillDensityOver.HasValue) InfillFTetragridFillDensity = InfillFTetragridFillDensityOver.Value;
            if (InfillFTetragridFillAngleOver.HasValue) InfillFTetragridFillAngle = InfillFTetragridFillAngleOver.Value;
            if (InfillFTetragridRibsAngleOver.HasValue) InfillFTetragridRibsAngle = InfillFTetragridRibsAngleOver.Value;
            if (InfillFTetragridSideAngleOver.HasValue) InfillFTetragridSideAngle = InfillFTetragridSideAngleOver.Value;
            // The same null test as in FixChanges, because this twin is a string.
            if (InfillFSolidAngleListOver != null) InfillFSolidAngleList = InfillFSolidAngleListOver;
            if (InfillSBottomTopLayerCountOver.HasValue) InfillSBottomTopLayerCount = InfillSBottomTopLayerCountOver.Value;
            if (GenerateBrimOver.HasValue) GenerateBrim = GenerateBrimOver.Value;
            if (GenerateSkirtOver.HasValue) GenerateSkirt = GenerateSkirtOver.Value;
            if (GenerateSupportOver.HasValue) GenerateSupport = GenerateSupportOver.Value;
            // Clears exactly the twins committed above. A twin added to only one of the two
            // methods would either be cleared without being applied or applied and left pending,
            // so the two lists have to change together.
            ResetChangesSetup();
        }

        /// <summary>
        /// Drops the pending overrides without applying them, so the base properties keep their
        /// values. FixChanges calls it after committing; called alone it throws the pending edits
        /// away. Assigning default! to a nullable value type gives null, so each line empties one
        /// twin.
        /// </summary>
        public virtual void ResetChanges() {
            NameOver = null;
            #region SupportInterface
            // The region grouping has no effect on behaviour; the twins could be cleared in any
            // order.
            GenerateSupportTopInterfaceOver = default!;
            GenerateSupportBottomInterfaceOver = default!;
            SupportTopInterfaceLayerCountOver = default!;
            SupportBottomInterfaceLayerCountOver = default!;
            SupportInterfaceExtrusionMultrPOver = default!;
            SupportInterfaceShellLoopsCountOver = default!;
            SupportInterfaceEWCoeffOver = default!;
            SupportInterfaceFillDensityOver = default!;
            SupportInterfaceSpeedOver = default!;
            SupportInterfaceFillTypeOver = default!;
            #endregion

            #region 1stLayer
            // The plain and Fiber first-layer twins are cleared together here.
            FLExtrusionMultPOver = default!;
            FLEWCoeffOver = default!;
            FLThicknessOver = default!;
            FLSpeedOver = default!;
            FiberFLExtrusionMultPOver = default!;
            FiberFLEWCoeffOver = default!;
            FiberFLThicknessOver = default!;
            FiberFLSpeedCoeffOver = default!;
            #endregion

            #region Overhang
            GenerateOverhangInsetsOver = default!;
            OverhangInsetPFlowMultiplierOver = default!;
            OverhangInsetPSpeedOver = default!;
            GenerateOverhangInfillOver = default!;
            OverhangInfillTemperatureShiftOver = default!;
            OverhangInfillPExtrusionMultOver = default!;
            OverhangInfillPSpeedOver = default!;
            OverhangInfillPFanSpeedOver = default!;
            OverhangInfillPOverrideFanSpeedOver = default!;
            #endregion

            #region Interface,Slicing,GCode
            // This block mixes twins from several declaration groups (interface, infill, inset,
            // model settings and the text settings), so a twin's position here does not follow
            // where its property is declared.
            IsUniversalOver = default!;
            GenerateBrimOver = default!;
            GenerateBrimInHolesOver = default!;
            BrimEWCoeffOver = default!;
            BrimExtrusionMultPOver = default!;
            BrimLoopsOver = default!;
            BrimDistanceToPartOver = default!;
            InfillFCellularEWOver = default!;
            InfillFCellularExtrusionFPercentOver = default!;
            InfillFCellularSpeedCoeffOver = default!;
            InfillFCellularMinSegmentLengthOver = default!;
            InfillFCellularExtendIntoPerimetersOver = default!;
            InfillPCellularExtrusionMultPOver = default!;
            InfillPCellularEWCoeffOver = default!;
            InfillPCellularFillTypeOver = default!;
            InfillPCellularFillDensityOver = default!;
            InfillPCellularFillAngleOver = default!;
            InfillPCellularFillAngleStepOver = default!;
            InfillPCellularSpeedOver = default!;
            Inset0ExtrusionMultPOver = default!;
            Inset0EWCoeffOver = default!;
            Inset0CountOver = default!;
            Inset0SpeedOver = default!;
            OuterContourExpansionOver = default!;
            HolesExpansionOver = default!;
            MacroLayerHeightOver = default!;
            Inset0RatioToMacroOver = default!;
            InsetXPRatioToMacroOver = default!;
            InfillRatioToMacroOver = default!;
            SupportThickRatioToMacroOver = default!;
            DoZHopOver = default!;
            DoAvoidCrossingPerimetersOver = default!;
            AvoidCrossingInnerOffsetCoeffOver = default!;
            AvoidCrossingOuterOffsetCoeffOver = default!;
            DoRetractOnlyWhenCrossingPerimetersOver = default!;
            DoRetractOnLayerChangeOver = default!;
            DoCoastAtEndOver = default!;
            DoWipeNozzleOver = default!;
            InfillExtensionIntoPerimetersOver = default!;
            MinLayerTimeForSlowingOver = default!;
            TrimGapRatioOver = default!;
            // The text twins are set to null explicitly; default! would give the same null.
            StartGCodeOver = null;
            EndGCodeOver = null;
            DescriptionOver = null;
            #endregion

            #region Inset + Fiber
            // Besides inset and fiber twins, this region also clears the infill, solid, skirt,
            // support, wipe tower, arc fitting and Expert twins.
            InsetXPExtrusionMultPOver = default!;
            InsetXPEWCoeffOver = default!;
            InsetXPCountOver = default!;
            InsetXPSpeedOver = default!;
            FiberDoZHopAfterCutOver = default!;
            FiberPrintOrderOver = default!;
            FiberStartMaxSpeedOver = default!;
            FiberStartMinSpeedOver = default!;
            FiberStartMinLimitSpeedOver = default!;
            FiberNormalMaxSpeedOver = default!;
            FiberNormalMinSpeedOver = default!;
            FiberNormalMinLimitSpeedOver = default!;
            FiberFinishMaxSpeedOver = default!;
            FiberFinishMinSpeedOver = default!;
            FiberFinishMinLimitSpeedOver = default!;
            OverrideCorrectionSegmentSpeedOver = default!;
            CorrectionMoveSpeedOver = default!;
            CorrectionMoveFiberFeedrateOver = default!;
            FiberMinRadiusOver = default!;
            FiberMaxArcSegmentLengthOver = default!;
            FiberStartLengthOver = default!;
            FiberSlowLengthOver = default!;
            FiberTensionLengthOver = default!;
            FiberTensionFeedrateOver = default!;
            FiberTensionReleaseFractionOver = default!;
            FiberAfterCutExtrusionMultPOver = default!;
            // The fiber infill twins cleared here are also cleared by ResetChangesSetup; clearing
            // an already null twin leaves it null.
            GenerateFiberInfillOver = default!;
            InfillFTypeOver = default!;
            InfillFRhombicFillDensityOver = default!;
            InfillFRhombicFirstRibAngleOver = default!;
            InfillFRhombicSecondRibAngleOver = default!;
            InfillFAnisogridFillDensityOver = default!;
            InfillFAnisogridFillAngleOver = default!;
            InfillFAnisogridRibsAngleOver = default!;
            InfillFIsogridFillDensityOver = default!;
            InfillFIsogridFillAngleOver = default!;
            InfillFTetragridFillDensityOver = default!;
            InfillFTetragridFillAngleOver = default!;
            InfillFTetragridRibsAngleOver = default!;
            InfillFTetragridSideAngleOver = default!;
            // After this line the twin is null, which both commit methods read as no pending list.
            InfillFSolidAngleListOver = null;
            InfillFAnisogridRibPlacementOver = default!;
            GenerateFiberPerimetersOver = default!;
            InsetFOuterCountOver = default!;
            InsetFInnerCountOver = default!;
            InsetXPOuterWithFiberCountOver = default!;
            InsetXPInnerWithFiberCountOver = default!;
            InsetXFEWOver = default!;
            InsetXFExtrusionFPercentOver = default!;
            InsetXFSpeedCoeffOver = default!;
            MinimumPerimeterLengthOver = default!;
            GenerateSkirtOver = default!;
            SkirtExtrusionMultPOver = default!;
            SkirtDistanceOver = default!;
            SkirtLoopsOver = default!;
            InfillFSolidEWOver = default!;
            InfillFSolidExtrusionFPercentOver = default!;
            InfillFSolidSpeedCoeffOver = default!;
            InfillFSolidMinSegmentLengthOver = default!;
            InfillFSolidExtendIntoPerimetersOver = default!;
            InfillPSolidExtrusionMultPOver = default!;
            InfillPSolidEWCoeffOver = default!;
            InfillSBottomTopLayerCountOver = default!;
            InfillPSolidFillAngleOver = default!;
            InfillPSolidFillAngleStepOver = default!;
            InfillPSolidDoThinLayersOnTopOver = default!;
            InfillPSolidSpeedOver = default!;
            GenerateSupportOver = default!;
            SupportExtrusionMultPOver = default!;
            SupportEWCoeffOver = default!;
            SupportFillTypeOver = default!;
            SupportFillDensityOver = default!;
            SupportFillAngleOver = default!;
            SupportShellLoopsCountOver = default!;
            SupportSpeedOver = default!;
            SupportDoAirgapsOver = default!;
            SupportAirGapTopOver = default!;
            SupportAirGapBottomOver = default!;
            SupportXYDistanceOver = default!;
            SupportExpansionOver = default!;
            SelfSupportDistanceCoeffOver = default!;
            GenerateInternalSupportOver = default!;
            GenerateWipeTowerOver = default!;
            WipeTowerPosXOver = default!;
            WipeTowerPosYOver = default!;
            WipeTowerWidthOver = default!;
            WipeTowerLengthOver = default!;
            WipeTowerLoopsCountOver = default!;
            WipeTowerBrimLoopsCountOver = default!;
            EnableArcFittingOver = default!;
            IsSpiralVaseOver = default!;
            InsetXFCalcOrderOver = default!;
            #endregion

            // Cleared after the Inset + Fiber region rather than inside it; the position makes no
            // difference to the result.
            MustGenerateFiberPerimetersOver = default!;
        }

        /// <summary>
        /// Clears only the twins FixChangesSetup commits and leaves the rest pending. Called alone
        /// it discards those setup edits while keeping others, for example BrimLoopsOver or
        /// SupportSpeedOver.
        /// </summary>
        public virtual void ResetChangesSetup() {
            #region Inset + Fiber
            GenerateFiberPerimetersOver = default!;
            GenerateFiberInfillOver = default!;
            #endregion

            Inset0CountOver = default!;
            InsetXPCountOver = default!;
            InsetFOuterCountOver = default!;
            InsetFInnerCountOver = default!;
            InsetXPOuterWithFiberCountOver = default!;
            InsetXPInnerWithFiberCountOver = default!;
            InfillPCellularFillDensityOver = default!;
            InfillFTypeOver = default!;
            InfillFRhombicFillDensityOver = default!;
            InfillFRhombicFirstRibAngleOver = default!;
            InfillFRhombicSecondRibAngleOver = default!;
            InfillFAnisogridFillDensityOver = default!;
            InfillFAnisogridFillAngleOver = default!;
            InfillFAnisogridRibsAngleOver = default!;
            InfillFIsogridFillDensityOver = default!;
            InfillFIsogridFillAngleOver = default!;
            InfillFTetragridFillDensityOver = default!;
            InfillFTetragridFillAngleOver = default!;
            InfillFTetragridRibsAngleOver = default!;
            InfillFTetragridSideAngleOver = default!;
            // For this string twin default! means null, the same as the explicit null in
            // ResetChanges.
            InfillFSolidAngleListOver = default!;
            InfillSBottomTopLayerCountOver = default!;
            GenerateBrimOver = default!;
            GenerateSkirtOver = default!;
            GenerateSupportOver = default!;
        }

        /// <summary>
        /// Builds a new profile with a fresh Guid and fills each base setting from the DefaultValue
        /// of the matching entry in a new ProfileLimits. The object initializer runs after
        /// Profile(Guid), and it can set Edition and the approval flag because their private init
        /// accessors are reachable inside the class. No twin is set, so the new profile has nothing
        /// pending and an immediate FixChanges changes nothing.
        /// </summary>
        public static Profile Create() {
            // A new ProfileLimits is made on each call, and this method reads only the
            // DefaultValue member of each entry it uses.
            var limits = new ProfileLimits();
            // Three properties take defaults from entries named differently: FLEWCoeff from
            // FLEWCoeffToNormal, FiberFLEWCoeff from FiberFLEWCoeffToNormal and
            // InfillSBottomTopLayerCount from InfillPSolidBottomTopLayerCount. The approval flag
            // is set to false directly rather than from limits, and ProfileMaterials is left
            // unassigned.
            return new Profile(Guid.NewGuid()) {
                Edition = limits.Edition.DefaultValue,
                IsBelmetoApproved = false,
                Version = limits.Version.DefaultValue,
                Name = limits.Name.DefaultValue,
                IsUniversal = limits.IsUniversal.DefaultValue,
                GenerateBrim = limits.GenerateBrim.DefaultValue,
                GenerateBrimInHoles = limits.GenerateBrimInHoles.DefaultValue,
                BrimEWCoeff = limits.BrimEWCoeff.DefaultValue,
                BrimExtrusionMultP = limits.BrimExtrusionMultP.DefaultValue,
                BrimLoops = limits.BrimLoops.DefaultValue,
                BrimDistanceToPart = limits.BrimDistanceToPart.DefaultValue,
                InfillFCellularEW = limits.InfillFCellularEW.DefaultValue,
                InfillFCellularExtrusionFPercent = limits.InfillFCellularExtrusionFPercent.DefaultValue,
                InfillFCellularSpeedCoeff = limits.InfillFCellularSpeedCoeff.DefaultValue,
                InfillFCellularMinSegmentLength = limits.InfillFCellularMinSegmentLength.DefaultValue,
                InfillFCellularExtendIntoPerimeters = limits.InfillFCellularExtendIntoPerimeters.DefaultValue,
                InfillPCellularExtrusionMultP = limits.InfillPCellularExtrusionMultP.DefaultValue,
                InfillPCellularEWCoeff = limits.InfillPCellularEWCoeff.DefaultValue,
                InfillPCellularFillType = limits.InfillPCellularFillType.DefaultValue,
                InfillPCellularFillDensity = limits.InfillPCellularFillDensity.DefaultValue,
                InfillPCellularFillAngle = limits.InfillPCellularFillAngle.DefaultValue,
                InfillPCellularFillAngleStep = limits.InfillPCellularFillAngleStep.DefaultValue,
                InfillPCellularSpeed = limits.InfillPCellularSpeed.DefaultValue,
                Inset0ExtrusionMultP = limits.Inset0ExtrusionMultP.DefaultValue,
                Inset0EWCoeff = limits.Inset0EWCoeff.DefaultValue,
                Inset0Count = limits.Inset0Count.DefaultValue,
                Inset0Speed = limits.Inset0Speed.DefaultValue,
                OuterContourExpansion = limits.OuterContourExpansion.DefaultValue,
                HolesExpansion = limits.HolesExpansion.DefaultValue,
                FLExtrusionMultP = limits.FLExtrusionMultP.DefaultValue,
                FLEWCoeff = limits.FLEWCoeffToNormal.DefaultValue,
                FLThickness = limits.FLThickness.DefaultValue,
                FLSpeed = limits.FLSpeed.DefaultValue,
                FiberFLExtrusionMultP = limits.FiberFLExtrusionMultP.DefaultValue,
                FiberFLEWCoeff = limits.FiberFLEWCoeffToNormal.DefaultValue,
                FiberFLThickness = limits.FiberFLThickness.DefaultValue,
                FiberFLSpeedCoeff = limits.FiberFLSpeedCoeff.DefaultValue,
                GenerateSupportTopInterface = limits.GenerateSupportTopInterface.DefaultValue,
                GenerateSupportBottomInterface = limits.GenerateSupportBottomInterface.DefaultValue,
                SupportTopInterfaceLayerCount = limits.SupportTopInterfaceLayerCount.DefaultValue,
                SupportBottomInterfaceLayerCount = limits.SupportBottomInterfaceLayerCount.DefaultValue,
                SupportInterfaceExtrusionMultrP = limits.SupportInterfaceExtrusionMultrP.DefaultValue,
                SupportInterfaceShellLoopsCount = limits.SupportInterfaceShellLoopsCount.DefaultValue,
                SupportInterfaceEWCoeff = limits.SupportInterfaceEWCoeff.DefaultValue,
                SupportInterfaceFillDensity = limits.SupportInterfaceFillDensity.DefaultValue,
                SupportInterfaceSpeed = limits.SupportInterfaceSpeed.DefaultValue,
                SupportInterfaceFillType = limits.SupportInterfaceFillType.DefaultValue,
                MacroLayerHeight = limits.MacroLayerHeight.DefaultValue,
                Inset0RatioToMacro = limits.Inset0RatioToMacro.DefaultValue,
                InsetXPRatioToMacro = limits.InsetXPRatioToMacro.DefaultValue,
                InfillRatioToMacro = limits.InfillRatioToMacro.DefaultValue,
                SupportThickRatioToMacro = limits.SupportThickRatioToMacro.DefaultValue,
                DoZHop = limits.DoZHop.DefaultValue,
                DoAvoidCrossingPerimeters = limits.DoAvoidCrossingPerimeters.DefaultValue,
                AvoidCrossingInnerOffsetCoeff = limits.AvoidCrossingInnerOffsetCoeff.DefaultValue,
                AvoidCrossingOuterOffsetCoeff = limits.AvoidCrossingOuterOffsetCoeff.DefaultValue,
                DoRetractOnlyWhenCrossingPerimeters = limits.DoRetractOnlyWhenCrossingPerimeters.DefaultValue,
                DoRetractOnLayerChange = limits.DoRetractOnLayerChange.DefaultValue,
                DoCoastAtEnd = limits.DoCoastAtEnd.DefaultValue,
                DoWipeNozzle = limits.DoWipeNozzle.DefaultValue,
                InfillExtensionIntoPerimeters = limits.InfillExtensionIntoPerimeters.DefaultValue,
                MinLayerTimeForSlowing = limits.MinLayerTimeForSlowing.DefaultValue,
                TrimGapRatio = limits.TrimGapRatio.DefaultValue,
                StartGCode = limits.StartGCode.DefaultValue,
                EndGCode = limits.EndGCode.DefaultValue,
                Description = limits.Description.DefaultValue,
                GenerateOverhangInsets = limits.GenerateOverhangInsets.DefaultValue,
                OverhangInsetPFlowMultiplier = limits.OverhangInsetPFlowMultiplier.DefaultValue,
                OverhangInsetPSpeed = limits.OverhangInsetPSpeed.DefaultValue,
                GenerateOverhangInfill = limits.GenerateOverhangInfill.DefaultValue,
                OverhangInfillTemperatureShift = limits.OverhangInfillTemperatureShift.DefaultValue,
                OverhangInfillPExtrusionMult = limits.OverhangInfillPExtrusionMult.DefaultValue,
                OverhangInfillPSpeed = limits.OverhangInfillPSpeed.DefaultValue,
                OverhangInfillPFanSpeed = limits.OverhangInfillPFanSpeed.DefaultValue,
                OverhangInfillPOverrideFanSpeed = limits.OverhangInfillPOverrideFanSpeed.DefaultValue,
                InsetXPExtrusionMultP = limits.InsetXPExtrusionMultP.DefaultValue,
                InsetXPEWCoeff = limits.InsetXPEWCoeff.DefaultValue,
                InsetXPCount = limits.InsetXPCount.DefaultValue,
                InsetXPSpeed = limits.InsetXPSpeed.DefaultValue,
                FiberDoZHopAfterCut = limits.FiberDoZHopAfterCut.DefaultValue,
                FiberPrintOrder = limits.FiberPrintOrder.DefaultValue,
                FiberStartMaxSpeed = limits.FiberStartMaxSpeed.DefaultValue,
                FiberStartMinSpeed = limits.FiberStartMinSpeed.DefaultValue,
                FiberStartMinLimitSpeed = limits.FiberStartMinLimitSpeed.DefaultValue,
                FiberNormalMaxSpeed = limits.FiberNormalMaxSpeed.DefaultValue,
                FiberNormalMinSpeed = limits.FiberNormalMinSpeed.DefaultValue,
                FiberNormalMinLimitSpeed = limits.FiberNormalMinLimitSpeed.DefaultValue,
                FiberFinishMaxSpeed = limits.FiberFinishMaxSpeed.DefaultValue,
                FiberFinishMinSpeed = limits.FiberFinishMinSpeed.DefaultValue,
                FiberFinishMinLimitSpeed = limits.FiberFinishMinLimitSpeed.DefaultValue,
                OverrideCorrectionSegmentSpeed = limits.OverrideCorrectionSegmentSpeed.DefaultValue,
                CorrectionMoveSpeed = limits.CorrectionMoveSpeed.DefaultValue,
                CorrectionMoveFiberFeedrate = limits.CorrectionMoveFiberFeedrate.DefaultValue,
                FiberMinRadius = limits.FiberMinRadius.DefaultValue,
                FiberMaxArcSegmentLength = limits.FiberMaxArcSegmentLength.DefaultValue,
                FiberStartLength = limits.FiberStartLength.DefaultValue,
                FiberSlowLength = limits.FiberSlowLength.DefaultValue,
                FiberTensionLength = limits.FiberTensionLength.DefaultValue,
                FiberTensionFeedrate = limits.FiberTensionFeedrate.DefaultValue,
                FiberTensionReleaseFraction = limits.FiberTensionReleaseFraction.DefaultValue,
                FiberAfterCutExtrusionMultP = limits.FiberAfterCutExtrusionMultP.DefaultValue,
                GenerateFiberInfill = limits.GenerateFiberInfill.DefaultValue,
                InfillFType = limits.InfillFType.DefaultValue,
                InfillFRhombicFillDensity = limits.InfillFRhombicFillDensity.DefaultValue,
                InfillFRhombicFirstRibAngle = limits.InfillFRhombicFirstRibAngle.DefaultValue,
                InfillFRhombicSecondRibAngle = limits.InfillFRhombicSecondRibAngle.DefaultValue,
                InfillFAnisogridFillDensity = limits.InfillFAnisogridFillDensity.DefaultValue,
                InfillFAnisogridFillAngle = limits.InfillFAnisogridFillAngle.DefaultValue,
                InfillFAnisogridRibsAngle = limits.InfillFAnisogridRibsAngle.DefaultValue,
                InfillFIsogridFillDensity = limits.InfillFIsogridFillDensity.DefaultValue,
                InfillFIsogridFillAngle = limits.InfillFIsogridFillAngle.DefaultValue,
                InfillFTetragridFillDensity = limits.InfillFTetragridFillDensity.DefaultValue,
                InfillFTetragridFillAngle = limits.InfillFTetragridFillAngle.DefaultValue,
                InfillFTetragridRibsAngle = limits.InfillFTetragridRibsAngle.DefaultValue,
                InfillFTetragridSideAngle = limits.InfillFTetragridSideAngle.DefaultValue,
                InfillFSolidAngleList = limits.InfillFSolidAngleList.DefaultValue,
                InfillFAnisogridRibPlacement = limits.InfillFAnisogridRibPlacement.DefaultValue,
                GenerateFiberPerimeters = limits.GenerateFiberPerimeters.DefaultValue,
                InsetFOuterCount = limits.InsetFOuterCount.DefaultValue,
                InsetFInnerCount = limits.InsetFInnerCount.DefaultValue,
                InsetXPOuterWithFiberCount = limits.InsetXPOuterWithFiberCount.DefaultValue,
                InsetXPInnerWithFiberCount = limits.InsetXPInnerWithFiberCount.DefaultValue,
                InsetXFEW = limits.InsetXFEW.DefaultValue,
                InsetXFExtrusionFPercent = limits.InsetXFExtrusionFPercent.DefaultValue,
                InsetXFSpeedCoeff = limits.InsetXFSpeedCoeff.DefaultValue,
                MinimumPerimeterLength = limits.MinimumPerimeterLength.DefaultValue,
                GenerateSkirt = limits.GenerateSkirt.DefaultValue,
                SkirtExtrusionMultP = limits.SkirtExtrusionMultP.DefaultValue,
                SkirtDistance = limits.SkirtDistance.DefaultValue,
                SkirtLoops = limits.SkirtLoops.DefaultValue,
                InfillFSolidEW = limits.InfillFSolidEW.DefaultValue,
                InfillFSolidExtrusionFPercent = limits.InfillFSolidExtrusionFPercent.DefaultValue,
                InfillFSolidSpeedCoeff = limits.InfillFSolidSpeedCoeff.DefaultValue,
                InfillFSolidMinSegmentLength = limits.InfillFSolidMinSegmentLength.DefaultValue,
                InfillFSolidExtendIntoPerimeters = limits.InfillFSolidExtendIntoPerimeters.DefaultValue,
                InfillPSolidExtrusionMultP = limits.InfillPSolidExtrusionMultP.DefaultValue,
                InfillPSolidEWCoeff = limits.InfillPSolidEWCoeff.DefaultValue,
                InfillSBottomTopLayerCount = limits.InfillPSolidBottomTopLayerCount.DefaultValue,
                InfillPSolidFillAngle = limits.InfillPSolidFillAngle.DefaultValue,
                InfillPSolidFillAngleStep = limits.InfillPSolidFillAngleStep.DefaultValue,
                InfillPSolidDoThinLayersOnTop = limits.InfillPSolidDoThinLayersOnTop.DefaultValue,
                InfillPSolidSpeed = limits.InfillPSolidSpeed.DefaultValue,
                GenerateSupport = limits.GenerateSupport.DefaultValue,
                SupportExtrusionMultP = limits.SupportExtrusionMultP.DefaultValue,
                SupportEWCoeff = limits.SupportEWCoeff.DefaultValue,
                SupportFillType = limits.SupportFillType.DefaultValue,
                SupportFillDensity = limits.SupportFillDensity.DefaultValue,
                SupportFillAngle = limits.SupportFillAngle.DefaultValue,
                SupportShellLoopsCount = limits.SupportShellLoopsCount.DefaultValue,
                SupportSpeed = limits.SupportSpeed.DefaultValue,
                SupportDoAirgaps = limits.SupportDoAirgaps.DefaultValue,
                SupportAirGapTop = limits.SupportAirGapTop.DefaultValue,
                SupportAirGapBottom = limits.SupportAirGapBottom.DefaultValue,
                SupportXYDistance = limits.SupportXYDistance.DefaultValue,
                SupportExpansion = limits.SupportExpansion.DefaultValue,
                SelfSupportDistanceCoeff = limits.SelfSupportDistanceCoeff.DefaultValue,
                GenerateInternalSupport = limits.GenerateInternalSupport.DefaultValue,
                GenerateWipeTower = limits.GenerateWipeTower.DefaultValue,
                WipeTowerPosX = limits.WipeTowerPosX.DefaultValue,
                WipeTowerPosY = limits.WipeTowerPosY.DefaultValue,
                WipeTowerWidth = limits.WipeTowerWidth.DefaultValue,
                WipeTowerLength = limits.WipeTowerLength.DefaultValue,
                WipeTowerLoopsCount = limits.WipeTowerLoopsCount.DefaultValue,
                WipeTowerBrimLoopsCount = limits.WipeTowerBrimLoopsCount.DefaultValue,
                EnableArcFitting = limits.EnableArcFitting.DefaultValue,
                IsSpiralVase = limits.IsSpiralVase.DefaultValue,
                InsetXFCalcOrder = limits.InsetXFCalcOrder.DefaultValue,
                MustGenerateFiberPerimeters = limits.MustGenerateFiberPerimeters.DefaultValue
            };
        }

        /// <summary>
        /// Twin property names built with nameof, so a rename changes the strings at compile time.
        /// The list is written out by hand, so a new twin appears here only if it is added to this
        /// list as well. The static readonly modifier fixes only the list reference; List methods
        /// can still change its contents.
        /// </summary>
        public static readonly List<string> OverPropertyNames = new() {
            nameof(NameOver),
            nameof(IsUniversalOver),
            nameof(GenerateBrimOver),
            nameof(GenerateBrimInHolesOver),
            nameof(BrimEWCoeffOver),
            nameof(BrimExtrusionMultPOver),
            nameof(BrimLoopsOver),
            nameof(BrimDistanceToPartOver),
            nameof(InfillFCellularEWOver),
            nameof(InfillFCellularExtrusionFPercentOver),
            nameof(InfillFCellularSpeedCoeffOver),
            nameof(InfillFCellularMinSegmentLengthOver),
            nameof(InfillFCellularExtendIntoPerimetersOver),
            nameof(InfillPCellularExtrusionMultPOver),
            nameof(InfillPCellularEWCoeffOver),
            nameof(InfillPCellularFillTypeOver),
            nameof(InfillPCellularFillDensityOver),
            nameof(InfillPCellularFillAngleOver),
            nameof(InfillPCellularFillAngleStepOver),
            nameof(InfillPCellularSpeedOver),
            nameof(Inset0ExtrusionMultPOver),
            nameof(Inset0EWCoeffOver),
            nameof(Inset0CountOver),
            nameof(Inset0SpeedOver),
            nameof(OuterContourExpansionOver),
            nameof(HolesExpansionOver),
            nameof(FLExtrusionMultPOver),
            nameof(FLEWCoeffOver),
            nameof(FLThicknessOver),
            nameof(FLSpeedOver),
            nameof(FiberFLExtrusionMultPOver),
            nameof(FiberFLEWCoeffOver),
            nameof(FiberFLThicknessOver),
            nameof(FiberFLSpeedCoeffOver),
            nameof(GenerateSupportTopInterfaceOver),
            nameof(GenerateSupportBottomInterfaceOver),
            nameof(SupportTopInterfaceLayerCountOver),
            nameof(SupportBottomInterfaceLayerCountOver),
            nameof(SupportInterfaceExtrusionMultrPOver),
            nameof(SupportInterfaceShellLoopsCountOver),
            nameof(SupportInterfaceEWCoeffOver),
            nameof(SupportInterfaceFillDensityOver),
            nameof(SupportInterfaceSpeedOver),
            nameof(SupportInterfaceFillTypeOver),
            nameof(MacroLayerHeightOver),
            nameof(Inset0RatioToMacroOver),
            nameof(InsetXPRatioToMacroOver),
            nameof(InfillRatioToMacroOver),
            nameof(SupportThickRatioToMacroOver),
            nameof(DoZHopOver),
            nameof(DoAvoidCrossingPerimetersOver),
            nameof(AvoidCrossingInnerOffsetCoeffOver),
            nameof(AvoidCrossingOuterOffsetCoeffOver),
            nameof(DoRetractOnlyWhenCrossingPerimetersOver),
            nameof(DoRetractOnLayerChangeOver),
            nameof(DoCoastAtEndOver),
            nameof(DoWipeNozzleOver),
            nameof(InfillExtensionIntoPerimetersOver),
            nameof(MinLayerTimeForSlowingOver),
            nameof(TrimGapRatioOver),
            nameof(StartGCodeOver),
            nameof(EndGCodeOver),
            nameof(DescriptionOver),
            nameof(GenerateOverhangInsetsOver),
            nameof(OverhangInsetPFlowMultiplierOver),
            nameof(OverhangInsetPSpeedOver),
            nameof(GenerateOverhangInfillOver),
            nameof(OverhangInfillTemperatureShiftOver),
            nameof(OverhangInfillPExtrusionMultOver),
            nameof(OverhangInfillPSpeedOver),
            nameof(OverhangInfillPFanSpeedOver),
            nameof(OverhangInfillPOverrideFanSpeedOver),
            nameof(InsetXPExtrusionMultPOver),
            nameof(InsetXPEWCoeffOver),
            nameof(InsetXPCountOver),
            nameof(InsetXPSpeedOver),
            nameof(FiberDoZHopAfterCutOver),
            nameof(FiberPrintOrderOver),
            nameof(FiberStartMaxSpeedOver),
            nameof(FiberStartMinSpeedOver),
            nameof(FiberStartMinLimitSpeedOver),
            nameof(FiberNormalMaxSpeedOver),
            nameof(FiberNormalMinSpeedOver),
            nameof(FiberNormalMinLimitSpeedOver),
            nameof(FiberFinishMaxSpeedOver),
            nameof(FiberFinishMinSpeedOver),
            nameof(FiberFinishMinLimitSpeedOver),
            nameof(OverrideCorrectionSegmentSpeedOver),
            nameof(CorrectionMoveSpeedOver),
            nameof(CorrectionMoveFiberFeedrateOver),
            nameof(FiberMinRadiusOver),
            nameof(FiberMaxArcSegmentLengthOver),
            nameof(FiberStartLengthOver),
            nameof(FiberSlowLengthOver),
            nameof(FiberTensionLengthOver),
            nameof(FiberTensionFeedrateOver),
            nameof(FiberTensionReleaseFractionOver),
            nameof(FiberAfterCutExtrusionMultPOver),
            nameof(GenerateFiberInfillOver),
            nameof(InfillFTypeOver),
            nameof(InfillFRhombicFillDensityOver),
            nameof(InfillFRhombicFirstRibAngleOver),
            nameof(InfillFRhombicSecondRibAngleOver),
            nameof(InfillFAnisogridFillDensityOver),
            nameof(InfillFAnisogridFillAngleOver),
            nameof(InfillFAnisogridRibsAngleOver),
            nameof(InfillFIsogridFillDensityOver),
            nameof(InfillFIsogridFillAngleOver),
            nameof(InfillFTetragridFillDensityOver),
            nameof(InfillFTetragridFillAngleOver),
            nameof(InfillFTetragridRibsAngleOver),
            nameof(InfillFTetragridSideAngleOver),
            nameof(InfillFSolidAngleListOver),
            nameof(InfillFAnisogridRibPlacementOver),
            nameof(GenerateFiberPerimetersOver),
            nameof(InsetFOuterCountOver),
            nameof(InsetFInnerCountOver),
            nameof(InsetXPOuterWithFiberCountOver),
            nameof(InsetXPInnerWithFiberCountOver),
            nameof(InsetXFEWOver),
            nameof(InsetXFExtrusionFPercentOver),
            nameof(InsetXFSpeedCoeffOver),
            nameof(MinimumPerimeterLengthOver),
            nameof(GenerateSkirtOver),
            nameof(SkirtExtrusionMultPOver),
            nameof(SkirtDistanceOver),
            nameof(SkirtLoopsOver),
            nameof(InfillFSolidEWOver),
            nameof(InfillFSolidExtrusionFPercentOver),
            nameof(InfillFSolidSpeedCoeffOver),
            nameof(InfillFSolidMinSegmentLengthOver),
            nameof(InfillFSolidExtendIntoPerimetersOver),
            nameof(InfillPSolidExtrusionMultPOver),
            nameof(InfillPSolidEWCoeffOver),
            nameof(InfillSBottomTopLayerCountOver),
            nameof(InfillPSolidFillAngleOver),
            nameof(InfillPSolidFillAngleStepOver),
            nameof(InfillPSolidDoThinLayersOnTopOver),
            nameof(InfillPSolidSpeedOver),
            nameof(GenerateSupportOver),
            nameof(SupportExtrusionMultPOver),
            nameof(SupportEWCoeffOver),
            nameof(SupportFillTypeOver),
            nameof(SupportFillDensityOver),
            nameof(SupportFillAngleOver),
            nameof(SupportShellLoopsCountOver),
            nameof(SupportSpeedOver),
            nameof(SupportDoAirgapsOver),
            nameof(SupportAirGapTopOver),
            nameof(SupportAirGapBottomOver),
            nameof(SupportXYDistanceOver),
            nameof(SupportExpansionOver),
            nameof(SelfSupportDistanceCoeffOver),
            nameof(GenerateInternalSupportOver),
            nameof(GenerateWipeTowerOver),
            nameof(WipeTowerPosXOver),
            nameof(WipeTowerPosYOver),
            nameof(WipeTowerWidthOver),
            nameof(WipeTowerLengthOver),
            nameof(WipeTowerLoopsCountOver),
            nameof(WipeTowerBrimLoopsCountOver),
            nameof(EnableArcFittingOver),
            nameof(IsSpiralVaseOver),
            nameof(InsetXFCalcOrderOver),
            nameof(MustGenerateFiberPerimetersOver)
        };
    }
}
