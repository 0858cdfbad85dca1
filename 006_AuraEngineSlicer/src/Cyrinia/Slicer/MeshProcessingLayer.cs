using System;
using System.Collections.Generic;
using MSClipperLib;

namespace Cyrinia.Slicer;

/// <summary>
/// One slicing plane of a mesh: the segments where the triangles cross it (µm) and the polygons chained from them
/// </summary>
public class MeshProcessingLayer
{
    // cut points of two neighbouring triangles may differ by the rounding: closer than this they are one point
    private const long SnapDistance = 10;
    // open chains (holes in the mesh) whose ends are closer than this are joined
    private const long GapCloseDistance = 1000;
    private const long GridCell = 64;

    public int Z { get; }
    public int Index { get; set; }
    public List<SlicePerimeterSegment> Segments { get; } = new List<SlicePerimeterSegment>();
    public List<List<IntPoint>> PolygonList { get; set; } = new List<List<IntPoint>>();

    public MeshProcessingLayer(int z)
    {
        Z = z;
    }

    /// <summary>
    /// Chains the segments into closed polygons, looking the next segment up among all segments.
    /// A segment may run either way (the triangles keep their vertices sorted, not in winding order)
    /// </summary>
    public void MakePolygons()
    {
        SortSegments();
        BuildPolygons(FindNextLinear);
    }

    // the triangles are cut in parallel: the same order every time gives the same polygons every time
    private void SortSegments()
    {
        Segments.Sort((a, b) =>
        {
            var c = a.Start.X.CompareTo(b.Start.X);
            if (c == 0) c = a.Start.Y.CompareTo(b.Start.Y);
            if (c == 0) c = a.End.X.CompareTo(b.End.X);
            if (c == 0) c = a.End.Y.CompareTo(b.End.Y);
            return c;
        });
    }

    /// <summary>
    /// Chains the segments into closed polygons, looking the next segment up in a grid of the start points
    /// </summary>
    public void MakePolygonsWithGrid()
    {
        SortSegments();
        var grid = new Dictionary<(long, long), List<int>>();
        for (var i = 0; i < Segments.Count; i++)
        {
            AddToGrid(grid, Cell(Segments[i].Start), i);
            if (Cell(Segments[i].End) != Cell(Segments[i].Start))
                AddToGrid(grid, Cell(Segments[i].End), i);
        }

        BuildPolygons(point =>
        {
            var (cx, cy) = Cell(point);
            var best = -1;
            var bestDistance = long.MaxValue;
            for (var dx = -1; dx <= 1; dx++)
            {
                for (var dy = -1; dy <= 1; dy++)
                {
                    if (!grid.TryGetValue((cx + dx, cy + dy), out var list))
                        continue;

                    foreach (var i in list)
                        KeepIfCloser(i, point, ref best, ref bestDistance);
                }
            }
            return best;
        });
    }

    private static void AddToGrid(Dictionary<(long, long), List<int>> grid, (long, long) key, int index)
    {
        if (!grid.TryGetValue(key, out var list))
        {
            list = new List<int>();
            grid.Add(key, list);
        }
        list.Add(index);
    }

    private int FindNextLinear(IntPoint point)
    {
        var best = -1;
        var bestDistance = long.MaxValue;
        for (var i = 0; i < Segments.Count; i++)
            KeepIfCloser(i, point, ref best, ref bestDistance);

        return best;
    }

    private void KeepIfCloser(int index, IntPoint point, ref int best, ref long bestDistance)
    {
        var segment = Segments[index];
        if (segment.HasBeenAddedToPolygon)
            return;

        var distance = Math.Min(DistanceSquared(segment.Start, point), DistanceSquared(segment.End, point));
        if (distance <= SnapDistance * SnapDistance && distance < bestDistance)
        {
            best = index;
            bestDistance = distance;
        }
    }

    private void BuildPolygons(Func<IntPoint, int> findNext)
    {
        var closed = new List<List<IntPoint>>();
        var open = new List<List<IntPoint>>();

        // a triangle touching the plane with one vertex gives a segment of no length
        foreach (var segment in Segments)
        {
            if (DistanceSquared(segment.Start, segment.End) == 0)
                segment.HasBeenAddedToPolygon = true;
        }

        for (var i = 0; i < Segments.Count; i++)
        {
            var segment = Segments[i];
            if (segment.HasBeenAddedToPolygon)
                continue;

            segment.HasBeenAddedToPolygon = true;
            var polygon = new List<IntPoint> { segment.Start };
            var end = segment.End;
            var isClosed = false;

            while (true)
            {
                if (polygon.Count > 2 && DistanceSquared(end, polygon[0]) <= SnapDistance * SnapDistance)
                {
                    isClosed = true;
                    break;
                }

                var next = findNext(end);
                if (next < 0)
                    break;

                var nextSegment = Segments[next];
                nextSegment.HasBeenAddedToPolygon = true;
                if (DistanceSquared(nextSegment.End, end) < DistanceSquared(nextSegment.Start, end))
                    (nextSegment.Start, nextSegment.End) = (nextSegment.End, nextSegment.Start);

                polygon.Add(nextSegment.Start);
                end = nextSegment.End;
            }

            if (isClosed)
            {
                closed.Add(polygon);
            }
            else
            {
                polygon.Add(end);
                open.Add(polygon);
            }
        }

        closed.AddRange(JoinOpenPolygons(open));
        closed.RemoveAll(p => p.Count < 3);
        PolygonList = closed;
    }

    /// <summary>
    /// Joins the chains a hole in the mesh left open: the end of a chain to the nearest start of a chain (itself included)
    /// </summary>
    private static List<List<IntPoint>> JoinOpenPolygons(List<List<IntPoint>> open)
    {
        var result = new List<List<IntPoint>>();

        while (open.Count > 0)
        {
            var chain = open[0];
            var last = chain[chain.Count - 1];
            var best = -1;
            var bestDistance = GapCloseDistance * GapCloseDistance;

            for (var j = 0; j < open.Count; j++)
            {
                if (j == 0 && chain.Count < 3)
                    continue;

                var distance = DistanceSquared(last, open[j][0]);
                if (distance <= bestDistance)
                {
                    best = j;
                    bestDistance = distance;
                }
            }

            if (best < 0)
            {
                // no end near: not a closed contour
                open.RemoveAt(0);
            }
            else if (best == 0)
            {
                if (bestDistance <= SnapDistance * SnapDistance)
                    chain.RemoveAt(chain.Count - 1);

                result.Add(chain);
                open.RemoveAt(0);
            }
            else
            {
                chain.AddRange(open[best]);
                open.RemoveAt(best);
            }
        }

        return result;
    }

    private static (long, long) Cell(IntPoint point)
    {
        return ((long)Math.Floor(point.X / (double)GridCell), (long)Math.Floor(point.Y / (double)GridCell));
    }

    private static long DistanceSquared(IntPoint a, IntPoint b)
    {
        var dx = a.X - b.X;
        var dy = a.Y - b.Y;
        return dx * dx + dy * dy;
    }
}
