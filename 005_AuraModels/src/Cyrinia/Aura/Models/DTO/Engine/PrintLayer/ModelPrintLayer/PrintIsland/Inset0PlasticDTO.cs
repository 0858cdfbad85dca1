/*
 * Holds Outers and Inners path groups, both nested three levels deep down to SegmentDTO, together
 * with ABsoluteZUM and LayerIndex, all fixed at construction.
 */
namespace Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland;

public class Inset0PlasticDTO
{
    public IEnumerable<IEnumerable<IEnumerable<SegmentDTO>>> Outers { get; }
    public IEnumerable<IEnumerable<IEnumerable<SegmentDTO>>> Inners { get; }
    /// <summary>
    /// Spelled ABsoluteZUM, unlike AbsoluteZUM on the other types, so code reading it must use this
    /// exact name.
    /// </summary>
    public long ABsoluteZUM { get; }
    public int LayerIndex { get; }

    public Inset0PlasticDTO(IEnumerable<IEnumerable<IEnumerable<SegmentDTO>>> outers, IEnumerable<IEnumerable<IEnumerable<SegmentDTO>>> inners, long aBsoluteZUM, int layerIndex)
    {
        Outers = outers;
        Inners = inners;
        ABsoluteZUM = aBsoluteZUM;
        LayerIndex = layerIndex;
    }
}
