/*
 * Turns an overhang detection result into per-layer diagnostics. GroupRegionsByLayer collects the
 * normal, sharp-tail and cantilever contours of each layer into a map keyed by that layer's
 * support data. WriteReport builds a plain-text summary of the result and writes it into a debug
 * folder. The two methods share no state and read only their arguments, so they can be called in
 * either order. Both catch every exception: grouping returns whatever it had built so far, and the
 * report file is left unwritten.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MSClipperLib;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportDiagnostics
    {
        /// <summary>
        /// Collects the contours of normal, sharp-tail and cantilever overhang regions per layer.
        /// </summary>
        private static Dictionary<SupportLayerData, (List<List<List<IntPoint>>>, List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)> GroupRegionsByLayer(SupportHelper.OverhangDetectionResult overhangResult, List<SupportLayerData> dummySupportData)
        {
            // The tuple holds the normal, sharp-tail and cantilever lists in that order, and the
            // map is keyed by the SupportLayerData object, not by the index.
            Dictionary<SupportLayerData, (List<List<List<IntPoint>>>, List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)> results = new Dictionary<SupportLayerData, (List<List<List<IntPoint>>>, List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)>();
            // Any exception is swallowed and the entries added before it are returned, so the
            // caller gets no signal that the map may be partial.
            try
            {
                // These are deferred LINQ queries, so each FirstOrDefault lookup below runs the
                // grouping again over the current source list.
                var normalLayerGroups = overhangResult.NormalRegions
                    .GroupBy(r => r.LayerIndex)
                    .OrderBy(g => g.Key);

                var sharpTailsLayerGroups = overhangResult.SharpTailsRegions
                    .GroupBy(r => r.LayerIndex)
                    .OrderBy(g => g.Key);

                var cantileverLayerGroups = overhangResult.CantileverRegions
                    .GroupBy(r => r.LayerIndex)
                    .OrderBy(g => g.Key);

                // The union of the three key sets covers a layer that has only one category. For
                // example, normal regions on layers 3 and 5 and sharp tails on 5 and 7 give the
                // order 3, 5, 7.
                foreach (var layerIdx in normalLayerGroups.Select(g => g.Key)
                    .Union(sharpTailsLayerGroups.Select(g => g.Key))
                    .Union(cantileverLayerGroups.Select(g => g.Key))
                    .OrderBy(k => k))
                {
                    // This is null when the layer has only sharp tails or cantilevers; the `??
                    // Enumerable.Empty` below turns that into an empty loop.
                    var group = normalLayerGroups.FirstOrDefault(g => g.Key == layerIdx);
                    // An index outside dummySupportData drops all three categories for that layer.
                    // With six layers, index 7 in the example above is skipped.
                    if (layerIdx < 0 || layerIdx >= dummySupportData.Count)
                        continue;

                    SupportLayerData layerData = dummySupportData[layerIdx];
                    var normalRings = new List<List<List<IntPoint>>>();
                    var sharpTailsRings = new List<List<List<IntPoint>>>();
                    var cantileverRings = new List<List<List<IntPoint>>>();

                    foreach (var region in group ?? Enumerable.Empty<OverhangRegion>())
                    {
                        // A region with a null or empty shape is skipped together with its holes.
                        // Holes are appended after their shape into the same flat list, so the
                        // list does not mark which entries are outlines and which are holes.
                        if (region.Shape != null && region.Shape.Count > 0)
                        {
                            normalRings.Add(region.Shape);
                            if (region.Holes != null && region.Holes.Count > 0)
                            {
                                foreach (var hole in region.Holes)
                                {
                                    if (hole != null && hole.Count > 0)
                                        normalRings.Add(hole);
                                }
                            }
                        }
                    }

                    // StructuralChecks: aggregate SharpTails per layer
                    var sharpTailsLayer = sharpTailsLayerGroups.FirstOrDefault(g => g.Key == layerIdx);
                    // The same shape-then-holes rule applies to sharp-tail regions.
                    foreach (var region in sharpTailsLayer ?? Enumerable.Empty<OverhangRegion>())
                    {
                        if (region.Shape != null && region.Shape.Count > 0)
                        {
                            sharpTailsRings.Add(region.Shape);
                            if (region.Holes != null && region.Holes.Count > 0)
                            {
                                foreach (var hole in region.Holes)
                                {
                                    if (hole != null && hole.Count > 0)
                                        sharpTailsRings.Add(hole);
                                }
                            }
                        }
                    }

                    // StructuralChecks: aggregate Cantilever per layer
                    var cantileverLayer = cantileverLayerGroups.FirstOrDefault(g => g.Key == layerIdx);
                    // The same shape-then-holes rule applies to cantilever regions.
                    foreach (var region in cantileverLayer ?? Enumerable.Empty<OverhangRegion>())
                    {
                        if (region.Shape != null && region.Shape.Count > 0)
                        {
                            cantileverRings.Add(region.Shape);
                            if (region.Holes != null && region.Holes.Count > 0)
                            {
                                foreach (var hole in region.Holes)
                                {
                                    if (hole != null && hole.Count > 0)
                                        cantileverRings.Add(hole);
                                }
                            }
                        }
                    }

                    // A layer is stored only if at least one list is non-empty. If two indices map
                    // to the same SupportLayerData, the later one replaces the earlier.
                    if (normalRings.Count > 0 || sharpTailsRings.Count > 0 || cantileverRings.Count > 0)
                        results[layerData] = (normalRings, sharpTailsRings, cantileverRings);
                }
            }
            catch (Exception)
            {
            }

            return results;
        }

        /// <summary>
        /// Logs detailed information about support regions for diagnostic purposes.
        /// </summary>
        private static void WriteReport(string debugFolder, SupportHelper.OverhangDetectionResult overhangResult, List<SupportLayerData> dummySupportData)
        {
            try
            {
                // The file name is fixed, so each call overwrites the previous report in that
                // folder.
                string logPath = Path.Combine(debugFolder, "smart_support_debug.txt");
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Smart Support Generation Debug Log");
                // The timestamp uses the local clock.
                sb.AppendLine($"Date: {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
                sb.AppendLine($"Total Overhang Area: {overhangResult.TotalOverhangAreaMM:F2} mm²");
                sb.AppendLine();

                // Log information about support regions structure
                sb.AppendLine("Support Regions Structure:");
                // Only the header and rule of this table are written; the row data comes in the
                // per-layer section below.
                sb.AppendLine("Layer Index | Normal Regions | SharpTails Regions | Total Polygons");
                sb.AppendLine(new string('-', 60));

                sb.AppendLine();

                // Log summary info
                sb.AppendLine("Configuration:");
                sb.AppendLine($"  Support Required: {(overhangResult.RequiresSupport ? "Yes" : "No")}");
                sb.AppendLine($"  Critical Overhangs Found: {(overhangResult.CriticalOverhangsFound ? "Yes" : "No")}");

                // Try to look for the debug visualization image
                try
                {
                    // This lookup has its own catch, so a failed search only omits the image line.
                    // GetFiles does not promise any order, so "first" is whichever file the file
                    // system lists first.
                    var files = Directory.GetFiles(debugFolder, "overhang_*_layer*.png");
                    if (files.Length > 0)
                    {
                        string? firstImageFile = Path.GetFileName(files[0]);
                        sb.AppendLine($"  Debug Visualization: {firstImageFile}");
                    }
                }
                catch { }

                sb.AppendLine();

                // Detailed region info per layer
                sb.AppendLine("Detailed Region Structure:");
                // This groups every region in OverhangRegions, not just the three categories.
                // ToList fixes the groups so the layer count and the loop see the same set.
                var layerGroups = overhangResult.OverhangRegions
                    .GroupBy(r => r.LayerIndex)
                    .OrderBy(g => g.Key)
                    .ToList();

                sb.AppendLine($"  Total Layers with Overhangs: {layerGroups.Count}");
                sb.AppendLine();

                // Don't assume normal regions exist, use all regions for the overhang count
                sb.AppendLine("Per-Layer Analysis:");
                foreach (var layerGroup in layerGroups)
                {
                    int layerIdx = layerGroup.Key;
                    var layerRegions = layerGroup.ToList();
                    var normalLayerRegions = layerRegions.Where(r => r.RegionType == RegionType.Normal).ToList();
                    // The area is summed over all region types in the layer, not only Normal ones.
                    double totalArea = layerRegions.Sum(r => r.Area);

                    sb.AppendLine($" Layer {layerIdx}:");
                    sb.AppendLine($"  Total Regions: {layerRegions.Count}");
                    sb.AppendLine($"  Normal Regions: {normalLayerRegions.Count}");
                    sb.AppendLine($"  Total Area: {totalArea:F2} mm²");

                    // If no normal regions but have other region types, note it
                    if (normalLayerRegions.Count == 0 && layerRegions.Count > 0)
                    {
                        sb.AppendLine($"  Note: No Normal regions found, but {layerRegions.Count} overhang regions exist");
                        sb.AppendLine("  Region Types:");
                        var regionTypes = layerRegions.GroupBy(r => r.RegionType);
                        foreach (var type in regionTypes)
                        {
                            sb.AppendLine($"    {type.Key}: {type.Count()} regions");
                        }
                        sb.AppendLine();
                        continue;
                    }

                    sb.AppendLine();
                }

                // Add summary details
                sb.AppendLine("Support Generation Pipeline:");
                sb.AppendLine("1. Detect overhangs and generate overhang regions");
                sb.AppendLine("2. Generate support contours using optimization");
                sb.AppendLine("3. Create dummy support data using regions from overhangs");
                sb.AppendLine("4. Add support infill with appropriate patterns");

                // The whole report is built in memory and written in one call as UTF-8, replacing
                // any existing file. An exception anywhere above means no file is written.
                File.WriteAllText(logPath, sb.ToString(), Encoding.UTF8);
            }
            catch (Exception)
            {
            }
        }
    }
}
