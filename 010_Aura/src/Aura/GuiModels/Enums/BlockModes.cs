namespace Aura.GuiModels.Enums;

/// <summary>
/// How the code viewer shows the sliced result: the print simulation of the code blocks, or the geometry of the layers.
/// </summary>
public enum BlockModes
{
    BLOCKS,
    GEOMETRY
}
