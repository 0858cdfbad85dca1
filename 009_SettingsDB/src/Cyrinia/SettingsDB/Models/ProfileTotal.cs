/*
 * Holds one resolved set of print settings as plain values, and builds it in one of three ways.
 * From a ProfileSettings it copies each settable property by name through reflection, unwrapping
 * IValue wrappers to their Total. From another ProfileTotal it copies every settable property,
 * then overlays a MaskRule or a LayupRule, taking a rule's value only where that value reports
 * IsEnabled. Each constructor that takes an argument ends with UpdateProfileSettings, so fiber
 * infill and fiber perimeters end up off whenever AllowGenerateFiber is false. CheckAngles and
 * GetTrueAngles turn the slash-separated solid fiber angle list into whole-degree integers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Helpers;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Cyrinia.SettingsDB.ValueGeneric;

namespace Cyrinia.SettingsDB.Models
{
    public abstract partial class ProfileTotal
    {
        /// <summary>
        /// Every property with a setter, protected or public, is filled by SetProfile or
        /// SetProfileTotal through reflection. For SetProfile, each one needs a property of the
        /// same name on the source profile type.
        /// </summary>
        public virtual bool GenerateBrim { get; protected set; }
        /// <summary>
        /// This one is not virtual, but the reflection copy in SetProfile and SetProfileTotal still
        /// fills it because it has a setter.
        /// </summary>
        public bool GenerateBrimInHoles { get; protected set; }

        public virtual double BrimEWCoeff { get; protected set; }
        public virtual double BrimExtrusionMultP { get; protected set; }

        public virtual int BrimLoops { get; protected set; }


        public double BrimDistanceToPart { get; protected set; }

        public virtual double InfillFCellularEW { get; protected set; }
        public virtual double InfillFCellularExtrusionFPercent { get; protected set; }

        public virtual double InfillFCellularSpeedCoeff { get; protected set; }

        public virtual double InfillFCellularMinSegmentLength { get; protected set; }
        /// <summary>
        /// This has no setter, so the reflection copies skip it and it is always recomputed from
        /// its source value. It scales by 1000 and the int cast drops the fraction toward zero, so
        /// 1.75 gives 1750 and 0.0019 gives 1.
        /// </summary>
        public virtual int InfillFCellularMinSegmentLengthUM => (int)(InfillFCellularMinSegmentLength * 1000);

        public virtual double InfillFCellularExtendIntoPerimeters { get; protected set; }
        public virtual int InfillFCellularExtendIntoPerimetersUM => (int)(InfillFCellularExtendIntoPerimeters * 1000);

        public virtual double InfillPCellularExtrusionMultP { get; protected set; }
        public virtual double InfillPCellularEWCoeff { get; protected set; }
        public virtual InfillType InfillPCellularFillType { get; protected set; }
        public virtual int InfillPCellularFillDensity { get; protected set; }
        public virtual double InfillPCellularFillAngle { get; protected set; }
        public virtual double InfillPCellularFillAngleStep { get; protected set; }
        public virtual int InfillPCellularSpeed { get; protected set; }

        public virtual int Inset0PrintOrder { get; protected set; }
        public virtual int InsetXFCalcOrder { get; protected set; }

        public virtual bool MustGenerateFiberPerimeters { get; protected set; }

        public virtual double Inset0ExtrusionMultP { get; protected set; }
        public virtual double Inset0EWCoeff { get; protected set; }

        /// <summary>
        /// The setter is public, unlike most properties here. A layup rule, a full mask or any
        /// caller can replace this count after construction.
        /// </summary>
        public virtual int Inset0Count { get; set; }
        public virtual int Inset0Speed { get; protected set; }

        public virtual double OuterContourExpansion { get; protected set; }
        public virtual double HolesExpansion { get; protected set; }


        public virtual double FLExtrusionMultP { get; protected set; }
        public virtual double FLEWCoeffToNormal { get; protected set; }
        public virtual double FLThickness { get; protected set; }
        /// <summary>
        /// Derived from FLThickness with the same multiply-by-1000 and truncate rule as the other
        /// UM properties, and skipped by the copies because it has no setter.
        /// </summary>
        public virtual int FLThicknessUM => (int)(FLThickness * 1000);

        public virtual int FLSpeed { get; protected set; }


        public virtual double FiberFLExtrusionMultP { get; protected set; }
        public virtual double FiberFLEWCoeffToNormal { get; protected set; }
        public virtual double FiberFLThickness { get; protected set; }
        public virtual int FiberFLThicknessUM => (int)(FiberFLThickness * 1000);


        public virtual double FiberFLSpeedCoeff { get; protected set; }

        public virtual bool GenerateSupportTopInterface { get; protected set; }
        public virtual bool GenerateSupportBottomInterface { get; protected set; }

        public virtual int SupportTopInterfaceLayerCount { get; protected set; }
        public virtual int SupportBottomInterfaceLayerCount { get; protected set; }
        public virtual double SupportInterfaceExtrusionMultrP { get; protected set; }
        public virtual int SupportInterfaceShellLoopsCount { get; protected set; }
        public virtual double SupportInterfaceEWCoeff { get; protected set; }

        public virtual int SupportInterfaceFillDensity { get; protected set; }
        public virtual int SupportInterfaceSpeed { get; protected set; }
        public virtual InterfaceSupportInfillType SupportInterfaceFillType { get; protected set; }
        
        public virtual double MacroLayerHeight { get; protected set; }
        public virtual int MacroLayerHeightUM => (int)(MacroLayerHeight * 1000);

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
        /// Follows InfillExtensionIntoPerimeters; for example 0.25 gives 250. No stored value is
        /// copied for it.
        /// </summary>
        public virtual int InfillExtendIntoPerimeterUM => (int) (InfillExtensionIntoPerimeters * 1000);
        public virtual int MinLayerTimeForSlowing { get; protected set; }

        public virtual double TrimGapRatio { get; protected set; }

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
        public virtual int InsetXPCount { get; protected set; }
        public virtual int InsetXPSpeed { get; protected set; }

        /// <summary>
        /// Gates the fiber flags. When false, UpdateProfileSettings clears GenerateFiberInfill and
        /// GenerateFiberPerimeters, and the mask and layup overlays do not set those two flags.
        /// </summary>
        public virtual bool AllowGenerateFiber { get; protected set; }

        public virtual bool EnableArcFitting { get; set; }

        public virtual bool IsSpiralVase { get; set; }
        //Fiber Settings
        public virtual bool FiberDoZHopAfterCut { get; protected set; }
        public virtual FiberPrintOrder FiberPrintOrder { get; protected set; }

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
        public virtual double FiberTensionFFeedrate { get; protected set; }
        public virtual double FiberTensionReleaseFraction { get; protected set; }

        public virtual double FiberAfterCutExtrusionMultP { get; protected set; }
        /// <summary>
        /// Forced to false by UpdateProfileSettings when AllowGenerateFiber is false, whatever the
        /// source profile held.
        /// </summary>
        public virtual bool GenerateFiberInfill { get; protected set; }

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
        /// Read by GetTrueAngles as whole or decimal angles separated by '/', with no spaces, such
        /// as "0/90/45".
        /// </summary>
        public virtual string InfillFSolidAngleList { get; protected set; }

        public virtual AnisogridRibPlacement InfillFAnisogridRibPlacement { get; protected set; }

        /// <summary>
        /// Returns the parsed solid fiber angles. A list that fails to parse yields the single
        /// angle 0, and a null or empty list yields an empty list, because CheckAngles reports
        /// success with no entries. For example "0/90/44.6" gives 0, 90 and 45, while "0 / 90"
        /// fails on its spaces and gives just 0.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public List<int> GetTrueAngles()
        {
            // Parsing uses the invariant culture here, so a comma decimal separator such as "45,5"
            // fails.
            var (parsedBool, angles) = CheckAngles(InfillFSolidAngleList);
            if (!parsedBool)
            {
                return new List<int>{0};
            }
            
            return angles!;
        }

        /// <summary>
        /// Parses a '/'-separated angle list into integers, returning true with the list, or false
        /// with null at the first piece that fails. The culture defaults to invariant and sets the
        /// decimal separator. Null or empty input gives true and an empty list.
        /// </summary>
        public static (bool, List<int>?) CheckAngles(string? angleStr, CultureInfo? cultureInfo = null)
        {
            CultureInfo culture = cultureInfo ?? CultureInfo.InvariantCulture;
            List<int> result = new List<int>();
            // The string is non-empty here, but a lone space still reaches the split and fails as
            // a piece, so it returns false.
            if (angleStr == null || !angleStr.Any())
            {
                return (true, result);
            }

            // Empty pieces from "0//90" or a trailing "0/" parse as neither int nor double, so
            // they make the whole call fail.
            var moves = angleStr.Split('/');
            foreach (var move in moves)
            {
                // The int parse allows a sign and a decimal point but no whitespace. It accepts
                // "-90" and "90.0" because the fraction is zero, and it rejects "90.5", which
                // falls to the double branch.
                if (int.TryParse(move, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, culture, out int intMove))
                {
                    result.Add(intMove);
                }
                else if (double.TryParse(move, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, culture, out double doubleMove))
                {
                    // Math.Round defaults to rounding halves to even, so "45.5" becomes 46, "44.5"
                    // becomes 44 and "-0.4" becomes 0.
                    result.Add((int) Math.Round(doubleMove));
                }
                else
                {
                    // One bad piece discards any angles already parsed, and the caller gets null.
                    return (false, null);
                }
            }

            return (true, result);
        }

        public virtual int TreeSupportThresholdAngle { get; protected set; }

        public virtual int InfillFTetragridFillDensity { get; protected set; }
        public virtual int InfillFTetragridFillAngle { get; protected set; }
        public virtual int InfillFTetragridRibsAngle { get; protected set; }
        public virtual int InfillFTetragridSideAngle { get; protected set; }

        /// <summary>
        /// Overwritten by a layup rule or a mask only when AllowGenerateFiber is true, and cleared
        /// by UpdateProfileSettings when it is false.
        /// </summary>
        public virtual bool GenerateFiberPerimeters { get; protected set; }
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
        /// Same scale-and-truncate rule as the other UM properties: a SkirtDistance of 3.5 gives
        /// 3500.
        /// </summary>
        public virtual int SkirtDistanceUM => (int) (SkirtDistance * 1000);

        public virtual int SkirtLoops { get; protected set; }

        public virtual double InfillFSolidEW { get; protected set; }
        public virtual double InfillFSolidExtrusionFPercent { get; protected set; }
        public virtual double InfillFSolidSpeedCoeff { get; protected set; }

        public virtual double InfillFSolidMinSegmentLength { get; protected set; }
        public virtual int InfillFSolidMinSegmentLengthUM => (int)(InfillFSolidMinSegmentLength * 1000);

        public virtual double InfillFSolidExtendIntoPerimeters { get; protected set; }
        public virtual int InfillFSolidExtendIntoPerimetersUM => (int)(InfillFSolidExtendIntoPerimeters * 1000);

        public virtual double InfillPSolidExtrusionMultP { get; protected set; }
        public virtual double InfillPSolidEWCoeff { get; protected set; }
        /// <summary>
        /// Public setter, while InfillSBottomLayerCount is protected. Both are replaced by a full
        /// mask when its value is enabled.
        /// </summary>
        public virtual int InfillSTopLayerCount { get; set; }
        public virtual int InfillSBottomLayerCount { get; protected set; }

        public virtual double InfillPSolidFillAngle { get; protected set; }
        public virtual double InfillPSolidFillAngleStep { get; protected set; }
        public virtual bool InfillPSolidDoThinLayersOnTop { get; protected set; }
        public virtual int InfillPSolidSpeed { get; protected set; }

        /// <summary>
        /// These true defaults only survive the parameterless constructor. The other constructors
        /// overwrite them through the reflection copy.
        /// </summary>
        public virtual bool Inset0Generate { get; set; } = true;
        public virtual bool InsetXPGenerate { get; set; } = true;

        public virtual bool InfillGenerate { get; set; } = true;

        public virtual bool GenerateSupport { get; set; }
        public virtual double SupportExtrusionMultP { get; protected set; }
        public virtual double SupportEWCoeff { get; protected set; }
        public virtual SupportInfillType SupportFillType { get; protected set; }
        public virtual TreeSupportStyle CurrentTreeSupportStyle { get; protected set; }
        public virtual double TreeSupportBranchDistance { get; protected set; }
        public virtual double TreeSupportBranchDiameter { get; protected set; }
        public virtual double TreeSupportBranchAngle { get; protected set; }
        public virtual double TreeSupportBranchDiameterAngle { get; protected set; }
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
        public virtual int WipeTowerPrintSpeed { get; protected set; }
        public virtual double WipeTowerPosX { get; protected set; }
        public virtual double WipeTowerPosY { get; protected set; }
        public virtual double WipeTowerWidth { get; protected set; }
        public virtual double WipeTowerLength { get; protected set; }
        public virtual int WipeTowerLoopsCount { get; protected set; }
        public virtual int WipeTowerBrimLoopsCount { get; protected set; }

        /// <summary>
        /// Leaves every setting at its type default, except the three Generate flags that start
        /// true. UpdateProfileSettings does not run here.
        /// </summary>
        protected ProfileTotal()
        {
        }

        /// <summary>
        /// The order matters. Copying must finish before UpdateProfileSettings, or the fiber flags
        /// read from the profile could stay on while AllowGenerateFiber is false.
        /// </summary>
        protected ProfileTotal(ProfileSettings profile)
        {
            SetProfile(profile);
            UpdateProfileSettings();
        }

        /// <summary>
        /// Starts from a full copy of the given profile, then overlays the mask. A full mask also
        /// sets the inset 0 count and the top and bottom solid layer counts. Any MaskType other
        /// than the two handled leaves a plain copy, which still gets the fiber clamp.
        /// </summary>
        protected ProfileTotal(ProfileTotal profile, MaskRule mask)
        {
            SetProfileTotal(profile);
            switch (mask.MaskType.Total)
            {
                case MaskType.FULL_MASK:
                    SetFullMask(mask);
                    
                    break;
                
                case MaskType.INTERNAL_MASK:
                    SetInternalMask(mask);
                    break;
            }
            UpdateProfileSettings();
        }

        /// <summary>
        /// Copies the base profile, overlays the layup rule, then clamps the fiber flags. The copy
        /// must come first, because SetLayupRule reads AllowGenerateFiber from the copied values.
        /// </summary>
        protected ProfileTotal(ProfileTotal profile, LayupRule layupRule)
        {
            SetProfileTotal(profile);
            SetLayupRule(layupRule);
            UpdateProfileSettings();
        }

        /// <summary>
        /// Runs last in each copying constructor and keeps one rule: fiber infill and fiber
        /// perimeters are never left on when AllowGenerateFiber is false. Settings that depend on
        /// those flags, such as fiber inset counts, are not reset here.
        /// </summary>
        protected void UpdateProfileSettings()
        {

            if (!AllowGenerateFiber)
            {
                GenerateFiberInfill = false;
                GenerateFiberPerimeters = false;
            }
        }

        /// <summary>
        /// Each rule value is applied only when its IsEnabled is true. Which groups apply depends
        /// on the rule's own GenerateFiberPerimeters and GenerateFiberInfill Totals, read even when
        /// those flags are not enabled, not on this profile's resulting flags. If the rule turns
        /// fiber infill off, the method stops before any fiber infill setting.
        /// </summary>
        protected void SetLayupRule(LayupRule layupRule)
        {
            if (layupRule.Inset0Count.IsEnabled)
            {
                // The inset 0 count is applied with no fiber condition.
                Inset0Count = layupRule.Inset0Count.Total;
            }

            if (AllowGenerateFiber)
            {
                if (layupRule.GenerateFiberPerimeters.IsEnabled)
                {
                    GenerateFiberPerimeters = layupRule.GenerateFiberPerimeters.Total;
                }
            }

            if (AllowGenerateFiber)
            {
                if (layupRule.GenerateFiberInfill.IsEnabled)
                {
                    GenerateFiberInfill = layupRule.GenerateFiberInfill.Total;
                }
                
            }


            // Plastic inset count applies unless fiber is allowed and the rule asks for fiber
            // perimeters. With AllowGenerateFiber false, an enabled InsetXPCount is always taken.
            if (!(AllowGenerateFiber && layupRule.GenerateFiberPerimeters.Total))
            {
                if (layupRule.InsetXPCount.IsEnabled)
                {
                    InsetXPCount = layupRule.InsetXPCount.Total;
                }

            }

            // The four fiber perimeter counts below test only the rule's GenerateFiberPerimeters
            // Total, not AllowGenerateFiber. They can therefore be set even while
            // UpdateProfileSettings later leaves fiber perimeters off.
            if (layupRule.GenerateFiberPerimeters.Total == true)
            {
                if (layupRule.InsetFOuterCount.IsEnabled)
                {
                    InsetFOuterCount = layupRule.InsetFOuterCount.Total;
                }
            }


            if (layupRule.GenerateFiberPerimeters.Total)
            {
                if (layupRule.InsetFInnerCount.IsEnabled)
                {
                    InsetFInnerCount = layupRule.InsetFInnerCount.Total;
                }
            }

            if (layupRule.GenerateFiberPerimeters.Total)
            {
                if (layupRule.InsetXPOuterWithFiberCount.IsEnabled)
                {
                    InsetXPOuterWithFiberCount = layupRule.InsetXPOuterWithFiberCount.Total;
                }
            }

            if (layupRule.GenerateFiberPerimeters.Total)
            {
                if (layupRule.InsetXPInnerWithFiberCount.IsEnabled)
                {
                    InsetXPInnerWithFiberCount = layupRule.InsetXPInnerWithFiberCount.Total;
                }
            }

            // The four plastic cellular infill values below apply unless fiber is allowed and the
            // rule asks for fiber infill. For example, AllowGenerateFiber true with rule infill
            // flag true skips all four.
            if (!(AllowGenerateFiber && layupRule.GenerateFiberInfill.Total))
            {
                if (layupRule.InfillPCellularFillType.IsEnabled)
                {
                    InfillPCellularFillType = layupRule.InfillPCellularFillType.Total;
                }
            }

            if (!(AllowGenerateFiber && layupRule.GenerateFiberInfill.Total))
            {
                if (layupRule.InfillPCellularFillAngle.IsEnabled)
                {
                    InfillPCellularFillAngle = layupRule.InfillPCellularFillAngle.Total;
                }
            }

            if (!(AllowGenerateFiber && layupRule.GenerateFiberInfill.Total))
            {
                if (layupRule.InfillPCellularFillAngleStep.IsEnabled)
                {
                    InfillPCellularFillAngleStep = layupRule.InfillPCellularFillAngleStep.Total;
                }
            }
            if (!(AllowGenerateFiber && layupRule.GenerateFiberInfill.Total))
            {
                if (layupRule.InfillPCellularFillDensity.IsEnabled)
                {
                    InfillPCellularFillDensity = layupRule.InfillPCellularFillDensity.Total;
                }

            }

            // The rest applies only fiber infill settings and needs the rule's fiber infill flag.
            // AllowGenerateFiber is not checked here.
            if (!layupRule.GenerateFiberInfill.Total)
            {
                return;
            }
            if (layupRule.InfillFType.IsEnabled)
            {
                InfillFType = layupRule.InfillFType.Total;
            }
            
            // Type-specific values are chosen by the rule's InfillFType Total, even when that type
            // itself was not enabled and so not copied. A rule saying CELLULAR_RHOMBIC with
            // IsEnabled false can still write rhombic density over a profile whose type stays
            // SOLID. Solid, rhombic, isogrid and anisogrid types have values applied here; other
            // types change only InfillFType.
            if (layupRule.InfillFType.Total == FiberInfillType.SOLID && layupRule.InfillFSolidAngleList.IsEnabled)
            {
                InfillFSolidAngleList = layupRule.InfillFSolidAngleList.Total;
            }

            if (layupRule.InfillFType.Total == FiberInfillType.CELLULAR_RHOMBIC && layupRule.InfillFRhombicFillDensity.IsEnabled)
            {
                InfillFRhombicFillDensity = layupRule.InfillFRhombicFillDensity.Total;
            }  

            if (layupRule.InfillFType.Total == FiberInfillType.CELLULAR_RHOMBIC && layupRule.InfillFRhombicFirstRibAngle.IsEnabled)
            {
                InfillFRhombicFirstRibAngle = layupRule.InfillFRhombicFirstRibAngle.Total;
            }

            if (layupRule.InfillFType.Total == FiberInfillType.CELLULAR_RHOMBIC && layupRule.InfillFRhombicSecondRibAngle.IsEnabled)
            {
                InfillFRhombicSecondRibAngle = layupRule.InfillFRhombicSecondRibAngle.Total;
            }

            if (layupRule.InfillFType.Total == FiberInfillType.CELLULAR_ISOGRID && layupRule.InfillFIsogridFillDensity.IsEnabled)
            {
                InfillFIsogridFillDensity = layupRule.InfillFIsogridFillDensity.Total;
            }

            if (layupRule.InfillFType.Total == FiberInfillType.CELLULAR_ISOGRID && layupRule.InfillFIsogridFillAngle.IsEnabled)
            {
                InfillFIsogridFillAngle = layupRule.InfillFIsogridFillAngle.Total;
            }

            if (layupRule.InfillFType.Total == FiberInfillType.CELLULAR_ANISOGRID && layupRule.InfillFAnisogridFillDensity.IsEnabled)
            {
                InfillFAnisogridFillDensity = layupRule.InfillFAnisogridFillDensity.Total;
            }

            if (layupRule.InfillFType.Total == FiberInfillType.CELLULAR_ANISOGRID && layupRule.InfillFAnisogridFillAngle.IsEnabled)
            {
                InfillFAnisogridFillAngle = layupRule.InfillFAnisogridFillAngle.Total;
            }

            if (layupRule.InfillFType.Total == FiberInfillType.CELLULAR_ANISOGRID && layupRule.InfillFAnisogridRibsAngle.IsEnabled)
            {
                InfillFAnisogridRibsAngle = layupRule.InfillFAnisogridRibsAngle.Total;
            }


        }

        /// <summary>
        /// Same overlay rules as SetLayupRule without the inset 0 count. The fiber flags are set
        /// only when AllowGenerateFiber is true and the mask value is enabled. Dependent groups key
        /// off the mask's flag Totals, and the method returns before the fiber infill settings when
        /// the mask's infill flag is false.
        /// </summary>
        protected void SetInternalMask(MaskRule mask)
        {
            if (AllowGenerateFiber && mask.GenerateFiberPerimeters.IsEnabled)
            {
                GenerateFiberPerimeters = mask.GenerateFiberPerimeters.Total;
            }

            if (AllowGenerateFiber && mask.GenerateFiberInfill.IsEnabled)
            {
                GenerateFiberInfill = mask.GenerateFiberInfill.Total;
            }


            // With fiber allowed and the mask asking for fiber perimeters, the plastic inset count
            // is left as copied.
            if (!(AllowGenerateFiber && mask.GenerateFiberPerimeters.Total))
            {
                if (mask.InsetXPCount.IsEnabled)
                {
                    InsetXPCount = mask.InsetXPCount.Total;
                }
                
            }

            // These fiber perimeter counts depend only on the mask's flag and not on
            // AllowGenerateFiber.
            if (mask.GenerateFiberPerimeters.Total == true)
            {
                if (mask.InsetFOuterCount.IsEnabled)
                {
                    InsetFOuterCount = mask.InsetFOuterCount.Total;
                }
            }


            if (mask.GenerateFiberPerimeters.Total)
            {
                if (mask.InsetFInnerCount.IsEnabled)
                {
                    InsetFInnerCount = mask.InsetFInnerCount.Total;
                }
            }

            if (mask.GenerateFiberPerimeters.Total)
            {
                if (mask.InsetXPOuterWithFiberCount.IsEnabled)
                {
                    InsetXPOuterWithFiberCount = mask.InsetXPOuterWithFiberCount.Total;
                }
            }

            if (mask.GenerateFiberPerimeters.Total)
            {
                if (mask.InsetXPInnerWithFiberCount.IsEnabled)
                {
                    InsetXPInnerWithFiberCount = mask.InsetXPInnerWithFiberCount.Total;
                }
            }

            if (!(AllowGenerateFiber && mask.GenerateFiberInfill.Total))
            {
                if (mask.InfillPCellularFillType.IsEnabled)
                {
                    InfillPCellularFillType = mask.InfillPCellularFillType.Total;
                }
            }

            if (!(AllowGenerateFiber && mask.GenerateFiberInfill.Total))
            {
                if (mask.InfillPCellularFillAngle.IsEnabled)
                {
                    InfillPCellularFillAngle = mask.InfillPCellularFillAngle.Total;
                }
            }
            
            if (!(AllowGenerateFiber && mask.GenerateFiberInfill.Total))
            {
                if (mask.InfillPCellularFillAngleStep.IsEnabled)
                {
                    InfillPCellularFillAngleStep = mask.InfillPCellularFillAngleStep.Total;
                }
            }
            if (!(AllowGenerateFiber && mask.GenerateFiberInfill.Total))
            {
                if (mask.InfillPCellularFillDensity.IsEnabled)
                {
                    InfillPCellularFillDensity = mask.InfillPCellularFillDensity.Total;
                }

            }

            // Returning here ends only this method. SetFullMask still goes on to apply its counts
            // afterward.
            if (!mask.GenerateFiberInfill.Total)
            {
                return;
            }
            if (mask.InfillFType.IsEnabled)
            {
                InfillFType = mask.InfillFType.Total;
            }
            
            // As in SetLayupRule, the branch follows the mask's InfillFType Total whether or not
            // that type was enabled and applied.
            if (mask.InfillFType.Total == FiberInfillType.SOLID && mask.InfillFSolidAngleList.IsEnabled)
            {
                InfillFSolidAngleList = mask.InfillFSolidAngleList.Total;
            }

            if (mask.InfillFType.Total == FiberInfillType.CELLULAR_RHOMBIC && mask.InfillFRhombicFillDensity.IsEnabled)
            {
                InfillFRhombicFillDensity = mask.InfillFRhombicFillDensity.Total;
            }  

            if (mask.InfillFType.Total == FiberInfillType.CELLULAR_RHOMBIC && mask.InfillFRhombicFirstRibAngle.IsEnabled)
            {
                InfillFRhombicFirstRibAngle = mask.InfillFRhombicFirstRibAngle.Total;
            }

            if (mask.InfillFType.Total == FiberInfillType.CELLULAR_RHOMBIC && mask.InfillFRhombicSecondRibAngle.IsEnabled)
            {
                InfillFRhombicSecondRibAngle = mask.InfillFRhombicSecondRibAngle.Total;
            }

            if (mask.InfillFType.Total == FiberInfillType.CELLULAR_ISOGRID && mask.InfillFIsogridFillDensity.IsEnabled)
            {
                InfillFIsogridFillDensity = mask.InfillFIsogridFillDensity.Total;
            }

            if (mask.InfillFType.Total == FiberInfillType.CELLULAR_ISOGRID && mask.InfillFIsogridFillAngle.IsEnabled)
            {
                InfillFIsogridFillAngle = mask.InfillFIsogridFillAngle.Total;
            }

            if (mask.InfillFType.Total == FiberInfillType.CELLULAR_ANISOGRID && mask.InfillFAnisogridFillDensity.IsEnabled)
            {
                InfillFAnisogridFillDensity = mask.InfillFAnisogridFillDensity.Total;
            }

            if (mask.InfillFType.Total == FiberInfillType.CELLULAR_ANISOGRID && mask.InfillFAnisogridFillAngle.IsEnabled)
            {
                InfillFAnisogridFillAngle = mask.InfillFAnisogridFillAngle.Total;
            }

            if (mask.InfillFType.Total == FiberInfillType.CELLULAR_ANISOGRID && mask.InfillFAnisogridRibsAngle.IsEnabled)
            {
                InfillFAnisogridRibsAngle = mask.InfillFAnisogridRibsAngle.Total;
            }
        }

        /// <summary>
        /// Applies everything SetInternalMask does, then the three outer counts, each only when
        /// enabled. These run even if SetInternalMask returned early.
        /// </summary>
        protected void SetFullMask(MaskRule mask)
        {
            SetInternalMask(mask);
            
            if (mask.Inset0Count.IsEnabled)
            {
                Inset0Count = mask.Inset0Count.Total;
            }

            if (mask.InfillSTopLayerCount.IsEnabled)
            {
                InfillSTopLayerCount = mask.InfillSTopLayerCount.Total;
            }

            if (mask.InfillSBottomLayerCount.IsEnabled)
            {
                InfillSBottomLayerCount = mask.InfillSBottomLayerCount.Total;
            }
        }

        protected void SetProfile(ProfileSettings profile)
        {
            // Uses the runtime type, so properties declared on a derived settings class are found
            // as well.
            PropertyInfo[] profileProps = profile.GetType().GetProperties();

            // Reads the base type's public properties, so the targets are the same for every
            // derived class. A property declared only on a subclass is never filled here.
            PropertyInfo[] totalProps = typeof(ProfileTotal).GetProperties();

            for (int i = 0; i < totalProps.Length; i++)
            {
                PropertyCandidate candidate = new PropertyCandidate
                {
                    Property = totalProps[i]
                };
                // Properties without a setter of any visibility, such as the UM conversions, are
                // computed, so they are skipped.
                if (candidate.Property.GetSetMethod(true) == null)
                {
                    continue;
                }

                // First throws InvalidOperationException when the source has no property of the
                // same name. Every settable property here must therefore exist on the source
                // profile type.
                PropertyInfo curProfile = profileProps.First(candidate.IsMatch);

                // A source property whose type does not implement IValue is copied as is.
                // Reflection throws if its type cannot be assigned to the target property.
                if (!curProfile.PropertyType.GetInterfaces().Contains(typeof(IValue)))
                {
                    candidate.Property.SetValue(this, curProfile.GetValue(profile));
                    continue;
                }

                // Wrapped values are unwrapped late through a property named Total found at
                // runtime. For example, a wrapper whose Total is 3 sets the target to 3. A null
                // wrapper cannot be unwrapped and throws.
                dynamic getValue = curProfile.GetValue(profile);
                candidate.Property.SetValue(this, getValue.GetType().GetProperty("Total").GetValue(getValue));
            }
        }

        /// <summary>
        /// Copies every settable property from another instance, whatever its visibility, and
        /// stores strings and enums as the same values. The UM properties need no copy since they
        /// follow their sources.
        /// </summary>
        protected void SetProfileTotal(ProfileTotal profile)
        {
            var totalTotals = typeof(ProfileTotal).GetProperties();

            for (var i = 0; i < totalTotals.Length; i++)
            {
                var totTotal = totalTotals[i];
                // Getter-only properties cannot be assigned, so they are skipped, the same as in
                // SetProfile.
                if (totTotal.GetSetMethod(true) is null)
                {
                    continue;
                }

                totTotal.SetValue(this, totTotal.GetValue(profile));
            }
        }

        private sealed partial class PropertyCandidate
        {
            /// <summary>
            /// Holds the target property for one step of the SetProfile loop, so IsMatch can serve
            /// as the predicate for First.
            /// </summary>
            public PropertyInfo Property;

            /// <summary>
            /// Names must be equal with exact, case-sensitive comparison. The property types are
            /// not compared here.
            /// </summary>
            public bool IsMatch(PropertyInfo profileProperty) => profileProperty.Name == Property.Name;
        }
    }
}
