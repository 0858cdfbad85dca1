using System.Diagnostics.CodeAnalysis;
using MSClipperLib;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics;

[ExcludeFromCodeCoverage]
public static class GrahamScan
{
    public enum Turn
    {
        Clockwise = 0,
        CounterClockwise = 1,
        Collinear = 2
    }

    public static IList<IntPoint> GetConvexHull(List<IntPoint> points)
    {
        // Set the anchor point (point with minimum Y), the starting point for the scan
        var a = GetMinYPoint(points);

        // Sort all points: sort with the smallest angle between the starting point anchor and the other point first
        points.Sort((o1, o2) => a.CompareTo(o1, o2));

        // Verify that we have at least 3 points, otherwise we cannot do the algo Graham Scan
        if (points.Count < 3) throw new ArgumentException("Graham Scan Algo requires at least 3 points");

        // Verify that the points are not all collinear
        if (AreAllCollinear(points))
            throw new ArgumentException("The points are not sorted according to their angle with the starting point");

        // Create a stack to hold points of convex hull
        var convexHull = new Stack<IntPoint>();

        // Put the first (index=0) point in Stack A (the head of the list), so Sack A == [P0]
        convexHull.Push(points[0]);

        // Point at index=1 does not have any left or right turn "friend", so we put it in Sack A (the head of the list: P1 is the last element of the SACK-A), so Sack A == [P1, P0]
        convexHull.Push(points[1]);

        // For every point after the first two
        for (var i = 2; i < points.Count; i++)
        {
            // Defines the direction of the turn for last 3 points (from right to left). Take a look at the algorithm at https://www.hackerearth.com/practice/math/geometry/line-sweep-technique-1/tutorial/
            var points1and2 = convexHull.Pop();
            var points0 = convexHull.Peek();
            var direction = GetDirection(points0, points1and2, points[i]);

            // If there is a direction (left or right) from the last 2 inserted points (points2 is not in SackA yet), then we can add the latest point received
            switch (direction)
            {
                // If the path between the two previous points and the current one is bending left, we put the two previous points in SackA, plus the current point
                case Turn.CounterClockwise:
                    convexHull.Push(points1and2);
                    convexHull.Push(points[i]);
                    break;
                // If the path between the two previous points and the current one is bending right, we remove the last point (from stackA) and recursively test with the next point if the turn is still to the left.
                case Turn.Clockwise:
                    i--;
                    break;
                // If the path between the two previous points and the current one are collinear, we ignore the previous points and put only the current point.
                case Turn.Collinear:
                default:
                    convexHull.Push(points[i]);
                    break;
            }
        }

        // Close the convex hull polygon by putting back the first point P0 at the head of SackA
        convexHull.Push(points[0]);

        return new List<IntPoint>(convexHull);
    }

    /// <summary>
    /// 求最低的点，如果有相同的，那么找最左边的
    /// </summary>
    private static IntPoint GetMinYPoint(IList<IntPoint> points)
    {
        var minYPoint = points[0];
        for (var i = 0; i < points.Count; i++)
        {
            var newPoint = points[i];
            if (newPoint.Y < minYPoint.Y || newPoint.Y == minYPoint.Y && newPoint.X < minYPoint.X) minYPoint = newPoint;
        }

        return minYPoint;
    }

    private static bool AreAllCollinear(IList<IntPoint> points)
    {
        if (points.Count < 2)
            return true;

        var first = points[0];
        var second = points[1];
        for (var i = 2; i < points.Count; i++)
        {
            if (GetDirection(first, second, points[i]) != Turn.Collinear) return false;
        }

        return true;
    }

    private static Turn GetDirection(IntPoint a, IntPoint b, IntPoint c)
    {
        // If the cross product is positive, then when we go from AB to AC we turn left: the line AB is bending to the left.
        // If the cross product is negative, then when we go from AB to AC we turn right: the line AB is bending to the right.
        // If the cross product is zero, then AB and AC are collinear vectors.
        var area2 = (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);

        if (area2 > 0)
            return Turn.CounterClockwise;
        if (area2 < 0)
            return Turn.Clockwise;

        return Turn.Collinear; // (area2 == 0)
    }
}
