/*
 * Bundles eight settings collections into one positional record, so a project's whole
 * configuration moves as a single value.
 */
using System.Collections.Generic;
using Cyrinia.Aura.Models.DTO.Settings;
namespace Cyrinia.Aura.Models.DTO.Project;
/// <summary>
/// Record equality compares each collection with its own Equals, which for ordinary lists means
/// reference identity, not matching items.
/// </summary>
public record ProjectSettingsDTO(
	IEnumerable<PlasticDTO> Plastics,
	IEnumerable<CompositeDTO> Composites,
	IEnumerable<ExtruderPDTO> ExtruderPs,
	IEnumerable<ExtruderCDTO> ExtruderCs,
	IEnumerable<SlotDTO> Slots,
	IEnumerable<PrinterDTO> Printers,
	IEnumerable<ProfileDTO> Profiles,
	IEnumerable<ProfileMaterialDTO> ProfileMaterials);
