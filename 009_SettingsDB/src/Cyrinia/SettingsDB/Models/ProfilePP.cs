/*
 * Turns a print profile and the printer's per-feature extruder and material slots into extrusion
 * widths (EWUM) and filament feeds per millimetre for each printed feature. Each public
 * constructor hands its session to Calculate. Calculate creates a fresh calculator and runs the
 * plastic sections in a fixed order, then runs the fiber sections when fiber is allowed. Each
 * section casts its slot's extruder and material to plastic or composite settings and turns a
 * width coefficient and the nozzle diameter into a width. It then passes that width, a layer
 * height, filament diameters and multipliers to the shared calculator. The Get...EWUM methods
 * later pick the FL width or the regular one for a given layer index.
 */
using System;
using Cyrinia.SettingsDB.Helpers;
using Cyrinia.SettingsDB.Properties;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.Aura.Util.Extensions;
using Cyrinia.SettingsDB.Settings.PrintSettings;

namespace Cyrinia.SettingsDB.Models
{
    public class ProfilePP : ProfileTotal, IProfilePP
    {
        /// <summary>
        /// Shared by every section method and dereferenced without a null check. Calculate replaces
        /// it with a new ExtrusionCalculator on each run, so an override of Calculate must set it
        /// before calling any section method.
        /// </summary>
        protected virtual IExtrusionCalculator _calculator { get; set; }

        /// <summary>
        /// These helpers wrap base-profile values so the sections pass them to the calculator as
        /// ints. The FL and FiberFL thicknesses go through ToUM, while the macro layer height is
        /// already held as MacroLayerHeightUM.
        /// </summary>
        private int FLThicknessUMint()
        {
            return FLThickness.ToUM();
        }
        private int FiberFLThicknessUMint()
        {
            return FiberFLThickness.ToUM();
        }
        private int MacroLayerHeightUMint()
        {
            return MacroLayerHeightUM;
        }
        /// <summary>
        /// Returns FLEWCoeffToNormal unchanged. Support passes the property directly instead, and
        /// both give the same value.
        /// </summary>
        private double FLEWCoeffToNormalint()
        {
            return FLEWCoeffToNormal;
        }

        /// <summary>
        /// TEST CONSTRUCTOR ONLY!!!
        /// Generates untuned Profile settings
        /// </summary>
        protected ProfilePP()
        {
        }

        /// <summary>
        /// Generates tuned print profile for specific printer
        /// </summary>
        /// <param name="session">Printer settings</param>
        /// <param name="profile">Print profile settings</param>
        public ProfilePP(ISessionPP session, Settings.Profile.ProfileSettings profile) : base(profile)
        {
            // Calculate is virtual and runs inside the constructor, so a subclass override runs
            // before that subclass's own constructor body. The protected parameterless constructor
            // skips this step and leaves every derived value at its default and _calculator null.
            Calculate(session);
        }

        /// <summary>
        /// SessionSet is passed straight to Calculate, so it must convert to ISessionPP. The mask
        /// only reaches the base profile.
        /// </summary>
        public ProfilePP(SessionSet set, MaskRule mask) : base(set.Profile, mask)
        {
            Calculate(set);
        }

        /// <summary>
        /// Same as the mask overload, but the layup rule is handed to the base profile instead.
        /// </summary>
        public ProfilePP(SessionSet set, LayupRule layupRule) : base(set.Profile, layupRule)
        {
            Calculate(set);
        }

        /// <summary>
        /// The sections write separate properties, with one exception. SupportCalculate reads
        /// Inset0EWUM for SelfSupportDistanceUM, so Inset0PlasticCalculate must run before it. A
        /// section that returns early on a disabled flag or a missing fiber slot leaves its
        /// properties unset: zero on a fresh object.
        /// </summary>
        protected virtual void Calculate(ISessionPP session)
        {
            _calculator = new ExtrusionCalculator();
            #region Plastic Calculation
            Inset0PlasticCalculate(session);
            InsetXPlasticCalculate(session);
            SupportCalculate(session);
            BrimCalculate(session);
            SkirtCalculate(session);
            InfillPlasticSolidCalculate(session);
            InfillPlasticCellularCalculate(session);
            #endregion
            #region Fiber Calculation
            // When fiber is not allowed, every InsetXF and InfillF value keeps its default of
            // zero.
            if (AllowGenerateFiber)
            {
                InsetFiberCalculate(session);
                InfillFiberCellularCalculate(session);
                InfillFiberSolidCalculate(session);
            }
            // Runs whether or not fiber is allowed. It picks the loop count from
            // GenerateFiberPerimeters alone, so fiber perimeters with fiber disabled still select
            // InsetXPOuterWithFiberCount.
            LoopsCountForInsetXP = GenerateFiberPerimeters ? InsetXPOuterWithFiberCount : InsetXPCount;
            #endregion
        }

        /// <summary>
        /// Escape inset calculation, allows to calculate plastic or fiber inset x in one method
        /// </summary>
        public int LoopsCountForInsetXP { get; private set; }

        #region Brim

        public virtual int BrimEWUM { get; protected set; }

        public virtual double BrimExtrusionFilamentPerMM { get; protected set; }

        /// <summary>
        /// Brim width comes from BrimEWCoeff scaled by the brim nozzle diameter. The feed uses the
        /// FL thickness as its layer height, not a ratio of the macro layer height. With
        /// GenerateBrim off, nothing is touched.
        /// </summary>
        protected virtual void BrimCalculate(ISessionPP session)
        {
            if (!GenerateBrim)
                return;
            // Direct casts: a slot whose extruder or material has a different concrete type throws
            // InvalidCastException here.
            ExtruderPSettings exSlot = (ExtruderPSettings)session.BrimSlot.Extruder;
            PlasticSettings pSettings = (PlasticSettings)session.BrimSlot.Material;
            #region EWUM

            BrimEWUM = _calculator.GetEWPlasticUM(BrimEWCoeff,
                exSlot.NozzleDiameter.Total.ToUM());

            #endregion

            #region Extrusion per gram per mm

            // Argument order for the plastic-extruder call is width, combined multiplier, filament
            // diameter, layer height. The material multiplier and the feature multiplier are
            // multiplied first, so 1.0 × 0.95 gives 0.95.
            BrimExtrusionFilamentPerMM = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(
                BrimEWUM, pSettings.ExtrusionMultiplierP.Total * BrimExtrusionMultP,
                pSettings.FilamentDiameter.Total.ToUM(), FLThicknessUMint());

            #endregion
        }

        #endregion

        #region InfillCellular

        /// <summary>
        /// EWUM for InfillPCellular
        /// </summary>
        public virtual int InfillPCellularEWUM { get; protected set; }

        /// <summary>
        /// Extrusion of InfillPCellular
        /// </summary>
        public virtual double InfillPCellularExtrusionFilamentPerMM { get; protected set; }

        /// <summary>
        /// Extrusion of InfillPCellular averaged with FL
        /// </summary>
        public virtual double InfillPCellularExtrusionFilamentPerMMFL { get; protected set; }

        public virtual double InfillPCellularExtrusionFilamentPerMMFiberFL { get; protected set; }

        /// <summary>
        /// Cellular plastic infill keeps a single width for all three feeds, with no FL width
        /// variant. The FL and FiberFL feeds differ only in layer height, and both use
        /// FLExtrusionMultP in place of the cellular multiplier. There is no null check, so a slot
        /// without an extruder or material throws.
        /// </summary>
        protected virtual void InfillPlasticCellularCalculate(ISessionPP session)
        {
            // Unlike the other plastic sections, the nozzle value here is read from
            // NozzleDiameterUM rather than converted from NozzleDiameter.Total.
            ExtruderPSettings exSlot = (ExtruderPSettings)session.InfillPlasticCellularSlot.Extruder;
            PlasticSettings pSettings;

            pSettings = (PlasticSettings)session.InfillPlasticCellularSlot.Material;
            int macroLayerHeightUmPlas = FLThicknessUMint();
            int fiberFLThicknessUMint = FiberFLThicknessUMint();

            InfillPCellularEWUM = _calculator.GetEWPlasticUM(InfillPCellularEWCoeff,

                exSlot.NozzleDiameterUM);

            InfillPCellularExtrusionFilamentPerMMFL = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(
                InfillPCellularEWUM, pSettings.ExtrusionMultiplierP.Total * FLExtrusionMultP,
                pSettings.FilamentDiameter.Total.ToUM(), macroLayerHeightUmPlas);

            InfillPCellularExtrusionFilamentPerMMFiberFL = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(
                InfillPCellularEWUM, pSettings.ExtrusionMultiplierP.Total * FLExtrusionMultP,
                pSettings.FilamentDiameter.Total.ToUM(), fiberFLThicknessUMint);

            // The regular layer height is the macro height divided by InfillRatioToMacro. For
            // example, MacroLayerHeightUM 300 with a ratio of 3 gives 100.
            InfillPCellularExtrusionFilamentPerMM = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(
                InfillPCellularEWUM, pSettings.ExtrusionMultiplierP.Total * InfillPCellularExtrusionMultP,
                pSettings.FilamentDiameter.Total.ToUM(), (MacroLayerHeightUM / InfillRatioToMacro));
        }

        #endregion

        #region InfillSolid

        /// <summary>
        /// EWUM for InfillPSolid
        /// </summary>
        public virtual int InfillPSolidEWUM { get; protected set; }

        public virtual int InfillPSolidEWUMFL { get; protected set; }

        /// <summary>
        /// Extrusion of InfillPSolid
        /// </summary>
        public virtual double InfillPSolidExtrusionFilamentPerMM { get; protected set; }

        /// <summary>
        /// Extrusion of InfillPSolid averaged with FL
        /// </summary>
        public virtual double InfillPSolidExtrusionFilamentPerMMFL { get; protected set; }

        public virtual double InfillPSolidExtrusionFilamentPerMMFiberFL { get; protected set; }

        /// <summary>
        /// Solid plastic infill derives a second width, InfillPSolidEWUMFL, from the regular one.
        /// The FL and FiberFL feeds use that FL width, while the regular feed keeps the base width
        /// with InfillPSolidExtrusionMultP.
        /// </summary>
        protected virtual void InfillPlasticSolidCalculate(ISessionPP session)
        {
            ExtruderPSettings exSlot = (ExtruderPSettings)session.InfillSolidSlot.Extruder;
            PlasticSettings pSettings;

            pSettings = (PlasticSettings)session.InfillSolidSlot.Material;
            int macroLayerHeightUmPlas = FLThicknessUMint();
            int fiberFLThicknessUMint = FiberFLThicknessUMint();
            #region EWUM

            InfillPSolidEWUM = _calculator.GetEWPlasticUM(InfillPSolidEWCoeff,

                exSlot.NozzleDiameter.Total.ToUM());

            // The FL width is derived from the already computed regular width, so the two lines
            // must stay in this order.
            InfillPSolidEWUMFL = _calculator.GetEWUMFL(FLEWCoeffToNormalint(), InfillPSolidEWUM);

            #endregion

            #region Extr

            #region EWFL

            InfillPSolidExtrusionFilamentPerMMFL = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(
                InfillPSolidEWUMFL, pSettings.ExtrusionMultiplierP.Total * FLExtrusionMultP,
                pSettings.FilamentDiameter.Total.ToUM(), macroLayerHeightUmPlas);

            InfillPSolidExtrusionFilamentPerMMFiberFL = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(
                InfillPSolidEWUMFL, pSettings.ExtrusionMultiplierP.Total * FLExtrusionMultP,
                pSettings.FilamentDiameter.Total.ToUM(), fiberFLThicknessUMint);

            #endregion

            #region EWRegular
            // Here the macro height comes from MacroLayerHeight.ToUM(), whereas the cellular
            // section uses MacroLayerHeightUM.
            InfillPSolidExtrusionFilamentPerMM = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(
                InfillPSolidEWUM, pSettings.ExtrusionMultiplierP.Total * InfillPSolidExtrusionMultP,
                pSettings.FilamentDiameter.Total.ToUM(), MacroLayerHeight.ToUM() / InfillRatioToMacro);
            #endregion

            #endregion
        }

        #endregion

        #region InfillCellular

        /// <summary>
        /// EWUM for InfillFCellular
        /// </summary>
        public virtual int InfillFCellularEWUM { get; protected set; }

        /// <summary>
        /// Extrusion of InfillFCellular
        /// </summary>
        public virtual double InfillFCellularExtrusionFilamentPerMM { get; protected set; }


        /// <summary>
        /// Extrusion of infill fiber for FL
        /// </summary>
        public virtual double InfillFCellularExtrusionFilamentPerMMFL { get; protected set; }

        /// <summary>
        /// Extrusion of infill fiber for FiberFL
        /// </summary>
        public virtual double InfillFCellularExtrusionFilamentPerMMFiberFL { get; protected set; }
        /// <summary>
        /// Extrusion of InfillFCellular fiber
        /// </summary>
        public virtual double InfillFCellularExtrusionFiberPerMM { get; protected set; }




        /// <summary>
        /// Fiber cellular infill reads the same InfillFiberSlot as fiber solid infill.
        /// InfillFiberSlot itself is dereferenced without ?. so it must not be null, but a null
        /// material or extruder makes the method return. A cast of null yields null, which lets the
        /// check below catch it.
        /// </summary>
        protected virtual void InfillFiberCellularCalculate(ISessionPP session)
        {
            CompositeSettings FiberSett = (CompositeSettings)session.InfillFiberSlot.Material;
            ExtruderCSettings exSlot = (ExtruderCSettings)session.InfillFiberSlot.Extruder;
            if (FiberSett == null || exSlot == null)
                return;

            // The width comes straight from the profile's EW scaled by 1000 and truncated by the
            // int cast, not from the nozzle diameter. For example, 1.25 gives 1250, and 0.4567
            // gives 456.
            InfillFCellularEWUM = (int)(InfillFCellularEW * 1000);

            int macroLayerHeightUmPlas;
            int fiberFLThicknessUMint;
            int macroLayerHeightUmComp;

            #region Extrusion per gram per mm


            macroLayerHeightUmComp = MacroLayerHeightUMint();
            macroLayerHeightUmPlas = FLThicknessUMint();
            fiberFLThicknessUMint = FiberFLThicknessUMint();

            // Argument order for the composite call differs from the plastic one: layer height,
            // width, fiber diameter, plastic diameter, multiplier. The regular feed uses the macro
            // layer height and the bare material multiplier.
            InfillFCellularExtrusionFilamentPerMM = 
                _calculator.GetExtrusionPlasticPerMMCompositeExtruder(
                    macroLayerHeightUmComp,
                    InfillFCellularEWUM,
                    FiberSett.FiberDiameter.Total.ToUM(), FiberSett.PlasticDiameter.Total.ToUM(),
                    FiberSett.ExtrusionMultiplierP.Total);

            // The FL feed swaps in the FL thickness and scales the result by the fixed factor
            // 1.35.
            InfillFCellularExtrusionFilamentPerMMFL =
                _calculator.GetExtrusionPlasticPerMMCompositeExtruder(
                    macroLayerHeightUmPlas,
                    InfillFCellularEWUM,
                    FiberSett.FiberDiameter.Total.ToUM(), FiberSett.PlasticDiameter.Total.ToUM(), FiberSett.ExtrusionMultiplierP.Total) * 1.35;

            // The FiberFL feed changes three things: the fiber FL thickness, a width scaled by
            // FiberFLEWCoeffToNormal and truncated to int, and a multiplier times
            // FiberFLExtrusionMultP. The result is then scaled by 1.35. For example, 1250 × 0.8
            // gives a width of 1000.
            InfillFCellularExtrusionFilamentPerMMFiberFL =
                _calculator.GetExtrusionPlasticPerMMCompositeExtruder(
                    fiberFLThicknessUMint,
                    (int)(InfillFCellularEWUM * FiberFLEWCoeffToNormal),
                    FiberSett.FiberDiameter.Total.ToUM(), FiberSett.PlasticDiameter.Total.ToUM(),
                    FiberSett.ExtrusionMultiplierP.Total * FiberFLExtrusionMultP) * 1.35;

            // Dividing by 100d forces floating-point division, so a percent of 85 gives 0.85. An
            // integer percent would otherwise give 0.
            InfillFCellularExtrusionFiberPerMM = InfillFCellularExtrusionFPercent / 100d;

            #endregion
        }

        #endregion

        #region InfillSolid

        /// <summary>
        /// EWUM for InfillSolidF
        /// </summary>
        public virtual int InfillFSolidEWUM { get; protected set; }

        /// <summary>
        /// Extrusion of InfillSolidF
        /// </summary>
        public virtual double InfillFSolidExtrusionFilamentPerMM { get; protected set; }


        /// <summary>
        /// Extrusion of infill fiber fiber for FL
        /// </summary>
        public virtual double InfillFSolidExtrusionFilamentPerMMFL { get; protected set; }

        /// <summary>
        /// Extrusion of infill fiber fiber for FiberFL
        /// </summary>
        public virtual double InfillFSolidExtrusionFilamentPerMMFiberFL { get; protected set; }

        /// <summary>
        /// Extrusion of InfillFSolid fiber
        /// </summary>
        public virtual double InfillFSolidExtrusionFiberPerMM { get; protected set; }




        /// <summary>
        /// Mirrors the cellular fiber method line for line, using the solid EW and solid fiber
        /// percent. It likewise returns early, leaving all InfillFSolid values unset, when the
        /// fiber slot lacks a material or extruder.
        /// </summary>
        protected virtual void InfillFiberSolidCalculate(ISessionPP session)
        {
            CompositeSettings FiberSett = (CompositeSettings)session.InfillFiberSlot.Material;
            ExtruderCSettings exSlot = (ExtruderCSettings)session.InfillFiberSlot.Extruder;
            if (FiberSett == null || exSlot == null)
                return;

            InfillFSolidEWUM = (int)(InfillFSolidEW * 1000);

            int macroLayerHeightUmPlas;
            int fiberFLThicknessUMint;
            int macroLayerHeightUmComp;

            #region Extrusion per gram per mm


            macroLayerHeightUmComp = MacroLayerHeightUMint();
            macroLayerHeightUmPlas = FLThicknessUMint();
            fiberFLThicknessUMint = FiberFLThicknessUMint();

            InfillFSolidExtrusionFilamentPerMM = _calculator.GetExtrusionPlasticPerMMCompositeExtruder(
                    macroLayerHeightUmComp,
                    InfillFSolidEWUM,
                    FiberSett.FiberDiameter.Total.ToUM(), FiberSett.PlasticDiameter.Total.ToUM(),
                    FiberSett.ExtrusionMultiplierP.Total);

            InfillFSolidExtrusionFilamentPerMMFL =
                _calculator.GetExtrusionPlasticPerMMCompositeExtruder(
                    macroLayerHeightUmPlas,
                    InfillFSolidEWUM,
                    FiberSett.FiberDiameter.Total.ToUM(), FiberSett.PlasticDiameter.Total.ToUM(), FiberSett.ExtrusionMultiplierP.Total) * 1.35;

            InfillFSolidExtrusionFilamentPerMMFiberFL =
                _calculator.GetExtrusionPlasticPerMMCompositeExtruder(
                    fiberFLThicknessUMint,
                    (int)(InfillFSolidEWUM * FiberFLEWCoeffToNormal),
                    FiberSett.FiberDiameter.Total.ToUM(), FiberSett.PlasticDiameter.Total.ToUM(),
                    FiberSett.ExtrusionMultiplierP.Total * FiberFLExtrusionMultP) * 1.35;

            InfillFSolidExtrusionFiberPerMM = InfillFSolidExtrusionFPercent / 100d;

            #endregion
        }

        #endregion

        #region Inset0

        /// <summary>
        /// EWUM for Inset0
        /// </summary>
        public virtual int Inset0EWUM { get; protected set; }

        /// <summary>
        /// Set from Inset0EWUM through GetEWUMFL. GetEWUMInset0 returns it only for layer 0 when
        /// solid top or bottom layers exist.
        /// </summary>
        public virtual int Inset0EWUMFL { get; protected set; }

        /// <summary>
        /// Extrusion of Inset0
        /// </summary>
        public virtual double Inset0ExtrusionFilamentPerMM { get; protected set; }

        /// <summary>
        /// The NoSolid feeds use the regular Inset0EWUM with the FL multiplier and the FL or
        /// FiberFL height. The non-NoSolid FL feeds use the FL width instead.
        /// </summary>
        public virtual double Inset0ExtrusionFilamentNoSolidPerMMFL { get; protected set; }
        public virtual double Inset0ExtrusionFilamentNoSolidPerMMFiberFL { get; protected set; }

        public virtual double Inset0ExtrusionFilamentPerMMFL { get; protected set; }

        public virtual double Inset0ExtrusionFilamentPerMMFiberFL { get; protected set; }

        /// <summary>
        /// Inset 0 produces five feeds. The regular feed uses Inset0ExtrusionMultP and the macro
        /// height divided by Inset0RatioToMacro. The other four use FLExtrusionMultP and combine
        /// the regular or FL width with the FL or FiberFL thickness. This method must run before
        /// SupportCalculate, which reads Inset0EWUM.
        /// </summary>
        protected virtual void Inset0PlasticCalculate(ISessionPP session)
        {
            ExtruderPSettings exSlot = (ExtruderPSettings)session.Inset0Slot.Extruder;
            PlasticSettings pSettings;

            pSettings = (PlasticSettings)session.Inset0Slot.Material;
            int macroLayerHeightUmPlas = FLThicknessUMint();
            int fiberFLThicknessUMint = FiberFLThicknessUMint();

            #region EW

            Inset0EWUM = _calculator.GetEWPlasticUM(Inset0EWCoeff,

                exSlot.NozzleDiameter.Total.ToUM());

            #endregion

            #region EWFL


            // Must follow the Inset0EWUM assignment, since the FL width is derived from it.
            Inset0EWUMFL = _calculator.GetEWUMFL(FLEWCoeffToNormalint(), Inset0EWUM);

            #endregion

            #region Extr

            #region EWRegular
            Inset0ExtrusionFilamentNoSolidPerMMFL = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(
                Inset0EWUM, pSettings.ExtrusionMultiplierP.Total * FLExtrusionMultP,
                pSettings.FilamentDiameter.Total.ToUM(), macroLayerHeightUmPlas);

            #endregion

            #region EWRegular

            // For example, MacroLayerHeight converting to 300 with Inset0RatioToMacro 2 gives a
            // layer height of 150.
            Inset0ExtrusionFilamentPerMM = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(
                Inset0EWUM, pSettings.ExtrusionMultiplierP.Total * Inset0ExtrusionMultP,
                pSettings.FilamentDiameter.Total.ToUM(), MacroLayerHeight.ToUM() / Inset0RatioToMacro);

            #endregion
            Inset0ExtrusionFilamentNoSolidPerMMFiberFL = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(
                Inset0EWUM, pSettings.ExtrusionMultiplierP.Total * FLExtrusionMultP,
                pSettings.FilamentDiameter.Total.ToUM(), fiberFLThicknessUMint);

            #region EWFLFiberFL

            Inset0ExtrusionFilamentPerMMFL = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(
                Inset0EWUMFL, pSettings.ExtrusionMultiplierP.Total * FLExtrusionMultP,
                pSettings.FilamentDiameter.Total.ToUM(), macroLayerHeightUmPlas);

            Inset0ExtrusionFilamentPerMMFiberFL = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(
                Inset0EWUMFL, pSettings.ExtrusionMultiplierP.Total * FLExtrusionMultP,
                pSettings.FilamentDiameter.Total.ToUM(), fiberFLThicknessUMint);

            #endregion

            #endregion
        }

        #endregion

        #region InsetXFiber

        /// <summary>
        /// EWUM for InsetXFiber
        /// </summary>
        public virtual int InsetXFEWUM { get; protected set; }

        /// <summary>
        /// Extrusion of InsetXFiber
        /// </summary>
        public virtual double InsetXFExtrusionFilamentPerMM { get; protected set; }


        /// <summary>
        /// Extrusion of InsetXFiber fiber for FL
        /// </summary>
        public virtual double InsetXFExtrusionFilamentPerMMFL { get; protected set; }

        /// <summary>
        /// Extrusion of InsetXFiber fiber for FiberFL
        /// </summary>
        public virtual double InsetXFExtrusionFilamentPerMMFiberFL { get; protected set; }
        /// <summary>
        /// Extrusion of InsetXFiber fiber
        /// </summary>
        public virtual double InsetXFExtrusionFiberPerMM { get; protected set; }




        /// <summary>
        /// Fiber inset is the only fiber section that reads its slot through ?. so a missing
        /// InsetFiberSlot returns early just like a missing material or extruder.
        /// </summary>
        protected virtual void InsetFiberCalculate(ISessionPP session)
        {
            CompositeSettings FiberSett = (CompositeSettings)session.InsetFiberSlot?.Material;
            ExtruderCSettings exSlot = (ExtruderCSettings)session.InsetFiberSlot?.Extruder;
            if (FiberSett == null || exSlot == null)
                return;


            // Like the infill fiber sections, the width is the profile EW scaled by 1000 and
            // truncated, independent of nozzle size.
            InsetXFEWUM = (int)(InsetXFEW * 1000);

            int macroLayerHeightUmPlas;
            int fiberFLThicknessUMint;
            int macroLayerHeightUmComp;

            #region Extrusion per gram per mm


            macroLayerHeightUmComp = MacroLayerHeightUMint();
            macroLayerHeightUmPlas = FLThicknessUMint();
            fiberFLThicknessUMint = FiberFLThicknessUMint();

            InsetXFExtrusionFilamentPerMM = _calculator.GetExtrusionPlasticPerMMCompositeExtruder(
                    macroLayerHeightUmComp,
                    InsetXFEWUM,
                    FiberSett.FiberDiameter.Total.ToUM(), FiberSett.PlasticDiameter.Total.ToUM(),
                    FiberSett.ExtrusionMultiplierP.Total);

            // Unlike the infill fiber sections, the FL and FiberFL feeds here are rounded to three
            // decimals after the 1.35 factor. For example, 0.0123456 × 1.35 = 0.016667 becomes
            // 0.017.
            InsetXFExtrusionFilamentPerMMFL = Math.Round(
                _calculator.GetExtrusionPlasticPerMMCompositeExtruder(
                    macroLayerHeightUmPlas,
                    InsetXFEWUM,
                    FiberSett.FiberDiameter.Total.ToUM(), FiberSett.PlasticDiameter.Total.ToUM(), FiberSett.ExtrusionMultiplierP.Total) * 1.35, 3);

            InsetXFExtrusionFilamentPerMMFiberFL = Math.Round(
                _calculator.GetExtrusionPlasticPerMMCompositeExtruder(
                    fiberFLThicknessUMint,
                    (int)(InsetXFEWUM * FiberFLEWCoeffToNormal),
                    FiberSett.FiberDiameter.Total.ToUM(), FiberSett.PlasticDiameter.Total.ToUM(),
                    FiberSett.ExtrusionMultiplierP.Total * FiberFLExtrusionMultP) * 1.35, 3);

            // The fiber fraction comes straight from the percent, with 100d keeping the division
            // in floating point.
            InsetXFExtrusionFiberPerMM = InsetXFExtrusionFPercent / 100d;

            #endregion
        }

        #endregion

        #region InsetXPlastic

        /// <summary>
        /// EWUM for InsetXP
        /// </summary>
        public virtual int InsetXPEWUM { get; protected set; }

        public virtual int InsetXPEWUMFL { get; protected set; }

        /// <summary>
        /// Extrusion of InsetXP
        /// </summary>
        public virtual double InsetXPExtrusionFilamentPerMM { get; protected set; }

        public virtual double InsetXPExtrusionFilamentPerMMFL { get; protected set; }

        public virtual double InsetXPExtrusionFilamentPerMMFiberFL { get; protected set; }
        public virtual double InsetXPExtrusionFilamentNoSolidPerMMFL { get; protected set; }
        public virtual double InsetXPExtrusionFilamentNoSolidPerMMFiberFL { get; protected set; }

        /// <summary>
        /// Follows the same pattern as Inset0PlasticCalculate, but uses InsetPlasticSlot,
        /// InsetXPEWCoeff, InsetXPExtrusionMultP and InsetXPRatioToMacro. Its FL width is returned
        /// by GetInsetXPlasticEWUM on layer 0 when solid top or bottom layers exist.
        /// </summary>
        protected virtual void InsetXPlasticCalculate(ISessionPP session)
        {
            // No null check here, so a missing slot, extruder or material throws, and a
            // non-plastic type fails the cast.
            ExtruderPSettings exSlot = (ExtruderPSettings)session.InsetPlasticSlot.Extruder;
            PlasticSettings pSettings;

            pSettings = (PlasticSettings)session.InsetPlasticSlot.Material;
            int macroLayerHeightUmPlas = FLThicknessUMint();
            int fiberFLThicknessUMint = FiberFLThicknessUMint();

            #region Extr
            #region EW
            InsetXPEWUM = _calculator.GetEWPlasticUM(InsetXPEWCoeff,

                exSlot.NozzleDiameter.Total.ToUM());
            #endregion
            #region EWFL
            InsetXPEWUMFL = _calculator.GetEWUMFL(FLEWCoeffToNormalint(), InsetXPEWUM);
            #endregion
            // The regular layer height is the macro height divided by InsetXPRatioToMacro. The FL
            // variants below use the FL or fiber FL thickness instead.
            InsetXPExtrusionFilamentPerMM = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(
                InsetXPEWUM, pSettings.ExtrusionMultiplierP.Total * InsetXPExtrusionMultP,
                pSettings.FilamentDiameter.Total.ToUM(), MacroLayerHeight.ToUM() / InsetXPRatioToMacro);

            #region EWRegular
            InsetXPExtrusionFilamentPerMMFL = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(
                InsetXPEWUMFL, pSettings.ExtrusionMultiplierP.Total * FLExtrusionMultP,
                pSettings.FilamentDiameter.Total.ToUM(), macroLayerHeightUmPlas);

            #endregion
            #region EWFL
            // NoSolid feeds keep the regular InsetXPEWUM, while the plain FL and FiberFL feeds use
            // InsetXPEWUMFL. Both sets share FLExtrusionMultP.
            InsetXPExtrusionFilamentNoSolidPerMMFL = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(
                InsetXPEWUM, pSettings.ExtrusionMultiplierP.Total * FLExtrusionMultP,
                pSettings.FilamentDiameter.Total.ToUM(), macroLayerHeightUmPlas);

            #endregion
            #region EWFiberFL
            InsetXPExtrusionFilamentNoSolidPerMMFiberFL = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(
                InsetXPEWUM, pSettings.ExtrusionMultiplierP.Total * FLExtrusionMultP,
                pSettings.FilamentDiameter.Total.ToUM(), fiberFLThicknessUMint);


            InsetXPExtrusionFilamentPerMMFiberFL = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(
                InsetXPEWUMFL, pSettings.ExtrusionMultiplierP.Total * FLExtrusionMultP,
                pSettings.FilamentDiameter.Total.ToUM(), fiberFLThicknessUMint);

            #endregion                 
            #endregion
        }

        #endregion

        #region SkirtPlastic

        /// <summary>
        /// EWUM for Skirt
        /// </summary>
        public virtual int SkirtEWUM { get; protected set; }

        /// <summary>
        /// Extrusion of Skirt
        /// </summary>
        public virtual double SkirtExtrusionFilamentPerMM { get; protected set; }

        /// <summary>
        /// The skirt width is fixed rather than taken from a profile coefficient. The feed uses the
        /// FL thickness as its layer height and SkirtExtrusionMultP as the feature multiplier. With
        /// GenerateSkirt off, nothing is set.
        /// </summary>
        protected virtual void SkirtCalculate(ISessionPP session)
        {
            if (!GenerateSkirt)
                return;
            ExtruderPSettings exSlot = (ExtruderPSettings)session.SkirtSlot.Extruder;
            PlasticSettings pSettings;

            pSettings = (PlasticSettings)session.SkirtSlot.Material;

            // 1.35 times a nozzle of 400 is passed to GetEWPlasticUM. How that product becomes the
            // width is up to the calculator.
            SkirtEWUM = _calculator.GetEWPlasticUM(1.35, // Skirt width as 1.35
                exSlot.NozzleDiameter.Total.ToUM());

            #region Extr

            SkirtExtrusionFilamentPerMM = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(
                SkirtEWUM, pSettings.ExtrusionMultiplierP.Total * SkirtExtrusionMultP,
                pSettings.FilamentDiameter.Total.ToUM(), FLThicknessUMint());
            #endregion
        }

        #endregion

        #region SupportPlastic

        /// <summary>
        /// Computed even when support generation is off, because it depends only on
        /// SelfSupportDistanceCoeff and the inset 0 width.
        /// </summary>
        public virtual int SelfSupportDistanceUM { get; protected set; }
        /// <summary>
        /// EWUM for Support
        /// </summary>
        public virtual int SupportEWUMRegular { get; protected set; }

        /// <summary>
        /// EWUM for Support Interface
        /// </summary>
        public virtual int SupportEWUMInterface { get; protected set; }

        /// <summary>
        /// EWUM for Support in FL
        /// </summary>
        public virtual int SupportEWUMFL { get; protected set; }

        /// <summary>
        /// Extrusion of Support
        /// </summary>
        public virtual double SupportExtrusionFilamentThinPerMM { get; protected set; }

        public virtual double SupportExtrusionFilamentThickPerMM { get; protected set; }

        /// <summary>
        /// Extrusion of Support in interface
        /// </summary>
        public virtual double SupportExtrusionFilamentInterfacePerMM { get; protected set; }
        /// <summary>
        /// Extrusion of Support in FL
        /// </summary>
        public virtual double SupportExtrusionFilamentPerMMFL { get; protected set; }

        public virtual double SupportExtrusionFilamentPerMMFiberFL { get; protected set; }

        /// <summary>
        /// Support has two separate slots. The main slot supplies the regular, FL and thick widths
        /// and feeds. The interface slot can hold a different extruder and material and supplies
        /// only the interface width and feed. Everything after the GenerateSupport check, the
        /// interface included, is skipped when support is off.
        /// </summary>
        protected virtual void SupportCalculate(ISessionPP session)
        {
            // Math.Round uses banker's rounding by default. For example, a coefficient of 1.5 and
            // an Inset0EWUM of 450 give 675. This relies on Inset0PlasticCalculate having already
            // run in Calculate.
            SelfSupportDistanceUM = (int)Math.Round(SelfSupportDistanceCoeff * Inset0EWUM);
            if (!GenerateSupport)
                return;
            ExtruderPSettings exSlot = (ExtruderPSettings)session.SupportSlot.Extruder;
            PlasticSettings pSettings;
            int macroLayerHeightUmPlas;
            int fiberFLThicknessUMint;

            pSettings = (PlasticSettings)session.SupportSlot.Material;
            macroLayerHeightUmPlas = FLThicknessUMint();
            fiberFLThicknessUMint = FiberFLThicknessUMint();
            #region Support Regural
            SupportEWUMRegular = _calculator.GetEWPlasticUM(SupportEWCoeff,

                exSlot.NozzleDiameter.Total.ToUM());

            #endregion

            #region FL

            // The support FL width is derived from the regular support width, so it must come
            // after SupportEWUMRegular is set.
            SupportEWUMFL = _calculator.GetEWUMFL(FLEWCoeffToNormal, SupportEWUMRegular);

            #endregion

            #region Extr

            #region ExtrBase
            // The thin support feed divides the macro height by Inset0RatioToMacro, the same ratio
            // inset 0 uses, and applies SupportExtrusionMultP.
            SupportExtrusionFilamentThinPerMM = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(
                SupportEWUMRegular, pSettings.ExtrusionMultiplierP.Total * SupportExtrusionMultP,
                pSettings.FilamentDiameter.Total.ToUM(), MacroLayerHeight.ToUM() / Inset0RatioToMacro);

            SupportExtrusionFilamentPerMMFL = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(
                SupportEWUMFL, pSettings.ExtrusionMultiplierP.Total * FLExtrusionMultP,
                pSettings.FilamentDiameter.Total.ToUM(), macroLayerHeightUmPlas);

            SupportExtrusionFilamentPerMMFiberFL = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(
                SupportEWUMFL, pSettings.ExtrusionMultiplierP.Total * FLExtrusionMultP,
                pSettings.FilamentDiameter.Total.ToUM(), fiberFLThicknessUMint);



            #region Support Thick

            // The thick feed keeps the regular width and multiplier and changes only the layer
            // height, using the macro height over SupportThickRatioToMacro. For example, 300 over
            // 1 gives 300, against 150 for a thin ratio of 2.
            SupportExtrusionFilamentThickPerMM = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(
                SupportEWUMRegular, pSettings.ExtrusionMultiplierP.Total * SupportExtrusionMultP,
                pSettings.FilamentDiameter.Total.ToUM(), MacroLayerHeight.ToUM() / SupportThickRatioToMacro);
            #endregion
            #endregion
            #endregion

            #region Interface Support
            // The interface slot is read only here, after the GenerateSupport check. Its nozzle,
            // material multiplier and filament diameter are used on their own, independent of the
            // main support slot.
            var InterfaceExtruder = (ExtruderPSettings)session.InterfaceSupportSlot.Extruder;
            PlasticSettings InterfacepSettings = (PlasticSettings)session.InterfaceSupportSlot.Material;

            #region Support Interface

            SupportEWUMInterface = _calculator.GetEWPlasticUM(SupportInterfaceEWCoeff,

                InterfaceExtruder.NozzleDiameter.Total.ToUM());

            #endregion

            #region Extr
            #region ExtrBase
            SupportExtrusionFilamentInterfacePerMM = _calculator.GetExtrusionPlasticPerMMPlasticExtruder(
                SupportEWUMInterface, InterfacepSettings.ExtrusionMultiplierP.Total * SupportInterfaceExtrusionMultrP,
                InterfacepSettings.FilamentDiameter.Total.ToUM(), MacroLayerHeight.ToUM() / Inset0RatioToMacro);
            #endregion
            #endregion
            #endregion
        }

        #endregion


        #region Common

        /// <summary>
        /// Returns the FL width only for layer 0, and only when solid top or bottom layer counts
        /// are present. Every other layer gets the regular width.
        /// </summary>
        public int GetEWUMInset0(int layerIndex)
        {
            if (layerIndex != 0)
                return Inset0EWUM;
            // For non-negative counts the bitwise OR is zero only when both counts are zero. Top 0
            // with bottom 3 gives 3, which selects the FL width. Top 0 with bottom 0 gives 0,
            // which keeps the regular width.
            if ((InfillSTopLayerCount | InfillSBottomLayerCount) <= 0)
                return Inset0EWUM;
            return Inset0EWUMFL;
        }

        /// <summary>
        /// Applies the same layer-0 and solid-layer rule as GetEWUMInset0 to the inset X plastic
        /// widths.
        /// </summary>
        public int GetInsetXPlasticEWUM(int layerIndex)
        {
            if (layerIndex != 0)
                return InsetXPEWUM;
            if ((InfillSTopLayerCount | InfillSBottomLayerCount) <= 0)
                return InsetXPEWUM;
            return InsetXPEWUMFL;
        }

        /// <summary>
        /// With a top support interface, overhang infill keeps the support fill angle. Otherwise it
        /// turns by 90 degrees with no wrap, so 45 gives 135 and 300 gives 390.
        /// </summary>
        public double GetOverhangInfillAngle()
        {
            if (GenerateSupportTopInterface)
                return SupportFillAngle;
            return SupportFillAngle + 90;
        }

        /// <summary>
        /// Applies the same layer-0 and solid-layer rule to solid plastic infill. There is no
        /// cellular counterpart, since cellular infill has a single width.
        /// </summary>
        public int GetInfillPSolidEWUM(int layerIndex)
        {
            if (layerIndex != 0)
                return InfillPSolidEWUM;
            if ((InfillSTopLayerCount | InfillSBottomLayerCount) <= 0)
                return InfillPSolidEWUM;
            return InfillPSolidEWUMFL;
        }
        #endregion
        /// <summary>
        /// Holds the names of the calculation methods and the calculator member as strings. nameof
        /// keeps each string equal to the member name when a member is renamed, so callers outside
        /// the class can refer to them without literal strings.
        /// </summary>
        public static class PrivateNames
        {
            public static string Inset0PlasticCalculateName = nameof(Inset0PlasticCalculate);
            public static string InsetXPlasticCalculateName = nameof(InsetXPlasticCalculate);
            public static string InfillPlasticSolidCalculateName = nameof( InfillPlasticSolidCalculate);
            public static string InfillPlasticCellularCalculateName = nameof(InfillPlasticCellularCalculate);
            public static string SupportCalculateName = nameof( SupportCalculate);
            public static string BrimCalculateName = nameof( BrimCalculate);
            public static string SkirtCalculateName = nameof( SkirtCalculate);
            public static string InsetFiberCalculateName = nameof ( InsetFiberCalculate);
            public static string InfillFiberCellularCalculateName = nameof ( InfillFiberCellularCalculate);
            public static string InfillFiberSolidCalculateName = nameof (InfillFiberSolidCalculate);
            /// <summary>
            /// Inside this nested class, nameof(Calculate) refers to this field's own name. It
            /// still yields the same text as the method name.
            /// </summary>
            public static string Calculate = nameof (Calculate);
            public static string _calculator = nameof(_calculator);
        }
        
    }


}
