/*
 * Turns per-layer support geometry, keyed by SupportLayerData, into flat polygon lists and
 * bounding boxes, and writes the opening part of an SVG document for showing them.
 * ExtractSupportGeometry and the two bounds methods each walk the dictionary and flatten the
 * nested polygon lists through GeometryUtils.FlattenPolygonLists. They then either return the
 * flattened lists or pass them to GeometryUtils.CalculateBoundingBox.
 * RenderPolygonVisualizationToSvg writes the svg start tag, a background rectangle and, through
 * HeaderSection, a metadata comment into a shared StringBuilder. It leaves the svg element open,
 * so polygon content such as GenerateSvgPathContent output and the closing tag have to be appended
 * afterwards.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using MSClipperLib;

namespace Cyrinia.EntityFiller
{
    /// <summary>
    /// Helper class to extract support structure generation logic for access from external code
    /// </summary>
    public static partial class SupportHelper
    {
        /// <summary>
        /// Flattens the per-layer support geometry into one polygon list per support component
        /// </summary>
        /// <param name="dict">Dictionary mapping layer data to support geometry tuple</param>
        private static (
            List<List<IntPoint>> NoSupport,
            List<List<IntPoint>> IsleGeometry, 
            List<List<IntPoint>> ExtrudableOutline
        ) ExtractSupportGeometry(
            Dictionary<SupportLayerData, (
                List<List<List<IntPoint>>> NoSupport,
                List<List<List<IntPoint>>> IsleGeometry,
                List<List<List<IntPoint>>> ExtrudableOutline
            )> dict
        )
        {
            // The three result lists grow in parallel, one entry per flattened polygon, so an
            // empty dictionary yields three empty lists rather than null.
            var completeNoSupportLayer = new List<List<IntPoint>>();
            var completeIsleLayer = new List<List<IntPoint>>();
            var completeOutlinesLayer = new List<List<IntPoint>>();
            // Counts dictionary entries in enumeration order and is not taken from the key: the
            // first entry is labelled Slice_0 and the third Slice_2. The label is only passed
            // along to FlattenPolygonLists.
            int layerIndex = 0;
            
            foreach (var kvp in dict)
            {
                // Each value holds, per component, a list of polygon groups. Flattening removes
                // the group level, so polygons from all layers end up side by side in one list.
                var (noSupports, isles, outlines) = kvp.Value;
                
                // Flatten and add NoSupport layer
                completeNoSupportLayer.AddRange(
                    GeometryUtils.FlattenPolygonLists(noSupports, $"Slice_{layerIndex}_NoSupport")
                );
                
                // Flatten and add IsleGeometry layer 
                completeIsleLayer.AddRange(
                    GeometryUtils.FlattenPolygonLists(isles, $"Slice_{layerIndex}_IsleGeometry")
                );
                
                // Flatten and add ExtrudableOutline layer
                completeOutlinesLayer.AddRange(
                    GeometryUtils.FlattenPolygonLists(outlines, $"Slice_{layerIndex}_ExtrudableOutline")
                );
                
                // Incremented only after all three components, so one index labels the NoSupport,
                // IsleGeometry and ExtrudableOutline polygons of the same entry.
                layerIndex++;
            }

            return (completeNoSupportLayer, completeIsleLayer, completeOutlinesLayer);
        }
        
        /// <summary>
        /// Infers geometry bounding region from NoSupport and isle geometry plus the layer borders
        /// </summary>
        private static BoundingBox2D EstimateGeometryBounds(
            Dictionary<SupportLayerData, (
                List<List<List<IntPoint>>> NoSupport,
                List<List<List<IntPoint>>> IsleGeometry
            )> dict,
            List<SupportLayerData> supportLayers)
        {
            // Despite the name, this list also receives isle polygons and layer borders, and every
            // polygon added here can widen the resulting box.
            var allNoSupportPoints = new List<List<IntPoint>>();
            int noSupportPolygonCount = 0;
            
            foreach (var kvp in dict)
            {
                var (noSupports, isles) = kvp.Value;
                var noSupportFlattened = GeometryUtils.FlattenPolygonLists(noSupports);
                // Isles are appended to the same flattened list, so they count toward the bounds
                // exactly like NoSupport regions.
                noSupportFlattened.AddRange(GeometryUtils.FlattenPolygonLists(isles));
                allNoSupportPoints.AddRange(noSupportFlattened);
                noSupportPolygonCount += noSupportFlattened.Count;
            }
            
            // Add boundary polygons of each layer
            foreach (var supportLayer in supportLayers)
            {
                // Layers without a BorderInset0 add nothing, and the box then rests only on the
                // dictionary geometry.
                if (supportLayer.BorderInset0 != null)
                {
                    var boundaryPolygons = GeometryUtils.FlattenPolygonLists(supportLayer.BorderInset0);
                    allNoSupportPoints.AddRange(boundaryPolygons);
                    noSupportPolygonCount += boundaryPolygons.Count;
                }
            }
            
            // Callers get either a valid box or null, because a missing or invalid result from
            // CalculateBoundingBox is turned into null.
            var bounds = GeometryUtils.CalculateBoundingBox(allNoSupportPoints);
            
            if (bounds == null || !bounds.IsValid) {
                return null;
            }
                
            return bounds;
            
        }
        
        /// <summary>
        /// Diagnostic function to estimate bounding region from ALL support components
        /// </summary>
        private static BoundingBox2D FindOverallBounds(
            Dictionary<SupportLayerData, (
                List<List<List<IntPoint>>> NoSupport,
                List<List<List<IntPoint>>> IsleGeometry,
                List<List<List<IntPoint>>> ExtrudableOutline
            )> dict,
            List<SupportLayerData> supportLayers)
        {
            // Unlike EstimateGeometryBounds, this also takes in extrudable outlines, so the box
            // covers every component of every dictionary entry.
            var allPoints = new List<List<IntPoint>>();
            int totalPolygons = 0;
            
            foreach (var kvp in dict)
            {
                var (noSupports, isles, outlines) = kvp.Value;
                
                // Collect all support components
                var flattened = GeometryUtils.FlattenPolygonLists(noSupports);
                flattened.AddRange(GeometryUtils.FlattenPolygonLists(isles));
                flattened.AddRange(GeometryUtils.FlattenPolygonLists(outlines));
                allPoints.AddRange(flattened);
                
                totalPolygons += flattened.Count;
            }
            
            // Add extrudable outlines of layers that have a border
            foreach (var supportLayer in supportLayers)
            {
                // The BorderInset0 check only decides whether the layer takes part. What is added
                // is the layer's ExtrudableOutlines, not its border.
                if (supportLayer.BorderInset0 != null)
                {
                    var boundaryFlattened = GeometryUtils.FlattenPolygonLists(supportLayer.ExtrudableOutlines);
                    allPoints.AddRange(boundaryFlattened);
                    totalPolygons += boundaryFlattened.Count;
                }
            }
            
            var bounds = GeometryUtils.CalculateBoundingBox(allPoints);
            
            // Same contract as EstimateGeometryBounds: a missing or invalid box becomes null, so
            // callers must check the result before using it.
            if (bounds == null || !bounds.IsValid)
                return null;
                
            return bounds;
        }
                
        /// <summary>
        /// Writes the SVG opening tag, the background and the header comment
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="viewportWidth"></param>
        /// <param name="viewportHeight"></param>
        /// <param name="opts"></param>
        private static void RenderPolygonVisualizationToSvg(
            StringBuilder sb,
            double viewportWidth,
            double viewportHeight,
            SvgExportOptions opts)
        {
            
            // SVG header
            sb.AppendLine(@"<svg xmlns=""http://www.w3.org/2000/svg""");
            // InvariantCulture keeps a dot as the decimal separator. Under a culture such as
            // de-DE, 12.5 would print as 12,5 and break the space-separated viewBox list. Because
            // viewBox and the mm width and height use the same numbers, one user unit equals one
            // millimetre: 120 by 80 gives a 120 mm by 80 mm drawing with viewBox 0 0 120 80.
            sb.AppendLine(@$"     viewBox=""0 0 {viewportWidth.ToString(CultureInfo.InvariantCulture)} {viewportHeight.ToString(CultureInfo.InvariantCulture)}""");
            sb.AppendLine(@$"     width=""{viewportWidth.ToString(CultureInfo.InvariantCulture)}mm""");
            sb.AppendLine(@$"     height=""{viewportHeight.ToString(CultureInfo.InvariantCulture)}mm""");
            // Only the start tag is closed here, not the svg element, so content and the closing
            // tag still have to be appended.
            sb.AppendLine(@"     preserveAspectRatio=""xMidYMid meet"">");
            // Written first so that everything appended later paints over it, since SVG draws in
            // document order. BackgroundColor is inserted as-is, without escaping.
            sb.AppendLine($"<rect width=\"100%\" height=\"100%\" fill=\"{opts.BackgroundColor}\"/>");
            // The header comment sits inside the svg element, after the background rectangle.
            HeaderSection(sb, opts);
        }

        /// <summary>
        /// Output header metadata
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="opts"></param>
        private static void HeaderSection(StringBuilder sb, SvgExportOptions opts)
        {
            // The text begins with a newline, so the metadata lines start below the comment
            // opener.
            sb.AppendLine("<!--\nGenerated by Aura SupportGenerator v60");
            sb.AppendLine($"Tool: Aura AI Support Generator v9.3.0-beta");
            sb.AppendLine($"Units: Millimeters (SVG coordinates)");
            sb.AppendLine($"Distance Basis: Tip0 -> Footprint0 detailed intersection");
            sb.AppendLine($"Color Coding: Red=NoSupport Orange=Isle Blue=MergePoint");
            
            
            // Closes the XML comment opened on the first header line. Any text appended between
            // the two must not contain two hyphens in a row, which XML forbids inside a comment.
            sb.AppendLine("-->");
        }
        
        /// <summary>
        /// Renders polygons as SVG paths with the default extra parameters
        /// </summary>
        private static void GenerateSvgPathContent(
            StringBuilder sb,
            List<List<IntPoint>> items,
            BoundingBox2D bounds,
            string cssClass,
            double strokeWidth,
            double opacity,
            string color)
        {
            // Forwards every argument unchanged and adds the fixed values 10 and 30 for the two
            // extra parameters of RenderPolygonsToSvg, so all paths drawn through this method
            // share those values.
            RenderPolygonsToSvg(sb, items, bounds, cssClass, strokeWidth, opacity, color, 10, 30);
        }


    }
}
