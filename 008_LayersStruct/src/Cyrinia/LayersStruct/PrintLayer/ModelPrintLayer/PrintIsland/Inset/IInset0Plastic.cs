/*
 * Splits its geometry into outer and inner groups of segment polygons and offers no clone method,
 * unlike IInsetXPlastic, only a take-by-area method.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using MSClipperLib;

namespace Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Inset;
public interface IInset0Plastic: IGenerateBlocks
{
    List<List<List<Segment>>> Outers { get; }
    List<List<List<Segment>>> Inners { get; }

    long AbsoluteZUM { get; }
    int LayerIndex { get; }

    IInset0Plastic TakeInset0ByArea(List<List<IntPoint>> area);
}
