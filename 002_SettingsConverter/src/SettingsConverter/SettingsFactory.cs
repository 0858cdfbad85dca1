/*
 * Converts stored settings mementos into settings objects. CreateSettings tests the runtime
 * interface of the first memento, and for fibers the second one too, and passes it to one private
 * builder. Each private builder constructs the target object with an id, copies memento properties
 * into each field's Total value, converts enum values by name where needed, and calls FixChanges
 * once after the last assignment. CreateSlot and CreateSEM build slot records straight from ids
 * instead of from mementos. A composite material joins a fiber memento with an optional plastic
 * memento, and its id comes from both input ids when both exist.
 */
using System;
using Cyrinia.Settings.Memento;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Cyrinia.SettingsDB.ValueGeneric;
using GUILib.Localization;
using FiberPrintOrder = Cyrinia.SettingsDB.Enums.FiberPrintOrder;

namespace SettingsConverter
{
    /// <summary>
    /// Stateless entry point with no fields, so calls from different places share nothing beyond
    /// the objects passed in and the localization singleton read by the FFF extruder builder.
    /// </summary>
    public static class SettingsFactory
    {
        /// <summary>
        /// Chooses a builder from the interfaces that settings1 implements, tested top to bottom,
        /// so the first match wins. settings2 matters only when settings1 is a fiber memento, and
        /// parentGuid only for the two extruder kinds. Example: a fiber memento with a plastic
        /// memento gives a composite named "fiber + plastic"; the same fiber with null gives a
        /// composite named after the fiber alone.
        /// </summary>
        public static IBaseSettings CreateSettings(ISettingsMemento settings1, ISettingsMemento? settings2, Guid? parentGuid, bool isTemp)
        {
            // parentGuid must be non-null on this path; the null-forgiving operator only silences
            // the compiler, and .Value on a null Guid? throws InvalidOperationException at run
            // time.
            if (settings1 is IExtruderPMemento extruderPMemento) return CreateExtruderPSettings(extruderPMemento, parentGuid!.Value, isTemp);
            // Tested after the IExtruderPMemento check, so a memento implementing both interfaces
            // becomes an ExtruderPSettings, not an ExtruderCSettings. This path needs a non-null
            // parentGuid too.
            if (settings1 is IExtruderPFMemento extruderPFMemento) return CreateExtruderCSettings(extruderPFMemento, parentGuid!.Value, isTemp);
            // Profiles ignore both settings2 and parentGuid; their id comes from the memento
            // itself.
            if (settings1 is IProfileMemento profileMemento) return CreateProfile(profileMemento, isTemp);
            // A fiber with a plastic partner becomes one composite whose id is derived from both
            // mementos' ids.
            if (settings1 is IMaterialFMemento fiberMemento1 && settings2 is IMaterialPMemento plasticMemento1) return CreateComposite(fiberMemento1, plasticMemento1, isTemp);
            // A fiber with settings2 of any other non-null type matches neither this line nor the
            // one above, and since the remaining tests look only at settings1, it reaches the
            // throw below unless settings1 also implements one of the later interfaces.
            if (settings1 is IMaterialFMemento fiberMemento2 && settings2 is null) return CreateCompositeWithoutPlastic(fiberMemento2, isTemp);
            if (settings1 is IPrinterMemento printerMemento) return CreatePrinterSettings(printerMemento, isTemp);
            // A plastic memento passed as settings1 gives standalone plastic settings; a plastic
            // given only as settings2 is used solely in the composite case above.
            if (settings1 is IMaterialPMemento plasticMemento) return CreatePlasticSettings(plasticMemento, isTemp);
            // Reached by any memento type not listed above; the exception carries no message, so
            // callers see only the generic type.
            throw new Exception();
        }

        /// <summary>
        /// Builds a slot record under parentGuid. Unlike the memento builders it takes its values
        /// from the arguments, and slotIndex is stored as given with no range check here.
        /// </summary>
        public static IBaseSettings CreateSlot(Guid parentGuid, SlotType slotType, int slotIndex, bool isTemp)
        {
            SlotSettings settings = new(parentGuid, isTemp);

            // SlotType is assigned and fixed before SlotIndex is touched, so each value is
            // committed by its own FixChanges call, in this order.
            settings.SlotType.Total = slotType;
            settings.FixChanges();

            settings.SlotIndex.Total = slotIndex;
            settings.FixChanges();

            return settings;
        }

        /// <summary>
        /// Links one slot to up to four other settings by id. Any of the four ids may be null and
        /// is stored as null. These are set as plain properties in an object initializer, after the
        /// constructor runs, not through Total values, and no FixChanges call follows.
        /// </summary>
        public static IBaseSettings CreateSEM(Guid slotGuid, Guid? plasticExtruder, Guid? compositeExtruder, Guid? plastic, Guid? composite, bool isTemp)
        {
            return new SlotExtruderMaterialSetting(slotGuid, isTemp)
            {
                ExtruderPGuid = plasticExtruder,
                ExtruderCGuid = compositeExtruder,
                PlasticGuid = plastic,
                CompositeGuid = composite
            };
        }

        /// <summary>
        /// Builds settings for a plastic-only extruder. The parent guid goes to the constructor and
        /// every physical value is read from the memento's True-prefixed members.
        /// </summary>
        private static IBaseSettings CreateExtruderPSettings(IExtruderPMemento extruderP, Guid parentGuid, bool isTemp)
        {
            ExtruderPSettings settings = new(parentGuid, isTemp);

            // The name is made from NozzleDiameter, not TrueNozzleDiameter, and from a localized
            // unit string. Interpolation formats the number with the current culture, so 0.4 can
            // appear as "0,4" under a culture that uses a decimal comma.
            settings.Name.Total = $"FFF - {extruderP.NozzleDiameter} {LocalizationProvider.Instance.GetString("Unit", "mm")}";

            // The X, Y and Z offsets are copied one to one from the memento.
            settings.OffsetX.Total = extruderP.TrueOffsetX;
            settings.OffsetY.Total = extruderP.TrueOffsetY;
            settings.OffsetZ.Total = extruderP.TrueOffsetZ;

            settings.NozzleDiameter.Total = extruderP.TrueNozzleDiameter;
            settings.HeatupSpeed.Total = extruderP.TrueHeatupSpeed;
            settings.HasFan.Total = extruderP.TrueHasFan;
            settings.FanIndex.Total = extruderP.TrueFanIndex;

            // Runs after the last mapped field; new mappings belong above this call, as in every
            // other builder here.
            settings.FixChanges();

            return settings;
        }

        /// <summary>
        /// Builds settings for the fiber-capable extruder. It shares offsets, heat-up speed and fan
        /// fields with the plastic extruder and adds cutting and nozzle-contact values.
        /// </summary>
        private static IBaseSettings CreateExtruderCSettings(IExtruderPFMemento extruderPF, Guid parentGuid, bool isTemp)
        {
            ExtruderCSettings settings = new(parentGuid, isTemp);

            settings.OffsetX.Total = extruderPF.TrueOffsetX;
            settings.OffsetY.Total = extruderPF.TrueOffsetY;
            settings.OffsetZ.Total = extruderPF.TrueOffsetZ;

            // NozzleCDiameter and CutCode are read from members without the True prefix, unlike
            // the surrounding fields.
            settings.NozzleCDiameter.Total = extruderPF.NozzleCDiameter;
            settings.CutDistance.Total = extruderPF.TrueCutDistance;
            // The memento's extra fiber length is stored as the fiber restart length.
            settings.FiberRestartLength.Total = extruderPF.TrueExtraLengthF;
            settings.HeatupSpeed.Total = extruderPF.TrueHeatupSpeed;
            settings.FanIndex.Total = extruderPF.TrueFanIndex;
            settings.HasFan.Total = extruderPF.TrueHasFan;
            settings.CutCode.Total = extruderPF.CutCode;
            settings.NozzleContactRadius.Total = extruderPF.TrueNozzleContactRadius;
            settings.NozzleContactRadiusExtended.Total = extruderPF.TrueNozzleContactRadiusExtended;

            // Every assignment above lands before this single FixChanges call.
            settings.FixChanges();

            return settings;
        }

        /// <summary>
        /// Flattens the profile memento and its nested memento groups (layup rule, global,
        /// variable, per-feature and support) into one flat ProfileSettings object, giving each
        /// group's fields a name prefix.
        /// </summary>
        private static IBaseSettings CreateProfile(IProfileMemento profile, bool isTemp)
        {
            // Keeps the stored id when there is one. A memento without an id gets a fresh random
            // guid, so converting the same id-less profile twice yields two different ids.
            ProfileSettings settings = new(profile.GUID ?? Guid.NewGuid(), isTemp);

            settings.Name.Total = profile.Name;
            // The layup rule block sets which fiber perimeters and infill are generated and how
            // many insets of each kind are laid.
            settings.GenerateFiberPerimeters.Total = profile.LayupRule.TrueGenerateFiberPerimeters;
            settings.GenerateFiberInfill.Total = profile.LayupRule.TrueGenerateFiberInfill;
            settings.Inset0Count.Total = profile.LayupRule.TrueInset0Count;
            settings.InsetXPCount.Total = profile.LayupRule.TrueInsetXPOnlyCount;
            settings.InsetXPOuterWithFiberCount.Total = profile.LayupRule.TrueOuterPlasticWhenFiberCount;
            settings.InsetXPInnerWithFiberCount.Total = profile.LayupRule.TrueInnerPlasticWhenFiberCount;
            settings.InsetFOuterCount.Total = profile.LayupRule.TrueInsetFOuterCount;
            settings.InsetFInnerCount.Total = profile.LayupRule.TrueInsetFInnerCount;
            // The layup rule's cellular percentage is stored as the plastic cellular fill density,
            // not as a fiber value.
            settings.InfillPCellularFillDensity.Total = profile.LayupRule.TrueInfillCPercent;
            // Converts between two enum types by member name: ToString gives the source name and
            // Enum.Parse looks it up in FiberInfillType. A name missing from the target type
            // throws ArgumentException. A source value with no name turns into a numeric string,
            // which Parse accepts as that number in the target type.
            settings.InfillFType.Total = (FiberInfillType)Enum.Parse(typeof(FiberInfillType), profile.LayupRule.TrueFiberInfillType.ToString());
            // AngleList is copied as the object it is, with no True-prefixed variant read.
            settings.InfillFSolidAngleList.Total = profile.LayupRule.AngleList;
            settings.InfillFRhombicFirstRibAngle.Total = profile.LayupRule.TrueRombicGridFirstRibAngle;
            settings.InfillFRhombicSecondRibAngle.Total = profile.LayupRule.TrueRombicGridSecondRibAngle;
            settings.InfillFRhombicFillDensity.Total = profile.LayupRule.TrueRombicGridDensity;
            settings.InfillFIsogridFillAngle.Total = profile.LayupRule.TrueIsogridOrientation;
            settings.InfillFIsogridFillDensity.Total = profile.LayupRule.TrueIsogridDensity;
            settings.InfillFAnisogridFillAngle.Total = profile.LayupRule.TrueAnisogridOrientation;
            settings.InfillFAnisogridRibsAngle.Total = profile.LayupRule.TrueAnisogridAngleBetweenMainRibs;
            settings.InfillFAnisogridFillDensity.Total = profile.LayupRule.TrueAnisogridDensity;

            // Global memento values: layer heights as ratios to the macro layer, first-layer
            // settings for plastic and fiber, and travel, retraction, coasting and wiping
            // switches.
            settings.AllowGenerateFiber.Total = profile.GlobalSettingsMemento.TrueAllowGenerateFiber;
            settings.MacroLayerHeight.Total = profile.GlobalSettingsMemento.TrueMacroLayerHeight;
            settings.Inset0RatioToMacro.Total = profile.GlobalSettingsMemento.TrueInset0RatioToMacro;
            settings.InsetXPRatioToMacro.Total = profile.GlobalSettingsMemento.TrueInsetXPRatioToMacro;
            settings.InfillRatioToMacro.Total = profile.GlobalSettingsMemento.TrueInfillRatioToMacro;
            settings.SupportThickRatioToMacro.Total = profile.GlobalSettingsMemento.TrueSupportThickRatioToMacro;
            settings.FLEWCoeffToNormal.Total = profile.GlobalSettingsMemento.TrueFLEWCoeffToNormal;
            settings.FLThickness.Total = profile.GlobalSettingsMemento.TrueFLThickness;
            settings.FLSpeed.Total = profile.GlobalSettingsMemento.TrueFLSpeed;
            settings.FLExtrusionMultP.Total = profile.GlobalSettingsMemento.TrueFLExtrusionMultiplierP;
            settings.FiberFLEWCoeffToNormal.Total = profile.GlobalSettingsMemento.TrueFiberFLEWCoeffToNormal;
            settings.FiberFLThickness.Total = profile.GlobalSettingsMemento.TrueFiberFLThickness;
            settings.FiberFLSpeedCoeff.Total = profile.GlobalSettingsMemento.TrueFiberFLSpeedCoeff;
            settings.FiberFLExtrusionMultP.Total = profile.GlobalSettingsMemento.TrueFiberFLExtrusionMultiplierP;
            settings.TrimGapRatio.Total = profile.GlobalSettingsMemento.TrueTrimGapRatio;
            settings.DoZHop.Total = profile.GlobalSettingsMemento.TrueDoZHop;
            settings.DoAvoidCrossingPerimeters.Total = profile.GlobalSettingsMemento.TrueDoAvoidCrossingPerimeters;
            settings.AvoidCrossingInnerOffsetCoeff.Total = profile.GlobalSettingsMemento.TrueAvoidCrossingInnerOffsetCoeff;
            settings.AvoidCrossingOuterOffsetCoeff.Total = profile.GlobalSettingsMemento.TrueAvoidCrossingOuterOffsetCoeff;
            settings.DoRetractOnlyWhenCrossingPerimeters.Total = profile.GlobalSettingsMemento.TrueDoRetractOnlyWhenCrossingPerimeters;
            settings.DoRetractOnLayerChange.Total = profile.GlobalSettingsMemento.TrueDoRetractOnLayerChange;
            settings.DoCoastAtEnd.Total = profile.GlobalSettingsMemento.TrueDoCoastAtEnd;
            settings.DoWipeNozzle.Total = profile.GlobalSettingsMemento.TrueDoWipeNozzle;
            settings.MinLayerTimeForSlowing.Total = profile.GlobalSettingsMemento.TrueMinLayerTimeForSlowing;

            // Mostly the global variable memento: solid layer counts, brim, skirt, support and
            // wipe tower geometry. WipeTowerPrintSpeed is read without the True prefix.
            settings.InfillSTopLayerCount.Total = profile.GlobalVariableSettingsMemento.TrueInfillSTopLayerCount;
            settings.InfillSBottomLayerCount.Total = profile.GlobalVariableSettingsMemento.TrueInfillSBottomLayerCount;
            settings.GenerateBrim.Total = profile.GlobalVariableSettingsMemento.TrueGenerateBrim;
            settings.GenerateSkirt.Total = profile.GlobalVariableSettingsMemento.TrueGenerateSkirt;
            settings.GenerateSupport.Total = profile.GlobalVariableSettingsMemento.TrueGenerateSupport;
            settings.GenerateWipeTower.Total = profile.GlobalVariableSettingsMemento.TrueGenerateWipeTower;
            settings.WipeTowerPrintSpeed.Total = profile.GlobalVariableSettingsMemento.WipeTowerPrintSpeed;
            settings.WipeTowerPosX.Total = profile.GlobalVariableSettingsMemento.TrueWipeTowerPosX;
            settings.WipeTowerPosY.Total = profile.GlobalVariableSettingsMemento.TrueWipeTowerPosY;
            settings.WipeTowerWidth.Total = profile.GlobalVariableSettingsMemento.TrueWipeTowerWidth;
            settings.WipeTowerLength.Total = profile.GlobalVariableSettingsMemento.TrueWipeTowerLength;
            settings.WipeTowerLoopsCount.Total = profile.GlobalVariableSettingsMemento.TrueWTLoopsCount;
            // Arc fitting and spiral vase are read from the global memento even though they sit
            // among the variable values.
            settings.EnableArcFitting.Total = profile.GlobalSettingsMemento.TrueEnableArcFitting;
            settings.IsSpiralVase.Total = profile.GlobalSettingsMemento.TrueIsSpiralVase;
            settings.WipeTowerBrimLoopsCount.Total = profile.GlobalVariableSettingsMemento.TrueBrimWTLoopsCount;

            // Outer-inset plastic settings, including the expansion values for outer contours and
            // holes.
            settings.Inset0EWCoeff.Total = profile.Inset0PlasticSettingsMemento.TrueEWCoeff;
            settings.Inset0ExtrusionMultP.Total = profile.Inset0PlasticSettingsMemento.TrueExtrusionMultiplierP;
            settings.Inset0Speed.Total = profile.Inset0PlasticSettingsMemento.TrueSpeed;
            settings.OuterContourExpansion.Total = profile.Inset0PlasticSettingsMemento.TrueOuterContourExpansion;
            settings.HolesExpansion.Total = profile.Inset0PlasticSettingsMemento.TrueHolesExpansion;

            settings.InsetXPEWCoeff.Total = profile.InsetXPlasticSettingsMemento.TrueEWCoeff;
            settings.InsetXPExtrusionMultP.Total = profile.InsetXPlasticSettingsMemento.TrueExtrusionMultiplierP;
            settings.InsetXPSpeed.Total = profile.InsetXPlasticSettingsMemento.TrueSpeed;

            // Overhang infill and overhang inset groups; the memento's flow multipliers map to the
            // ExtrusionMult and FlowMultiplier fields.
            settings.GenerateOverhangInfill.Total = profile.OverhangInfillSettingsMemento.TrueGenerateOverhangInfill;
            settings.OverhangInfillPExtrusionMult.Total = profile.OverhangInfillSettingsMemento.TrueInfillFlowMultiplier;
            settings.OverhangInfillPSpeed.Total = profile.OverhangInfillSettingsMemento.TrueInfillPrintSpeed;
            settings.OverhangInfillPFanSpeed.Total = profile.OverhangInfillSettingsMemento.TrueInfillFanSpeed;
            settings.OverhangInfillPOverrideFanSpeed.Total = profile.OverhangInfillSettingsMemento.TrueNeedOverrideFanSpeed;

            settings.GenerateOverhangInsets.Total = profile.OverhangInsetSettingsMemento.TrueGenerateOverhangPerimeters;
            settings.OverhangInsetPFlowMultiplier.Total = profile.OverhangInsetSettingsMemento.TruePerimetersFlowMultiplier;
            settings.OverhangInsetPSpeed.Total = profile.OverhangInsetSettingsMemento.TruePerimetersPrintSpeed;

            // Fiber printing group: the speed limits for the start, normal and finish phases, arc
            // limits, phase lengths and the plastic multiplier after a cut.
            settings.FiberDoZHopAfterCut.Total = profile.FiberPrintingSettingsMemento.TrueDoZHopAfterCut;
            settings.FiberStartMaxSpeed.Total = profile.FiberPrintingSettingsMemento.TrueStartMaxSpeed;
            settings.FiberStartMinSpeed.Total = profile.FiberPrintingSettingsMemento.TrueStartMinSpeed;
            settings.FiberStartMinLimitSpeed.Total = profile.FiberPrintingSettingsMemento.TrueStartMinLimitSpeed;
            settings.FiberNormalMaxSpeed.Total = profile.FiberPrintingSettingsMemento.TrueNormalMaxSpeed;
            settings.FiberNormalMinSpeed.Total = profile.FiberPrintingSettingsMemento.TrueNormalMinSpeed;
            settings.FiberNormalMinLimitSpeed.Total = profile.FiberPrintingSettingsMemento.TrueNormalMinLimitSpeed;
            settings.FiberFinishMinSpeed.Total = profile.FiberPrintingSettingsMemento.TrueFinishMinSpeed;
            settings.FiberFinishMaxSpeed.Total = profile.FiberPrintingSettingsMemento.TrueFinishMaxSpeed;
            settings.FiberFinishMinLimitSpeed.Total = profile.FiberPrintingSettingsMemento.TrueFinishMinLimitSpeed;
            settings.FiberMinRadius.Total = profile.FiberPrintingSettingsMemento.TrueMinRadius;
            settings.FiberMaxArcSegmentLength.Total = profile.FiberPrintingSettingsMemento.TrueMaxArcSegmentLength;
            settings.FiberStartLength.Total = profile.FiberPrintingSettingsMemento.TrueStartLength;
            settings.FiberSlowLength.Total = profile.FiberPrintingSettingsMemento.TrueSlowLength;
            settings.FiberTensionLength.Total = profile.FiberPrintingSettingsMemento.TrueTensionLength;
            settings.FiberAfterCutExtrusionMultP.Total = profile.FiberPrintingSettingsMemento.TruePlasticAfterCutCoeff;
            // Same name-based enum conversion as the fiber infill type; the alias at the top of
            // the file makes FiberPrintOrder here mean the SettingsDB enum.
            settings.FiberPrintOrder.Total = (FiberPrintOrder)Enum.Parse(typeof(FiberPrintOrder), profile.FiberPrintingSettingsMemento.TrueFiberPrintOrder.ToString());

            // Fiber inset values take an absolute extrusion width (EW) instead of the EWCoeff used
            // by the plastic groups.
            settings.InsetXFEW.Total = profile.InsetXFiberSettingsMemento.TrueEW;
            settings.InsetXFExtrusionFPercent.Total = profile.InsetXFiberSettingsMemento.TrueExtrusionFiberRegularPercent;
            settings.InsetXFSpeedCoeff.Total = profile.InsetXFiberSettingsMemento.TrueSpeedCoefficient;

            // Solid plastic infill: the memento's starting angle and angle step become the fill
            // angle and its step.
            settings.InfillPSolidEWCoeff.Total = profile.InfillPlasticSolidSettingsMemento.TrueEWCoeff;
            settings.InfillPSolidExtrusionMultP.Total = profile.InfillPlasticSolidSettingsMemento.TrueExtrusionMultiplierP;
            settings.InfillPSolidSpeed.Total = profile.InfillPlasticSolidSettingsMemento.TrueSpeed;
            settings.InfillExtensionIntoPerimeters.Total = profile.InfillPlasticSolidSettingsMemento.TrueExtendIntoPerimeter;
            settings.InfillPSolidFillAngle.Total = profile.InfillPlasticSolidSettingsMemento.TrueStartingAngle;
            settings.InfillPSolidFillAngleStep.Total = profile.InfillPlasticSolidSettingsMemento.TrueAngleStep;
            settings.InfillPSolidDoThinLayersOnTop.Total = profile.InfillPlasticSolidSettingsMemento.TrueDoThinSolidOnEdges;

            settings.InfillPCellularEWCoeff.Total = profile.InfillPlasticCellularSettingsMemento.TrueEWCoeff;
            settings.InfillPCellularExtrusionMultP.Total = profile.InfillPlasticCellularSettingsMemento.TrueExtrusionMultiplierP;
            settings.InfillPCellularSpeed.Total = profile.InfillPlasticCellularSettingsMemento.TrueSpeed;
            // The cellular plastic infill type is converted to InfillType by name, with the same
            // rules as the other Enum.Parse conversions.
            settings.InfillPCellularFillType.Total = (InfillType)Enum.Parse(typeof(InfillType), profile.InfillPlasticCellularSettingsMemento.TrueInfillCType.ToString());
            settings.InfillPCellularFillAngle.Total = profile.InfillPlasticCellularSettingsMemento.TrueStartingAngle;
            settings.InfillPCellularFillAngleStep.Total = profile.InfillPlasticCellularSettingsMemento.TrueAngleStep;

            // Solid and cellular fiber infill groups share one shape: width, fiber extrusion
            // percent, speed coefficient, minimum segment length and extension into perimeters.
            settings.InfillFSolidEW.Total = profile.InfillXFiberSolidSettingsMemento.TrueEW;
            settings.InfillFSolidExtrusionFPercent.Total = profile.InfillXFiberSolidSettingsMemento.TrueExtrusionFiberRegularPercent;
            settings.InfillFSolidSpeedCoeff.Total = profile.InfillXFiberSolidSettingsMemento.TrueSpeedCoefficient;
            settings.InfillFSolidMinSegmentLength.Total = profile.InfillXFiberSolidSettingsMemento.TrueMinSegmentLength;
            settings.InfillFSolidExtendIntoPerimeters.Total = profile.InfillXFiberSolidSettingsMemento.TrueExtendIntoPerimeters;

            settings.InfillFCellularEW.Total = profile.InfillXFiberCellularSettingsMemento.TrueEW;
            settings.InfillFCellularExtrusionFPercent.Total = profile.InfillXFiberCellularSettingsMemento.TrueExtrusionFiberRegularPercent;
            settings.InfillFCellularSpeedCoeff.Total = profile.InfillXFiberCellularSettingsMemento.TrueSpeedCoefficient;
            settings.InfillFCellularMinSegmentLength.Total = profile.InfillXFiberCellularSettingsMemento.TrueMinSegmentLength;
            settings.InfillFCellularExtendIntoPerimeters.Total = profile.InfillXFiberCellularSettingsMemento.TrueExtendIntoPerimeters;
            // The anisogrid rib placement also comes from the cellular fiber group and is
            // converted by name.
            settings.InfillFAnisogridRibPlacement.Total = (AnisogridRibPlacement)Enum.Parse(typeof(AnisogridRibPlacement), profile.InfillXFiberCellularSettingsMemento.TrueAnisogridRibPlacement.ToString());

            // Brim and skirt values: extrusion multiplier, loop counts and skirt distance.
            settings.BrimEWCoeff.Total = profile.BrimSettingsMemento.TrueEWCoeff;
            settings.BrimExtrusionMultP.Total = profile.BrimSettingsMemento.TrueExtrusionMultiplierP;
            settings.BrimLoops.Total = profile.BrimSettingsMemento.TrueLoops;

            settings.SkirtExtrusionMultP.Total = profile.SkirtSettingsMemento.TrueExtrusionMultiplierP;
            settings.SkirtDistance.Total = profile.SkirtSettingsMemento.TrueDistance;
            settings.SkirtLoops.Total = profile.SkirtSettingsMemento.TrueLoops;

            // The support group (SSMemento) fills every Support-prefixed field. The memento's up
            // and bottom air gaps become top and bottom, and its infill percent becomes a fill
            // density.
            settings.GenerateSupportTopInterface.Total = profile.SSMemento.TrueGenerateTopInterface;
            settings.GenerateSupportBottomInterface.Total = profile.SSMemento.TrueGenerateBottomInterface;
            settings.SupportTopInterfaceLayerCount.Total = profile.SSMemento.TrueTopInterfaceLayerCount;
            settings.SupportBottomInterfaceLayerCount.Total = profile.SSMemento.TrueBottomInterfaceLayerCount;
            settings.SupportInterfaceExtrusionMultrP.Total = profile.SSMemento.TrueInterfaceExtrusionMultiplierP;
            settings.SupportExtrusionMultP.Total = profile.SSMemento.TrueExtrusionMultiplierP;
            settings.GenerateInternalSupport.Total = profile.SSMemento.TrueGenerateInternalSupport;
            settings.SupportShellLoopsCount.Total = profile.SSMemento.TrueShellLoopsCount;
            settings.SupportInterfaceShellLoopsCount.Total = profile.SSMemento.TrueInterfaceShellLoopsCount;
            settings.SupportDoAirgaps.Total = profile.SSMemento.TrueDoAirGap;
            settings.SupportAirGapTop.Total = profile.SSMemento.TrueAirGapToUp;
            settings.SupportAirGapBottom.Total = profile.SSMemento.TrueAirGapToBottom;
            settings.SelfSupportDistanceCoeff.Total = profile.SSMemento.TrueSelfSupportDistanceCoeff;
            settings.SupportEWCoeff.Total = profile.SSMemento.TrueEWCoeff;
            settings.SupportInterfaceEWCoeff.Total = profile.SSMemento.TrueInterfaceEWCoeff;
            settings.SupportFillDensity.Total = profile.SSMemento.TrueInfillPercent;
            settings.SupportInterfaceFillDensity.Total = profile.SSMemento.TrueInterfaceInfillPercent;
            settings.SupportFillAngle.Total = profile.SSMemento.TrueInfillStartingAngle;
            settings.SupportXYDistance.Total = profile.SSMemento.TrueXYDistanceFromObject;
            settings.SupportSpeed.Total = profile.SSMemento.TrueSpeed;
            settings.SupportInterfaceSpeed.Total = profile.SSMemento.TrueInterfaceSpeed;
            // Two separate enum conversions by name: the main support fill type and the interface
            // fill type, each from its own cellular type member.
            settings.SupportFillType.Total = (SupportInfillType)Enum.Parse(typeof(SupportInfillType), profile.SSMemento.TrueCellularType.ToString());
            settings.SupportInterfaceFillType.Total = (InterfaceSupportInfillType)Enum.Parse(typeof(InterfaceSupportInfillType), profile.SSMemento.TrueInterfaceCellularType.ToString());

            // Version, description and approval flag are copied as for the other setting kinds.
            settings.Version.Total = profile.TrueVersion;

            // A null description is stored as an empty string, so this field is never null after
            // conversion.
            settings.Description.Total = profile.Description ?? "";
            settings.IsBelmetoApproved.Total = profile.TrueIsBelmetoApproved;

            // Every profile field above is set before this one FixChanges call.
            settings.FixChanges();

            return settings;
        }

        /// <summary>
        /// Builds a composite from a fiber alone. Only fiber-side fields are filled, and both Name
        /// and FiberName take the fiber's name; the plastic fields are left as the constructor made
        /// them, apart from the zeroing below.
        /// </summary>
        private static IBaseSettings CreateCompositeWithoutPlastic(IMaterialFMemento fiber, bool isTemp)
        {
            // Uses the fiber's own id, or a random guid when it has none. Unlike the paired case,
            // no second id is mixed in.
            CompositeSettings settings = new(fiber.GUID ?? Guid.NewGuid(), isTemp);

            settings.FiberName.Total = fiber.Name;
            settings.Name.Total = fiber.Name;
            settings.FiberType.Total = fiber.FiberType;
            settings.FiberDiameter.Total = fiber.TrueFiberDiameter;
            settings.ExtraSpeedF.Total = fiber.TrueExtraSpeedF;
            settings.ZHopF.Total = fiber.TrueZHopF;
            settings.ZHopFPauseAdhesion.Total = fiber.TrueZHopFPauseAdhesion;
            // The memento's empty distance at the end of a polygon is stored as the finish ironing
            // distance.
            settings.FinishIroningDistance.Total = fiber.TrueEndPolygonEmptyDistanceMM;
            settings.LinearDensity.Total = fiber.TrueLinearDensity;
            settings.CostPerSpool.Total = fiber.TrueCostPerSpool;
            settings.FiberSpoolLength.Total = fiber.TrueLengthPerSpool;

            settings.Description.Total = fiber.Description ?? "";
            settings.Version.Total = fiber.TrueVersion;
            settings.RegularFanSpeed.Total = fiber.TrueFanSpeed;
            settings.IsBelmetoApproved.Total = fiber.TrueIsBelmetoApproved;

            // When the fiber disables plastic retraction, the four retraction and extra-length
            // values are forced to zero; otherwise they are left untouched.
            if (!fiber.TrueDoPlasticRetract)
            {
                settings.RetractionLengthOnTravel.Total = 0;
                settings.RetractionLengthOnToolChange.Total = 0;
                settings.ExtraLengthPOnToolChange.Total = 0;
                settings.ExtraLengthP.Total = 0;
            }

            // Runs after the optional zeroing, so the zeroed values are covered by this call too.
            settings.FixChanges();

            return settings;
        }

        /// <summary>
        /// Builds a composite from a fiber and a plastic. Fiber fields are copied first, then
        /// plastic fields, and the fiber's retraction switch can then override four of the plastic
        /// values.
        /// </summary>
        private static IBaseSettings CreateComposite(IMaterialFMemento fiber, IMaterialPMemento plastic, bool isTemp)
        {
            // Starts from a random guid, which is kept unless both input ids exist.
            Guid guid = Guid.NewGuid();

            // With both ids present the composite id is their byte-wise XOR. The same pair always
            // gives the same id, and swapping fiber and plastic ids gives the same result, since
            // XOR is symmetric.
            if (fiber.GUID.HasValue && plastic.GUID.HasValue)
            {
                // ToByteArray and the Guid(byte[]) constructor use the same byte layout, so XOR
                // over the 16 array positions round-trips into a valid Guid.
                var fiberByteArray = fiber.GUID.Value.ToByteArray();
                var plasticByteArray = plastic.GUID.Value.ToByteArray();
                var result = new byte[16];

                for (int i = 0; i < 16; i++)
                {
                    // Example: a fiber byte 0x0F and a plastic byte 0x3C combine to 0x33; the loop
                    // does this for all 16 bytes.
                    result[i] = (byte)(fiberByteArray[i] ^ plasticByteArray[i]);
                }

                guid = new Guid(result);
            }

            CompositeSettings settings = new(guid, isTemp);

            settings.FiberName.Total = fiber.Name;
            // Joins both names with " + ", so fiber "A" and plastic "B" give "A + B", while
            // FiberName and PlasticName keep the parts.
            settings.Name.Total = fiber.Name + " + " + plastic.Name;
            settings.FiberType.Total = fiber.FiberType;
            settings.FiberDiameter.Total = fiber.TrueFiberDiameter;
            settings.ExtraSpeedF.Total = fiber.TrueExtraSpeedF;
            settings.ZHopF.Total = fiber.TrueZHopF;
            settings.ZHopFPauseAdhesion.Total = fiber.TrueZHopFPauseAdhesion;
            settings.FinishIroningDistance.Total = fiber.TrueEndPolygonEmptyDistanceMM;
            settings.LinearDensity.Total = fiber.TrueLinearDensity;
            settings.CostPerSpool.Total = fiber.TrueCostPerSpool;
            settings.FiberSpoolLength.Total = fiber.TrueLengthPerSpool;

            settings.Description.Total = fiber.Description ?? "";
            settings.Version.Total = fiber.TrueVersion;
            settings.RegularFanSpeed.Total = fiber.TrueFanSpeed;
            settings.IsBelmetoApproved.Total = fiber.TrueIsBelmetoApproved;

            // Plastic fields are copied into the composite's plastic-side fields. The filament
            // diameter goes to PlasticDiameter, and the plastic's cost, density and spool weight
            // go to Plastic-prefixed fields so they don't clash with the fiber's cost.
            settings.PlasticName.Total = plastic.Name;
            settings.PlasticType.Total = plastic.PlasticType;
            // ToArgb packs alpha, red, green and blue into one int, and X8 writes it as eight
            // uppercase hex digits, alpha first. Opaque pure red becomes "#FFFF0000"; a negative
            // int still prints as eight digits.
            settings.Color.Total = $"#{plastic.Color.ToArgb():X8}";
            settings.PlasticDiameter.Total = plastic.TrueFilamentDiameter;
            settings.ExtrusionMultiplierP.Total = plastic.TrueExtrusionMultiplierP;
            settings.TemperaturePrint.Total = plastic.TrueTemperaturePrint;
            settings.EnablePreheat.Total = plastic.TrueEnablePreheat;
            settings.TemperaturePreheat.Total = plastic.TrueTemperaturePreheat;
            settings.TemperatureWait.Total = plastic.TrueTemperatureWait;
            settings.BedTemperature.Total = plastic.TrueBedHeatupTemperature;
            settings.FirstLayersHeight.Total = plastic.TrueFirstLayersHeightMM;
            settings.TemperatureOnFLs.Total = plastic.TrueTemperatureOnFLs;
            settings.BedTemperatureOnFLs.Total = plastic.TrueBedHeatupOnFLs;
            settings.EnablePrintCooling.Total = plastic.TrueEnablePrintCooling;
            settings.FirstLayersFanHeight.Total = plastic.TrueFirstLayersFanHeight;
            settings.FirstLayersFanSpeed.Total = plastic.TrueFirstLayersFanSpeed;
            // These four values can be overwritten by the zeroing block below.
            settings.RetractionLengthOnTravel.Total = plastic.TrueRetractionLengthOnTravel;
            settings.RetractionLengthOnToolChange.Total = plastic.TrueRetractionLengthOnChangingExtruder;
            settings.ExtrusionSpeedP.Total = plastic.TrueExtraSpeedP;
            settings.ExtraLengthPOnToolChange.Total = plastic.TrueExtraLengthPOnToolChange;
            settings.RetractionSpeed.Total = plastic.TrueRetractionSpeed;
            settings.ExtraLengthP.Total = plastic.TrueExtraLengthP;
            settings.PlasticCostPerSpool.Total = plastic.TrueCostPerSpool;
            settings.PlasticDensity.Total = plastic.TrueDensity;
            settings.PlasticSpoolWeight.Total = plastic.TrueSpoolWeight;

            // Must come after the plastic copies above. If it ran first, the plastic's retraction
            // values would overwrite the zeros.
            if (!fiber.TrueDoPlasticRetract)
            {
                settings.RetractionLengthOnTravel.Total = 0;
                settings.RetractionLengthOnToolChange.Total = 0;
                settings.ExtraLengthPOnToolChange.Total = 0;
                settings.ExtraLengthP.Total = 0;
            }

            // Covers both the copied plastic values and any zeroed retraction values.
            settings.FixChanges();

            return settings;
        }

        /// <summary>
        /// Builds printer settings: travel speeds, build volume, home positions, table heating,
        /// tool-change behavior, accelerations, jerks and G-code text.
        /// </summary>
        private static IBaseSettings CreatePrinterSettings(IPrinterMemento printer, bool isTemp)
        {
            // Keeps the printer memento's id, or gives a random guid when it is null.
            PrinterSettings settings = new(printer.GUID ?? Guid.NewGuid(), isTemp);

            settings.Name.Total = printer.Name;
            settings.TravelSpeedXY.Total = printer.TrueTravelSpeedXY;
            settings.TravelSpeedZ.Total = printer.TrueTravelSpeedZ;
            // Width, length and height map to the X, Y and Z area sizes in that order.
            settings.AreaSizeX.Total = printer.TrueWidth;
            settings.AreaSizeY.Total = printer.TrueLength;
            settings.AreaSizeZ.Total = printer.TrueHeight;
            settings.HomeXPosition.Total = printer.TrueHomeXPosition;
            settings.HomeYPosition.Total = printer.TrueHomeYPosition;
            settings.HomeZPosition.Total = printer.TrueHomeZPosition;
            settings.HasHeatedTable.Total = printer.TrueHasHeatedTable;
            settings.TableHeatupSpeed.Total = printer.TrueTableHeatupSpeed;
            // The memento's up-on-extruder-change distance becomes the Z lift on tool change.
            settings.AdditionalRetract.Total = printer.TrueAdditionalRetractMM;
            settings.DoUnretractBeforeToolChange.Total = printer.TrueDoUnretractBeforeToolChange;
            settings.ZLiftOnToolchange.Total = printer.TrueOnChangeExtruderUpMM;
            settings.UseAccelerations.Total = printer.TrueUseAccelerations;
            settings.Inset0Acceleration.Total = printer.TrueInset0Acceleration;
            // The memento's other-moves acceleration and jerk become the regular values, beside
            // the separate outer-inset ones.
            settings.RegularAcceleration.Total = printer.TrueOthersAcceleration;
            settings.UseJerks.Total = printer.TrueUseJerks;
            settings.Inset0Jerk.Total = printer.TrueInset0Jerk;
            settings.RegularJerk.Total = printer.TrueOthersJerk;
            // Kinematics type is converted by member name, with the same ArgumentException and
            // numeric-string rules as the profile enums.
            settings.KinematicsType.Total = (KinematicsType)Enum.Parse(typeof(KinematicsType), printer.TrueKinematicsType.ToString());
            settings.BlocksBufferSize.Total = printer.TrueBlocksBufferSize;
            settings.DefaultAccelerationRetract.Total = printer.TrueDefaultAccelerationRetract;
            settings.DefaultAccelerationX.Total = printer.TrueDefaultAccelerationX;
            settings.DefaultAccelerationY.Total = printer.TrueDefaultAccelerationY;
            settings.DefaultAccelerationZ.Total = printer.TrueDefaultAccelerationZ;
            settings.DefaultAccelerationE.Total = printer.TrueDefaultAccelerationE;
            settings.DefaultJerkX.Total = printer.TrueDefaultJerkX;
            settings.DefaultJerkY.Total = printer.TrueDefaultJerkY;
            settings.DefaultJerkZ.Total = printer.TrueDefaultJerkZ;
            settings.DefaultJerkE.Total = printer.TrueDefaultJerkE;
            // Null start or end G-code is stored as an empty string, so both fields always hold
            // text.
            settings.StartGCode.Total = printer.StartGCode ?? "";
            settings.EndGCode.Total = printer.EndGCode ?? "";
            settings.Version.Total = printer.TrueVersion;

            settings.Description.Total = printer.Description ?? "";
            settings.IsBelmetoApproved.Total = printer.TrueIsBelmetoApproved;

            // Runs after all printer fields, including description and approval flag.
            settings.FixChanges();

            return settings;
        }

        /// <summary>
        /// Builds standalone plastic settings. This copies more plastic fields than the composite
        /// does, such as minimum travel before retraction, coasting, nozzle wipe, Z-hop and fan
        /// speeds.
        /// </summary>
        private static IBaseSettings CreatePlasticSettings(IMaterialPMemento plastic, bool isTemp)
        {
            // Keeps the plastic memento's id, or gives a random guid when it is null.
            PlasticSettings settings = new(plastic.GUID ?? Guid.NewGuid(), isTemp);

            settings.Name.Total = plastic.Name;
            settings.PlasticType.Total = plastic.PlasticType;
            // Same ARGB-to-hex color format as in the composite.
            settings.Color.Total = $"#{plastic.Color.ToArgb():X8}";
            // Here the diameter goes to FilamentDiameter, while the composite stores the same
            // memento value in PlasticDiameter.
            settings.FilamentDiameter.Total = plastic.TrueFilamentDiameter;
            settings.ExtrusionMultiplierP.Total = plastic.TrueExtrusionMultiplierP;
            settings.TemperaturePrint.Total = plastic.TrueTemperaturePrint;
            settings.TemperatureOnFLs.Total = plastic.TrueTemperatureOnFLs;
            settings.TemperatureWait.Total = plastic.TrueTemperatureWait;
            settings.EnablePreheat.Total = plastic.TrueEnablePreheat;
            settings.TemperaturePreheat.Total = plastic.TrueTemperaturePreheat;
            settings.BedTemperature.Total = plastic.TrueBedHeatupTemperature;
            settings.BedTemperatureOnFLs.Total = plastic.TrueBedHeatupOnFLs;
            settings.FirstLayersHeight.Total = plastic.TrueFirstLayersHeightMM;
            // Retraction values are copied as they are; standalone plastic has no fiber switch
            // that could zero them.
            settings.RetractionSpeed.Total = plastic.TrueRetractionSpeed;
            settings.RetractionLengthOnTravel.Total = plastic.TrueRetractionLengthOnTravel;
            settings.RetractionLengthOnToolChange.Total = plastic.TrueRetractionLengthOnChangingExtruder;
            settings.RetractMinimumTravelNoCrossing.Total = plastic.TrueRetractMinimumTravelNoCrossing;
            settings.RetractMinimumTravelOnCrossing.Total = plastic.TrueRetractMinimumTravelOnCrossing;
            settings.CoastAtEndLength.Total = plastic.TrueCoastAtEndLength;
            settings.WipeNozzleLength.Total = plastic.TrueWipeNozzleLength;
            settings.ExtrusionSpeedP.Total = plastic.TrueExtraSpeedP;
            settings.ExtraLengthP.Total = plastic.TrueExtraLengthP;
            settings.ExtraLengthPOnToolChange.Total = plastic.TrueExtraLengthPOnToolChange;
            settings.ZhopP.Total = plastic.TrueZhopP;
            settings.EnablePrintCooling.Total = plastic.TrueEnablePrintCooling;
            settings.FirstLayersFanHeight.Total = plastic.TrueFirstLayersFanHeight;
            settings.FirstLayersFanSpeed.Total = plastic.TrueFirstLayersFanSpeed;
            settings.RegularFanSpeed.Total = plastic.TrueRegularFanSpeed;
            settings.MaximumFanSpeed.Total = plastic.TrueMaximumFanSpeed;
            // The memento's minimum layer time for cooling is stored as the layer time for maximum
            // cooling.
            settings.LayerTimeForMaxCooling.Total = plastic.TrueMinLayerTimeForCooling;
            settings.Density.Total = plastic.TrueDensity;
            settings.CostPerSpool.Total = plastic.TrueCostPerSpool;
            settings.SpoolWeight.Total = plastic.TrueSpoolWeight;

            // A null description becomes an empty string, as for the other kinds.
            settings.Description.Total = plastic.Description ?? "";
            settings.Version.Total = plastic.TrueVersion;
            settings.IsBelmetoApproved.Total = plastic.TrueIsBelmetoApproved;

            // Placed after the last assignment, as in each builder above.
            settings.FixChanges();

            return settings;
        }
    }
}
