/*
 * Carries one layup rule as an immutable positional record: a part id, a layer index, a height
 * range in millimetres and a priority, then perimeter inset counts, fiber infill settings and
 * cellular infill settings. The generated constructor and Deconstruct take the values in
 * declaration order, so adding or reordering parameters changes every positional construction and
 * deconstruction.
 */
using Cyrinia.Aura.Models.DTO.Settings;
using Cyrinia.Aura.Models.Enums;
using Cyrinia.Aura.Models.Limits;
using System;

namespace Cyrinia.Aura.Models.DTO.Project
{
    /// <summary>
    /// Record equality compares every member by value, including Id, so two rules with identical
    /// settings but different ids are unequal. The constructor stores values as given without range
    /// checks, so an EndHeightMM below StartHeightMM is kept unchanged. Use with expressions to
    /// copy a rule with one setting changed.
    /// </summary>
    public record LayupRuleDTO(Guid Id,
                               
                               Guid PartId,
                               int LayerIndex,
                               double StartHeightMM,
                               double EndHeightMM,
                               int Priority,
                               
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
                               InfillType InfillPCellularFillType,
                               double InfillPCellularFillAngle,
                               double InfillPCellularFillAngleStep
                               );
}
