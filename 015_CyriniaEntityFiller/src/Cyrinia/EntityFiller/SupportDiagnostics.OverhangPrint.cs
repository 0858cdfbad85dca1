/*
 * Writes a plain-text report of an overhang detection result to a TextWriter, or to the console by
 * default. A header and status summary always come first. When detection failed, only the error
 * message and a closing rule follow. Otherwise, sections run in a fixed order: per-layer area
 * statistics, per-layer region counts with support percentages, a table of how many layers share
 * each region count, and a listing of the first and last layers. Most sections group regions by
 * MacroLayerId.
 */
using System;
using System.Linq;
using System.IO;
using Cyrinia.EntityFiller;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportDiagnostics
    {
        private const int SeparatorWidth = 80;
        private const int PreviewLimit = 50;
        
        /// <summary>
        /// Sends the report to Console.Out by calling the TextWriter overload below.
        /// </summary>
        public static void PrintOverhangDetectionResult(SupportHelper.OverhangDetectionResult result, long elapsedMs)
        {
            PrintOverhangDetectionResult(result, elapsedMs, Console.Out);
        }
        
        public static void PrintOverhangDetectionResult(SupportHelper.OverhangDetectionResult result, long elapsedMs, TextWriter writer)
        {
            writer.WriteLine("\n" + new string('=', 80));
            writer.WriteLine("OVERHANG DETECTION RESULTS");
            writer.WriteLine(new string('=', 80));
            
            // The summary writes the status line on both paths, so it runs before the success
            // check. On failure it prints only the error message.
            WriteOverhangSummary(result, elapsedMs, writer);
            
            // On failure, the statistics sections are skipped and just the closing rule is
            // written. This keeps the block framed on both paths.
            if (!result.Success)
            {
                writer.WriteLine(new string('=', 80) + "\n");
                return;
            }
            
            WriteAreaStatistics(result, writer);
            WriteRegionGroupReport(result, writer);
            WriteGroupTable(result, writer);
            WriteRegionListing(result, writer);
            PrintOverhangSummary(result, writer);
            PrintOverhangTypeGroups(result, writer);
            
            writer.WriteLine("\n" + new string('=', 80) + "\n");
        }
        
        private static void WriteOverhangSummary(SupportHelper.OverhangDetectionResult result, long elapsedMs, TextWriter writer)
        {
            writer.WriteLine($"\nStatus: {(result.Success ? "SUCCESS" : "FAILED")}");
            if (!result.Success)
            {
                writer.WriteLine($"Error: {result.ErrorMessage}");
                return;
            }
            
            writer.WriteLine($"Processing Time: {elapsedMs}ms ({elapsedMs / 1000.0:F2}s)");
            // The layer total counts distinct LayerIndexBelow values. The sections below group by
            // MacroLayerId instead, so the two numbers need not match.
            writer.WriteLine($"Total Layers Analyzed: {result.OverhangRegions.Select(x => x.LayerIndexBelow).Distinct().Count()}");
            writer.WriteLine($"Total Overhang Regions: {result.OverhangRegions.Count}");
            writer.WriteLine($"Requires Support: {(result.RequiresSupport ? "YES" : "NO")}");
            writer.WriteLine($"Critical Overhangs: {(result.CriticalOverhangsFound ? "YES" : "NO")}");
        }
        
        private static void WriteAreaStatistics(SupportHelper.OverhangDetectionResult result, TextWriter writer)
        {
            writer.WriteLine("\n" + new string('-', 80));
            writer.WriteLine("--- Overhang Regions by Angle Range ---");
            writer.WriteLine(new string('-', 80));
            
            var totalArea = result.TotalOverhangAreaMM;
            
            writer.WriteLine($"Total Overhang Area: {totalArea:F2} mm²");
            
            // Area is the mean AreaMM of the regions in each MacroLayerId group, not their sum.
            // For example, regions of 4 and 6 mm² in one layer give 5 mm².
            var layerAreas = result.OverhangRegions.GroupBy(x => x.MacroLayerId).Select(x => new { 
                Id = x.Key, 
                Area = x.Average(y => y.AreaMM) 
            }).ToList();
            
            // Guarding with Any() stops Average and First from throwing when no regions exist.
            if (layerAreas.Any())
            {
                var averageArea = layerAreas.Average(x => x.Area);
                // OrderBy and OrderByDescending are stable sorts. When areas tie, the group that
                // appears first in region order is picked as both worst and best.
                var worst = layerAreas.OrderByDescending(x => x.Area).First();
                var best = layerAreas.OrderBy(x => x.Area).First();
                
                writer.WriteLine($"Average Overhang Area per Layer: {averageArea:F2} mm²");
                writer.WriteLine($"Worst Layer: {worst.Area:F2} mm² overhang (Layer #{worst.Id})");
                writer.WriteLine($"Best Layer: {best.Area:F2} mm² overhang (Layer #{best.Id})");
            }
        }
        
        private static void WriteRegionGroupReport(SupportHelper.OverhangDetectionResult result, TextWriter writer)
        {
            writer.WriteLine("\n" + new string('-', 80));
            writer.WriteLine("--- Layers Requiring Support ---");
            writer.WriteLine(new string('-', 80));
            
            var layerCounts = result.OverhangRegions.GroupBy(x => x.MacroLayerId).Select(x => new { 
                Id = x.Key, 
                RegionCount = x.Count() 
            }).ToList();
            
            if (layerCounts.Any())
            {
                var averageCount = layerCounts.Average(x => x.RegionCount);
                var worst = layerCounts.OrderByDescending(x => x.RegionCount).First();
                var best = layerCounts.OrderBy(x => x.RegionCount).First();
                
                writer.WriteLine($"Average regions per layer: {averageCount:F1}");
                writer.WriteLine($"Worst: {worst.RegionCount} regions (Layer #{worst.Id})");
                writer.WriteLine($"Best:  {best.RegionCount} regions (Layer #{best.Id})");
            }
            
            // Every region falls into exactly one of these two counts, so the two percentages
            // always sum to 100.
            var supportCount = result.OverhangRegions.Count(x => x.RequiresSupport);
            var acceptableCount = result.OverhangRegions.Count(x => !x.RequiresSupport);
            
            // This guard prevents division by zero. For example, 3 support regions out of 12
            // prints 25.0%, and the 9 others print 75.0%.
            if (result.OverhangRegions.Count > 0)
            {
                writer.WriteLine($"Regions requiring support: {supportCount} ({(double)supportCount / result.OverhangRegions.Count * 100:F1}%)");
                writer.WriteLine($"Acceptable overhangs: {acceptableCount} ({(double)acceptableCount / result.OverhangRegions.Count * 100:F1}%)");
            }
        }
        
        private static void WriteGroupTable(SupportHelper.OverhangDetectionResult result, TextWriter writer)
        {
            writer.WriteLine("\n" + new string('-', 80));
            writer.WriteLine("--- Overhang Distribution by Angle Range ---");
            writer.WriteLine(new string('-', 80));
            
            var layerCounts = result.OverhangRegions.GroupBy(x => x.MacroLayerId).Select(x => new { 
                Id = x.Key, 
                RegionCount = x.Count()
            });
            
            // Layers are bucketed by their region count as a string key. The buckets are ordered
            // by how many layers each holds, smallest first. For example, counts {2, 2, 5} give
            // key "5" with 1 layer, then key "2" with 2 layers.
            var distribution = layerCounts.GroupBy(x => x.RegionCount.ToString()).OrderBy(x => x.Count());
            
            foreach (var group in distribution)
            {
                // The number printed in the second column is the number of layers in the bucket,
                // even though the label says "regions".
                writer.WriteLine($"  {group.Key,-20} | {group.Count(),3} regions");
            }
        }
        
        private static void WriteRegionListing(SupportHelper.OverhangDetectionResult result, TextWriter writer)
        {
            // Layers are sorted by MacroLayerId, so the "first" and "last" previews follow
            // ascending id order.
            var layers = result.OverhangRegions.GroupBy(x => x.MacroLayerId).OrderBy(x => x.Key).ToList();
            if (layers.Count == 0)
                return;
            
            writer.WriteLine("\n" + new string('-', 80));
            writer.WriteLine($"Showing first {PreviewLimit} layers:");
            writer.WriteLine(new string('-', 80));
            writer.WriteLine($"{"Layer",-8} | {"Avg Overhang",8} | {"Total Each",12} | {"Max/Region",12} | {"Angle Range",8} | {"Status",6}");
            writer.WriteLine(new string('-', 60));
            
            // Math.Min keeps the index inside the list when there are fewer than PreviewLimit
            // layers.
            var firstCount = Math.Min(PreviewLimit, layers.Count);
            
            var index = 0;
            for (; index < firstCount; index++)
            {
                PrintOverhangRegionGroup(layers[index], writer);
            }
            
            // The tail block appears only above 2 × PreviewLimit layers, so the head and tail
            // never overlap. With 130 layers, indices 0–49 and 80–129 print. With 80 layers, only
            // indices 0–49 print.
            if (layers.Count > PreviewLimit * 2)
            {
                writer.WriteLine("\n--- ... (layers omitted) ... ---");
                writer.WriteLine($"Showing last {PreviewLimit} layers:");
                writer.WriteLine(new string('-', 80));
                writer.WriteLine($"{"Layer",-8} | {"Avg Overhang",8} | {"Total Each",12} | {"Max/Region",12} | {"Angle Range",8} | {"Status",6}");
                writer.WriteLine(new string('-', 60));
                
                // The tail starts PreviewLimit entries before the end. Here the condition
                // guarantees this index is above PreviewLimit.
                var lastIndex = layers.Count - PreviewLimit;
                for (; lastIndex < layers.Count; lastIndex++)
                {
                    PrintOverhangRegionGroup(layers[lastIndex], writer);
                }
            }
        }
    }
}
