/*
 * Geometry and diagnostic helpers for the support avoidance cache, plus several small data
 * holders. SimplifyPath and ComputeSupportSlopes are static and keep no state: one reduces a
 * polyline to the indices of the vertices it keeps, the other turns the support angle into a
 * per-layer horizontal offset table. GetCacheStatistics, PrintCacheDistribution and
 * AnalyzeRadiusCeiling read the cache's counters and the (radius, layer) keys of cacheStore
 * without changing them. BuildPathString turns a clipper path into SVG path data. The classes
 * after AvoidanceCache only store values behind get/set properties and have no logic of their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MSClipperLib;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        public partial class AvoidanceCache
        {
            /// <summary>
            /// Recursive Douglas–Peucker simplification over the inclusive range first..last. It
            /// finds the interior point farthest from the chord between the two end points, splits
            /// there if that point is too far away, and otherwise keeps only the two ends. Indices
            /// are appended in path order, but every split index is added twice, once as the end of
            /// the left half and once as the start of the right half.
            /// </summary>
            private static void SimplifyPath(List<IntPoint> points, int first, int last, double epsilon, List<int> indices)
            {
                // A span with no interior points cannot be simplified further, so both of its ends
                // are kept as they are.
                if (last <= first + 1)
                {
                    indices.Add(first);
                    indices.Add(last);
                    return;
                }

                double maxDist = -1;
                int maxDistIndex = first;
                var startPoint = points[first];
                var endPoint = points[last];
                double segmentVecX = endPoint.X - startPoint.X;
                double segmentVecY = endPoint.Y - startPoint.Y;
                // The squared chord length is computed once and used as the divisor for every
                // interior point below.
                double segmentLenSq = segmentVecX * segmentVecX + segmentVecY * segmentVecY;

                for (int i = first + 1; i < last; ++i)
                {
                    var currentPoint = points[i];
                    double pointVecX = currentPoint.X - startPoint.X;
                    double pointVecY = currentPoint.Y - startPoint.Y;

                    double distSq;
                    // When both ends coincide, as on a closed ring, there is no line to measure
                    // against, so the squared distance to the start point is used instead.
                    if (segmentLenSq == 0)
                    {
                        distSq = pointVecX * pointVecX + pointVecY * pointVecY;
                    }
                    else
                    {
                        // The 2D cross product divided by the chord length is the perpendicular
                        // distance, so squaring it and dividing by the squared length gives the
                        // squared distance without a square root. For example, with a chord from
                        // (0,0) to (10,0) and a point at (5,3): cross = 5·0 − 3·10 = −30, and
                        // distSq = 900 / 100 = 9.
                        double cross = pointVecX * segmentVecY - pointVecY * segmentVecX;
                        distSq = (cross * cross) / segmentLenSq;
                    }

                    if (distSq > maxDist)
                    {
                        maxDist = distSq;
                        maxDistIndex = i;
                    }
                }

                // The value compared here is a squared distance, so epsilon is a squared
                // tolerance. With distSq = 9, an epsilon of 4 splits at that point and an epsilon
                // of 9 does not, because the test is strictly greater.
                if (maxDist > epsilon)
                {
                    SimplifyPath(points, first, maxDistIndex, epsilon, indices);
                    SimplifyPath(points, maxDistIndex, last, epsilon, indices);
                }
                else
                {
                    indices.Add(first);
                    indices.Add(last);
                }
            }

            /// <summary>
            /// Builds an array with one entry per layer: the largest horizontal step a support may
            /// take at that layer, which is the layer's height times the tangent of the support
            /// angle. With no layers the array is empty.
            /// </summary>
            private static double[] ComputeSupportSlopes(List<SupportLayerData> layersData, TreeSupportConfig config) 
            {
                double maxOffsetForLayer;
                int baseLayer;
                double layerThickness;
                int layerCount = layersData.Count;
                var ceilingData = new double[layerCount];
                // The angle is converted from degrees to radians before the tangent is taken. For
                // example, 45° gives 1.0 and 60° gives about 1.732, so a 0.2 mm layer yields 0.2
                // mm or about 0.346 mm.
                maxOffsetForLayer = Math.Tan(config.SupportAngleDegree * Math.PI / 180.0);
                for (baseLayer = 0; baseLayer < layerCount; baseLayer++)
                {
                    layerThickness = GetLayerHeightMm(layersData, baseLayer);
                    ceilingData[baseLayer] = layerThickness * maxOffsetForLayer;
                }
                return ceilingData;
            }

            /// <summary>
            /// Formats the counters as a multi-line report. The "Cumulative Cache Misses" line
            /// shows cachedLayerCount, and the "Resolution" line shows maxRadius.
            /// </summary>
            public string GetCacheStatistics()
            {
                var totalRequests = hitCount + missCount;
                // The guard keeps the hit rate at 0 when there have been no requests, which avoids
                // dividing by zero. For example, 30 hits and 10 misses give 75.0%.
                var hitRate = totalRequests > 0 ? (100.0 * hitCount / totalRequests) : 0;
                return $"Cache Statistics:\n" +
                       $"  Cache Entries: {cacheStore.Count}\n" +
                       $"  Hits: {hitCount}\n" +
                       $"  Misses: {missCount}\n" +
                       $"  Evictions: {evictCount}\n" +
                       $"  Cumulative Cache Misses: {cachedLayerCount}\n" +
                       $"  Hit Rate: {hitRate:F1}%\n" +
                       $"  Total Requests: {totalRequests}\n" +
                       $"  Resolution: {maxRadius}mm";
            }

            /// <summary>
            /// Groups the cache keys by layer index (Item2) and collects the distinct radii (Item1)
            /// cached for each layer. It then formats the sorted radii for the lowest layers and,
            /// when there are many layers, for the highest ones as well.
            /// </summary>
            public void PrintCacheDistribution()
            {
                int samplesToShow;
                int i;
                int index;
                int layerIndex;
                // A HashSet per layer collapses repeated radii, so each layer lists each radius
                // only once.
                var distribution = new Dictionary<int, HashSet<double>>();
                foreach (var key in cacheStore.Keys)
                {
                    layerIndex = key.Item2;
                    if (!distribution.ContainsKey(layerIndex))
                        distribution[layerIndex] = new HashSet<double>();
                    distribution[layerIndex].Add(key.Item1);
                }
                var sortedLayers = distribution.OrderBy(x => x.Key).ToList();

                if (sortedLayers.Count > 0)
                { 
                    // At most the first 20 layers, in ascending order, are sampled.
                    samplesToShow = Math.Min(20, sortedLayers.Count);
                    for (i = 0; i < samplesToShow; i++)
                    {
                        index = i;
                            var layer = sortedLayers[index];
                            var radii = layer.Value.OrderBy(r => r).Select(r => $"{r:F4}").ToList();
                    }

                    // The tail block runs only when there are more than 40 layers, so it never
                    // overlaps the head. For example, with 41 layers the head covers 0–19 and the
                    // tail covers 21–40.
                    if (sortedLayers.Count > samplesToShow * 2)
                    {
                        for (i = sortedLayers.Count - samplesToShow; i < sortedLayers.Count; i++)
                        { 
                            var layer = sortedLayers[i];
                            var radii = layer.Value.OrderBy(r => r).Select(r => $"{r:F4}").ToList();
                        }
                    }
                }

                var totalUniqueRadii = new HashSet<double>();
                foreach (var key in cacheStore.Keys)
                {
                    totalUniqueRadii.Add(key.Item1);
                }
            }

            /// <summary>
            /// Maps each radius through CeilRadius and gathers the distinct results. Among the 10
            /// smallest original radii, it counts those that CeilRadius changes.
            /// </summary>
            public void AnalyzeRadiusCeiling(HashSet<double> originalRadii)
            {
                double currentRadius;
                var ceiledRadii = new HashSet<double>();
                foreach (double r in originalRadii)
                {
                    ceiledRadii.Add(CeilRadius(r));
                }

                int totalOriginal = originalRadii.Count;
                int totalCeiled = 0;

                foreach (var radius in originalRadii.OrderBy(r => r).Take(10))
                {
                    currentRadius = CeilRadius(radius);
                    // The 1e-6 tolerance keeps tiny floating-point differences from counting as a
                    // change.
                    if (Math.Abs(radius - currentRadius) > 0.000001)
                        totalCeiled++;
                }
            }

            /// <summary>
            /// Produces SVG path data from an integer clipper path. Each coordinate is scaled by
            /// conversionFactor, then passed through the matching transform, then written with two
            /// decimals. For example, (1000,500) with a factor of 0.001 and identity transforms
            /// becomes "1.00,0.50".
            /// </summary>
            internal static string BuildPathString(List<IntPoint> path, double conversionFactor, Func<double, double> transformX, Func<double, double> transformY)
            {
                StringBuilder destBuilder;
                // A path with fewer than two points cannot describe a segment, so the result is an
                // empty string.
                if (path == null || path.Count < 2)
                    return string.Empty;

                var svg = new StringBuilder();
                // Only the first pair follows "M" directly. By SVG rules, each later coordinate
                // pair after a moveto is an implicit lineto, so the result reads like "M1.00,0.50
                // 2.00,0.50 Z".
                svg.Append($"M");

                foreach (var point in path)
                {
                    double destX;
                    double destY;
                    destX = point.X * conversionFactor;
                    destY = point.Y * conversionFactor;
                    destBuilder = svg;
                    destX = transformX(destX);
                    destY = transformY(destY);
                    destBuilder.Append($"{destX:F2},{destY:F2} ");
                }

                // "Z" closes the outline back to the first point, so the path is always drawn as a
                // closed shape.
                svg.Append("Z");
                return svg.ToString();
            }
        }

        /// <summary>
        /// Holds a sample count, an index and a spacing as plain properties, with no checks on the
        /// values assigned.
        /// </summary>
        private class SmoothingStatistics
        {
            private int sampleCount;
            private int sampleIndex;
            private double sampleSpacing;
            public int SampleCount
            {
                get
                {
                    return sampleCount;
                }

                set
                {
                    sampleCount = value;
                }
            }

            public int SampleIndex
            {
                get
                {
                    return sampleIndex;
                }

                set
                {
                    sampleIndex = value;
                }
            }

            public double SampleSpacing
            {
                get
                {
                    return sampleSpacing;
                }

                set
                {
                    sampleSpacing = value;
                }
            }
        }

        /// <summary>
        /// Holds the movement, elevation and distance-to-top thresholds and an iteration count as
        /// plain float and int properties. The fields start at zero until they are set.
        /// </summary>
        private class GraphContext
        {
            float maxMovement;
            float elevationThreshold;
            float distanceToTopThresholdMM;
            int iterationCount;
            public float MaxMovement
            {
                get
                {
                    return maxMovement;
                }

                set
                {
                    maxMovement = value;
                }
            }

            public float ElevationThreshold
            {
                get
                {
                    return elevationThreshold;
                }

                set
                {
                    elevationThreshold = value;
                }
            }

            public float DistanceToTopThresholdMM
            {
                get
                {
                    return distanceToTopThresholdMM;
                }

                set
                {
                    distanceToTopThresholdMM = value;
                }
            }

            public int IterationCount
            {
                get
                {
                    return iterationCount;
                }

                set
                {
                    iterationCount = value;
                }
            }
        }

        /// <summary>
        /// Groups points, distances and support nodes with an elevation. The lists start empty, so
        /// the getters never return null unless a caller assigns null. The getters hand out the
        /// stored list itself, so callers that modify it change this object's data.
        /// </summary>
        private class NodeRegionData
        {
            List<Point2D> points = new List<Point2D>();
            List<double> distances = new List<double>();
            List<SupportNode> nodes = new List<SupportNode>();
            float elevation;
            public List<Point2D> Points
            {
                get
                {
                    return points;
                }

                set
                {
                    points = value;
                }
            }

            public List<double> Distances
            {
                get
                {
                    return distances;
                }

                set
                {
                    distances = value;
                }
            }

            public List<SupportNode> Nodes
            {
                get
                {
                    return nodes;
                }

                set
                {
                    nodes = value;
                }
            }

            public float Elevation
            {
                get
                {
                    return elevation;
                }

                set
                {
                    elevation = value;
                }
            }
        }

        /// <summary>
        /// Holds an outline, per-point radii and anchor points. Each list starts empty, and the
        /// getters return the stored instance rather than a copy.
        /// </summary>
        private class SmoothedRegionData
        {
            public List<Point2D> Outline
            {
                get
                {
                    return outline;
                }

                set
                {
                    outline = value;
                }
            }

            public List<double> Radii
            {
                get
                {
                    return radii;
                }

                set
                {
                    radii = value;
                }
            }

            public List<Point2D> Anchors
            {
                get
                {
                    return anchors;
                }

                set
                {
                    anchors = value;
                }
            }

            List<Point2D> outline = new List<Point2D>();
            List<double> radii = new List<double>();
            List<Point2D> anchors = new List<Point2D>();
        }

        private partial class AvoidanceData
        {
            /// <summary>
            /// Stores a radius, a tick count, a solid flag and a depth, each behind a plain
            /// property.
            /// </summary>
            double radius;
            long ticks;
            bool isSolid;
            int depth;
            public double Radius
            {
                get
                {
                    return radius;
                }

                set
                {
                    radius = value;
                }
            }

            public long Ticks
            {
                get
                {
                    return ticks;
                }

                set
                {
                    ticks = value;
                }
            }

            public bool IsSolid
            {
                get
                {
                    return isSolid;
                }

                set
                {
                    isSolid = value;
                }
            }

            public int Depth
            {
                get
                {
                    return depth;
                }

                set
                {
                    depth = value;
                }
            }

            /// <summary>
            /// Reads and replaces the points field directly, so the caller and this object share
            /// the same vertex list.
            /// </summary>
            public List<Point2D> Vertices
            {
                get
                {
                    return points;
                }

                set
                {
                    points = value;
                }
            }
        }
    }
}
