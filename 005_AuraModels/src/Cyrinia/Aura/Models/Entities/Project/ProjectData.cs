/*
 * Groups a project's parts, mask parts, layup rules, slot extruder materials and settings into one
 * record.
 */
using System.Collections.Generic;

namespace Cyrinia.Aura.Models.Entities.Project
{
    /// <summary>
    /// Equality compares the sequence references, not their elements.
    /// </summary>
    public record ProjectData(IEnumerable<Part> Parts, IEnumerable<MaskPart> MaskParts, IEnumerable<LayupRule> LayupRules, IEnumerable<SlotExtruderMaterial> SlotExtruderMaterials, SettingsSet SettingsSet);
}
