using System.Threading;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.LayersStruct.PPBlocksCollection;
using MSClipperLib;

namespace Cyrinia.LayersStruct
{
    /// <summary>
    /// An entity of a print layer that writes its toolpaths into the block collection
    /// </summary>
    public interface IGenerateBlocks
    {
        /// <summary>Adds the prepared toolpaths to the collection</summary>
        void GenerateBlocksToCollection(ref IPPBlocksCollectionBuilder collectionBuilder, double timeCoefficient = 1, GenerationService generationData = null, CancellationToken token = default);

        /// <summary>Orders the toolpaths from the last point (moved to the end of the entity); returns the print time</summary>
        double Prepare(IPPBlocksCollectionBuilder collectionBuilder, ref IntPoint lastPointRef, CancellationToken cancellationToken = default);

        /// <summary>The start point nearest to <paramref name="lastPoint"/></summary>
        IntPoint GetClosestStartPoint(IntPoint lastPoint, CancellationToken token = default) => lastPoint;

        bool NeedOverrideFanSpeed();

        int GetFanSpeed();
    }
}
