/*
 * Base entry for a layer listing, carrying its color, visibility flag and name.
 */
using System.Drawing;

namespace Aura.GuiModels.CodeViewer;

public class LayerEntity
{
    public Color Color { get; set; }
    public bool Visibility { get; set; }
    public string Name { get; set; }
}
