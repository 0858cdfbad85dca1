/*
 * Positional record with value equality; only Id, PrinterId, Index and Type are non-nullable.
 */
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Models.DTO.Settings;

public record SlotDTO( Guid Id, Guid? CompanyId, Guid? UserId, Guid? ProjectId, Guid PrinterId,
	int Index, int? IndexOver, SlotType Type, SlotType? TypeOver);
