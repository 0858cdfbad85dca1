/*
 * Splits a toolpath's steps into islands of lines, then derives each island's geometry: its convex
 * hull, the line points that lie along that hull, and the outer and inner contours of each line.
 * GetToolpathIslands builds everything in a fixed order: points and lines first, then the hull,
 * then MakeHullSegments, MakeSegmentPointIdsForLines and MakeLinesInnerOuters. Each later step
 * reads what the earlier ones filled in, and the point-id step also reverses line paths to follow
 * the hull's orientation. The public extension methods then flatten the per-line results across an
 * island.
 */
using System;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics;

using System.Collections.Generic;
using System.Linq;
using MSClipperLib;
using g3;
using Cyrinia.Aura.Models.Entities.Project;

public static class ToolpathHelper
{
    /// <summary>
    /// Concatenates each line's OuterPoints() into one flat list, in line order.
    /// </summary>
    public static List<IntPoint> OuterContour (this ToolpathIsland island)
    {
        var contour = new List<IntPoint>();
        island.Lines.ForEach(t => contour.AddRange(t.OuterPoints()));
        return contour;
    }
    /// <summary>
    /// Gathers every line's Outers polygons, which MakeLinesInnerOuters fills, into one list.
    /// </summary>
    public static List<List<IntPoint>> Contours (this ToolpathIsland island)
    {
        var contours = new List<List<IntPoint>>();
        island.Lines.ForEach(t => contours.AddRange(t.Outers));
        return contours;
    }
    /// <summary>
    /// Gathers every line's Area polygons, from both the shrunk and the regrown offsets.
    /// </summary>
    public static List<List<IntPoint>> FullArea (this ToolpathIsland island)
    {
        var contours = new List<List<IntPoint>>();
        island.Lines.ForEach(t => contours.AddRange(t.Area));
        return contours;
    }
    /// <summary>
    /// Turns each outer polygon of each line into a segment list via PointsToSegments.
    /// </summary>
    public static List<List<Segment>> OuterSegments (this ToolpathIsland island)
    {
        var contours = new List<List<Segment>>();
        island.Lines.ForEach(t => contours.AddRange(t.Outers.Select(a => a.PointsToSegments(true, 1d))));
        return contours;
    }
    public static List<List<Segment>> InnerSegments (this ToolpathIsland island)
    {
        var contours = new List<List<Segment>>();
        island.Lines.ForEach(t => contours.AddRange(t.Inners.Select(a => a.PointsToSegments(true, 1d))));
        return contours;
    }
    /// <summary>
    /// Walks the steps once to build islands and lines, then computes hulls, then runs the three
    /// Make steps on each island. Step indices stored in Steps are positions in toolpath.Steps,
    /// which MakeHullSegments relies on.
    /// </summary>
    public static List<ToolpathIsland> GetToolpathIslands (Toolpath toolpath)
    {
        var result = new List<ToolpathIsland>();
        var pointCounter = 0;
        Models.Entities.Project.ToolpathStep prevStep = null;
        var stepCounter = 0;
        var layerCounter = -1;
        foreach (Models.Entities.Project.ToolpathStep step in toolpath.Steps)
        {
            var newIsland = false;
            // Coordinates are scaled by 1000 and truncated, so 1.2345 becomes 1234 and
            // sub-thousandth detail is lost.
            IntPoint point = new((long)(step.X * 1000), (long)(step.Y * 1000), (long)(step.Z * 1000));
            // A new island starts on the first step, on a layer change, or when the line index
            // drops within a layer. For example, line indices 0,1,2,0 on one layer give two
            // islands sharing one layer number.
            if (prevStep == null || prevStep.LayerIndex != step.LayerIndex || prevStep.LineIndex > step.LineIndex)
            {
                // layerCounter only advances on a real layer change, so islands split by a
                // line-index drop keep the same layer number.
                if (prevStep == null || prevStep.LayerIndex != step.LayerIndex)
                    layerCounter++;
                result.Add(new ToolpathIsland(
                    result.Count(),
                    layerCounter,
                    (int)point.Z,
                    new(),
                    new(),
                    new(),
                    new()
                    ));
                newIsland = true;
                pointCounter = 0;
            }
            var cur = result.Last();
            // A new line starts with every new island and whenever the line index changes.
            if (newIsland || prevStep.LineIndex != step.LineIndex)
            {
                cur.Lines.Add(new ToolpathLine(cur.Lines.Count(), layerCounter, step.LineType,
                    new(), new(), new(), new(), new(), new AxisAlignedBox2d(false)));
            }
            pointCounter++;
            // Maps the scaled point to its global step index. A point visited twice keeps the
            // later index.
            cur.Steps[point] = stepCounter;
            cur.Lines.Last().Path.Add(point);
            prevStep = step;
            stepCounter++;
        }
        foreach (var island in result)
        {
            var hullData = new List<Vector2d>();
            foreach (var er in island.Lines)
            {
                foreach (var point in er.Path)
                {
                    // Every path point feeds both the island's hull input and its line's bounding
                    // box.
                    hullData.Add(new((float)point.X, (float)point.Y));
                    er.Box.Contain(hullData.Last());
                }
            }
            var convHull = island.ConvexHull;

            try
            {


                // The hull is built from the XY of every point in the island. Its vertices are
                // truncated back to integers with Z of 0.
                var calc = new ConvexHull2(hullData, 0.1, QueryNumberType.QT_INTEGER);
                var poly = calc.GetHullPolygon();
                foreach (var po in poly.Vertices)
                {
                    convHull.Add(new((long)po.x, (long)po.y, 0));
                }
            } catch (Exception Ex)
            {
                // On failure the island is left with whatever hull points were already added, and
                // processing moves on.
                Console.WriteLine($"Error computing ConvexHull {island.LayerIndex}: " + Ex.Message);
                continue;
            }
        }
        // These three steps must run in this order, because each one reads what the previous one
        // produced.
        foreach (var island in result)
        {
            island.MakeHullSegments(toolpath);
            island.MakeSegmentPointIdsForLines(toolpath);
            island.MakeLinesInnerOuters(toolpath);
        }
        return result;
    }
    /// <summary>
    /// Builds a closed ring of segments between consecutive hull vertices. Each vertex is looked up
    /// in Steps, so it must match a recorded path point as a key.
    /// </summary>
    static void MakeHullSegments (this ToolpathIsland island, Models.Entities.Project.Toolpath toolpath)
    {
        var problemIsles = new HashSet<int>();
        var cp = island.ConvexHull;
        for (int i = 0; i < cp.Count(); i++)
        {
            var st = island.Steps[cp[i]];
            var stStep = toolpath.Steps[st];
            // The last vertex wraps to the first. With 4 vertices, the segments are 0-1, 1-2, 2-3
            // and 3-0.
            int dd = i == cp.Count() - 1 ? 0 : i + 1;
            var en = island.Steps[cp[dd]];
            var enStep = toolpath.Steps[en];
            if (Math.Abs(en - st) > 1 || stStep.LineIndex != enStep.LineIndex)
                problemIsles.Add(island.HullSegments.Count());

            island.HullSegments.Add(new(cp[i], cp[dd]));
        }
    }
    /// <summary>
    /// For each hull segment, finds the runs of line points closest to it and records their indices
    /// in OuterPathPointIds.
    /// </summary>
    static void MakeSegmentPointIdsForLines(this ToolpathIsland island, Models.Entities.Project.Toolpath toolpath)
    {
        var res = new List<List<PointRef>> (island.HullSegments.Count());
        for (var i = 0; i < island.HullSegments.Count(); i++)
            res.Add(new());
        var lineCounter = 0;
        foreach (var l in island.Lines)
        {
            // Reverses the path in place when its orientation differs from the hull's, so later
            // runs follow the hull direction.
            if (PolygonHelper.Orientation(l.Path) != PolygonHelper.Orientation(island.ConvexHull))
                l.Path.Reverse();
            for (int i = 0; i < l.Path.Count(); i++)
            {
                IntPoint cur = l.Path[i];
                for (int j = 0; j < island.HullSegments.Count(); j++)
                {
                    Segment segment = island.HullSegments[j];
                    // Dist is the distance from the point to its projection on the segment. Points
                    // whose projection falls outside the segment's bounding box are ignored.
                    double dist = IntPointHelper.DistanceTo(cur, segment.GetPointProjection(cur));
                    if (!segment.IsPointInSegmentBounding(segment.GetPointProjection(cur)))
                        continue;
                    // Pos is the truncated distance along the segment from its start. It is used
                    // to order points and to detect direction changes.
                    int dist_actual = (int)IntPointHelper.DistanceTo(segment.StartPoint, segment.GetPointProjection(cur));
                    // A point sitting on a segment's end is also recorded on the next segment,
                    // with Pos 0, so corner points belong to both.
                    bool close = IntPointHelper.DistanceTo(cur, segment.EndPoint) < 0.0001;
                    res[j].Add(new PointRef(lineCounter, i, dist, dist_actual));
                    if (close)
                    {
                        int NextSegment = j == island.HullSegments.Count() - 1 ? 0 : j + 1;
                        res[NextSegment].Add(new PointRef(lineCounter, i, dist, 0));
                    }
                }
            }
            lineCounter++;
        }
        for (int k = 0; k < res.Count; k++)
        {
            var li = res[k];
            if (!li.Any())
                continue;
            // This first sort exists only to read the smallest distance for this segment.
            li.Sort(new Comparison<PointRef>(CompareDistAndLineAndPointPos));
            var minDist = li[0].Dist;
            // Re-sorts by line and point index so that neighbouring path points are adjacent in
            // the list.
            li.Sort(new Comparison<PointRef>(CompareLineAndPointPos));
            var sequences = new List<List<PointRef>>();
            var dict = new Dictionary<int, int>();
            int currectSequence = 0;
            for (var i = 0; i < li.Count(); i++)
            {
                if (i > 0)
                    if (CompareLineAndPointPos(li[i - 1], li[i]) == 0)
                        continue;
                // A run breaks on a line change, a gap in point index, or a reversal of Pos
                // direction. For example, points 3,4,5 at Pos 10,20,30 form one run, while a point
                // 6 at Pos 25 starts a new one.
                if (i == 0 || (li[i].LineIdx != sequences.Last().Last().LineIdx || sequences.Last().Last().PointIdx + 1 != li[i].PointIdx) || (currectSequence != 0 && Math.Sign(li[i].Pos - sequences.Last().Last().Pos) != currectSequence))
                {
                    sequences.Add(new());
                    currectSequence = 0;
                }
                sequences.Last().Add(li[i]);
                dict.Add(i, sequences.Count() - 1);
                // The direction is only known once a run has two points. Until then it stays 0, so
                // any next step is accepted.
                currectSequence = sequences.Last().Count() > 1 ? Math.Sign(li[i].Pos - li[i - 1].Pos) : 0;
            }
            var dictVal = new SortedList<PointRef, int>(new PointRefPosComparer());
            for (var i = 0; i < li.Count(); i++)
            {
                // Keeps only the runs that contain a point within 0.0001 of the minimum distance.
                // Each run is kept once, keyed by its first such point.
                if (dict.ContainsKey(i) && li[i].Dist < minDist + 0.0001)
                    if (!dictVal.ContainsValue(dict[i]))
                        dictVal.Add(li[i], dict[i]);
            }
            // All points in the kept runs are marked as outer points of their line.
            foreach (var seq in dictVal.Values)
            {
                var line = island.Lines[sequences[seq][0].LineIdx];
                foreach (var p in sequences[seq])
                {
                    IntPoint point = line.Path[p.PointIdx];
                    line.OuterPathPointIds.AddIfMissing(p.PointIdx);
                }
            }
        }
    }
    /// <summary>
    /// Holds the line index, the point index within the path, the distance to the segment and the
    /// position along it.
    /// </summary>
    public record class PointRef (int LineIdx, int PointIdx, double Dist, int Pos);
    /// <summary>
    /// Orders by line, then by Pos, then by point index.
    /// </summary>
    public class PointRefPosComparer : IComparer<PointRef>
    {
        public int Compare (PointRef p, PointRef q)
        {
            if (p.LineIdx != q.LineIdx)
                return p.LineIdx - q.LineIdx;
            return p.Pos != q.Pos ? (p.Pos < q.Pos ? -1 : 1) : p.PointIdx - q.PointIdx;
        }
    }
    /// <summary>
    /// Orders by distance first, then by line and point index.
    /// </summary>
    static int CompareDistAndLineAndPointPos (PointRef a, PointRef b)
    {
        if (a.Dist != b.Dist)
            return a.Dist < b.Dist ? -1 : 1;
        return CompareLineAndPointPos(a, b);
    }
    /// <summary>
    /// Orders by line index, then point index. Pos is not consulted.
    /// </summary>
    static int CompareLineAndPointPos (PointRef a, PointRef b)
    {
        if (a.LineIdx != b.LineIdx)
            return a.LineIdx - b.LineIdx;
        return a.PointIdx - b.PointIdx;
    }
    static void AddIfMissing (this SortedSet<int> a, int b)
    {
        if (!a.Contains(b))
            a.Add(b);
    }
    /// <summary>
    /// Offsets each line outward and back to build its Area, then classifies the offset contours as
    /// outer or inner contours of the line.
    /// </summary>
    static void MakeLinesInnerOuters (this ToolpathIsland island, Models.Entities.Project.Toolpath toolpath)
    {
        // The offset scale comes from MaxLineShift. For example, 0.5 gives 50, so the offset delta
        // is 500 scaled units.
        int offset_mul = (int)(100 * toolpath.MaxLineShift);

        var ContAllPandHH = new List<List<List<IntPoint>>>();
        var ContAllPossHole = new List<List<List<IntPoint>>>();
        var ContAllHoleSure = new List<List<List<IntPoint>>>();
        var ContAllLineHole = new List<List<List<IntPoint>>>();

        foreach (var line in island.Lines)
        {
            ContAllPandHH.Add(new());
            ContAllHoleSure.Add(new());
            ContAllPossHole.Add(new());
            ContAllLineHole.Add(new());

            var conts = PolygonHelper.Offset(line.Path, offset_mul * 10, offset_mul, false);
            foreach (var c in conts)
            {
                // Closes each contour by repeating its first point, unless it is already closed or
                // has 2 or fewer points.
                if (c.Count() > 2 && c[0] != c.Last())
                    c.Add(c[0]);
            }
            if (conts.Count() > 0)
            {
                // Shrinking the first grown contour by the same amount gives the line's main area.
                // The grown contour is kept for the containment test below.
                line.Area.AddRange(PolygonHelper.Offset(conts[0], -offset_mul * 10, offset_mul, false));
                if (line.Area.Any())
                {
                    ContAllHoleSure.Last().Add(conts[0]);
                    ContAllPossHole.Last().Add(line.Area.Last());
                }
            }
            // A second grown contour is grown again into a hole candidate. Its reversed copy is
            // kept for the intersection test.
            if (conts.Count() > 1)
            {
                line.Area.AddRange(PolygonHelper.Offset(conts[1], offset_mul * 10, offset_mul, false));
                ContAllPandHH.Last().Add(conts[1]);
                ContAllPandHH.Last().Last().Reverse();
                ContAllLineHole.Last().Add(line.Area.Last());
            }
        }
        // The lists are filled in matching pairs per line, so index b refers to the same offset in
        // both lists of each pair.
        for (var a = 0; a < island.Lines.Count(); a++)
        {
            for (var b = 0; b < ContAllPossHole[a].Count; b++)
            {
                var hole_a_near_line = true;
                foreach (var c in island.Lines)
                {
                    foreach (var pt in c.Path)
                    {
                        // A shrunk area counts as an outer only if every point of every line in
                        // the island lies inside its grown contour.
                        if (!PolygonHelper.IsInside(pt, ContAllHoleSure[a][b]))
                        {
                            hole_a_near_line = false;
                            break;
                        }
                    }
                    if (!hole_a_near_line)
                        break;
                }
                if (hole_a_near_line)
                    island.Lines[a].Outers.Add(ContAllPossHole[a][b]);
            }
            // A hole candidate becomes an inner only if its reversed contour intersects no line
            // path, according to HasIntersectAsTwoIsNotClosed.
            for (var b = 0; b < ContAllLineHole[a].Count; b++)
            {
                var is_in_other_ex_outer = true;
                foreach (var l in island.Lines)
                {
                    if (PolygonHelper.HasIntersectAsTwoIsNotClosed(ContAllPandHH[a][b], l.Path))
                    {
                        is_in_other_ex_outer = false;
                        break;
                    }
                }
                if (is_in_other_ex_outer)
                    island.Lines[a].Inners.Add(ContAllLineHole[a][b]);
            }
        }
    }
}
