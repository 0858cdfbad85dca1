using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using MSClipperLib;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;

/// <summary>
/// Line infill geometry shared by the plastic and the fibre infills: parallel lines at an angle and a
/// spacing clipped to an island, their orientation, grouping into rows ("levels"), prolongation to the
/// outline and the transitions along the outline from one line end to the next.
/// Coordinates are microns; angles are degrees, the direction the lines run in.
/// </summary>
public class InfillHelperUtil
{
    /// <summary>A line end this close (microns) to the outline lies on it.</summary>
    private const long OutlineTolerance = 5;

    private readonly ConditionalWeakTable<List<List<Segment>>, OutlineIndex> outlineIndexes = new();

    public InfillHelperUtil()
    {
    }

    /// <summary>The angle (degrees) brought into [0, 360).</summary>
    public static double RecalculateAngle(double angle)
    {
        if (double.IsNaN(angle) || double.IsInfinity(angle))
            return 0;

        var result = angle % 360d;
        if (result < 0)
            result += 360d;
        return result >= 360d ? 0 : result;
    }

    //************************
    //* Lines
    //************************
    #region Lines

    /// <summary>
    /// Vertical lines (constant X) through the polygons, clipped to them (even-odd, so holes stay empty).
    /// The lines lie on the global grid X = offset + residanceHeight + k * lineSpacing; every piece runs
    /// upwards (start Y below end Y). Pieces shorter than a tenth of the extrusion width are dropped.
    /// Each result holds the two ends of one piece, ordered by X, then Y.
    /// </summary>
    public List<List<IntPoint>> GetLineInfillPathsPoints(List<List<IntPoint>> perimeters, long lineSpacing, int offset, long ewum,
        long residanceHeight)
    {
        var result = new List<List<IntPoint>>();
        if (perimeters == null || lineSpacing <= 0)
            return result;

        var edges = new List<(IntPoint a, IntPoint b, long minX, long maxX)>();
        var minX = long.MaxValue;
        var maxX = long.MinValue;
        long z = 0;
        foreach (var polygon in perimeters)
        {
            if (polygon == null || polygon.Count < 3)
                continue;

            z = polygon[0].Z;
            for (var i = 0; i < polygon.Count; i++)
            {
                var a = polygon[i];
                var b = polygon[(i + 1) % polygon.Count];
                minX = Math.Min(minX, a.X);
                maxX = Math.Max(maxX, a.X);
                if (a.X != b.X)
                    edges.Add((a, b, Math.Min(a.X, b.X), Math.Max(a.X, b.X)));
            }
        }

        if (edges.Count == 0)
            return result;

        edges.Sort((one, two) => one.minX.CompareTo(two.minX));
        var minLength = Math.Max(1, ewum / 10);
        var shift = Mod(offset + residanceHeight, lineSpacing);
        var x = FloorDiv(minX - shift, lineSpacing) * lineSpacing + shift;
        if (x < minX)
            x += lineSpacing;

        var active = new List<(IntPoint a, IntPoint b, long minX, long maxX)>();
        var next = 0;
        var crossings = new List<long>();
        for (; x <= maxX; x += lineSpacing)
        {
            while (next < edges.Count && edges[next].minX <= x)
                active.Add(edges[next++]);
            var lineX = x;
            active.RemoveAll(edge => edge.maxX <= lineX);

            // an edge covers minX <= x < maxX, so a line through a corner counts it once
            crossings.Clear();
            foreach (var (a, b, _, _) in active)
                crossings.Add((long)Math.Round(a.Y + (double)(x - a.X) * (b.Y - a.Y) / (b.X - a.X)));
            crossings.Sort();

            for (var k = 0; k + 1 < crossings.Count; k += 2)
            {
                if (crossings[k + 1] - crossings[k] < minLength)
                    continue;
                result.Add(new List<IntPoint> { new IntPoint(x, crossings[k], z), new IntPoint(x, crossings[k + 1], z) });
            }
        }

        return result;
    }

    /// <summary>
    /// Lines at the angle, lineSpacing apart, clipped to the outlines grown by infillExtendIntoPerimeters.
    /// defaultMove and residanceHeight shift the lines across (microns); the grid is global, so lines of
    /// neighbouring islands and layers line up. Ordered across the lines, then along them.
    /// </summary>
    public List<Segment> GetLineInfillPaths(List<List<IntPoint>> areaOutlines, long lineSpacing, double angle,
        long infillExtendIntoPerimeters, long ewum, int defaultMove, long residanceHeight)
    {
        var result = new List<Segment>();
        if (areaOutlines == null || areaOutlines.Count == 0 || lineSpacing <= 0)
            return result;

        var source = infillExtendIntoPerimeters != 0
            ? PolygonHelper.OffsetRound(areaOutlines, infillExtendIntoPerimeters, 10, false)
            : areaOutlines;
        if (source == null || source.Count == 0)
            return result;

        var toLines = new PointMatrix(-(angle + 90));
        var back = new PointMatrix(angle + 90);
        var rotated = source.Select(polygon => polygon.Select(point => toLines.Apply(point)).ToList()).ToList();
        foreach (var line in GetLineInfillPathsPoints(rotated, lineSpacing, defaultMove, ewum, residanceHeight))
            result.Add(new Segment(back.Apply(line[0]), back.Apply(line[1])));

        return result;
    }

    /// <summary>Line infill of the density (percent of solid), each line a path of its own; shift moves the lines across (microns).</summary>
    public List<List<Segment>> GetLineInfill(List<List<IntPoint>> areaOutlines, long ewum, int infillPercent, double angle, int shift)
    {
        if (infillPercent <= 0 || ewum <= 0)
            return new List<List<Segment>>();

        var lineSpacing = ewum * 100 / infillPercent;
        return GetLineInfillPaths(areaOutlines, lineSpacing, angle, 0, ewum, shift, 0)
            .Select(line => new List<Segment> { line })
            .ToList();
    }

    /// <summary>Turns the parallel lines so that all run the same way (as the longest one, pointing up or right).</summary>
    public void OrientLines(List<Segment> lines)
    {
        if (lines == null || lines.Count == 0)
            return;

        var (dx, dy) = GetDirection(lines);
        foreach (var line in lines)
        {
            if (line == null)
                continue;

            var lineDx = (double)(line.EndPoint.X - line.StartPoint.X);
            var lineDy = (double)(line.EndPoint.Y - line.StartPoint.Y);
            if (lineDx * dx + lineDy * dy >= 0)
                continue;

            var start = line.StartPoint;
            line.StartPoint = line.EndPoint;
            line.EndPoint = start;
        }
    }

    /// <summary>
    /// Groups parallel lines into levels: the lines of one level lie on one infill line (closer across than
    /// half the spacing), ordered along it; the levels are ordered across the lines.
    /// </summary>
    public List<List<Segment>> SortLines(List<Segment> lines, long lineSpacing)
    {
        var result = new List<List<Segment>>();
        var valid = lines?.Where(line => line != null && line.StartPoint != line.EndPoint).ToList();
        if (valid == null || valid.Count == 0)
            return result;

        var (dx, dy) = GetDirection(valid);
        var (nx, ny) = (dy, -dx);
        var keyed = valid
            .Select(line => (
                line,
                across: (line.StartPoint.X + (double)line.EndPoint.X) / 2 * nx + (line.StartPoint.Y + (double)line.EndPoint.Y) / 2 * ny,
                along: Math.Min(line.StartPoint.X * dx + line.StartPoint.Y * dy, line.EndPoint.X * dx + line.EndPoint.Y * dy)))
            .OrderBy(item => item.across)
            .ToList();

        var tolerance = Math.Max(1d, lineSpacing / 2d);
        var level = new List<(Segment line, double across, double along)>();
        foreach (var item in keyed)
        {
            if (level.Count > 0 && item.across - level[^1].across > tolerance)
            {
                result.Add(level.OrderBy(l => l.along).Select(l => l.line).ToList());
                level.Clear();
            }

            level.Add(item);
        }

        if (level.Count > 0)
            result.Add(level.OrderBy(l => l.along).Select(l => l.line).ToList());

        return result;
    }

    /// <summary>
    /// Prolongs (or shortens) each line along itself to the outline: to the chord of the polygons through
    /// the line's middle. Lines whose middle lies outside stay as they are. The list keeps its order.
    /// </summary>
    public void ProlongSegments(ref List<Segment> segments, List<List<Segment>> polygons)
    {
        if (segments == null || polygons == null)
            return;

        var crossings = new List<double>();
        foreach (var segment in segments)
        {
            if (segment == null || segment.StartPoint == segment.EndPoint)
                continue;

            var start = segment.StartPoint;
            var dx = (double)(segment.EndPoint.X - start.X);
            var dy = (double)(segment.EndPoint.Y - start.Y);

            crossings.Clear();
            foreach (var polygon in polygons)
            {
                if (polygon == null)
                    continue;

                foreach (var edge in polygon)
                {
                    var rx = (double)(edge.EndPoint.X - edge.StartPoint.X);
                    var ry = (double)(edge.EndPoint.Y - edge.StartPoint.Y);
                    var denominator = dx * ry - dy * rx;
                    if (denominator == 0)
                        continue;

                    var wx = (double)(edge.StartPoint.X - start.X);
                    var wy = (double)(edge.StartPoint.Y - start.Y);
                    var u = (wx * dy - wy * dx) / denominator;
                    if (u < 0 || u >= 1)
                        continue;

                    crossings.Add((wx * ry - wy * rx) / denominator);
                }
            }

            var before = crossings.Where(t => t < 0.5).ToList();
            var after = crossings.Where(t => t > 0.5).ToList();
            if (before.Count % 2 == 0 || after.Count == 0)
                continue;

            var from = before.Max();
            var to = after.Min();
            segment.StartPoint = PointAt(start, dx, dy, from, segment.StartPoint.Z);
            segment.EndPoint = PointAt(start, dx, dy, to, segment.EndPoint.Z);
        }
    }

    #endregion

    //************************
    //* Outline transitions
    //************************
    #region Outline transitions

    /// <summary>
    /// The outline polygons with the ends of the lines put in as corners (each end splits the outline
    /// segment it lies on), so that a walk along the outline goes from line end to line end;
    /// and the levels without the empty ones.
    /// </summary>
    public (List<List<Segment>> island, List<List<Segment>> levels) SplitIslandWithInnerInfills(List<List<Segment>> island,
        List<List<Segment>> levels)
    {
        var infill = levels?.Where(level => level != null && level.Count > 0).Select(level => new List<Segment>(level)).ToList()
                     ?? new List<List<Segment>>();
        var splitIsland = new List<List<Segment>>();
        if (island == null)
            return (splitIsland, infill);

        var ends = infill.SelectMany(level => level).SelectMany(line => new[] { line.StartPoint, line.EndPoint }).Distinct().ToList();
        var cuts = new Dictionary<(int polygon, int segment), List<(double t, IntPoint point)>>();
        foreach (var end in ends)
        {
            var best = (polygon: -1, segment: -1, distance: double.MaxValue, t: 0d);
            for (var i = 0; i < island.Count; i++)
            {
                if (island[i] == null)
                    continue;

                for (var j = 0; j < island[i].Count; j++)
                {
                    var outline = island[i][j];
                    if (end.X < Math.Min(outline.StartPoint.X, outline.EndPoint.X) - OutlineTolerance
                        || end.X > Math.Max(outline.StartPoint.X, outline.EndPoint.X) + OutlineTolerance
                        || end.Y < Math.Min(outline.StartPoint.Y, outline.EndPoint.Y) - OutlineTolerance
                        || end.Y > Math.Max(outline.StartPoint.Y, outline.EndPoint.Y) + OutlineTolerance)
                        continue;

                    var (distance, t) = DistanceToSegment(end, outline);
                    if (distance < best.distance)
                        best = (i, j, distance, t);
                }
            }

            if (best.polygon < 0 || best.distance > OutlineTolerance)
                continue;

            var hit = island[best.polygon][best.segment];
            if (end == hit.StartPoint || end == hit.EndPoint)
                continue;

            if (!cuts.TryGetValue((best.polygon, best.segment), out var list))
                cuts[(best.polygon, best.segment)] = list = new List<(double t, IntPoint point)>();
            list.Add((best.t, end));
        }

        for (var i = 0; i < island.Count; i++)
        {
            var polygon = new List<Segment>();
            if (island[i] != null)
            {
                for (var j = 0; j < island[i].Count; j++)
                {
                    var outline = island[i][j];
                    if (!cuts.TryGetValue((i, j), out var list))
                    {
                        polygon.Add(outline);
                        continue;
                    }

                    var previous = outline.StartPoint;
                    foreach (var (_, point) in list.OrderBy(cut => cut.t))
                    {
                        if (point == previous)
                            continue;
                        polygon.Add(new Segment(previous, point, outline.ExtrusionWidthCorrection, outline.Speed));
                        previous = point;
                    }

                    polygon.Add(new Segment(previous, outline.EndPoint, outline.ExtrusionWidthCorrection, outline.Speed));
                }
            }

            splitIsland.Add(polygon);
        }

        return (splitIsland, infill);
    }

    /// <summary>
    /// The shortest ways along the outline (as split by <see cref="SplitIslandWithInnerInfills"/>) from the
    /// start of the first line to the start of the second (Item1, Item2) and from end to end (Item3, Item4),
    /// when one exists within maxTransitionLength that passes neither line's other end.
    /// </summary>
    public (bool, List<Segment>, bool, List<Segment>) GetTransitionBetweenSegments(Segment first, Segment second,
        List<List<Segment>> island, int maxTransitionLength)
    {
        if (first == null || second == null || island == null)
            return (false, new List<Segment>(), false, new List<Segment>());

        var (startFound, startPath) = FindOutlinePath(island, first.StartPoint, second.StartPoint, maxTransitionLength,
            first.EndPoint, second.EndPoint);
        var (endFound, endPath) = FindOutlinePath(island, first.EndPoint, second.EndPoint, maxTransitionLength,
            first.StartPoint, second.StartPoint);
        return (startFound, startPath, endFound, endPath);
    }

    /// <summary>
    /// The polygons, and per polygon its segment nearest to the end of the line: a segment from the line's
    /// end to the nearest point, its length, the polygon's index and the segment's index.
    /// </summary>
    public (List<List<Segment>> polygons, List<(Segment segment, long length, int polygonIndex, int segmentIndex)> nearest) GetLstPolys(
        List<List<Segment>> polygons, Segment line)
    {
        var nearest = new List<(Segment segment, long length, int polygonIndex, int segmentIndex)>();
        if (polygons == null || line == null)
            return (polygons, nearest);

        for (var i = 0; i < polygons.Count; i++)
        {
            if (polygons[i] == null || polygons[i].Count == 0)
                continue;

            var best = (segment: (Segment)null, length: long.MaxValue, polygonIndex: i, segmentIndex: -1);
            for (var j = 0; j < polygons[i].Count; j++)
            {
                var (point, length) = polygons[i][j].GetClosestPoint(line.EndPoint);
                if (length < best.length)
                    best = (new Segment(line.EndPoint, point), length, i, j);
            }

            nearest.Add(best);
        }

        return (polygons, nearest);
    }

    #endregion

    //************************
    //* Helpers
    //************************
    #region Helpers

    /// <summary>Walk along one outline polygon between two of its corners, the shorter valid way.</summary>
    private (bool, List<Segment>) FindOutlinePath(List<List<Segment>> island, IntPoint from, IntPoint to, long maxLength,
        IntPoint excludedOne, IntPoint excludedTwo)
    {
        var none = (false, new List<Segment>());
        if (from == to)
            return none;

        var index = outlineIndexes.GetValue(island, OutlineIndex.Build);
        if (!index.Corners.TryGetValue(from, out var a) || !index.Corners.TryGetValue(to, out var b) || a.polygon != b.polygon)
            return none;

        var polygon = island[a.polygon];
        var lengths = index.Lengths[a.polygon];
        var total = lengths[^1];
        var forward = lengths[b.corner] - lengths[a.corner];
        if (forward < 0)
            forward += total;
        var backward = total - forward;

        foreach (var isForward in forward <= backward ? new[] { true, false } : new[] { false, true })
        {
            if ((isForward ? forward : backward) > maxLength)
                continue;

            var path = new List<Segment>();
            var valid = true;
            var k = a.corner;
            while (k != b.corner)
            {
                Segment step;
                if (isForward)
                {
                    step = (Segment)polygon[k].Clone();
                    k = (k + 1) % polygon.Count;
                }
                else
                {
                    k = (k - 1 + polygon.Count) % polygon.Count;
                    step = polygon[k].Flip();
                }

                if (k != b.corner && (step.EndPoint == excludedOne || step.EndPoint == excludedTwo))
                {
                    valid = false;
                    break;
                }

                path.Add(step);
            }

            if (valid && path.Count > 0)
                return (true, path);
        }

        return none;
    }

    /// <summary>Direction (unit) of the longest line, pointing up (or right when level).</summary>
    private static (double dx, double dy) GetDirection(List<Segment> lines)
    {
        Segment longest = null;
        double longestLength = -1;
        foreach (var line in lines)
        {
            if (line == null)
                continue;

            var dx = (double)(line.EndPoint.X - line.StartPoint.X);
            var dy = (double)(line.EndPoint.Y - line.StartPoint.Y);
            var length = dx * dx + dy * dy;
            if (length > longestLength)
            {
                longestLength = length;
                longest = line;
            }
        }

        if (longest == null || longestLength <= 0)
            return (0, 1);

        var x = (double)(longest.EndPoint.X - longest.StartPoint.X);
        var y = (double)(longest.EndPoint.Y - longest.StartPoint.Y);
        if (y < 0 || (y == 0 && x < 0))
        {
            x = -x;
            y = -y;
        }

        var norm = Math.Sqrt(longestLength);
        return (x / norm, y / norm);
    }

    /// <summary>XY distance from the point to the segment, and the parameter (0..1) of the nearest point.</summary>
    private static (double distance, double t) DistanceToSegment(IntPoint point, Segment segment)
    {
        var dx = (double)(segment.EndPoint.X - segment.StartPoint.X);
        var dy = (double)(segment.EndPoint.Y - segment.StartPoint.Y);
        var lengthSquared = dx * dx + dy * dy;
        var t = lengthSquared == 0
            ? 0
            : Math.Clamp(((point.X - segment.StartPoint.X) * dx + (point.Y - segment.StartPoint.Y) * dy) / lengthSquared, 0, 1);
        var x = segment.StartPoint.X + dx * t - point.X;
        var y = segment.StartPoint.Y + dy * t - point.Y;
        return (Math.Sqrt(x * x + y * y), t);
    }

    private static IntPoint PointAt(IntPoint start, double dx, double dy, double t, long z)
    {
        return new IntPoint((long)Math.Round(start.X + dx * t), (long)Math.Round(start.Y + dy * t), z);
    }

    private static long Mod(long value, long modulus)
    {
        var result = value % modulus;
        return result < 0 ? result + modulus : result;
    }

    private static long FloorDiv(long value, long divisor)
    {
        var quotient = value / divisor;
        return value % divisor != 0 && (value < 0) != (divisor < 0) ? quotient - 1 : quotient;
    }

    /// <summary>Corners of the outline polygons by position, and the running lengths along each polygon.</summary>
    private sealed class OutlineIndex
    {
        public Dictionary<IntPoint, (int polygon, int corner)> Corners { get; } = new();

        public List<long[]> Lengths { get; } = new();

        public static OutlineIndex Build(List<List<Segment>> island)
        {
            var index = new OutlineIndex();
            for (var i = 0; i < island.Count; i++)
            {
                var polygon = island[i] ?? new List<Segment>();
                var lengths = new long[polygon.Count + 1];
                for (var j = 0; j < polygon.Count; j++)
                {
                    index.Corners.TryAdd(polygon[j].StartPoint, (i, j));
                    lengths[j + 1] = lengths[j] + polygon[j].GetLength();
                }

                index.Lengths.Add(lengths);
            }

            return index;
        }
    }

    #endregion
}
