/*
 * Merges outer and inner contours wherever they come closer together than a given distance,
 * replacing those narrow regions with polylines that carry their own thickness. All contours are
 * gathered and split into islands, and in each island the narrow parts are isolated by offsetting
 * inward and back out and subtracting the result from the island. The narrow parts that yield
 * polylines are subtracted from the original outer and inner contours, and the thick polylines are
 * appended to the outer result. The remaining contour pieces are then stitched end to end, and
 * segments that are too short are merged away.
 */
using MSClipperLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics;

public static partial class PolygonHelper
{
    /// <summary>
    /// Returns the adjusted outer and inner contours as segment lists. The inner result is null
    /// when inners is null, and both results are null when there are no outer contours.
    /// </summary>
    public static (List<List<Segment>>, List<List<Segment>>) TryMergeInsets(
        List<List<Segment>> outers,
        List<List<Segment>> inners,
        long maxProximityDistance,
        long tryingEWUM)
    {
        if (!outers.TrueAny())
        {
            return (null, null);
        }

        var outersPolygons = outers?.Select(s => s.SegmentsToPoints()).ToList() ?? new List<List<IntPoint>>();
        var innersPolygons = inners?.Select(s => s.SegmentsToPoints()).ToList() ?? new List<List<IntPoint>>();

        var polygons = new List<List<IntPoint>>();
        if (outersPolygons.TrueAny())
        {
            polygons.AddRange(outersPolygons);
        }

        if (innersPolygons.TrueAny())
        {
            polygons.AddRange(innersPolygons);
        }

        // Outer and inner contours go into one list so that ProcessIntoSeparateIsland sees them
        // together.
        var separateIslands = ProcessIntoSeparateIsland(polygons);

        var polylinesWithThickness = new List<List<Segment>>();

        var polygonsWithOutError = new List<List<List<IntPoint>>>();

        foreach (var island in separateIslands)
        {
            // Offsetting inward by half the distance and back out drops parts narrower than the
            // distance, and the extra 15 widens what remains. Example: with a distance of 400, the
            // offsets are -200, then +200, then +15. The halving uses integer division, so a
            // distance of 401 also uses 200.
            var inner = Offset(island, -maxProximityDistance / 2);

            inner = Offset(Offset(inner, maxProximityDistance / 2), 15);

            // What is left of the island outside the widened core is its narrow part.
            var shrinkedDifference = Difference(island, inner, 10);

            var polylines = new List<PolylineWithWidth>();

            foreach (var diff in shrinkedDifference)
            {
                // Only difference regions that produce at least one polyline contribute polylines.
                if (BuildPolylines(diff, maxProximityDistance, 0, tryingEWUM).TrueAny())
                {
                    polylines.AddRange(BuildPolylines(diff, maxProximityDistance, 0, tryingEWUM));
                }
            }

            // Islands without polylines add nothing here, so their contours reach the difference
            // step unchanged.
            if (polylines.Count > 0)
            {
                var thicknessPolylines = polylines.Select(s => s.GetSegmentPolygon()).ToList();
                polygonsWithOutError.AddRange(shrinkedDifference);
                polylinesWithThickness.AddRange(thicknessPolylines);
            }
        }

        var result = Flatten(polygonsWithOutError
            .Select(s => XorPolyLines(s, s, true, 10)));
        polygonsWithOutError = result.Select(s => s.ToList()).ToList();

        // Only region groups that hold the start of some thick polyline are subtracted from the
        // contours.
        polygonsWithOutError = CollectContainedPolygons(polygonsWithOutError, polylinesWithThickness);

        var intermediateInnerFix = inners != null
            ? DifferenceForContour(innersPolygons, polygonsWithOutError)
            : null;

        var intermediateOuterFix = DifferenceForContour(outersPolygons, polygonsWithOutError);

        if (polylinesWithThickness.Count == 0)
        {
            return (intermediateOuterFix, intermediateInnerFix);
        }

        intermediateOuterFix ??= new List<List<Segment>>();

        // Thick polylines are returned among the outer contours.
        intermediateOuterFix.AddRange(polylinesWithThickness);

        return (intermediateOuterFix, intermediateInnerFix);
    }

    /// <summary>
    /// For each polyline, the first remaining group that contains its first point is moved to the
    /// result. Each group is taken at most once, groups with no polyline start are dropped, and an
    /// empty polyline would make First throw.
    /// </summary>
    private static List<List<List<IntPoint>>> CollectContainedPolygons(List<List<List<IntPoint>>> polygons, List<List<Segment>> polylines)
    {
        var polylinesPoints = polylines.Select(p => p.SegmentsToPoints()).ToList();

        var remainingPolygons = Clone(polygons);

        var resultPolygons = new List<List<List<IntPoint>>>();

        foreach (var firstPoint in polylinesPoints.Select(p => p.First()))
        {
            for (int polygonInd = 0; polygonInd < remainingPolygons.Count; polygonInd++)
            {
                if (!IsInside(firstPoint, remainingPolygons[polygonInd]))
                {
                    continue;
                }

                resultPolygons.Add(remainingPolygons[polygonInd]);
                remainingPolygons.RemoveAt(polygonInd);
                break;
            }
        }

        return resultPolygons;
    }

    /// <summary>
    /// Subtracts all diff groups from each subject contour and converts each piece to segments. The
    /// open pieces are then joined where their ends coincide, and short segments are merged away.
    /// </summary>
    public static List<List<Segment>> DifferenceForContour(this List<List<IntPoint>> subject,
        List<List<List<IntPoint>>> diff, int minSegmentLengthForMerge = 5)
    {
        var result = new List<List<Segment>>();
        foreach (var item in subject)
        {
            var resultDifference = DifferenceForContour(item, diff, true);
            if (resultDifference != null)
            {
                if (resultDifference.Count == 1)
                {
                    var firstItem = resultDifference.First();
                    // A single piece with the same point count and every original point is taken
                    // to be the whole contour, and it is converted with reversed set to true.
                    var reversed = firstItem.Count == item.Count && ContainsAllItems(firstItem, item);
                    result.Add(PointsToSegments(firstItem, reversed, 1));
                }
                else if (resultDifference.Count > 0)
                {
                    result.AddRange(resultDifference.Select(s => PointsToSegments(s, false, 1)).ToList());
                }
            }
        }

        result.ConnectSegmentPolygons();

        result.ClearSmallSegments(minSegmentLengthForMerge);

        return result;
    }

    /// <summary>
    /// Joins chains whose endpoints lie within distanceToConnect, snapping the endpoint of j onto i
    /// when they differ. Example: if i runs A→B and j runs C→A, j is prepended, giving C→A→B. If
    /// two chains share start points, j is reversed first so the joined chain runs in one
    /// direction.
    /// </summary>
    public static void ConnectSegmentPolygons(this List<List<Segment>> segmentPolygon, long distanceToConnect = 0)
    {
        for (int i = 0; i < segmentPolygon.Count; i++)
        {
            for (int j = i + 1; j < segmentPolygon.Count; j++)
            {
                var shellPoint1 = segmentPolygon[i].First().StartPoint;
                var shellPoint2 = segmentPolygon[i].Last().EndPoint;
                var secondPolygonFirstPoint = segmentPolygon[j].First().StartPoint;
                var secondPolygonLastPoint = segmentPolygon[j].Last().EndPoint;

                if (Math.Abs((shellPoint1 - secondPolygonLastPoint).LengthXY()) <= distanceToConnect)
                {
                    if (shellPoint1 != secondPolygonLastPoint)
                    {
                        segmentPolygon[j][^1].EndPoint = segmentPolygon[i][0].StartPoint;
                    }

                    segmentPolygon[i].InsertRange(0, segmentPolygon[j]);
                }
                else if (Math.Abs((secondPolygonFirstPoint - shellPoint2).LengthXY()) <= distanceToConnect)
                {
                    if (secondPolygonFirstPoint != shellPoint2)
                    {
                        segmentPolygon[j][0].StartPoint = segmentPolygon[i][^1].EndPoint;
                    }

                    segmentPolygon[i].AddRange(segmentPolygon[j]);
                }
                else if (Math.Abs((shellPoint1 - secondPolygonFirstPoint).LengthXY()) <= distanceToConnect)
                {
                    if (shellPoint1 != secondPolygonFirstPoint)
                    {
                        // The snap happens before the reversal, so the snapped point becomes the
                        // end of the reversed chain, next to the start of i.
                        segmentPolygon[j][0].StartPoint = segmentPolygon[i][0].StartPoint;
                    }

                    segmentPolygon[j].ReverseSegmentPolygon();
                    segmentPolygon[i].InsertRange(0, segmentPolygon[j]);
                }
                else if (Math.Abs((shellPoint2 - secondPolygonLastPoint).LengthXY()) <= distanceToConnect)
                {
                    if (shellPoint2 != secondPolygonLastPoint)
                    {
                        segmentPolygon[j][^1].EndPoint = segmentPolygon[i][^1].EndPoint;
                    }

                    segmentPolygon[j].ReverseSegmentPolygon();
                    segmentPolygon[i].AddRange(segmentPolygon[j]);
                }
                else
                {
                    continue;
                }

                segmentPolygon.RemoveAt(j);

                // After j++ the scan restarts at i+1, so every other chain is rechecked against
                // the new ends of i.
                j = i;
            }
        }
    }

    /// <summary>
    /// Reversing the list alone would leave each segment pointing backwards, so the start and end
    /// of every segment are swapped as well.
    /// </summary>
    public static void ReverseSegmentPolygon(this List<Segment> polygon)
    {
        polygon.Reverse();
        foreach (var segment in polygon)
        {
            var tempPoint = segment.StartPoint;
            segment.StartPoint = segment.EndPoint;
            segment.EndPoint = tempPoint;
        }
    }

    /// <summary>
    /// Walks each polygon backwards. A segment shorter than the minimum absorbs the segments before
    /// it until their total length reaches the minimum, and one segment replaces them, taking its
    /// width correction and speed from the earliest one. Example: with a minimum of 5 and lengths
    /// [10, 2, 1], the three segments become one segment running from the first start to the last
    /// end.
    /// </summary>
    public static void ClearSmallSegments(this List<List<Segment>> segmentPolygons,
        int minSegmentLengthForMerge = 5)
    {
        for (int i = segmentPolygons.Count - 1; i >= 0; i--)
        {
            for (int j = segmentPolygons[i].Count - 1; j >= 0; j--)
            {
                if (segmentPolygons[i][j].LengthUM == 0)
                {
                    segmentPolygons[i].RemoveAt(j);
                    continue;
                }

                if (segmentPolygons[i][j].LengthUM >= minSegmentLengthForMerge)
                {
                    continue;
                }

                var sumOfLength = segmentPolygons[i][j].LengthUM;
                var endPoint = segmentPolygons[i][j].EndPoint;

                var segmentsTypeChanged = false;
                for (int k = j - 1; k >= 0; k--)
                {
                    sumOfLength += segmentPolygons[i][k].LengthUM;

                    if (sumOfLength < minSegmentLengthForMerge)
                    {
                        continue;
                    }

                    segmentsTypeChanged = true;

                    var startPoint = segmentPolygons[i][k].StartPoint;
                    var widthCorrection = segmentPolygons[i][k].ExtrusionWidthCorrection;
                    var speed = segmentPolygons[i][k].Speed;
                    var removeCount = j - k;
                    for (int m = 0; m <= removeCount; m++)
                    {
                        segmentPolygons[i].RemoveAt(k);
                    }

                    segmentPolygons[i].Insert(k, new Segment(startPoint, endPoint, widthCorrection, speed));
                    j = k;

                    break;
                }

                if (segmentsTypeChanged)
                {
                    continue;
                }

                // The segments up to j are shorter than the minimum in total, so if j is the last
                // segment the whole polygon is too short and is dropped. Otherwise the leading run
                // is cut off and the next segment is stretched back to the polygon's start.
                // Example: [1, 2, 10] becomes a single segment from the original start.
                if (j == segmentPolygons[i].Count - 1)
                {
                    segmentPolygons.RemoveAt(i);
                }
                else
                {
                    segmentPolygons[i][j + 1].StartPoint = segmentPolygons[i][0].StartPoint;
                    segmentPolygons[i].RemoveRange(0, j + 1);
                }

                // After a polygon is dropped or its leading run is trimmed, no segment before j
                // remains, so scanning moves to the next polygon.
                break;
            }
        }

        // Removing zero-length segments can leave a polygon empty.
        segmentPolygons.RemoveEmptyPolygons();
    }

    private static void RemoveEmptyPolygons(this List<List<Segment>> polygons)
    {
        for (int i = polygons.Count - 1; i >= 0; i--)
        {
            if (polygons[i].Count != 0) continue;

            polygons.RemoveAt(i);
        }
    }
}
