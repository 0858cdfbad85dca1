/*
 * Derives extrusion widths in micrometres and filament feed per millimetre of path for each print
 * feature: outer and inner perimeters, plastic and fiber infill, support, skirt and brim. Inputs
 * are the extruder and material held in each SEMPlasticTotal or SEMCompositeTotal. Every public
 * constructor lets ProfileTotalBase set up the profile values first, then runs Calculate once,
 * which fills the protected-set properties in a fixed order. Most features get a regular value
 * built from the macro layer height divided by a per-feature ratio, and an FL value built from
 * FLThicknessUM with FLExtrusionMultP. The three layer-index getters then choose between the
 * regular and FL widths.
 */
using Cyrinia.Aura.Models.DTO.Settings;
using Cyrinia.Aura.Models.Entities.Project;
using Cyrinia.Aura.Util.Extensions;
using System;

namespace Cyrinia.Aura.Models.Entities.Total;

public class ProfileTotal : ProfileTotalBase
{
	/// <summary>
	/// Set only at the end of Calculate: InsetXPOuterWithFiberCount when fiber perimeters are
	/// generated, otherwise InsetXPCount.
	/// </summary>
	public int LoopsCountForInsetXP { get; private set; }

    /// <summary>
    /// Brim values stay at their default of zero when GenerateBrim is false, because BrimCalculate
    /// returns before assigning anything.
    /// </summary>
    public virtual int BrimEWUM { get; protected set; }

    public virtual double BrimExtrusionFilamentPerMM { get; protected set; }

    public virtual int InfillPCellularEWUM { get; protected set; }

    public virtual double InfillPCellularExtrusionFilamentPerMM { get; protected set; }

    /// <summary>
    /// Экструзия для слоёв First body с учётом дополнительных настроек ProfileDTO
    /// </summary>
    public virtual double InfillPCellularExtrusionFilamentPerMMFL { get; protected set; }


    /// <summary>
    /// EW solid infill
    /// </summary>
    public virtual int InfillPSolidEWUM { get; protected set; }

    /// <summary>
    /// First-layer solid infill width, derived by GetEWUMFL from FLEWCoeff and InfillPSolidEWUM;
    /// GetInfillPSolidEWUM returns it for layer 0.
    /// </summary>
    public virtual int InfillPSolidEWUMFL { get; protected set; }

    public virtual double InfillPSolidExtrusionFilamentPerMM { get; protected set; }

    /// <summary>
    /// Экструзия для слоёв First body с учётом дополнительных настроек ProfileDTO
    /// </summary>
    public virtual double InfillPSolidExtrusionFilamentPerMMFL { get; protected set; }


    public virtual int InfillFCellularEWUM { get; protected set; }

    public virtual double InfillFCellularExtrusionFilamentPerMM { get; protected set; }

    /// <summary>
    /// Экструзия для слоёв First body с учётом дополнительных настроек ProfileDTO
    /// </summary>
    public virtual double InfillFCellularExtrusionFilamentPerMMFL { get; protected set; }

    /// <summary>
    /// Fiber feed per millimetre as a fraction, e.g. an InfillFCellularExtrusionFPercent of 80
    /// gives 0.8. Like every fiber value, it stays zero when the fiber branch of Calculate is
    /// skipped or the composite SEM lacks a material or extruder.
    /// </summary>
    public virtual double InfillFCellularExtrusionFiberPerMM { get; protected set; }


    public virtual int InfillFSolidEWUM { get; protected set; }

    public virtual double InfillFSolidExtrusionFilamentPerMM { get; protected set; }

    /// <summary>
    /// Экструзия для слоёв First body с учётом дополнительных настроек ProfileDTO
    /// </summary>
    public virtual double InfillFSolidExtrusionFilamentPerMMFL { get; protected set; }

    public virtual double InfillFSolidExtrusionFiberPerMM { get; protected set; }


    public virtual int Inset0EWUM { get; protected set; }

    /// <summary>
    /// Derived from Inset0EWUM through GetEWUMFL with FLEWCoeff, so it is only valid once
    /// Inset0EWUM has been set.
    /// </summary>
    public virtual int Inset0EWUMFL { get; protected set; }

    public virtual double Inset0ExtrusionFilamentPerMM { get; protected set; }

    /// <summary>
    /// Экструзия для слоёв First body с учётом дополнительных настроек ProfileDTO без экструзии сплошнического слоя
    /// </summary>
    public virtual double Inset0ExtrusionFilamentNoSolidPerMMFL { get; protected set; }

    /// <summary>
    /// Экструзия для слоёв First body с учётом дополнительных настроек ProfileDTO
    /// </summary>
    public virtual double Inset0ExtrusionFilamentPerMMFL { get; protected set; }


    /// <summary>
    /// Fiber widths come straight from the profile's fixed widths (InsetXFEW, InfillFCellularEW,
    /// InfillFSolidEW) converted to micrometres, not from a coefficient applied to a nozzle
    /// diameter.
    /// </summary>
    public virtual int InsetXFEWUM { get; protected set; }

    public virtual double InsetXFExtrusionFilamentPerMM { get; protected set; }

    public virtual double InsetXFExtrusionFilamentPerMMFL { get; protected set; }

    public virtual double InsetXFExtrusionFiberPerMM { get; protected set; }


    public virtual int InsetXPEWUM { get; protected set; }

    public virtual int InsetXPEWUMFL { get; protected set; }

    public virtual double InsetXPExtrusionFilamentPerMM { get; protected set; }

    /// <summary>
    /// Экструзия для слоёв First body с учётом дополнительных настроек ProfileDTO
    /// </summary>
    public virtual double InsetXPExtrusionFilamentPerMMFL { get; protected set; }

    /// <summary>
    /// Экструзия для слоёв First body без учёта solid с учётом дополнительных настроек ProfileDTO
    /// </summary>
    public virtual double InsetXPExtrusionFilamentNoSolidPerMMFL { get; protected set; }


    /// <summary>
    /// Skirt values stay at zero when GenerateSkirt is false, since SkirtCalculate returns before
    /// assigning.
    /// </summary>
    public virtual int SkirtEWUM { get; protected set; }

    public virtual double SkirtExtrusionFilamentPerMM { get; protected set; }


    /// <summary>
    /// Computed from SelfSupportDistanceCoeff and Inset0EWUM even when support generation is turned
    /// off.
    /// </summary>
    public virtual int SelfSupportDistanceUM { get; protected set; }

    public virtual int SupportEWUMRegular { get; protected set; }

    /// <summary>
    /// Uses the interface SEM's own nozzle, so it can differ from SupportEWUMRegular when the
    /// interface prints with a different extruder.
    /// </summary>
    public virtual int SupportEWUMInterface { get; protected set; }

    public virtual int SupportEWUMFL { get; protected set; }

    public virtual double SupportExtrusionFilamentThinPerMM { get; protected set; }

    public virtual double SupportExtrusionFilamentThickPerMM { get; protected set; }

    public virtual double SupportExtrusionFilamentInterfacePerMM { get; protected set; }

    public virtual double SupportExtrusionFilamentPerMMFL { get; protected set; }


    /// <summary>
    /// Leaves every computed property at its default value; Calculate is not run.
    /// </summary>
    protected ProfileTotal() : base() { }

    /// <summary>
    /// Takes each feature's SEM explicitly; infillFSEM is shared by both the cellular and the solid
    /// fiber infill calculations.
    /// </summary>
    public ProfileTotal(
        Profile profile,

        SEMPlasticTotal inset0SEM,
        SEMPlasticTotal insetXPSEM,
        SEMPlasticTotal infillPSEM,
        SEMPlasticTotal infillPCellularSEM,
        SEMPlasticTotal supportSEM,
        SEMPlasticTotal supportInterfaceSEM,
        SEMPlasticTotal brimSEM,
        SEMPlasticTotal skirtSEM,
        SEMCompositeTotal insetXFSEM,
        SEMCompositeTotal infillFSEM
    ) : base(profile)
    {
        // Calculate is virtual and called from the constructor, so an override in a derived class
        // runs before that class's own constructor body. It can rely only on state already set by
        // the base constructors.
        Calculate(inset0SEM, insetXPSEM, infillPSEM, infillPCellularSEM, supportSEM, supportInterfaceSEM, brimSEM, skirtSEM, insetXFSEM, infillFSEM);
	}

    /// <summary>
    /// Reads the SEMs from the settings set; its InfillPSolidSEM feeds the solid plastic infill
    /// values.
    /// </summary>
    public ProfileTotal(
        SettingsSetTotal settingsSet,
        Profile profile
    ) : base(profile)
    {
        Calculate(settingsSet.Inset0SEM, settingsSet.InsetXPSEM, settingsSet.InfillPSolidSEM,
            settingsSet.InfillPCellularSEM, settingsSet.SupportSEM, settingsSet.SupportInterfaceSEM,
            settingsSet.BrimSEM, settingsSet.SkirtSEM, settingsSet.InsetXFSEM, settingsSet.InfillFSEM);
	}

    /// <summary>
    /// The base is built from the settings set's profile together with the mask part, and the same
    /// settings-set SEMs are then run through Calculate against the resulting profile values.
    /// </summary>
    public ProfileTotal(
        SettingsSetTotal settingsSet,
        MaskPart mask
    ) : base((ProfileTotalBase)settingsSet.Profile, mask)
    {
        Calculate(settingsSet.Inset0SEM, settingsSet.InsetXPSEM, settingsSet.InfillPSolidSEM,
            settingsSet.InfillPCellularSEM, settingsSet.SupportSEM, settingsSet.SupportInterfaceSEM,
            settingsSet.BrimSEM, settingsSet.SkirtSEM, settingsSet.InsetXFSEM, settingsSet.InfillFSEM);
	}

    /// <summary>
    /// Same as the mask constructor, but the base receives a layup rule alongside the settings
    /// set's profile.
    /// </summary>
    public ProfileTotal(
        SettingsSetTotal settingsSet,
        LayupRule layupRule
    ) : base((ProfileTotalBase)settingsSet.Profile, layupRule)
    {
        Calculate(settingsSet.Inset0SEM, settingsSet.InsetXPSEM, settingsSet.InfillPSolidSEM,
            settingsSet.InfillPCellularSEM, settingsSet.SupportSEM, settingsSet.SupportInterfaceSEM,
            settingsSet.BrimSEM, settingsSet.SkirtSEM, settingsSet.InsetXFSEM, settingsSet.InfillFSEM);
	}

    /// <summary>
    /// Order matters: Inset0PlasticCalculate must precede SupportCalculate, which reads Inset0EWUM
    /// for SelfSupportDistanceUM. Fiber values are computed only when fiber perimeters or fiber
    /// infill are enabled; otherwise they keep their previous values.
    /// </summary>
    protected virtual void Calculate(
        SEMPlasticTotal inset0SEM,
        SEMPlasticTotal insetXPSEM,
        SEMPlasticTotal infillPSEM,
        SEMPlasticTotal infillPCellularSEM,
        SEMPlasticTotal supportSEM,
        SEMPlasticTotal supportInterfaceSEM,
        SEMPlasticTotal brimSEM,
        SEMPlasticTotal skirtSEM,
        SEMCompositeTotal insetXFSEM,
        SEMCompositeTotal infillFSEM
    )
    {
        Inset0PlasticCalculate(inset0SEM);
        SupportCalculate(supportSEM, supportInterfaceSEM);
        InsetXPlasticCalculate(insetXPSEM);
        InfillPlasticSolidCalculate(infillPSEM);
        InfillPlasticCellularCalculate(infillPCellularSEM);
        if (GenerateFiberPerimeters || GenerateFiberInfill)
        {
            InsetFiberCalculate(insetXFSEM);
            InfillFiberCellularCalculate(infillFSEM);
            InfillFiberSolidCalculate(infillFSEM);
        }
        SkirtCalculate(skirtSEM);
        BrimCalculate(brimSEM);

        LoopsCountForInsetXP = GenerateFiberPerimeters ? InsetXPOuterWithFiberCount : InsetXPCount;
    }



    /// <summary>
    /// Width comes from BrimEWCoeff applied to the brim nozzle diameter. The feed uses
    /// FLThicknessUM as the bead height, scaled by the material multiplier times
    /// BrimExtrusionMultP.
    /// </summary>
    protected virtual void BrimCalculate(SEMPlasticTotal brimSEM)
    {
        if (!GenerateBrim) return;
        var extruder = brimSEM.Extruder;
        var filamentDiameterUM = brimSEM.Material.FilamentDiameter.ToUM();
        BrimEWUM = ExtrusionCalculator.GetEWPlasticUM(BrimEWCoeff, extruder.NozzleDiameter.ToUM());
        BrimExtrusionFilamentPerMM = ExtrusionCalculator.GetExtrusionPlasticPerMMPlasticExtruder(
            FLThicknessUM,
            filamentDiameterUM,
            brimSEM.Material.ExtrusionMultiplier * BrimExtrusionMultP,
            BrimEWUM
        );
    }

    /// <summary>
    /// Regular cellular feed uses MacroLayerHeightUM divided by InfillRatioToMacro, e.g. a 300 um
    /// macro layer with a ratio of 2 gives a 150 um height. Unlike solid infill, the FL feed reuses
    /// the regular InfillPCellularEWUM rather than a separate FL width.
    /// </summary>
    protected virtual void InfillPlasticCellularCalculate(SEMPlasticTotal infillPCellularSEM)
    {
        var extruder = infillPCellularSEM.Extruder;
        InfillPCellularEWUM = ExtrusionCalculator.GetEWPlasticUM(InfillPCellularEWCoeff,
            extruder.NozzleDiameter.ToUM());
        var filamentDiameterUM = infillPCellularSEM.Material.FilamentDiameter.ToUM();

        InfillPCellularExtrusionFilamentPerMM = ExtrusionCalculator.GetExtrusionPlasticPerMMPlasticExtruder(
            MacroLayerHeightUM / InfillRatioToMacro,
            filamentDiameterUM,
            infillPCellularSEM.Material.ExtrusionMultiplier * InfillPCellularExtrusionMultP,
            InfillPCellularEWUM
        );

        InfillPCellularExtrusionFilamentPerMMFL = ExtrusionCalculator.GetExtrusionPlasticPerMMPlasticExtruder(
            FLThicknessUM,
            filamentDiameterUM,
            infillPCellularSEM.Material.ExtrusionMultiplier * FLExtrusionMultP,
            InfillPCellularEWUM
        );
    }

    /// <summary>
    /// Solid infill gets both a regular width and an FL width. The FL feed is computed with
    /// InfillPSolidEWUMFL, so it matches the width GetInfillPSolidEWUM returns for layer 0.
    /// </summary>
    protected virtual void InfillPlasticSolidCalculate(SEMPlasticTotal infillPSEM)
    {
        var extruder = infillPSEM.Extruder;
        InfillPSolidEWUM = ExtrusionCalculator.GetEWPlasticUM(InfillPSolidEWCoeff, extruder.NozzleDiameter.ToUM());
        InfillPSolidEWUMFL = ExtrusionCalculator.GetEWUMFL(FLEWCoeff, InfillPSolidEWUM);

        var filamentDiameterUM = infillPSEM.Material.FilamentDiameter.ToUM();
        InfillPSolidExtrusionFilamentPerMM = ExtrusionCalculator.GetExtrusionPlasticPerMMPlasticExtruder(
            MacroLayerHeight.ToUM() / InfillRatioToMacro,
            filamentDiameterUM,
            infillPSEM.Material.ExtrusionMultiplier * InfillPSolidExtrusionMultP,
            InfillPSolidEWUM
        );

        InfillPSolidExtrusionFilamentPerMMFL = ExtrusionCalculator.GetExtrusionPlasticPerMMPlasticExtruder(
            FLThicknessUM,
            filamentDiameterUM,
            infillPSEM.Material.ExtrusionMultiplier * FLExtrusionMultP,
            InfillPSolidEWUMFL
        );
    }


    /// <summary>
    /// Returns without assigning if the SEM, its material or its extruder is null. The feed uses
    /// the composite's fiber and plastic diameters rather than a single filament diameter. The FL
    /// feed is the same formula at FLThicknessUM, multiplied by 1.35.
    /// </summary>
    protected virtual void InfillFiberCellularCalculate(SEMCompositeTotal infillFSEM)
    {
        var composite = infillFSEM?.Material;
        var extruder = infillFSEM?.Extruder;
        if (composite is null || extruder is null) return;
        InfillFCellularEWUM = InfillFCellularEW.ToUM();
        InfillFCellularExtrusionFilamentPerMM = ExtrusionCalculator.GetExtrusionPlasticPerMMCompositeExtruder(
            MacroLayerHeightUM, composite.FiberDiameter.ToUM(), composite.PlasticDiameter.ToUM(),
            composite.ExtrusionMultiplierP, InfillFCellularEWUM);
        InfillFCellularExtrusionFilamentPerMMFL = ExtrusionCalculator.GetExtrusionPlasticPerMMCompositeExtruder(
                                                      FLThicknessUM, composite.FiberDiameter.ToUM(), composite.PlasticDiameter.ToUM(),
                                                      composite.ExtrusionMultiplierP, InfillFCellularEWUM) * 1.35;
        InfillFCellularExtrusionFiberPerMM = InfillFCellularExtrusionFPercent / 100d;
    }

    /// <summary>
    /// Mirrors the cellular fiber calculation with the solid width and percent; both read the same
    /// infillFSEM.
    /// </summary>
    protected virtual void InfillFiberSolidCalculate(SEMCompositeTotal infillFSEM)
    {
        var composite = infillFSEM?.Material;
        var extruder = infillFSEM?.Extruder;
        if (composite is null || extruder is null) return;
        InfillFSolidEWUM = InfillFSolidEW.ToUM();
        InfillFSolidExtrusionFilamentPerMM = ExtrusionCalculator.GetExtrusionPlasticPerMMCompositeExtruder(
            MacroLayerHeightUM, composite.FiberDiameter.ToUM(), composite.PlasticDiameter.ToUM(),
            composite.ExtrusionMultiplierP, InfillFSolidEWUM);
        InfillFSolidExtrusionFilamentPerMMFL = ExtrusionCalculator.GetExtrusionPlasticPerMMCompositeExtruder(
            FLThicknessUM, composite.FiberDiameter.ToUM(), composite.PlasticDiameter.ToUM(),
            composite.ExtrusionMultiplierP, InfillFSolidEWUM) * 1.35;
        InfillFSolidExtrusionFiberPerMM = InfillFSolidExtrusionFPercent / 100d;
    }

    /// <summary>
    /// Produces three feeds. The regular one uses the macro height divided by Inset0RatioToMacro,
    /// and the FL one uses the FL width. NoSolid FL keeps FLThicknessUM and FLExtrusionMultP but
    /// uses the regular Inset0EWUM.
    /// </summary>
    protected virtual void Inset0PlasticCalculate(SEMPlasticTotal inset0SEM)
    {
        var extruder = inset0SEM.Extruder;
        Inset0EWUM = ExtrusionCalculator.GetEWPlasticUM(Inset0EWCoeff, extruder.NozzleDiameter.ToUM());
        var material = inset0SEM.Material;
        var filamentDiameterUM = material.FilamentDiameter.ToUM();
        Inset0ExtrusionFilamentPerMM = ExtrusionCalculator.GetExtrusionPlasticPerMMPlasticExtruder(
            MacroLayerHeight.ToUM() / Inset0RatioToMacro,
            filamentDiameterUM,
            material.ExtrusionMultiplier * Inset0ExtrusionMultP,
            Inset0EWUM
        );
        // Must come after the assignment of Inset0EWUM, from which the FL width is derived.
        Inset0EWUMFL = ExtrusionCalculator.GetEWUMFL(FLEWCoeff, Inset0EWUM);
        Inset0ExtrusionFilamentPerMMFL = ExtrusionCalculator.GetExtrusionPlasticPerMMPlasticExtruder(
            FLThicknessUM,
            filamentDiameterUM,
            material.ExtrusionMultiplier * FLExtrusionMultP,
            Inset0EWUMFL
        );
        Inset0ExtrusionFilamentNoSolidPerMMFL = ExtrusionCalculator.GetExtrusionPlasticPerMMPlasticExtruder(
            FLThicknessUM,
            filamentDiameterUM,
            material.ExtrusionMultiplier * FLExtrusionMultP,
            Inset0EWUM
        );
    }

    /// <summary>
    /// Same pattern as the fiber infill methods, except that the FL feed is rounded to three
    /// decimals. For example, 0.0412 × 1.35 = 0.05562 becomes 0.056.
    /// </summary>
    protected virtual void InsetFiberCalculate(SEMCompositeTotal insetXFSEM)
    {
        var composite = insetXFSEM?.Material;
        var extruder = insetXFSEM?.Extruder;
        if (composite is null || extruder is null) return;
        InsetXFEWUM = InsetXFEW.ToUM();
        InsetXFExtrusionFilamentPerMM = ExtrusionCalculator.GetExtrusionPlasticPerMMCompositeExtruder(
            MacroLayerHeightUM, composite.FiberDiameter.ToUM(), composite.PlasticDiameter.ToUM(),
            composite.ExtrusionMultiplierP, InsetXFEWUM);
        InsetXFExtrusionFilamentPerMMFL = Math.Round(ExtrusionCalculator.GetExtrusionPlasticPerMMCompositeExtruder(
                                                      FLThicknessUM, composite.FiberDiameter.ToUM(), composite.PlasticDiameter.ToUM(),
                                                      composite.ExtrusionMultiplierP, InsetXFEWUM) * 1.35, 3);
        InsetXFExtrusionFiberPerMM = InsetXFExtrusionFPercent / 100d;
    }

    /// <summary>
    /// Parallel to Inset0PlasticCalculate for inner plastic perimeters, using InsetXPEWCoeff and
    /// InsetXPRatioToMacro. The NoSolid FL feed again uses the regular width InsetXPEWUM.
    /// </summary>
    protected virtual void InsetXPlasticCalculate(SEMPlasticTotal insetXPSEM)
    {
        var extruder = insetXPSEM.Extruder;
        InsetXPEWUM = ExtrusionCalculator.GetEWPlasticUM(InsetXPEWCoeff, extruder.NozzleDiameter.ToUM());
        InsetXPEWUMFL = ExtrusionCalculator.GetEWUMFL(FLEWCoeff, InsetXPEWUM);
        var material = insetXPSEM.Material;
        var filamentDiameterUM = material.FilamentDiameter.ToUM();
        InsetXPExtrusionFilamentPerMM = ExtrusionCalculator.GetExtrusionPlasticPerMMPlasticExtruder(
            MacroLayerHeight.ToUM() / InsetXPRatioToMacro,
            filamentDiameterUM,
            material.ExtrusionMultiplier * InsetXPExtrusionMultP,
            InsetXPEWUM
        );
        InsetXPExtrusionFilamentPerMMFL = ExtrusionCalculator.GetExtrusionPlasticPerMMPlasticExtruder(
            FLThicknessUM,
            filamentDiameterUM,
            material.ExtrusionMultiplier * FLExtrusionMultP,
            InsetXPEWUMFL
        );
        InsetXPExtrusionFilamentNoSolidPerMMFL = ExtrusionCalculator.GetExtrusionPlasticPerMMPlasticExtruder(
            FLThicknessUM,
            filamentDiameterUM,
            material.ExtrusionMultiplier * FLExtrusionMultP,
            InsetXPEWUM
        );
    }



    /// <summary>
    /// The skirt width coefficient is the fixed 1.35 rather than a profile setting, and the feed
    /// uses the first-layer thickness as the height.
    /// </summary>
    protected virtual void SkirtCalculate(SEMPlasticTotal skirtSEM)
    {
        if (!GenerateSkirt) return;
        var extruder = skirtSEM.Extruder;
        SkirtEWUM = ExtrusionCalculator.GetEWPlasticUM(1.35, extruder.NozzleDiameter.ToUM());
        var material = skirtSEM.Material;
        SkirtExtrusionFilamentPerMM = ExtrusionCalculator.GetExtrusionPlasticPerMMPlasticExtruder(
            FLThicknessUM,
            material.FilamentDiameter.ToUM(),
            material.ExtrusionMultiplier * SkirtExtrusionMultP,
            SkirtEWUM
        );
    }




    /// <summary>
    /// SelfSupportDistanceUM is assigned before the GenerateSupport check, so it is available even
    /// without support. For example, a coefficient of 2.5 with an Inset0EWUM of 400 gives 1000 um.
    /// </summary>
    protected virtual void SupportCalculate(SEMPlasticTotal supportSEM, SEMPlasticTotal supportInterfaceSEM)
    {
        SelfSupportDistanceUM = (int)Math.Round(SelfSupportDistanceCoeff * Inset0EWUM);

        if (!GenerateSupport) return;
        var extruder = supportSEM.Extruder;
        SupportEWUMRegular = ExtrusionCalculator.GetEWPlasticUM(SupportEWCoeff, extruder.NozzleDiameter.ToUM());
        SupportEWUMFL = ExtrusionCalculator.GetEWUMFL(FLEWCoeff, SupportEWUMRegular);
        var material = supportSEM.Material;
        // Thin support takes its height from Inset0RatioToMacro, while thick support below uses
        // SupportThickRatioToMacro. Both share the regular support width and multiplier.
        SupportExtrusionFilamentThinPerMM = ExtrusionCalculator.GetExtrusionPlasticPerMMPlasticExtruder(
            MacroLayerHeight.ToUM() / Inset0RatioToMacro,
            material.FilamentDiameter.ToUM(),
            material.ExtrusionMultiplier * SupportExtrusionMultP,
            SupportEWUMRegular
        );
        SupportExtrusionFilamentThickPerMM = ExtrusionCalculator.GetExtrusionPlasticPerMMPlasticExtruder(
            MacroLayerHeight.ToUM() / SupportThickRatioToMacro,
            material.FilamentDiameter.ToUM(),
            material.ExtrusionMultiplier * SupportExtrusionMultP,
            SupportEWUMRegular
        );
        // Interface support reads the interface SEM's material and extruder, but its height still
        // comes from Inset0RatioToMacro.
        var interfaceMaterial = supportInterfaceSEM.Material;
        var interfaceExtruder = supportInterfaceSEM.Extruder;
        SupportEWUMInterface = ExtrusionCalculator.GetEWPlasticUM(SupportInterfaceEWCoeff,
            interfaceExtruder.NozzleDiameter.ToUM());
        SupportExtrusionFilamentInterfacePerMM = ExtrusionCalculator.GetExtrusionPlasticPerMMPlasticExtruder(
            MacroLayerHeight.ToUM() / Inset0RatioToMacro,
            interfaceMaterial.FilamentDiameter.ToUM(),
            interfaceMaterial.ExtrusionMultiplier * SupportInterfaceExtrusionMultrP,
            SupportEWUMInterface);
        // The FL support feed uses the main support material with the FL support width, not the
        // interface material.
        SupportExtrusionFilamentPerMMFL = ExtrusionCalculator.GetExtrusionPlasticPerMMPlasticExtruder(
            FLThicknessUM,
            material.FilamentDiameter.ToUM(),
            material.ExtrusionMultiplier * FLExtrusionMultP,
            SupportEWUMFL
        );
    }



    /// <summary>
    /// Layer 0 gets the FL width only when InfillSBottomTopLayerCount is above zero. When that
    /// count is zero, and on every later layer, the regular width is returned.
    /// </summary>
    public virtual int GetEWUMInset0(int layerIndex)
    {
        if (layerIndex == 0 && InfillSBottomTopLayerCount > 0)
        {
            return Inset0EWUMFL;
        }

        return Inset0EWUM;
    }

    /// <summary>
    /// Same layer-0 rule as GetEWUMInset0, applied to inner plastic perimeters.
    /// </summary>
    public virtual int GetInsetXPlasticEWUM(int layerIndex) =>
        layerIndex == 0 && InfillSBottomTopLayerCount > 0 ? InsetXPEWUMFL : InsetXPEWUM;

    /// <summary>
    /// With a top interface the support fill angle is returned as is; otherwise it is turned 90
    /// degrees, e.g. 45 becomes 135. The result is not wrapped into any range.
    /// </summary>
    public virtual double GetOverhangInfillAngle() =>
        GenerateSupportTopInterface ? SupportFillAngle : SupportFillAngle + 90;

    /// <summary>
    /// Same layer-0 rule; pairs with InfillPSolidExtrusionFilamentPerMMFL, which was computed with
    /// this FL width.
    /// </summary>
    public virtual int GetInfillPSolidEWUM(int layerIndex)
    {
        if (layerIndex == 0 && InfillSBottomTopLayerCount > 0)
        {
            return InfillPSolidEWUMFL;
        }

        return InfillPSolidEWUM;
    }
}
