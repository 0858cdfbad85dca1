/*
 * Groups a project's parts, layup rules, materials, extruders, slots, printer and profile into one
 * positional record.
 */
using System.Collections.Generic;

namespace Cyrinia.Aura.Models.Entities.Project;

/// <summary>
/// Record equality compares each list by reference, not by its contents.
/// </summary>
public record FullProjectData(
    List<Part> Parts,
    ProjectMeta Project,
    List<MaskPart> MaskParts,
    List<LayupRule> LayupRules,
    List<SlotExtruderMaterial> SlotExtruderMaterials,
    SettingsSet SettingsSet,
    List<Plastic> Plastics,
    List<Composite> Composites,
    List<ExtruderP> ExtruderPs,
    List<ExtruderC> ExtruderCs,
    List<Slot> Slots,
    Printer Printer,
    Profile Profile,
    List<ProfileMaterial> ProfileMaterials
);
