/*
 * Immutable, value-compared record tying one slot to optional material references.
 */
using System;
using System.Text.Json;
using Cyrinia.Aura.Models.Entities.Total;

namespace Cyrinia.Aura.Models.DTO.Settings
{
		/// <summary>
		/// Null Guids leave that reference unset; Id and SlotId cannot be null.
		/// </summary>
		public record SlotExtruderMaterialDTO(
				Guid Id,
				Guid SlotId,

				Guid? ExtruderCId,
				Guid? ExtruderPId,
				Guid? PlasticId,
				Guid? CompositeId);
}
