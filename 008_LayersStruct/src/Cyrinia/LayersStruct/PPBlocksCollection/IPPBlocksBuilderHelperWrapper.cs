/*
 * Declares the helper operations the block builder delegates to. Some split an existing move at
 * given distances so that each piece can carry fiber or not. Others look back through a PPBlock
 * list for earlier moves, compute wipe, retract and inset0 hide points, and plan travel that
 * avoids contour crossings. The rest switch extruders and fans, group print islands by entity and
 * slot, and split blocks so that enough of them fill a buffer. Many methods reach builder state
 * through an IGetAllYouNeedFromBuilder getter; the buffer methods work directly on a passed
 * PPBlock list.
 */
using System.Collections.Generic;
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using MSClipperLib;
using Cyrinia.LayersStruct.BlockFactory;
using Cyrinia.LayersStruct.PrintLayer;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland;
using Cyrinia.SettingsDB.Models;
using static Cyrinia.LayersStruct.PPBlocksCollection.PPBlocksCollectionBuilder;
using System.Threading;

namespace Cyrinia.LayersStruct.PPBlocksCollection
{
    public interface IPPBlocksBuilderHelperWrapper
    {
        (Move, Move) ConvertMoveIntoTwoFiber(int blockIndex, int distFromStartUM, bool startWithFiber, bool endWithFiber, IGetAllYouNeedFromBuilder getter);

        (Move, Move, Move) ConvertMoveIntoThree(int blockIndex, int distFirstUM, int distThirdUM, bool firstWithFiber, bool secondWithFiber, bool thirdWithFiber, IGetAllYouNeedFromBuilder getter);

        (int, int) GetMoveBlockBefore(int indexFrom, int distUM, List<PPBlock> blocks);

        /// <summary>
        /// Works over the block range from indexFrom to indexTo for the composite slot slotC.
        /// </summary>
        void CreateFiberDelay(ISEMPPComposite slotC, int indexFrom, int indexTo, IGetAllYouNeedFromBuilder getter);

        /// <summary>
        /// Returns a position in the passed list rather than the block itself, so callers can index
        /// or insert relative to it.
        /// </summary>
        int GetIndexLastMoveBlock(List<PPBlock> blocks);
        /// <summary>
        /// The temperature depends on the height ZUM as well as the material, so the same material
        /// can yield different values on different layers.
        /// </summary>
        int GetExtruderTemperature(IMaterial material, long ZUM, IGetAllYouNeedFromBuilder getter);

        /// <summary>
        /// Takes the current layer's contours so that the returned segments from startPoint to
        /// endPoint can be routed against them.
        /// </summary>
        List<Segment> GetAvoidTravelSegments(IntPoint startPoint, IntPoint endPoint, MicroLayerContours mlcCurrent);

        List<IntPoint> GetWipePoints(List<PPBlock> blocks, ISEMPPPlastic slotP);

        /// <summary>
        /// Builds the return path from returnPoint and the wipe polygon produced by GetWipePoints.
        /// </summary>
        List<IntPoint> GetWipeReturnPoints(IntPoint returnPoint, List<IntPoint> wipePolygon);

        Segment GetInset0HideEnter(ISEMPPPlastic slotP, MicroLayerContours mlcCurrent, List<Segment> polygon, Segment toNewPolygon);

        /// <summary>
        /// The return type is nullable, so callers must handle the case where no exit point is
        /// produced.
        /// </summary>
        IntPoint? GetInset0HideExit(List<PPBlock> blocks, ISEMPPPlastic slotP, MicroLayerContours mlcCurrent, EntityType prevEntityType, EntityType currEntityType);

        void DoCoastBeforeRetract(IGetAllYouNeedFromBuilder getter, ISEMPPPlastic slotP);

        /// <summary>
        /// The decision draws on the travel's first segment, whether it crosses a border, and any
        /// avoid-crossing path already computed.
        /// </summary>
        bool GetDoRetract(ISEMPPPlastic slotP, IntPoint lastPoint, Segment firstSegment, bool travelSegmentIntersectsBorder, MicroLayerContours currentLayer, List<Segment> avoidCrossingPath, IGetAllYouNeedFromBuilder getter);

        /// <summary>
        /// islands is nested three deep: islands, then polygons, then points.
        /// </summary>
        bool HasIntersectWithBorders(Segment travelSegment, List<List<List<IntPoint>>> islands);

        /// <summary>
        /// Derives a coefficient from a slowdown time threshold and the layer time.
        /// </summary>
        double GetSlowCoefficient(double timeToSlowing, double layerTime);

        /// <summary>
        /// The wipe tower and builder default to null, so callers may omit them.
        /// </summary>
        void ChangeExtruderIfNeed(ISEMPP newData, IWipeTower wipeTower = null, IPPBlocksCollectionBuilder collectionBuilder = null);

        void ChangeFanSpeedIfNeed(ISEMPP newData, IPPBlocksCollectionBuilder builder, IGenerateBlocks block, long ZUM, double layerTime);

        /// <summary>
        /// The result is nested three levels of IGenerateBlocks lists, filtered by the entity flags
        /// for one plastic slot; the PF variant below does the same for a composite slot.
        /// </summary>
        List<List<List<IGenerateBlocks>>> GetEntitiesByExtruderP(
            EntityType entities,
            ISEMPPPlastic slotP,
            List<IPrintIsland> islands,
            SessionSet sessionSet);

        List<List<List<IGenerateBlocks>>> GetEntitiesByExtruderPF(
            EntityType entities,
            ISEMPPComposite slotC,
            List<IPrintIsland> islands,
            SessionSet sessionSet);

        (List<IGenerateBlocks> parts, double time) PreparePrintIslands(IPPBlocksCollectionBuilder collectionBuilder, List<List<List<IGenerateBlocks>>> printIslands, ref IntPoint lastPoint, CancellationToken cancellationToken = default);

        (List<IGenerateBlocks> parts, double time) PrepareEntities(
            IPPBlocksCollectionBuilder collectionBuilder,
            List<IGenerateBlocks> oneTypeEntitiesInIsland,
            ref IntPoint lastPoint,
            CancellationToken cancellationToken = default
        );

        /// <summary>
        /// Scans from startIndex and returns the index of a block measured against minBlockLength.
        /// </summary>
        int GetMaxBlockLengthIndex(int startIndex, double minBlockLength, List<PPBlock> blocks);

        /// <summary>
        /// Takes a buffer size, whereas SplitToFillBuffer below takes a remainder count directly,
        /// such as the value GetRemainderForBuffer returns.
        /// </summary>
        void SplitToFillBufferIfNeed(int startIndex, double minDividedBlockLength, List<PPBlock> blocks, int blocksBufferSize);

        void SplitToFillBuffer(int startIndex, int remainder, double minDividedBlockLength, List<PPBlock> blocks);

        int GetRemainderForBuffer(int index, List<PPBlock> blocks, int bufferSize);

        /// <summary>
        /// Maps an index into the block list to an offset that depends on bufferSize.
        /// </summary>
        int GetOffsetIndexByBufferSize(int index, List<PPBlock> blocks, int bufferSize);
    }
}
