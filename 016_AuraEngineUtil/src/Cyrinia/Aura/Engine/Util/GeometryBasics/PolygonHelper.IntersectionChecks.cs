/*
 * Geometry helpers on Clipper integer points: they offset open segments into closed islands, split
 * union results into outer contours with their holes, and test segments and polygons for crossing
 * and containment. OffsetOpenSegments passes ClipperOffset output through optional CleanPolygons
 * into ProcessIntoSeparateIsland, which unions with even-odd fill and walks the resulting PolyTree
 * recursively. Every edge-crossing test reduces to the four-point HasIntersect, which computes in
 * doubles and snaps the first segment's parameter within 0.001 of its ends. Point containment uses
 * either Clipper.PointInPolygon or a ray-casting test.
 */
using System.Diagnostics.CodeAnalysis;
using Cyrinia.Aura.Engine.Util.GeometryBasics.BoostVoronoiLib.Outputs;
using Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;
using Cyrinia.Aura.Engine.Util.TreeBuilder;
using MSClipperLib;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics;

public static partial class PolygonHelper
{
    /// <summary>
    /// Each segment becomes its own two-point open path, so no joins form between neighbouring
    /// segments. Each gets a round-capped stroke reaching distance on every side, and overlapping
    /// strokes merge in the later union. The result holds one list per island: its outer contour
    /// first, then its holes.
    /// </summary>
    public static List<List<List<IntPoint>>> OffsetOpenSegments(this List<Segment> polygon, long distance, int clearDistance = 10)
    {
        var expolygons = new List<List<IntPoint>>();

        // Clipper's miter limit 2 and arc tolerance 0.25, where the tolerance sets how finely the
        // round end caps are approximated.
        var pathOffseter = new ClipperOffset(2, 0.25);
        var paths = new List<List<IntPoint>>();
        foreach (var segment in polygon)
        {
            paths.Add(new List<IntPoint> { segment.StartPoint, segment.EndPoint });
        }

        pathOffseter.AddPaths(paths, JoinType.jtMiter, EndType.etOpenRound);

        // Execute fills expolygons with the closed offset contours, replacing its empty contents.
        pathOffseter.Execute(ref expolygons, distance);

        // A clearDistance of 0 or less keeps the raw offset output uncleaned.
        if (clearDistance > 0)
        {
            expolygons = CleanPolygons(expolygons, clearDistance, true, 8000, 150000);
        }

        return ProcessIntoSeparateIsland(expolygons);
    }
    
    public static ClockWise Orientation(this List<IntPoint> polygon)
    {
        // Clipper.Orientation returns true for a non-negative signed area, which is mapped to CCW.
        return Clipper.Orientation(polygon) ? ClockWise.CCW : ClockWise.CW;
    }
    
    public static List<List<List<IntPoint>>> ProcessIntoSeparateIsland(this List<List<IntPoint>> rawPolygons)
    {
        var result = new List<List<List<IntPoint>>>();

        var clipper = new Clipper();
        var polyTree = new PolyTree();

        clipper.AddPaths(rawPolygons, PolyType.ptSubject, true);
        // The even-odd union resolves overlaps and nests the contours as alternating outer and
        // hole nodes in the tree.
        clipper.Execute(ClipType.ctUnion, polyTree, PolyFillType.pftEvenOdd);

        rawPolygons.CollectIslandContours(polyTree, ref result);

        return result;
    }

    /// <summary>
    /// For each child node this gathers its contour plus its direct children's contours, its holes,
    /// into one entry. It then recurses into each hole, so islands lying inside holes become
    /// separate entries. These nested islands are added before their enclosing island, because
    /// result.Add runs after the inner loop.
    /// </summary>
    private static void CollectIslandContours(this List<List<IntPoint>> polygon, PolyNode polyTree, ref List<List<List<IntPoint>>> result)
    {
        for (var index = 0; index < polyTree.ChildCount; index++)
        {
            var polynode = polyTree.Childs[index];
            var tempBool = new List<List<IntPoint>> { polynode.Contour };

            for (var i = 0; i < polynode.ChildCount; i++)
            {
                tempBool.Add(polynode.Childs[i].Contour);

                polygon.CollectIslandContours(polynode.Childs[i], ref result);
            }

            result.Add(tempBool);
        }
    }

    /// <summary>
    /// Both lists are treated as closed rings, so the last-to-first edge is included, and every
    /// edge pair is tried until the first touch or crossing. A polygon wholly inside the other with
    /// no edge contact gives false; HasContainment covers that case.
    /// </summary>
    public static bool HasIntersect(this List<IntPoint> one, List<IntPoint> two)
    {
        for (var index = 0; index < one.Count; index++)
        {
            var index1 = index;
            var index2 = (index + 1) % one.Count;

            for (var index01 = 0; index01 < two.Count; index01++)
            {
                var index02 = index01;
                var index12 = (index01 + 1) % two.Count;

                if (HasIntersect(one[index1], one[index2], two[index02], two[index12], out IntPoint? _))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public static bool HasContainment(this List<IntPoint> one, List<IntPoint> two)
    {
        // Only the first vertex of each polygon is tested, so overlapping polygons whose first
        // vertices lie outside each other give false; either list being empty throws.
        if (IsPointInsidePolygon(one[0], two) || IsPointInsidePolygon(two[0], one))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Even-odd ray cast toward +X: each edge whose Y span straddles point.Y and whose crossing
    /// lies right of the point flips the result. For the square (0,0),(10,0),(10,10),(0,10) and
    /// point (5,5), only edge (10,0)-(10,10) crosses at x=10 &gt; 5, so the result is true. Points
    /// exactly on an edge may fall either way.
    /// </summary>
    public static bool IsPointInsidePolygon(IntPoint point, List<IntPoint> polygon)
    {
        var isInside = false;

        var j = polygon.Count - 1;

        for (var i = 0; i < polygon.Count; i++)
        {
            var pj = polygon[j];
            var pi = polygon[i];

            // The straddle test already ensures pj.Y differs from pi.Y, so the tiny added term
            // only keeps the division well defined.
            if ((pi.Y > point.Y) != (pj.Y > point.Y) && point.X < (pj.X - pi.X) * (point.Y - pi.Y) / (pj.Y - pi.Y + Math.Pow(10, -10)) + pi.X)
            {
                isInside = !isInside;
            }

            j = i;
        }

        return isInside;
    }

    /// <summary>
    /// Same as HasIntersect, but two is an open polyline: its closing edge is skipped, and a two
    /// with fewer than two points yields false.
    /// </summary>
    public static bool HasIntersectAsTwoIsNotClosed(this List<IntPoint> one, List<IntPoint> two)
    {
        for (var index = 0; index < one.Count; index++)
        {
            var index1 = index;
            var index2 = (index + 1) % one.Count;

            for (var index01 = 0; index01 < two.Count - 1; index01++)
            {
                var index02 = index01;
                var index12 = index01 + 1;

                if (HasIntersect(one[index1], one[index2], two[index02], two[index12], out IntPoint? _))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Intersects the infinite lines through each pair, written as ax+by+c=0. Parallel or
    /// coincident lines give null; coordinates are truncated by long division and Z comes from p1s.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static IntPoint? CrossTwoLines(IntPoint p1s, IntPoint p1e, IntPoint p2s, IntPoint p2e)
    {
        var a = p1e.Y - p1s.Y;
        var b = p1s.X - p1e.X;
        var c = -p1s.X * p1e.Y + p1s.Y * p1e.X;
        var d = p2e.Y - p2s.Y;
        var e = p2s.X - p2e.X;
        var f = -p2s.X * p2e.Y + p2s.Y * p2e.X;

        if (a * e - d * b == 0)
        {
            return null;
        }

        var crossPoint = new IntPoint((b * f - e * c) / (a * e - d * b), (d * c - a * f) / (a * e - d * b), p1s.Z);

        return crossPoint;
    }

    /// <summary>
    /// 3D cross product of the two direction vectors, returned as a point; for example, (1,0,0) ×
    /// (0,1,0) gives (0,0,1).
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static IntPoint Cross(IntPoint p1s, IntPoint p1e, IntPoint p2s, IntPoint p2e)
    {
        var dx1 = p1e.X - p1s.X;
        var dy1 = p1e.Y - p1s.Y;
        var dz1 = p1e.Z - p1s.Z;
        var dx2 = p2e.X - p2s.X;
        var dy2 = p2e.Y - p2s.Y;
        var dz2 = p2e.Z - p2s.Z;

        return new IntPoint(dy1 * dz2 - dz1 * dy2, dz1 * dx2 - dx1 * dz2, dx1 * dy2 - dy1 * dx2);
    }

    /// <summary>
    /// Squared 3D distance in double; LengthSquaredWithoutZ below gives the squared XY distance in
    /// long.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static double LengthSquared(IntPoint one, IntPoint two)
    {
        var t1 = Math.Pow(one.X - two.X, 2);
        var t2 = Math.Pow(one.Y - two.Y, 2);
        var t3 = Math.Pow(one.Z - two.Z, 2);

        return t1 + t2 + t3;
    }

    [ExcludeFromCodeCoverage]
    public static long LengthSquaredWithoutZ(IntPoint one, IntPoint two)
    {
        return (one.X - two.X) * (one.X - two.X) + (one.Y - two.Y) * (one.Y - two.Y);
    }

    public static bool IsPointOnSegment(this IntPoint pointCheck, IntPoint p00, IntPoint p01)
    {
        // Bounding-box check, inclusive on each axis whichever endpoint is larger, before the
        // costlier cross-product test.
        var isOnSegmentX = pointCheck.X >= p00.X && pointCheck.X <= p01.X || pointCheck.X <= p00.X && pointCheck.X >= p01.X;
        var isOnSegmentY = pointCheck.Y >= p00.Y && pointCheck.Y <= p01.Y || pointCheck.Y <= p00.Y && pointCheck.Y >= p01.Y;
        var isOnSegmentZ = pointCheck.Z >= p00.Z && pointCheck.Z <= p01.Z || pointCheck.Z <= p00.Z && pointCheck.Z >= p01.Z;

        if (!isOnSegmentX || !isOnSegmentY || !isOnSegmentZ)
        {
            return false;
        }

        // The cross magnitude equals the segment length times the point's distance from the line;
        // it is compared here against four times the squared segment length.
        return Cross(p00, p01, p00, pointCheck).LengthSquaredDouble() < LengthSquared(p00, p01) * 4.0;
    }

    /// <summary>
    /// Solves for t along the first segment and u along the second; the segments meet when both lie
    /// in [0,1]. For (0,0)-(10,0) against (5,-5)-(5,5), mainDivision is 100 and t = u = 0.5, giving
    /// (5,0).
    /// </summary>
    public static bool HasIntersect(IntPoint p00, IntPoint p01, IntPoint p10, IntPoint p11, out IntPoint? intersectPoint)
    {
        IntPoint intersectResult;
        intersectPoint = null;
        double x0 = p00.X, y0 = p00.Y, x1 = p01.X, y1 = p01.Y;
        double x2 = p10.X, y2 = p10.Y, x3 = p11.X, y3 = p11.Y;
        var mainDivision = (x0 - x1) * (y2 - y3) - (y0 - y1) * (x2 - x3);

        // Parallel or collinear: any endpoint lying on the other segment counts as a hit, but
        // intersectPoint stays null.
        if (mainDivision == 0)
        {
            if (p00.IsPointOnSegment(p10, p11) || p01.IsPointOnSegment(p10, p11)
                                               || p10.IsPointOnSegment(p00, p01) || p11.IsPointOnSegment(p00, p01))
            {
                return true;
            }

            return false;
        }

        var result_t = ((x0 - x2) * (y2 - y3) - (y0 - y2) * (x2 - x3)) / (double) mainDivision;

        // Only t is snapped to the range ends; u must fall in [0,1] exactly.
        if (result_t < 0 && 0 - result_t < Math.Pow(10, -3))
        {
            result_t = 0;
        }

        if (result_t > 1 && result_t - 1 < Math.Pow(10, -3))
        {
            result_t = 1;
        }

        var result_u = -((x0 - x1) * (y0 - y2) - (y0 - y1) * (x0 - x2)) / mainDivision;

        var condition_1 = result_t >= 0 && result_t <= 1 && result_u >= 0 && result_u <= 1;

        if (!condition_1)
        {
            return false;
        }

        var resultX = x0 + result_t * (x1 - x0);
        var resultY = y0 + result_t * (y1 - y0);

        // The new point takes no Z from the inputs.
        intersectResult = new IntPoint(resultX, resultY);
        intersectPoint = intersectResult;

        return true;
    }

    /// <summary>
    /// Returns on the first segment of one that meets two. A null point means a parallel hit, so
    /// the endpoint of item nearer to two.StartPoint by Length() is used, with ties taking
    /// StartPoint.
    /// </summary>
    public static bool HasIntersect(this List<Segment> one, Segment two, out IntPoint intersectionPoint, out Segment? oneIntersectionSegment, out Segment? twoIntersectionSegment)
    {
        foreach (var item in one)
        {
            if (HasIntersect(item.StartPoint, item.EndPoint, two.StartPoint, two.EndPoint, out IntPoint? res))
            {
                if (res == null)
                {
                    var s1 = (item.StartPoint - two.StartPoint).Length();
                    var e1 = (item.EndPoint - two.StartPoint).Length();

                    intersectionPoint = s1 > e1 ? item.EndPoint : item.StartPoint;
                }
                else
                {
                    intersectionPoint = (IntPoint)res;
                }

                oneIntersectionSegment = item;
                twoIntersectionSegment = two;

                return true;
            }
        }

        oneIntersectionSegment = null;
        twoIntersectionSegment = null;
        intersectionPoint = default;

        return false;
    }

    /// <summary>
    /// Unlike the overload above, this keeps every hit. When there are none, intersections is set
    /// to null, so callers must check the return value before using it.
    /// </summary>
    public static bool HasIntersect(this List<Segment> one, Segment two, out List<(IntPoint, Segment)> intersections)
    {
        intersections = new List<(IntPoint, Segment)>();

        foreach (var item in one)
        {
            if (HasIntersect(item.StartPoint, item.EndPoint, two.StartPoint, two.EndPoint, out IntPoint? res))
            {
                if (res == null)
                {
                    var s1 = (item.StartPoint - two.StartPoint).Length();
                    var e1 = (item.EndPoint - two.StartPoint).Length();

                    intersections.Add((s1 > e1 ? item.EndPoint : item.StartPoint, item));
                }
                else
                {
                    intersections.Add(((IntPoint)res, item));
                }
            }
        }

        if (!intersections.Any())
        {
            intersections = null;

            return false;
        }

        return true;
    }

    public static bool IsInside(this IntPoint point, List<IntPoint> polygon)
    {
        // Clipper.PointInPolygon gives 0 outside, 1 inside and -1 on the boundary, so boundary
        // points count as inside.
        var sign = Clipper.PointInPolygon(point, polygon);

        switch (sign)
        {
            case 0:
                return false;
            default:
                return true;
        }
    }

    /// <summary>
    /// Only the two endpoints are tested against the contour built from the segments, so a segment
    /// that leaves a concave polygon between its endpoints still gives true.
    /// </summary>
    public static bool IsInside(this Segment segment, List<Segment> polygon)
    {
        var polyContour = SegmentsToPoints(polygon);

        return segment.StartPoint.IsInside(polyContour) && segment.EndPoint.IsInside(polyContour);
    }
}
