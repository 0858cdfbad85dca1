/*
 * Wraps a SlotDTO list; record equality compares the list reference, not its elements.
 */
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Models.DTO.Settings;
public record SlotDTOs (List<SlotDTO> Items);
