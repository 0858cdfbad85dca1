/*
 * Has the same outer and inner segment groups as IInset0Plastic and adds a clone method that takes
 * a new AbsoluteZUM and layer index.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using MSClipperLib;

namespace Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Inset;
public interface IInsetXPlastic: IGenerateBlocks
{
    List<List<List<Segment>>> Outers { get; }
    List<List<List<Segment>>> Inners { get; }

    long AbsoluteZUM { get; }
    int LayerIndex { get; }
    IInsetXPlastic CloneWithAbsoluteZUM(long absoluteZUM, int layerIndex);

    IInsetXPlastic TakeInsetXPByArea(List<List<IntPoint>> area);
}
