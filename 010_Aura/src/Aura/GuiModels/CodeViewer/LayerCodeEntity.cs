/*
 * Extends a layer entry with the BlockType it stands for.
 */
using Cyrinia.Aura.Models.Enums;

namespace Aura.GuiModels.CodeViewer;

public class LayerCodeEntity : LayerEntity
{
    public BlockType Type { get; set; }
}
