/*
 * Builds support-generation geometry helpers and a debug view, all resting on Clipper integer
 * paths. A contour can have areas cut out of it, and a Clipper PolyTree can be flattened into
 * groups of contours. Avoidance layers are processed in parallel into per-layer avoid and
 * no-support-model areas, and a smoothing result is scored by its average node count. A layer's
 * support nodes, links and polygons can also be written out as an SVG file for inspection.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.SettingsDB.Models;
using MSClipperLib;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        // 計算輪廓與其他區域的差集
        private static ExPolygons SubtractAreas(ExPolygon polygon, List<List<IntPoint>> areas, GeometryUtils.ApplySafetyOffset safetyOffset)
        {
            // Only the outer contour goes in as the subject, so any holes of the polygon take no
            // part in the difference.
            var subject = new List<List<IntPoint>> { polygon.contour };
            // Each clip path is copied into a new list, so the caller's area lists are not passed
            // to Clipper directly.
            var clip = areas.Select(path => path.ToList()).ToList();
            // Non-zero filling makes overlapping clip areas act as their union, so a point covered
            // by two areas is removed once.
            return GeometryUtils.ClipperEx<List<IntPoint>, List<IntPoint>>(ClipType.ctDifference, subject, clip, safetyOffset, PolyFillType.pftNonZero);
        }

        // 從PolyTree中提取多邊形
        private static List<List<List<IntPoint>>> ExtractPolygons(PolyTree tree)
        {
            var result = new List<List<List<IntPoint>>>();
            if (tree == null || tree.ChildCount == 0) return result;

            // Each top-level node of the tree becomes one group, holding its own contour followed
            // by all its descendants' contours.
            foreach (var child in tree.Childs)
            {
                var contours = new List<List<IntPoint>>();
                CollectContours(child, contours);
                // A top-level node whose whole subtree has only degenerate contours yields no
                // group at all.
                if (contours.Count > 0)
                {
                    result.Add(contours);
                }
            }
            return result;
        }

        // 遞迴提取所有子節點的輪廓
        private static void CollectContours(PolyNode node, List<List<IntPoint>> contours)
        {
            if (node == null) return;
            // Contours with fewer than three points cannot enclose an area and are skipped, but
            // their children are still visited.
            if (node.Contour != null && node.Contour.Count >= 3) { contours.Add(node.Contour); }
            
            foreach (var child in node.Childs)
            {
                CollectContours(child, contours);
            }
        }

        private static Dictionary<SupportLayerData, (List<List<List<IntPoint>>> AvoidAreas, List<List<List<IntPoint>>> ModelAreaInNoSupport)> BuildAvoidanceAreas(Dictionary<int, AvoidanceLayer> avoidanceLayers, List<SupportLayerData> layers, SessionSet session, Action<double> progress = null)
        {
            var processor = new LayerProcessor();
            processor.Layers = layers;
            processor.ProgressCallback = progress;
            processor.Results = new ConcurrentDictionary<SupportLayerData, (List<List<List<IntPoint>>> AvoidAreas, List<List<List<IntPoint>>> ModelAreaInNoSupport)>();
            // An empty dictionary is returned when there are no avoidance layers or no support
            // layers, before any parallel work starts.
            if (avoidanceLayers == null || !avoidanceLayers.Any() || processor.Layers == null || processor.Layers.Count == 0) return new Dictionary<SupportLayerData, (List<List<List<IntPoint>>> AvoidAreas, List<List<List<IntPoint>>> ModelAreaInNoSupport)>();

            // The offset falls back to 100 when there is no session or profile.
            processor.OffsetDelta = session?.Profile?.SupportEWUMInterface ?? 100;
            processor.JoinType = 10;
            processor.ErrorCount = 0;
            processor.ProcessedCount = 0;
            processor.LayerTotal = avoidanceLayers.Count;
            processor.ReportedCount = 0;

            // The layer pairs are copied to a list first, and each pair is handed to ProcessLayer
            // on a worker thread. Results go into the concurrent dictionary.
            Parallel.ForEach(avoidanceLayers.ToList(), new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount }, processor.ProcessLayer);

            // The concurrent results are copied into an ordinary dictionary once every worker has
            // finished.
            return new Dictionary<SupportLayerData, (List<List<List<IntPoint>>> AvoidAreas, List<List<List<IntPoint>>> ModelAreaInNoSupport)>(processor.Results);
        }

        // 計算平滑化結果評分
        private static double AverageNodesPerLayer(SmoothNodesResult smoothResult)
        {
            if (smoothResult?.SmoothedNodesByLayer == null || smoothResult.SmoothedNodesByLayer.Count == 0) return 0;
            int totalNodes = 0, layerCount = 0;
            foreach (var layer in smoothResult.SmoothedNodesByLayer)
            {
                // Null layers are skipped. Empty layers add nothing to the total and are not
                // counted, so only layers that hold nodes form the divisor. For example, layers
                // with 4, 0 and 2 nodes give 6 / 2 = 3.
                if (layer.Value != null) { totalNodes += layer.Value.Count; if (layer.Value.Count > 0) layerCount++; }
            }
            return layerCount > 0 ? (double)totalNodes / layerCount : 0;
        }

        // 將支撐節點數據保存到文件
        private static void SaveNodesSvg(string filePath, List<SupportNode> nodes, SupportLayerData layer, int layerIndex)
        {
            try
            {
                var svg = new System.Text.StringBuilder();
                var (minX, minY, maxX, maxY) = ComputeBounds(nodes, layer);
                // A 20-unit margin is left on each side. For example, minX 0 and maxX 100 give a
                // width of 140, with the view box starting at -20.
                double width = maxX - minX + 40, height = maxY - minY + 40;
                svg.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                svg.AppendLine(FormattableString.Invariant($"<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" width=\"{width}\" height=\"{height}\" viewBox=\"{minX - 20} {minY - 20} {width} {height}\">"));
                svg.AppendLine(FormattableString.Invariant($"<rect x=\"{minX - 20}\" y=\"{minY - 20}\" width=\"{width}\" height=\"{height}\" fill=\"white\" stroke=\"black\" stroke-width=\"1\" />"));
                svg.AppendLine(FormattableString.Invariant($"<text x=\"{minX}\" y=\"{minY - 5}\" font-size=\"3\" fill=\"black\">Layer {layerIndex}: {nodes.Count} nodes, {nodes.Count(DelegateCache.Instance.IsCountedNode)} counted</text>"));

                AppendLayerPolygons(svg, layer);
                svg.AppendLine("<!-- 支持點連接 -->");
                foreach (var node in nodes)
                {
                    // A link is drawn only when both the node and its parent are valid.
                    if (node.Parent != null && node.Valid && node.Parent.Valid)
                    {
                        string color = node.Valid ? "rgba(0,0,255,0.2)" : "rgba(255,0,0,0.2)";
                        // Positions are divided by 1000 to turn integer coordinates into SVG
                        // units.
                        svg.AppendLine(FormattableString.Invariant($"<line x1=\"{node.Position.X / 1000.0}\" y1=\"{node.Position.Y / 1000.0}\" x2=\"{node.Parent.Position.X / 1000.0}\" y2=\"{node.Parent.Position.Y / 1000.0}\" stroke=\"{color}\" stroke-width=\"0.5\" />"));
                    }
                }
                svg.AppendLine();
                svg.AppendLine("<!-- 支持節點 -->");

                var typedNodes = nodes.Where(DelegateCache.Instance.IsTypedNode).ToList();
                var plainNodes = nodes.Where(DelegateCache.Instance.IsPlainNode).ToList();
                var markedNodes = nodes.Where(DelegateCache.Instance.IsMarkedNode).ToList();

                // Plain nodes are drawn first, then typed nodes, then marked nodes, so later
                // groups appear on top.
                foreach (var node in plainNodes)
                {
                    AppendNodeSvg(svg, node, "gray", 0.3, false);
                }
                foreach (var node in typedNodes)
                {
                    // A typed node is skipped when its parent has merged neighbours. A node with
                    // no parent is always drawn.
                    if (!(node.Parent?.MergedNeighbors?.Count > 0))
                    {
                        AppendNodeSvg(svg, node, GetNodeColor(node), 0.6, false);
                    }
                }
                foreach (var node in markedNodes)
                {
                    // Only valid marked nodes are drawn, with a highlight ring.
                    if (node.Valid)
                    {
                        AppendNodeSvg(svg, node, "orange", 0.8, true);
                    }
                }
                svg.AppendLine();
                svg.AppendLine("</svg>");
                System.IO.File.WriteAllText(filePath, svg.ToString());
            }
            catch (Exception) { }
        }

        // 將單個節點信息寫入 SVG
        private static void AppendNodeSvg(System.Text.StringBuilder svg, SupportNode node, string color, double opacity, bool highlight = false)
        {
            double x = node.Position.X / 1000.0;
            double y = node.Position.Y / 1000.0;
            // A floor of 0.3 keeps nodes with zero or tiny radius visible. The radius is used
            // unscaled, while positions are divided by 1000.
            double radius = Math.Max(node.Radius, 0.3);
            if (highlight)
            {
                // The highlight circle is 1.5 times the radius and is written first, so the node's
                // own circle sits over it.
                svg.AppendLine(FormattableString.Invariant($"<circle cx=\"{x}\" cy=\"{y}\" r=\"{radius * 1.5}\" fill=\"red\" stroke=\"black\" />"));
            }
            svg.AppendLine(FormattableString.Invariant($"<circle cx=\"{x}\" cy=\"{y}\" r=\"{radius}\" fill=\"{color}\" fill-opacity=\"{opacity}\" stroke=\"black\" stroke-width=\"0.5\" />"));
            string info = $"Position: ({node.Position.X}, {node.Position.Y})\nRadius: {node.Radius:F2}\nType: {node.Type}\nValid: {node.Valid}";
            if (node.Parent != null && node.Parent.MergedNeighbors?.Count > 0)
            {
                info += $"Merged with: {node.Parent.MergedNeighbors.Count} neighbors\n";
            }
            // The title element makes SVG viewers show the node details as a tooltip.
            svg.AppendLine($"<title>{info}</title>");
        }

        private static string GetNodeColor(SupportNode node)
        {
            // A line node that reaches the build plate is matched by the guarded case before the
            // general line case.
            switch (node.Type)
            {
                case TreeNodeType.ePolygon:
                    return "Polygon type node";
                case TreeNodeType.eLine when node.ToBuildplate:
                    return "Root node, linking to build plate";
                case TreeNodeType.eLine:
                    return "Normal line type node";
                default:
                    return "";
            }
        }
    }
}
