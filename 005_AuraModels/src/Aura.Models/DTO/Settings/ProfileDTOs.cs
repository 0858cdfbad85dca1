using Aura.Util.Extensions;

namespace Cyrinia.Aura.Models.DTO.Settings;

public record ProfileDTOs(List<ProfileDTO> Items);
