/*
 * Turns support layer data into printed support areas by sending each zone or layer to its own
 * thread-pool task and gathering the results once all have finished. ProcessSupportPatternAsync
 * gives every macro zone to ProcessZone, along with the top and bottom interface layer counts from
 * the session profile, and pairs each result with that zone's touchless layers.
 * MicroDilateSupportZonesAsync runs MicroDilateSupportZone on each layer and returns the results
 * ordered by loop count.
 */
using Cyrinia.Aura.Engine.Util;
using Cyrinia.SettingsDB.Models;
using MSClipperLib;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using Unity;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        /// <summary>
        /// Returns one entry per macro zone, in input order, or an empty list when TrueAny finds no
        /// zones.
        /// </summary>
        public static async Task<List<(List<SupportLayerData> TouchlessSupportLayers, List<List<List<IntPoint>>> ZoneAreasPrintedCombined, List<List<List<IntPoint>>> ZoneInfillPrintedCombined)>> ProcessSupportPatternAsync(
            List<(List<SupportLayerData> TouchlessSupportLayers, SupportMacroLayerAreas supportMacroLayerAreas)> macroLayerAreas,
                        SessionSet session,
            CancellationToken cancellationToken)
        {
            var results = new List<(List<SupportLayerData> TouchlessSupportLayers, List<List<List<IntPoint>>> ZoneAreasPrintedCombined, List<List<List<IntPoint>>> ZoneInfillPrintedCombined)>();

            if (macroLayerAreas.TrueAny())
            {
                // Comparing with true makes a false or null setting count as zero interface
                // layers.
                var topInterfaceLayerCount = session.Profile.GenerateSupportTopInterface == true ? session.Profile.SupportTopInterfaceLayerCount : 0;
                var bottomInterfaceLayerCount = session.Profile.GenerateSupportBottomInterface == true ? session.Profile.SupportBottomInterfaceLayerCount : 0;
                var zoneTasks = new List<Task<(int Zone, List<List<List<IntPoint>>> ZoneAreasPrintedCombined, List<List<List<IntPoint>>> ZoneInfillPrintedCombined)>>();

                for (int i = 0; i < macroLayerAreas.Count; i++)
                {
                    // The for-loop variable is shared by every lambda, so without this copy the
                    // tasks could read the final value of i and index past the end of the list.
                    var index = i;
                    zoneTasks.Add(Task.Run(() =>
                    {
                        return ProcessZone(index, macroLayerAreas, topInterfaceLayerCount, bottomInterfaceLayerCount);
                    }, cancellationToken));
                }

                // If the token is cancelled before a task starts, that task is cancelled and this
                // await throws instead of returning partial results.
                var zoneResults = await Task.WhenAll(zoneTasks);

                foreach (var (Zone, ZoneAreasPrintedCombined, ZoneInfillPrintedCombined) in zoneResults)
                {
                    // Each result carries its own zone index, so zone 2's areas are paired with
                    // macroLayerAreas[2].TouchlessSupportLayers.
                    results.Add((macroLayerAreas[Zone].TouchlessSupportLayers, ZoneAreasPrintedCombined, ZoneInfillPrintedCombined));
                }
            }

            return results;
        }

        public static async Task<List<(SupportLayerData ContactLayer, SupportMicroLayerAreas SupportApplyDownLayersDict)>> MicroDilateSupportZonesAsync(
            List<SupportLayerData> layers,
                        SessionSet session,
            CancellationToken cancellationToken)
        {
            // An empty input returns an empty list without starting any tasks.
            if (layers.TrueAny() == false)
            {
                return new List<(SupportLayerData ContactLayer, SupportMicroLayerAreas SupportApplyDownLayersDict)>();
            }

            var xyDistanceUM = session.Profile.SupportXYDistance.ToUM();
            var selfSupportDistanceUM = session.Profile.SelfSupportDistanceUM;

            var tasks = new List<Task<(SupportLayerData ContactLayer, SupportMicroLayerAreas SupportApplyDownLayersDict)>>();
            for (var i = 0; i < layers.Count; i++)
            {
                var index = i;
                tasks.Add(Task.Run(() => MicroDilateSupportZone(layers[index]), cancellationToken));
            }

            var results = await Task.WhenAll(tasks);
            // OrderBy is stable, so loop counts of 3, 1 and 1 come out as 1, 1, 3, and the two 1s
            // keep their input order.
            return results.OrderBy(result => result.SupportApplyDownLayersDict.LoopCount).ToList();
        }
    }
}
