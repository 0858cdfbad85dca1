using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.TreeBuilder;
using MSClipperLib;

namespace Cyrinia.Aura.Engine.Util.PolygonOptimizer
{
    /// <summary>
    /// Orders the polygons of a layer and chooses where each one starts, so that the travel between
    /// them stays short: the next polygon is the one whose start lies nearest to where the last ended.
    /// Closed polygons may start anywhere on their outline, open ones at either end.
    /// Distances are in microns and measured in XY.
    /// </summary>
    public class PolygonOptimizer
    {
        /// <summary>A start point this close (microns) to a corner starts at the corner.</summary>
        private const long CornerSnapDistance = 10;

        /// <summary>Share of the weight a corner takes off its distance when it hides a seam (0..1).</summary>
        private const double SeamCornerWeight = 0.6;

        //************************
        //* Start point choice
        //************************
        #region Start point choice

        /// <summary>
        /// The point of the polygon nearest to the point: anywhere on a closed polygon, an end of an open one.
        /// Null for an empty polygon.
        /// </summary>
        public static BestSegment GetPointByClosestPoint(List<Segment> polygon, IntPoint point)
        {
            if (polygon == null || polygon.Count == 0)
                return null;

            if (!polygon.IsClosed())
                return GetNearestEnd(polygon, point);

            BestSegment best = null;
            var bestDistance = long.MaxValue;
            for (var i = 0; i < polygon.Count; i++)
            {
                var (closest, distance) = polygon[i].GetClosestPoint(point);
                if (distance >= bestDistance)
                    continue;

                bestDistance = distance;
                best = new BestSegment { Segment = polygon[i], SegmentIndex = i, BestPoint = closest };
            }

            return SnapToCorner(polygon, best);
        }

        /// <summary>
        /// A corner of a closed polygon to start at, so that the seam hides: the distance from the point
        /// counts less the sharper the corner turns, inner corners most. Open polygons start at the nearer end.
        /// </summary>
        public static BestSegment GetPointBySeamHiding(List<Segment> polygon, IntPoint point)
        {
            if (polygon == null || polygon.Count == 0)
                return null;

            if (!polygon.IsClosed() || polygon.Count < 3)
                return GetPointByClosestPoint(polygon, point);

            var isCounterClockwise = SignedArea(polygon) >= 0;
            BestSegment best = null;
            var bestScore = double.MaxValue;
            for (var i = 0; i < polygon.Count; i++)
            {
                var corner = polygon[i].StartPoint;
                var previous = polygon[(i - 1 + polygon.Count) % polygon.Count].StartPoint;
                var next = polygon[i].EndPoint;

                var turn = IntPointHelper.GetTurnAmount(previous, corner, next);
                var sharpness = Math.Min(1d, Math.Abs(turn) / (Math.PI / 2));
                var isInnerCorner = isCounterClockwise ? turn < 0 : turn > 0;
                var weight = isInnerCorner ? sharpness : sharpness / 2;

                var score = DistanceXY(corner, point) * (1 - SeamCornerWeight * weight);
                if (score >= bestScore)
                    continue;

                bestScore = score;
                best = new BestSegment { Segment = polygon[i], SegmentIndex = i, BestPoint = corner };
            }

            return best;
        }

        /// <summary>The start point the getter picks on the polygon nearest to the point; the point itself when there is none.</summary>
        public IntPoint GetClosestPoint(List<List<Segment>> polygons, Func<List<Segment>, IntPoint, BestSegment> getPoint, IntPoint lastPoint)
        {
            var best = FindNearest(polygons, getPoint, lastPoint, -1);
            return best.index < 0 ? lastPoint : best.best.BestPoint;
        }

        /// <summary>The start of the fibre path nearest to the point; the point itself when there is none.</summary>
        public IntPoint GetClosestPointByStartPoint(List<PolygonFiber> polygons, IntPoint lastPoint)
        {
            var index = FindNearestFiber(polygons, lastPoint);
            return index < 0 ? lastPoint : polygons[index].Polygon[0].StartPoint;
        }

        #endregion

        //************************
        //* Ordering
        //************************
        #region Ordering

        /// <summary>
        /// Orders the polygons nearest-next from the last point and starts each where the getter says.
        /// A polygon that starts within maxDistance of the last point counts as adjacent: of those the
        /// first in the given order goes next, which keeps the sweep of generated lines.
        /// The last point moves to the end of the last polygon.
        /// </summary>
        public List<List<Segment>> Optimize(List<List<Segment>> polygons, Func<List<Segment>, IntPoint, BestSegment> getPoint,
            ref IntPoint lastPoint, int maxDistance)
        {
            var result = new List<List<Segment>>();
            if (polygons == null)
                return result;

            var remaining = polygons.Where(p => p != null && p.Count > 0).ToList();
            while (remaining.Count > 0)
            {
                var (index, best) = FindNearest(remaining, getPoint, lastPoint, maxDistance);
                if (index < 0)
                {
                    result.AddRange(remaining);
                    break;
                }

                var polygon = StartAt(remaining[index], best);
                remaining.RemoveAt(index);
                result.Add(polygon);
                lastPoint = polygon[^1].EndPoint;
            }

            return result;
        }

        /// <summary>Keeps the order of the polygons, only starts each where the getter says from the last point.</summary>
        public List<List<Segment>> OptimizeWithoutReorder(List<List<Segment>> polygons, Func<List<Segment>, IntPoint, BestSegment> getPoint,
            ref IntPoint lastPoint)
        {
            var result = new List<List<Segment>>();
            if (polygons == null)
                return result;

            foreach (var polygon in polygons)
            {
                if (polygon == null || polygon.Count == 0)
                    continue;

                var best = getPoint(polygon, lastPoint);
                var started = best == null ? new List<Segment>(polygon) : StartAt(polygon, best);
                result.Add(started);
                lastPoint = started[^1].EndPoint;
            }

            return result;
        }

        /// <summary>
        /// Orders loops given level by level ([level][polygon], e.g. insets from one wall inwards).
        /// A loop joins the chain of the nearest loop of the level before when it lies within twice
        /// maxDistance of it; each chain is printed at once, the chains nearest-next, every loop
        /// starting at a corner that hides its seam.
        /// </summary>
        public List<List<Segment>> OptimizeWithNesting(List<List<List<Segment>>> levels, ref IntPoint lastPoint, int maxDistance)
        {
            var result = new List<List<Segment>>();
            if (levels == null)
                return result;

            var chains = new List<List<List<Segment>>>();
            var joinDistance = 2L * Math.Max(0, maxDistance);
            for (var level = 0; level < levels.Count; level++)
            {
                if (levels[level] == null)
                    continue;

                var chainsBefore = chains.Count;
                var extended = new HashSet<int>();
                foreach (var polygon in levels[level])
                {
                    if (polygon == null || polygon.Count == 0)
                        continue;

                    var nearest = -1;
                    var nearestDistance = long.MaxValue;
                    for (var c = 0; c < chainsBefore; c++)
                    {
                        if (extended.Contains(c))
                            continue;

                        var distance = DistanceToPolygon(chains[c][^1], polygon[0].StartPoint);
                        if (distance < nearestDistance)
                        {
                            nearestDistance = distance;
                            nearest = c;
                        }
                    }

                    if (nearest >= 0 && nearestDistance <= joinDistance)
                    {
                        chains[nearest].Add(polygon);
                        extended.Add(nearest);
                    }
                    else
                    {
                        chains.Add(new List<List<Segment>> { polygon });
                    }
                }
            }

            while (chains.Count > 0)
            {
                var firsts = chains.Select(chain => chain[0]).ToList();
                var (index, _) = FindNearest(firsts, GetPointBySeamHiding, lastPoint, -1);
                if (index < 0)
                    index = 0;

                foreach (var polygon in chains[index])
                {
                    var best = GetPointBySeamHiding(polygon, lastPoint);
                    var started = best == null ? new List<Segment>(polygon) : StartAt(polygon, best);
                    result.Add(started);
                    lastPoint = started[^1].EndPoint;
                }

                chains.RemoveAt(index);
            }

            return result;
        }

        /// <summary>
        /// Orders fibre paths nearest-next by their start points; a fibre path keeps its start and direction.
        /// The last point moves to the end of the last tail (or polygon).
        /// </summary>
        public List<PolygonFiber> OptimizeByStartPoint(List<PolygonFiber> polygons, ref IntPoint lastPoint)
        {
            var result = new List<PolygonFiber>();
            if (polygons == null)
                return result;

            var remaining = polygons.Where(p => p?.Polygon != null && p.Polygon.Count > 0).ToList();
            while (remaining.Count > 0)
            {
                var index = FindNearestFiber(remaining, lastPoint);
                var fiber = remaining[index];
                remaining.RemoveAt(index);
                result.Add(fiber);
                lastPoint = fiber.Tail != null && fiber.Tail.Count > 0 ? fiber.Tail[^1].EndPoint : fiber.Polygon[^1].EndPoint;
            }

            return result;
        }

        /// <summary>
        /// Joins open polygons that follow one another into one path ("snake") when the next starts within
        /// one and a half extrusion widths of where the last ended; the gap is printed as a segment.
        /// </summary>
        public List<List<Segment>> TryGetSnakes(List<List<Segment>> polygons, long ewum)
        {
            var result = new List<List<Segment>>();
            if (polygons == null)
                return result;

            var maxGap = ewum * 3 / 2;
            List<Segment> current = null;
            foreach (var polygon in polygons)
            {
                if (polygon == null || polygon.Count == 0)
                    continue;

                if (current != null && !current.IsClosed() && !polygon.IsClosed())
                {
                    var end = current[^1].EndPoint;
                    var start = polygon[0].StartPoint;
                    if (DistanceXY(end, start) <= maxGap)
                    {
                        if (end != start)
                            current.Add(new Segment(end, start));
                        current.AddRange(polygon);
                        continue;
                    }
                }

                current = new List<Segment>(polygon);
                result.Add(current);
            }

            return result;
        }

        #endregion

        //************************
        //* Trimming and fibre paths
        //************************
        #region Trimming and fibre paths

        /// <summary>
        /// Cuts trimGapRatio extrusion widths off the end of a closed polygon, so that its end does not run
        /// over its start. Open polygons and polygons shorter than twice the cut stay as they are.
        /// </summary>
        public void TrimPolygon(ref List<Segment> polygon, int ewum, double trimGapRatio = 1d)
        {
            if (polygon == null || polygon.Count == 0 || !polygon.IsClosed())
                return;

            var trim = (long)Math.Round(ewum * trimGapRatio);
            if (trim <= 0 || polygon.Sum(s => s.GetLength()) <= 2 * trim)
                return;

            var result = new List<Segment>(polygon);
            var left = trim;
            while (left > 0 && result.Count > 0)
            {
                var last = result[^1];
                var length = last.GetLength();
                if (length <= left)
                {
                    result.RemoveAt(result.Count - 1);
                    left -= length;
                    continue;
                }

                result[^1] = new Segment(last.StartPoint, last.GetPointFromEndByDist(left), last.ExtrusionWidthCorrection, last.Speed);
                left = 0;
            }

            polygon = result;
        }

        /// <summary>
        /// Prepares the tree paths of fibre insets for joining: the first loop of a path starts a quarter of
        /// its length further on each layer (the seams spread), every next loop starts at its point nearest
        /// to where the trimmed loop before ends. Sets <see cref="PolygonPath.LaidFiberLength"/> to the fibre length
        /// the joined path lays, and <see cref="PolygonPath.CanProcess"/> when that reaches lengthOfCutExtended.
        /// </summary>
        public void ProcessPaths(ref List<PolygonPath> paths, int layerIndex, int ewum, int lengthOfCutExtended)
        {
            if (paths == null)
            {
                paths = new List<PolygonPath>();
                return;
            }

            paths = paths.Where(path => path != null).ToList();
            foreach (var path in paths)
            {
                var nodes = path.Nodes.Where(node => node?.Data.Middle != null && node.Data.Middle.Count > 0).ToList();
                if (nodes.Count == 0 || nodes.Count != path.Nodes.Count)
                {
                    path.LaidFiberLength = 0;
                    path.CanProcess = false;
                    continue;
                }

                var firstMiddle = nodes[0].Data.Middle;
                var seam = PointAtFraction(firstMiddle, ((layerIndex % 4 + 4) % 4) / 4d);
                SetMiddle(nodes[0], StartAt(firstMiddle, GetPointByClosestPoint(firstMiddle, seam)));

                long laid = 0;
                IntPoint? previousEnd = null;
                foreach (var node in nodes)
                {
                    var middle = node.Data.Middle;
                    if (previousEnd.HasValue)
                    {
                        middle = StartAt(middle, GetPointByClosestPoint(middle, previousEnd.Value));
                        SetMiddle(node, middle);
                        laid += DistanceXY(previousEnd.Value, middle[0].StartPoint);
                    }

                    var trimmed = middle;
                    TrimPolygon(ref trimmed, ewum);
                    laid += trimmed.Sum(segment => segment.GetLength());
                    previousEnd = trimmed[^1].EndPoint;
                }

                path.LaidFiberLength = laid;
                path.CanProcess = laid >= lengthOfCutExtended;
            }
        }

        #endregion

        //************************
        //* Helpers
        //************************
        #region Helpers

        /// <summary>The polygon running from the chosen point: a closed one turned round (split there), an open one reversed when it starts at its end.</summary>
        private static List<Segment> StartAt(List<Segment> polygon, BestSegment best)
        {
            if (best == null || polygon.Count == 0)
                return new List<Segment>(polygon);

            if (!polygon.IsClosed())
            {
                var startsAtEnd = best.BestPoint == polygon[^1].EndPoint && best.BestPoint != polygon[0].StartPoint;
                return startsAtEnd ? polygon.GetFlipped() : new List<Segment>(polygon);
            }

            var index = Math.Clamp(best.SegmentIndex, 0, polygon.Count - 1);
            var segment = polygon[index];
            if (best.BestPoint == segment.StartPoint)
                return polygon.ReorderList(index);
            if (best.BestPoint == segment.EndPoint)
                return polygon.ReorderList((index + 1) % polygon.Count);

            var (before, after) = segment.Split(best.BestPoint);
            var result = new List<Segment>(polygon.Count + 1) { after };
            for (var i = 1; i < polygon.Count; i++)
                result.Add(polygon[(index + i) % polygon.Count]);
            result.Add(before);
            return result;
        }

        private static BestSegment GetNearestEnd(List<Segment> polygon, IntPoint point)
        {
            var first = polygon[0];
            var last = polygon[^1];
            return DistanceXY(first.StartPoint, point) <= DistanceXY(last.EndPoint, point)
                ? new BestSegment { Segment = first, SegmentIndex = 0, BestPoint = first.StartPoint }
                : new BestSegment { Segment = last, SegmentIndex = polygon.Count - 1, BestPoint = last.EndPoint };
        }

        /// <summary>A point near a corner moves onto the corner (no tiny pieces at the seam).</summary>
        private static BestSegment SnapToCorner(List<Segment> polygon, BestSegment best)
        {
            if (best == null)
                return null;

            var segment = best.Segment;
            if (DistanceXY(best.BestPoint, segment.StartPoint) <= CornerSnapDistance)
            {
                best.BestPoint = segment.StartPoint;
            }
            else if (DistanceXY(best.BestPoint, segment.EndPoint) <= CornerSnapDistance)
            {
                best.SegmentIndex = (best.SegmentIndex + 1) % polygon.Count;
                best.Segment = polygon[best.SegmentIndex];
                best.BestPoint = best.Segment.StartPoint;
            }

            return best;
        }

        /// <summary>Index of the polygon whose start the getter puts nearest to the point (the first within maxDistance wins).</summary>
        private static (int index, BestSegment best) FindNearest(List<List<Segment>> polygons, Func<List<Segment>, IntPoint, BestSegment> getPoint,
            IntPoint point, long maxDistance)
        {
            var index = -1;
            BestSegment best = null;
            if (polygons == null || getPoint == null)
                return (index, best);

            var bestDistance = long.MaxValue;
            for (var i = 0; i < polygons.Count; i++)
            {
                if (polygons[i] == null || polygons[i].Count == 0)
                    continue;

                var candidate = getPoint(polygons[i], point);
                if (candidate == null)
                    continue;

                var distance = DistanceXY(candidate.BestPoint, point);
                if (distance <= maxDistance)
                    return (i, candidate);

                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    index = i;
                    best = candidate;
                }
            }

            return (index, best);
        }

        private static int FindNearestFiber(List<PolygonFiber> polygons, IntPoint point)
        {
            var index = -1;
            if (polygons == null)
                return index;

            var bestDistance = long.MaxValue;
            for (var i = 0; i < polygons.Count; i++)
            {
                if (polygons[i]?.Polygon == null || polygons[i].Polygon.Count == 0)
                    continue;

                var distance = DistanceXY(polygons[i].Polygon[0].StartPoint, point);
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    index = i;
                }
            }

            return index;
        }

        private static long DistanceToPolygon(List<Segment> polygon, IntPoint point)
        {
            var result = long.MaxValue;
            foreach (var segment in polygon)
                result = Math.Min(result, segment.GetClosestPoint(point).length);
            return result;
        }

        /// <summary>The point at the fraction (0..1) of the polygon's length from its start.</summary>
        private static IntPoint PointAtFraction(List<Segment> polygon, double fraction)
        {
            var left = (long)Math.Round(polygon.Sum(s => s.GetLength()) * fraction);
            foreach (var segment in polygon)
            {
                var length = segment.GetLength();
                if (left < length)
                    return segment.GetPointFromStartByDist(left);
                left -= length;
            }

            return polygon[0].StartPoint;
        }

        private static void SetMiddle(ITreeNode node, List<Segment> middle)
        {
            var data = node.Data;
            data.Middle = middle;
            node.Data = data;
        }

        private static double SignedArea(List<Segment> polygon)
        {
            double area = 0;
            foreach (var segment in polygon)
                area += (double)segment.StartPoint.X * segment.EndPoint.Y - (double)segment.EndPoint.X * segment.StartPoint.Y;
            return area / 2;
        }

        private static long DistanceXY(IntPoint one, IntPoint two)
        {
            var dx = (double)(one.X - two.X);
            var dy = (double)(one.Y - two.Y);
            return (long)Math.Round(Math.Sqrt(dx * dx + dy * dy));
        }

        #endregion
    }
}
