/*
 * Summarises, logs and draws the result of a support-node drop. PrintDropNodesResult walks the
 * result's per-layer node map and node list, deriving type counts, invalid-node counts by reason
 * code, per-layer bar lengths and scaled coordinates for the first ten entries.
 * WriteToFileAndConsole runs that same routine while Console.Out is swapped for a writer fed both
 * the console and a UTF-8 file, then restores the console. ExportDropNodesToSvg turns valid nodes
 * into per-layer polygon sets through BuildLayerPolygons and passes them to
 * SupportHelper.ExportToSvg under a timestamped name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MSClipperLib;

namespace Cyrinia.EntityFiller
{
    /// <summary>
    /// 支撑诊断和输出工具类
    /// </summary>
    public static partial class SupportDiagnostics
    {
        /// <summary>
        /// 打印支撑点生成结果
        /// </summary>
        public static void PrintDropNodesResult(SupportHelper.DropNodesResult result, long elapsedMilliseconds)
        {
            // Nothing is derived for a failed result, and a successful one with a null or empty
            // NodesByLayer is skipped as well.
            if (result.Success)
            {
                // 使用真实的分层统计数据
                if (result.NodesByLayer != null && result.NodesByLayer.Count > 0)
                {
                    // Ordering by key puts layers in ascending layer index, so the first ten taken
                    // below are the lowest layers.
                    var sortedLayers = result.NodesByLayer.OrderBy(kv => kv.Key).ToList();
                    // This holds the number of layers present in the map, not the number of nodes.
                    int totalNodes = sortedLayers.Count;
                    int maximum = 0;
                    
                    if (result.AllNodes != null && result.AllNodes.Count > 0)
                    {
                        // 统计支撑点类型分布
                        var typeCounts = result.AllNodes.GroupBy(n => n.Type)
                                                        .Select(g => new { Type = g.Key, Count = g.Count() })
                                                        .OrderByDescending(x => x.Count)
                                                        .ToList();
                        // Type groups are visited from most to least frequent because of the
                        // descending sort above.
                        foreach (var item in typeCounts)
                        {
                        }
                        
                        // 统计无效点
                        int invalidEx = result.AllNodes.Count(n => !n.Valid && n.Reason == 1);
                        // Reason codes 1, 2 and 3 are counted separately and only for nodes marked
                        // invalid; valid nodes are excluded whatever their Reason.
                        int invalidBp = result.AllNodes.Count(n => !n.Valid && n.Reason == 2);
                        int invalidBr = result.AllNodes.Count(n => !n.Valid && n.Reason == 3);
                        var invalidRadii = result.AllNodes.Where(n => !n.Valid).Select(n => n.Radius).ToList();
                    }
                    
                    // The maximum is taken over all layers, not just the ten shown, so bars stay
                    // on one common scale.
                    maximum = sortedLayers.Max(kv => kv.Value.Count);
                    foreach (var kv in sortedLayers.Take(10))
                    {
                        int count = kv.Value.Count;
                        // Bars are scaled to at most 30 characters, with a floor of one: 5 nodes
                        // against a maximum of 20 gives 5/20*30 = 7.5, truncated to 7.
                        int barLength = Math.Max(1, (int)((double)count / maximum * 30));
                        string bar = new string('█', barLength);
                    }
                    // This branch is reached only when layers exist beyond the ten listed above.
                    if (sortedLayers.Count > 10)
                    {
                    }
                    
                    // 显示部分支撑点详情（可选）
                    if (result.AllNodes != null && result.AllNodes.Count > 0)
                    {
                        // Only the first ten nodes in AllNodes order are examined.
                        foreach (var node in result.AllNodes.Take(10))
                        {
                            string validity = node.Valid ? "有效" : "无效";
                            // Node positions are integer coordinates, divided by 1000 here to get
                            // the values in the named unit.
                            double xMm = node.Position.X / 1000.0;
                            double yMm = node.Position.Y / 1000.0;
                        }
                        if (result.AllNodes.Count > 10)
                        {
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// 同时写入文件和控制台
        /// </summary>
        public static bool WriteToFileAndConsole(SupportHelper.DropNodesResult result, long elapsedMilliseconds, string filePath)
        {
            // Directory creation and file opening are inside the try, so a bad path falls through
            // to the console-only fallback below.
            try
            {
                // A bare file name yields an empty directory, which is skipped rather than
                // created.
                string directory = System.IO.Path.GetDirectoryName(filePath);
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                    Directory.CreateDirectory(directory);
                // The second argument false makes the writer overwrite any existing file instead
                // of appending.
                using (var writer = new StreamWriter(filePath, false, System.Text.Encoding.UTF8))
                {
                    // The current console writer is captured before redirection so it can be
                    // restored even if printing throws.
                    var originalConsole = Console.Out;
                    try
                    {
                        var tee = new TeeTextWriter(new TextWriter[] { originalConsole, writer });
                        Console.SetOut(tee);
                        PrintDropNodesResult(result, elapsedMilliseconds);
                    }
                    finally
                    {
                        // Restoring in finally runs before the using block disposes the file
                        // writer, so Console.Out never keeps a reference to a closed stream.
                        Console.SetOut(originalConsole);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                // On any failure the summary is still produced once against the plain console, and
                // false tells the caller the file was not written.
                PrintDropNodesResult(result, elapsedMilliseconds);
                return false;
            }
        }
        
        /// <summary>
        /// 导出DropNodes结果为SVG
        /// </summary>
        public static bool ExportDropNodesToSvg(
            SupportHelper.DropNodesResult result, 
            List<SupportLayerData> layers, 
            string outputDirectory,
            string exportMode = "merged")
        {
            // An unsuccessful or node-less result returns false before any directory is touched.
            if (!result.Success || result.AllNodes == null || result.AllNodes.Count == 0)
            {
                return false;
            }
            
            try
            {
                if (!Directory.Exists(outputDirectory))
                    Directory.CreateDirectory(outputDirectory);
                
                // SVGs go into a fixed subfolder of the output directory, which is created on
                // demand.
                string svgDirectory = System.IO.Path.Combine(outputDirectory, "导出数据");
                if (!Directory.Exists(svgDirectory))
                    Directory.CreateDirectory(svgDirectory);
                
                // The mode string is compared case-insensitively; "perlayer" shows each layer
                // separately with no layer cap, and any other value keeps one view limited to 20
                // layers.
                var svgOptions = new SupportHelper.SvgExportOptions
                {
                    ScaleFactor = 0.01,
                    MinSvgWidth = 1000,
                    MinSvgHeight = 800,
                    ShowLayerSeparately = exportMode.ToLower() == "perlayer",
                    MaxLayersToShow = (exportMode.ToLower() == "perlayer") ? int.MaxValue : 20,
                    ShowBoundingBox = true,
                    SupportAreaColor = "#3498db",
                    InterfaceAreaColor = "#2ecc71",
                    ModelOutlineColor = "#7f8c8d",
                    BackgroundColor = "#f9f9f9",
                    SupportAreaOpacity = 0.7,
                    InterfaceAreaOpacity = 0.8,
                    StrokeWidth = 1.0
                };
                
                var polygonRegionsByLayer = BuildLayerPolygons(result, layers);
                // When no layer produced any polygon, including when BuildLayerPolygons swallowed
                // an exception, nothing is written and false is returned.
                if (polygonRegionsByLayer.Count == 0)
                {
                    return false;
                }
                
                DateTime timestamp = DateTime.Now;
                // The file name carries the local time to the second.
                string svgPath = System.IO.Path.Combine(svgDirectory, $"支撑点_{timestamp.ToString("yyyyMMdd_HHmmss")}.svg");
                
                SupportHelper.ExportToSvg(polygonRegionsByLayer, layers, svgPath, svgOptions);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        
        /// <summary>
        /// 将DropNodes结果按层转换为多边形区域格式
        /// </summary>
        private static Dictionary<SupportLayerData, (List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)> BuildLayerPolygons(
            SupportHelper.DropNodesResult dropNodesResult, 
            List<SupportLayerData> layers)
        {
            // Each entry maps a layer to a pair of polygon lists: the first holds circles for
            // ordinary nodes and the second holds overhang polygons.
            Dictionary<SupportLayerData, (List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)> polygonRegionsByLayer = 
                new Dictionary<SupportLayerData, (List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)>();
            
            try
            {
                // A null NodesByLayer throws here and is caught below, leaving the dictionary
                // empty.
                foreach (var kvp in dropNodesResult.NodesByLayer.OrderBy(k => k.Key))
                {
                    int layerIdx = kvp.Key;
                    List<SupportHelper.SupportNode> nodes = kvp.Value;
                    // Keys outside the bounds of the layers list, and layers without nodes, are
                    // skipped so the indexer below cannot throw.
                    if (layerIdx < 0 || nodes.Count == 0 || layerIdx >= layers.Count) continue;
                    SupportLayerData layerData = layers[layerIdx];
                    List<List<List<IntPoint>>> supportPolygons = new List<List<List<IntPoint>>>();
                    List<List<List<IntPoint>>> interfacePolygons = new List<List<List<IntPoint>>>();
                    foreach (SupportHelper.SupportNode node in nodes)
                    {
                        if (!node.Valid) continue;
                        // Polygon-type nodes that carry a non-empty overhang contribute that
                        // overhang as an interface region instead of a circle; polygon nodes with
                        // no overhang fall through to the circle case.
                        if (node.Type == SupportHelper.TreeNodeType.ePolygon && node.Overhang != null && node.Overhang.Count > 0)
                        {
                            interfacePolygons.Add(node.Overhang);
                            continue;
                        }
                        // The circle is built at the node's X and Y with the Z component set to 0.
                        List<List<IntPoint>> polygon = MakeCirclePolygon(new IntPoint(node.Position.X, node.Position.Y, 0), 0.1);
                        if (polygon != null)
                        {
                            supportPolygons.Add(polygon);
                        }
                    }
                    // A layer appears in the result only if it produced at least one polygon of
                    // either kind.
                    if (supportPolygons.Count > 0 || interfacePolygons.Count > 0)
                    {
                        polygonRegionsByLayer[layerData] = (supportPolygons, interfacePolygons);
                    }
                }
            }
            catch (Exception)
            {
            }
            // Because the catch only swallows the exception, layers finished before a failure are
            // still returned.
            return polygonRegionsByLayer;
        }
    }
}
