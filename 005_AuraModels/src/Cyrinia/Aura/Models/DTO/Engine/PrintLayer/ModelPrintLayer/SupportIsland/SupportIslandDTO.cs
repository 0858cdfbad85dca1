/*
 * Holds a support island as two collections of SegmentDTO sequences, Perimeters and Infill, both
 * stored as given and exposed read-only.
 */
namespace Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.SupportIsland;

public class SupportIslandDTO
{
    public IEnumerable<IEnumerable<SegmentDTO>> Perimeters { get; }
    public IEnumerable<IEnumerable<SegmentDTO>> Infill { get; }
    
    public SupportIslandDTO(
        IEnumerable<IEnumerable<SegmentDTO>> perimeters,
        IEnumerable<IEnumerable<SegmentDTO>> infill)
    {
        Perimeters = perimeters;
        Infill = infill;
    }
}
