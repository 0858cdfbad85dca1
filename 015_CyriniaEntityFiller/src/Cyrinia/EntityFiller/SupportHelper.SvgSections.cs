/*
 * Appends SVG fragments for a support preview to a shared StringBuilder: a block of outlined and
 * colored rectangles, panels for single layers and for macrolayers that print polygon counts and
 * summed areas, and a closing statistics block. Each method takes the builder plus x and y offsets
 * and writes absolutely positioned elements, so the caller decides where each block sits and in
 * what order the blocks appear. Areas come from SumLayerPolygonAreas and the statistics helpers,
 * and colors and opacities for the support and interface entries come from SvgExportOptions.
 * Elements are built with FormattableString.Invariant, so numeric attributes such as the offsets
 * are written with a period decimal separator whatever the current culture.
 */
using MSClipperLib;
using System;
using System.Collections.Generic;
using System.Text;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        /// <summary>
        /// Draws a fixed-size block at (xOffset, yOffset): an outline, a filled band, then two
        /// rows, each a 12-unit colored swatch with a bar to its right. Only the swatch colors and
        /// opacities depend on options; every size is hard-coded.
        /// </summary>
        private static void AddSupportDepositoryPlatform(StringBuilder supportSvg, SvgExportOptions options, double xOffset, double yOffset)
        {
            supportSvg.AppendLine("; SUPPORT DEPOSITORY PLATFORM");

            // Platform dimensions (mirroring marker dimensions)
            double markerWidth = 150;
            double markerDepth = 70;

            // Build plate marker
            supportSvg.AppendLine(FormattableString.Invariant($"<rect x=\"{xOffset}\" y=\"{yOffset}\" width=\"{markerWidth}\" height=\"{markerDepth}\" fill=\"none\" stroke=\"white\" stroke-width=\"1.0\" />"));
            // The filled band starts 15 below the outline's top and 10 in from its left edge.
            double markerYPos = yOffset + 15.0;
            supportSvg.AppendLine(FormattableString.Invariant($"<rect x=\"{xOffset + 10.0}\" y=\"{markerYPos}\" width=\"180\" height=\"68\" fill=\"#A57CFF\" stroke=\"#A57CFF\" stroke-width=\"1.0\" />"));

            // Support frame at Z=30.0
            double supportFrameYPos = yOffset + 30.0;
            // The bar beside this swatch starts at x + 27 (10 margin, 12 swatch, 5 gap) and 2
            // above the swatch's bottom edge, so yOffset 0 puts the swatch at 30 and the bar at
            // 40.
            supportSvg.AppendLine(FormattableString.Invariant($"<rect x=\"{xOffset + 10.0}\" y=\"{supportFrameYPos}\" width=\"12\" height=\"12\" fill=\"{options.SupportAreaColor}\" fill-opacity=\"{options.SupportAreaOpacity}\"/>"));
            supportSvg.AppendLine(FormattableString.Invariant($"<rect x=\"{xOffset + 10.0 + 12 + 5}\" y=\"{supportFrameYPos + 12 - 2}\" width=\"156\" height=\"54\" fill=\"#333333\" stroke=\"#444444\" stroke-width=\"1.0\" />"));

            // Interface layer area at Z=48.0
            double interfaceAreaYPos = yOffset + 30.0 + 18;
            // This row sits 18 below the support row: with yOffset 0 the swatch is at 48 and its
            // bar at 58.
            supportSvg.AppendLine(FormattableString.Invariant($"<rect x=\"{xOffset + 10.0}\" y=\"{interfaceAreaYPos}\" width=\"12\" height=\"12\" fill=\"{options.InterfaceAreaColor}\" fill-opacity=\"{options.InterfaceAreaOpacity}\"/>"));
            supportSvg.AppendLine(FormattableString.Invariant($"<rect x=\"{xOffset + 10.0 + 12 + 5}\" y=\"{interfaceAreaYPos + 12 - 2}\" width=\"180\" height=\"68\" fill=\"#FFCC7C\" stroke=\"#FFCC7C\" stroke-width=\"1.0\" />"));
            supportSvg.AppendLine();
        }

        /// <summary>
        /// Draws one 180 by 110 panel for a single layer, where Item1 of data holds the support
        /// polygon sets and Item2 the interface ones; layerNum is printed after "S" in the heading.
        /// </summary>
        private static void AddSupportLayerVisualization(
            StringBuilder supportSvg, 
            (List<List<List<IntPoint>>>, List<List<List<IntPoint>>>) data, 
            SvgExportOptions options, double xOffset, double yOffset, int layerNum)
        {

            // The two areas are summed separately and totalArea is their sum, so the printed total
            // equals support plus interface before each is rounded to one decimal.
            var supportArea = SumLayerPolygonAreas(data.Item1, "support");
            var interfaceArea = SumLayerPolygonAreas(data.Item2, "interface");
            var totalArea = supportArea + interfaceArea;
            supportSvg.AppendLine();
            // Layer frame
            supportSvg.AppendLine(FormattableString.Invariant($"<rect x=\"{xOffset}\" y=\"{yOffset}\" width=\"180\" height=\"110\" fill=\"none\" stroke=\"white\" stroke-width=\"1\"/>"));
            // Support layer label
            double layerLabelYPos = yOffset + 18;
            // Baselines then step down by 19, 14, 16, 14 and 16: with yOffset 0 they sit at 18,
            // 37, 51, 67, 81 and 97, all inside the 110-high frame, so changing a step means
            // checking that the last line still fits.
            supportSvg.AppendLine(FormattableString.Invariant($"<text x=\"{xOffset + 10.0}\" y=\"{layerLabelYPos}\" font-size=\"14px\" fill=\"white\">Layer S{layerNum}</text>"));
            // Both count lines print Count of the outer lists, which is how many polygon sets the
            // layer has, not how many IntPoint vertices they contain.
            layerLabelYPos += 19;
            // Statistic texts for support layer
            supportSvg.AppendLine(FormattableString.Invariant($"<text x=\"{xOffset + 10.0}\" y=\"{layerLabelYPos}\" font-size=\"10px\" fill=\"white\">support: {data.Item1.Count} points</text>"));
            layerLabelYPos += 14;
            supportSvg.AppendLine(FormattableString.Invariant($"<text x=\"{xOffset + 10.0}\" y=\"{layerLabelYPos}\" font-size=\"10px\" fill=\"white\">tips: {data.Item2.Count} points</text>"));
            layerLabelYPos += 16;
            // The area lines use the same option colors as the swatches in the platform block, so
            // each figure matches its swatch.
            supportSvg.AppendLine(FormattableString.Invariant($"<text x=\"{xOffset + 10.0}\" y=\"{layerLabelYPos}\" font-size=\"10px\" fill=\"{options.SupportAreaColor}\">support ({supportArea.ToString("F1")} mm²)</text>"));
            layerLabelYPos += 14;
            supportSvg.AppendLine(FormattableString.Invariant($"<text x=\"{xOffset + 10.0}\" y=\"{layerLabelYPos}\" font-size=\"10px\" fill=\"{options.InterfaceAreaColor}\">interface ({interfaceArea.ToString("F1")} mm²)</text>"));
            layerLabelYPos += 16;
            supportSvg.AppendLine(FormattableString.Invariant($"<text x=\"{xOffset + 10.0}\" y=\"{layerLabelYPos}\" font-size=\"10px\" fill=\"white\">total ({totalArea.ToString("F1")} mm²)</text>"));
            supportSvg.AppendLine();
        }

        // Helper method to add macrolayer support visualization
        private static void WriteSupportThreePartSection(
            StringBuilder supportSvg,
            (List<List<List<IntPoint>>>, List<List<List<IntPoint>>>, List<List<List<IntPoint>>>) data,
            SvgExportOptions options,
            double xOffset,
            double yOffset,
            int layerNum)
        {
            // Uses the same frame, heading offset and baseline steps as the single-layer panel,
            // with "Macrolayer" in the heading; the printed support, interface and total figures
            // come from Item1 and Item2.
            var supportArea = SumLayerPolygonAreas(data.Item1, "support");
            var interfaceArea = SumLayerPolygonAreas(data.Item2, "interface");
            SumLayerPolygonAreas(data.Item3, "interface origin");
            var totalArea = supportArea + interfaceArea;
            supportSvg.AppendLine();

            // Macrolayer frame
            supportSvg.AppendLine(FormattableString.Invariant($"<rect x=\"{xOffset}\" y=\"{yOffset}\" width=\"180\" height=\"110\" fill=\"none\" stroke=\"white\" stroke-width=\"1\"/>"));
            // Support layer label
            double layerLabelYPos = yOffset + 18;
            supportSvg.AppendLine(FormattableString.Invariant($"<text x=\"{xOffset + 10.0}\" y=\"{layerLabelYPos}\" font-size=\"14px\" fill=\"white\">Macrolayer S{layerNum}</text>"));
            layerLabelYPos += 19;
            // Statistic texts for support layer
            supportSvg.AppendLine(FormattableString.Invariant($"<text x=\"{xOffset + 10.0}\" y=\"{layerLabelYPos}\" font-size=\"10px\" fill=\"white\">support: {data.Item1.Count} points</text>"));
            layerLabelYPos += 14;
            supportSvg.AppendLine(FormattableString.Invariant($"<text x=\"{xOffset + 10.0}\" y=\"{layerLabelYPos}\" font-size=\"10px\" fill=\"white\">tips: {data.Item2.Count} points</text>"));
            layerLabelYPos += 16;
            supportSvg.AppendLine(FormattableString.Invariant($"<text x=\"{xOffset + 10.0}\" y=\"{layerLabelYPos}\" font-size=\"10px\" fill=\"{options.SupportAreaColor}\">support ({supportArea.ToString("F1")} mm²)</text>"));
            layerLabelYPos += 14;
            supportSvg.AppendLine(FormattableString.Invariant($"<text x=\"{xOffset + 10.0}\" y=\"{layerLabelYPos}\" font-size=\"10px\" fill=\"{options.InterfaceAreaColor}\">interface ({interfaceArea.ToString("F1")} mm²)</text>"));
            layerLabelYPos += 16;
            supportSvg.AppendLine(FormattableString.Invariant($"<text x=\"{xOffset + 10.0}\" y=\"{layerLabelYPos}\" font-size=\"10px\" fill=\"white\">total ({totalArea.ToString("F1")} mm²)</text>"));

            supportSvg.AppendLine();
        }

        /// <summary>
        /// Writes one summary text block at (xOffset, yOffset) covering every layer in the
        /// dictionary.
        /// </summary>
        private static void WriteSupportStatistics( StringBuilder supportSvg, Dictionary<SupportLayerData, (List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)> data, double xOffset, double yOffset)
        {
            // Calculate statistics
            var TotalSupportArea = CalculateTotalArea2(data, false);
            // The boolean passed to CalculateTotalArea2 selects which total is returned: false
            // feeds the support line, true the interface line, and TotalArea adds the two.
            var TotalInterfaceArea = CalculateTotalArea2(data, true);
            var TotalArea = TotalSupportArea + TotalInterfaceArea;
            // TotalLayers and the per-layer average come from a separate statistics pass over the
            // same dictionary; the printed average is read from that result, not derived from
            // TotalArea here.
            var stats = CalculateSupportStatistics(data);

            // Statistics header
            supportSvg.AppendLine(FormattableString.Invariant($"<text x=\"{xOffset}\" y=\"{yOffset}\" font-size=\"12px\" fill=\"white\">"));
            // Each tspan resets x to the left edge and moves down with dy: the heading uses dy 0
            // so it sits on yOffset, and each later line is 16 lower, so yOffset 500 gives
            // baselines 500, 516, 532, 548, 564 and 580.
            supportSvg.AppendLine(FormattableString.Invariant($"<tspan x=\"{xOffset}\" dy=\"0\">SUPPORT STATISTICS</tspan>"));
            supportSvg.AppendLine(FormattableString.Invariant($"<tspan x=\"{xOffset}\" dy=\"16\">Total Layer: {stats.TotalLayers}</tspan>"));

            // Support area stats
            supportSvg.AppendLine(FormattableString.Invariant($"<tspan x=\"{xOffset}\" dy=\"16\">Total support area: {TotalSupportArea.ToString("F1")} mm²</tspan>"));
            // Interface area stats
            supportSvg.AppendLine(FormattableString.Invariant($"<tspan x=\"{xOffset}\" dy=\"16\">Total interface area: {TotalInterfaceArea.ToString("F1")} mm²</tspan>"));
            supportSvg.AppendLine(FormattableString.Invariant($"<tspan x=\"{xOffset}\" dy=\"16\">Total area: {TotalArea.ToString("F1")} mm²</tspan>"));
            supportSvg.AppendLine(FormattableString.Invariant($"<tspan x=\"{xOffset}\" dy=\"16\">Average per layer: {stats.AverageTotalAreaPerLayerMM2.ToString("F1")} mm²</tspan>"));
            // Closes the single text element opened above, so every tspan line has to be written
            // before this.
            supportSvg.AppendLine("</text>");
        }
    }
}
