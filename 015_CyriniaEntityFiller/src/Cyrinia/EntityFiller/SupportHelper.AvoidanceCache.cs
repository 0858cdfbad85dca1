using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using MSClipperLib;
using static Cyrinia.EntityFiller.SupportHelper;

namespace Cyrinia.EntityFiller;

public static partial class SupportHelper
{
    /// <summary>
    /// Avoidance cache that stores precomputed avoidance polygons
    /// for efficient incremental computation
    /// </summary>
    public partial class AvoidanceCache
    {
        // Avoidance per (radius, layer), thread-safe for parallel execution
        private readonly ConcurrentDictionary<(double, int), List<List<IntPoint>>> avoidanceMemo = new ConcurrentDictionary<(double, int), List<List<IntPoint>>>();

        // Collision cache to avoid redundant collision computation (thread-safe parallel access)
        private readonly ConcurrentDictionary<(double, int), List<List<IntPoint>>> collisionMemo = new ConcurrentDictionary<(double, int), List<List<IntPoint>>>();

        /// <summary>
        /// Export polygon collections to SVG file for visualization
        /// Scales from input units back to mm for proper viewing
        /// </summary>
        /// <param name="avoidancePolygons">Avoidance geometry (blue)</param>
        /// <param name="collisionPolygons">Collision geometry (red)</param>
        /// <param name="outputPath">Path to save SVG file</param>
        /// <param name="scaleToMM">If true, scales coordinates to mm (1000 → 1mm); otherwise uses raw coordinates</param>
        public static void ExportPolygonsToSvg(List<List<IntPoint>> avoidancePolygons, List<List<IntPoint>> collisionPolygons, string outputPath, bool scaleToMM = true)
        {
            // Calculate bounds from all polygons
            var allPoints = avoidancePolygons.Concat(collisionPolygons).SelectMany(p => p).ToList();
            // With no points, Min and Max would throw, so a placeholder SVG is written instead.
            if (allPoints.Count == 0)
            {
                File.WriteAllText(outputPath, "<svg><text x=\"10\" y=\"20\">No data to export</text></svg>");
                return;
            }

            // Scale factor: convert from input units to mm
            // Assumes micron scale: 1000 microns = 1mm
            double scale = scaleToMM ? 0.001 : 1.0;

            // Get min/max coordinates
            double minX = allPoints.Min(p => p.X) * scale;
            double minY = allPoints.Min(p => p.Y) * scale;
            double maxX = allPoints.Max(p => p.X) * scale;
            double maxY = allPoints.Max(p => p.Y) * scale;

            double width = maxX - minX;
            double height = maxY - minY;
            // Padding is 2% of width plus height, plus one unit. For example, 100×50 mm gives 4 mm
            // of padding and a 108×58 view.
            double padding = (width + height) * 0.02 + 1.0;
            // Subtracting the offset moves the minimum corner to (padding, padding). Y is shifted
            // but not flipped, and SVG draws y downward.
            double offsetX = minX - padding;
            double offsetY = minY - padding;
            double viewWidth = width + padding * 2;
            double viewHeight = height + padding * 2;

            // Build SVG
            System.Text.StringBuilder svg = new System.Text.StringBuilder();
            svg.AppendLine("<svg xmlns=\"http://www.w3.org/2000/svg\"");
            svg.AppendLine($"     width=\"{viewWidth}\" height=\"{viewHeight}\"");
            svg.AppendLine($"     viewBox=\"0 0 {viewWidth} {viewHeight}\">");

            // Avoidance polygons (Blue)
            svg.AppendLine("<g fill=\"none\" stroke=\"#0000ff\" stroke-width=\"0.3\">");
            foreach (var poly in avoidancePolygons)
            {
                var path = BuildPathString(poly, scale, p => p - offsetX, p => p - offsetY);

                // Empty path strings are skipped rather than written as empty path elements.
                if (!string.IsNullOrEmpty(path))
                {
                    svg.AppendLine($"<path d=\"{path}\"/>");
                }
            }
            svg.AppendLine("</g>");

            // Collision polygons (Red)
            svg.AppendLine("<g fill=\"none\" stroke=\"#ff0000\" stroke-width=\"0.3\">");
            foreach (var poly in collisionPolygons)
            {
                var path = BuildPathString(poly, scale, p => p - offsetX, p => p - offsetY);

                if (!string.IsNullOrEmpty(path))
                {
                    svg.AppendLine($"<path d=\"{path}\"/>");
                }
            }
            svg.AppendLine("</g>");

            svg.AppendLine("</svg>");
            var directory = Path.GetDirectoryName(outputPath);
            // A bare file name has no directory part, so no directory is created.
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);
            File.WriteAllText(outputPath, svg.ToString(), System.Text.Encoding.UTF8);
        }

        public AvoidanceCache(List<SupportLayerData> layers, TreeSupportConfig config, double[] maxMoveDistances = null, double radiusSampleResolution = 0.5)
        {
            layerData = layers;
            this.config = config;

            // Estimate initial cache size based on layers count - actual cached entries vary by radius/layer
            int initialCapacity = layers.Count * 10; // Approximate cache entries per layer
            // The concurrency level is four per processor, and the capacity allows about ten
            // entries per layer.
            cacheStore = new ConcurrentDictionary<(double, int), List<List<IntPoint>>>(Environment.ProcessorCount * 4, initialCapacity);

            // Precompute max movement distances (one-time cost, cache forever)
            this.maxMoveDistances = maxMoveDistances ?? ComputeSupportSlopes(layers, config);

            // This value is the step CeilRadius rounds to. The move distances are computed from
            // the layers only when none are supplied.
            maxRadius = radiusSampleResolution;
        }

        public int CacheSize => cacheStore.Count;
        public int CacheHits => hitCount;
        public int CacheMisses => missCount;
        public int ExplicitCalls => evictCount;
        public int RecursiveCalls => cachedLayerCount;

        /// <summary>
        /// Quantize radius to sample resolution (ceiling) to prevent redundant computations
        /// This rounds up radius to next multiple of sampleResolution (e.g., 1.3mm→1.5mm, 1.7mm→2.0mm)
        /// Radii that already lie on a multiple are returned unchanged
        /// </summary>
        public double CeilRadius(double radius)
        {
            // A resolution at or near zero turns quantization off and avoids dividing by zero.
            if (maxRadius < 1e-6)
                return radius;

            // Ceiling function: round up to next multiple of sampleResolution
            int sampleIndex = (int)(radius / maxRadius);
            double remainder = radius - maxRadius * sampleIndex;

            if (remainder <= 1e-6)
                return radius;  // Already on a multiple

            return radius + maxRadius - remainder;
        }

        /// <summary>
        /// Get avoidance for specific layer and radius (thread-safe internal)
        /// Uses ceiling quantization for consistency with paper's sampling approach
        /// </summary>
        public List<List<IntPoint>> GetAvoidance(int layerIndex, double radiusMM)
        {
            // Out-of-range layers get a fresh empty list that is not cached.
            if (layerIndex < 0 || layerIndex >= layerData.Count)
                return new List<List<IntPoint>>();

            // Quantize radius to sample resolution (ceiling)
            radiusMM = CeilRadius(radiusMM);

            var key = (radiusMM, layerIndex);

            // Thread-safe cache lookup
            if (avoidanceMemo.TryGetValue(key, out var cached))
            {
                // The counters use Interlocked because calls run in parallel. Out-of-range layers
                // count as neither hit nor miss.
                Interlocked.Increment(ref hitCount);
                return cached;
            }

            Interlocked.Increment(ref missCount);

            // Compute avoidance for this layer from this radius
            List<List<IntPoint>> result;
            try
            {
                if (layerIndex == 0)
                {
                    // Base layer - use collision only
                    result = GetCollision(layerIndex, radiusMM);
                    // TryAdd keeps the first value stored for a key. A thread that loses a race
                    // still returns the result it computed.
                    avoidanceMemo.TryAdd(key, result);
                    return result;
                }

                // Get the avoidance from previous layer
                var prevAvoidance = GetAvoidance(layerIndex - 1, radiusMM);

                if (prevAvoidance.Count == 0)
                {
                    // No previous avoidance, use collision
                    result = GetCollision(layerIndex, radiusMM);
                    avoidanceMemo.TryAdd(key, result);
                    return result;
                }

                // Calculate maximum movement for one layer step
                // Convert layer height (mm) to radius (mm) using support angle formula
                // radius = height * tan(angle)
                double layerHeight = SupportHelper.GetLayerHeightMm(layerData, layerIndex - 1);
                // This holds the tangent, not an angle. A 0.2 mm layer at 45° gives a 0.2 mm step.
                double supportAngleRad = Math.Tan(config.SupportAngleDegree * Math.PI / 180);
                double moveStepMM = layerHeight * supportAngleRad;
                long moveStep = SupportHelper.GeometryUtils.MMToMicrons(moveStepMM);

                // Shrink previous avoidance in up to four quarter steps of the move step,
                // keeping the last non-empty result
                List<List<IntPoint>> shrunk;
                if (prevAvoidance.Count > 0 && moveStep > 0)
                {
                    // This is integer division. A moveStep of 200 gives four insets of 50, and a
                    // moveStep below 4 gives an inset of 0.
                    long safetyInset = moveStep / 4;
                    shrunk = prevAvoidance;
                    // Shrunk is replaced only by a non-empty offset, so it stays non-empty and
                    // loses at most four insets in total.
                    for (int i = 0; i < 4 && shrunk.Count > 0; i++)
                    {
                        var trialShrunk = SupportHelper.GeometryUtils.OffsetPolygons(shrunk, -safetyInset);
                        if (trialShrunk.Count > 0)
                            shrunk = trialShrunk;
                        else
                            break; // Can't shrink smaller
                    }

                    // Copying gives this key its own outer list instead of the instance cached for
                    // the layer below. The inner point lists remain shared.
                    if (ReferenceEquals(shrunk, prevAvoidance))
                        shrunk = new List<List<IntPoint>>(prevAvoidance); // Use as-is
                }
                else
                {
                    shrunk = new List<List<IntPoint>>(prevAvoidance); // Use as-is if move step is 0
                }

                if (shrunk.Count == 0)
                {
                    // Nothing carried over - intersect previous avoidance with collision
                    var collisionOnly = GetCollision(layerIndex, radiusMM);
                    if (collisionOnly.Count > 0 && prevAvoidance.Count > 0)
                    {
                        var intersectRegion = SupportHelper.GeometryUtils.IntersectPolygons(prevAvoidance, collisionOnly);
                        result = intersectRegion.Count > 0 ? intersectRegion : collisionOnly;
                    }
                    else
                    {
                        result = collisionOnly;
                    }
                    avoidanceMemo.TryAdd(key, result);
                    return result;
                }

                // Get collision of this layer
                var collision = GetCollision(layerIndex, radiusMM);

                // Union of the carried-over region with the collision of this layer
                List<List<IntPoint>> outerResult;
                if (collision.Count == 0)
                {
                    outerResult = shrunk;
                }
                else if (shrunk.Count == 0)
                {
                    outerResult = collision;
                }
                else
                {
                    var combined = new List<List<IntPoint>>(shrunk);
                    combined.AddRange(collision);
                    // The union merges overlapping carried-over and collision regions. An empty
                    // union falls back to collision alone.
                    outerResult = SupportHelper.GeometryUtils.UnionPolygons(combined);
                    if (outerResult.Count == 0)
                        outerResult = collision;
                }

                avoidanceMemo.TryAdd(key, outerResult);
                result = outerResult;
                return result;
            }
            catch (Exception)
            {
                // Fallback: Use collision geometry as safe minimum
                // This prevents crashes from DLL errors (negative heights, empty strips)
                result = GetCollision(layerIndex, radiusMM);
                // Any exception in this layer's computation is answered with its collision. That
                // result is cached, so the key is not retried. An exception from GetCollision here
                // propagates.
                avoidanceMemo.TryAdd(key, result);
                return result;
            }
        }

        /// <summary>
        /// Get collision for specific layer and radius (thread-safe)
        /// </summary>
        public List<List<IntPoint>> GetCollision(int layerIndex, double radiusMM)
        {

            // Quantize radius for cache consistency
            radiusMM = CeilRadius(radiusMM);

            // The key uses the quantized radius, so radii that round to the same multiple share
            // one entry.
            var key = (radiusMM, layerIndex);

            // Thread-safe cache lookup
            if (collisionMemo.TryGetValue(key, out var cached))
                return cached;

            // Get collision geometry as islands
            var islands = SupportHelper.GetCollision2(layerData, radiusMM, layerIndex, config);

            // Convert to polygons
            var polygons = SupportHelper.GeometryUtils.IslandsToPolygons(islands);

            // Simplify polygons and drop those with insufficient vertices
            polygons = SimplifyPolygons(polygons, 50.0);

            // Cache and return
            collisionMemo.TryAdd(key, polygons);
            return polygons;
        }

        /// <summary>
        /// Simplify polygons and drop those with insufficient vertices
        /// </summary>
        private static List<List<IntPoint>> SimplifyPolygons(List<List<IntPoint>> polygons, double minArea)
        {
            // Null or empty input is returned as the same reference, not as a new list.
            if (polygons == null || polygons.Count == 0)
                return polygons;

            var validPolygons = new List<List<IntPoint>>();
            foreach (var polygon in polygons)
            {
                // Skip polygons with less than 3 vertices (not valid polygon)
                if (polygon.Count < 3)
                    continue;

                var reduced = SimplifyPolygon2(polygon, minArea);
                if (reduced.Count < 3)  // Must have at least 3 vertices
                    continue;

                validPolygons.Add(reduced);
            }

            return validPolygons;
        }

        /// <summary>
        /// Simplify a polygon to the vertices selected by the path simplification
        /// Falls back to the original polygon when too few vertices remain
        /// </summary>
        private static List<IntPoint> SimplifyPolygon2(List<IntPoint> polygon, double minArea)
        {
            // Polygons of four or fewer vertices are copied unchanged.
            if (polygon.Count <= 4)
                return new List<IntPoint>(polygon);

            // Squared threshold for the simplification
            double squaredDistanceThreshold = minArea * minArea;

            // Indices of the vertices to keep
            List<int> result = new List<int>();

            // The threshold passed here is minArea squared, so 50.0 from GetCollision becomes
            // 2500.
            SimplifyPath(polygon, 0, polygon.Count - 1, squaredDistanceThreshold, result);

            // Sort result indices
            result.Sort();

            // Convert indices back to polygon
            var reduced = new List<IntPoint>();
            // The indices were sorted, so kept vertices stay in polygon order whatever order
            // SimplifyPath added them in.
            foreach (int idx in result)
            {
                reduced.Add(polygon[idx]);
            }

            // Ensure closed polygon
            if (reduced.Count > 0 && !reduced[0].Equals(reduced[reduced.Count - 1]))
                reduced.Add(polygon[0]);

            // Final validation
            if (reduced.Count < 3)
                return new List<IntPoint>(polygon);  // Fallback to original

            return reduced;
        }
    }
}
