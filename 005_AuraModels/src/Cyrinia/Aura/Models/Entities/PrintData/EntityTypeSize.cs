/*
 * Holds four virtual, read-only dimensions: a first-layer height and width, plus a general height
 * and width. The parameterless constructor leaves all four at zero.
 */
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Models.Entities.PrintData;

public class EntityTypeSize
{
    public virtual double FirstLayerHeight { get; }

    public virtual double FirstLayerWidth { get; }
    
    public virtual double Height { get; }
    
    public virtual double Width { get; }

    public EntityTypeSize() { }

    public EntityTypeSize(double firstLayerHeight, double firstLayerWidth, double height, double width)
    {
        FirstLayerHeight = firstLayerHeight;

        FirstLayerWidth = firstLayerWidth;
        
        Height = height;
        
        Width = width;
    }
}
