/*
 * Turns sliced print islands into motion blocks for the post-processor and then rewrites those
 * blocks. It builds the time planner and printer state from settings. It splits Move blocks into
 * two or three pieces, sharing extrusion by length, and rewrites the tail of the block list for
 * fiber cut delay, coasting, wipe and seam hide points. Travel routing tests a travel segment
 * against three contour families and replaces it with a detour along contour edges. Fan, retract
 * and extruder-change decisions read builder state, and entities are ordered nearest-first.
 * Several methods replace entries in the shared getter.Blocks list in place, so the index
 * arithmetic after each Replace matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cyrinia.Aura.Engine.PostProcessor;
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Engine.PostProcessor.Time;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.PolygonOptimizer;
using Cyrinia.LayersStruct.PrintLayer;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using static System.Math;

namespace Cyrinia.LayersStruct.PPBlocksCollection;

/// <summary>
/// The class has no static fields, so every method works only on its arguments and on the builder
/// objects passed in.
/// </summary>
public static class PPBlocksBuilderHelper
{
    /// <summary>
    /// Retract acceleration, kinematics type, per-axis acceleration and jerk arrays, and the
    /// planner buffer size all come from the printer settings' Total values.
    /// </summary>
    public static TimePlanner CompatCreateTimePlanner(PrinterSettings p)
    {
        // The kinematics setting is cast to the engine's enum by its numeric value. Both arrays
        // hold five entries in X, Y, Z, E order, and the E value fills both the fourth and the
        // fifth slot.
        return new TimePlanner(p.DefaultAccelerationRetract.Total, (Cyrinia.Aura.Models.Enums.KinematicsType)p.KinematicsType.Total, new double[]
        {
            p.DefaultAccelerationX.Total,
            p.DefaultAccelerationY.Total,
            p.DefaultAccelerationZ.Total,
            p.DefaultAccelerationE.Total,
            p.DefaultAccelerationE.Total
        }, new double[]
        {
            p.DefaultJerkX.Total,
            p.DefaultJerkY.Total,
            p.DefaultJerkZ.Total,
            p.DefaultJerkE.Total,
            p.DefaultJerkE.Total
        }, p.BlocksBufferSize.Total);
    }

    /// <summary>
    /// Slot and fan lists are built with the same ordering (plastic sessions first, then
    /// composite), so entry n of each list describes the same session.
    /// </summary>
    public static PrinterState CompatCreatePrinterState(SessionSet sessionSet)
    {
        return new PrinterState(CompatCreateSlotsData(sessionSet), CompatCreateFansData(sessionSet));
    }

    /// <summary>
    /// Each plastic session becomes a SlotData tagged Plastic, then each composite session becomes
    /// one tagged Fiber, each carrying its extruder's X, Y and Z offsets.
    /// </summary>
    private static List<Aura.Models.Entities.PrintData.SlotData> CompatCreateSlotsData(SessionSet p)
    {
        List<Aura.Models.Entities.PrintData.SlotData> result = new List<Aura.Models.Entities.PrintData.SlotData>();
        // A null session collection is simply skipped, so two nulls give an empty list rather than
        // an exception.
        if (p.CurrentSessionPSEMs != null)
        {
            result.AddRange(
                p.CurrentSessionPSEMs.Select(x => new Aura.Models.Entities.PrintData.SlotData(
                    x.SlotIndex,
                    Aura.Models.Enums.SlotSlicingType.Plastic,
                    x.Extruder.OffsetX.Total,
                    x.Extruder.OffsetY.Total,
                    x.Extruder.OffsetZ.Total)));
        }

        if (p.CurrentSessionCSEMs != null)
        {
            result.AddRange(
                p.CurrentSessionCSEMs.Select(x => new Aura.Models.Entities.PrintData.SlotData(
                    x.SlotIndex,
                    Aura.Models.Enums.SlotSlicingType.Fiber,
                    x.Extruder.OffsetX.Total,
                    x.Extruder.OffsetY.Total,
                    x.Extruder.OffsetZ.Total)));
        }
        return result;
    }

    /// <summary>
    /// Follows the same plastic-then-composite order as CompatCreateSlotsData, so fan entries line
    /// up with slot entries; each carries the extruder's configured fan index.
    /// </summary>
    private static List<Aura.Models.Entities.PrintData.FanData> CompatCreateFansData(SessionSet p)
    {
        List<Aura.Models.Entities.PrintData.FanData> result = new List<Aura.Models.Entities.PrintData.FanData>();
        if (p.CurrentSessionPSEMs != null)
        {
            result.AddRange(
                p.CurrentSessionPSEMs.Select(x => new Aura.Models.Entities.PrintData.FanData(x.Extruder.FanIndex.Total)));
        }

        if (p.CurrentSessionCSEMs != null)
        {
            result.AddRange(
                p.CurrentSessionCSEMs.Select(x => new Aura.Models.Entities.PrintData.FanData(x.Extruder.FanIndex.Total)));
        }
        return result;
    }

    /// <summary>
    /// Splits the Move at blockIndex at distFromStartUM. Plastic is always shared by length; fiber
    /// goes only to the pieces that are flagged. Example: a 1000 µm move with plastic 10 and fiber
    /// 4, split at 300 with start=false and end=true, gives move1 plastic 3, fiber 0 and move2
    /// plastic 7, fiber 2.8.
    /// </summary>
    public static (Move move1, Move move2) ConvertMoveIntoTwoFiber(
        int blockIndex,
        int distFromStartUM,
        bool startWithFiber,
        bool endWithFiber,
        PPBlocksCollectionBuilder.IGetAllYouNeedFromBuilder getter)
    {
        // The caller must point at a Move; any other block type raises a bare Exception.
        if (getter.Blocks[blockIndex] is not Move srcMove)
            throw new Exception();

        // SplitFromStart returns the piece before and the piece after the given distance; either
        // may be null or of zero length when the split falls on an end.
        var (startSegment, endSegment) = srcMove.Segment.SplitFromStart(distFromStartUM);

        double fiberOutPart = 0;
        double fiberInPart = 0;
        if (startWithFiber)
            fiberOutPart = srcMove.ExtrusionDeltaFiber * distFromStartUM / srcMove.Segment.LengthUM;

        if (endWithFiber)
            fiberInPart = srcMove.ExtrusionDeltaFiber * (srcMove.Segment.LengthUM - distFromStartUM) / srcMove.Segment.LengthUM;

        var plasticOutPart = srcMove.ExtrusionDeltaPlastic * distFromStartUM / srcMove.Segment.LengthUM;
        // The second plastic share is the remainder, so the two pieces always sum exactly to the
        // source's plastic amount.
        var plasticInPart = srcMove.ExtrusionDeltaPlastic - plasticOutPart;

        // A missing or zero-length piece comes back as null rather than as an empty move, so
        // callers filter nulls before inserting into the block list.
        Move? move1 = startSegment is not null && startSegment.Length > 0
            ? getter.BlockFactory.CreateMove(
                startSegment.StartPoint,
                startSegment.EndPoint,
                plasticOutPart,
                fiberOutPart,
                srcMove.RequiredSpeed)
            : null;

        Move? move2 = endSegment is not null && endSegment.Length > 0
            ? getter.BlockFactory.CreateMove(
                endSegment.StartPoint,
                endSegment.EndPoint,
                plasticInPart,
                fiberInPart,
                srcMove.RequiredSpeed)
            : null;

        return (move1, move2);
    }

    /// <summary>
    /// Works like ConvertMoveIntoTwoFiber, but finds the split point with GetPointFromStartByDist
    /// and Split, and both pieces get zero fiber. Plastic goes only to flagged pieces, each in
    /// proportion to its length, so with both flags false both pieces become travel-like moves.
    /// </summary>
    public static (Move move1, Move move2) ConvertMoveIntoTwoPlastic(
        int blockIndex,
        int distFromStartUM,
        bool startWithPlastic,
        bool endWithPlastic,
        PPBlocksCollectionBuilder.IGetAllYouNeedFromBuilder getter)
    {
        if (getter.Blocks[blockIndex] is not Move srcMove)
            throw new Exception();

        // The point is computed first and the segment is then split at it, instead of splitting by
        // distance directly.
        var currPoint = srcMove.Segment.GetPointFromStartByDist(distFromStartUM);
        var (startSegment, endSegment) = srcMove.Segment.Split(currPoint);

        double plasticOutPart = 0;
        double plasticInPart = 0;
        // Example: DoCoastBeforeRetract passes start=true and end=false, so a 500 µm move with
        // plastic 5 split at 200 keeps 2 on the first piece and 0 on the trailing piece.
        if (startWithPlastic)
            plasticOutPart = srcMove.ExtrusionDeltaPlastic * distFromStartUM / srcMove.Segment.LengthUM;

        if (endWithPlastic)
        {
            plasticInPart = srcMove.ExtrusionDeltaPlastic * (srcMove.Segment.LengthUM - distFromStartUM) /
                            srcMove.Segment.LengthUM;
        }

        Move? move1 = startSegment is not null && startSegment.Length > 0
            ? getter.BlockFactory.CreateMove(
                startSegment.StartPoint,
                startSegment.EndPoint,
                plasticOutPart,
                0,
                srcMove.RequiredSpeed)
            : null;

        var move2 = endSegment is not null && endSegment.Length > 0
            ? getter.BlockFactory.CreateMove(
                endSegment.StartPoint,
                endSegment.EndPoint,
                plasticInPart,
                0,
                srcMove.RequiredSpeed)
            : null;
        return (move1, move2);
    }

    /// <summary>
    /// Splits the Move into a first piece distFirstUM long, a last piece distThirdUM long, and a
    /// middle piece with the rest. Example: length 1000, first 200, third 300, plastic 10 gives
    /// plastic 2, 5 and 3.
    /// </summary>
    public static (Move move1, Move move2, Move move3) ConvertMoveIntoThree(
        int blockIndex,
        int distFirstUM,
        int distThirdUM,
        bool firstWithFiber,
        bool secondWithFiber,
        bool thirdWithFiber,
        PPBlocksCollectionBuilder.IGetAllYouNeedFromBuilder getter)
    {
        if (getter.Blocks[blockIndex] is not Move srcMove)
            throw new Exception();

        // SplitToThree measures the first distance from the start and the third from the end,
        // which matches how the extrusion shares below are computed.
        var (startSegment, middleSegment, endSegment) = srcMove.Segment.SplitToThree(distFirstUM, distThirdUM);

        double fiberOutPart = 0;
        double fiberMiddlePart = 0;
        double fiberInPart = 0;
        if (firstWithFiber)
            fiberOutPart = srcMove.ExtrusionDeltaFiber * distFirstUM / srcMove.Segment.LengthUM;

        if (thirdWithFiber)
            fiberInPart = srcMove.ExtrusionDeltaFiber * distThirdUM / srcMove.Segment.LengthUM;

        // The middle fiber is the total minus the outer shares actually given. If only the middle
        // is flagged, it receives the whole fiber amount (4 of 4 in the example above) rather than
        // its length share.
        if (secondWithFiber)
            fiberMiddlePart = srcMove.ExtrusionDeltaFiber - fiberOutPart - fiberInPart;

        var plasticOutPart = srcMove.ExtrusionDeltaPlastic * distFirstUM / srcMove.Segment.LengthUM;
        var plasticInPart = srcMove.ExtrusionDeltaPlastic * distThirdUM / srcMove.Segment.LengthUM;
        // As in the two-way split, the middle plastic share is a remainder, so the three shares
        // add up to the source amount.
        var plasticMiddlePart = srcMove.ExtrusionDeltaPlastic - plasticOutPart - plasticInPart;

        Move? move1 = startSegment is not null && startSegment.Length > 0
            ? getter.BlockFactory.CreateMove(
                startSegment.StartPoint,
                startSegment.EndPoint,
                plasticOutPart,
                fiberOutPart,
                srcMove.RequiredSpeed)
            : null;

        Move? move2 = middleSegment is not null && middleSegment.Length > 0
            ? getter.BlockFactory.CreateMove(
                middleSegment.StartPoint,
                middleSegment.EndPoint,
                plasticMiddlePart,
                fiberMiddlePart,
                srcMove.RequiredSpeed)
            : null;

        Move? move3 = endSegment is not null && endSegment.Length > 0
            ? getter.BlockFactory.CreateMove(
                endSegment.StartPoint,
                endSegment.EndPoint,
                plasticInPart,
                fiberInPart,
                srcMove.RequiredSpeed)
            : null;

        return (move1, move2, move3);
    }

    /// <summary>
    /// Walks backwards from indexFrom adding segment lengths, and stops at the first block where
    /// the running total exceeds distUM. Example: lengths 400, 500, 300 going back with distUM 800
    /// give 400 (not yet over), then 900, so it returns (indexFrom-1, 900).
    /// </summary>
    public static (int blockIndex, int restDistance) GetMoveBlockBeforeDist(
        int indexFrom,
        int distUM,
        List<PPBlock> blocks)
    {
        // An index of -1 means there is no move to walk back from.
        if (indexFrom is -1)
            return (-1, 0);

        int passedDist = 0;
        int blockWithDistIndex = -1;

        for (int i = indexFrom; i >= 0; i--)
        {
            if (blocks[i] is not Move move)
                throw new Exception();

            passedDist += move.Segment.LengthUM;

            // The comparison is strict, so a total exactly equal to distUM keeps walking. If it is
            // never exceeded, the index stays -1 and the full accumulated length is returned. Any
            // non-Move block on the way throws.
            if (passedDist <= distUM)
                continue;

            blockWithDistIndex = i;
            break;
        }

        return (blockWithDistIndex, passedDist);
    }

    /// <summary>
    /// Returns the index of the last Move in the list, or -1 when the list has no Move.
    /// </summary>
    public static int GetIndexLastMoveBlock(List<PPBlock> blocks)
    {
        int indexLastMoveBlock = -1;
        for (int i = blocks.Count - 1; i >= 0; i--)
        {
            if (blocks[i] is Move)
            {
                indexLastMoveBlock = i;
                break;
            }
        }

        return indexLastMoveBlock;
    }

    /// <summary>
    /// Starting at indexFrom, moves are rebuilt without fiber until their combined length passes
    /// the slot's CutDistanceUM; the move that crosses it is split so that only its part beyond the
    /// cut distance keeps fiber. Before that split, the plastic of every Move from indexFrom to the
    /// end of the list is scaled by the profile's FiberAfterCutExtrusionMultP. Non-Move blocks are
    /// skipped throughout.
    /// </summary>
    public static void CreateFiberDelay(
        ISEMPPComposite slotC,
        int indexFrom,
        int indexTo,
        PPBlocksCollectionBuilder.IGetAllYouNeedFromBuilder getter)
    {
        int distance = 0;
        int cutMoveIndex = -1;
        for (int k = indexFrom; k <= indexTo; k++)
        {
            if (getter.Blocks[k] is not Move move)
                continue;

            distance += move.Segment.LengthUM;

            // Example: cut distance 1000 and moves of 400, 500 and 300. The first two (400, 900)
            // are rebuilt fiberless; the third reaches 1200 and becomes the cut move. GetDistance
            // then gives 300 - 200 = 100, so its first 100 µm carry no fiber and the remaining 200
            // keep 2/3 of its fiber.
            if (distance > slotC.ExtruderC.CutDistanceUM)
            {
                cutMoveIndex = k;
                break;
            }

            var newMove =
                getter.BlockFactory.CreateMove(
                    move.Segment.StartPoint,
                    move.Segment.EndPoint,
                    move.ExtrusionDeltaPlastic,
                    0.0,
                    move.RequiredSpeed);

            // Each move is replaced by exactly one block, so k and the later indexes stay valid
            // while the loop continues.
            getter.Blocks.Replace(k, [newMove]);
        }

        // This runs after the fiberless copies are inserted and before the split, so the copies
        // and the move that gets split are all scaled once, and the split pieces inherit the
        // scaled plastic.
        for (int l = indexFrom; l < getter.Blocks.Count; l++)
        {
            if (getter.Blocks[l] is not Move fiberMove)
                continue;

            fiberMove.UpdateExtrusionDeltaPlastic(
                fiberMove.ExtrusionDeltaPlastic *
                getter.SessionSet.Profile.FiberAfterCutExtrusionMultP);
        }

        // If the accumulated length never passed the cut distance, every move in the range stays
        // fiberless and nothing is split.
        if (cutMoveIndex is not -1)
        {
            var baseDist = GetDistance();
            var (toCut, toHalt) = ConvertMoveIntoTwoFiber(cutMoveIndex, baseDist, false, true, getter);
            // Null pieces (a split exactly at an end) are dropped, so Replace may receive one
            // block instead of two.
            var substitutions = new List<PPBlock>() { toCut, toHalt }.Where(x => x is not null).ToList();
            getter.Blocks.Replace(cutMoveIndex, substitutions);
            return;

            int GetDistance()
            {
                var move = (Move) getter.Blocks[cutMoveIndex];
                // Cut move length minus the overshoot past the cut distance gives the distance
                // from that move's start where fiber begins.
                return move.Segment.LengthUM - (distance - slotC.ExtruderC.CutDistanceUM);
            }
        }
    }

    /// <summary>
    /// Uses the print temperature only above FirstLayersHeightUM; a Z equal to that height still
    /// counts as a first layer.
    /// </summary>
    public static int GetExtruderTemperature(IMaterial material, long ZUM)
        => ZUM > material.FirstLayersHeightUM
            ? material.TemperaturePrint.Total
            : material.TemperatureOnFLs.Total;

    /// <summary>
    /// One hit of a travel segment on a contour: the distance from the travel start, the hit point,
    /// the contour segment hit, which contour family it came from, and the whole contour as a
    /// segment list.
    /// </summary>
    public struct Intersection(
        long dist,
        MSClipperLib.IntPoint point,
        Segment segment,
        ContourType contourType,
        List<Segment> polygon)
    {
        /// <summary>
        /// Dist is the Euclidean distance from the travel start for regular hits. Intersections
        /// made in GetSpecialShrinkedIntersection carry long.MaxValue and are placed by list
        /// position instead.
        /// </summary>
        public long Dist { readonly get; set; } = dist;
        public MSClipperLib.IntPoint Point { readonly get; set; } = point;
        public Segment Segment { readonly get; set; } = segment;
        public ContourType ContourType { readonly get; set; } = contourType;
        public List<Segment> Polygon { readonly get; set; } = polygon;
    }

    /// <summary>
    /// Marks which of the three contour sets in MicroLayerContours a hit came from.
    /// GetAvoidTravelSegments routes only through SHRINKED and EXPANDED hits and treats ISLAND hits
    /// as obstacles.
    /// </summary>
    public enum ContourType
    {
        SHRINKED,
        EXPANDED,
        ISLAND
    }

    /// <summary>
    /// Returns the contour path between two points that lie on segments of the polygon. Both
    /// segments are split at their points so the points become segment ends, the list is reordered
    /// to begin at the segment starting at start.point, and the single-point overload then picks
    /// the shorter direction to end.point.
    /// </summary>
    public static List<Segment> GetShortPath(
        List<Segment> polygon, (MSClipperLib.IntPoint point, Segment segment) start, (MSClipperLib.IntPoint point, Segment segment) end)
    {
        // Identical start and end points need no path.
        if (start.point.Equals(end.point))
            return [];

        // The removals and insertions below are done on the list returned by PolygonHelper.Clone.
        var newPolygon = PolygonHelper.Clone(polygon);
        // Segments are located by Equals; SingleOrDefault throws if more than one segment in the
        // polygon equals the one searched for.
        Segment segStart = newPolygon.SingleOrDefault(x => x.Equals(start.segment));
        Segment segEnd = newPolygon.SingleOrDefault(x => x.Equals(end.segment));

        var indexStart = newPolygon.IndexOf(segStart);
        newPolygon.Remove(segStart);
        var substitutionsForStart = SplitSegmentAndGetSubstitutions(segStart, start.point);
        newPolygon.InsertRange(indexStart, substitutionsForStart);

        // The end segment's index is looked up only after the start substitution, because that
        // insertion may have shifted positions.
        var indexEnd = newPolygon.IndexOf(segEnd);
        newPolygon.Remove(segEnd);
        var substitutionsForEnd = SplitSegmentAndGetSubstitutions(segEnd, end.point);
        newPolygon.InsertRange(indexEnd, substitutionsForEnd);

        // After the split, exactly one segment should start at start.point; its index becomes the
        // new first position passed to ReorderList.
        var indexStart2 = newPolygon.IndexOf(newPolygon.SingleOrDefault(x => x.StartPoint.Equals(start.point)));
        return GetShortPath(newPolygon.ReorderList(indexStart2), end.point);
    }

    /// <summary>
    /// Expects a polygon whose first segment starts at the path start. The forward walk takes
    /// segments from index 0 until one ends at point. The backward walk takes segments from the
    /// last one until one starts at point, and each is flipped so that this path also runs from the
    /// polygon's start.
    /// </summary>
    public static List<Segment> GetShortPath(
        List<Segment> polygon,
        MSClipperLib.IntPoint point)
    {
        var (fasterWay, fasterWayLength) = (new List<Segment>(), 0L);
        for (int i = 0; i < polygon.Count; i++)
        {
            fasterWay.Add(polygon[i]);
            fasterWayLength += polygon[i].LengthUM;
            var endPoint = polygon[i].EndPoint;
            if (endPoint.Equals(point))
                break;
        }

        // If point is never matched, a walk covers the whole polygon.
        var (slowerWay, slowerWayLength) = (new List<Segment>(), 0L);
        for (int i = polygon.Count - 1; i >= 0; i--)
        {
            slowerWay.Add(polygon[i]);
            slowerWayLength += polygon[i].LengthUM;
            var startPoint = polygon[i].StartPoint;
            if (startPoint.Equals(point))
                break;
        }

        // Ties go to the forward walk, so fasterWay and slowerWay name the two directions, not
        // which one is shorter.
        if (fasterWayLength <= slowerWayLength)
            return fasterWay;

        return slowerWay.Select(x => x.Flip()).ToList();
    }

    /// <summary>
    /// Splits a segment at a point and keeps only the pieces with nonzero length, so a point at
    /// either end yields a single segment.
    /// </summary>
    public static List<Segment> SplitSegmentAndGetSubstitutions(
        Segment segment,
        MSClipperLib.IntPoint point)
    {
        var (seg1, seg2) = segment.Split(point);

        var substitutions = new List<Segment>();
        if (seg1.LengthUM is not 0)
            substitutions.Add(seg1);

        if (seg2.LengthUM is not 0)
            substitutions.Add(seg2);

        return substitutions;
    }

    /// <summary>
    /// Replaces a straight travel from startPoint to endPoint with a detour. All hits on the
    /// shrinked, expanded and island contours are sorted by distance from the start. Hits on a
    /// non-island polygon that has a later hit are joined by the shorter contour path, and other
    /// steps go straight to the next non-island hit. The route always ends with a straight segment
    /// to endPoint.
    /// </summary>
    public static List<Segment> GetAvoidTravelSegments(
        MSClipperLib.IntPoint startPoint,
        MSClipperLib.IntPoint endPoint,
        MicroLayerContours mlcCurrent)
    {
        // The whole detour is kept at the start's Z. Every inserted segment gets it via
        // SetZFastWay, and the final point is rebuilt with it.
        var travelSegmentZ = startPoint.Z;
        var fullTravelSegment = new Segment(startPoint, endPoint);
        var intersectionsShrinked = GetIntersectionsWithContour(mlcCurrent.IslandsShrinked, fullTravelSegment, ContourType.SHRINKED);
        var intersectionsExpanded = GetIntersectionsWithContour(mlcCurrent.IslandsExpanded, fullTravelSegment, ContourType.EXPANDED);
        var intersectionsIslands = GetIntersectionsWithContour(mlcCurrent.Islands, fullTravelSegment, ContourType.ISLAND);
        List<Intersection> intersections = [];

        if (intersectionsShrinked.TrueAny())
            intersections.AddRange(intersectionsShrinked);

        if (intersectionsExpanded.TrueAny())
            intersections.AddRange(intersectionsExpanded);

        if (intersectionsIslands.TrueAny())
            intersections.AddRange(intersectionsIslands);

        // OrderBy is stable, so hits at equal distances keep their shrinked, expanded, island
        // order.
        var orderedIntersections = intersections
            .OrderBy(x => x.Dist).ToList();

        var substitutions = new List<Segment>();
        if (orderedIntersections.Any())
        {
            var firstIntersection = orderedIntersections.First();
            // When the nearest hit is an island edge, the code looks for a shrinked polygon in the
            // hit list so the route can first reach that polygon from behind the start.
            if (firstIntersection.ContourType is ContourType.ISLAND)
            {
                var backShrinked = orderedIntersections
                    .FirstOrDefault(x => x.ContourType is ContourType.SHRINKED);
                if (backShrinked.Polygon is not null)
                {
                    // backPoint is taken with the negated travel length; the segment from it to
                    // the travel start is what GetSpecialShrinkedIntersection tests against the
                    // shrinked polygon.
                    var backPoint = fullTravelSegment.GetPointFromStartByDist(-fullTravelSegment.LengthUM);
                    var (specialIntersection, need2AddInFront) = GetSpecialShrinkedIntersection(
                        orderedIntersections,
                        backShrinked,
                        fullTravelSegment.StartPoint,
                        backPoint);

                    if (specialIntersection.HasValue)
                    {
                        // The special hit goes to the front so the first leg heads to it. When the
                        // flag is set, backShrinked is inserted again just before its existing
                        // entry, which is found by struct equality.
                        orderedIntersections.Insert(0, specialIntersection.Value);
                        if (need2AddInFront)
                        {
                            var indexOrderedBackShrinked = orderedIntersections.IndexOf(backShrinked);
                            orderedIntersections.Insert(indexOrderedBackShrinked, backShrinked);
                        }
                    }
                }
            }

            // This mirrors the front case for the far end: the reversed list is searched, so later
            // means nearer the start, and the special hit is appended so the route leaves the
            // shrinked polygon last.
            var lastIntersection = orderedIntersections.Last();
            if (lastIntersection.ContourType is ContourType.ISLAND)
            {
                var frontShrinked = orderedIntersections
                    .LastOrDefault(x => x.ContourType is ContourType.SHRINKED);
                if (frontShrinked.Polygon is not null)
                {
                    // frontPoint is derived from the end with the negated travel length, symmetric
                    // to backPoint.
                    var frontPoint = fullTravelSegment.GetPointFromEndByDist(-fullTravelSegment.LengthUM);
                    var (specialIntersection, need2AddInBack) = GetSpecialShrinkedIntersection(
                        orderedIntersections.GetReverse(),
                        frontShrinked,
                        fullTravelSegment.EndPoint,
                        frontPoint);

                    if (specialIntersection.HasValue)
                    {
                        orderedIntersections.Add(specialIntersection.Value);
                        if (need2AddInBack)
                        {
                            var indexOrderedBackShrinked = orderedIntersections.IndexOf(frontShrinked);
                            orderedIntersections.Insert(indexOrderedBackShrinked, frontShrinked);
                        }
                    }
                }
            }

            // The first leg runs from the travel start to the first hit, which after the
            // insertions above may be a special intersection.
            var travelPoint = startPoint;
            var firstIntersectionPoint = orderedIntersections.First();
            var firstSegment = new Segment(travelPoint, firstIntersectionPoint.Point);
            firstSegment.SetZFastWay(travelSegmentZ);
            substitutions.Add(firstSegment);
        }

        // Stops before the last hit and skips island hits. A non-island hit is paired with a later
        // hit on the same Polygon instance, and only a non-adjacent match produces a contour path.
        // An adjacent match sets find without adding a segment.
        for (int i = 0; i < orderedIntersections.Count - 1; i++)
        {
            var intersection = orderedIntersections[i];
            if (intersection.ContourType is not ContourType.ISLAND)
            {
                bool find = false;
                for (int j = i + 1; j < orderedIntersections.Count; j++)
                {
                    intersection = orderedIntersections[i];
                    if (intersection.Polygon.Equals(orderedIntersections[j].Polygon))
                    {
                        find = true;
                        if (j != i + 1)
                        {
                            var shortPath = GetShortPath(
                                intersection.Polygon,
                                (intersection.Point, intersection.Segment),
                                (orderedIntersections[j].Point, orderedIntersections[j].Segment));
                            shortPath.ForEach(x => x.SetZFastWay(travelSegmentZ));
                            substitutions.AddRange(shortPath);
                            // Setting i to j - 1 makes the loop's i++ resume at the matched hit j,
                            // skipping everything between.
                            i = j - 1;
                            break;
                        }
                    }
                }

                // With no matching hit on the same polygon, a straight segment runs from the
                // current route end to the next non-island hit. substitutions.Last() is safe here
                // because the loop only runs with two or more hits, and then the first leg was
                // already added.
                if (find is false)
                {
                    for (int j = i + 1; j < orderedIntersections.Count; j++)
                    {
                        intersection = orderedIntersections[j];
                        if (intersection.ContourType is not ContourType.ISLAND)
                        {
                            var segment = new Segment(
                                substitutions.Last().EndPoint,
                                intersection.Point);
                            segment.SetZFastWay(travelSegmentZ);

                            substitutions.Add(segment);
                            i = j - 1;
                            break;
                        }
                    }
                }
            }
        }

        // With no hits at all, the result is the single straight segment from startPoint to
        // endPoint at the start's Z.
        var lastPoint = substitutions.Any() ? substitutions.Last().EndPoint : startPoint;
        substitutions.Add(new Segment(lastPoint, new MSClipperLib.IntPoint(endPoint.X, endPoint.Y, travelSegmentZ)));
        return substitutions;
    }

    /// <summary>
    /// The returned flag toggles once for each entry after baseIntersection that lies on the same
    /// polygon, so it is true when that count is odd. The intersection is the hit of the segment
    /// backPoint–sourcePoint on that polygon closest to sourcePoint, with Dist set to
    /// long.MaxValue.
    /// </summary>
    public static (Intersection? i, bool isNeed2RedoodDuplicate) GetSpecialShrinkedIntersection(
        List<Intersection> intersections,
        Intersection baseIntersection,
        MSClipperLib.IntPoint sourcePoint,
        MSClipperLib.IntPoint backPoint)
    {
        var index = intersections.IndexOf(baseIntersection);
        var subList = intersections.Skip(index + 1).ToList();
        bool isNeed2RedoodDuplicate = false;

        // If baseIntersection is not found, IndexOf gives -1 and the count covers the whole list.
        for (int i = 0; i < subList.Count; i++)
        {
            var intersection = subList[i];
            if (intersection.Polygon.Equals(baseIntersection.Polygon))
                isNeed2RedoodDuplicate = !isNeed2RedoodDuplicate;
        }

        // With no hit on the polygon the result is (null, false), whatever the parity found above.
        if (PolygonHelper.HasIntersect(baseIntersection.Polygon, new Segment(backPoint, sourcePoint), out var pairIntersections)
            && pairIntersections.TrueAny())
        {
            var closest = GetClosest(pairIntersections, sourcePoint);
            if (closest.dist is not long.MaxValue)
            {
                return (new Intersection(
                        long.MaxValue,
                        closest.point,
                        closest.segment,
                        ContourType.SHRINKED,
                        baseIntersection.Polygon),
                    isNeed2RedoodDuplicate);
            }
        }

        return (null, false);
    }

    /// <summary>
    /// Returns the pair nearest to point by squared distance, so the returned dist is squared. An
    /// empty list leaves dist at long.MaxValue with default point and segment, which callers check
    /// for.
    /// </summary>
    public static (long dist, MSClipperLib.IntPoint point, Segment segment) GetClosest(
        List<(MSClipperLib.IntPoint Point, Segment Segment)> pairIntersections, MSClipperLib.IntPoint point)
    {
        (long dist, MSClipperLib.IntPoint point, Segment segment) result = default;
        result.dist = long.MaxValue;
        foreach (var (intersectionPoint, segment) in pairIntersections)
        {
            var distCurrent = (intersectionPoint - point).LengthSquared();

            if (distCurrent < result.dist)
            {
                result.dist = distCurrent;
                result.point = intersectionPoint;
                result.segment = segment;
            }
        }

        return result;
    }

    /// <summary>
    /// Contours are nested as islands, then polygons, then points. Each polygon is turned into
    /// segments once, and that same list instance is attached to every hit on it, so hits on one
    /// polygon compare equal through Polygon.Equals, which compares references.
    /// </summary>
    public static List<Intersection> GetIntersectionsWithContour(
        List<List<List<MSClipperLib.IntPoint>>> contours, Segment travelSegment, ContourType contourType)
    {
        List<Intersection> result = [  ];

        foreach (var contour in contours)
        {
            foreach (var poly in contour)
            {
                var polySegments = PolygonHelper.PointsToSegments(poly, true);

                if (PolygonHelper.HasIntersect(polySegments, travelSegment, out var intersections) is false)
                {
                    continue;
                }

                foreach (var (point, segment) in intersections)
                {
                    // Dist is the straight-line length from the travel start, which
                    // GetAvoidTravelSegments sorts by.
                    var dist = (travelSegment.StartPoint - point).Length();
                    result.Add(new Intersection(dist, point, segment, contourType, polySegments));
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Walks back from the last Move until WipeNozzleLengthUM of path is covered, collecting the
    /// start point of each move passed whole and finally the point where the covered length reaches
    /// the wipe length. Example: wipe 1000, moves from the end 400, 300, 500: two start points,
    /// then a point 200 from the start of the 500 move (300 back from its end).
    /// </summary>
    public static List<MSClipperLib.IntPoint> GetWipePoints(
        List<PPBlock> blocks,
        ISEMPPPlastic slotP)
    {
        var result = new List<MSClipperLib.IntPoint>();
        var distLeft = 0;
        var indexLastMoveBlock = GetIndexLastMoveBlock(blocks);
        if (indexLastMoveBlock is -1)
            return result;

        if (slotP.Plastic.WipeNozzleLengthUM <= 0)
            return result;

        for (var index = indexLastMoveBlock; index >= 0; index--)
        {
            // The walk stops at the first non-Move, so a short run of moves returns fewer points
            // and never reaches the full wipe length.
            if (blocks[index] is not Move move)
                break;

            distLeft += move.Segment.LengthUM;

            // Strict comparison: a running total equal to the wipe length falls to the
            // interpolation below with restDist 0, which is that move's start.
            if (distLeft < slotP.Plastic.WipeNozzleLengthUM)
            {
                var startPointLastBlock = move.Segment.StartPoint;
                result.Add(startPointLastBlock);
                continue;
            }

            // restDist is measured from the move's start, because the overshoot lies at the start
            // end when walking backwards.
            var restDist = distLeft - slotP.Plastic.WipeNozzleLengthUM;
            var wipePoint = move.Segment.GetPointFromStartByDist(restDist);
            result.Add(wipePoint);
            break;
        }

        return result;
    }

    /// <summary>
    /// Reverses the wipe points without the last one and then appends returnPoint. Example: [A, B,
    /// C] gives [B, A, returnPoint]. With fewer than two wipe points only returnPoint is returned.
    /// Each point is copied through the IntPoint copy constructor.
    /// </summary>
    public static List<MSClipperLib.IntPoint> GetWipeReturnPoints(MSClipperLib.IntPoint returnPoint, List<MSClipperLib.IntPoint> wipePolygon)
    {
        var result = new List<MSClipperLib.IntPoint>();
        for (int i = wipePolygon.Count - 2; i >= 0; i--)
        {
            var point = new MSClipperLib.IntPoint(wipePolygon[i]);
            result.Add(point);
        }

        var firstWipePoint = new MSClipperLib.IntPoint(returnPoint);
        result.Add(firstWipePoint);
        return result;
    }

    /// <summary>
    /// Offsets the seam point by two nozzle diameters in a direction derived from the turn at the
    /// seam, and returns it if it lies inside any shrinked island; otherwise it falls back to
    /// TryGetHidePointByShrinked.
    /// </summary>
    public static MSClipperLib.IntPoint? TryGetHidePoint(
        ISEMPPPlastic slotP,
        MicroLayerContours mlcCurrent,
        MSClipperLib.IntPoint prevPoint,
        MSClipperLib.IntPoint seamPoint,
        MSClipperLib.IntPoint nextPoint)
    {
        // The direction toward nextPoint is rotated by half of (π minus the turn amount) that
        // GetTurnAmount reports for prev, seam and next.
        var angle = (PI - IntPointHelper.GetTurnAmount(prevPoint, seamPoint, nextPoint)) / 2;
        var dir = IntPointHelper.GetRotated(nextPoint - seamPoint, angle);
        // Multiplying before dividing by the length keeps integer precision and scales the rotated
        // vector to exactly two nozzle diameters.
        var p = seamPoint + dir * 2 * slotP.ExtruderP.NozzleDiameterUM / dir.Length();

        foreach (var island in mlcCurrent.IslandsShrinked)
        {
            if (PolygonHelper.IsInside(p, island))
                return p;
        }

        return TryGetHidePointByShrinked(slotP, mlcCurrent, seamPoint);
    }

    /// <summary>
    /// Finds the point on the shrinked islands closest to the seam. Returns null when there is none
    /// or when it is more than 8 nozzle diameters away. Otherwise it steps 2 nozzle diameters from
    /// the seam toward that point and returns the step if it lands inside a shrinked island, else
    /// the closest point itself.
    /// </summary>
    public static MSClipperLib.IntPoint? TryGetHidePointByShrinked(ISEMPPPlastic slotP, MicroLayerContours mlcCurrent,
        MSClipperLib.IntPoint seamPoint)
    {
        var closestShrinked = PolygonHelper.GetClosestPoint(mlcCurrent.IslandsShrinked, seamPoint);
        if (!closestShrinked.HasValue)
            return null;

        var (pointShrinked, dist) = closestShrinked.Value;
        // Example: nozzle 400 µm gives a limit of 3200. A closest point 1000 away yields a target
        // 800 toward it; one 4000 away yields null.
        if (dist > 8 * slotP.ExtruderP.NozzleDiameterUM)
            return null;

        // The closest point takes the seam's Z so both the difference vector and any returned
        // point stay on the seam layer.
        pointShrinked.Z = seamPoint.Z;
        var cur = pointShrinked - seamPoint;
        var target = seamPoint;
        // At distance zero the seam already lies on the shrinked contour and the target stays at
        // the seam.
        if (dist > 0)
            target += cur * 2 * slotP.ExtruderP.NozzleDiameterUM / dist;

        foreach (var island in mlcCurrent.IslandsShrinked)
        {
            if (PolygonHelper.IsInside(target, island))
                return target;
        }

        // The fallback is returned even when the stepped target was outside every shrinked island.
        return pointShrinked;
    }

    /// <summary>
    /// Finds a hide point at the polygon's entry seam (the start of polygon[0]). If one exists, the
    /// travel toNewPolygon is shortened to end at it, and a segment from the hide point to the
    /// travel's old end is returned. With no hide point, null is returned and the travel is left as
    /// it was.
    /// </summary>
    public static Segment? GetInset0HideEnter(
        ISEMPPPlastic slotP,
        MicroLayerContours mlcCurrent,
        List<Segment> polygon,
        Segment toNewPolygon)
    {
        Segment? segmentForIntersectExpanded = null;

        // A polygon is treated as closed when its last segment ends where its first begins.
        bool isLooped = polygon.First().StartPoint.Equals(polygon.Last().EndPoint);

        var cur = polygon[0];
        // For an open polygon, the gap from the last end back to the first start stands in as the
        // previous segment at the seam.
        var greatBrother = isLooped
            ? polygon.Last()
            : new Segment(polygon.Last().EndPoint, polygon[0].StartPoint);

        var intersectionPoint = TryGetHidePoint(slotP, mlcCurrent, greatBrother.StartPoint, greatBrother.EndPoint, cur.EndPoint);

        if (intersectionPoint.HasValue)
        {
            // The returned segment must be built before EndPoint is reassigned, because it reads
            // the travel's old end.
            segmentForIntersectExpanded = new Segment(intersectionPoint.Value, toNewPolygon.EndPoint);
            toNewPolygon.EndPoint = intersectionPoint.Value;
        }

        return segmentForIntersectExpanded;
    }

    /// <summary>
    /// Works only when Inset0HideExitIsEnabled allows it. The seam is the start point of the
    /// contiguous run of Moves that ends at the carrying move; prev is the point before it (the
    /// carrying move's start when the run is closed, otherwise the run's end) and next is the end
    /// of the run's first move.
    /// </summary>
    public static MSClipperLib.IntPoint? GetInset0HideExit(
        List<PPBlock> blocks,
        ISEMPPPlastic slotP,
        MicroLayerContours mlcCurrent,
        EntityType prevEntityType,
        EntityType currEntityType)
    {
        var (isEnabled, idCarryingMove) = Inset0HideExitIsEnabled(blocks, prevEntityType, currEntityType);
        if (!isEnabled || !idCarryingMove.HasValue)
            return null;

        var movePrev = (Move)blocks[idCarryingMove.Value];

        // в прошлом элементе дуги могут идти такие точки, из-за которых может не отрисоваться encarry,
        // так как код попросту упрется в первую перегородку
        // поэтому пробегаем еще назад и ищем элемент, где очевидно уникальная конечная точка элемента
        Move prevPrevBlock = movePrev;
        // The loop ends on the earliest Move of the contiguous run, which may be the first block
        // in the list.
        for (int i = idCarryingMove.Value; i >= 0; i--)
        {
            if (blocks[i] is not Move move)
                break;

            prevPrevBlock = move;
        }

        // The run's start point is what the existing comment calls the clearly unique point.
        var startPoint = prevPrevBlock.Segment.StartPoint;

        // If the run closes on itself, the carrying move's own segment ends at the seam; otherwise
        // a closing segment from the run's end to its start is used.
        var intersectionShrinked =
            startPoint.Equals(movePrev.Segment.EndPoint) ? movePrev.Segment : new Segment(movePrev.Segment.EndPoint, prevPrevBlock.Segment.StartPoint);

        var bigBrother = prevPrevBlock.Segment;
        // The earliest move of the run gives the point after the seam.
        return TryGetHidePoint(slotP, mlcCurrent, intersectionShrinked.StartPoint, intersectionShrinked.EndPoint, bigBrother.EndPoint);
    }

    /// <summary>
    /// Decides from block positions and entity types whether an exit hide point applies, and
    /// returns the index of the last Move as the carrying move.
    /// </summary>
    public static (bool isEnabled, int? idCarryingMove) Inset0HideExitIsEnabled(
        List<PPBlock> blocks,
        EntityType prevEntityType,
        EntityType currEntityType)
    {
        // idLastInset0 is simply the last Move of any kind, and idLastEntityType is the last
        // entity-type marker block.
        var idLastInset0 = blocks.FindLastIndex(x => x is Move);
        var idLastEntityType = blocks.FindLastIndex(x => x is CurrentEntityType);

        // From an Inset0 entity, the only disabled case is a switch to another type while moves
        // follow the last marker. From any other entity, it is enabled only when the new entity is
        // Inset0 and the last move comes after the last marker.
        if (prevEntityType is EntityType.Inset0Plastic)
        {
            if (currEntityType is not EntityType.Inset0Plastic && idLastInset0 > idLastEntityType)
                return (false, null);
        }
        else
        {
            if (currEntityType is not EntityType.Inset0Plastic)
                return (false, null);

            if (idLastInset0 < idLastEntityType)
                return (false, null);
        }

        // With no Move in the list there is nothing to carry from.
        if (idLastInset0 is -1)
            return (false, null);

        return (true, idLastInset0);
    }

    /// <summary>
    /// Makes the final CoastAtEndLengthUM of path travel without extrusion. It walks back from the
    /// last Move to the move where the accumulated length reaches the coast length, splits it, and
    /// rebuilds the split's tail and every later move with zero extrusion. Example: coast 1000,
    /// moves from the end 400, 300, 500: the 500 move splits at 200, and its trailing 300 plus the
    /// later 300 and 400 are zeroed.
    /// </summary>
    public static void DoCoastBeforeRetract(
        PPBlocksCollectionBuilder.IGetAllYouNeedFromBuilder getter,
        ISEMPPPlastic slotP)
    {
        int index = -1;
        int dist = 0;

        var indexLastMoveBlock = getter.Blocks.FindLastIndex(x => x is Move);
        if (indexLastMoveBlock is -1)
            return;

        // Meeting a non-Move, or running out of moves before reaching the coast length, leaves the
        // blocks unchanged.
        for (int moveIndex = indexLastMoveBlock; moveIndex >= 0; moveIndex--)
        {
            if (getter.Blocks[moveIndex] is not Move move)
                return;

            dist += move.Segment.LengthUM;

            if (dist < slotP.Plastic.CoastAtEndLengthUM)
                continue;

            index = moveIndex;
            break;
        }

        if (index is -1)
            return;

        // The split distance is measured from the move's start: the overshoot dist minus the coast
        // length stays extruding.
        var (move1, move2) = ConvertMoveIntoTwoPlastic(index, dist - slotP.Plastic.CoastAtEndLengthUM, true, false, getter);

        var substitutions = new List<PPBlock>() { move1, move2 }.Where(x => x is not null).ToList();

        getter.Blocks.Replace(index, substitutions);

        // Replacing one block with substitutions.Count blocks shifts the last move by Count - 1.
        // The range starts after the first substitute, and every block in it was checked as a Move
        // during the backward walk.
        for (int i = index + 1; i <= indexLastMoveBlock + substitutions.Count - 1; i++)
        {
            var move3 = getter.Blocks[i] as Move;

            Move fastMove = getter.BlockFactory.CreateMove(
                move3.Segment.StartPoint,
                move3.Segment.EndPoint,
                0,
                0,
                move3.RequiredSpeed);
            // Direct assignment keeps the block count unchanged, unlike Replace.
            getter.Blocks[i] = fastMove;
        }
    }

    /// <summary>
    /// Checks run in this order. No retract if the slot has no positive last plastic extrusion.
    /// Retract on a layer change when the profile asks for it. Otherwise the travel length is
    /// compared with the crossing or non-crossing minimum, after re-checking the crossing against
    /// the avoid path when one exists.
    /// </summary>
    public static bool GetDoRetract(
        ISEMPPPlastic SlotP,
        MSClipperLib.IntPoint lastPoint,
        Segment firstSegment,
        bool travelSegmentIntersectsBorder,
        MicroLayerContours currentLayer,
        List<Segment> avoidCrossingPath,
        PPBlocksCollectionBuilder.IGetAllYouNeedFromBuilder getter)
    {
        // LastExtrudeP is indexed by slot index, so it must have an entry for this slot.
        if (getter.LastExtrudeP[SlotP.SlotIndex] <= 0)
        {
            return false;
        }

        // Only an upward Z change (the last point below the next start) counts as a layer change
        // here.
        if (lastPoint.Z < firstSegment.StartPoint.Z && getter.SessionSet.Profile.DoRetractOnLayerChange)
        {
            return true;
        }

        // The default travel length is the straight distance from the last point to the next
        // segment's start.
        double travelDist = new Segment(new MSClipperLib.IntPoint(lastPoint), new MSClipperLib.IntPoint(firstSegment.StartPoint)).Length;

        // When a detour exists, the crossing flag is re-evaluated against the detour's points on
        // the island contours, and the length becomes the detour's total length.
        if (travelSegmentIntersectsBorder && avoidCrossingPath.TrueAny())
        {
            var avoidCrossingPathPoints = PolygonHelper.SegmentsToPoints(avoidCrossingPath);
            bool travelIntersectsBorderAsTwoIsNotClosed = false;
            foreach (var island in currentLayer.Islands)
            {
                foreach (var contour in island)
                {
                    travelIntersectsBorderAsTwoIsNotClosed = PolygonHelper.HasIntersectAsTwoIsNotClosed(contour, avoidCrossingPathPoints);
                    if (travelIntersectsBorderAsTwoIsNotClosed)
                        break;
                }

                if (travelIntersectsBorderAsTwoIsNotClosed)
                    break;
            }

            travelSegmentIntersectsBorder = travelIntersectsBorderAsTwoIsNotClosed;
            travelDist = avoidCrossingPath.Sum(x => x.Length);
        }

        // The crossing case retracts only for travels strictly longer than the crossing minimum.
        double minimumTravelOnCrossing = SlotP.Plastic.RetractMinimumTravelOnCrossing.Total;
        if (travelSegmentIntersectsBorder)
        {
            return travelDist > minimumTravelOnCrossing;
        }
        // Without a crossing, the profile can forbid retraction altogether; otherwise the separate
        // non-crossing minimum applies.
        if (getter.SessionSet.Profile.DoRetractOnlyWhenCrossingPerimeters)
        {
            return false;
        }
        double minimumTravelOnNotCrossing = SlotP.Plastic.RetractMinimumTravelNoCrossing.Total;
        return travelDist > minimumTravelOnNotCrossing;
    }

    /// <summary>
    /// Tests the travel segment against every edge of every contour, including the closing edge
    /// from the last point to the first, and returns true at the first hit.
    /// </summary>
    public static bool HasIntersectWithBorders(
        Segment travelSegment,
        List<List<List<MSClipperLib.IntPoint>>> islands)
    {
        foreach (var island in islands)
        {
            foreach (var contour in island)
            {
                MSClipperLib.IntPoint? temp = default;
                for (int i = 0; i < contour.Count - 1; i++)
                {
                    if (PolygonHelper.HasIntersect(
                            contour[i],
                            contour[i + 1],
                            travelSegment.StartPoint,
                            travelSegment.EndPoint,
                            out temp))
                        return true;
                }

                // This closing edge makes each point list behave as a closed contour.
                if (PolygonHelper.HasIntersect(
                        contour.First(),
                        contour.Last(),
                        travelSegment.StartPoint,
                        travelSegment.EndPoint,
                        out temp))
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// For each island, collects groups of entities whose configured slot matches slotP and whose
    /// flag is set in entities. The groups come in this order: cellular infill, X insets, inset 0,
    /// micro infill, solid micro infill, overhang micro infill, solid infill, overhang solid
    /// infill. Each group is a new list, so later removals during preparation leave the island's
    /// own collections untouched.
    /// </summary>
    public static List<List<List<IGenerateBlocks>>> GetEntitiesByExtruderP(
        EntityType entities,
        ISEMPPPlastic slotP,
        List<IPrintIsland> islands,
        SessionSet sessionSet)
    {
        // entity is reassigned for every group and is not carried between groups.
        List<IGenerateBlocks>? entity = default;
        var printIslands = new List<List<List<IGenerateBlocks>>>();
        foreach (var printIsland in islands)
        {
            var currentIslandEntities = new List<List<IGenerateBlocks>>();
            if (entities.HasFlag(EntityType.CellularInfill) && sessionSet.InfillPlasticCellularSlot.SlotIndex == slotP.SlotIndex
                && printIsland.CellularInfills.TrueAny())
            {
                entity = new List<IGenerateBlocks>();
                entity.AddRange(printIsland.CellularInfills);
                currentIslandEntities.Add(entity);
            }

            if (entities.HasFlag(EntityType.InsetXPlastic) && sessionSet.InsetPlasticSlot.SlotIndex == slotP.SlotIndex
                && printIsland.InsetsXPlastic.TrueAny())
            {
                entity = new List<IGenerateBlocks>();
                entity.AddRange(printIsland.InsetsXPlastic);
                currentIslandEntities.Add(entity);
            }

            // Inset 0 and all micro-infill groups depend on the Inset0Slot assignment. The inset 0
            // group is added whenever the collection is not null, even if it is empty.
            if (sessionSet.Inset0Slot.SlotIndex == slotP.SlotIndex)
            {
                if (entities.HasFlag(EntityType.Inset0Plastic) && printIsland.Insets0Plastic is not null)
                {
                    entity = new List<IGenerateBlocks>();
                    entity.AddRange(printIsland.Insets0Plastic);
                    currentIslandEntities.Add(entity);
                }

                if (entities.HasFlag(EntityType.MicroInfillPlastic) && printIsland.MicroInfill.TrueAny())
                {
                    entity = new List<IGenerateBlocks>();
                    entity.AddRange(printIsland.MicroInfill);
                    currentIslandEntities.Add(entity);
                }

                if (entities.HasFlag(EntityType.MicroInfillPlastic) && printIsland.SolidMicroInfills.TrueAny())
                {
                    entity = new List<IGenerateBlocks>();
                    entity.AddRange(printIsland.SolidMicroInfills);
                    currentIslandEntities.Add(entity);
                }

                if (entities.HasFlag(EntityType.OverhangMicroInfill) && printIsland.OverhangMicroInfill.TrueAny())
                {
                    entity = new List<IGenerateBlocks>();
                    entity.AddRange(printIsland.OverhangMicroInfill);
                    currentIslandEntities.Add(entity);
                }
            }

            // The overhang solid group needs both the SolidInfillPlastic flag and its own flag,
            // plus the solid infill slot.
            if (entities.HasFlag(EntityType.SolidInfillPlastic) && sessionSet.InfillSolidSlot.SlotIndex == slotP.SlotIndex)
            {
                if (printIsland.SolidInfills.TrueAny())
                {
                    entity = new List<IGenerateBlocks>();
                    entity.AddRange(printIsland.SolidInfills);
                    currentIslandEntities.Add(entity);
                }

                if (entities.HasFlag(EntityType.OverhangSolidInfill) && printIsland.OverhangSolidInfill.TrueAny())
                {
                    entity = new List<IGenerateBlocks>();
                    entity.AddRange(printIsland.OverhangSolidInfill);
                    currentIslandEntities.Add(entity);
                }
            }

            // Islands that produce no group are left out, so the result can be shorter than
            // islands.
            if (!currentIslandEntities.Any())
                continue;
            printIslands.Add(currentIslandEntities);
        }

        return printIslands;
    }

    /// <summary>
    /// The composite counterpart: fiber insets come before fiber infill, each gated by its flag and
    /// slot assignment, and islands without groups are skipped.
    /// </summary>
    public static List<List<List<IGenerateBlocks>>> GetEntitiesByExtruderPF(
        EntityType entities,
        ISEMPPComposite slotC,
        List<IPrintIsland> islands,
        SessionSet sessionSet)
    {
        List<IGenerateBlocks>? entity = default;
        var printIslands = new List<List<List<IGenerateBlocks>>>();
        foreach (var printIsland in islands)
        {
            var currentIslandEntities = new List<List<IGenerateBlocks>>();
            if (entities.HasFlag(EntityType.InsetFiber) && slotC.SlotIndex == sessionSet.InsetFiberSlot.SlotIndex
                && printIsland.InsetsXFiber.TrueAny())
            {
                entity = new List<IGenerateBlocks>();
                entity.AddRange(printIsland.InsetsXFiber);
                currentIslandEntities.Add(entity);
            }
            if (entities.HasFlag(EntityType.InfillFiber) && slotC.SlotIndex == sessionSet.InfillFiberSlot.SlotIndex && printIsland.FiberInfill.TrueAny())
            {
                entity = new List<IGenerateBlocks>();
                entity.AddRange(printIsland.FiberInfill);
                currentIslandEntities.Add(entity);
            }
            if (!currentIslandEntities.Any())
                continue;
            printIslands.Add(currentIslandEntities);
        }

        return printIslands;
    }

    /// <summary>
    /// Asks each entity for its start point nearest to lastPoint and keeps the nearest by squared
    /// distance. Ties keep the earlier entity, and an empty list returns lastPoint.
    /// </summary>
    public static MSClipperLib.IntPoint GetClosestStartPoint(List<IGenerateBlocks> entities, MSClipperLib.IntPoint lastPoint, CancellationToken cancellationToken = default)
    {
        long minDistSquared = long.MaxValue;
        var closestPoint = lastPoint;
        foreach (var generateBlocks in entities)
        {
            var p = generateBlocks.GetClosestStartPoint(lastPoint, cancellationToken);
            long distSquared = (lastPoint - p).LengthSquared();
            // Squared lengths are compared, so no square root is needed; long keeps the squares of
            // micrometre distances in range.
            if (distSquared >= minDistSquared)
                continue;

            minDistSquared = distSquared;
            closestPoint = p;
        }

        return closestPoint;
    }

    /// <summary>
    /// Greedy nearest-neighbour ordering of islands. Each round picks the island whose first group
    /// has the nearest start, removes it, and prepares it. lastPoint advances by ref through each
    /// Prepare call, so the next choice is measured from where the previous island ended. The input
    /// list is empty on return.
    /// </summary>
    public static (List<IGenerateBlocks> resultGlobal, double travelDist) PreparePrintIslands(
        IPPBlocksCollectionBuilder collectionBuilder,
        List<List<List<IGenerateBlocks>>> printIslands,
        ref MSClipperLib.IntPoint lastPoint,
        CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var resultGlobal = new List<IGenerateBlocks>();
        double travelDist = 0;
        while (printIslands.Count > 0)
        {
            long minDistSquared = long.MaxValue;
            var nearestIsland = printIslands.First();
            if (printIslands.Count > 1)
            {
                foreach (var island in printIslands)
                {
                    // Only the first group is measured, because that group is printed first within
                    // the island.
                    long distSquared = (lastPoint - GetClosestStartPoint(island.First(), lastPoint, cancellationToken)).LengthSquared();
                    if (distSquared >= minDistSquared)
                        continue;

                    minDistSquared = distSquared;
                    nearestIsland = island;
                }
            }

            // Removing the chosen island is what ends the while loop.
            printIslands.Remove(nearestIsland);
            var (relyPrintBlocks, travelDistOnIsland) = PreparePrintIsland(collectionBuilder, nearestIsland, ref lastPoint,
                cancellationToken);
            resultGlobal.AddRange(relyPrintBlocks);
            travelDist += travelDistOnIsland;
        }

        return (resultGlobal, travelDist);
    }

    /// <summary>
    /// Groups inside an island keep their stored order; only entities within a group are reordered,
    /// by PrepareEntities.
    /// </summary>
    public static (List<IGenerateBlocks> resultGlobal, double travelDist) PreparePrintIsland(
        IPPBlocksCollectionBuilder collectionBuilder,
        List<List<IGenerateBlocks>> printIsland,
        ref MSClipperLib.IntPoint lastPoint,
        CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        double travelDist = 0;
        List<IGenerateBlocks> result = [];
        foreach (var entity in printIsland)
        {
            var (relyPrintBlocks, travelDistOnEntities) =
                PrepareEntities(collectionBuilder, entity, ref lastPoint, cancellationToken);
            result.AddRange(relyPrintBlocks);
            travelDist += travelDistOnEntities;
        }

        return (result, travelDist);
    }

    /// <summary>
    /// Greedy nearest-first ordering within one group: each round the nearest entity is appended,
    /// removed and prepared. The input list is consumed, and the travel distances returned by
    /// Prepare are summed.
    /// </summary>
    public static (List<IGenerateBlocks> resultGlobal, double travelDist) PrepareEntities(
        IPPBlocksCollectionBuilder
            collectionBuilder,
        List<IGenerateBlocks> entities,
        ref MSClipperLib.IntPoint lastPoint,
        CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var resultGlobal = new List<IGenerateBlocks>();
        double travelDist = 0;
        while (entities.Count > 0)
        {
            long minDistSquared = long.MaxValue;
            var closestEntity = entities.First();
            if (entities.Count > 1)
            {
                foreach (var entity in entities)
                {
                    long distSquared = (lastPoint - entity.GetClosestStartPoint(lastPoint, cancellationToken))
                        .LengthSquared();
                    if (distSquared >= minDistSquared)
                        continue;

                    minDistSquared = distSquared;
                    closestEntity = entity;
                }
            }

            resultGlobal.Add(closestEntity);
            entities.Remove(closestEntity);
            // Prepare moves lastPoint to where this entity ends, which seeds the next nearest
            // search.
            travelDist += closestEntity.Prepare(collectionBuilder, ref lastPoint, cancellationToken);
        }

        return (resultGlobal, travelDist);
    }

    /// <summary>
    /// Returns 1 when the layer time reaches timeToSlowing; otherwise their ratio, clamped below at
    /// 0.2. Example: threshold 10 and layer time 6 give 0.6; layer time 1 gives 0.1, clamped to
    /// 0.2.
    /// </summary>
    public static double GetSlowCoefficient(double timeToSlowing, double layerTime)
    {
        double slowCoefficient = 1.0;
        if (layerTime < timeToSlowing)
        {
            slowCoefficient = Max(layerTime / timeToSlowing, 0.2);
        }

        return slowCoefficient;
    }

    /// <summary>
    /// Composite materials always get their regular fan speed. Plastic uses a first-layer speed at
    /// or below FirstLayersFanHeightUM, and above it the maximum speed for short layers and the
    /// regular speed otherwise. Any other material type throws.
    /// </summary>
    public static int GetFanSpeed(double layerTime, long layerHeightUM, IMaterial material)
    {
        if (material is CompositeSettings compositeSettings)
            return compositeSettings.RegularFanSpeed.Total;
        if (material is PlasticSettings plasticSettings)
        {
            int layerTimeForMaxCooling = plasticSettings.LayerTimeForMaxCooling.Total;
            int regularFanSpeed = plasticSettings.RegularFanSpeed.Total;
            int maximumFanSpeed = plasticSettings.MaximumFanSpeed.Total;
            int firstLayersFanHeightUM = plasticSettings.FirstLayersFanHeightUM;
            int firstLayersFanSpeed = plasticSettings.FirstLayersFanSpeed.Total;

            // The comparison is strict, so a height exactly at the first-layer limit still uses
            // the first-layer speed. A layer time equal to the cooling threshold gets the maximum
            // speed.
            if (layerHeightUM > firstLayersFanHeightUM)
            {
                return layerTime <= layerTimeForMaxCooling
                    ? maximumFanSpeed
                    : regularFanSpeed;
            }

            return firstLayersFanSpeed;
        }

        throw new Exception();
    }

    /// <summary>
    /// With cooling disabled the fan value is 0; otherwise it comes from GetFanSpeed with Z as the
    /// height.
    /// </summary>
    public static int GetNeededFanValue(ISEMPP slot, long ZUM, double layerTime)
    {
        var material = slot.Material;

        return material.EnablePrintCooling.Total switch
        {
            true => GetFanSpeed(layerTime, ZUM, material),
            false => 0
        };
    }

    /// <summary>
    /// Always adds exactly one fan command. With cooling on, a block that overrides the fan speed
    /// wins, and a null block or no override falls back to the computed value; with cooling off the
    /// command is 0.
    /// </summary>
    public static void ChangeFanSpeedIfNeed(ISEMPP newData, IPPBlocksCollectionBuilder builder, IGenerateBlocks block, long ZUM, double layerTime)
    {
        if (newData.Material.EnablePrintCooling.Total)
        {
            if (block is not null && block.NeedOverrideFanSpeed())
            {
                builder.AddFanOnActive(block.GetFanSpeed());
                return;
            }

            var needFanSpeed = GetNeededFanValue(newData, ZUM, layerTime);
            builder.AddFanOnActive(needFanSpeed);
        }
        else
        {
            builder.AddFanOnActive(0);
        }
    }

    /// <summary>
    /// Adds an extruder change only when a previous slot exists and differs, so the first slot used
    /// adds none. Then it adds resets for the slot's extrusion counters that have reached 10 000,
    /// using the consumption read before any reset is queued.
    /// </summary>
    public static void ChangeExtruderIfNeed(
        ISEMPP newData,
        IWipeTower wipeTower,
        IPPBlocksCollectionBuilder builder)
    {
        var lastSlot = builder.GetLastSlot();
        // A null last slot means no extruder was active yet, so no change command is written.
        if (lastSlot is not null && lastSlot.Equals(newData) is false)
        {
            builder.AddChangeExtruder(newData, wipeTower);
        }

        int slotIndex = newData.SlotIndex;

        var slot = builder.PrinterState.GetSlotById(slotIndex);
        // Plastic-only slots reset only the plastic counter; composite slots are checked
        // separately for the plastic and fiber counters below.
        if (newData is ISEMPPPlastic slotP && slot.Consumption.ExtrusionAmountPlastic >= 10_000)
        {
            builder.AddResetExtrusionP(slotP);
        }

        if (newData is not ISEMPPComposite composite)
            return;

        if (slot.Consumption.ExtrusionAmountPlastic >= 10_000)
        {
            builder.AddResetExtrusionP(composite);
        }

        if (slot.Consumption.ExtrusionAmountFiber >= 10_000)
        {
            builder.AddResetExtrusionF(composite);
        }
    }

    /// <summary>
    /// Returns the index of the longest ISplitBlock from startIndex on whose length is at least
    /// minBlockLength, or -1 if there is none. Ties keep the earliest.
    /// </summary>
    public static int GetMaxBlockLengthIndex(
        int startIndex,
        double minBlockLength,
        List<PPBlock> blocks)
    {
        int maxLengthIndex = -1;
        double pastBlockLength = 0;
        for (; startIndex < blocks.Count; startIndex++)
        {
            var block = blocks[startIndex] as ISplitBlock;
            if (block is null)
                continue;

            var length = block.GetBlockLength();

            // The negated comparisons also reject NaN lengths, since any comparison with NaN is
            // false.
            if (!(length > pastBlockLength))
                continue;

            if (!(length >= minBlockLength))
                continue;

            maxLengthIndex = startIndex;
            pastBlockLength = length;
        }

        return maxLengthIndex;
    }

    /// <summary>
    /// A negative remainder means that fewer than bufferSize - 1 planner blocks follow startIndex,
    /// so longer blocks are split to add more.
    /// </summary>
    public static void SplitToFillBufferIfNeed(
        int startIndex,
        double minDividedBlockLength,
        List<PPBlock> blocks,
        int blocksBufferSize)
    {
        var remainder = GetRemainderForBuffer(startIndex, blocks, blocksBufferSize);
        if (remainder < 0)
            SplitToFillBuffer(startIndex, remainder, minDividedBlockLength, blocks);
    }

    /// <summary>
    /// Each round halves the longest block that is at least twice the minimum, so each half is
    /// still at least the minimum, and counts one more block. It stops early when nothing qualifies
    /// or SplitBlock returns null.
    /// </summary>
    public static void SplitToFillBuffer(int startIndex, int remainder, double minDividedBlockLength, List<PPBlock> blocks)
    {
        while (remainder < 0)
        {
            // Rescanning from startIndex each round lets a half produced earlier be split again if
            // it is still the longest.
            int index = GetMaxBlockLengthIndex(startIndex, 2 * minDividedBlockLength, blocks);
            if (index < 0)
                return;

            List<PPBlock>? newBlocks = null;
            var block = blocks[index] as ISplitBlock;
            if (block is not null)
                newBlocks = BlockHelper.SplitBlock(block, 0.5);

            if (newBlocks is null)
                return;

            blocks.RemoveAt(index);
            blocks.InsertRange(index, newBlocks);
            // remainder goes up by one per split, whatever the number of blocks SplitBlock
            // returned.
            remainder++;
        }
    }

    /// <summary>
    /// Counts the planner blocks from index to the end and returns that count minus bufferSize plus
    /// one. Example: 10 planner blocks with buffer 16 give -5, so up to five splits are attempted.
    /// </summary>
    public static int GetRemainderForBuffer(int index, List<PPBlock> blocks, int bufferSize)
    {
        var plannerBlocksCount = 0;
        for (; index < blocks.Count; index++)
        {
            if (blocks[index] is IPlannerBlock)
                plannerBlocksCount++;
        }

        return plannerBlocksCount - bufferSize + 1;
    }

    /// <summary>
    /// Returns the index of the bufferSize-th planner block at or after index, or blocks.Count when
    /// fewer exist. Example: planner blocks at 5, 7 and 8 with index 5 and buffer 3 give 8.
    /// </summary>
    public static int GetOffsetIndexByBufferSize(int index, List<PPBlock> blocks, int bufferSize)
    {
        var countOfLeftPlannerlBlocks = 0;
        for (; index < blocks.Count; index++)
        {
            if (blocks[index] is IPlannerBlock)
                countOfLeftPlannerlBlocks++;

            if (countOfLeftPlannerlBlocks == bufferSize)
                break;
        }

        return index;
    }
}
