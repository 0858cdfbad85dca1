/*
 * Static helpers used during slicing turn layer polygons (integer-point contours grouped into
 * areas) into printable segment paths, and compute the per-layer areas those paths need. The
 * infill generators walk each area and hand the non-empty ones to an infill helper, optionally
 * first splitting off thin regions that are printed as single lines. The solid-layer helpers find
 * top and bottom surfaces by differencing a macro layer against its neighbours, then widen them
 * across several layers: CreateSIA produces the Tops, Bottoms and Sums that SumSIA and
 * RemoveSpecialSIAFromSIA later read and rewrite. The support helpers group micro layers by height
 * and build support islands through a factory. The first-layer helpers collect outlines and offset
 * them outward into brim and skirt loops, and the brim loops are reordered so that each loop is
 * followed by the loops it encloses.
 */
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;
using Cyrinia.Aura.Engine.Util.PolygonOptimizer;
using Cyrinia.EntityFiller.MicroLayer;
using Cyrinia.LayersStruct;
using Cyrinia.LayersStruct.PrintLayer;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Inset;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.SupportIsland;
using Cyrinia.LayersStruct.PrintLayerFirst;
using Cyrinia.SettingsDB.Models;
using Cyrinia.Slicer;
using MSClipperLib;
using static Cyrinia.EntityFiller.SupportHelper;

namespace Cyrinia.EntityFiller
{
    public static partial class EntityFillerHelper
    {
        /// <summary>
        /// Length threshold, in the same units as Segment.LengthUM, below which ClearSmallSegments
        /// drops an end point of an overhang polyline.
        /// </summary>
        private static readonly int _minPossibleDistanceSegments = 10;

        /// <summary>
        /// Thin regions are split off first and returned as single-line paths. Only the area left
        /// over is zig-zag filled, and those paths are appended after the thin lines in the
        /// returned list.
        /// </summary>
        public static List<List<Segment>> GenerateInfillsWithMergeThin(
            List<List<List<IntPoint>>> areas,
            long ewum,
            long maxProximityDistance,
            long minProximityDistance,
            double angle,
            int infillExtendIntoPerimeter,
            InfillHelperPlastic infillHelper)
        {
            // The tuple holds the thin-line paths and the polygons that remain for regular infill.
            var t = GenerateInfillsWithThinLines(areas, ewum, maxProximityDistance, minProximityDistance);
            var segmentsForInfill = t.thinLines;
            var areasForInfill = t.areasForInfill;
            var zigZags = GenerateZigZagInfill(areasForInfill, ewum, angle, infillExtendIntoPerimeter, infillHelper);
            // The thin-line list itself is extended and returned, so thin lines always come before
            // the zig-zag paths.
            segmentsForInfill.AddRange(zigZags);

            return segmentsForInfill;
        }

        /// <summary>
        /// Produces straight-line infill for each area. Each resulting path goes through the
        /// collector, and the collector's Result list is what gets returned.
        /// </summary>
        public static List<List<Segment>> GenerateLineInfill(
            List<List<List<IntPoint>>> areasForInfill,
            long ewum,
            double angle,
            int infillExtendIntoPerimeter,
            InfillHelperUtil infillHelper)
        {
            // Result must be set here, because Collect adds to it.
            var collector = new SegmentCollector { Result = new List<List<Segment>>() };

            foreach (var insettedInfill in areasForInfill)
            {
                // Areas that fail TrueAny are skipped, so an input with no usable areas yields an
                // empty list rather than null.
                if (insettedInfill.TrueAny())
                {
                    // The same ewum value is passed twice: once as a long and once truncated to
                    // int.
                    var lineInfillPaths = infillHelper.GetLineInfillPaths(insettedInfill, ewum, angle,
                        infillExtendIntoPerimeter, (int)ewum, 0, 0L);
                    if (lineInfillPaths != null && lineInfillPaths.Any())
                    {
                        // Each path is handed to Collect one at a time instead of being added as a
                        // batch.
                        lineInfillPaths.ForEach(collector.Collect);
                    }
                }
            }

            return collector.Result;
        }

        /// <summary>
        /// Produces zig-zag infill for each non-empty area, passing ewum both as the width argument
        /// and as a later spacing argument, and concatenates the helper's paths in area order.
        /// </summary>
        public static List<List<Segment>> GenerateZigZagInfill(
            List<List<List<IntPoint>>> areasForInfill,
            long ewum,
            double angle,
            int infillExtendIntoPerimeter,
            InfillHelperPlastic infillHelper)
        {
            var result = new List<List<Segment>>();

            foreach (var insettedInfill in areasForInfill)
            {
                if (insettedInfill.TrueAny())
                {
                    // Null or empty results from the helper are tolerated and contribute nothing.
                    var zigZagInfillPaths = infillHelper.GetZigZagInfillPaths(insettedInfill, ewum, angle,
                        infillExtendIntoPerimeter, ewum, 0);
                    if (zigZagInfillPaths != null && zigZagInfillPaths.Any())
                    {
                        result.AddRange(zigZagInfillPaths);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same loop shape as the zig-zag generator, but calls the concentric path generator with
        /// the same argument pattern.
        /// </summary>
        public static List<List<Segment>> GenerateConcentricInfill(
            List<List<List<IntPoint>>> areasForInfill,
            long ewum,
            double angle,
            int infillExtendIntoPerimeter,
            InfillHelperPlastic infillHelper)
        {
            var result = new List<List<Segment>>();

            foreach (var insettedInfill in areasForInfill)
            {
                if (insettedInfill.TrueAny())
                {
                    var zigZagInfillPaths = infillHelper.GetConcentricInfillPaths(insettedInfill, ewum, angle,
                        infillExtendIntoPerimeter, ewum, 0);
                    if (zigZagInfillPaths != null && zigZagInfillPaths.Any())
                    {
                        result.AddRange(zigZagInfillPaths);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Space-filling-curve infill needs the extent of each area, so every point of every
        /// contour is gathered into one flat list and its bounding box is handed to the helper
        /// together with the area itself.
        /// </summary>
        public static List<List<Segment>> GenerateHilbertCurveInfill(
            List<List<List<IntPoint>>> areasForInfill,
            long ewum,
            double angle,
            int infillExtendIntoPerimeter,
            InfillHelperPlastic infillHelper)
        {
            var result = new List<List<Segment>>();

            foreach (var insettedInfill in areasForInfill)
            {
                if (insettedInfill.TrueAny())
                {
                    // Outer contours and holes alike go into the point list, so the box covers the
                    // whole area.
                    var allPoints = new List<IntPoint>();
                    foreach (var polygon in insettedInfill)
                    {
                        foreach (var point in polygon)
                        {
                            allPoints.Add(point);
                        }
                    }

                    if (!allPoints.Any())
                    {
                        // An area that passes TrueAny but contains no points ends the whole method
                        // with a new empty list.
                        return new List<List<Segment>>();
                    }

                    // The box is computed per area, not once for all areas, so each area gets its
                    // own curve extent.
                    var bounds = GeometryUtils.GetBoundingBox2(allPoints);

                    var hilbertCurveInfillPaths =
                        infillHelper.GetHilbertCurveInfillPaths(insettedInfill, bounds, angle,
                            infillExtendIntoPerimeter, ewum);
                    if (hilbertCurveInfillPaths != null && hilbertCurveInfillPaths.Any())
                    {
                        result.AddRange(hilbertCurveInfillPaths);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds chord-pattern infill per area, using that area's bounding box the same way the
        /// Hilbert curve generator does.
        /// </summary>
        public static List<List<Segment>> GenerateArchimedeanChordsInfill(
            List<List<List<IntPoint>>> areasForInfill,
            long ewum,
            double angle,
            int infillExtendIntoPerimeter,
            InfillHelperPlastic infillHelper)
        {
            var result = new List<List<Segment>>();

            foreach (var insettedInfill in areasForInfill)
            {
                if (insettedInfill.TrueAny())
                {
                    var allPoints = new List<IntPoint>();
                    foreach (var polygon in insettedInfill)
                    {
                        foreach (var point in polygon)
                        {
                            allPoints.Add(point);
                        }
                    }

                    if (!allPoints.Any())
                    {
                        return new List<List<Segment>>();
                    }

                    // Bounds taken from all of this area's points, holes included.
                    var bounds = GeometryUtils.GetBoundingBox2(allPoints);

                    var pathsList =
                        infillHelper.GetArchimedeanChordsInfillPaths(insettedInfill, bounds, angle,
                            infillExtendIntoPerimeter, ewum);
                    if (pathsList != null && pathsList.Any())
                    {
                        result.AddRange(pathsList);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds octagram spiral infill per area, using the same per-area bounding box as the
        /// other curve generators.
        /// </summary>
        public static List<List<Segment>> GenerateOctagramSpiralInfill(
            List<List<List<IntPoint>>> areasForInfill,
            long ewum,
            double angle,
            int infillExtendIntoPerimeter,
            InfillHelperPlastic infillHelper)
        {
            var result = new List<List<Segment>>();

            foreach (var insettedInfill in areasForInfill)
            {
                if (insettedInfill.TrueAny())
                {
                    var allPoints = new List<IntPoint>();
                    foreach (var polygon in insettedInfill)
                    {
                        foreach (var point in polygon)
                        {
                            allPoints.Add(point);
                        }
                    }

                    if (!allPoints.Any())
                    {
                        return new List<List<Segment>>();
                    }

                    // The box covers this area's points only.
                    var bounds = GeometryUtils.GetBoundingBox2(allPoints);

                    var pathsList =
                        infillHelper.GetOctagramSpiralInfillPaths(insettedInfill, bounds, angle,
                            infillExtendIntoPerimeter, ewum);
                    if (pathsList != null && pathsList.Any())
                    {
                        result.AddRange(pathsList);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns only the thin-line paths found in the areas. The leftover polygons that would
        /// normally receive regular infill are discarded.
        /// </summary>
        public static List<List<Segment>> GenerateFillThinLines(
            List<List<List<IntPoint>>> areas,
            long ewum,
            long maxProximityDistance,
            long minProximityDistance)
        {
            var t = GenerateInfillsWithThinLines(areas, ewum, maxProximityDistance, minProximityDistance);
            return t.thinLines;
        }

        /// <summary>
        /// Asks FindThinLines, per area, to separate paths for regions narrower than the proximity
        /// limits from the polygons left over. It gathers both kinds across all areas, in input
        /// order.
        /// </summary>
        private static (List<List<Segment>> thinLines, List<List<List<IntPoint>>> areasForInfill)
            GenerateInfillsWithThinLines(
                List<List<List<IntPoint>>> areas,
                long ewum,
                long maxProximityDistance,
                long minProximityDistance)
        {
            var areasForInfill = new List<List<List<IntPoint>>>();
            var allLines = new List<List<Segment>>();

            foreach (var currentArea in areas)
            {
                // The distances are passed as max first, then min, followed by the extrusion
                // width.
                var (lines, polys) = currentArea.FindThinLines(maxProximityDistance, minProximityDistance, ewum);

                // The leftover polygons may be null, so they are checked before being added.
                if (polys is not null)
                    if (polys.Any())
                        areasForInfill.AddRange(polys);

                if (lines.TrueAny())
                    allLines.AddRange(lines);
            }

            return (allLines, areasForInfill);
        }

        /// <summary>
        /// Reports whether a loop's summed segment length exceeds eight extrusion widths. For
        /// example, with ewum 400 the limit is 3200, and segments of 1000, 1500 and 800 reach 3300
        /// on the third, so the method returns true there. A loop whose total stays at or below the
        /// limit, including an empty loop, returns false.
        /// </summary>
        public static bool CheckForMerge(List<Segment> polygon, int ewum)
        {
            var flagMerge = false;
            // The int accumulator relies on the running sum staying within int range.
            var sumOfLength = 0;
            var maxLength = ewum * 2 * 4;

            foreach (var model in polygon)
            {
                sumOfLength += model.LengthUM;
                if (sumOfLength <= maxLength)
                    continue;

                flagMerge = true;
                return flagMerge;
            }
            return false;
        }

        /// <summary>
        /// Rewrites each island in place. Loops longer than the CheckForMerge limit are replaced by
        /// the lines MergeOverlappingLines returns, and shorter loops are kept as they are. Islands
        /// left empty afterwards are removed.
        /// </summary>
        public static void MergeCloseLoops(List<List<List<Segment>>> loops, int ewum)
        {
            var j = 0;
            var t = 0;
            for (; t < loops.Count; t++)
            {
                var l = new List<List<Segment>>();
                for (j = 0; j < loops[t].Count; j++)
                {
                    if (CheckForMerge(loops[t][j], ewum))
                    {
                        // One merged loop may expand into several lines, so they are spliced into
                        // the new list with AddRange.
                        var lines = loops[t][j].MergeOverlappingLines(ewum);
                        l.AddRange(lines);
                    }
                    else
                    {
                        l.Add(loops[t][j]);
                    }
                }
                // The island is swapped out only after all of its loops are processed, so the
                // inner loop indexes the original list.
                loops[t] = l;
            }
            // The scan runs backwards so that RemoveAt does not shift indexes still to be visited.
            for (var i = loops.Count - 1; i >= 0; i--)
            {
                if (!loops[i].TrueAny())
                {
                    loops.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Splits each area into a part supported by the previous layer and an overhang part. The
        /// first element of the returned tuple holds the overhang pieces and the second holds the
        /// supported pieces. A null input gives two nulls. A missing previous border returns the
        /// areas unchanged with a null overhang.
        /// </summary>
        public static (List<List<List<IntPoint>>> areas, List<List<List<IntPoint>>> overhangArea) GetRegularAndOverhangAreas(List<List<List<IntPoint>>> areas, IReadOnlyList<List<List<IntPoint>>> prevLayerBorder, long overhangOffset, long selfSupportLength)
        {
            if (areas == null)
                return (null, null);
            if (!prevLayerBorder.TrueAny())
                return (areas, null);

            var overhangAreaMasterList = new List<List<List<IntPoint>>>();

            var areaMasterList = new List<List<List<IntPoint>>>();

            // The previous layer is grown by selfSupportLength, so material within that distance
            // of it counts as supported.
            var selfSupportArea = prevLayerBorder.Offset(selfSupportLength, 10, true);

            foreach (var area in areas)
            {
                // Whatever lies outside the grown support region is the raw overhang.
                var concentricOverhangs = area.Difference(selfSupportArea, 10, true);

                // The raw overhang is widened by the overhang offset plus the self-support length,
                // which pulls in the nearby supported border as well. For example, with an offset
                // of 300 and a self-support length of 500, it grows by 800.
                var outlineOverhangsRough = concentricOverhangs.Offset(overhangOffset + selfSupportLength, 10, false);

                // What stays after removing the widened overhang is printed normally.
                var normalArea = area.Difference(outlineOverhangsRough, 10, false);

                // The final overhang is the rest of the area, so the two parts together cover it.
                var overhangAreasFinal = area.Difference(normalArea, 10, true);

                areaMasterList.AddRange(normalArea);
                overhangAreaMasterList.AddRange(overhangAreasFinal);
            }

            return (overhangAreaMasterList, areaMasterList);
        }

        /// <summary>
        /// Marks the parts of each perimeter loop that fall outside the given border as overhang.
        /// Those segments get the given speed and have their ExtrusionWidthCorrection multiplied by
        /// perimeterFlowMultiplier. Segments are split where an overhang starts or ends inside
        /// them, so only the overhanging stretch changes.
        /// </summary>
        public static void MarkSegmentsAsOverhang(List<List<List<Segment>>> segmentPolygonList,
            List<List<List<IntPoint>>> border,
            int speed, double perimeterFlowMultiplier)
        {
            if (!segmentPolygonList.TrueAny())
            {
                return;
            }

            foreach (var island in segmentPolygonList)
            {
                foreach (var segments in island)
                {
                    // The loop is clipped against the border as an open path. Each resulting
                    // polyline is a run of the loop that lies outside the border.
                    var diff = PolygonHelper.SegmentsToPoints(segments).DifferenceForContour(border, true);
                    foreach (var overhang in diff)
                    {
                        // Repeated points and very short end edges are removed first, so tiny
                        // clipping slivers do not mark segments.
                        overhang.ClearSmallSegments();
                        if (overhang.Count < 2) continue;
                        // A two-point overhang lies within one segment, which is cut into up to
                        // three pieces with the middle one marked.
                        if (overhang.Count == 2)
                        {
                            for (var i = 0; i < segments.Count; i++)
                            {
                                if (!PolygonHelper.IsPointOnSegment(overhang[0], segments[i].StartPoint,
                                        segments[i].EndPoint) ||
                                    !PolygonHelper.IsPointOnSegment(overhang[1], segments[i].StartPoint,
                                        segments[i].EndPoint))
                                    continue;

                                // gap0 is the distance from the segment start to the nearer
                                // overhang end. gap1 is the same from the segment end. Together
                                // they tell SplitToThree where the middle piece begins and ends.
                                var gap0 = Math.Min(
                                    segments[i].StartPoint.DistanceTo(overhang[0]),
                                    segments[i].StartPoint.DistanceTo(overhang[1]));

                                var gap1 = Math.Min(
                                    segments[i].EndPoint.DistanceTo(overhang[0]),
                                    segments[i].EndPoint.DistanceTo(overhang[1]));
                                (Segment segment1, Segment segment2, Segment segment3) split = segments[i].SplitToThree((int)gap0, (int)gap1);
                                // Each piece is inserted at the same index in the order third,
                                // middle, first, so they end up in the order first, middle, third.
                                segments.RemoveAt(i);

                                if (split.segment3 is not null)
                                {
                                    segments.Insert(i, split.segment3);
                                }

                                if (split.segment2 is not null)
                                {
                                    split.segment2.SetSpeed(speed);
                                    split.segment2.ExtrusionWidthCorrection *= perimeterFlowMultiplier;
                                    segments.Insert(i, split.segment2);
                                }

                                if (split.segment1 is not null)
                                {
                                    segments.Insert(i, split.segment1);
                                }

                                // Only the first segment that contains both end points is split.
                                break;
                            }
                        }
                        else
                        {
                            // A longer overhang starts in one segment and follows the loop through
                            // later segments. Setting restart, or breaking out at the end, stops
                            // the scan after the first segment that contains both of its first two
                            // points.
                            var restart = false;
                            for (var i = 0; i < segments.Count && !restart; i++)
                            {
                                if (PolygonHelper.IsPointOnSegment(overhang[0], segments[i].StartPoint,
                                        segments[i].EndPoint) &&
                                    PolygonHelper.IsPointOnSegment(overhang[1], segments[i].StartPoint,
                                        segments[i].EndPoint))

                                {
                                    // If the polyline runs against the loop's direction, it is
                                    // reversed and the scan starts again from index 0. Setting i
                                    // to -1 lets the loop increment bring it to 0.
                                    if (overhang[1] == segments[i].StartPoint)
                                    {
                                        overhang.Reverse();
                                        i = -1;
                                        continue;
                                    }

                                    // When the overhang begins exactly at a segment start, the
                                    // whole segment is marked. Otherwise the segment is split at
                                    // the overhang start and only the tail is marked.
                                    if (overhang[0] == segments[i].StartPoint)
                                    {
                                        segments[i].SetSpeed(speed);
                                        segments[i].ExtrusionWidthCorrection *= perimeterFlowMultiplier;

                                        i++;
                                    }
                                    else
                                    {
                                        (Segment segment1, Segment segment2) slice = segments[i].Split(overhang[0]);
                                        var first = slice.segment1;
                                        var last = slice.segment2;

                                        segments.RemoveAt(i);

                                        last.SetSpeed(speed);
                                        last.ExtrusionWidthCorrection *= perimeterFlowMultiplier;

                                        // The unmarked head and the marked tail replace the
                                        // original segment, and i skips past both.
                                        segments.InsertRange(i, new List<Segment> { first, last });

                                        i += 2;
                                    }

                                    // Later overhang points are matched against consecutive
                                    // segments. The index wraps to 0 because the loop is closed.
                                    for (var j = 2; j < overhang.Count; j++)

                                    {
                                        if (i >= segments.Count)
                                        {
                                            i = 0;
                                        }

                                        // A point that is not this segment's end must lie inside
                                        // it. The segment is then split there, the leading part is
                                        // marked, and the walk ends.
                                        if (segments[i].EndPoint != overhang[j])
                                        {
                                            if (!PolygonHelper.IsPointOnSegment(overhang[j], segments[i].StartPoint,
                                                    segments[i].EndPoint))
                                            {
                                                restart = true;
                                                break;
                                            }

                                            (Segment segment1, Segment segment2) slice = segments[i].Split(overhang[j]);
                                            var first = slice.segment1;
                                            var last = slice.segment2;

                                            first.SetSpeed(speed);
                                            first.ExtrusionWidthCorrection *= perimeterFlowMultiplier;

                                            segments.RemoveAt(i);
                                            // Zero-length pieces from splitting exactly at a
                                            // vertex are not reinserted.
                                            if (last.LengthUM != 0)
                                            {
                                                segments.Insert(i, last);
                                            }

                                            if (first.LengthUM != 0)
                                            {
                                                segments.Insert(i, first);
                                            }

                                            restart = true;
                                            break;
                                        }

                                        // The overhang passes through this whole segment, so it is
                                        // marked.
                                        segments[i].SetSpeed(speed);
                                        segments[i].ExtrusionWidthCorrection *= perimeterFlowMultiplier;

                                        i++;
                                        // At the last overhang point, the segment that follows is
                                        // also given the overhang speed when it starts where the
                                        // overhang started. This happens for a run that wraps the
                                        // whole loop. Only its speed is set, not its flow.
                                        if (j >= overhang.Count - 1)
                                        {
                                            if (i >= segments.Count)
                                            {
                                                i = 0;
                                            }

                                            if (overhang[0] == segments[i].StartPoint)
                                            {
                                                segments[i].SetSpeed(speed);
                                            }

                                            restart = true;
                                            break;
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // A further clean-up pass runs the threshold overload of ClearSmallSegments over every
            // island, after all of the splitting.
            segmentPolygonList.ForEach(s => s.ClearSmallSegments(10));
        }

        /// <summary>
        /// Cleans an overhang polyline in place. Repeated consecutive points are removed, then the
        /// last point is dropped if the final edge is shorter than the threshold, then the first
        /// point is dropped if the first edge is too short. For example, with points A, A, B, C and
        /// |BC| = 5, the result is A, B, and then B alone if |AB| is also under 10.
        /// </summary>
        private static void ClearSmallSegments(this List<IntPoint> polygon)
        {
            // The walk runs from the end toward the start, so RemoveAt never shifts points that
            // have not been checked yet.
            var i = polygon.Count - 1;
            while (i > 0)
            {
                if (polygon[i] == polygon[i - 1])
                {
                    polygon.RemoveAt(i);
                }
                i--;
            }

            // A single remaining point has no edge to measure.
            if (polygon.Count < 2)
                return;

            if (new Segment(polygon[polygon.Count - 1], polygon[polygon.Count - 2]).LengthUM < _minPossibleDistanceSegments)
                polygon.RemoveAt(polygon.Count - 1);

            if (polygon.Count < 2)
                return;

            if (new Segment(polygon[0], polygon[1]).LengthUM < _minPossibleDistanceSegments)
                polygon.RemoveAt(0);
        }

        /// <summary>
        /// Intersects every area set in the list, so only the region present in all of them
        /// remains. First throws on an empty list. A single entry is returned after filtering only.
        /// </summary>
        public static List<List<List<IntPoint>>> GenerateAreaRes(
            List<List<List<List<IntPoint>>>> areasAfterInset0)
        {
            var polyAreaResultList = areasAfterInset0.First();

            for (var i = 1; i < areasAfterInset0.Count; i++)
            {
                polyAreaResultList = PolygonHelper.Intersect(polyAreaResultList, areasAfterInset0[i]);
            }

            // Keeps only polygons whose first contour has at least three points, which drops
            // degenerate lines and points left by the intersection.
            polyAreaResultList = polyAreaResultList.Where(poly => poly.TrueAny() && poly.First().Count > 2).ToList();

            return polyAreaResultList;
        }

        /// <summary>
        /// Shrinks the outline by half an extrusion width and grows it back, which removes features
        /// narrower than one width. For example, with ewum 400, a strip 300 wide vanishes at the
        /// 200 inset and does not return. A null or empty outline gives null.
        /// </summary>
        public static List<List<List<IntPoint>>> GetInsetOuter(List<List<List<IntPoint>>> areaOutline, int ewum,
            int cleanDistance)
        {
            if (areaOutline is null || !areaOutline.Any())
                return default;

            return areaOutline.Offset(-ewum / 2, cleanDistance, false).Offset(ewum / 2, cleanDistance, false);
        }

        /// <summary>
        /// Builds one SupportLayerData per requested height from every model's micro layers at that
        /// height. The first layer is kept as a group of its own, and GetMacroGroups groups the
        /// rest using the Object entity flag. Each height must have at least one micro layer, and
        /// the list of heights must not be empty, or First throws.
        /// </summary>
        public static List<List<SupportLayerData>> GetMacroGroupsForSupports(List<ISlicedModel> slicedModels, List<int> zUMs)
        {
            var groupSupports = new List<List<SupportLayerData>>();
            var supportLayerDatas = new List<SupportLayerData>();
            var allMicroLayers = slicedModels.SelectMany(m => m.MicroLayers).ToList();

            foreach (var zUM in zUMs)
            {
                // Layers from different models that share a height are treated together.
                var microLayers = allMicroLayers.Where(ml => ml.AbsoluteZUM == zUM).ToList();

                // Index, height and entity of the result are taken from the first matching micro
                // layer only.
                var microLayer = microLayers.First();

                // The combined inset-0 border of every layer at this height is passed to the
                // result.
                var insets0 = microLayers.Where(ml => ml.BorderInset0.TrueAny()).SelectMany(ml => ml.BorderInset0).ToList();
                // Block and enforce areas are fresh for each height, so masks never leak into
                // another layer.
                List<List<List<IntPoint>>> supportBlockAreas = new();
                List<List<List<IntPoint>>> supportEnforceAreas = new();

                foreach (var current in microLayers)
                {
                    var capture = new MicroLayerCapture { MicroLayer = current };
                    var maskHolder = new MaskHolder();

                    // Layers with neither block nor enforce masks contribute nothing and are
                    // skipped.
                    if (capture.MicroLayer.SupportEnforceMasks.Count == 0 &&
                        capture.MicroLayer.SupportBlockMasks.Count == 0)
                        continue;

                    // The capture's Filter chooses which layers at this height supply the inset
                    // border, and that border is grown by 10 before the masks are applied to it.
                    var insets = microLayers.Where(ml => capture.Filter(ml)).SelectMany(ml => ml.BorderInset0).ToList();
                    maskHolder.Area = insets.Offset(10, 10, false);

                    if (capture.MicroLayer.SupportBlockMasks.Count > 0)
                    {
                        // Each mask's selected contours are flattened into one list, and empty
                        // contours are dropped.
                        supportBlockAreas.AddRange(capture.MicroLayer.SupportBlockMasks
                            .SelectMany(mask => maskHolder.SelectBlockArea(mask))
                            .Where(contour => contour.TrueAny())
                            .ToList());
                    }

                    if (capture.MicroLayer.SupportEnforceMasks.Count > 0)
                    {
                        supportEnforceAreas.AddRange(capture.MicroLayer.SupportEnforceMasks
                            .SelectMany(mask => maskHolder.SelectEnforceArea(mask))
                            .Where(contour => contour.TrueAny())
                            .ToList());
                    }
                }

                var result = new SupportLayerData(microLayer.LayerIndex, microLayer.AbsoluteZUM, microLayer.LayerEntity, insets0, supportBlockAreas, supportEnforceAreas);
                supportLayerDatas.Add(result);
            }

            // The first layer's data is always put in a group of its own, ahead of the grouped
            // remainder.
            var first = supportLayerDatas.First();
            groupSupports.Add(new List<SupportLayerData> { first });

            supportLayerDatas = supportLayerDatas.Skip(1).ToList();
            var macroGroups = supportLayerDatas.GetMacroGroups(s => s.LayerEntity.HasFlag(LayerEntity.Object));
            groupSupports.AddRange(macroGroups);

            return groupSupports;
        }

        /// <summary>
        /// Builds one support island per region in the layer. For each region it generates
        /// perimeter, infill and contour content, creates the island object for the requested
        /// support type, and fills it. An island is kept only if it ends up with perimeters or
        /// infill.
        /// </summary>
        public static List<ISupportIsland> GetSupportIslands(SessionSet sessionSet, PolygonOptimizer polygonOptimizer,
            ISupportHelperWrapper supportHelper,
            ILayerStructFactory layerStructFactory,
            List<List<List<IntPoint>>> supportIslandsInLayer, long absoluteZUM, int layerIndex,
            SupportIslandType supportType)
        {
            var supportIslands = new List<ISupportIsland>();

            // An empty or missing region list yields an empty result, not null.
            if (!supportIslandsInLayer.TrueAny())
            {
                return supportIslands;
            }

            foreach (var supportIslandData in supportIslandsInLayer)
            {
                ISupportIsland supportIsland;

                SupportHelper.SupportIslandContent supportContent;

                // First-layer content has its own generator. Other types share one generator, with
                // a flag telling interface support apart.
                if (supportType == SupportIslandType.FirstLayer)
                {
                    supportContent = supportHelper.GenerateFLSupportIslandContent(sessionSet, supportIslandData, layerIndex);
                }
                else
                {
                    var interfaceSupport = supportType == SupportIslandType.Interface;
                    supportContent =
                    supportHelper.GenerateSupportIslandContent(sessionSet, supportIslandData, interfaceSupport, layerIndex);
                }

                switch (supportType)
                {
                    // Thick and first-layer support are both created as thick islands. Only the
                    // content generated above differs between them.
                    case SupportIslandType.Thick:
                        supportIsland = layerStructFactory.CreateSupportIslandThick(sessionSet, polygonOptimizer, absoluteZUM, layerIndex);
                        break;
                    case SupportIslandType.FirstLayer:
                        supportIsland = layerStructFactory.CreateSupportIslandThick(sessionSet, polygonOptimizer, absoluteZUM, layerIndex);
                        break;
                    case SupportIslandType.Thin:
                        supportIsland = layerStructFactory.CreateSupportIslandThin(sessionSet, polygonOptimizer, absoluteZUM, layerIndex);
                        break;
                    case SupportIslandType.Interface:
                        supportIsland = layerStructFactory.CreateSupportIslandInterface(sessionSet, polygonOptimizer, absoluteZUM,
                            layerIndex);
                        break;
                    default:
                        // The content is already generated before this throw, so an unsupported
                        // type fails only after that work is done.
                        throw new Exception("Not correct support type");
                }

                if (supportContent.Perimeters.TrueAny())
                {
                    supportIsland.Perimeters.AddRange(supportContent.Perimeters);
                }

                if (supportContent.Infills.TrueAny())
                {
                    supportIsland.Infill.AddRange(supportContent.Infills);
                }

                if (supportContent.Contour.TrueAny())
                {
                    supportIsland.Contour.AddRange(supportContent.Contour);
                }

                // A contour alone does not make an island worth keeping.
                if (supportIsland.Perimeters.TrueAny() ||
                    supportIsland.Infill.TrueAny())
                {
                    supportIslands.Add(supportIsland);
                }
            }

            return supportIslands;
        }

        /// <summary>
        /// Finds bottom surfaces: the parts of the current layer's area not covered by the solid
        /// area of the layer below. Null entries are dropped from both inputs first. When the layer
        /// below has no solid area at all, the result is an empty list instead of the difference.
        /// </summary>
        public static List<List<List<IntPoint>>> GetBottoms(MicroLayerBase current, MicroLayerBase bottom)
        {
            var currentAreaRes = current.AreaRes.Where(asfo => asfo is not null).ToList();
            var bottomAreaForSolid = bottom.AreaForSolid.Where(asfo => asfo is not null).ToList();
            var result = currentAreaRes.Difference(bottomAreaForSolid, 50, true, false);

            if (bottomAreaForSolid.Any())
                return result;

            return new List<List<List<IntPoint>>>();
        }

        /// <summary>
        /// Finds top surfaces: the parts of the current layer's area not covered by the solid area
        /// of the layer above, after null entries are dropped. Unlike GetBottoms, there is no
        /// special case for an empty layer above.
        /// </summary>
        public static List<List<List<IntPoint>>> GetTops(MicroLayerBase current, MicroLayerBase top)
        {
            var currentAreaRes = current.AreaRes.Where(asfo => asfo is not null).ToList();
            var topAreaForSolid = top.AreaForSolid.Where(asfo => asfo is not null).ToList();
            var result = currentAreaRes.Difference(topAreaForSolid, 50, true, false);

            return result;
        }
        /// <summary>
        /// Pairs the computed top, bottom and sum areas with the macro layer index they were built
        /// for.
        /// </summary>
        public struct SIAAreasByMacroLayersFP
        {
            public SlicedModel.SIAreas SIA { readonly get; set; }
            public int MacroLayerIndex { readonly get; set; }

        }
        /// <summary>
        /// Computes top, bottom and sum areas for macro layer i from its neighbours. A zero layer
        /// count for a side leaves that side empty. Layer 0 uses its whole area as bottom, and the
        /// last layer uses its whole area as top. i must be a valid index into the list.
        /// </summary>
        public static SIAAreasByMacroLayersFP CreateSIA(
            int i,
            List<MicroLayerMacro> microLayersGroups,
            int topLayerCount,
            int bottomLayerCount)
        {
            var sia = new SlicedModel.SIAreas();

            var index = i;
            var bottomIndex = i - 1;
            var topIndex = i + 1;

            var bottomLayers = new List<List<List<IntPoint>>>();
            if (bottomLayerCount != 0)
            {
                // Bottoms compare this layer with the one below, index i - 1.
                bottomLayers = index >= 1
                    ? GetBottoms(microLayersGroups[index], microLayersGroups[bottomIndex])
                    : microLayersGroups[index].AreaRes;
            }

            var topLayers = new List<List<List<IntPoint>>>();
            if (topLayerCount != 0)
            {
                // Tops compare this layer with the one above, index i + 1.
                topLayers = i < microLayersGroups.Count - 1
                    ? GetTops(microLayersGroups[index], microLayersGroups[topIndex])
                    : microLayersGroups[index].AreaRes;
            }

            sia.Bottoms = bottomLayers;
            sia.Tops = topLayers;

            // Sums is the union of bottoms and tops, which is the area that needs solid fill on
            // this layer.
            sia.Sums = PolygonHelper.UnionPoly(sia.Bottoms, sia.Tops, true);
            var result = new SIAAreasByMacroLayersFP();
            result.SIA = sia;
            result.MacroLayerIndex = i;
            return result;
        }

        /// <summary>
        /// Widens the solid area of a middle layer. It unions the tops of the next solidTop - 1
        /// layers and the bottoms of the previous solidBottom - 1 layers, each clipped to this
        /// layer's area, into the existing Sums. For example, with solidTop 3, the layers at
        /// currentIndex + 1 and + 2 are used. sia and macroLayers must be indexed alike, and Sums
        /// must already exist from CreateSIA.
        /// </summary>
        public static void SumSIA(int currentIndex, List<SlicedModel.SIAreas> sia, List<MicroLayerMacro> macroLayers,
            int solidTop, int solidBottom)
        {
            // The last index and indexes below solidBottom are not widened here.
            if (currentIndex >= solidBottom && currentIndex <= sia.Count - 2)
            {
                var bottom = new List<List<List<IntPoint>>>();
                var top = new List<List<List<IntPoint>>>();

                for (var j = 1; j < solidTop; j++)
                {
                    var index = currentIndex + j;
                    if (index >= macroLayers.Count)
                    {
                        continue;
                    }

                    // Surfaces from other layers are clipped to this layer's occupied area, so
                    // solid fill is never added where this layer has no material.
                    var areOccupied = macroLayers[currentIndex].AreaRes;
                    var topSIA = PolygonHelper.Intersect(sia[index].Tops, areOccupied);
                    if (topSIA.TrueAny())
                    {
                        top = PolygonHelper.UnionPoly(top, topSIA, true);
                    }
                }

                for (var j = 1; j < solidBottom; j++)
                {
                    var index = currentIndex - j;
                    if (index < 0)
                    {
                        continue;
                    }

                    var bottomSIA = PolygonHelper.Intersect(sia[index].Bottoms, macroLayers[currentIndex].AreaRes);

                    if (bottomSIA.TrueAny())
                    {
                        bottom = PolygonHelper.UnionPoly(bottom, bottomSIA, true);
                    }
                }

                var sums = PolygonHelper.UnionPoly(bottom, top, true);
                sia[currentIndex].Sums = PolygonHelper.UnionPoly(sia[currentIndex].Sums, sums, false);
            }
            else if (currentIndex >= 1 && currentIndex < solidBottom)
            {
                // Cloned so that later edits to Sums do not change the layer's AreaRes.
                var sums = macroLayers[currentIndex].AreaRes.Clone();
                sia[currentIndex].Sums = sums;
            }
        }

        /// <summary>
        /// Subtracts the special tops from the tops of layer i and the special sums from its sums.
        /// Nothing changes unless the special set has tops on that layer. Both lists are indexed by
        /// the same layer index.
        /// </summary>
        public static void RemoveSpecialSIAFromSIA(int i, List<SlicedModel.SIAreas> siaSpecial,
            List<SlicedModel.SIAreas> sia)
        {
            if (siaSpecial[i].Tops.TrueAny())
            {
                if (sia[i].Tops.TrueAny())
                {
                    sia[i].Tops = sia[i].Tops.Difference(siaSpecial[i].Tops, 10, false, false);
                }

                if (sia[i].Sums.TrueAny())
                {
                    sia[i].Sums = sia[i].Sums.Difference(siaSpecial[i].Sums, 10, false, false);
                }
            }
        }

        /// <summary>
        /// Maps each macro layer to the union list of the occupied areas of its _insetsXFiber
        /// entries. A layer without those entries maps to an empty list. Adding the same layer
        /// object twice throws, because Dictionary.Add rejects duplicate keys.
        /// </summary>
        public static Dictionary<MicroLayerBase, List<List<List<IntPoint>>>> SumAreaOcupies(List<MicroLayerMacro> microLayers)
        {
            var result = new Dictionary<MicroLayerBase, List<List<List<IntPoint>>>>();
            foreach (var microLayerGroup in microLayers)
            {
                var aeraOccupies = new List<List<List<IntPoint>>>();
                if (microLayerGroup._insetsXFiber is not null)
                {
                    aeraOccupies.AddRange(microLayerGroup._insetsXFiber.SelectMany(f => f.AreaOccupied));
                }
                result.Add(microLayerGroup, aeraOccupies);
            }
            return result;
        }

        /// <summary>
        /// return Dictionary. Key is ZUm. Value is tuple of MacroIndex and Aggregates of LE from micro
        /// </summary>
        public static Dictionary<int, (int, LayerEntity)> GetUniqueZUms(List<ISlicedModel> models)
        {
            // The first micro layer seen at a height fixes that height's macro index. Later micro
            // layers at the same height only OR their LayerEntity flags into it. For example,
            // Object seen first and another flag seen later gives Object combined with that flag,
            // under the first layer's macro index.
            var result = new Dictionary<int, (int, LayerEntity)>();

            foreach (var model in models)
            {
                foreach (var microLayer in model.MicroLayers)
                {
                    if (result.ContainsKey(microLayer.AbsoluteZUM))
                    {
                        var temp = result[microLayer.AbsoluteZUM];
                        result[microLayer.AbsoluteZUM] = (temp.Item1, temp.Item2 | microLayer.LayerEntity);
                        continue;
                    }

                    result.Add(microLayer.AbsoluteZUM, (microLayer.MacroLayerIndex, microLayer.LayerEntity));
                }
            }

            return result;
        }

        /// <summary>
        /// Groups non-empty print layers by their absolute height, keeping input order within each
        /// group. Empty layers are left out entirely.
        /// </summary>
        public static Dictionary<int, List<IModelPrintLayer>> SplitPrintLayersToFirstAndOther(List<IModelPrintLayer> pls)
        {
            var result = new Dictionary<int, List<IModelPrintLayer>>();

            foreach (var layer in pls)
            {
                if (!layer.IsEmpty())
                    if (result.ContainsKey(layer.AbsoluteZUM))
                    {
                        result[layer.AbsoluteZUM].Add(layer);
                    }
                    else
                    {
                        result.Add(layer.AbsoluteZUM, new List<IModelPrintLayer> { layer });
                    }
            }
            return result;
        }

        /// <summary>
        /// Collects the outline area used for a brim without holes or for a skirt. Model island
        /// outers, plus support contours when support is on, are unioned. When neither of those
        /// features is requested, an empty list is returned.
        /// </summary>
        public static List<List<List<IntPoint>>> GetOuterOnFL(IPrintLayer fl, SessionSet sessionSet)
        {
            var areaOccupies = new List<List<List<IntPoint>>>();

            if ((sessionSet.Profile.GenerateBrim &&
                 !sessionSet.Profile.GenerateBrimInHoles) ||
                sessionSet.Profile.GenerateSkirt)
            {
                foreach (var model in fl.Models)
                {
                    foreach (var island in model.Islands)
                    {
                        // This branch runs only when a skirt is requested while the brim goes into
                        // holes. Full islands are then included as well.
                        if (sessionSet.Profile.GenerateBrimInHoles)
                        {
                            areaOccupies = areaOccupies.UnionPoly(island.GetFullIsland(), false);
                        }

                        areaOccupies = areaOccupies.UnionPoly(island.GetOuter(), false);
                    }
                }

                if (sessionSet.Profile.GenerateSupport)
                {
                    if (fl.SupportThick.TrueAny())
                    {
                        foreach (var island in fl.SupportThick)
                        {
                            var contour = island.Contour;
                            // Growing and then shrinking each support contour by the brim width
                            // closes gaps narrower than twice that width. For example, with a brim
                            // width of 400, gaps under 800 merge into one outline.
                            areaOccupies = areaOccupies.UnionPoly(
                                contour.Offset(sessionSet.Profile.BrimEWUM, 10, false)
                                    .Offset(-sessionSet.Profile.BrimEWUM, 10, false), false);
                        }
                    }

                    if (fl.SupportThin.TrueAny())
                    {
                        foreach (var island in fl.SupportThin)
                        {
                            var contour = island.Contour;
                            areaOccupies = areaOccupies.UnionPoly(
                                contour.Offset(sessionSet.Profile.BrimEWUM, 10, false)
                                    .Offset(-sessionSet.Profile.BrimEWUM, 10, false), false);
                        }
                    }
                }
            }

            return areaOccupies;
        }

        /// <summary>
        /// Collects full islands, holes included, plus closed support contours, for a brim that
        /// also goes into holes. Returns an empty list unless both brim options are set.
        /// </summary>
        public static List<List<List<IntPoint>>> GetFullIslandOnFL(IPrintLayer fl, SessionSet sessionSet)
        {
            var areaOccupies = new List<List<List<IntPoint>>>();

            if (sessionSet.Profile.GenerateBrim &&
                sessionSet.Profile.GenerateBrimInHoles)
            {
                foreach (var model in fl.Models)
                {
                    foreach (var island in model.Islands)
                    {
                        areaOccupies = areaOccupies.UnionPoly(island.GetFullIsland(), false);
                    }
                }

                if (sessionSet.Profile.GenerateSupport)
                {
                    if (fl.SupportThick.TrueAny())
                    {
                        foreach (var island in fl.SupportThick)
                        {
                            var contour = island.Contour;
                            // The same grow-then-shrink closing as in GetOuterOnFL, so nearby
                            // support pieces form one outline.
                            areaOccupies = areaOccupies.UnionPoly(
                                contour.Offset(sessionSet.Profile.BrimEWUM, 10, false)
                                    .Offset(-sessionSet.Profile.BrimEWUM, 10, false), false);
                        }
                    }

                    if (fl.SupportThin.TrueAny())
                    {
                        foreach (var island in fl.SupportThin)
                        {
                            var contour = island.Contour;
                            areaOccupies = areaOccupies.UnionPoly(
                                contour.Offset(sessionSet.Profile.BrimEWUM, 10, false)
                                    .Offset(-sessionSet.Profile.BrimEWUM, 10, false), false);
                        }
                    }
                }
            }

            return areaOccupies;
        }

        /// <summary>
        /// Builds BrimLoops loops, each offset from the previous outline, then reverses them and
        /// merges them into one ordered list of loops. For example, with a brim width of 400 and a
        /// part distance of 1000, the first outline sits 1000 + 400 - 200 = 1200 from the part.
        /// Each later loop moves out by 600 - 200 = 400, so loops are spaced one width apart.
        /// </summary>
        public static IModelBrim GenerateBrim(SessionSet sessionSet, Func<IModelBrim> createBrim,
            List<List<List<IntPoint>>> outers)
        {
            var brim = createBrim();
            // The first offset clears the part distance plus one full width. The half-width inset
            // below then places the line centre half a width beyond the gap.
            var distance = sessionSet.Profile.BrimEWUM + sessionSet.Profile.BrimDistanceToPart.ToUM();
            var brimLoops = new List<List<List<Segment>>>();

            for (var loop = 0; loop < sessionSet.Profile.BrimLoops; loop++)
            {
                var brimLoop = new List<List<Segment>>();

                var finalOutlines = new List<List<List<IntPoint>>>();
                // The outline is grown with round joins, split into separate islands, and then
                // inset by half a width.
                var temp = outers.OffsetRound(distance, 10, false).ProcessIntoSeparateIsland().Offset(-sessionSet.Profile.BrimEWUM / 2, 10, false);
                finalOutlines = finalOutlines.UnionPoly(temp, false);

                // After the first loop, each step starts from the previous loop's outline, so the
                // step no longer includes the part distance.
                distance = sessionSet.Profile.BrimEWUM + sessionSet.Profile.BrimEWUM / 2;
                outers = finalOutlines;

                foreach (var outer in finalOutlines)
                {
                    // Without brim in holes, only each outline's first contour becomes a loop.
                    // Otherwise every contour, holes included, becomes one.
                    if (!sessionSet.Profile.GenerateBrimInHoles)
                    {
                        brimLoop.Add(outer.FirstOrDefault().PointsToSegments(true));
                    }
                    else
                    {
                        brimLoop.AddRange(outer.Select(contour => contour.PointsToSegments(true)));
                    }
                }

                brimLoops.Add(brimLoop);
            }

            // Loops were built from the inside outward, so reversing puts the outermost loop first
            // before merging.
            brimLoops.Reverse();
            brim.BrimLoops.Add(brimLoops.MergeBrim());
            return brim;
        }

        /// <summary>
        /// Orders loops so that each chosen loop is followed by the loops found inside it. In the
        /// first group it picks a loop not enclosed by another loop of that group, moves it to the
        /// result, and lets HandleOuterAppearClockWise pull in the enclosed loops. The input groups
        /// are emptied as loops move into the result.
        /// </summary>
        private static List<List<Segment>> MergeBrim(this List<List<List<Segment>>> brimLoops)
        {
            var merged = new List<List<Segment>>();

            while (brimLoops.Count > 0)
            {
                for (var i = 0; i < brimLoops[0].Count; i++)
                {
                    var current = brimLoops[0][i];
                    // Loops that lie inside a sibling are left for the recursive pass, which takes
                    // them once their enclosing loop is placed.
                    if (brimLoops[0].OverlapWith(current, i))
                    {
                        continue;
                    }

                    var outer = current.SegmentsToPoints();
                    brimLoops[0].RemoveAt(i);
                    merged.Add(current);
                    brimLoops.HandleOuterAppearClockWise(merged, outer);

                    if (brimLoops.Count == 0)
                    {
                        break;
                    }

                    if (brimLoops[0].Count == 0)
                    {
                        brimLoops.RemoveAt(0);
                        break;
                    }
                }
            }

            return merged;
        }

        /// <summary>
        /// Tests only the loop's first start point against every other loop in the list. The loop
        /// at skipIndex, normally the loop itself, is ignored.
        /// </summary>
        private static bool OverlapWith(this List<List<Segment>> loops, List<Segment> loop, int skipIndex)
        {
            var p = loop[0].StartPoint;
            for (var i = 0; i < loops.Count; i++)
            {
                if (i == skipIndex)
                {
                    continue;
                }

                if (p.IsInside(loops[i].SegmentsToPoints()))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks enclosure against loops in all groups. The loop's own index is skipped only
        /// within its own group, which is why -1 is passed for the other groups.
        /// </summary>
        private static bool OverlapWith(this List<List<List<Segment>>> loops, List<Segment> borderLoop, int bigLoopIndex, int borderLoopIndex)
        {
            for (var i = 0; i < loops.Count; i++)
            {
                if (loops[i].OverlapWith(borderLoop, i == bigLoopIndex ? borderLoopIndex : -1))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Among the loops whose start point lies inside the given outline and inside no other
        /// loop, it picks one. Each later candidate replaces the current pick only if the pick's
        /// start point lies inside it, so the pick moves to an enclosing loop. Returns the pick and
        /// its group index, or null and -1 when none is found.
        /// </summary>
        private static (List<Segment>, int) FindOuter(this List<List<List<Segment>>> loops, List<IntPoint> outer)
        {
            List<Segment> last = null;
            var index = -1;
            for (var i = 0; i < loops.Count; i++)
            {
                for (var j = 0; j < loops[i].Count; j++)
                {
                    if (!loops[i][j][0].StartPoint.IsInside(outer))
                    {
                        continue;
                    }

                    if (loops.OverlapWith(loops[i][j], i, j))
                    {
                        continue;
                    }

                    if (last != null)
                    {
                        var candidate = loops[i][j].SegmentsToPoints();
                        if (!last[0].StartPoint.IsInside(candidate))
                        {
                            continue;
                        }
                    }

                    last = loops[i][j];
                    index = i;
                }
            }
            return (last, index);
        }

        /// <summary>
        /// Repeatedly takes a loop inside the given outline and places it in the merged list.
        /// Counter-clockwise loops are appended. Any other loop goes right after the last
        /// counter-clockwise loop, or at the front when there is none. Each placed loop is removed
        /// from its group, and the method recurses into it so its own inner loops follow.
        /// </summary>
        private static void HandleOuterAppearClockWise(this List<List<List<Segment>>> brimLoops, List<List<Segment>> merged, List<IntPoint> outer)
        {
            while (true)
            {
                var (cycle, p) = FindOuter(brimLoops, outer);
                if (p == -1)
                {
                    break;
                }

                var cyclePoints = cycle.SegmentsToPoints();
                if (cyclePoints.Orientation() == PolygonHelper.ClockWise.DirectionCCW)
                {
                    merged.Add(cycle);
                }
                else
                {
                    var j = merged.Count - 1;
                    for (; j >= 0; j--)
                    {
                        if (merged[j].SegmentsToPoints().Orientation() == PolygonHelper.ClockWise.DirectionCCW)
                        {
                            break;
                        }
                    }

                    merged.Insert(j + 1, cycle);
                }

                // List.Remove finds the loop by reference, because FindOuter returned that same
                // list instance.
                brimLoops[p].Remove(cycle);
                if (brimLoops[p].Count == 0)
                {
                    brimLoops.RemoveAt(p);
                }

                // Recursing with the placed loop as the new outline gathers everything it encloses
                // before the outer search continues.
                brimLoops.HandleOuterAppearClockWise(merged, cyclePoints);
            }
        }

        /// <summary>
        /// Skirt loops start beyond the brim, or at the skirt distance when there is no brim, plus
        /// half a skirt width. Each further loop moves out by one skirt width. For example, a brim
        /// of 3 × 400 plus 1000 plus a skirt distance of 3000 gives 5200, plus 200 for a first
        /// offset of 5400.
        /// </summary>
        public static IModelSkirt GenerateSkirt(SessionSet sessionSet, Func<IModelSkirt> createSkirt, List<List<List<IntPoint>>> outers)
        {
            IModelSkirt skirt = null;
            int i;
            if (sessionSet.Profile.GenerateBrim)
            {
                i = sessionSet.Profile.BrimEWUM * sessionSet.Profile.BrimLoops +
                    sessionSet.Profile.BrimDistanceToPart.ToUM() + sessionSet.Profile.SkirtDistanceUM;
            }
            else
            {
                i = sessionSet.Profile.SkirtDistanceUM;
            }

            var brim_EWUM_2 = sessionSet.Profile.SkirtEWUM / 2;
            i += brim_EWUM_2;
            for (var j = 0; j < sessionSet.Profile.SkirtLoops; j++)
            {
                // The skirt is created only once a loop is built, so zero skirt loops returns
                // null.
                skirt ??= createSkirt();

                var skirtLoop = new List<List<Segment>>();

                var finalOutlines = new List<List<List<IntPoint>>>();
                // Each outline is offset on its own and then unioned, so skirts around nearby
                // parts can merge.
                foreach (var trueContour in outers)
                {
                    var temp = trueContour.OffsetRound(i, 10, false).ProcessIntoSeparateIsland();
                    finalOutlines = finalOutlines.UnionPoly(temp, false);
                }

                // After the first loop, offsets step by one skirt width from the previous loop's
                // outline.
                i = sessionSet.Profile.SkirtEWUM;
                outers = finalOutlines;

                foreach (var outer in finalOutlines)
                {
                    // Only the first contour of each outline becomes a skirt loop. Holes are never
                    // traced.
                    skirtLoop.Add(outer.FirstOrDefault().PointsToSegments(true));
                }

                skirt.SkirtLoops.Add(skirtLoop);
            }
            return skirt;
        }

        private sealed partial class MicroLayerCapture
        {
            /// <summary>
            /// The micro layer whose masks are being processed. Filter reads it when choosing the
            /// layers that supply the inset border.
            /// </summary>
            public MicroLayerBase MicroLayer;
        }

        private sealed partial class MaskHolder
        {
            /// <summary>
            /// The grown inset border that the mask selection is applied to. It must be set before
            /// SelectBlockArea or SelectEnforceArea is called.
            /// </summary>
            public List<List<List<IntPoint>>> Area;
        }

        private sealed partial class SegmentCollector
        {
            /// <summary>
            /// Receives the paths passed to Collect. It must be initialised by the caller, as
            /// GenerateLineInfill does.
            /// </summary>
            public List<List<Segment>> Result;
        }
    }
}
