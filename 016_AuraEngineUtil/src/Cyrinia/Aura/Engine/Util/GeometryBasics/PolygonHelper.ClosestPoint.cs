/*
 * Geometry helpers over Clipper integer paths and Segment lists. They clip an open contour to
 * island areas, find a segment by its start point, set Z and sum times over segments, run a nested
 * closest-point search, and extract self-overlap regions. The GetClosestPoint overloads nest, and
 * the innermost level scans edges with IntPointHelper.GetClosestPointBounded or
 * Segment.GetClosestPoint. Each outer level keeps the smallest length and returns null when no
 * candidate beat the long.MaxValue sentinel. IntersectForContour and GetSelfIntersection each
 * build their own Clipper, so calls share no state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using MSClipperLib;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics
{
    public static partial class PolygonHelper
    {
        /// <summary>
        /// Clips a contour, treated as an open path, to the union of island areas and then drops
        /// any result point that lies inside none of the islands. Returns null for a null or empty
        /// contour.
        /// </summary>
        public static List<List<IntPoint>> IntersectForContour(this List<IntPoint> contour, List<List<List<IntPoint>>> areaIslands)
        {
            List<List<IntPoint>> intersectedContour = null;
            int i = 0;
            int j;
            if (contour == null || !contour.Any())
            {
                return null;
            }

            List<IntPoint> contourToUse;
            // A contour whose ends differ gets a copy of its first point appended, so A,B,C
            // becomes A,B,C,A and the closing edge is clipped as well.
            if (contour.First().Equals(contour.Last()))
            {
                contourToUse = contour;
            }
            else
            {
                contourToUse = new List<IntPoint>(contour);
                contourToUse.Add(new IntPoint(contour.First()));
            }

            if (areaIslands == null || !areaIslands.Any())
            {
                // With no islands the original contour is returned as given, not the closed copy.
                return new List<List<IntPoint>>() { contour };
            }

            Clipper c = new Clipper();
            // Passing false adds the subject as an open path, which is why results are read back
            // with OpenPathsFromPolyTree.
            c.AddPath(contourToUse, PolyType.ptSubject, false);
            foreach (List<List<IntPoint>> areaIsland in areaIslands) c.AddPaths(areaIsland, PolyType.ptClip, true);

            PolyTree solution = new PolyTree();
            // The subject is filled with the positive rule and the clips with even-odd, so a ring
            // nested inside an island acts as a hole in that island.
            c.Execute(ClipType.ctIntersection, solution, PolyFillType.pftPositive, PolyFillType.pftEvenOdd);
            intersectedContour = Clipper.OpenPathsFromPolyTree(solution);
            while (i < intersectedContour.Count)
            {
                // Walks each path backwards so that RemoveAt does not shift points not yet
                // checked.
                for (j = intersectedContour[i].Count - 1; j >= 0; j--)
                {
                    bool isInside = false;
                    foreach (List<List<IntPoint>> area in areaIslands)
                    {
                        if (IsInside(intersectedContour[i][j], area))
                        {
                            isInside = true; break;
                        }
                    }
                    if (!isInside) intersectedContour[i].RemoveAt(j);
                }
                i++;
            }
            return intersectedContour;
        }

        /// <summary>
        /// Returns the index of the first segment whose StartPoint equals startPoint exactly.
        /// Otherwise it returns the index of the nearest start point. Returns -1 for an empty list,
        /// or when every start point is at least int.MaxValue away, since minDistance starts there.
        /// </summary>
        public static int GetSegmentIndexByStart(this List<Segment> polygon, IntPoint startPoint)
        {
            int result = -1;
            long minDistance = int.MaxValue;
            for (int i = 0; i < polygon.Count; i++)
            {
                var startPoint2 = polygon[i].StartPoint;
                if (startPoint2.Equals(startPoint)) return i;

                // The temporary segment exists only to measure the distance from startPoint to
                // this start point.
                var segment = new Segment(startPoint, polygon[i].StartPoint);
                if(segment.LengthUM < minDistance)
                {
                    minDistance = segment.LengthUM;
                    result = i;
                }
            }
            return result;
        }

        [ExcludeFromCodeCoverage]
        public static void SetZ(this List<Segment> polygon, long zUM)
        {
            // Changes each segment in place.
            foreach (Segment item in polygon)
            {
                item.SetZFastWay(zUM);
            }
        }

        [ExcludeFromCodeCoverage]
        public static double GetTime(this List<Segment> polygon, int speed)
        {
            // Sums the per-segment times at the given speed, which gives 0 for an empty list.
            return polygon.Sum((Segment x) => x.GetTime(speed));
        }

        /// <summary>
        /// Searches every island with the single-island overload and keeps the nearest hit. The
        /// strict less-than keeps the first of any equal hits.
        /// </summary>
        public static (IntPoint point, long length)? GetClosestPoint(List<List<List<IntPoint>>> polygons, IntPoint pointFrom)
        {
            if (polygons == null)
            {
                return null;
            }
            (IntPoint point, long length) result = (new IntPoint(), long.MaxValue);
            foreach (var polygon in polygons)
            {
                (IntPoint point, long length)? closestPoint = GetClosestPoint(polygon, pointFrom);
                if (closestPoint.HasValue && closestPoint.Value.length < result.length)
                {
                    result = (closestPoint.Value.point, closestPoint.Value.length);
                }
            }
            // A length still at long.MaxValue means no island produced a point, such as when the
            // list is empty.
            return (result.length == long.MaxValue) ? null : ((IntPoint point, long length)?)result;
        }
        /// <summary>
        /// Searches each ring of one island with the closed-ring overload below.
        /// </summary>
        public static (IntPoint point, long length)? GetClosestPoint(List<List<IntPoint>> polygons, IntPoint pointFrom)
        {
            if (polygons == null)
            {
                return null;
            }
            (IntPoint point, long length) result = (new IntPoint(), long.MaxValue);
            foreach (var polygon in polygons)
            {
                (IntPoint point, long length)? closestPoint = GetClosestPoint(polygon, pointFrom);
                if (closestPoint.HasValue && closestPoint.Value.length < result.length)
                {
                    result = (closestPoint.Value.point, closestPoint.Value.length);
                }
            }
            return (result.length == long.MaxValue) ? null : ((IntPoint point, long length)?)result;
        }

        /// <summary>
        /// Adds to the point and distance the index of the winning polygon and the index of its
        /// winning segment.
        /// </summary>
        public static (IntPoint point, long length, int polyIdx, int pointIdx)? GetClosestPoint(List<List<Segment>> one, IntPoint pointFrom)
        {
            if (one == null)
            {
                return null;
            }
            (IntPoint, long, int, int) result = (new IntPoint(), long.MaxValue, -1, -1);

            for (var n = 0; n < one.Count; n++)
            {
                var closestPointSearch = GetClosestPoint(one[n], pointFrom);
                if (closestPointSearch != null)
                {
                    var (point, length, pointIdx) = closestPointSearch.Value;
                    if (length < result.Item2)
                    {
                        result = (point, length, n, pointIdx);
                    }
                }
            }
            // Both indices stay -1 only when no polygon produced a closer point.
            if (result.Item4 == -1 || result.Item3 == -1)
            {
                return null;
            }
            return ((IntPoint point, long length, int polyIdx, int pointIdx)?)result;
        }

        /// <summary>
        /// Asks each segment for its own closest point and keeps the first segment with the
        /// smallest length.
        /// </summary>
        public static (IntPoint point, long length, int index)? GetClosestPoint(List<Segment> polygon, IntPoint pointFrom)
        {
            if (polygon == null)
            {
                return null;
            }
            (IntPoint point, long length, int index) result = (new IntPoint(), long.MaxValue, -1);
            for (var n = 0; n < polygon.Count; n++)
            {
                var closestPointSearch = polygon[n].GetClosestPoint(pointFrom);

                var point = closestPointSearch.point;
                var length = closestPointSearch.length;
                if (length < result.length)
                {
                    result = (point, length, n);
                }
            }
            // The index stays -1 for an empty list, so the caller gets null.
            if (result.index == -1)
            {
                return null;
            }
            return ((IntPoint point, long length, int idx)?)result;
        }

        /// <summary>
        /// Treats the list as a closed ring. Edge i runs from point i to point (i+1) % Count, so
        /// three points give edges 0-1, 1-2 and 2-0, and a single point gives a zero-length edge to
        /// itself.
        /// </summary>
        public static (IntPoint point, long length)? GetClosestPoint(List<IntPoint> closedPolygon, IntPoint pointFrom)
        {
            if (closedPolygon == null)
            {
                return null;
            }

            (IntPoint point, long length) result = (new IntPoint(), long.MaxValue);
            for (int i = 0; i < closedPolygon.Count; i++)
            {
                IntPoint startPoint = closedPolygon[i];
                IntPoint endPoint = closedPolygon[(i + 1) % closedPolygon.Count];
                (IntPoint p, long l) = IntPointHelper.GetClosestPointBounded(pointFrom, startPoint, endPoint);
                if (l < result.length)
                {
                    result = (p, l);
                }
            }
            // An empty ring leaves the sentinel in place and yields null.
            return result.length == long.MaxValue ? null : ((IntPoint point, long length)?)result;
        }

        /// <summary>
        /// Regions filled under the positive rule but not under even-odd remain, for example areas
        /// the path winds around twice.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public static List<List<List<IntPoint>>> GetSelfIntersection(this List<IntPoint> polygon)
        {
            if (polygon == null || !polygon.Any())
            {
                // A null or empty polygon gives an empty list rather than null.
                return new List<List<List<IntPoint>>>();
            }

            Clipper c = new Clipper();
            c.AddPath(polygon, PolyType.ptSubject, true);
            PolyTree simplifiedPolyTree = new PolyTree();
            // XOR on a single subject path with even-odd fill yields the polygon's even-odd
            // regions, which are then taken away from its positive-fill simplification.
            c.Execute(ClipType.ctXor, simplifiedPolyTree, PolyFillType.pftEvenOdd);
            List<List<IntPoint>> outerPolygons = Clipper.ClosedPathsFromPolyTree(simplifiedPolyTree);

            return Difference(Clipper.SimplifyPolygon(polygon, PolyFillType.pftPositive), outerPolygons, 10, false, true);
        }
    }
}
