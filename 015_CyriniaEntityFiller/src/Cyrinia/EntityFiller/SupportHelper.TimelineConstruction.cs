/*
 * Runs the later support-generation stages asynchronously. Node smoothing runs three awaited steps
 * in a fixed order: timeline initialization, timeline building, then upward projection, and it
 * turns every failure into a result object instead of an exception. The area builders start one
 * Task.Run work item per layer or neighbourhood. The items share one context object that holds the
 * margin, air-gap or area inputs. Task.WhenAll gathers the outputs back into a dictionary or into
 * the caller's own list.
 */
using MSClipperLib;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.EntityFiller;
using Cyrinia.SettingsDB.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        /// <summary>
        /// Progress goes out at fixed points (0, 10, 20, 80, 90, 100), and BuildTimeline reports
        /// its own steps through progressReporter. A cancel flag and an OperationCanceledException
        /// both give the same cancellation message.
        /// </summary>
        public static async Task<SmoothNodesResult> SmoothSupportNodesAsync(DropNodesResult dropResult, Action<int> progressCallback = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            ProgressReporter progressReporter = new ProgressReporter();
            progressReporter.Callback = progressCallback;
            SmoothNodesResult result = new SmoothNodesResult();
            // This is taken before the try so that both catch blocks can fill in ProcessingTime.
            DateTime startTime = DateTime.Now;
            try
            {
                SupportConfig config = SupportConfig.Default;
                progressCallback?.Invoke(0);
                // A failed drop step or one with no layers stops here, e.g. an empty NodesByLayer
                // dictionary.
                if (!dropResult.Success || dropResult.NodesByLayer == null || dropResult.NodesByLayer.Count == 0)
                {
                    result.Success = false;
                    result.ErrorMessage = LocalizedStrings.GetString(28010);
                    return result;
                }
                GraphContext layerDatas = ToGraphContext(config);
                progressCallback?.Invoke(10);
                // This finishes on the same NodesByLayer before BuildTimeline reads it.
                await ConstructTimelineInitialization(dropResult.NodesByLayer, cancellationToken);
                progressCallback?.Invoke(20);
                Dictionary<int, List<SupportNode>> smoothedNodes = await BuildTimeline(dropResult.NodesByLayer, layerDatas, cancellationToken, progressReporter.ReportProgress);
                // BuildTimeline can return normally after cancellation, so this check stops
                // projection from running on a partial result.
                if (cancellationToken.IsCancellationRequested)
                {
                    result.Success = false;
                    result.ErrorMessage = LocalizedStrings.GetString(27979);
                    return result;
                }
                progressCallback?.Invoke(80);
                // Projection gets both the original and the smoothed layers. Its three statistics
                // are then copied into the result fields listed below.
                SmoothingStatistics projectResult = ProjectTimelineUp(dropResult.NodesByLayer, smoothedNodes);
                progressCallback?.Invoke(90);
                result.Success = true;
                result.SmoothedNodesByLayer = smoothedNodes;
                result.OriginalNodeCount = dropResult.TotalNodes;
                // This is the node total summed over all layers, e.g. layers with 3 and 5 nodes
                // give 8.
                result.SmoothedNodeCount = smoothedNodes.Values.Sum((List<SupportNode> list) => list.Count);
                result.AverageMovementDistance = projectResult.SampleSpacing;
                result.NodesWithExtraWall = projectResult.SampleCount;
                result.TotalBranchesProcessed = projectResult.SampleIndex;
                result.ProcessingTime = DateTime.Now - startTime;
                progressCallback?.Invoke(100);
                return result;
            }
            catch (OperationCanceledException)
            {
                result.Success = false;
                result.ErrorMessage = LocalizedStrings.GetString(27979);
                result.ProcessingTime = DateTime.Now - startTime;
                return result;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.ErrorMessage = LocalizedStrings.GetString(27937) + ex.Message;
                result.ProcessingTime = DateTime.Now - startTime;
                return result;
            }
        }

        public static async Task<Dictionary<SupportLayerData, (List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)>> ConstructSupportPTFromTimelineAsync(this List<(List<SupportLayerData>, List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)> neighbourAreas, SessionSet session, Dictionary<SupportLayerData, SupportMicroLayerAreas> microLayerAreas, CancellationToken cancellationToken = default(CancellationToken))
        {
            LayerContext layerContext = new LayerContext();
            layerContext.AreasByLayer = microLayerAreas;
            Dictionary<SupportLayerData, (List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)> result = new Dictionary<SupportLayerData, (List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)>();
            // When TrueAny is false for either input, an empty dictionary comes back and no tasks
            // start.
            if (!neighbourAreas.TrueAny() || !layerContext.AreasByLayer.TrueAny())
            {
                return result;
            }
            // The margin is the interface value plus the XY distance converted with ToUM. All work
            // items read it through the shared layerContext.
            layerContext.Margin = session.Profile.SupportEWUMInterface + ((ProfileTotal)session.Profile).SupportXYDistance.ToUM();
            List<Task<(SupportLayerData, List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)>> list = new List<Task<(SupportLayerData, List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)>>();
            foreach (var neighbourArea in neighbourAreas)
            {
                LayerWorkItem workItem = new LayerWorkItem();
                workItem.Input = layerContext;
                workItem.Areas = neighbourArea;
                // Only layers that pass HasModelEntity get a task. ToList fixes that filtered set
                // before any task starts.
                foreach (SupportLayerData item in workItem.Areas.Item1.Where(DelegateCache.Instance.HasModelEntity).ToList())
                {
                    LayerChunkItem chunkItem = new LayerChunkItem();
                    chunkItem.State = workItem;
                    chunkItem.Layer = item;
                    list.Add(Task.Run(chunkItem.SplitLayerArea, cancellationToken));
                }
            }
            (SupportLayerData, List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)[] array = await Task.WhenAll(list);
            for (int i = 0; i < array.Length; i++)
            {
                var (key, value2, value3) = array[i];
                // Add throws if one layer was returned by more than one neighbourhood, because
                // keys must be unique.
                result.Add(key, (value2, value3));
            }
            return result;
        }

        /// <summary>
        /// Each micro layer gets a trimmed WholeSupportArea in parallel. The value is written into
        /// the SupportMicroLayerAreas object held by the caller's list.
        /// </summary>
        public static async Task ConstructWASAsync(this List<(SupportLayerData, SupportMicroLayerAreas)> macroAreas, SessionSet session, CancellationToken cancellationToken = default(CancellationToken))
        {
            AreaWorkContext areaWorkContext = new AreaWorkContext();
            areaWorkContext.MicroLayers = macroAreas;
            if (areaWorkContext.MicroLayers.TrueAny())
            {
                ProfileTotal profile = (ProfileTotal)session.Profile;
                // When air gaps are off, both gaps are 0, so trimming runs with no gap.
                areaWorkContext.AirGapTop = profile.SupportDoAirgaps ? profile.SupportAirGapTop : 0;
                areaWorkContext.AirGapBottom = profile.SupportDoAirgaps ? profile.SupportAirGapBottom : 0;
                List<Task<(int, List<List<List<IntPoint>>>)>> list = new List<Task<(int, List<List<List<IntPoint>>>)>>();
                for (int i = 0; i < areaWorkContext.MicroLayers.Count; i++)
                {
                    IslandWorkItem islandWorkItem = new IslandWorkItem();
                    islandWorkItem.Input = areaWorkContext;
                    // Each work item carries only its index into the shared list. The index comes
                    // back with the area, so each result lands on the right layer.
                    islandWorkItem.LayerIndex = i;
                    list.Add(Task.Run(islandWorkItem.TrimSupportArea, cancellationToken));
                }
                (int, List<List<List<IntPoint>>>)[] array = await Task.WhenAll(list);
                for (int j = 0; j < array.Length; j++)
                {
                    var (index, value) = array[j];
                    areaWorkContext.MicroLayers[index].Item2.WholeSupportArea = value;
                }
            }
        }

        /// <summary>
        /// HandleSingleNeighbourhood runs concurrently for each neighbourhood and also receives the
        /// neighbourhood's position. WhenAll keeps input order, so the returned list pairs each
        /// neighbourhood with its areas in the order given.
        /// </summary>
        public static async Task<List<(List<SupportLayerData>, SupportMacroLayerAreas)>> ConstructMicroLayerTowers(this Dictionary<SupportLayerData, SupportMicroLayerAreas> worldData, List<List<SupportLayerData>> neighbourhoods, SessionSet session, CancellationToken cancellationToken = default(CancellationToken))
        {
            (List<SupportLayerData>, SupportMacroLayerAreas)[] array = await Task.WhenAll(neighbourhoods.Select(async (List<SupportLayerData> arg1, int arg2) => (value: arg1, key: await HandleSingleNeighbourhood(worldData, arg1, arg2, session))));
            return array.ToList();
        }
    }
}
