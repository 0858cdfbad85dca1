using System.Globalization;
using System.Text;
using MSClipperLib;

namespace Cyrinia.EntityFiller;

// The SVG writers of the support debug output that the exporters call and no fragment defines.
public static partial class SupportHelper
{
    private static string Svg(double value) => value.ToString("F2", CultureInfo.InvariantCulture);

    private static void AddSvgHeader(StringBuilder sb, double width, double height, SvgExportOptions options)
    {
        sb.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
        sb.AppendLine($"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{Svg(width)}\" height=\"{Svg(height)}\" viewBox=\"0 0 {Svg(width)} {Svg(height)}\">");
        sb.AppendLine($"<rect x=\"0\" y=\"0\" width=\"{Svg(width)}\" height=\"{Svg(height)}\" fill=\"{options.BackgroundColor}\" />");
    }

    private static void WriteSvgHeader(StringBuilder sb, double width, double height, SvgExportOptions options)
    {
        AddSvgHeader(sb, width, height, options);
    }

    /// <summary>The frame of the area the layers take, as a dashed rectangle.</summary>
    private static void AddBoundingBoxElement(StringBuilder sb, List<SupportLayerData> layers, BoundingBox2D bounds, SvgExportOptions options)
    {
        var scale = options.GetEffectiveScaleFactor();
        sb.AppendLine($"<rect x=\"20\" y=\"20\" width=\"{Svg(bounds.WidthMicrons * scale)}\" height=\"{Svg(bounds.HeightMicrons * scale)}\" fill=\"none\" stroke=\"gray\" stroke-dasharray=\"4,2\" stroke-width=\"{Svg(options.StrokeWidth)}\" />");
        sb.AppendLine($"<text x=\"20\" y=\"14\" font-size=\"10px\" fill=\"gray\">{layers?.Count ?? 0} layers, {Svg(bounds.WidthMM)} x {Svg(bounds.HeightMM)} mm</text>");
    }

    private static BoundingBox2D CalculateOverallBoundingBox(
        Dictionary<SupportLayerData, (List<List<List<IntPoint>>> supportAreas, List<List<List<IntPoint>>> interfaceAreas)> supportAreas,
        List<SupportLayerData> layers)
    {
        var all = new List<List<IntPoint>>();
        foreach (var value in supportAreas.Values)
        {
            all.AddRange(value.supportAreas?.SelectMany(island => island) ?? Enumerable.Empty<List<IntPoint>>());
            all.AddRange(value.interfaceAreas?.SelectMany(island => island) ?? Enumerable.Empty<List<IntPoint>>());
        }
        return BoundsOf(all, layers);
    }

    private static BoundingBox2D CalculateOverallBoundingBox(
        Dictionary<SupportLayerData, (List<List<List<IntPoint>>> supportAreas, List<List<List<IntPoint>>> interfaceAreas, List<List<List<IntPoint>>> interfaceAreas2)> supportAreas,
        List<SupportLayerData> layers)
    {
        var (support, interfaces, interfaces2) = CollectAllPolygons(supportAreas);
        return BoundsOf(support.Concat(interfaces).Concat(interfaces2).ToList(), layers);
    }

    private static BoundingBox2D BoundsOf(List<List<IntPoint>> polygons, List<SupportLayerData> layers)
    {
        var all = new List<List<IntPoint>>(polygons);
        if (layers != null)
            all.AddRange(layers.Where(l => l?.BorderInset0 != null).SelectMany(l => l.BorderInset0).SelectMany(island => island));

        var points = all.Where(p => p != null).SelectMany(p => p).ToList();
        if (points.Count == 0)
            return null;

        return BoundingBox2D.FromMicrons(points.Min(p => p.X), points.Min(p => p.Y), points.Max(p => p.X), points.Max(p => p.Y));
    }

    private static (List<List<IntPoint>> support, List<List<IntPoint>> interfaces, List<List<IntPoint>> interfaces2) CollectAllPolygons(
        Dictionary<SupportLayerData, (List<List<List<IntPoint>>> supportAreas, List<List<List<IntPoint>>> interfaceAreas, List<List<List<IntPoint>>> interfaceAreas2)> supportAreas)
    {
        var support = new List<List<IntPoint>>();
        var interfaces = new List<List<IntPoint>>();
        var interfaces2 = new List<List<IntPoint>>();
        foreach (var value in supportAreas.Values)
        {
            if (value.supportAreas != null) support.AddRange(value.supportAreas.SelectMany(island => island));
            if (value.interfaceAreas != null) interfaces.AddRange(value.interfaceAreas.SelectMany(island => island));
            if (value.interfaceAreas2 != null) interfaces2.AddRange(value.interfaceAreas2.SelectMany(island => island));
        }
        return (support, interfaces, interfaces2);
    }

    private static void AddUnionedRegions(StringBuilder sb, List<List<IntPoint>> polygons, BoundingBox2D bounds, string color,
        double opacity, double strokeWidth, double scale, string label)
    {
        WritePolygonGroup(sb, polygons, bounds, color, opacity, strokeWidth, scale, label, 20, 20);
    }

    /// <summary>A group of filled paths, one per polygon, shifted by the offsets and scaled from microns.</summary>
    private static void WritePolygonGroup(StringBuilder sb, List<List<IntPoint>> polygons, BoundingBox2D bounds, string color,
        double opacity, double strokeWidth, double scale, string label, double offsetX, double offsetY)
    {
        if (polygons == null || polygons.Count == 0)
            return;

        sb.AppendLine($"<g id=\"{label}\" fill=\"{color}\" fill-opacity=\"{Svg(opacity)}\" stroke=\"{color}\" stroke-width=\"{Svg(strokeWidth)}\">");
        foreach (var polygon in polygons.Where(p => p != null && p.Count >= 3))
        {
            var path = new StringBuilder("M ");
            foreach (var point in polygon)
                path.Append(Svg((point.X - bounds.Min.X) * scale + offsetX)).Append(',').Append(Svg((point.Y - bounds.Min.Y) * scale + offsetY)).Append(' ');
            path.Append('Z');
            sb.AppendLine($"<path d=\"{path}\" />");
        }
        sb.AppendLine("</g>");
    }

    private static void RenderPolygonsToSvg(StringBuilder sb, List<List<IntPoint>> polygons, BoundingBox2D bounds, string cssClass,
        double strokeWidth, double opacity, string color, double offsetX, double offsetY)
    {
        WritePolygonGroup(sb, polygons, bounds, color, opacity, strokeWidth, new SvgExportOptions().GetEffectiveScaleFactor(), cssClass, offsetX, offsetY);
    }

    /// <summary>A 10 mm scale bar.</summary>
    private static void WriteScale(StringBuilder sb, SvgExportOptions options, double x, double y)
    {
        var length = 10_000 * options.GetEffectiveScaleFactor();
        sb.AppendLine($"<line x1=\"{Svg(x)}\" y1=\"{Svg(y)}\" x2=\"{Svg(x + length)}\" y2=\"{Svg(y)}\" stroke=\"white\" stroke-width=\"2\" />");
        sb.AppendLine($"<text x=\"{Svg(x)}\" y=\"{Svg(y + 14)}\" font-size=\"10px\" fill=\"white\">10 mm</text>");
    }

    private static void WriteLayerInfo(StringBuilder sb, SupportLayerData layer, BoundingBox2D bounds, SvgExportOptions options,
        double scale, double offsetX, double offsetY)
    {
        sb.AppendLine($"<text x=\"{Svg(offsetX)}\" y=\"{Svg(offsetY - 24)}\" font-size=\"12px\" fill=\"white\">Layer {layer.LayerIndex}, Z {Svg(layer.AbsoluteZUM / 1000.0)} mm</text>");
        sb.AppendLine($"<text x=\"{Svg(offsetX)}\" y=\"{Svg(offsetY - 10)}\" font-size=\"10px\" fill=\"white\">{Svg(bounds.WidthMM)} x {Svg(bounds.HeightMM)} mm, scale {Svg(scale * 1000)} px/mm</text>");
    }

    private static void WriteSupportTwoPartSection(StringBuilder sb,
        (List<List<List<IntPoint>>> Areas, List<List<List<IntPoint>>> Interfaces) data, SvgExportOptions options,
        double xOffset, double yOffset, int layerNum)
    {
        var supportArea = SumLayerPolygonAreas(data.Areas, "support");
        var interfaceArea = SumLayerPolygonAreas(data.Interfaces, "interface");
        sb.AppendLine($"<rect x=\"{Svg(xOffset)}\" y=\"{Svg(yOffset)}\" width=\"180\" height=\"80\" fill=\"none\" stroke=\"white\" stroke-width=\"1\"/>");
        sb.AppendLine($"<text x=\"{Svg(xOffset + 10)}\" y=\"{Svg(yOffset + 18)}\" font-size=\"14px\" fill=\"white\">Layer {layerNum}</text>");
        sb.AppendLine($"<text x=\"{Svg(xOffset + 10)}\" y=\"{Svg(yOffset + 37)}\" font-size=\"10px\" fill=\"{options.SupportAreaColor}\">support ({supportArea.ToString("F1", CultureInfo.InvariantCulture)} mm²)</text>");
        sb.AppendLine($"<text x=\"{Svg(xOffset + 10)}\" y=\"{Svg(yOffset + 51)}\" font-size=\"10px\" fill=\"{options.InterfaceAreaColor}\">interface ({interfaceArea.ToString("F1", CultureInfo.InvariantCulture)} mm²)</text>");
        sb.AppendLine($"<text x=\"{Svg(xOffset + 10)}\" y=\"{Svg(yOffset + 67)}\" font-size=\"10px\" fill=\"white\">total ({(supportArea + interfaceArea).ToString("F1", CultureInfo.InvariantCulture)} mm²)</text>");
    }

    private static bool ExportSingleLayerInterfaceAreas(SupportLayerData layer,
        (List<List<List<IntPoint>>> supportAreas, List<List<List<IntPoint>>> interfaceAreas, List<List<List<IntPoint>>> interfaceAreas2) supportData,
        string directory, string fileNameOnly, string extension, SvgExportOptions options, int layerIndex)
    {
        var zPosition = layer.AbsoluteZUM / 1000f;
        var filePath = Path.Combine(directory, $"{fileNameOnly}_interface_{layerIndex}_{zPosition.ToString("F2", CultureInfo.InvariantCulture)}mm{extension}");
        return ExportThreePartSvg(layer, supportData, filePath, options, layerIndex, "interface");
    }
}

public static partial class SupportDiagnostics
{
    /// <summary>A text file next to the SVG files with the node counts of the smoothing stage per layer.</summary>
    private static void ExportSingleLayerInfo(string svgDirectory, SupportHelper.SmoothNodesResult result, List<SupportLayerData> layers)
    {
        var info = new StringBuilder();
        info.AppendLine($"Layers: {layers?.Count ?? 0}");
        info.AppendLine($"Smoothed nodes: {result.SmoothedNodeCount} of {result.OriginalNodeCount}");
        foreach (var pair in result.SmoothedNodesByLayer.OrderBy(p => p.Key))
        {
            var z = layers != null && pair.Key >= 0 && pair.Key < layers.Count ? layers[pair.Key].AbsoluteZUM / 1000.0 : double.NaN;
            info.AppendLine($"Layer {pair.Key} (Z {z.ToString("F3", CultureInfo.InvariantCulture)} mm): {pair.Value.Count} nodes");
        }
        File.WriteAllText(Path.Combine(svgDirectory, "layer_info.txt"), info.ToString(), Encoding.UTF8);
    }
}
