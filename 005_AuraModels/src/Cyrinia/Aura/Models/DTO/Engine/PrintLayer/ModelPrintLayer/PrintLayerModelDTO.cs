/*
 * Groups a sequence of PrintIslandDTO islands with an AbsoluteZUM value; the constructor stores
 * both arguments unchanged, so a lazy sequence is enumerated again on each read.
 */
using Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland;

namespace Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer;

public class PrintLayerModelDTO
{
    public IEnumerable<PrintIslandDTO> Islands { get; }
    public long AbsoluteZUM { get; }

    public PrintLayerModelDTO(IEnumerable<PrintIslandDTO> islands, long absoluteZUM)
    {
        Islands = islands;
        AbsoluteZUM = absoluteZUM;
    }
}
