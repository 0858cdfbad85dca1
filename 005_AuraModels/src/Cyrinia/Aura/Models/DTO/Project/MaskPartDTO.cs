/*
 * Immutable positional record that carries one mask part's settings. It holds the part's
 * identifiers, layer index, priority, name, model and mask type, the inset counts, fiber perimeter
 * and infill switches with per-pattern density and angle values, and cellular infill parameters.
 */
using System;
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Models.DTO.Project;

/// <summary>
/// Record equality compares every member by value, and positional construction or deconstruction
/// follows this parameter order.
/// </summary>
public record MaskPartDTO(
    Guid Id,
    Guid PartId,
    int LayerIndex,
    int Priority,
    string Name,
    string Model,

    MaskType MaskType,

        int InfillPSolidBottomTopLayerCount,
        int Inset0Count,
        int InsetXPCount,

        bool GenerateFiberPerimeters,
        int InsetFOuterCount,
        int InsetFInnerCount,
        int InsetXPOuterWithFiberCount,
        int InsetXPInnerWithFiberCount,

        bool GenerateFiberInfill,
        FiberInfillType InfillFType,

        int InfillFRhombicFillDensity,
        int InfillFRhombicFirstRibAngle,
        int InfillFRhombicSecondRibAngle,

        int InfillFAnisogridFillDensity,
        int InfillFAnisogridFillAngle,
        int InfillFAnisogridRibsAngle,

        int InfillFIsogridFillDensity,
        int InfillFIsogridFillAngle,

        int InfillFTetragridFillDensity,
        int InfillFTetragridFillAngle,
        int InfillFTetragridRibsAngle,
        int InfillFTetragridSideAngle,

        string InfillFSolidAngleList,

        int InfillPCellularFillDensity,
        Enums.InfillType InfillPCellularFillType,
        double InfillPCellularFillAngle,
        double InfillPCellularFillAngleStep);
