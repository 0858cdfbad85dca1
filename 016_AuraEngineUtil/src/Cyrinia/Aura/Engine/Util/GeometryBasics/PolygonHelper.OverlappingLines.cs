/*
 * Static extension helpers for polygons held either as IntPoint lists or as chains of Segment:
 * containment tests against outlines and islands with holes, conversion between the two forms,
 * matrix transforms, convex hulls, splitting one polygon's edges against another, and merging
 * edges that run back alongside each other into single centre segments. MergeOverlappingLines ties
 * most of them together: it builds closed segments with PointsToSegments, splits the outline
 * against itself through DestructWithPolygon (which round-trips through SegmentsToPoints), pairs
 * and replaces close opposing edges, then regroups what is left into connected chains. No state is
 * shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Cyrinia.Aura.Engine.Util.GeometryBasics.BoostVoronoiLib.Outputs;
using Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;
using Cyrinia.Aura.Engine.Util.TreeBuilder;
using JetBrains.Annotations;
using MSClipperLib;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics
{
    public static partial class PolygonHelper
    {
        /// <summary>
        /// True only when the segment is inside the outer outline and inside none of the hole
        /// outlines in inners.
        /// </summary>
        public static bool IsInside([NotNull] this Segment segment,
            [NotNull] List<Segment> outer,
            [NotNull] List<List<Segment>> inners)
        {
            if (!segment.IsInside(outer)) return false;
            foreach (var inner in inners)
                if (segment.IsInside(inner))
                    return false;
            return true;
        }

        /// <summary>
        /// Tests vertices only, so an empty polygon counts as inside.
        /// </summary>
        public static bool IsInside([NotNull] this List<IntPoint> polygon,
            [NotNull] List<IntPoint> outsidePolygon)
        {
            foreach (var point in polygon)
                if (!point.IsInside(outsidePolygon))
                    return false;
            return true;
        }

        /// <summary>
        /// The first list of the island is its outer outline and the rest are holes; an empty
        /// island makes First throw. A polygon passes when every vertex is inside the outer outline
        /// and no vertex falls inside any hole.
        /// </summary>
        public static bool IsInside([NotNull] this List<IntPoint> polygon,
            [NotNull] List<List<IntPoint>> island)
        {
            var outer = island.First();
            foreach (var point in polygon)
                if (!point.IsInside(outer))
                    return false;
            var aInners = island.Skip(1);
            foreach (var point in polygon)
            foreach (var inner in aInners)
                if (point.IsInside(inner))
                    return false;
            return true;
        }

        /// <summary>
        /// Only each segment's StartPoint is tested; in a closed chain these are all the vertices.
        /// The outside polygon is first turned into points by SegmentsToPoints.
        /// </summary>
        public static bool IsInside([NotNull] this List<Segment> polygon,
            [NotNull] List<Segment> outsidePolygon)
        {
            var aOutsidePolygonP = outsidePolygon.SegmentsToPoints();
            foreach (var segment in polygon)
                if (!segment.StartPoint.IsInside(aOutsidePolygonP))
                    return false;
            return true;
        }

        /// <summary>
        /// Index 0 is the outer outline and indexes 1 and up are holes; a point inside a hole is
        /// outside the island.
        /// </summary>
        public static bool IsInside(this IntPoint point,
            [NotNull] List<List<IntPoint>> island)
        {
            var outer = island.First();
            if (!point.IsInside(outer)) return false;
            for (var i = 1; i < island.Count; ++i)
                if (point.IsInside(island[i]))
                    return false;

            return true;
        }

        /// <summary>
        /// True if the point lies in at least one island; an empty list gives false.
        /// </summary>
        public static bool IsInside(this IntPoint point,
            [NotNull] List<List<List<IntPoint>>> islands)
        {
            return islands.Any(island => point.IsInside(island));
        }

        [ExcludeFromCodeCoverage]
        public static List<IntPoint> GetConvexHull([NotNull] this List<IntPoint> outer)
        {
            return new List<IntPoint>(GrahamScan.GetConvexHull(outer));
        }

        [ExcludeFromCodeCoverage]
        public static List<IntPoint> GetConvexHull([NotNull] this List<Segment> outer)
        {
            return new List<IntPoint>(GrahamScan.GetConvexHull(outer.SegmentsToPoints()));
        }

        /// <summary>
        /// Gives Count - 1 open segments, each carrying ewCorrection, and for closed input with
        /// more than two points a closing segment from the last point back to the first. For
        /// example, 4 points closed give 4 segments, while 2 points closed give 1, because a
        /// closing edge would only retrace it. Empty input yields an empty list.
        /// </summary>
        public static List<Segment> PointsToSegments(
            [NotNull] this List<IntPoint> polygon, bool isClosed, double ewCorrection = 1)
        {
            var Result = new List<Segment>();
            for (var i = 0; i < polygon.Count - 1; i++)
            {
                var start = polygon[i];
                var end = polygon[i + 1];
                var aSegment = new Segment(start, end)
                    {ExtrusionWidthCorrection = ewCorrection};
                Result.Add(aSegment);
            }

            if (isClosed)
                if (polygon.Count > 2)
                {
                    // This closing segment is built without the ExtrusionWidthCorrection
                    // initializer.
                    var aSegment = new Segment(polygon.Last(), polygon.First());
                    Result.Add(aSegment);
                }

            return Result;
        }

        [CanBeNull]
        public static List<IntPoint> SegmentsToPoints([NotNull] this List<Segment> polygon)
        {
            // Empty or null input gives null, not an empty list.
            if (polygon == null || !polygon.Any())
                return null;
            var result = new List<IntPoint>();
            var lastPoint = new IntPoint();
            var isFirst = false;
            for (var i = 0; i < polygon.Count; i++)
            {
                // The first pass adds both ends of segment 0. Later segments add a point only when
                // it differs from the last one added, so shared joints are not duplicated.
                if (!isFirst)
                {
                    result.Add(polygon[0].StartPoint);
                    result.Add(polygon[0].EndPoint);
                    isFirst = true;
                    lastPoint = polygon[0].EndPoint;
                    continue;
                }

                if (!lastPoint.Equals(polygon[i].StartPoint))
                {
                    result.Add(polygon[i].StartPoint);
                    lastPoint = polygon[i].StartPoint;
                }

                if (!lastPoint.Equals(polygon[i].EndPoint))
                {
                    result.Add(polygon[i].EndPoint);
                    lastPoint = polygon[i].EndPoint;
                }
            }

            // Drops the repeated start point of a closed chain: A→B, B→C, C→A first gives A,B,C,A
            // and then A,B,C.
            if (lastPoint.Equals(result[0]))
                result.RemoveAt(result.Count - 1);


            return result;
        }

        [ExcludeFromCodeCoverage]
        public static void ApplyMatrix([NotNull] this List<List<IntPoint>> polygons, [NotNull] PointMatrix matrix)
        {
            // Points are overwritten in place, unlike the Segment overload below, which returns a
            // new list.
            foreach (var polygon in polygons)
                for (var i = 0; i < polygon.Count; i++)
                    polygon[i] = matrix.Apply(polygon[i]);
        }

        [ExcludeFromCodeCoverage]
        public static List<Segment> ApplyMatrix([NotNull] this List<Segment> polygons, [NotNull] PointMatrix matrix)
        {
            var result = new List<Segment>();
            foreach (var polygon in polygons)
                result.Add(matrix.Apply(polygon));
            return result;
        }

        [CanBeNull]
        public static List<IntPoint> DestructWithPolygon(this List<IntPoint> sourcePolygon,
            List<IntPoint> destructingPolygon, long maxProximityDistance)
        {
            if (sourcePolygon == null || !sourcePolygon.Any())
                return null;

            // With nothing to split against, the same source instance is returned, not a clone.
            if (!destructingPolygon.Any())
                return sourcePolygon;

            var aSourcePolygonS = sourcePolygon.Clone().PointsToSegments(true);

            // Walks backwards so that replacing segment i with its split pieces only shifts
            // indexes that were already handled. An empty result from Split means the segment
            // stays whole.
            for (var i = aSourcePolygonS.Count - 1; i >= 0; i--)
            {
                var splittedSegments = aSourcePolygonS[i].Split(destructingPolygon, maxProximityDistance);
                if (!splittedSegments.Any()) continue;
                aSourcePolygonS.RemoveAt(i);
                aSourcePolygonS.InsertRange(i, splittedSegments);
            }

            return aSourcePolygonS.SegmentsToPoints();
        }

        [CanBeNull]
        public static List<Segment> DestructWithPolygon(this List<Segment> sourcePolygon,
            List<Segment> destructingPolygon, long maxProximityDistance)
        {
            if (sourcePolygon == null || !sourcePolygon.Any())
                return null;

            // As in the point version, an empty cutter returns the caller's own list.
            if (!destructingPolygon.Any())
                return sourcePolygon;

            var aSourcePolygonS = sourcePolygon.Clone();

            for (var i = aSourcePolygonS.Count - 1; i >= 0; i--)
            {
                var splittedSegments = aSourcePolygonS[i].Split(destructingPolygon, maxProximityDistance);
                if (!splittedSegments.Any()) continue;
                aSourcePolygonS.RemoveAt(i);
                aSourcePolygonS.InsertRange(i, splittedSegments);
            }

            return aSourcePolygonS;
        }

        [NotNull]
        public static List<List<Segment>> MergeOverlappingLines([NotNull] this List<IntPoint> polygon,
            long maxProximityDistance, long minProximityDistance, long tryingEWUM)
        {
            // Maps each merged segment to First (kept) and each absorbed partner to Second
            // (removed later).
            var aForDelete = new Dictionary<Segment, Ownership>();
            var aSources = polygon.PointsToSegments(true);
            // Outlines shorter than four times maxProximityDistance are returned unchanged as one
            // closed chain. For example, with a maximum of 360 that means a perimeter under 1440.
            if (aSources.Sum(di => di.LengthUM) < maxProximityDistance * 4)
                return new List<List<Segment>> {aSources.Clone()};

            // The outline is split against itself, so edges are cut into pieces before pairing.
            var aDestructedPolygonS =
                DestructWithPolygon(polygon.Clone(), polygon, maxProximityDistance).PointsToSegments(true);

            for (var key1 = 0; key1 < aDestructedPolygonS.Count; key1++)
            for (var key2 = key1 + 1; key2 < aDestructedPolygonS.Count; key2++)
            {
                // Two pieces pair up when key1's start is near key2's end and key1's end is near
                // key2's start, meaning they run in opposite directions side by side. Both gaps
                // must be under maxProximityDistance.
                var aDistance = (aDestructedPolygonS[key1].StartPoint -
                                 aDestructedPolygonS[key2].EndPoint).Length();
                var aDistance2 = (aDestructedPolygonS[key1].EndPoint -
                                  aDestructedPolygonS[key2].StartPoint).Length();
                if (aDistance >= maxProximityDistance || aDistance2 >= maxProximityDistance) continue;
                var minDistance = Math.Min(aDistance, aDistance2);
                // Pairs whose nearer gap is at most minProximityDistance are skipped, such as
                // pieces that touch.
                if (minDistance <= minProximityDistance) continue;
                var startSegment = aDestructedPolygonS[key1].StartPoint;
                var aDirection = aDestructedPolygonS[key1].EndPoint - startSegment;
                var aToMiddle = (startSegment + aDestructedPolygonS[key2].EndPoint) / 2 - startSegment;
                // Requires the midpoint between key1's start and key2's end to lie on the
                // GetPerpendicularLeft side of key1's direction.
                if (IntPointHelper.Dot(IntPointHelper.GetPerpendicularLeft(aDirection), aToMiddle) <= 0)
                    continue;
                var aOverlapping = (aDestructedPolygonS[key1].StartPoint + aDestructedPolygonS[key2].EndPoint) / 2;
                var aOverlapping2 = (aDestructedPolygonS[key1].EndPoint + aDestructedPolygonS[key2].StartPoint) / 2;
                // The new segment joins the midpoints of the two gaps. Its correction grows with
                // the gap: a minDistance of 200 with a tryingEWUM of 400 gives 200/400 + 1 = 1.5.
                var aSegment = new Segment(aOverlapping, aOverlapping2)
                    {ExtrusionWidthCorrection = Convert.ToDouble(minDistance) / Convert.ToDouble(tryingEWUM) + 1};

                // The centre segment takes key1's slot.
                aDestructedPolygonS[key1] = aSegment;
                if (!aForDelete.ContainsKey(aDestructedPolygonS[key1]))
                    aForDelete.Add(aDestructedPolygonS[key1], Ownership.First);
                if (!aForDelete.ContainsKey(aDestructedPolygonS[key2]))
                    aForDelete.Add(aDestructedPolygonS[key2], Ownership.Second);
                // Each key1 merges with at most the first partner that qualifies.
                break;
            }

            // Removing the absorbed partners leaves gaps, so the loop below breaks the outline
            // into several chains.
            aDestructedPolygonS.RemoveAll(segment => aForDelete.TryGetValue(segment, out var owner) && owner == Ownership.Second);
            var aResult = new List<List<Segment>>();

            var aCurrentPolygon = new List<Segment>();
            foreach (var segment in aDestructedPolygonS)
            {
                // A new chain starts whenever a segment does not begin where the previous one
                // ended.
                var aLast = aCurrentPolygon.LastOrDefault();
                if (aLast != null)
                    if (aLast.EndPoint != segment.StartPoint)
                    {
                        aResult.Add(aCurrentPolygon);
                        aCurrentPolygon = new List<Segment>();
                    }

                aCurrentPolygon.Add(segment);
            }

            if (aCurrentPolygon.Any())
                aResult.Add(aCurrentPolygon);

            return aResult;
        }


        [ExcludeFromCodeCoverage]
        public static List<List<Segment>> MergeOverlappingLines(this List<Segment> polygon, long maxProximityDistance,
            long minProximityDistance,
            long tryingEWUM)
        {
            // The segments are converted to points and passed to the IntPoint overload, which
            // rebuilds them as a closed outline.
            return MergeOverlappingLines(polygon.SegmentsToPoints(), maxProximityDistance, minProximityDistance,
                tryingEWUM);
        }


        [ExcludeFromCodeCoverage]
        [NotNull]
        public static List<List<Segment>> MergeOverlappingLines([NotNull] this List<Segment> polygon,
            long tryingEWUM)
        {
            // Both limits are fractions of the extrusion width, truncated to int. For example, a
            // tryingEWUM of 400 gives a maximum of 360 and a minimum of 20.
            var aMaxProximityDistance = (int) (tryingEWUM * 0.9);
            var aMinProximityDistance = (int) (tryingEWUM * 0.05);
            var result = MergeOverlappingLines(polygon, aMaxProximityDistance, aMinProximityDistance, tryingEWUM);
            var aResult = new List<List<Segment>>();
            // Chains whose total length is not above the maximum proximity distance are discarded.
            foreach (var item in result)
                if (item.Sum(i => i.LengthUM) > aMaxProximityDistance)
                    aResult.Add(item);
            return aResult;
        }
    }
}
