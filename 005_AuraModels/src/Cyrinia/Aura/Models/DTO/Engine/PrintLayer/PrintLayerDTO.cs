/*
 * Assembles one layer's content: model layers, three groups of support islands, brim, skirt and
 * wipe tower, with AbsoluteZUM and MacroLayerIndex. It is the top of a tree whose leaves are the
 * SegmentDTO sequences held by the other types here. No argument is checked or copied, and null is
 * stored as is.
 */
using Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer;
using Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.SupportIsland;

namespace Cyrinia.Aura.Models.DTO.Engine.PrintLayer;

public class PrintLayerDTO
{
    public IEnumerable<PrintLayerModelDTO> PrintLayerModels { get; }
    public IEnumerable<SupportIslandDTO> SupportThick { get; }
    public IEnumerable<SupportIslandDTO> SupportThin { get; }
    public IEnumerable<SupportIslandDTO> SupportInterface { get; }
    public long AbsoluteZUM { get; }
    public int MacroLayerIndex { get; }
    public BrimDTO Brim { get; }
    public SkirtDTO Skirt { get; }
    public WipeTowerDTO WipeTower { get; }

    public PrintLayerDTO(
        IEnumerable<PrintLayerModelDTO> printLayerModels,
        IEnumerable<SupportIslandDTO> supportThick,
        IEnumerable<SupportIslandDTO> supportThin,
        IEnumerable<SupportIslandDTO> supportInterface,
        long absoluteZUM,
        int macroLayerIndex,
        BrimDTO brim,
        SkirtDTO skirt,
        WipeTowerDTO wipeTower)
    {
        // The assignments run in a different order from the parameters, which has no effect
        // because each of the nine properties is set only from its own argument.
        PrintLayerModels = printLayerModels;
        SupportThick = supportThick;
        Brim = brim;
        Skirt = skirt;
        AbsoluteZUM = absoluteZUM;
        SupportInterface = supportInterface;
        WipeTower = wipeTower;
        SupportThin = supportThin;
        MacroLayerIndex = macroLayerIndex;
    }
}
