/*
 * Positional record pairing slot extruder materials with a settings set; its equality compares the
 * list by reference.
 */
namespace Cyrinia.Aura.Models.DTO;

public record ProjectTemplateDTO(
    List<Settings.SlotExtruderMaterialDTO> SlotExtruderMaterials,
    Project.SettingsSetDTO SettingsSet
);
