
/*
 * Record whose ProfileId is required, while every other link besides Id may be null.
 */
namespace Cyrinia.Aura.Models.DTO.Settings;

public record ProfileMaterialDTO(Guid Id, Guid? CompanyId, Guid? UserId, Guid? ProjectId, Guid ProfileId, Guid? CompositeId, Guid? PlasticId);
