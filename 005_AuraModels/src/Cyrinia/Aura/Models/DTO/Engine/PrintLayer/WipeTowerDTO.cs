/*
 * Holds a wipe tower's PrintPolygon and Brim, each a collection of SegmentDTO sequences, set once
 * in the constructor.
 */
namespace Cyrinia.Aura.Models.DTO.Engine.PrintLayer;

public class WipeTowerDTO
{
    public IEnumerable<IEnumerable<SegmentDTO>> PrintPolygon { get; }
    public IEnumerable<IEnumerable<SegmentDTO>> Brim { get; }

    public WipeTowerDTO(
        IEnumerable<IEnumerable<SegmentDTO>> printPolygon,
        IEnumerable<IEnumerable<SegmentDTO>> brim)
    {
        PrintPolygon = printPolygon;
        Brim = brim;
    }
}
