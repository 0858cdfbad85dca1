/*
 * Classifies the overhang regions found on each layer for support generation. Sharp tails are
 * small regions of the previous layer's border that have no overlap with the current layer. Their
 * layer height is stored under the "sharp_tail_layer_height" key, and PropagateOverhangHeights
 * reads that key to pass the tail upward through intersecting overhangs until a height limit is
 * reached. Cantilever marking compares each remaining region with a shrunk copy and a grown copy
 * of its layer's border. Small overhangs are found by grouping regions across all layers, then
 * removed from every analysis. Each step catches its own exceptions and keeps whatever changes it
 * made before the failure.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using MSClipperLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        private static void AddSharpTailRegions(SupportLayerData prevLayer, SupportLayerData layer, OverhangLayer analysis, OverhangDetectionConfig config, int layerIndex)
        {
            try
            {
                // Without a previous layer or its border, there is nothing that could end as a
                // tail on this layer.
                if (prevLayer?.BorderInset0 == null)
                    return;
                // This is a tenth of the extrusion width in microns, for example 400 gives 40. It
                // is divided by 1000 below, so the shrink offset is 0.04.
                long extrusionWidthMicrons = (long)(0.1 * config.ExtrusionWidthMicrons);
                // This is a length threshold, squared below so it can be compared with a
                // bounding-box area.
                double f = config.LengthThreshWellSupported;
                foreach (var region in prevLayer.BorderInset0)
                {
                    if (region == null || !region.Any())
                        continue;

                    BoundingBox2D boundingBox = GeometryUtils.CalculateBoundingBox(region);
                    if (boundingBox == null)
                        continue;

                    double num3 = boundingBox.AreaMM;
                    bool flag = GeometryUtils.HasOverlapWithLayer(region, layer.BorderInset0, 0.1 * config.ExtrusionWidth);
                    // A region qualifies only if its box area is below f squared and it has no
                    // overlap with the current border. For example, with f = 2, a box of 3.5
                    // qualifies if it does not overlap, and a box of 5 never does.
                    if (!(num3 < f * f && !flag))
                        continue;

                    var islandList = new List<List<List<IntPoint>>> { region };
                    // If shrinking by a tenth of the extrusion width leaves nothing, the region is
                    // too thin to print and is skipped.
                    if (GeometryUtils.OffsetEx(IslandsToExPolygons(islandList), -(float)extrusionWidthMicrons / 1000f, JoinType.jtSquare, 2.0).Count <= 0)
                        continue;

                    // The tail has no holes, and its type is SharpTail from the start so that
                    // PropagateOverhangHeights can find it on the next layer.
                    var r = new OverhangRegion(layerIndex, region, new List<List<List<IntPoint>>>(), OverhangType.SharpTail)
                    {
                        Bounds = boundingBox,
                        AreaMM = num3,
                        IsCritical = true
                    };
                    if (r.Properties == null)
                    {
                        r.Properties = new Dictionary<string, object>();
                    }
                    // The previous layer's height is the starting value for the height that
                    // accumulates as the tail is carried upward.
                    r.Properties["sharp_tail_layer_height"] = prevLayer.LayerHeight;
                    analysis.PrimaryRegions.Add(r);

                    analysis.IsFlagged = true;
                }
            }
            catch (Exception)
            {
            }
        }

        private static void PropagateOverhangHeights(List<SupportLayerData> layers, OverhangLayer[] analyses, OverhangDetectionConfig config)
        {
            try
            {
                double maxSupportHeight = config.SharpTailMaxSupportHeight;

                // Starts at 1 because each layer is compared with the layer below it; analyses is
                // indexed in step with layers.
                for (int i = 1; i < layers.Count; i++)
                {
                    OverhangLayer currentAnalysis = analyses[i];
                    OverhangLayer prevAnalysis = analyses[i - 1];

                    // IsFlagged is also set by this loop, so a tail carried up to layer i is seen
                    // again when layer i+1 is processed.
                    if (!prevAnalysis.IsFlagged)
                        continue;

                    var prevSharpTails = prevAnalysis.PrimaryRegions.Where(r => r.IsSharpTail).ToList();
                    if (!prevSharpTails.Any())
                        continue;

                    foreach (var overhang in currentAnalysis.PrimaryRegions)
                    {
                        // Regions that are already tails are not extended again.
                        if (overhang.IsSharpTail)
                            continue;

                        // Check if this overhang is above any sharp tail of the previous layer
                        foreach (var sharpTail in prevSharpTails)
                        {
                            // The first intersecting tail whose height stays within the limit
                            // decides the outcome; later tails are not tried.
                            if (!GeometryUtils.DoIslandsIntersect(overhang.Shape, sharpTail.Shape))
                                continue;
                            double accumulatedHeight = 0;
                            if (sharpTail.Properties != null && sharpTail.Properties.TryGetValue("sharp_tail_layer_height", out object val))
                            {
                                accumulatedHeight = Convert.ToDouble(val);
                            }
                            // For example, a stored 0.2 plus a layer height of 0.2 gives 0.4. With
                            // a limit of 0.3, the loop breaks and the overhang keeps its type,
                            // even if another tail would have fitted.
                            accumulatedHeight += (double)layers[i].LayerHeight;
                            // Stop once the tail is taller than the maximum supported height
                            if (accumulatedHeight > maxSupportHeight)
                                break;

                            // Once converted, this overhang is picked up as a tail when the next
                            // layer is processed, so the chain grows one layer at a time.
                            overhang.SetType(OverhangType.SharpTail, true);
                            if (overhang.Properties == null)
                            {
                                overhang.Properties = new Dictionary<string, object>();
                            }
                            overhang.Properties["sharp_tail_layer_height"] = accumulatedHeight;
                            currentAnalysis.IsFlagged = true;

                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Analyzes regions for cantilever support needs (unsupported overhangs)
        /// </summary>
        private static void MarkCantileverRegions(SupportLayerData prevLayer, SupportLayerData layer, OverhangLayer analysis,
            long decimatedDistance, OverhangDetectionConfig config, int layerIndex)
        {
            try
            {
                // A quarter of the extrusion width, for example 400 gives 100 microns and an
                // offset of 0.1.
                long extrusionWidthMicrons = config.ExtrusionWidthMicrons / 4;
                // A missing border is treated as empty, so every region falls outside the eroded
                // shape and becomes a cantilever.
                var layerBorders = layer.BorderInset0 ?? new List<List<List<IntPoint>>>();
                ExPolygons layerShape = IslandsToExPolygons(layerBorders);
                ExPolygons eroded = GeometryUtils.OffsetEx(layerShape, -(float)extrusionWidthMicrons / 1000f,
                    JoinType.jtSquare, 2.0);
                // The layer grown by decimatedDistance is the area that counts as reachable
                // support when distances are measured.
                ExPolygons overhangs =
                    GeometryUtils.OffsetEx(layerShape, decimatedDistance / 1000f, JoinType.jtSquare, 2.0);

                foreach (OverhangRegion region in analysis.PrimaryRegions)
                {
                    if (region.IsSharpTail)
                        continue;

                    bool isCantilever = false;

                    // A region lying wholly outside the eroded layer is unsupported
                    if (HasPointOutsideLayer(region.Shape, eroded))
                    {
                        // MaxDistanceMM is not recomputed on this branch, so the threshold below
                        // uses whatever value the region already holds.
                        isCantilever = true;
                    }
                    else
                    {
                        double maxDistance = MeasureMaxDistance(region.Shape, overhangs, eroded);

                        if (maxDistance > 3.0) // 3mm significance threshold
                        {
                            isCantilever = true;
                        }
                        // The distance is recorded even when it is at or below 3 mm.
                        region.MaxDistanceMM = maxDistance;
                    }

                    if (isCantilever)
                    {
                        region.SetType(OverhangType.Cantilever, true);
                        analysis.IsMarked = true;
                        // Threshold ends as the largest distance among this layer's cantilever
                        // regions.
                        analysis.Threshold = Math.Max(analysis.Threshold, region.MaxDistanceMM);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Checks whether any island of the region lies entirely outside the given area
        /// </summary>
        /// <param name="islands">The overhang region islands to check</param>
        /// <param name="layerArea">The area the islands are tested against</param>
        /// <returns>True if an island has no point inside the area</returns>
        private static bool HasPointOutsideLayer(List<List<IntPoint>> islands, ExPolygons layerArea)
        {
            try
            {
                // With no islands there is nothing to test, so the result is false.
                if (islands == null || !islands.Any()) return false;

                foreach (var island in islands)
                {
                    // Empty or null islands are skipped rather than counted as outside.
                    if (island == null || !island.Any()) continue;

                    bool allOutside = true;
                    foreach (var point in island)
                    {
                        // Only the vertices are tested. An island whose edges cross the area while
                        // all its vertices lie outside still counts as outside.
                        var samplePoint = new Point2D(point.X, point.Y);

                        bool inside = false;
                        foreach (ExPolygon expoly in layerArea)
                        {
                            if (expoly != null && GeometryUtils.IsPointInExPolygon(samplePoint, expoly))
                            {
                                inside = true;
                                break;
                            }
                        }

                        if (inside)
                        {
                            allOutside = false;
                            break;
                        }
                    }

                    if (allOutside)
                    {
                        // One island with every vertex outside is enough.
                        return true;
                    }
                }

                return false;
            }
            catch 
            {
                // Any exception counts as "not outside", so the caller goes on to measure
                // distances instead.
                return false;
            }
        }

        /// <summary>
        /// Calculates the maximum distance from the parts of the region outside the support potential to its nearest contour
        /// </summary>
        /// <param name="region">The region to measure</param>
        /// <param name="supportPotential">Areas that could be supported</param>
        /// <param name="supportedArea">Areas that are already supported</param>
        /// <returns>Maximum distance in mm from region to nearest support</returns>
        private static double MeasureMaxDistance(List<List<IntPoint>> region, ExPolygons supportPotential, ExPolygons supportedArea)
        {
            try
            {
                // The union turns the region's islands into a normalised polygon set before the
                // difference is taken.
                var unsupportedRegion = GeometryUtils.UnionEx(IslandsToExPolygons(new List<List<List<IntPoint>>> { region }), PolyFillType.pftNonZero);
                var potentialUnion = GeometryUtils.UnionEx(supportPotential, PolyFillType.pftNonZero);
                // This leaves the parts of the region that lie beyond the grown layer.
                ExPolygons unsupportedArea = GeometryUtils.DiffExSafe(unsupportedRegion, potentialUnion, false);
                int unsupportedAreaSize = ((List<ExPolygon>)unsupportedArea).Count;
                if (unsupportedAreaSize == 0)
                {
                    // The region lies entirely within the grown layer, so no distance is reported.
                    return 0.0;
                }

                double max = 0.0;
                foreach (ExPolygon expoly in unsupportedArea)
                {
                    if (expoly != null && expoly.contour != null)
                    {
                        // Only the outer contour vertices are measured; holes are ignored.
                        foreach (IntPoint pt in expoly.contour)
                        {
                            // The nearest distance to the grown layer's contours, in the same
                            // micron units as the points.
                            double minDist = FindNearestContourDistance(pt, supportPotential);
                            max = Math.Max(max, minDist);
                        }
                    }
                }
                // Converts to mm, for example 4500 gives 4.5, which is above the 3 mm cantilever
                // threshold.
                return max / 1000.0;
            }
            catch
            {
                return 0.0;
            }
        }


        /// <summary>
        /// Marks regions belonging to small overhang groups and removes them
        /// </summary>
        private static void ClassifyAndPruneSmallRegions(List<SupportLayerData> layers, OverhangLayer[] analyses, OverhangDetectionConfig config)
        {
            try
            {
                // Group overhang regions across layers
                var overhangGroups = CollectOverhangGroups(layers, analyses, config);

                // Mark small overhangs
                foreach (var group in overhangGroups)
                {
                    if (!group.IsSmall(config))
                        continue;

                    foreach (var groupEntry in group.RegionsByIndex)
                    {
                        foreach (var overhang in groupEntry.Value)
                        {
                            // RegionsByIndex is keyed by layer index, so the key picks that
                            // layer's analysis.
                            var analysis = analyses[groupEntry.Key];
                            {
                                foreach (var region in analysis.PrimaryRegions)
                                {
                                    // Every region on that layer that intersects the group's shape
                                    // is marked, including regions of other groups that happen to
                                    // touch it.
                                    if (Intersect(region.Shape, overhang))
                                    {
                                        region.SetType(OverhangType.Small, true);
                                    }
                                }
                            }
                        }
                    }
                }

                // Remove marked regions
                foreach (var analysis in analyses)
                {
                    // Removal waits until all marking is done, so no list is changed while it is
                    // being scanned.
                    analysis.PrimaryRegions.RemoveAll(r => r.IsSmallOverhang);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Groups the overhang regions of all layers into connected overhangs
        /// </summary>
        private static List<LayerCollisionMap> CollectOverhangGroups(List<SupportLayerData> layers, OverhangLayer[] analyses, OverhangDetectionConfig config)
        {
            long extrusionWidthMicrons = config.ExtrusionWidthMicrons;

            var roots = new List<LayerCollisionMap>();

            // Layers are visited from the bottom up, so a region can only join a group started by
            // a region on the same layer or a lower one.
            for (int i = 0; i < analyses.Length; i++)
            {
                foreach (var region in analyses[i].PrimaryRegions)
                {
                    // Each region joins exactly one group. A region touching two groups joins the
                    // first one, and the groups are not merged.
                    FindOrCreateGroup(roots, region.Shape, i, extrusionWidthMicrons).AddRegion(region.Shape, i);
                }
            }

            return roots;
        }

        /// <summary>
        /// Finds the overhang a region belongs to or creates a new one
        /// </summary>
        private static LayerCollisionMap FindOrCreateGroup(List<LayerCollisionMap> overhangs, List<List<IntPoint>> region, int layerIndex, long extrusionWidthMicrons)
        {
            foreach (var overhang in overhangs)
            {
                // The groups are scanned in order of creation, and the first one that matches is
                // returned.
                if (IntersectsCachedIslands(overhang, region, layerIndex, extrusionWidthMicrons))
                {
                    return overhang;
                }
            }

            var newOverhang = new LayerCollisionMap(region, layerIndex);
            // The group's Version field is set to the extrusion width that was used for the
            // matching.
            newOverhang.Version = extrusionWidthMicrons;
            overhangs.Add(newOverhang);
            return newOverhang;
        }
    }
}
