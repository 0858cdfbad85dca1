/*
 * Merges the parts of one segment polygon that run alongside, in the opposite direction, segments
 * of a second polygon set. Each merged pair becomes a midline that carries a width correction, and
 * the leftover segments are regrouped into connected chains. The 3-argument overload picks the
 * distances from a single width value and drops short chains. Around this sit helpers to
 * deep-copy, measure, flip and flatten segment and IntPoint paths, plus a Clipper difference that
 * cuts an open contour by closed island paths.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics;

public static partial class PolygonHelper
{
	#region IntersectWithPolygons

	public static (List<List<Segment>> outCommon, List<List<Segment>> outNotIntersected)
		MergeOverlappingLines(List<Segment> polygonOne, List<List<Segment>> polygonsTwo, long maxProximityDistance, long minProximityDistance, long tryingEWUM)
	{
		// Keyed by Segment: for polygon one the key is the new midline, and for polygons two it is
		// the matched segment, which is removed later.
		var thatWasUsed = new Dictionary<Segment, Ownership>();

		var allSegmentsTwo = polygonsTwo.Flatten();
		// Both sides are processed from clones, so the caller's lists and segments are not changed
		// by the replacement at index i below.
		var newPolygonOne = DestructWithPolygon(polygonOne.Clone(), allSegmentsTwo, maxProximityDistance);
		var newPolygonsTwo = DestructWithPolygon(allSegmentsTwo.Clone(), polygonOne, maxProximityDistance);

		for (int i = 0; i < newPolygonOne.Count; i++)
		{
			for (int j = 0; j < newPolygonsTwo.Count; j++)
			{
				// A pair matches only when start-of-one is near end-of-two and end-of-one is near
				// start-of-two, both strictly under maxProximityDistance.
				var pl1Pl2 = (newPolygonOne[i].StartPoint - newPolygonsTwo[j].EndPoint).Length();
				if (pl1Pl2 < maxProximityDistance)
				{
					var pl2Pl1 = (newPolygonOne[i].EndPoint - newPolygonsTwo[j].StartPoint).Length();
					if (pl2Pl1 < maxProximityDistance)
					{
						// diff is the smaller endpoint gap. With the wrapper's minimum of 0, only
						// a pair with an endpoint gap of exactly 0 is skipped here.
						var diff = System.Math.Min(pl2Pl1, pl1Pl2);
						if (diff <= minProximityDistance)
							continue;
						// A dot product of 0 or more means the segments are perpendicular or point
						// the same way, so only opposite-directed pairs merge.
						if ((newPolygonOne[i].EndPoint - newPolygonOne[i].StartPoint).Dot(newPolygonsTwo[j].EndPoint - newPolygonsTwo[j].StartPoint) >= 0)
							continue;
						// The midline averages each paired endpoint and keeps polygon one's
						// direction. The 1.0 forces floating division, so diff 50 with tryingEWUM
						// 100 gives 1.5.
						var newSegment = new Segment((newPolygonOne[i].StartPoint + newPolygonsTwo[j].EndPoint) / 2, (newPolygonOne[i].EndPoint + newPolygonsTwo[j].StartPoint) / 2) { ExtrusionWidthCorrection = 1.0 * diff / tryingEWUM + 1 };
						newPolygonOne[i] = newSegment;

						var item1IsThere = thatWasUsed.ContainsKey(newPolygonOne[i]);
						if (!item1IsThere)
							thatWasUsed.Add(newPolygonOne[i], Ownership.PolygonOne);

						var item2IsThere = thatWasUsed.ContainsKey(newPolygonsTwo[j]);
						if (!item2IsThere)
							thatWasUsed.Add(newPolygonsTwo[j], Ownership.PolygonsTwo);
						// Each polygon-one segment merges with at most the first matching segment
						// of two. A segment of two can still be matched by several segments of
						// one.
						break;
					}
				}
			}
		}

		newPolygonsTwo.RemoveAll(x => thatWasUsed.ContainsKey(x));
		var outBadPoints = new List<List<Segment>>();
		var curList = new List<Segment>();
		// Walks the survivors in order and starts a new chain whenever a segment's start differs
		// from the previous segment's end.
		foreach (var polygon in newPolygonsTwo)
		{
			var lastItem = curList.LastOrDefault();
			if (lastItem != null && lastItem.EndPoint != polygon.StartPoint)
			{
				outBadPoints.Add(curList);
				curList = new List<Segment>();
			}
			curList.Add(polygon);
		}
		if(curList.Any())
			outBadPoints.Add(curList);

		var outGoodPoints = new List<List<Segment>>();
		var curGoodList = new List<Segment>();
		// The same chaining is applied to polygon one, whose merged midlines have moved endpoints
		// and can split chains.
		foreach (var polygon in newPolygonOne)
		{
			var lastItem = curGoodList.LastOrDefault();
			if (lastItem != null && lastItem.EndPoint != polygon.StartPoint)
			{
				outGoodPoints.Add(curGoodList);
				curGoodList = new List<Segment>();
			}
			curGoodList.Add(polygon);
		}
		// This check keeps an empty chain out of the result when polygon one is empty.
		if (!curGoodList.Any())
			return (outGoodPoints, outBadPoints);

		outGoodPoints.Add(curGoodList);
		return (outGoodPoints, outBadPoints);
	}

	public static (List<List<Segment>> outItHadLines, List<List<Segment>> itHasntItHad) MergeOverlappingLines(List<Segment> polygonOne, List<List<Segment>> polygonsTwo, long tryingEWUM)
	{
		// The proximity limit is 0.9 of tryingEWUM, truncated. For example, 100 gives 90, which is
		// also the length threshold below.
		var sqrtCircleRadius = (int)(0.9*tryingEWUM);
		var minProximityDistance = 0;
		var resultOne = MergeOverlappingLines(polygonOne, polygonsTwo, sqrtCircleRadius, minProximityDistance, tryingEWUM);
		var noManyLines = new List<List<Segment>>();
		foreach (var polygon in resultOne.outCommon)
		{
			// A chain whose total length is not strictly above the limit is discarded, so a chain
			// of exactly 90 is dropped when tryingEWUM is 100.
			if(polygon.Sum(l=>l.GetLength()) > sqrtCircleRadius)
				noManyLines.Add(polygon);
		}
		var notCommon = new List<List<Segment>>();
		foreach (var polygon in resultOne.outNotIntersected)
		{
			if(polygon.Sum(l=>l.GetLength()) > sqrtCircleRadius)
				notCommon.Add(polygon);
		}
		return (noManyLines, notCommon);
	}
	/// <summary>
	/// Deep copy: each segment is cloned, null stays null and an empty list gives a new empty list.
	/// </summary>
	public static List<Segment> Clone(this List<Segment> polygon)
	{
		if (polygon == null)
			return null;
		if (!polygon.Any())
			return new List<Segment>();
		var outPolygon = new List<Segment>();
		foreach (var segment in polygon)
			outPolygon.Add(segment.Clone() as Segment);
		return outPolygon;
	}

	public static List<List<Segment>> Clone(this List<List<Segment>> island)
	{
		if (island == null)
			return null;
		if (!island.Any())
			return new List<List<Segment>>();
		var outIsland = new List<List<Segment>>();
		foreach (var polygon in island)
			outIsland.Add(Clone(polygon));
		return outIsland;
	}

	public static List<MSClipperLib.IntPoint> Clone(this List<MSClipperLib.IntPoint> polygon)
	{
		if (polygon == null)
			return null;
		if (!polygon.Any())
			return new List<MSClipperLib.IntPoint>();
		// Each point goes through the IntPoint copy constructor, so the result shares no point
		// objects.
		return polygon.Select(coord => new MSClipperLib.IntPoint(coord)).ToList();
	}

	public static List<List<MSClipperLib.IntPoint>> Clone(this List<List<MSClipperLib.IntPoint>> island)
	{
		if (island == null)
			return null;
		if (!island.Any())
			return new List<List<MSClipperLib.IntPoint>>();
		return island.Select(Clone).ToList();
	}

	public static List<List<List<MSClipperLib.IntPoint>>> Clone(this List<List<List<MSClipperLib.IntPoint>>> islands)
	{
		if (islands == null)
			return null;
		if (!islands.Any())
			return new List<List<List<MSClipperLib.IntPoint>>>();
		return islands.Select(Clone).ToList();
	}

	public static long GetLength(this List<Segment> polygon)
	{
		if (polygon == null || !polygon.Any())
			return 0;
		return polygon.Sum(l => l.GetLength());
	}

	/// <summary>
	/// Sums the distances between consecutive points. isClosed adds the edge from the last point
	/// back to the first, so a single point yields 0.
	/// </summary>
	public static long GetLength(this List<MSClipperLib.IntPoint> polygon, bool isClosed)
	{
		if (polygon == null || !polygon.Any())
			return 0;
		var last = polygon.First();
		long outLength = 0;
		for (int i = 1; i < polygon.Count; i++)
		{
			outLength += IntPointHelper.DistanceTo(last, polygon[i]);
			last = polygon[i];
		}
		if (isClosed)
			outLength += IntPointHelper.DistanceTo(last, polygon.First());
		return outLength;
	}

	/// <summary>
	/// A polygon counts as closed only with at least two segments and the first start equal to the
	/// last end.
	/// </summary>
	public static bool IsClosed(this List<Segment> polygon)
	{
		if (polygon == null || polygon.Count < 2)
			return false;
		return polygon.First().StartPoint.Equals(polygon.Last().EndPoint);
	}

	public static List<T> Flatten<T>(IEnumerable<IEnumerable<T>> firstPortion, IEnumerable<IEnumerable<T>> secondPortion)
	{
		// A null first portion returns null before the second portion is read.
		if (firstPortion == null)
			return null;
		var outList = new List<T>();
		outList.AddRange(Flatten(firstPortion));
		outList.AddRange(Flatten(secondPortion));
		return outList;
	}
	public static List<T> Flatten<T>(this IEnumerable<IEnumerable<T>> firstPortion)
	{
		if (firstPortion == null)
			return null;
		var outList = new List<T>();
		foreach (var position in firstPortion)
		{
			outList.AddRange(position);
		}
		return outList;
	}
	/// <summary>
	/// Reverses the order and flips every segment, giving the same path walked backwards.
	/// </summary>
	public static List<Segment> GetFlipped(this List<Segment> segments)
	{
		var outList = new List<Segment>();
		for (int i = segments.Count - 1; i >= 0; i--)
		{
			outList.Add(segments[i].Flip());
		}
		return outList;
	}
	public static List<List<Segment>> GetFlipped(this List<List<Segment>> polygons)
	{
		var outList = new List<List<Segment>>();
		for (int i = polygons.Count - 1; i >= 0; i--)
		{
			outList.Add(GetFlipped(polygons[i]));
		}
		return outList;
	}

	/// <summary>
	/// The list order is reversed for every polygon, but only open polygons are flipped. Closed
	/// ones are added unchanged.
	/// </summary>
	public static List<List<Segment>> GetFlippedIfOpen(this List<List<Segment>> polygons)
	{
		var outList = new List<List<Segment>>();
		for (int i = polygons.Count - 1; i >= 0; i--)
		{
			if (!polygons[i].IsClosed())
				outList.Add(GetFlipped(polygons[i]));
			else
			{
				outList.Add(polygons[i]);
				continue;
			}
		}
		return outList;
	}

	/// <summary>
	/// Except uses set semantics, so duplicates in b are ignored. An empty b returns true and a
	/// null b returns false.
	/// </summary>
	public static bool ContainsAllItems<T>(this List<T> a, List<T> b)
	{
		if (b == null)
			return false;
		return !b.Except(a).Any();
	}

	#region ClipperLibLines

	#region operations

	public static List<List<MSClipperLib.IntPoint>> DifferenceForContour(this List<MSClipperLib.IntPoint> contour, List<List<List<MSClipperLib.IntPoint>>> areaIslands, bool needToClose = true)
	{
		if (contour == null || !contour.Any())
			return null;

		var closedContour = contour;
		// A copy of the first point is appended when the contour is not already closed. The
		// caller's list is never modified.
		if (needToClose && !contour.First().Equals(contour.Last()))
			closedContour = new List<MSClipperLib.IntPoint>(contour) {new(contour.First())};

		if (areaIslands == null || !areaIslands.Any())
			return new List<List<MSClipperLib.IntPoint>> {closedContour};

		var clip = new MSClipperLib.Clipper();
		// The subject is added as an open path and the islands as closed ones, so the result comes
		// back as open paths.
		clip.AddPath(closedContour, MSClipperLib.PolyType.ptSubject, false);
		foreach (var islands in areaIslands)
		{
			clip.AddPaths(islands, MSClipperLib.PolyType.ptClip, true);
		}

		var solution = new MSClipperLib.PolyTree();
		// Even-odd fill on the clip side means an area covered by two nested island paths counts
		// as outside. The contour therefore stays visible inside such holes.
		clip.Execute(MSClipperLib.ClipType.ctDifference, solution, MSClipperLib.PolyFillType.pftPositive, MSClipperLib.PolyFillType.pftEvenOdd);

		return MSClipperLib.Clipper.OpenPathsFromPolyTree(solution);
	}
	
	/// <summary>
	/// Converts the segments to points and applies the default closing before clipping.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public static List<List<MSClipperLib.IntPoint>> DifferenceForContour(this List<Segment> contour, List<List<List<MSClipperLib.IntPoint>>> areaIslands)
		=> DifferenceForContour(SegmentsToPoints(contour), areaIslands);

	#endregion
	#endregion

	#endregion
}
