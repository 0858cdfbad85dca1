/*
 * Renders support geometry as SVG: one combined file of all layers and, separately, one file per
 * layer. The combined export sizes its canvas from a bounding box over every layer. It unions each
 * polygon group across layers into filled regions, then closes the document and writes it to the
 * base file name. The per-layer exporters first call PrepareFilePathInfo to get a "supports"
 * subdirectory. They then walk at most MaxLayersToShow dictionary entries, find each layer's
 * position in allLayers and hand it to a single-layer writer. An exception in one layer is caught,
 * so the remaining layers are still attempted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Diagnostics;
using MSClipperLib;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        // Export support areas to individual SVG files per layer
        private static void ExportSupportAreasToSvg(
            Dictionary<SupportLayerData, (List<List<List<IntPoint>>> supportAreas,
                                         List<List<List<IntPoint>>> interfaceAreas,
                                         List<List<List<IntPoint>>> interfaceAreas2)> layerToSupportData,
            List<SupportLayerData> allLayers,
            string baseFileName,
            SvgExportOptions options)
        {
            // Any invalid or missing bounding box returns before anything is built, so no combined
            // file is written at all.
            var boundingBox = CalculateOverallBoundingBox(layerToSupportData, allLayers);
            if (boundingBox == null || !boundingBox.IsValid)
                return;

            // Every coordinate and the canvas size below use this one factor, so geometry and
            // canvas stay in proportion.
            double scaleFactor = options.GetEffectiveScaleFactor();

            // Adds 40 units of padding to the scaled extent, then enforces the configured minimum.
            // For example, with 10000 microns at a factor of 0.05, the width is 500 + 40 = 540
            // unless MinSvgWidth is larger.
            double svgWidth = Math.Max(boundingBox.WidthMicrons * scaleFactor + 40, options.MinSvgWidth);
            double svgHeight = Math.Max(boundingBox.HeightMicrons * scaleFactor + 40, options.MinSvgHeight);

            StringBuilder sb = new StringBuilder();
            // The header must come first because it opens the svg element that the closing tag at
            // the end terminates.
            AddSvgHeader(sb, svgWidth, svgHeight, options);

            // Add a bounding box for debugging if enabled
            if (options.ShowBoundingBox)
            {
                AddBoundingBoxElement(sb, allLayers, boundingBox, options);
            }

            // Create a bigger overall view that shows all layers stacked
            var (allSupportPolygons, allInterfacePolygons, allInterfacePolygons2) = CollectAllPolygons(layerToSupportData);

            // Union all polygons for the overall view
            var unionedSupportAreas = GeometryUtils.UnionPolygons(allSupportPolygons);
            // Unioning merges overlapping outlines from different layers, so the stacked view
            // shows each covered area once rather than as many overlapping translucent fills.
            var unionedInterfaceAreas = GeometryUtils.UnionPolygons(allInterfacePolygons);
            var unionedInterfaceAreas2 = GeometryUtils.UnionPolygons(allInterfacePolygons2);

            // Add unioned regions to SVG
            if (unionedSupportAreas.Count > 0)
            {
                // Each non-empty group is drawn as its own set of regions with its own fill colour
                // and opacity. Empty groups add nothing to the document.
                AddUnionedRegions(sb, unionedSupportAreas, boundingBox, options.SupportAreaColor,
                                             options.SupportAreaOpacity, options.StrokeWidth, scaleFactor,
                                             "Support Regions");
            }

            if (unionedInterfaceAreas.Count > 0)
            {
                AddUnionedRegions(sb, unionedInterfaceAreas, boundingBox, options.InterfaceAreaColor,
                                             options.InterfaceAreaOpacity, options.StrokeWidth, scaleFactor,
                                             "Interface Regions");
            }

            if (unionedInterfaceAreas2.Count > 0)
            {
                AddUnionedRegions(sb, unionedInterfaceAreas2, boundingBox, options.InterfaceAreaColor,
                                             options.InterfaceAreaOpacity, options.StrokeWidth, scaleFactor,
                                             "Interface Regions");
            }

            // Add statistics
            AppendSupportStatisticsReport(sb, layerToSupportData, svgWidth - 200, 30);

            // This closing tag has to follow every element added above; anything appended after it
            // would fall outside the svg root.
            sb.AppendLine("</svg>");

            // Write out final SVG with combined layers
            WriteFileSafely(baseFileName, sb.ToString());
        }

        // Export individual layers to separate SVG files
        private static void ExportIndividualLayers(
            Dictionary<SupportLayerData, (List<List<List<IntPoint>>> supportAreas,
                                         List<List<List<IntPoint>>> interfaceAreas)> layerToSupportData,
            List<SupportLayerData> allLayers,
            string baseFileName,
            SvgExportOptions options)
        {
            // Get info for file names
            var (directory, fileNameOnly, extension) = PrepareFilePathInfo(baseFileName);

            // Limit the number of layers to process
            var layersToProcess = layerToSupportData.Take(Math.Min(options.MaxLayersToShow, layerToSupportData.Count)).ToList();

            // Both counters start at zero and are only incremented inside the loop.
            int processedCount = 0;
            int successCount = 0;

            foreach (var entry in layersToProcess)
            {
                // The dictionary key is the layer itself; the value pairs its support and
                // interface polygons.
                var layer = entry.Key;
                var supportData = entry.Value;

                // Wrapping each layer separately lets one failing layer be skipped without
                // aborting the others.
                try
                {
                    // Get layer Z position for filename
                    float zPosition = layer.AbsoluteZUM / 1000f;

                    // Get layer index in the allLayers list
                    int layerIndex = allLayers.IndexOf(layer);
                    // Layers missing from allLayers are skipped by continue, which also bypasses
                    // the processedCount increment.
                    if (layerIndex < 0) continue;

                    // Process this specific layer
                    if (ExportLayerToSvg(layer, supportData,
                        directory, fileNameOnly, extension,
                        options, layerIndex))
                    {
                        // Counts only layers whose writer returned true.
                        successCount++;
                    }

                    processedCount++;
                }
                catch (Exception)
                {
                    // A layer that threw still counts as processed, but not as a success.
                    processedCount++;
                }
            }
        }

        // Export individual layers to separate SVG files named with their layer index
        private static void ExportIndexedLayers(
            Dictionary<SupportLayerData, (List<List<List<IntPoint>>> supportAreas,
                                         List<List<List<IntPoint>>> interfaceAreas)> layerToSupportData,
            List<SupportLayerData> allLayers,
            string baseFileName,
            SvgExportOptions options)
        {
            // Get info for file names
            var (directory, fileNameOnly, extension) = PrepareFilePathInfo(baseFileName);

            // Limit the number of layers to process
            var layersToProcess = layerToSupportData.Take(Math.Min(options.MaxLayersToShow, layerToSupportData.Count)).ToList();

            // Same flow as ExportIndividualLayers, but the per-layer writer puts the layer index
            // into the file name.
            int processedCount = 0;
            int successCount = 0;

            foreach (var entry in layersToProcess)
            {
                var layer = entry.Key;
                var supportData = entry.Value;

                try
                {
                    float zPosition = layer.AbsoluteZUM / 1000f;
                    int layerIndex = allLayers.IndexOf(layer);
                    // Without a valid index the file name cannot be formed, so the layer is
                    // skipped.
                    if (layerIndex < 0) continue;

                    if (ExportIndexedLayerToSvg(layer, supportData,
                        directory, fileNameOnly, extension,
                        options, layerIndex))
                    {
                        // Only successful writes are counted.
                        successCount++;
                    }

                    processedCount++;
                }
                catch (Exception)
                {
                    // A thrown layer is counted as processed and the loop moves on.
                    processedCount++;
                }
            }
        }

        /// <summary>
        /// Walks up to MaxLayersToShow layers and passes each layer's full three-part data to
        /// ExportSingleLayerInterfaceAreas. It counts successes, and it also counts layers that
        /// threw as processed.
        /// </summary>
        private static void ExportInterfaceAreasToSvg(
            Dictionary<SupportLayerData, (List<List<List<IntPoint>>> supportAreas,
                                         List<List<List<IntPoint>>> interfaceAreas,
                                         List<List<List<IntPoint>>> interfaceAreas2)> layerToSupportData,
            List<SupportLayerData> allLayers,
            string baseFileName,
            SvgExportOptions options)
        {
            // Get info for file names
            var (directory, fileNameOnly, extension) = PrepareFilePathInfo(baseFileName);

            // Limit the number of layers to process
            var layersToProcess = layerToSupportData.Take(Math.Min(options.MaxLayersToShow, layerToSupportData.Count)).ToList();

            int processedCount = 0;
            int successCount = 0;

            // Process layers
            foreach (var entry in layersToProcess)
            {
                var layer = entry.Key;
                var supportData = entry.Value;

                try
                {
                    float zPosition = layer.AbsoluteZUM / 1000f;
                    int layerIndex = allLayers.IndexOf(layer);
                    // A layer not found in allLayers is skipped and not counted.
                    if (layerIndex < 0) continue;

                    if (ExportSingleLayerInterfaceAreas(layer, supportData,
                        directory, fileNameOnly, extension,
                        options, layerIndex))
                    {
                        // Incremented only when the interface writer reports success.
                        successCount++;
                    }

                    processedCount++;
                }
                catch (Exception)
                {
                    // Exceptions from one layer are absorbed here so later layers still run.
                    processedCount++;
                }
            }
        }

        /// <summary>
        /// Splits the base path into name and extension and returns a "supports" folder beside it,
        /// creating that folder when needed. For example, "out/part.svg" yields ("out/supports",
        /// "part", ".svg"). A bare name such as "part.svg" has an empty directory, so the folder is
        /// relative to the working directory.
        /// </summary>
        private static (string directory, string fileNameOnly, string extension) PrepareFilePathInfo(string filePath)
        {
            string fileNameOnly = Path.GetFileNameWithoutExtension(filePath);
            string directory = Path.GetDirectoryName(filePath);
            // The extension keeps its leading dot, so it can be appended directly after "mm" in
            // the layer file names.
            string extension = Path.GetExtension(filePath);

            // Create a directory for individual layer files
            string layerDirectory = Path.Combine(directory, "supports");
            if (!Directory.Exists(layerDirectory))
            {
                Directory.CreateDirectory(layerDirectory);
            }

            return (layerDirectory, fileNameOnly, extension);
        }

        /// <summary>
        /// Writes one layer's support areas to "&lt;name&gt;_layer_&lt;z&gt;mm&lt;ext&gt;", where z
        /// is the layer height in millimetres. It returns false instead of throwing on any failure.
        /// </summary>
        private static bool ExportLayerToSvg(
            SupportLayerData layer,
            (List<List<List<IntPoint>>> supportAreas, List<List<List<IntPoint>>> interfaceAreas) supportData,
            string directory, string fileNameOnly, string extension,
            SvgExportOptions options, int layerIndex)
        {
            try
            {
                // AbsoluteZUM is divided by 1000 to convert micrometres to millimetres. For
                // example, 2500 gives 2.5, which the F2 format writes as "2.50", so the file
                // becomes "part_layer_2.50mm.svg".
                float zPosition = layer.AbsoluteZUM / 1000f;

                // Only the support areas are written; interface areas stay empty
                var supportOnlyData = (supportData.supportAreas, new List<List<List<IntPoint>>>());

                // Create filename for this layer
                string layerFileName = Path.Combine(directory,
                    $"{fileNameOnly}_layer_{zPosition:F2}mm{extension}");

                // Returns the two-part writer's result, which the caller counts as a success when
                // true.
                return ExportTwoPartSvg(layer, supportOnlyData, layerFileName, options, layerIndex, "Support Areas");
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Like ExportLayerToSvg, but the file name also carries the layer's index in allLayers,
        /// giving names such as "part_7_2.50mm.svg".
        /// </summary>
        private static bool ExportIndexedLayerToSvg(
            SupportLayerData layer,
            (List<List<List<IntPoint>>> supportAreas, List<List<List<IntPoint>>> interfaceAreas) supportData,
            string directory, string fileNameOnly, string extension,
            SvgExportOptions options, int layerIndex)
        {
            try
            {
                // Converts the micrometre height to millimetres for the name; for example, 1200
                // gives "1.20".
                float zPosition = layer.AbsoluteZUM / 1000f;

                // Only the support areas are written; interface areas stay empty
                var supportOnlyData = (supportData.supportAreas, new List<List<List<IntPoint>>>());

                // Create filename for this layer
                string layerFileName = Path.Combine(directory,
                    $"{fileNameOnly}_{layerIndex}_{zPosition:F2}mm{extension}");

                // The "Layer Support Areas" label is passed in place of the "Support Areas" used
                // by the non-indexed export.
                return ExportTwoPartSvg(layer, supportOnlyData, layerFileName, options, layerIndex, "Layer Support Areas");
            }
            catch (Exception)
            {
                // Any exception becomes false, so the calling loop sees a failed layer rather than
                // an exception.
                return false;
            }
        }
    }
}
