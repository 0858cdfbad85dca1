/*
 * Exposes settable brim loops as grouped segment polygons.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;

namespace Cyrinia.LayersStruct.PrintLayerFirst;
public interface IModelBrim: IGenerateBlocks
{
    List<List<List<Segment>>> BrimLoops { get; set; }
}
