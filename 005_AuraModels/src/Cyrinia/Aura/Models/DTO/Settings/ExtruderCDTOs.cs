/*
 * Wraps a list of ExtruderCDTO items in a single record.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Cyrinia.Aura.Models.DTO.Settings
{
    /// <summary>
    /// Record equality compares Items by reference, not by list contents.
    /// </summary>
    public record ExtruderCDTOs(List<ExtruderCDTO> Items);
}
