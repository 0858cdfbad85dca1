using Aura.Util.Extensions;

namespace Cyrinia.Aura.Models.DTO.Settings;

public record ProfileMaterialDTOs(List<ProfileMaterialDTO> Items);
