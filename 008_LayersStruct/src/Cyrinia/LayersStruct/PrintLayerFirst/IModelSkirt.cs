/*
 * Exposes settable skirt loops as grouped segment polygons.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;

namespace Cyrinia.LayersStruct.PrintLayerFirst;
public interface IModelSkirt: IGenerateBlocks
{
    List<List<List<Segment>>> SkirtLoops { get; set; }
}
