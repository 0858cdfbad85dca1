
/*
 * Record equality compares the Items list reference, not the list's elements.
 */
namespace Cyrinia.Aura.Models.DTO.Settings;

public record ProfileMaterialDTOs(List<ProfileMaterialDTO> Items);
