/*
 * Builds SVG markup for support structures. ExportToSvg, ExportToSvg2 and ExportToSvg3 each
 * replace null options with defaults and call ValidateExportArguments, which can create the output
 * directory as a side effect, then hand off to one export routine. ExportMergedLayers unions the
 * polygons of all layers, renders them over a header and an optional bounding box, adds statistics
 * and writes the file. AppendLayerPolygons and ComputeBounds read a layer's polygons by reflection
 * and divide integer point coordinates by 1000. Every markup fragment comes from
 * LocalizedStrings.cfs lookups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Cyrinia.LayersStruct;
using MSClipperLib;
using Cyrinia.SettingsDB;
using Cyrinia.Slicer;

namespace Cyrinia.EntityFiller
{
public static partial class SupportHelper
{
    /// <summary>
    /// Appends one layer's polygons as markup to the builder. Any exception is swallowed, so the
    /// builder keeps whatever was already appended, and the closing fragment is added only when the
    /// whole loop completes.
    /// </summary>
    private static void AppendLayerPolygons(StringBuilder builder, SupportLayerData layer)
    {
        try
        {
            builder.AppendLine(LocalizedStrings.cfs(19749));
            // The polygon list is found by reflection, using a property name from the lookup
            // table. If that property is missing, `?.` yields null. If it holds another type, `as`
            // yields null. Either way, no polygon markup is emitted.
            var polygons = layer.GetType().GetProperty(LocalizedStrings.cfs(19907))?.GetValue(layer) as List<List<List<IntPoint>>>;
            if (polygons != null)
            {
                foreach (var island in polygons)
                {
                    foreach (var polygon in island)
                    {
                        // A polygon with fewer than three points encloses no area, so it is
                        // skipped rather than emitted as a degenerate shape.
                        if (polygon.Count < 3)
                        {
                            continue;
                        }
                        builder.Append(LocalizedStrings.cfs(19926));
                        foreach (var point in polygon)
                        {
                            // Each coordinate is divided by 1000 and formatted with a format
                            // string from the lookup table. For example, X = 12500 becomes 12.5
                            // before formatting.
                            builder.Append((point.X / 1000.0).ToString(LocalizedStrings.cfs(19881)));
                            builder.Append(LocalizedStrings.cfs(19894));
                            builder.Append((point.Y / 1000.0).ToString(LocalizedStrings.cfs(19881)));
                            builder.Append(LocalizedStrings.cfs(19843));
                        }
                        builder.AppendLine(LocalizedStrings.cfs(19841));
                    }
                }
            }
            builder.AppendLine(LocalizedStrings.cfs(19864));
        }
        catch
        {
        }
    }
    private static void AppendNodeLegend(StringBuilder builder, (double minX, double minY, double maxX, double maxY) bounds, List<SupportHelper.SupportNode> nodes)
    {
        // The legend is anchored 30 units left of the right edge and 5 below the top of the
        // bounds. Each row steps down 3 units, and the background rect starts 2 units above and to
        // the left of the anchor.
        var left = bounds.maxX - 30;
        var top = bounds.minY + 5;
        builder.AppendLine(LocalizedStrings.cfs(20294));
        builder.Append(LocalizedStrings.cfs(20206)).Append(left - 2).Append(LocalizedStrings.cfs(20160)).Append(top - 2).Append(LocalizedStrings.cfs(20130)).AppendLine(LocalizedStrings.cfs(20101));
        var line = 0;
        var branchCount = nodes.Count(node => node.NodeType == TreeNodeType.Branch);
        var mainStemCount = nodes.Count(node => node.NodeType == TreeNodeType.MainStem);
        var rootCount = nodes.Count(node => node.NodeType == TreeNodeType.Root);
        // Tips are counted by IsTip, independently of NodeType, so a tip node is also counted in
        // its type's row.
        var tipCount = nodes.Count(node => node.IsTip);

        builder.Append(LocalizedStrings.cfs(20236)).Append(left).Append(LocalizedStrings.cfs(20160)).Append(top + line++ * 3).Append(LocalizedStrings.cfs(20411)).Append(nodes.Count).AppendLine(LocalizedStrings.cfs(20368));
        builder.Append(LocalizedStrings.cfs(20236)).Append(left).Append(LocalizedStrings.cfs(20160)).Append(top + line++ * 3).Append(LocalizedStrings.cfs(18678)).Append(branchCount).AppendLine(LocalizedStrings.cfs(20368));
        builder.Append(LocalizedStrings.cfs(20236)).Append(left).Append(LocalizedStrings.cfs(20160)).Append(top + line++ * 3).Append(LocalizedStrings.cfs(18508)).Append(mainStemCount).AppendLine(LocalizedStrings.cfs(20368));
        builder.Append(LocalizedStrings.cfs(20236)).Append(left).Append(LocalizedStrings.cfs(20160)).Append(top + line++ * 3).Append(LocalizedStrings.cfs(18461)).Append(rootCount).AppendLine(LocalizedStrings.cfs(20368));
        builder.Append(LocalizedStrings.cfs(20236)).Append(left).Append(LocalizedStrings.cfs(20160)).Append(top + line++ * 3).Append(LocalizedStrings.cfs(18638)).Append(tipCount).AppendLine(LocalizedStrings.cfs(20368));
        line++;

        // Each swatch is drawn 0.5 above its label's baseline. The label is offset 2 further
        // right. With top = 15 the three swatch/label pairs land at 32.5/33, 35.5/36 and 38.5/39.
        builder.Append(LocalizedStrings.cfs(18470)).Append(left + 2).Append(LocalizedStrings.cfs(18473)).Append(top + line * 3 - 0.5).AppendLine(LocalizedStrings.cfs(18482));
        builder.Append(LocalizedStrings.cfs(20236)).Append(left + 4).Append(LocalizedStrings.cfs(20160)).Append(top + line++ * 3).AppendLine(LocalizedStrings.cfs(20477));
        builder.Append(LocalizedStrings.cfs(18470)).Append(left + 2).Append(LocalizedStrings.cfs(18473)).Append(top + line * 3 - 0.5).AppendLine(LocalizedStrings.cfs(18568));
        builder.Append(LocalizedStrings.cfs(20236)).Append(left + 4).Append(LocalizedStrings.cfs(20160)).Append(top + line++ * 3).AppendLine(LocalizedStrings.cfs(20242));
        builder.Append(LocalizedStrings.cfs(18470)).Append(left + 2).Append(LocalizedStrings.cfs(18473)).Append(top + line * 3 - 0.5).AppendLine(LocalizedStrings.cfs(18595));
        builder.Append(LocalizedStrings.cfs(20236)).Append(left + 4).Append(LocalizedStrings.cfs(20160)).Append(top + line++ * 3).AppendLine(LocalizedStrings.cfs(18534));
        builder.AppendLine(LocalizedStrings.cfs(18497));
    }
    /// <summary>
    /// Returns the extent of all node positions and layer polygon points, each divided by 1000.
    /// With no nodes and no readable polygons, the sentinel extremes remain: min is double.MaxValue
    /// and max is double.MinValue.
    /// </summary>
    private static (double minX, double minY, double maxX, double maxY) ComputeBounds(List<SupportHelper.SupportNode> nodes, SupportLayerData layer)
    {
        var minX = double.MaxValue;
        var minY = double.MaxValue;
        var maxX = double.MinValue;
        var maxY = double.MinValue;
        foreach (var node in nodes)
        {
            var x = node.Position.X / 1000.0;
            var y = node.Position.Y / 1000.0;
            minX = Math.Min(minX, x);
            minY = Math.Min(minY, y);
            maxX = Math.Max(maxX, x);
            maxY = Math.Max(maxY, y);
        }
        try
        {
            // This uses a different property-name key than AppendLayerPolygons. Reflection errors
            // are discarded, so node positions alone still produce a result.
            var property = layer.GetType().GetProperty(LocalizedStrings.cfs(18802));
            if (property != null)
            {
                var polygons = property.GetValue(layer) as List<List<List<IntPoint>>>;
                if (polygons != null)
                {
                    foreach (var island in polygons)
                    {
                        foreach (var polygon in island)
                        {
                            foreach (var point in polygon)
                            {
                                var x = point.X / 1000.0;
                                var y = point.Y / 1000.0;
                                minX = Math.Min(minX, x);
                                minY = Math.Min(minY, y);
                                maxX = Math.Max(maxX, x);
                                maxY = Math.Max(maxY, y);
                            }
                        }
                    }
                }
            }
        }
        catch
        {
        }
        return (minX, minY, maxX, maxY);
    }
    public static void ExportToSvg(Dictionary<SupportLayerData, (List<List<List<IntPoint>>> supportAreas, List<List<List<IntPoint>>> interfaceAreas)> supportAreas, List<SupportLayerData> layers, string svgFilePath, SupportHelper.SvgExportOptions options = null)
    {
        // Callers may omit options. The defaults are created before validation, so
        // options.IsValid() is never called on null.
        options ??= new SupportHelper.SvgExportOptions();
        try
        {
            if (!ValidateExportArguments(supportAreas, layers, svgFilePath, options))
            {
                return;
            }
            ExportMergedLayers(supportAreas, layers, svgFilePath, options);
        }
        catch (Exception)
        {
            throw;
        }
    }
    public static void ExportToSvg3(Dictionary<SupportLayerData, (List<List<List<IntPoint>>> supportAreas, List<List<List<IntPoint>>> interfaceAreas)> supportAreas, List<SupportLayerData> layers, string svgFilePath, SupportHelper.SvgExportOptions options = null)
    {
        options ??= new SupportHelper.SvgExportOptions();
        try
        {
            if (!ValidateExportArguments(supportAreas, layers, svgFilePath, options))
            {
                return;
            }
            // This overload differs from ExportToSvg only in dispatching to ExportIndividualLayers
            // instead of ExportMergedLayers.
            ExportIndividualLayers(supportAreas, layers, svgFilePath, options);
        }
        catch (Exception)
        {
            throw;
        }
    }
    public static void ExportToSvg2(Dictionary<SupportLayerData, (List<List<List<IntPoint>>> supportAreas, List<List<List<IntPoint>>> interfaceAreas, List<List<List<IntPoint>>> visualizationNodes)> supportAreas, List<SupportLayerData> layers, string svgFilePath, SupportHelper.SvgExportOptions options = null)
    {
        options ??= new SupportHelper.SvgExportOptions();
        try
        {
            if (!ValidateExportArguments(supportAreas, layers, svgFilePath, options))
            {
                return;
            }
            // When ShowLayerSeparately is set, the three-part data goes to
            // ExportInterfaceAreasToSvg. Otherwise it goes to ExportSupportAreasToSvg.
            if (options.ShowLayerSeparately)
            {
                ExportInterfaceAreasToSvg(supportAreas, layers, svgFilePath, options);
                return;
            }
            ExportSupportAreasToSvg(supportAreas, layers, svgFilePath, options);
        }
        catch (Exception)
        {
            throw;
        }
    }
    /// <summary>
    /// The checks short-circuit from left to right, so later checks run only if earlier ones pass.
    /// A bare file name has an empty directory part and passes as-is. An existing directory passes.
    /// Otherwise the directory is created, and a failure there throws out through the caller's
    /// rethrow rather than returning false.
    /// </summary>
    private static bool ValidateExportArguments(Dictionary<SupportLayerData, (List<List<List<IntPoint>>> supportAreas, List<List<List<IntPoint>>> interfaceAreas)> supportAreas, List<SupportLayerData> layers, string svgFilePath, SupportHelper.SvgExportOptions options)
    {
        return supportAreas != null && supportAreas.Count != 0 && layers != null && layers.Count != 0 && !string.IsNullOrWhiteSpace(svgFilePath) && options.IsValid() && (string.IsNullOrEmpty(Path.GetDirectoryName(svgFilePath)) || Directory.Exists(Path.GetDirectoryName(svgFilePath)) || Directory.CreateDirectory(Path.GetDirectoryName(svgFilePath)) != null);
    }
    /// <summary>
    /// Applies the same rules as the two-part overload, for dictionaries that also carry
    /// visualizationNodes.
    /// </summary>
    private static bool ValidateExportArguments(Dictionary<SupportLayerData, (List<List<List<IntPoint>>> supportAreas, List<List<List<IntPoint>>> interfaceAreas, List<List<List<IntPoint>>> visualizationNodes)> supportAreas, List<SupportLayerData> layers, string svgFilePath, SupportHelper.SvgExportOptions options)
    {
        return supportAreas != null && supportAreas.Count != 0 && layers != null && layers.Count != 0 && !string.IsNullOrWhiteSpace(svgFilePath) && options.IsValid() && (string.IsNullOrEmpty(Path.GetDirectoryName(svgFilePath)) || Directory.Exists(Path.GetDirectoryName(svgFilePath)) || Directory.CreateDirectory(Path.GetDirectoryName(svgFilePath)) != null);
    }
    private static void ExportMergedLayers(Dictionary<SupportLayerData, (List<List<List<IntPoint>>> supportAreas, List<List<List<IntPoint>>> interfaceAreas)> supportAreas, List<SupportLayerData> layers, string svgFilePath, SupportHelper.SvgExportOptions options)
    {
        var bounds = CalculateOverallBoundingBox(supportAreas, layers);
        // Without valid bounds, nothing is written, and the method returns without an error.
        if (bounds == null || !bounds.IsValid)
        {
            return;
        }
        var svg = new StringBuilder();
        var scale = options.GetEffectiveScaleFactor();
        // The canvas is the scaled extent plus 40, but never below the configured minimum. For
        // example, WidthMicrons 500 with scale 0.5 gives 290. With MinSvgWidth 400, the width
        // becomes 400.
        var width = Math.Max(bounds.WidthMicrons * scale + 40, options.MinSvgWidth);
        var height = Math.Max(bounds.HeightMicrons * scale + 40, options.MinSvgHeight);
        AddSvgHeader(svg, width, height, options);
        if (options.ShowBoundingBox)
        {
            AddBoundingBoxElement(svg, layers, bounds, options);
        }
        var merged = MergeLayerPolygons(supportAreas);
        var allSupport = merged.Item1;
        var allInterface = merged.Item2;
        // Unioning the polygons of all layers collapses overlapping areas from different layers
        // into single outlines before rendering.
        var supportUnion = SupportHelper.GeometryUtils.UnionPolygons(allSupport);
        var interfaceUnion = SupportHelper.GeometryUtils.UnionPolygons(allInterface);
        if (supportUnion.Count > 0)
        {
            // Support is rendered before interface. Later SVG elements paint over earlier ones, so
            // interface areas appear on top where they overlap.
            RenderPolygons(svg, supportUnion, bounds, options.SupportAreaColor, options.SupportAreaOpacity, options.StrokeWidth, scale, LocalizedStrings.cfs(18714));
        }
        if (interfaceUnion.Count > 0)
        {
            RenderPolygons(svg, interfaceUnion, bounds, options.InterfaceAreaColor, options.InterfaceAreaOpacity, options.StrokeWidth, scale, LocalizedStrings.cfs(18924));
        }
        // The statistics block is placed 200 units left of the canvas's right edge and 30 down.
        // With a narrow canvas, this x can be small or negative.
        WriteSupportStatistics(svg, supportAreas, width - 200, 30);
        // The closing fragment must come after all content so the document ends after every
        // element. Only then is the text written to disk.
        svg.AppendLine(LocalizedStrings.cfs(18940));
        WriteFileSafely(svgFilePath, svg.ToString());
    }
}
}
