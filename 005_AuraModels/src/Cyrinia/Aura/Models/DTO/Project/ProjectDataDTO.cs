/*
 * Bundles a project's parts, slot extruder materials and settings set into one record.
 */
using Cyrinia.Aura.Models.DTO.Settings;

namespace Cyrinia.Aura.Models.DTO.Project;

    public record ProjectDataDTO(
        List<PartDTO> Parts,
        List<SlotExtruderMaterialDTO> SlotExtruderMaterials,
        SettingsSetDTO SettingsSet);
