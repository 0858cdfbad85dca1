/*
 * Turns smoothed tree-support nodes into per-layer support and interface regions, reporting
 * progress from 0 to 100 along the way. DrawCircles checks the smoothed-node input and builds one
 * circle polygon from the configured base radius. It then passes the nodes through
 * GenerateUnionBasedPolygonsNew and ProcessLayeredSupports, converts the layer-sorted output into
 * collected support areas and sums their net areas. Every exit path records the elapsed time and
 * clears the shared ContourCacheByIndex. Failures are not rethrown and come back as a result with
 * Success false and a message.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cyrinia.SettingsDB.Models;
using Cyrinia.Slicer;
using Cyrinia.EntityFiller;
using MSClipperLib;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        /// <summary>
        /// The progress callback is optional. The cancellation token is passed on only to
        /// ProcessLayeredSupports.
        /// </summary>
        public static async Task<DrawCirclesResult> DrawCircles(List<SupportLayerData> inputLayers, SessionSet session, SmoothNodesResult smoothResult, Action<int> progressCallback = null, CancellationToken cancellationToken = default)
        {
            var drawCirclesResult = new DrawCirclesResult();
            DateTime startTime = DateTime.Now;
            try
            {
                var config = CreateTreeSupportConfig(session);

                progressCallback?.Invoke(0);

                var smoothedNodesByLayer = smoothResult?.SmoothedNodesByLayer;
                // This throw lands in the general catch below, so a null smoothResult gives a
                // failed result rather than an exception to the caller.
                if (smoothedNodesByLayer == null) throw new ArgumentException(LocalizedStrings.GetString(30698));

                int totalNodes = 0;
                int totalOriginalNodes = 0;

                var typeCounts = new Dictionary<TreeNodeType, int>();
                foreach (var layerKvp in smoothResult.SmoothedNodesByLayer)
                {
                    var nodes = layerKvp.Value;
                    if (nodes == null || nodes.Count == 0) continue;

                    totalNodes += nodes.Count;
                    totalOriginalNodes += nodes.Count(n => n.OriginalPosition.HasValue);

                    foreach (var node in nodes)
                    {
                        if (!typeCounts.ContainsKey(node.Type)) typeCounts[node.Type] = 0;
                        typeCounts[node.Type]++;
                    }
                }

                TestNewCylinder(smoothResult);

                bool isHollow = false;
                int detailLevel = 25;
                double rad = config.BaseRadiusMM;
                // A radius outside (0, 100] falls back to 2.0, so a configured 0 or 150 both
                // become 2.0.
                if (rad <= 0 || rad > 100) rad = 2.0;
                List<IntPoint> circle = null;
                try
                {
                    // The polygon is solid (isHollow is false) and uses 25 as the detail level.
                    // This one shape is shared by all layers in ProcessLayeredSupports.
                    circle = CreateCirclePolygon(rad, detailLevel, isHollow, 0.0);
                    // Fewer than three points cannot enclose an area, so this is treated as a
                    // failure and reported through the general catch.
                    if (circle == null || circle.Count < 3) throw new Exception(LocalizedStrings.GetString(30637));
                }
                catch (Exception)
                {
                    throw;
                }

                progressCallback?.Invoke(10);
                var layerProcessingTimer = System.Diagnostics.Stopwatch.StartNew();
                GenerateUnionBasedPolygonsNew(smoothResult.SmoothedNodesByLayer, inputLayers, config);
                layerProcessingTimer.Stop();

                progressCallback?.Invoke(15);
                // Sub-progress is scaled into the 15 to 90 band. For example, a reported 40
                // becomes 15 + 30 = 45, and 100 becomes 90.
                var layeredSupports = await ProcessLayeredSupports(smoothResult.SmoothedNodesByLayer, inputLayers, circle, config, isHollow, cancellationToken, p => progressCallback?.Invoke((int)(15 + p * 0.75)));

                // Sorting by layer key means the area conversion receives the layers in ascending
                // order.
                var sortedSupports = layeredSupports.OrderBy(kvp => kvp.Key).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

                progressCallback?.Invoke(90);

                var supportAreasTimer = System.Diagnostics.Stopwatch.StartNew();

                Process(LocalizedStrings.GetString(30600));
                // The conversion maps into the 90 to 95 band, so a reported 100 becomes 95.
                var regularAreas = ConvertToCollectedSupportAreas(sortedSupports, inputLayers, session, p => progressCallback?.Invoke((int)(90 + p * 0.05)));
                Process(LocalizedStrings.GetString(28768));

                supportAreasTimer.Stop();

                progressCallback?.Invoke(95);

                double totalArea = 0, interfaceArea = 0;
                foreach (var layerData in regularAreas.Values)
                {
                    // Item1 holds the regular support islands and Item2 the interface islands.
                    // Either may be null and is then skipped in the totals.
                    var regular = layerData.Item1;
                    var interfaceRegion = layerData.Item2;

                    if (regular != null)
                        foreach (var island in regular)
                            totalArea += GeometryUtils.CalculateIslandNetArea(island);

                    if (interfaceRegion != null)
                        foreach (var island in interfaceRegion)
                            interfaceArea += GeometryUtils.CalculateIslandNetArea(island);
                }

                drawCirclesResult.Success = true;
                drawCirclesResult.SupportAreas = regularAreas;
                drawCirclesResult.TotalSupportArea = totalArea;
                drawCirclesResult.TotalInterfaceArea = interfaceArea;
                drawCirclesResult.ProcessingTime = DateTime.Now - startTime;
                drawCirclesResult.TotalLayers = sortedSupports.Count;
                progressCallback?.Invoke(100);

                ContourCacheByIndex.Clear();

                return drawCirclesResult;
            }
            catch (ArgumentOutOfRangeException argEx)
            {
                // These two specific handlers come before the general one so that out-of-range
                // errors get their own message prefix.
                drawCirclesResult.Success = false;
                drawCirclesResult.ErrorMessage = LocalizedStrings.GetString(28784) + argEx.Message;
            }
            catch (IndexOutOfRangeException indexEx)
            {
                drawCirclesResult.Success = false;
                drawCirclesResult.ErrorMessage = LocalizedStrings.GetString(28728) + indexEx.Message;
            }
            catch (Exception ex)
            {
                drawCirclesResult.Success = false;
                drawCirclesResult.ErrorMessage = LocalizedStrings.GetString(28681) + ex.Message;
            }
            finally
            {
                // Because this runs after the return above as well, ProcessingTime always reflects
                // the final moment, whether the run succeeded or failed.
                drawCirclesResult.ProcessingTime = DateTime.Now - startTime;
                ContourCacheByIndex.Clear();
            }
            // This is reached only after one of the catch blocks has filled in the failure.
            return drawCirclesResult;
        }
    }
}
