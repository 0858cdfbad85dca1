/*
 * Reports and exports the result of support-node smoothing. PrintSmoothNodesResult walks the
 * smoothed nodes grouped by layer and returns at once for a failed result. WriteToFileAndConsole
 * temporarily swaps Console.Out for a writer built over both the console and a UTF-8 file, so that
 * a single PrintSmoothNodesResult call reaches both. ExportSmoothNodesToSvg turns the export mode
 * into SvgExportOptions and asks CollectLayerPolygons to build per-layer support and interface
 * polygons from the valid nodes. It passes these to SupportHelper.ExportToSvg and, in "layers"
 * mode, also calls ExportSingleLayerInfo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using MSClipperLib;

namespace Cyrinia.EntityFiller
{
    /// <summary>
    /// 支撑生成诊断和输出工具
    /// </summary>
    public static partial class SupportDiagnostics
    {
        /// <summary>
        /// 统计支撑节点平滑结果
        /// </summary>
        public static void PrintSmoothNodesResult(
            SupportHelper.SmoothNodesResult result,
            long elapsedMilliseconds)
        {
            // A failed result produces no output, and none of its collections are read.
            if (!result.Success)
                return;

            double smoothRatio = result.OriginalNodeCount > 0
                ? (result.SmoothedNodeCount - result.OriginalNodeCount) * 100.0 / result.OriginalNodeCount
                : 0;

            // This guard also protects the Max call further down, which throws on an empty
            // sequence.
            if (result.SmoothedNodesByLayer != null && result.SmoothedNodesByLayer.Count > 0)
            {
                var layerCounts = result.SmoothedNodesByLayer
                    .OrderBy(kv => kv.Key)
                    .ToList();

                var allNodes = result.SmoothedNodesByLayer.Values
                    .SelectMany(nodes => nodes)
                    .ToList();

                if (allNodes.Count > 0)
                {
                    var nodesByType = allNodes.GroupBy(n => n.Type)
                        .Select(g => new { Type = g.Key, Count = g.Count() })
                        .OrderByDescending(x => x.Count)
                        .ToList();

                    foreach (var typeGroup in nodesByType)
                    {
                    }

                    int validNodes = allNodes.Count(n => n.Valid);
                    int invalidNodes = allNodes.Count(n => !n.Valid);
                    int colidNodes = allNodes.Count(n => n.Type == SupportHelper.TreeNodeType.eColid);
                    if (colidNodes > 0)
                    {
                        double validRatio = colidNodes * 100.0 / allNodes.Count;
                    }

                    var radii = allNodes.Where(n => n.Type == SupportHelper.TreeNodeType.eBranch)
                        .Select(n => n.Radius).ToList();

                    var extraWallMoves = allNodes.Where(n => n.NeedExtraWall)
                        .Select(n => Math.Sqrt(n.Movement.X * n.Movement.X + n.Movement.Y * n.Movement.Y))
                        .Where(move => move > 0)
                        .ToList();
                }

                int maxNodesPerLayer = layerCounts.Max(kv => kv.Value.Count);

                foreach (var layer in layerCounts.Take(10))
                {
                    int count = layer.Value.Count;
                    int validCount = layer.Value.Count(n => n.Valid);
                    int barColor = Math.Max(1, (int)(count * 1.0 / maxNodesPerLayer * 20));
                    string bar = new string('█', barColor);
                }

                int layer1Count = layerCounts.Count;

                foreach (var node in allNodes.Take(10))
                {
                    double moveMag = Math.Sqrt(node.Movement.X * node.Movement.X + node.Movement.Y * node.Movement.Y);

                    double xMM = node.Position.X / 1000.0;
                    double yMM = node.Position.Y / 1000.0;
                    bool extraWall = node.NeedExtraWall;
                }
            }
        }

        /// <summary>
        /// 将诊断信息同时写入文件和控制台
        /// </summary>
        public static bool WriteToFileAndConsole(
            SupportHelper.SmoothNodesResult result,
            long elapsedMilliseconds,
            string filePath)
        {
            StreamWriter fileWriter;
            try
            {
                // GetDirectoryName returns an empty string for a bare file name such as
                // "report.txt", so nothing is created and the file is opened relative to the
                // current directory.
                string directory = Path.GetDirectoryName(filePath);
                if (!string.IsNullOrEmpty(directory))
                {
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                }
                // Passing false overwrites any existing file rather than appending; with
                // Encoding.UTF8 the StreamWriter writes a byte-order mark first.
                fileWriter = new StreamWriter(filePath, false, System.Text.Encoding.UTF8);

                try
                {
                    var originalOut = Console.Out;

                    // The combined writer is given both the original console writer and the file
                    // writer, so each line printed while it is installed goes to both.
                    var combinedOut = new TeeTextWriter(new TextWriter[] { originalOut, fileWriter });
                    var tempOut = Console.Out;
                    // Console.SetOut is process-wide, so console output from any other thread
                    // during the print also lands in the file.
                    Console.SetOut(combinedOut);

                    try
                    {
                        PrintSmoothNodesResult(result, elapsedMilliseconds);
                    }
                    finally
                    {
                        // Restoring in a finally means an exception while printing cannot leave
                        // Console.Out pointing at the file writer. Because this inner finally runs
                        // before the outer one, the console is switched back before that writer is
                        // disposed.
                        Console.SetOut(tempOut);
                    }
                }
                finally
                {
                    fileWriter.Dispose();
                }

                return true;
            }
            catch (Exception)
            {
                // Any failure, including directory creation or opening the file, falls back to
                // printing straight to the console and reports false. A failure after printing has
                // started prints the result a second time.
                PrintSmoothNodesResult(result, elapsedMilliseconds);
                return false;
            }
        }

        /// <summary>
        /// 将平滑支撑节点导出为SVG文件
        /// </summary>
        public static bool ExportSmoothNodesToSvg(
            SupportHelper.SmoothNodesResult result,
            List<SupportLayerData> layers,
            string outputDirectory,
            string exportMode = "merged")
        {
            // Nothing to export returns false before any directory is touched.
            if (!result.Success || result.SmoothedNodesByLayer == null ||
                result.SmoothedNodesByLayer.Count == 0)
            {
                return false;
            }

            try
            {
                if (!Directory.Exists(outputDirectory))
                {
                    Directory.CreateDirectory(outputDirectory);
                }

                // All SVG output goes into an "SVG" subfolder of the output directory, created on
                // demand.
                string svgDirectory = Path.Combine(outputDirectory, "SVG");
                if (!Directory.Exists(svgDirectory))
                {
                    Directory.CreateDirectory(svgDirectory);
                }

                // The mode is compared after ToLower, so "Layers" and "layers" behave the same. In
                // "layers" mode each layer is shown separately with no layer cap; any other value,
                // including the default "merged", limits the view to 20 layers. A null mode throws
                // here and is caught, giving false.
                var svgOptions = new SupportHelper.SvgExportOptions
                {
                    ScaleFactor = 0.01,
                    MinSvgWidth = 1000,
                    MinSvgHeight = 800,
                    ShowLayerSeparately = exportMode.ToLower() == "layers",
                    MaxLayersToShow = exportMode.ToLower() == "layers" ? int.MaxValue : 20,
                    ShowBoundingBox = true,
                    SupportAreaColor = "#FF4444",
                    InterfaceAreaColor = "#FFA500",
                    ModelOutlineColor = "#888888",
                    BackgroundColor = "#F0F0F0",
                    SupportAreaOpacity = 0.7,
                    InterfaceAreaOpacity = 0.85,
                    StrokeWidth = 1.0
                };

                // An empty collection means no layer had a valid node that could be drawn, so no
                // file is written.
                var svgExportPolygons = CollectLayerPolygons(result, layers);

                if (svgExportPolygons.Count == 0)
                {
                    return false;
                }

                // The timestamp has one-second resolution, so two merged exports in the same
                // second write to the same file name.
                string timeStamp = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
                string svgPath;
                // "layers" mode always writes the fixed name SupportLayers.svg, replacing the
                // previous export.
                if (exportMode.ToLower() == "layers")
                {
                    svgPath = Path.Combine(svgDirectory, "SupportLayers.svg");
                }
                else
                {
                    string fileName = $"SmoothedSupports_{timeStamp}.svg";
                    svgPath = Path.Combine(svgDirectory, fileName);
                }

                SupportHelper.ExportToSvg(svgExportPolygons, layers, svgPath, svgOptions);

                if (exportMode.ToLower() == "layers")
                {
                    Thread.Sleep(100);

                    string layerFolder = Path.Combine(svgDirectory, "Layers");
                    if (Directory.Exists(layerFolder))
                    {
                        var layerFiles = Directory.GetFiles(layerFolder, "*.svg", SearchOption.AllDirectories);

                        int displayCount = Math.Min(5, layerFiles.Length);
                        for (int i = 0; i < displayCount; i++)
                        {
                            layerFiles[i].Substring(svgDirectory.Length + 1);
                        }
                    }

                    // Extra per-layer information is written only in "layers" mode, into the same
                    // SVG folder.
                    ExportSingleLayerInfo(svgDirectory, result, layers);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Maps each SupportLayerData object to two polygon sets for that layer: support shapes and
        /// interface shapes. Each shape is itself a list of IntPoint paths, matching the Clipper
        /// polygon form.
        /// </summary>
        private static Dictionary<SupportLayerData, (List<List<List<IntPoint>>> SupportPolygons, List<List<List<IntPoint>>> InterfacePolygons)>
            CollectLayerPolygons(
                SupportHelper.SmoothNodesResult result,
                List<SupportLayerData> layers)
        {
            var svgExportPolygons = new Dictionary<SupportLayerData,
                (List<List<List<IntPoint>>> SupportPolygons,
                 List<List<List<IntPoint>>> InterfacePolygons)>();

            try
            {
                foreach (var kvp in result.SmoothedNodesByLayer.OrderBy(kv => kv.Key))
                {
                    int layerIdx = kvp.Key;
                    var nodes = kvp.Value;

                    // Node layer keys are used as indices into layers, so a key outside
                    // 0..layers.Count-1 has no layer data and its nodes are dropped.
                    if (layerIdx >= layers.Count || layerIdx < 0)
                    {
                        continue;
                    }

                    if (nodes.Count == 0)
                        continue;

                    SupportLayerData layer = layers[layerIdx];

                    var supportPolygons = new List<List<List<IntPoint>>>();
                    var interfacePolygons = new List<List<List<IntPoint>>>();

                    foreach (var node in nodes)
                    {
                        // Invalid nodes are left out of both sets.
                        if (!node.Valid)
                        {
                            continue;
                        }

                        // A polygon node with a non-empty Overhang contributes that shape as is.
                        // NeedExtraWall sends it to the interface set, otherwise it goes to the
                        // support set.
                        if (node.Type == SupportHelper.TreeNodeType.ePolygon &&
                            node.Overhang != null && node.Overhang.Count > 0)
                        {
                            if (node.NeedExtraWall)
                            {
                                interfacePolygons.Add(node.Overhang);
                            }
                            else
                            {
                                supportPolygons.Add(node.Overhang);
                            }
                        }
                        else
                        {
                            // Every other node, including a polygon node with no overhang, is
                            // drawn as a circle of Radius around its Position, with the
                            // coordinates truncated to long. A null circle is skipped.
                            var circlePolygon = MakeCirclePolygon(
                                new IntPoint((long)node.Position.X, (long)node.Position.Y),
                                node.Radius);

                            if (circlePolygon != null)
                            {
                                if (node.NeedExtraWall)
                                {
                                    interfacePolygons.Add(circlePolygon);
                                }
                                else
                                {
                                    supportPolygons.Add(circlePolygon);
                                }
                            }
                        }
                    }

                    // Layers that end up with no shapes get no entry, so the caller's empty check
                    // treats them as having nothing to draw.
                    if (supportPolygons.Count > 0 || interfacePolygons.Count > 0)
                    {
                        // The indexer overwrites rather than throws. If layers held the same
                        // object at two indices, the higher index would replace the lower one's
                        // shapes.
                        svgExportPolygons[layer] = (supportPolygons, interfacePolygons);
                    }
                }

                int totalNodesForRatio = result.SmoothedNodesByLayer.Values.Sum(nodes => nodes.Count);
            }
            catch (Exception)
            {
            }

            // If an exception occurs partway through, the layers collected before it are still
            // returned.
            return svgExportPolygons;
        }
    }
}
