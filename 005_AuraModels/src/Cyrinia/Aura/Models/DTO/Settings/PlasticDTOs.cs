/*
 * Wraps a list of PlasticDTO items in one positional record.
 */
using System.Collections.Generic;

namespace Cyrinia.Aura.Models.DTO.Settings;

/// <summary>
/// Record equality compares Items by list reference, not by contents.
/// </summary>
public record PlasticDTOs(List<PlasticDTO> Items);
