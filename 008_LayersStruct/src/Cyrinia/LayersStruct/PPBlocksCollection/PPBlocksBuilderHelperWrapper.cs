/*
 * Exposes the static PPBlocksBuilderHelper routines through the IPPBlocksBuilderHelperWrapper
 * interface. Code that builds post-processor block collections can then call them on an instance
 * it is given, instead of naming the static class. Every method forwards its arguments to the
 * helper method of the same or similar name, in the same order, and returns the helper's result
 * unchanged. The class adds no logic, validation or fields of its own. Any state the helpers work
 * on arrives through the getter, builder, slot and block-list arguments that callers pass in.
 */
using MSClipperLib;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics.CodeAnalysis;
using Cyrinia.LayersStruct.PrintLayer;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland;
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Enums;

namespace Cyrinia.LayersStruct.PPBlocksCollection
{
    /// <summary>
    /// Coverage tools skip this class, since each member is a single forwarding call.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class PPBlocksBuilderHelperWrapper : IPPBlocksBuilderHelperWrapper
    {
        public (Move, Move) ConvertMoveIntoTwoFiber(
          int blockIndex,
          int distFromStartUM,
          bool startWithFiber,
          bool endWithFiber,
          PPBlocksCollectionBuilder.IGetAllYouNeedFromBuilder getter)
        {
            // The tuple of two Move blocks comes straight back from the helper. This wrapper
            // inserts neither move into any list, so placing them is left to the helper or the
            // caller.
            return PPBlocksBuilderHelper.ConvertMoveIntoTwoFiber(blockIndex, distFromStartUM, startWithFiber, endWithFiber, getter);
        }

        public (Move, Move, Move) ConvertMoveIntoThree(
          int blockIndex,
          int distFirstUM,
          int distThirdUM,
          bool firstWithFiber,
          bool secondWithFiber,
          bool thirdWithFiber,
          PPBlocksCollectionBuilder.IGetAllYouNeedFromBuilder getter)
        {
            return PPBlocksBuilderHelper.ConvertMoveIntoThree(blockIndex, distFirstUM, distThirdUM, firstWithFiber, secondWithFiber, thirdWithFiber, getter);
        }

        public (int, int) GetMoveBlockBefore(int indexFrom, int distUM, List<PPBlock> blocks)
        {
            // The interface name differs from the helper's: this calls GetMoveBlockBeforeDist with
            // the same three arguments in the same order.
            return PPBlocksBuilderHelper.GetMoveBlockBeforeDist(indexFrom, distUM, blocks);
        }

        public void CreateFiberDelay(
          ISEMPPComposite slotC,
          int indexFrom,
          int indexTo,
          PPBlocksCollectionBuilder.IGetAllYouNeedFromBuilder getter)
        {
            PPBlocksBuilderHelper.CreateFiberDelay(slotC, indexFrom, indexTo, getter);
        }

        public int GetIndexLastMoveBlock(List<PPBlock> blocks)
        {
            return PPBlocksBuilderHelper.GetIndexLastMoveBlock(blocks);
        }

        public int GetExtruderTemperature(
          IMaterial material,
          long ZUM,
          PPBlocksCollectionBuilder.IGetAllYouNeedFromBuilder getter)
        {
            return PPBlocksBuilderHelper.GetExtruderTemperature(material, ZUM);
        }

        public List<Segment> GetAvoidTravelSegments(
          IntPoint startPoint,
          IntPoint endPoint,
          MicroLayerContours mlcCurrent)
        {
            return PPBlocksBuilderHelper.GetAvoidTravelSegments(startPoint, endPoint, mlcCurrent);
        }

        public List<IntPoint> GetWipePoints(List<PPBlock> blocks, ISEMPPPlastic slotP)
        {
            return PPBlocksBuilderHelper.GetWipePoints(blocks, slotP);
        }

        public List<IntPoint> GetWipeReturnPoints(IntPoint returnPoint, List<IntPoint> wipePolygon)
        {
            return PPBlocksBuilderHelper.GetWipeReturnPoints(returnPoint, wipePolygon);
        }

        public Segment GetInset0HideEnter(
          ISEMPPPlastic slotP,
          MicroLayerContours mlcCurrent,
          List<Segment> polygon,
          Segment toNewPolygon)
        {
            return PPBlocksBuilderHelper.GetInset0HideEnter(slotP, mlcCurrent, polygon, toNewPolygon);
        }

        public IntPoint? GetInset0HideExit(
          List<PPBlock> blocks,
          ISEMPPPlastic slotP,
          MicroLayerContours mlcCurrent,
          EntityType prevEntityType,
          EntityType currEntityType)
        {
            // The return type is a nullable IntPoint, so callers must handle a null result from
            // the helper.
            return PPBlocksBuilderHelper.GetInset0HideExit(blocks, slotP, mlcCurrent, prevEntityType, currEntityType);
        }

        public void DoCoastBeforeRetract(
          PPBlocksCollectionBuilder.IGetAllYouNeedFromBuilder getter,
          ISEMPPPlastic slotP)
        {
            // Like CreateFiberDelay, ChangeFanSpeedIfNeed and the split methods, this is void.
            // Callers see its effect only through the objects passed in, not through a return
            // value.
            PPBlocksBuilderHelper.DoCoastBeforeRetract(getter, slotP);
        }

        public bool GetDoRetract(
          ISEMPPPlastic slotP,
          IntPoint lastPoint,
          Segment firstSegment,
          bool travelSegmentIntersectsBorder,
          MicroLayerContours currentLayer,
          List<Segment> avoidCrossingPath,
          PPBlocksCollectionBuilder.IGetAllYouNeedFromBuilder getter)
        {
            // All seven arguments pass through unchanged and in order, and the bool result comes
            // from the helper alone.
            return PPBlocksBuilderHelper.GetDoRetract(slotP, lastPoint, firstSegment, travelSegmentIntersectsBorder, currentLayer, avoidCrossingPath, getter);
        }

        public bool HasIntersectWithBorders(
          Segment travelSegment,
          List<List<List<IntPoint>>> islands)
        {
            // islands is nested three levels deep, down to IntPoint at the innermost level, and is
            // handed over as is together with the travel segment.
            return PPBlocksBuilderHelper.HasIntersectWithBorders(travelSegment, islands);
        }

        public List<List<List<IGenerateBlocks>>> GetEntitiesByExtruderP(
          EntityType entities,
          ISEMPPPlastic slotP,
          List<IPrintIsland> islands,
          SessionSet sessionSet)
        {
            // The P and PF variants differ only in slot type, ISEMPPPlastic here versus
            // ISEMPPComposite below. Both return three-level nested lists of IGenerateBlocks, the
            // same shape that PreparePrintIslands accepts.
            return PPBlocksBuilderHelper.GetEntitiesByExtruderP(entities, slotP, islands, sessionSet);
        }

        public List<List<List<IGenerateBlocks>>> GetEntitiesByExtruderPF(
          EntityType entities,
          ISEMPPComposite slotC,
          List<IPrintIsland> islands,
          SessionSet sessionSet)
        {
            return PPBlocksBuilderHelper.GetEntitiesByExtruderPF(entities, slotC, islands, sessionSet);
        }

        public (List<IGenerateBlocks> parts, double time) PreparePrintIslands(
          IPPBlocksCollectionBuilder collectionBuilder,
          List<List<List<IGenerateBlocks>>> printIslands,
          ref IntPoint lastPoint,
          CancellationToken cancellationToken = default)
        {
            // lastPoint is passed by ref straight into the helper, so any change the helper makes
            // is visible to the caller after return. A following PrepareEntities or
            // PreparePrintIslands call can then start from that point. The cancellation token
            // defaults to none when omitted.
            return PPBlocksBuilderHelper.PreparePrintIslands(collectionBuilder, printIslands, ref lastPoint, cancellationToken);
        }

        public (List<IGenerateBlocks> parts, double time) PrepareEntities(
          IPPBlocksCollectionBuilder collectionBuilder,
          List<IGenerateBlocks> oneTypeEntitiesInIsland,
          ref IntPoint lastPoint,
          CancellationToken cancellationToken = default)
        {
            // Same pattern as PreparePrintIslands, but for a flat list of one entity type within
            // an island. The returned tuple pairs the parts list with a time value.
            return PPBlocksBuilderHelper.PrepareEntities(collectionBuilder, oneTypeEntitiesInIsland, ref lastPoint, cancellationToken);
        }

        public double GetSlowCoefficient(double timeToSlowing, double layerTime)
        {
            return PPBlocksBuilderHelper.GetSlowCoefficient(timeToSlowing, layerTime);
        }

        public void ChangeFanSpeedIfNeed(
          ISEMPP newData,
          IPPBlocksCollectionBuilder builder,
          IGenerateBlocks block,
          long ZUM,
          double layerTime)
        {
            // The builder and block are forwarded together with ZUM and layerTime. Any fan change
            // appears only through those objects, since nothing is returned.
            PPBlocksBuilderHelper.ChangeFanSpeedIfNeed(newData, builder, block, ZUM, layerTime);
        }

        public void ChangeExtruderIfNeed(
          ISEMPP newData,
          IWipeTower wipeTower,
          IPPBlocksCollectionBuilder builder)
        {
            PPBlocksBuilderHelper.ChangeExtruderIfNeed(newData, wipeTower, builder);
        }

        public void SplitToFillBufferIfNeed(
          int startIndex,
          double minDividedBlockLength,
          List<PPBlock> blocks,
          int blocksBufferSize)
        {
            // The blocks list is a reference type handed to the helper, so the void split methods
            // can only show their result as changes to that list.
            PPBlocksBuilderHelper.SplitToFillBufferIfNeed(startIndex, minDividedBlockLength, blocks, blocksBufferSize);
        }

        public int GetMaxBlockLengthIndex(
          int startIndex,
          double minBlockLength,
          List<PPBlock> blocks)
        {
            return PPBlocksBuilderHelper.GetMaxBlockLengthIndex(startIndex, minBlockLength, blocks);
        }

        public void SplitToFillBuffer(
          int startIndex,
          int remainder,
          double minDividedBlockLength,
          List<PPBlock> blocks)
        {
            PPBlocksBuilderHelper.SplitToFillBuffer(startIndex, remainder, minDividedBlockLength, blocks);
        }

        public int GetRemainderForBuffer(int index, List<PPBlock> blocks, int bufferSize)
        {
            // This and GetOffsetIndexByBufferSize take index, blocks and bufferSize in that order.
            // SplitToFillBuffer instead puts startIndex and remainder ahead of
            // minDividedBlockLength and blocks, so check argument order when switching between
            // them.
            return PPBlocksBuilderHelper.GetRemainderForBuffer(index, blocks, bufferSize);
        }

        public int GetOffsetIndexByBufferSize(int index, List<PPBlock> blocks, int bufferSize)
        {
            return PPBlocksBuilderHelper.GetOffsetIndexByBufferSize(index, blocks, bufferSize);
        }
    }
}
