using System.Collections.Generic;

namespace Cyrinia.Aura.Models.DTO.Settings
{
    /// <summary>
    /// Convenience/expected wrapper DTO used to save multiple universalPrintSetup output.
    /// </summary>
    public record PrinterDTOs(List<PrinterDTO> Items);
}
