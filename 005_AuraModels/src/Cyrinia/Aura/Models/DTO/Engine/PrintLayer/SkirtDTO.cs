/*
 * Holds skirt loops as three-level nested SegmentDTO collections, stored unchanged and read-only.
 */
namespace Cyrinia.Aura.Models.DTO.Engine.PrintLayer;

public class SkirtDTO
{
    public IEnumerable<IEnumerable<IEnumerable<SegmentDTO>>> SkirtLoops { get; }

    public SkirtDTO(IEnumerable<IEnumerable<IEnumerable<SegmentDTO>>> skirtLoops)
    {
        SkirtLoops = skirtLoops;
    }
}
