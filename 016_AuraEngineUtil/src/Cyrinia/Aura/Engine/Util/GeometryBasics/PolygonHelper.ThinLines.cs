/*
 * Finds the parts of an island whose width lies between a minimum and a maximum proximity distance
 * and turns them into centerline polylines that carry a width at their points. FindThinLines
 * removes features narrower than each distance by shrinking and regrowing, then subtracts the two
 * results to isolate the band in between. It hands each separated island of that band to
 * BuildPolylines, which feeds the island's boundary to a segment Voronoi diagram. SplitEdges and
 * EvaluateEdge pick edges and store widths on them, ExtractPolylines and ConstructPolyline chain
 * those edges, and the chains are then filtered and joined. The edge lists are emptied in place as
 * edges get chained.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MSClipperLib;
using Cyrinia.Aura.Engine.Util.GeometryBasics.BoostVoronoiLib;
using Cyrinia.Aura.Engine.Util.GeometryBasics.BoostVoronoiLib.Outputs;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics;

/// <summary>
/// Good for simple operations with single polygons or simple polygon list.
/// No conversions to polygons, no support of altenating of the dots order, use ExPolygon instead.
/// </summary>
public static partial class PolygonHelper
{
    /// <summary>
    /// Converts each segment ring to its points and delegates to the point-based overload, so both
    /// overloads return the same gap segments and remaining islands.
    /// </summary>
    public static (List<List<Segment>>, List<List<List<IntPoint>>>) FindThinLines(this List<List<Segment>> islandArea, long maxProximityDistance, long minProximityDistance, long tryingEWUM)
    {
        return FindThinLines(islandArea.Select(x => x.SegmentsToPoints()).ToList(), maxProximityDistance, minProximityDistance, tryingEWUM);
    }

    /// <summary>
    /// Finds gap fill segments for the thin parts of the island.
    /// </summary>
    /// <param name="islandArea"></param>
    /// <param name="maxProximityDistance"></param>
    /// <param name="minProximityDistance"></param>
    /// <param name="tryingEWUM"></param>
    /// <returns></returns>
    public static (List<List<Segment>>, List<List<List<IntPoint>>>) FindThinLines(this List<List<IntPoint>> islandArea, long maxProximityDistance, long minProximityDistance, long tryingEWUM)
    {
        #region Fill gaps
        // Shrinking by half the minimum distance and growing back drops parts narrower than about
        // that distance. The integer division truncates, so a minimum of 5 gives offsets of -2 and
        // +2.
        List<List<IntPoint>> islandAbsence = islandArea.Offset(-minProximityDistance / 2)
                                                      .Offset(minProximityDistance / 2);
        // The same opening with the maximum distance keeps only parts at least about that wide;
        // this is also returned as the second tuple item.
        var result1 = islandArea.Offset(-maxProximityDistance / 2)
                                 .Offset(maxProximityDistance / 2);
        // Growing the wide parts by 15 makes the subtraction below also take away a thin margin
        // around them.
        var expandedResult1 = result1.Offset(15);
        // What remains is the band between the minimum and maximum widths. It is split into
        // separate islands and flattened, so BuildPolylines receives the paths of one island at a
        // time.
        var discrepancy1 = islandAbsence.Difference(expandedResult1, 10, false, true).Select(x => ProcessIntoSeparateIsland(x)).Flatten();
        List<PolylineWithWidth> potentialGapFillings = new List<PolylineWithWidth>();
        foreach (var item in discrepancy1)
        {
            potentialGapFillings.AddRange(BuildPolylines(item, maxProximityDistance, minProximityDistance, tryingEWUM));
        }

        List<List<Segment>> GapSegment = potentialGapFillings.Select(x => x.GetSegmentPolygon()).ToList();
        // Prunes the resulting segment polygons with a threshold of 5 before they are returned.
        ClearSmallSegments(GapSegment, 5);
        List<List<List<IntPoint>>> islandGapFilled = ProcessIntoSeparateIsland(result1);
        #endregion

        return (GapSegment, islandGapFilled);
    }

    /// <summary>
    /// Returns polylines with calculated width
    /// </summary>
    /// <param name="islandArea"></param>
    /// <param name="maxProximityDistance"></param>
    /// <param name="minProximityDistance"></param>
    /// <param name="tryingEWUM"></param>
    /// <returns></returns>
    private static List<PolylineWithWidth> BuildPolylines(List<List<IntPoint>> islandArea, long maxProximityDistance,
        long minProximityDistance, long tryingEWUM)
    {
        List<Segment> segments = new List<Segment>();
        BoostVoronoi voronoi = new BoostVoronoi();
        islandArea.ForEach((path) =>
        {
            // Each path is treated as a closed ring, so consecutive points become segments. Every
            // path must be non-empty, because path[^1] throws on an empty path.
            for (int i = 0; i < path.Count - 1; i++)
            { segments.Add(new Segment(path[i], path[i + 1])); }
            segments.Add(new Segment(path[^1], path[0]));
        });
        // Construct runs only after every boundary segment has been added, since GetEdges reads
        // the finished diagram.
        segments.ForEach(segment => voronoi.AddSegment(segment));

        voronoi.Construct();

        // The tuple names do not match their contents: VerticalEdges holds the edges that
        // EvaluateEdge accepted outright, and HorizontalEdges holds the ones it flagged because
        // their sides are not near-parallel.
        var voronoiResult = SplitEdges(voronoi.GetEdges(), maxProximityDistance, minProximityDistance, islandArea);
        List<PolylineWithWidth> potentialGapFillings = ExtractPolylines(voronoiResult.VerticalEdges, tryingEWUM);
        List<PolylineWithWidth> potentialGapFillings2 = ExtractPolylines(voronoiResult.HorizontalEdges, tryingEWUM);

        // Order matters: blocked short chains are dropped first, the main chains are joined with
        // each other and then paired with the second list, and only after that are chains shorter
        // than twice tryingEWUM removed.
        potentialGapFillings.RemoveThinPolylines();
        JoinPolylines(potentialGapFillings);
        JoinPolylinePairs(potentialGapFillings, potentialGapFillings2);
        potentialGapFillings.RemoveShortPolylines(2 * tryingEWUM);

        return potentialGapFillings;
    }

    /// <summary>
    /// Removes polylines that are shorter than the minimal length
    /// </summary>
    /// <param name="shortPolylines"></param>
    /// <param name="minimalLength"></param>
    private static void RemoveShortPolylines(this List<PolylineWithWidth> shortPolylines, long minimalLength)
    {
        // Iterating backwards keeps RemoveAt from shifting entries that have not been checked yet.
        for (int i = shortPolylines.Count - 1; i >= 0; i--)
        {
            if (shortPolylines[i].GetLength() < minimalLength)
            {
                shortPolylines.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Having all new rooms need to filter those which are candidates to become a gap fillings.
    /// </summary>
    /// <param name="edges"></param>
    /// <param name="maxProximityDistance"></param>
    /// <param name="minProximityDistance"></param>
    /// <param name="islandArea"></param>
    /// <returns></returns>
    private static (List<Edge> VerticalEdges, List<Edge> HorizontalEdges) SplitEdges(IReadOnlyList<Edge> edges, long maxProximityDistance,
        long minProximityDistance, List<List<IntPoint>> islandArea)
    {
        List<Edge> validEdges = new List<Edge>();
        List<Edge> validEdges1 = new List<Edge>();


        foreach (Edge edge in edges)
        {
            // Infinite and secondary Voronoi edges are never evaluated and never appear in either
            // list.
            if (edge.IsFinite && edge.IsPrimary)
            {
                var result = EvaluateEdge(edge, maxProximityDistance, minProximityDistance, islandArea);
                // (false, true) goes to the second list, (false, false) is discarded, and (true,
                // true) goes to the first list.
                if (!result.IsSuccessfull && result.IsVertical)
                {
                    validEdges1.Add(edge);
                    continue;
                }
                if (!result.IsSuccessfull && !result.IsVertical)
                {
                    continue;
                }
                validEdges.Add(edge);

            }
        }

        return (validEdges, validEdges1);
    }

    private static (bool IsSuccessfull, bool IsVertical) EvaluateEdge(Edge edge, long maxProximityDistance,
        long minProximityDistance, List<List<IntPoint>> islandArea)
    {
        Segment ss = new Segment(edge.StartVertex.Point, edge.EndVertex.Point);
        // An edge with either endpoint outside the island is rejected before any width is
        // measured.
        if (!IsInside(ss.StartPoint, islandArea) || !IsInside(ss.EndPoint, islandArea))
        {
            return (false, false);
        }
        var cell = edge.Cell;
        // The start width is measured from the twin's cell and the end width from the edge's own
        // cell, so each endpoint is measured against a site that borders the edge.
        var edgeStartDistance = GetCellWidth(edge.TwinEdge.Cell, ss.StartPoint);
        var edgeEndDistance = GetCellWidth(cell, ss.EndPoint);
        if (edgeStartDistance.Segment is not null && edgeEndDistance.Segment is not null)
        {
            // Orientations lie in [0, 2π), so the difference is folded into [0, π]. For example,
            // 0.1 and 6.2 give 6.1, which folds to about 0.18.
            var angle = Math.Abs(SegmentOrientation(edgeStartDistance.Segment) - SegmentOrientation(edgeEndDistance.Segment));
            if (angle > Math.PI)
            {
                angle = 2 * Math.PI - angle;
            }
            // This holds when the two input segments are less than 150° apart, that is, not nearly
            // antiparallel like the two opposite sides of a strip.
            if (Math.PI - angle > Math.PI / 6)
            {
                // An edge shorter than the minimum whose widths both reach the minimum is not
                // treated as a side branch, and ValidateTheLength decides it instead.
                bool isShortEdge = edgeStartDistance.Distance >= minProximityDistance
                    && edgeEndDistance.Distance >= minProximityDistance
                    && ss.LengthUM < minProximityDistance;
                if (!isShortEdge)
                {
                    // A width near zero means the endpoint touches the boundary, so such an edge
                    // is dropped instead of flagged.
                    if (edgeStartDistance.Distance < 0.001 || edgeEndDistance.Distance < 0.001)
                    {
                        return (false, false);
                    }
                    edge.StartWidth = edgeStartDistance.Distance;
                    edge.EndWidth = edgeEndDistance.Distance;
                    return (false, true);
                }
            }
            return ValidateTheLength();
        }

        // When either site is a point or missing, both widths must reach the minimum before the
        // length check runs.
        if (edgeStartDistance.Distance < minProximityDistance || edgeEndDistance.Distance < minProximityDistance)
        {
            return (false, false);
        }

        return ValidateTheLength();

        (bool IsSuccessfull, bool IsVertical) ValidateTheLength()
        {
            // An edge is rejected only if both widths fall below the minimum or both exceed the
            // maximum by more than 3%. When just one end is out of range, the edge is kept, and
            // the widths are stored on it for later use by ConstructPolyline.
            if (edgeStartDistance.Distance < minProximityDistance && edgeEndDistance.Distance < minProximityDistance)
            {
                return (false, false);
            }
            if (edgeStartDistance.Distance > maxProximityDistance * 1.03 && edgeEndDistance.Distance > maxProximityDistance * 1.03)
            {
                return (false, false);
            }
            edge.StartWidth = edgeStartDistance.Distance;
            edge.EndWidth = edgeEndDistance.Distance;
            return (true, true);
        }
    }

    private static (double Distance, Segment Segment) GetCellWidth(Cell cell, IntPoint startPoint)
    {
        // A Voronoi edge point is equidistant from the sites on both sides, so doubling its
        // distance to one site gives the full local width.
        if (cell.ContainsSegment)
        {
            Segment? inputSegment = cell.InputSegment;
#pragma warning disable CS8602 // Dereference of a possibly null reference.
            return (IntPointHelper.GetClosestPointBounded(startPoint, inputSegment.StartPoint, inputSegment.EndPoint).Distance * 2
                , inputSegment);
#pragma warning restore CS8602 // Dereference of a possibly null reference.
        }
        // A point site gives a width but no segment, which sends EvaluateEdge to its minimum-width
        // branch.
        if (cell.InputPoint != null)
        {
            return ((double)((IntPoint)cell.InputPoint).DistanceTo(startPoint) * 2, null);
        }
        // A cell with neither site gets width 0, which fails every minimum check that has a
        // positive minimum.
        return (0, null);
    }

    /// <summary>
    /// slope of the segment
    /// </summary>
    /// <param name="segment"></param>
    /// <returns></returns>
    public static double SegmentOrientation(Segment segment)
    {
        // Atan2 returns values in (-π, π], and negative angles are shifted up. For example, the
        // direction (0, -1) gives -π/2, which becomes 3π/2.
        var angle = Math.Atan2(segment.EndPoint.Y - segment.StartPoint.Y, segment.EndPoint.X - segment.StartPoint.X);
        if (angle < 0)
        {
            angle = 2 * Math.PI + angle;
        }
        return angle;
    }
    /// <summary>
    /// Returns true at the first segment of the islands that the given segment crosses, and returns
    /// false when there are no islands or no crossings.
    /// </summary>
    public static bool CheckIntersection(Segment segment, List<List<Segment>> islandSegments, bool pointOnSegmentIntersect = false)
    {
        IntPoint? crossedPoint = null;
        IntPoint temp = new();

        foreach (List<Segment> islandSegment in islandSegments)
        {
            foreach (Segment infillSegment in islandSegment)
            {
                if (segment.HasIntersect(infillSegment, out IntPoint? intersectionPoint))
                {
                    // By default, a crossing that lands exactly on the segment's own start or end
                    // point is skipped, so merely touching at an endpoint does not count. Passing
                    // true makes every reported intersection count.
                    if (!pointOnSegmentIntersect)
                    {
                        crossedPoint = intersectionPoint;
                        temp = segment.StartPoint;
                        if (crossedPoint == temp)
                        { continue; }

                        crossedPoint = intersectionPoint;
                        temp = segment.EndPoint;
                        if (crossedPoint == temp)
                        { continue; }
                    }
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Find polylines from the structures.
    /// </summary>
    /// <param name="edges"></param>
    /// <param name="tryingEWUM"></param>
    /// <returns></returns>
    private static List<PolylineWithWidth> ExtractPolylines(List<Edge> edges, long tryingEWUM)
    {
        List<PolylineWithWidth> polylines = new List<PolylineWithWidth>();


        // Each ConstructPolyline call removes at least its starting edge and that edge's twin from
        // the list, so the loop ends with the caller's list empty.
        while (edges.Count != 0)
        {
            PolylineWithWidth edge = ConstructPolyline(edges.First(), edges, tryingEWUM );
            polylines.Add(edge);
        }
        return polylines;
    }

    /// <summary>
    /// Построение полилинии от середины ребра.
    /// Так как в полилинии могут быть разрывы, сначала сохраняется вектор в одну сторону, после смены сранения и в другую
    /// </summary>
    /// <param name="edge"></param>
    /// <param name="validEdges"></param>
    /// <param name="tryingEWUM"></param>
    /// <returns></returns>
    public static PolylineWithWidth ConstructPolyline(Edge edge, List<Edge> validEdges, long tryingEWUM)
    {
        var startingEdge = edge;
        var totalPolyline = new PolylineWithWidth(tryingEWUM);
        var startPoint = edge.StartVertex.Point;
        var endPoint = edge.EndVertex.Point;
        totalPolyline.AddStartSegment(startPoint, endPoint, edge.StartWidth, edge.EndWidth);
        // The twin is removed as well so that the same edge, seen from the other cell, is not
        // chained a second time.
        validEdges.Remove(edge);
        validEdges.Remove(edge.TwinEdge);
        bool isFirstIteration = true;
        while (true)
        {
            Edge twinEdge = edge.TwinEdge;
            var allNextEdges = new List<Edge>();
            // Walks from the twin by taking the next edge in the cell and then that edge's twin.
            // It stops when it comes back to the twin or reaches null, and it collects only the
            // edges that are still unused.
            for (Edge? c = GetNextTwinEdge(twinEdge); !ReferenceEquals(c, twinEdge) && c != null; c = GetNextTwinEdge(c))
            {
                if (validEdges.Contains(c))
                {
                    allNextEdges.Add(c);
                }
            }
            // With exactly one continuation, the chain grows: during the first pass at its
            // beginning, and afterwards at its end.
            if (allNextEdges.Count == 1)
            {

                var theNearestCell = allNextEdges.First();
                endPoint = theNearestCell.EndVertex.Point;
                startPoint = theNearestCell.StartVertex.Point;
                if (isFirstIteration)
                {
                    var firstPoint = totalPolyline.GetFirstPoint();
                    if (firstPoint == null)
                    {
                        return totalPolyline;
                    }

                    // The continuation must share an endpoint with the current end of the chain. A
                    // disconnected edge throws.
                    if (startPoint == firstPoint)
                    {
                        totalPolyline.AddToBegin(endPoint, theNearestCell.StartWidth, theNearestCell.EndWidth);
                    }
                    else if (endPoint == firstPoint)
                    {
                        totalPolyline.AddToBegin(startPoint, theNearestCell.StartWidth, theNearestCell.EndWidth);
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                else
                {
                    var lastPoint = totalPolyline.GetLastPoint();
                    if (lastPoint == null)
                    {
                        return totalPolyline;
                    }

                    if (startPoint == lastPoint)
                    {
                        totalPolyline.AddToEnd(endPoint, theNearestCell.StartWidth, theNearestCell.EndWidth);
                    }
                    else if (endPoint == lastPoint)
                    {
                        totalPolyline.AddToEnd(startPoint, theNearestCell.StartWidth, theNearestCell.EndWidth);
                    }
                    else
                    {
                        throw new Exception();
                    }
                }

                validEdges.Remove(theNearestCell);
                edge = theNearestCell;
                validEdges.Remove(theNearestCell.TwinEdge);
                continue;
            }
            // A dead end in the first pass marks StartBlock and restarts from the starting edge's
            // twin. A dead end in the second pass marks EndBlock and finishes the chain.
            if (allNextEdges.Count == 0)
            {
                if (isFirstIteration == true)
                {
                    totalPolyline.StartBlock = true;
                    edge = startingEdge.TwinEdge;
                    isFirstIteration = false;
                    continue;

                }
                totalPolyline.EndBlock = true;
                return totalPolyline;
            }

            // Two or more continuations form a junction. The first pass then switches direction
            // without setting StartBlock, and the second pass stops without setting EndBlock.
            if (isFirstIteration != true)
            {
                break;
            }
            edge = startingEdge.TwinEdge;
            isFirstIteration = false;
        }
        return totalPolyline;
    }


    /// <summary>
    /// Returns null when the edge has no cell or the cell has no next edge, which ends the walk in
    /// ConstructPolyline.
    /// </summary>
    private static Edge GetNextTwinEdge(Edge a)
    {
        var edge = a.Cell?.GetNextEdge(a);
        if (edge == null) { return null; }
        else
        {
            return edge.TwinEdge;
        }
    }

    /// <summary>
    /// Removes polylines blocked at one of their ends that are shorter than the longest polyline.
    /// </summary>
    /// <param name="shortPolylines"></param>
    private static void RemoveThinPolylines(this List<PolylineWithWidth> shortPolylines)
    {
        // Max throws on an empty sequence, so an empty list returns early.
        if (shortPolylines.Count == 0) { return; }
        double reallyBiggestPolyline = shortPolylines.Select(x => x.GetLength()).Max();
        for (int i = shortPolylines.Count - 1; i >= 0; i--)
        {

            PolylineWithWidth polyline = shortPolylines[i];
            // Chains with no blocked end are always kept.
            if (!polyline.StartBlock && !polyline.EndBlock)
            {
                continue;
            }
            // The strict comparison keeps the longest chain, and any chain tied with it, even when
            // that chain is blocked.
            if (polyline.GetLength() < reallyBiggestPolyline)
            {
                shortPolylines.RemoveAt(i);
            }
        }
    }
}
