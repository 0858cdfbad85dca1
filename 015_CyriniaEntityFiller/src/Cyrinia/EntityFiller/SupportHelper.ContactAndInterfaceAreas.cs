/*
 * Builds the interface and support regions of a layered support structure from per-microlayer
 * polygon areas. GenerateUnitedContactArea folds one group of microlayers into a
 * SupportMacroLayerAreas record. A list of those (ids, island) pairs is the input of
 * GenerateInterfaceAreaAsync, which widens each macrolayer's top and bottom contact areas over
 * neighbouring list positions. Its result is the input of SplitSupportAreaAsync, which cuts every
 * microlayer's whole support area into the part outside and the part inside the expanded interface
 * region. ProcessMacrolayersSupportAreasAsync separately intersects interface areas within each
 * group, and each async method starts one task per item, polls every 50 ms and gathers results in
 * a ConcurrentBag.
 */
#region using

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using MSClipperLib;
using System.Threading;
using Cyrinia.SettingsDB.Models;
using Cyrinia.LayersStruct;
using Clipper2Lib;
using System.Diagnostics.CodeAnalysis;
using Cyrinia.Aura.Engine;

#endregion

namespace Cyrinia.EntityFiller;

public static partial class SupportHelper
{
    #region Macrolayers

    public static (List<SupportLayerData> microLayerGroup, SupportMacroLayerAreas island) GenerateUnitedContactArea(
        Dictionary<SupportLayerData, SupportMicroLayerAreas> microlayersData,
        List<SupportLayerData> microLayerGroup,
        List<List<SupportLayerData>> residualsToAdd,
        bool topInterfaceEnabled, bool bottomInterfaceEnabled)
    {
        SupportMacroLayerAreas island = new();
        // Only SupportFull and SupportPoints layers contribute, sorted by Index so that the last
        // entry is the layer with the highest Index and the first the lowest.
        var orderedSupportLayers = microLayerGroup
            .Where(s => s.SupportLayerType is SupportLayerType.SupportFull or SupportLayerType.SupportPoints)
            .OrderBy(s => s.Index).ToList();
        // With no qualifying layer the input group is returned next to a freshly constructed
        // island whose areas are never assigned here.
        if (!orderedSupportLayers.TrueAny())
        {
            return (microLayerGroup, island);
        }

        if (topInterfaceEnabled)
        {
            // The highest layer's top contact becomes MostTopContactArea, and the loop stops one
            // short so TopContactArea unites only the layers before it. For layers with Index 4, 5
            // and 6, MostTop comes from 6 and TopContactArea from 4 and 5.
            island.MostTopContactArea = microlayersData[orderedSupportLayers.Last()].TopContactArea;
            for (int i = 0; i < orderedSupportLayers.Count - 1; i++)
            {
                island.TopContactArea = island.TopContactArea.UnionPoly(microlayersData[orderedSupportLayers[i]].TopContactArea);
            }
            // Residual groups add their top contact areas to MostTopContactArea rather than
            // TopContactArea, and only when the top interface is enabled; every residual
            // microlayer must be a key of microlayersData or the indexer throws.
            if (residualsToAdd.TrueAny())
            {
                foreach (List<SupportLayerData> microL in residualsToAdd)
                {
                    foreach (var microLayer in microL)
                    {
                        island.MostTopContactArea = island.MostTopContactArea.UnionPoly(microlayersData[microLayer].TopContactArea);
                    }
                }
            }
        }

        if (bottomInterfaceEnabled)
        {
            // Mirror of the top case: the lowest layer supplies MostBottomContactArea and the loop
            // starts at 1, so BottomContactArea unites the layers after it; residuals take no part
            // on this side.
            island.MostBottomContactArea = microlayersData[orderedSupportLayers.First()].BottomContactArea;
            for (int i = 1; i < orderedSupportLayers.Count; i++)
            {
                island.BottomContactArea = island.BottomContactArea.UnionPoly(microlayersData[orderedSupportLayers[i]].BottomContactArea);
            }
        }

        return (microLayerGroup, island);
    }

    [ExcludeFromCodeCoverage]
    public static async Task<List<(List<SupportLayerData> islandsIndex, List<List<List<IntPoint>>> baseInterfaces,
            List<List<List<IntPoint>>> overhangInterfaces)>> GenerateInterfaceAreaAsync(
        List<(List<SupportLayerData> macrolayersIds, SupportMacroLayerAreas island)> macrolayersData, SessionSet sessionSet,
        CancellationToken token)
    {
        // Each list holds one thickness in layers per macrolayer position and is read below by the
        // loop counter, so it must have at least macrolayersData.Count entries; the value passed
        // is the profile's interface layer count times MicroLayerHeightUM.
        List<int> interfaceThicknessTop =
            InterfaceHelper.ConvertInterfaceThicknessToLayers
                (sessionSet.Profile.SupportTopInterfaceLayerCount * InterfaceHelper.MicroLayerHeightUM(sessionSet), InterfaceHelper.MicroLayerHeightUM(sessionSet), macrolayersData.Count);
        List<int> interfaceThicknessBottom =
            InterfaceHelper.ConvertInterfaceThicknessToLayers
                (sessionSet.Profile.SupportBottomInterfaceLayerCount * InterfaceHelper.MicroLayerHeightUM(sessionSet), InterfaceHelper.MicroLayerHeightUM(sessionSet), macrolayersData.Count);

        List<Task<(int index, List<List<List<IntPoint>>> baseInterface, List<List<List<IntPoint>>> overhangInterface)>> tasks = new();

        ConcurrentBag<(int index, List<List<List<IntPoint>>> baseInterface, List<List<List<IntPoint>>> overhangInterface)> response
            = new();
        for (int index = 0; index < macrolayersData.Count; index++)
        {
            // Copied into a body-scoped local because the lambda runs later on another thread, and
            // the shared for-variable would otherwise be seen with its final value.
            int macroLayerIndex = index;
            int interfaceTop = interfaceThicknessTop[index];
            int interfaceBottom = interfaceThicknessBottom[index];
            // Tasks are created cold and started explicitly; tasks[index] matches the loop index
            // because exactly one task is added per iteration and none are removed yet.
            tasks.Add(new Task<(int, List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)>(() =>
                    GenerateInterfaceArea(macroLayerIndex, macrolayersData, interfaceTop, interfaceBottom)));
            tasks[index].ConfigureAwait(false);
            tasks[index].Start();
        }

        // The sweep walks backwards so RemoveAt does not shift entries still to be visited, awaits
        // only completed tasks and blocks the calling thread for 50 ms between sweeps; a task's
        // exception surfaces at its await.
        while (tasks.Count != 0)
        {
            for (int index = tasks.Count - 1; index >= 0; index--)
            {
                if (!tasks[index].IsCompleted)
                {
                    continue;
                }

                (int supplierIndex, List<List<List<IntPoint>>> baseInterfaces, List<List<List<IntPoint>>> overhangInterfaces) =
                    await tasks[index];
                // The first area returned by GenerateInterfaceArea (the top interface) becomes
                // baseInterfaces and the second (the bottom interface) overhangInterfaces, each
                // passed through CleanPolygons.
                response.Add(new ValueTuple<int, List<List<List<IntPoint>>>, List<List<List<IntPoint>>>>(
                    supplierIndex,
                    baseInterfaces.CleanPolygons(), overhangInterfaces.CleanPolygons()));
                tasks.RemoveAt(index);
            }

            Thread.Sleep(50);
        }

        // Results arrive in completion order, so they are re-sorted by source index; the sort is
        // descending, so the output lists macrolayers in reverse of macrolayersData's order, each
        // paired with its own id list.
        return response.OrderByDescending(o => o.index)
            .Select(o => (macrolayersData[o.index].macrolayersIds, o.baseInterface, o.overhangInterface)).ToList();
    }

    /// <summary>
    /// Reads only list positions and writes nothing shared, so concurrent calls over the same input
    /// do not interfere. The top side unites TopContactArea of positions index through index +
    /// interfaceTop, clipped at the list end, plus MostTopContactArea of all but the farthest
    /// position. For index 3 and interfaceTop 2 that is TopContactArea of 3, 4 and 5 and
    /// MostTopContactArea of 3 and 4; with interfaceTop 0 only TopContactArea of position 3 is
    /// used.
    /// </summary>
    public static (int index, List<List<List<IntPoint>>> top, List<List<List<IntPoint>>> bottom) GenerateInterfaceArea(
        int index, List<(List<SupportLayerData> macrolayersIds, SupportMacroLayerAreas island)> macrolayersData,
        int interfaceTop, int interfaceBottom)
    {
        List<List<List<IntPoint>>> interfaceArea = new();

        for (int i = index; i <= index + interfaceTop; i++)
        {
            if (i >= macrolayersData.Count)
            {
                break;
            }
            interfaceArea = interfaceArea.UnionPoly(macrolayersData[i].island.TopContactArea);

            if (i < index + interfaceTop)
            {
                interfaceArea = interfaceArea.UnionPoly(macrolayersData[i].island.MostTopContactArea);
            }
        }

        List<List<List<IntPoint>>> bottomInterfaceArea = new();
        // The bottom side walks downward to index - interfaceBottom, stopping at 0, and skips
        // MostBottomContactArea at the farthest position. For index 1 and interfaceBottom 2 only
        // positions 1 and 0 are visited, and both add MostBottomContactArea because both lie above
        // 1 - 2 = -1.
        for (int i = index; i >= index - interfaceBottom && i >= 0; i--)
        {
            bottomInterfaceArea = bottomInterfaceArea.UnionPoly(macrolayersData[i].island.BottomContactArea);

            if (i > index - interfaceBottom)
            {
                bottomInterfaceArea = bottomInterfaceArea.UnionPoly(macrolayersData[i].island.MostBottomContactArea);
            }
        }

        // The areas are returned uncleaned; GenerateInterfaceAreaAsync applies CleanPolygons to
        // both.
        return (index, interfaceArea, bottomInterfaceArea);
    }

    [ExcludeFromCodeCoverage]
    public static async Task<Dictionary<SupportLayerData, (List<List<List<IntPoint>>> baseInterfaces,
            List<List<List<IntPoint>>> overhangInterfaces)>> SplitSupportAreaAsync(
        List<(List<SupportLayerData> islandsIndex, List<List<List<IntPoint>>> baseInterfaces, List<List<List<IntPoint>>>
            overhangInterfaces)> macrolayersData,
        Dictionary<SupportLayerData, SupportMicroLayerAreas> microlayersData, SessionSet sessionSet,
        CancellationToken token)
    {
        // Both lists come from the same call with a layer height of 1, so they hold the same
        // values; each entry is later used directly as the OffsetSquare distance for microlayers
        // of that macrolayer position.
        List<int> interfaceExtensionTop =
            InterfaceHelper.ConvertInterfaceThicknessToLayers
                (sessionSet.Profile.SupportExpansion.ToUM(), 1, macrolayersData.Count);
        List<int> interfaceExtensionBottom =
            InterfaceHelper.ConvertInterfaceThicknessToLayers
                (sessionSet.Profile.SupportExpansion.ToUM(), 1, macrolayersData.Count);

        List<Task<(SupportLayerData microlayer, List<List<List<IntPoint>>> polygon, List<List<List<IntPoint>>> support)>> tasks =
            new();

        ConcurrentBag<(SupportLayerData microlayer, List<List<List<IntPoint>>> polygon, List<List<List<IntPoint>>> support)>
            response = new();

        for (int macroLayer = 0; macroLayer < macrolayersData.Count; macroLayer++)
        {
            for (int microLayer = 0; microLayer < macrolayersData[macroLayer].islandsIndex.Count; microLayer++)
            {
                // Only macroLayerIndex needs copying for the lambda because the for-variable is
                // shared across iterations, while microlayer, microLayerAreas and
                // interfaceExtension are already per-iteration locals; microlayersData[microlayer]
                // throws if the microlayer has no entry.
                int macroLayerIndex = macroLayer;
                SupportLayerData microlayer = macrolayersData[macroLayer].islandsIndex[microLayer];
                SupportMicroLayerAreas microLayerAreas = microlayersData[microlayer];
                int interfaceExtension =
                    microlayer.SupportLayerType == SupportLayerType.SupportPoints
                        ? interfaceExtensionTop[macroLayer]
                        : interfaceExtensionBottom[macroLayer];
                // One task per microlayer, so tasks[^1] is the task just added; the macrolayer's
                // baseInterfaces are passed as the top set and its overhangInterfaces as the
                // bottom set.
                tasks.Add(new Task<(SupportLayerData, List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)>(() =>
                        SplitSupportArea(microlayer, microLayerAreas, macrolayersData[macroLayerIndex].baseInterfaces,
                            macrolayersData[macroLayerIndex].overhangInterfaces, interfaceExtension)));
                tasks[^1].ConfigureAwait(false);
                tasks[^1].Start();
            }
        }

        // Same backwards polling sweep as in GenerateInterfaceAreaAsync, with a 50 ms blocking
        // sleep between passes.
        while (tasks.Count != 0)
        {
            for (int index = tasks.Count - 1; index >= 0; index--)
            {
                if (tasks[index].IsCompleted)
                {
                    response.Add(await tasks[index]);
                    tasks.RemoveAt(index);
                }
            }

            Thread.Sleep(50);
        }

        // ToDictionary throws if the same SupportLayerData appears in more than one macrolayer. In
        // each value the first area is the support outside the interface region and the second the
        // support inside it, despite the element names on the declared return type.
        return response.ToDictionary(o => o.microlayer, o =>
            new ValueTuple<List<List<List<IntPoint>>>, List<List<List<IntPoint>>>>
                (o.polygon, o.support));
    }

    /// <summary>
    /// Unites both interface sets into one candidate region and grows it by a square offset when
    /// the distance is non-zero. WholeSupportArea is then split into its intersection with that
    /// region, returned last, and its difference from it, returned second; with distance 0 the
    /// united interfaces are used as they are.
    /// </summary>
    public static (SupportLayerData microlayer, List<List<List<IntPoint>>> polygon, List<List<List<IntPoint>>> support)
        SplitSupportArea(
            SupportLayerData microlayer, SupportMicroLayerAreas microLayerAreas,
            List<List<List<IntPoint>>> topInterfaces, List<List<List<IntPoint>>> bottomInterfaces, int interfaceExtensionDistance)
    {
        var pretendArea = topInterfaces.UnionPoly(bottomInterfaces, true);

        if (interfaceExtensionDistance != 0)
        {
            pretendArea = pretendArea.OffsetSquare(interfaceExtensionDistance);
        }

        var suppArea = microLayerAreas.WholeSupportArea.Intersect(pretendArea);
        var polyArea = microLayerAreas.WholeSupportArea.Difference(pretendArea);


        polyArea = polyArea.CleanPolygons();
        suppArea = suppArea.CleanPolygons();
        return (microlayer, polyArea, suppArea);
    }
    #endregion
    #region Microlayers

    [ExcludeFromCodeCoverage]
    private static Dictionary<SupportLayerData, SupportMicroLayerAreas> ToMicroLayerDictionary(
        List<(SupportLayerData, SupportMicroLayerAreas)> data)
    {
        // Dictionary.Add throws on a duplicate microlayer, so each must appear only once in data.
        Dictionary<SupportLayerData, SupportMicroLayerAreas> dic = new();
        foreach ((SupportLayerData microLayer, SupportMicroLayerAreas microLayerArea) in data)
        {
            dic.Add(microLayer, microLayerArea);
        }

        return dic;
    }

    /// <summary>
    /// Runs GenerateThickSupportArea for every group in parallel and keys the result by the group
    /// list itself. List&lt;T&gt; compares by reference, so lookups need the same list instances
    /// passed in microLayerGroups, and one instance listed twice makes ToDictionary throw.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static async Task<Dictionary<List<SupportLayerData>, (List<List<List<IntPoint>>> WholeSupportArea,
            Dictionary<SupportLayerData, (List<List<List<IntPoint>>> baseInterfaces, List<List<List<IntPoint>>> overhangInterfaces)>
            supportIslands)>>
        ProcessMacrolayersSupportAreasAsync(
            Dictionary<SupportLayerData, (List<List<List<IntPoint>>> TopInterfaceArea, List<List<List<IntPoint>>>
                BottomInterfaceArea)>
                microlayersSupportArea, List<List<SupportLayerData>> microLayerGroups, CancellationToken token)
    {
        List<Task<(List<SupportLayerData> island,
            List<List<List<IntPoint>>> wholeIslandArea,
            Dictionary<SupportLayerData, (List<List<List<IntPoint>>> baseInterfaces, List<List<List<IntPoint>>>
                overhangInterfaces)> supportAreas)>> tasks = new();

        ConcurrentBag<(List<SupportLayerData> island, List<List<List<IntPoint>>> wholeIslandArea,
            Dictionary<SupportLayerData, (List<List<List<IntPoint>>> baseInterfaces, List<List<List<IntPoint>>> overhangInterfaces)>
            supportAreas)>
            response = new();


        for (int index = 0; index < microLayerGroups.Count; index++)
        {
            // Body-scoped copy so that each task's lambda captures its own group rather than the
            // shared loop index.
            List<SupportLayerData> microLayerGroup = microLayerGroups[index];
            tasks.Add(new Task<ValueTuple<List<SupportLayerData>, List<List<List<IntPoint>>>, Dictionary<SupportLayerData,
                    (List<List<List<IntPoint>>> baseInterfaces, List<List<List<IntPoint>>> overhangInterfaces)>>>(() =>
                GenerateThickSupportArea(microlayersSupportArea, microLayerGroup)));
            tasks[index].ConfigureAwait(false);
            tasks[index].Start();
        }

        while (tasks.Count != 0)
        {
            for (int index = tasks.Count - 1; index >= 0; index--)
            {
                if (!tasks[index].IsCompleted)
                {
                    continue;
                }

                response.Add(await tasks[index]);
                tasks.RemoveAt(index);
            }

            Thread.Sleep(50);
        }

        // Each result is regrouped into a (wholeIslandArea, supportAreas) value keyed by its
        // group; no ordering is applied, so the entries do not follow microLayerGroups' order.
        return response
            .Select(o =>
                new ValueTuple<List<SupportLayerData>,
                    (List<List<List<IntPoint>>> interfaceArea, Dictionary<SupportLayerData, (List<List<List<IntPoint>>>
                        baseInterfaces, List<List<List<IntPoint>>> overhangInterfaces)>
                        supportAreas)>(o.island, (o.wholeIslandArea, o.supportAreas))).ToDictionary(o => o.Item1, o => o.Item2);
    }

    /// <summary>
    /// Narrows the group's area to the intersection of TopInterfaceArea over its SupportFull and
    /// SupportPoints layers, in group order with no sort by Index. An empty filter yields an empty
    /// area and map.
    /// </summary>
    public static (List<SupportLayerData> island,
        List<List<List<IntPoint>>> wholeIslandArea,
        Dictionary<SupportLayerData, (List<List<List<IntPoint>>> baseInterfaces, List<List<List<IntPoint>>> overhangInterfaces)>
        supportArea)
        GenerateThickSupportArea(
            Dictionary<SupportLayerData, (List<List<List<IntPoint>>> TopInterfaceArea,
                List<List<List<IntPoint>>> BottomInterfaceArea)> microlayersSupportArea, List<SupportLayerData> microLayerGroup)
    {
        List<List<List<IntPoint>>> layerThickSupportArea = new();
        Dictionary<SupportLayerData, (List<List<List<IntPoint>>> baseInterfaces, List<List<List<IntPoint>>> overhangInterfaces)>
            supportAreas = new();
        List<SupportLayerData> supportAreaLayers = microLayerGroup
            .Where(microLayer => microLayer.SupportLayerType is SupportLayerType.SupportFull or SupportLayerType.SupportPoints).ToList();

        if (!supportAreaLayers.TrueAny())
        {
            return (microLayerGroup, layerThickSupportArea, supportAreas);
        }

        // If the first layer has no entry, the seed stays the empty list created above and that
        // layer is left out of supportAreas.
        if (microlayersSupportArea.ContainsKey(supportAreaLayers[0]))
        {
            layerThickSupportArea = microlayersSupportArea[supportAreaLayers[0]].Item1;
            if (!supportAreas.ContainsKey(supportAreaLayers[0]))
            {
                supportAreas.Add(supportAreaLayers[0], microlayersSupportArea[supportAreaLayers[0]]);
            }
        }

        for (int macroLayersIndex = 1; macroLayersIndex < supportAreaLayers.Count; macroLayersIndex++)
        {
            if (!microlayersSupportArea.ContainsKey(supportAreaLayers[macroLayersIndex]))
            {
                continue;
            }

            List<List<List<IntPoint>>> interfaceArea;
            List<List<List<IntPoint>>> overhangInterfaceArea;

            interfaceArea = microlayersSupportArea[supportAreaLayers[macroLayersIndex]].TopInterfaceArea;
            overhangInterfaceArea = microlayersSupportArea[supportAreaLayers[macroLayersIndex]].BottomInterfaceArea;

            // Reads as "top area non-empty or bottom area non-empty". For layers A, B and C where
            // B has both areas empty, the result is top(A) ∩ top(C) and supportAreas holds only A
            // and C; a layer with only a bottom area still intersects with its TopInterfaceArea.
            if ((interfaceArea == null || interfaceArea.Count <= 0) == false ||
                (overhangInterfaceArea == null || overhangInterfaceArea.Count <= 0) == false)
            {
                layerThickSupportArea = layerThickSupportArea.Intersect(interfaceArea);
                if (!supportAreas.ContainsKey(supportAreaLayers[macroLayersIndex]))
                {
                    supportAreas.Add(supportAreaLayers[macroLayersIndex], microlayersSupportArea[supportAreaLayers[macroLayersIndex]]);
                }
            }
        }

        return (microLayerGroup, layerThickSupportArea, supportAreas);
    }
    #endregion
}
