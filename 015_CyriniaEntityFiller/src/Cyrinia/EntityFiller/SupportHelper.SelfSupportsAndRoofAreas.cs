/*
 * Derives per-layer support contact and roof areas from polygon sets held in a list of layer
 * tuples, whose second item carries the mutable area fields. SelfOnTopSupports and
 * SelfInBetweenSupports compute contact areas in parallel tasks that only read the list, then
 * write the results back once every task has finished. UpdateWholeSupport rebuilds each whole
 * support area by accumulating top contact areas from the highest index down. CollectRoofAreas
 * reads those areas in two passes: a parallel classification, then a sequential interface merge.
 * All polygon work goes through PolygonHelper on Clipper integer points.
 */
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.SettingsDB.Models;
using MSClipperLib;

namespace Cyrinia.EntityFiller;

public static partial class SupportHelper
{
    /// <summary>
    /// Sets BottomContactArea of layer i to the part of its AllContactArea lying farther than
    /// SelfSupportDistanceUM from the whole support area of layer i + c, where c is the bottom air
    /// gap layer count (0 without air gaps). Layer 0 is never processed, and layers with no
    /// non-empty result keep their previous value.
    /// </summary>
    private static async Task SelfOnTopSupports(List<(SupportLayerData, SupportMicroLayerAreas)> layerData, SessionSet ss, CancellationToken token)
    {
        if (!layerData.TrueAny())
            return;

        var selfSupportDist = ss.Profile.SelfSupportDistanceUM;

        var batches = new List<Task<(int, List<List<List<IntPoint>>>)>>();
        var c = ss.Profile.SupportDoAirgaps ? ss.Profile.SupportAirGapBottom : 0;
        // Stopping at Count - c keeps i + c inside the list; e.g. with 10 layers and c = 2 the
        // loop covers layers 1 to 7 and reads whole areas from layers 3 to 9.
        for (var i = 1; i < layerData.Count - c; ++i)
        {
            // A for loop variable is shared by all iterations, so each task captures its own copy;
            // without it a task could run with a later index.
            var layerId = i;
            var upperLayerId = layerId + c;

            batches.Add(Task.Run(() =>
            {
                var curLayerIdx = layerId;
                var curLayerContact = layerData[curLayerIdx].Item2.AllContactArea;
                var prevLayer = layerData[upperLayerId].Item2.WholeSupportArea;

                // Widening the other layer's area by the self-support distance before subtracting
                // removes any contact within that distance of it.
                var targetArea = PolygonHelper.Difference(curLayerContact,
                    PolygonHelper.Offset(prevLayer, selfSupportDist)
                );

                if (targetArea is { Count: > 0 })
                {
                    return (curLayerIdx, targetArea);
                }
                // The default is (0, null); the write-back loop filters on the null list, so the 0
                // index is never used.
                return default;
            }, token));
        }

        // Results arrive in task order, and applying them only after all tasks finish keeps the
        // tasks from seeing each other's writes; if any task faulted or was canceled, the await
        // throws and nothing is written.
        var results = await Task.WhenAll(batches);
        foreach (var (index, coloredContacts) in results)
            if (coloredContacts != null)
                layerData[index].Item2.BottomContactArea = coloredContacts;
    }


    /// <summary>
    /// Builds TopContactArea in two groups: layers 0 to c, where c is the top air gap layer count,
    /// whose results are all merged into layer 0; and layers c + 1 to Count - 2, whose results
    /// replace their own TopContactArea.
    /// </summary>
    private static async Task SelfInBetweenSupports(List<(SupportLayerData, SupportMicroLayerAreas)> layerData, SessionSet ss, CancellationToken token)
    {
        if (!layerData.TrueAny())
            return;

        var selfSupportDist = ss.Profile.SelfSupportDistanceUM;
        var expansion = ss.Profile.SupportExpansion.ToUM();

        var batches = new List<Task<(int, List<List<List<IntPoint>>>)>>();

        var c = ss.Profile.SupportDoAirgaps ? ss.Profile.SupportAirGapTop : 0;
        // The three bounds keep i and i + c inside the list and stop before the last layer; e.g.
        // with c = 2 and 10 layers this runs i = 0, 1, 2 and reads whole areas from layers 2, 3
        // and 4.
        for (var i = 0; i <= c && i < layerData.Count - 1 && i + c < layerData.Count; i ++)
        {            
            var qi = i;

            batches.Add(Task.Run(() =>
            {
                var curLayerIdx1 = qi;
                var curLayerContact = layerData[curLayerIdx1 + c].Item2.WholeSupportArea; //normally there shouldn't be any overhang areas

                // For i above 0, takes the contact area of layer i - 1 that is not also contact
                // area on layer i; layer 0 has no predecessor, so the value is null.
                var prevLayerContactMinusItself = curLayerIdx1 >= 1
                    ? PolygonHelper.Difference(layerData[curLayerIdx1 - 1].Item2.AllContactArea, layerData[curLayerIdx1].Item2.AllContactArea) //could be an issue
                    : null;

                var prevLayerSupport = layerData[curLayerIdx1].Item2.WholeSupportArea;
                // Takes the union when both are non-empty, otherwise whichever one is non-empty,
                // and null when neither has polygons.
                var prevLayerWholeArea = (prevLayerSupport, prevLayerContactMinusItself) switch
                {
                    (not null and not { Count: 0 }, not null and not { Count: 0 }) => PolygonHelper.UnionPoly(prevLayerSupport, prevLayerContactMinusItself),
                    ({ Count: > 0 }, _) => prevLayerSupport,
                    (_, { Count: > 0 }) => prevLayerContactMinusItself,
                    _ => null
                };


                //tested all combinations for the best settings:
                if (prevLayerWholeArea != null || curLayerContact != null)
                {
                    var coloredContacts = new List<List<List<IntPoint>>>();
                    // The case depends on which inputs have polygons. With both, the result is the
                    // layer-(i + c) area minus the widened combined area. With only the combined
                    // area, it is that area minus the widened layer-(i + c) area. With only the
                    // layer-(i + c) area, it is that area unchanged. Otherwise it is null.
                    var targetArea = (prevLayerWholeArea, curLayerContact) switch
                    {
                        ({ Count: > 0 }, { Count: > 0 }) =>
                            PolygonHelper.Difference(curLayerContact, //do shrink after subtraction (prevent expanding unwanted areas)
                                PolygonHelper.Offset(prevLayerWholeArea, selfSupportDist)
                            ),
                        ({ Count: > 0 }, _) =>
                            PolygonHelper.Difference(prevLayerWholeArea, //do shrink after subtraction (prevent expanding unwanted areas)
                                PolygonHelper.Offset(curLayerContact, selfSupportDist)
                            ),
                        (_, { Count: > 0 }) =>
                            curLayerContact,
                        _ => null
                    };

                    // Only a non-empty target is returned, copied into a new outer list; every
                    // other case becomes the (0, null) default.
                    if (targetArea is { Count: > 0 })
                    {
                        coloredContacts.AddRange(targetArea);
                        return (curLayerIdx1, coloredContacts);
                    }
                }
                return default;
            }, token));
        }

        var batches2 = new List<Task<(int, List<List<List<IntPoint>>>)>>();

        // The second group runs the same selection for each layer t from c + 1 up to the
        // second-to-last, and tags each result with t.
        for (var t = c + 1; t < layerData.Count - 1; t++)
        {            
            var qi = t;
            var contactIdx = qi - c;

            batches2.Add(Task.Run(() =>
            {
                var curLayerIdx1 = qi;
                var curLayerIdx = contactIdx;
                // contactIdx is t - c, so adding c back reads layer t's own whole support area.
                var curLayerContact = layerData[curLayerIdx + c].Item2.WholeSupportArea; //normally there shouldn't be any overhang areas

                var prevLayerContactMinusItself = curLayerIdx1 >= 1
                    ? PolygonHelper.Difference(layerData[curLayerIdx1 - 1].Item2.AllContactArea, layerData[curLayerIdx1].Item2.AllContactArea) //could be an issue
                    : null;

                var prevLayerSupport = layerData[curLayerIdx1].Item2.WholeSupportArea;
                var prevLayerWholeArea = (prevLayerSupport, prevLayerContactMinusItself) switch
                {
                    (not null and not { Count: 0 }, not null and not { Count: 0 }) => PolygonHelper.UnionPoly(prevLayerSupport, prevLayerContactMinusItself),
                    ({ Count: > 0 }, _) => prevLayerSupport,
                    (_, { Count: > 0 }) => prevLayerContactMinusItself,
                    _ => null
                };


                //tested all combinations for the best settings:
                if (prevLayerWholeArea != null || curLayerContact != null)
                {
                    var coloredContacts = new List<List<List<IntPoint>>>();
                    var targetArea = (prevLayerWholeArea, curLayerContact) switch
                    {
                        ({ Count: > 0 }, { Count: > 0 }) =>
                            PolygonHelper.Difference(curLayerContact, //do shrink after subtraction (prevent expanding unwanted areas)
                                PolygonHelper.Offset(prevLayerWholeArea, selfSupportDist)
                            ),
                        ({ Count: > 0 }, _) =>
                            PolygonHelper.Difference(prevLayerWholeArea, //do shrink after subtraction (prevent expanding unwanted areas)
                                PolygonHelper.Offset(curLayerContact, selfSupportDist)
                            ),
                        (_, { Count: > 0 }) =>
                            curLayerContact,
                        _ => null
                    };

                    if (targetArea is { Count: > 0 })
                    {
                        coloredContacts.AddRange(targetArea);
                        return (curLayerIdx1, coloredContacts);
                    }
                }
                return default;
            }, token));
        }

        // Every first-group result is unioned into layer 0's TopContactArea, whatever index it
        // carries, including the (0, null) defaults.
        var results = await Task.WhenAll(batches);
        foreach (var (_, coloredContacts) in results)
            layerData[0].Item2.TopContactArea = PolygonHelper.UnionPoly(layerData[0].Item2.TopContactArea, coloredContacts);

        // Second-group results replace TopContactArea on their own layer; null results leave that
        // layer unchanged.
        results = await Task.WhenAll(batches2);
        foreach (var (index, coloredContacts) in results)
            if (coloredContacts != null)
                layerData[index].Item2.TopContactArea = coloredContacts;
    }

    /// <summary>
    /// Walks from the last layer down to layer 0, so each layer unions its own top contact area
    /// with the already rebuilt area at the next index, then removes its flattened BorderInset0.
    /// Example: with 8 layers and contact only on layer 5, layers 7 and 6 get nothing from it,
    /// layer 5 takes its contact, and layers 4 to 0 inherit it minus each layer's BorderInset0.
    /// </summary>
    private static async Task UpdateWholeSupport(List<(SupportLayerData, SupportMicroLayerAreas)> layerData, int expansion)
    {
        for (var i = layerData.Count - 1; i >= 0; --i)
        {
            // The last layer has no next layer to inherit from.
            var upperWholeArea = (i == layerData.Count - 1) ? null : layerData[i + 1].Item2.WholeSupportArea;
            layerData[i].Item2.WholeSupportArea = PolygonHelper.UnionPoly(layerData[i].Item2.TopContactArea,
                upperWholeArea,
                true
            );

            layerData[i].Item2.WholeSupportArea = PolygonHelper.Difference(layerData[i].Item2.WholeSupportArea,
                PolygonHelper.Flatten(layerData[i].Item1.BorderInset0)
            );

            // Offsetting outward and then back inward by the same square expansion closes gaps and
            // notches narrower than about twice the expansion, while larger outlines keep their
            // size.
            layerData[i].Item2.WholeSupportArea = layerData[i].Item2.WholeSupportArea == null
                ? null
                : PolygonHelper.OffsetSquare(
                    PolygonHelper.OffsetSquare(layerData[i].Item2.WholeSupportArea, expansion), -expansion);
        }
    }

    /// <summary>
    /// Runs BuildContactPoints on the thread pool; if the token is already canceled, the task is
    /// canceled before it starts.
    /// </summary>
    private static async Task<ContactPointsResult> CollectContactPoints(SessionSet ss, List<SupportLayerData> layers,
        CancellationToken token, List<OverhangRegion> overhangRegions)
    {
        return await Task.Run(() => BuildContactPoints(ss, layers, token, overhangRegions), token);
    }

    /// <summary>
    /// Returns one entry per layer, from the last index down to 0. Each entry pairs the layer's
    /// SupportLayerData list with the roof area after both passes and the area set in the first
    /// pass.
    /// </summary>
    public static async Task<List<(List<SupportLayerData>, List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)>>
        CollectRoofAreas(List<(List<SupportLayerData>, SupportMacroLayerAreas)> layerData,
            SessionSet ss, CancellationToken token)
    {
        var result = new List<(List<SupportLayerData>, List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)>();
        var batches = new List<Task<(int, List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)>>();

        for (var i2 = layerData.Count - 1; i2 >= 0; --i2)
        {
            var i = i2;
            var totalRoofLayersOrInterfaces = ss.Profile.GenerateSupportTopInterface
                ? ss.Profile.SupportTopInterfaceLayerCount
                : ss.Profile.SupportTopInterfaceLayerCount;

            var currentLayer = layerData[i];
            if (currentLayer.Item2.WholeSupportArea is { Count: > 0 })
            {
                // Tasks are created only for layers whose whole support area has polygons; the
                // other layers get no first-pass result.
                batches.Add(Task.Run(() =>
                {
                    List<List<List<IntPoint>>>? middle = null;
                    List<List<List<IntPoint>>>? withLines = null;
                    if (ss.Profile.SupportDoAirgaps)
                        if (totalRoofLayersOrInterfaces > 0)
                        {
                            // Scan states: -1 means nothing examined; 1 means every examined
                            // cropped area was non-empty; 0 means an empty one was seen with none
                            // non-empty after it; 2 means a non-empty area followed an empty one.
                            var allUpperRoofWholeAreasNormalCase = -1;
                            // Limits the scan to layers that exist above index i; the last layer
                            // gets 0 here and keeps state -1.
                            var totalCopyLayersAtMax = Math.Min(layerData.Count - (i + 1), totalRoofLayersOrInterfaces);
                            for (var x = 1; x <= totalCopyLayersAtMax; ++x)
                            {
                                if (!layerData[i + x].Item2.WholeSupportArea.TrueAny())
                                    break; //there is no point in scanning more layers der unterer

                                allUpperRoofWholeAreasNormalCase = -1;
                                for (var t = 1; t <= totalCopyLayersAtMax; ++t)
                                {
                                    var area = layerData[i + t].Item2.WholeSupportArea;
                                    if(area == null)
                                        continue;
                                    // Crops layer i + t to the union of layer i's top contact area
                                    // and the whole area of layer i + t - 1, so the test asks
                                    // whether layer i + t overlaps either of them.
                                    var croppedArea = PolygonHelper.Intersect(area,
                                        PolygonHelper.UnionPoly(layerData[i].Item2.TopContactArea,
                                            layerData[i + t - 1].Item2.WholeSupportArea, true) //those should be orientation preserving (OK) ?? can contain holes? never happened.
                                    );

                                    // Example: cropped results that are non-empty, then empty,
                                    // then non-empty move the state from -1 to 1, then to 0, then
                                    // to 2.
                                    if (allUpperRoofWholeAreasNormalCase == -1)
                                        allUpperRoofWholeAreasNormalCase = croppedArea.TrueAny() ? 1 : 0;
                                    else if (allUpperRoofWholeAreasNormalCase == 1 && !croppedArea.TrueAny())
                                        allUpperRoofWholeAreasNormalCase = 0;
                                    else if (allUpperRoofWholeAreasNormalCase == 0 && croppedArea.TrueAny())
                                        allUpperRoofWholeAreasNormalCase = 2;
                                }

                                if (allUpperRoofWholeAreasNormalCase == 0)
                                    break;
                            }

                            // States -1, 0 and 1 all reuse layer i's top contact area for both
                            // outputs. Only state 2, air gaps turned off, or an interface count of
                            // 0 leaves them null.
                            if (allUpperRoofWholeAreasNormalCase <= 1)
                            {
                                middle = layerData[i].Item2.TopContactArea; //already a roof layer, no need to compute it again
                                withLines = layerData[i].Item2.TopContactArea;
                            }
                        }

                    return (i, middle, withLines);
                }, token));
            }
        }

        var middleAreas = (await Task.WhenAll(batches)).ToList();
        
        batches = new List<Task<(int, List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)>>();
        for (var i2 = layerData.Count - 1; i2 >= 0; --i2)
        {
            var i = i2;
            // A layer with no first-pass entry gets the default tuple here, so both middle and
            // ilpmm are null.
            var middle = middleAreas.FirstOrDefault(x => x.Item1 == i).Item2;
            var ilpmm = middleAreas.FirstOrDefault(x => x.Item1 == i).Item3;
            // Only layers left null by the first pass are filled here, and only when top
            // interfaces are enabled with a positive count.
            if (ss.Profile.GenerateSupportTopInterface && ss.Profile.SupportTopInterfaceLayerCount > 0)
                if (middle == null)
                {
                    // Scans at most SupportTopInterfaceLayerCount layers above i and stops at the
                    // first one whose whole support area is empty.
                    var totalCopyLayersAtMax = Math.Min(layerData.Count - (i + 1), ss.Profile.SupportTopInterfaceLayerCount);
                    for (var x = 1; x <= totalCopyLayersAtMax; ++x)
                    {
                        var y = i + x;
                        
                        if (!layerData[y].Item2.WholeSupportArea.TrueAny())
                            break; //there is no point in scanning more layers
                        
                        {
                            //simple layer check
                            var exactlyMatchingLayer = layerData[y].Item2.WholeSupportArea;
                            // Adds the part of layer i's top contact area that overlaps layer y's
                            // whole area. E.g. with a count of 2 and layers i + 1 and i + 2 both
                            // non-empty, middle becomes the union of both intersections.
                            middle = PolygonHelper.UnionPoly(middle, PolygonHelper.Intersect(layerData[i].Item2.TopContactArea, exactlyMatchingLayer));
                        }
                    }
                }

            // ilpmm still holds the first-pass value, not the second-pass union.
            result.Add((layerData[i].Item1, middle, ilpmm));
        }
        return result;
    }
}
