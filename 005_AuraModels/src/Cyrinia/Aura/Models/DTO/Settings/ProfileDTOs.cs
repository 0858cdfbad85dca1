
/*
 * Record that wraps a list of ProfileDTO items as one collection value.
 */
namespace Cyrinia.Aura.Models.DTO.Settings;

public record ProfileDTOs(List<ProfileDTO> Items);
