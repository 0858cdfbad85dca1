/*
 * Holds brim loops as SegmentDTO collections nested three levels deep, stored exactly as passed to
 * the constructor.
 */
namespace Cyrinia.Aura.Models.DTO.Engine.PrintLayer;

public class BrimDTO
{
    public IEnumerable<IEnumerable<IEnumerable<SegmentDTO>>> BrimLoops { get; }

    public BrimDTO(IEnumerable<IEnumerable<IEnumerable<SegmentDTO>>> brimLoops)
    {
        BrimLoops = brimLoops;
    }
}
