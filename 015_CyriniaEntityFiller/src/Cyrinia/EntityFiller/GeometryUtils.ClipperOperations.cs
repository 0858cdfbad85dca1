/*
 * Wraps Clipper integer paths for boolean clipping, per-path offsetting, area and bounding-box
 * math, coarse pruning of vertices outside a box, nearest-point projection onto polygon edges, and
 * point-in-area tests. ClipperEx runs ClipPolytree, which runs ClipPoly and then rebuilds the flat
 * result as a PolyTree before it becomes ExPolygons. AvoidObjectRemoveSmallParts chains the
 * bounding box, a box clip of the avoid region, a difference, and a largest-piece pick. No state
 * is shared, because each call builds its own Clipper or ClipperOffset.
 */
using Cyrinia.LayersStruct;

using MSClipperLib;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Cyrinia.EntityFiller
{
	public static partial class SupportHelper
	{
		public static partial class GeometryUtils
		{
            public static void AddPathsToClipper(Clipper clipper, IEnumerable<List<IntPoint>> paths, PolyType polyType)
            {
				foreach (List<IntPoint> path in paths)
				{
					clipper.AddPath(path, polyType, true);
				}
			}

			public static double AbsArea(List<IntPoint> poly)
			{
				double num = 0.0;
				int count = poly.Count;
				for (int i = 0; i < count; i++)
				{
					int index = (i + 1) % count;
					// Shoelace sum: the subtraction is done in long so large coordinates cannot
					// overflow int. For the square (0,0),(10,0),(10,10),(0,10) only i=2
					// contributes, giving 10*20=200, so the area is 100. An empty list gives 0.
					num += (double)((long)poly[i].X - (long)poly[index].X) * ((double)poly[i].Y + (double)poly[index].Y);
				}
				return Math.Abs(num) / 2.0;
			}

			public static Aura.Engine.Util.GeometryBasics.ExPolygons ClipperEx<TSubject, TClip>(MSClipperLib.ClipType clipType, IEnumerable<List<IntPoint>> subject, IEnumerable<List<IntPoint>> clip, ApplySafetyOffset doSafetyOffset, PolyFillType fillType = PolyFillType.pftNonZero)
			{
				// Builds the result from ClipPolytree only; the tree's nesting is what pairs
				// contours with their holes in the ExPolygons.
				return PolyTreeToExPolygons(ClipPolytree(clipType, subject, clip, fillType));
			}

			public static List<List<IntPoint>> SafetyOffset(IEnumerable<List<IntPoint>> paths)
			{
				// Grows each path by 10 coordinate units, with miter limit 2 under
				// DefaultJoinType.
				return RawOffset(paths, 10f, DefaultJoinType, 2.0, EndType.etClosedPolygon);
			}

			public static List<List<IntPoint>> RawOffset(IEnumerable<List<IntPoint>> paths, float offset, JoinType joinType, double miterLimit, EndType endType = EndType.etClosedPolygon)
			{
				List<List<IntPoint>> list = new List<List<IntPoint>>();
				ClipperOffset val = new ClipperOffset(2.0, 0.25);
				if (joinType == JoinType.jtRound)
				{
					// For round joins the miterLimit argument is reused as the arc tolerance.
					val.ArcTolerance = miterLimit;
				}
				else
				{
					val.MiterLimit = miterLimit;
				}
				foreach (List<IntPoint> path in paths)
				{
					// Each path is offset on its own and the outputs are only concatenated, never
					// unioned, so neighbouring results may overlap.
					val.Clear();
					val.AddPath(path, joinType, endType);
					// EndType.etClosedPolygon is 0, so for closed input this flag is just the
					// path's orientation; open ends always use the positive offset.
					bool flag = endType != 0 || Clipper.Orientation(path);
					List<List<IntPoint>> list2 = new List<List<IntPoint>>();
					// A closed path whose Orientation is false is offset by the negated distance,
					// and its outputs are reversed so they keep that path's winding.
					val.Execute(ref list2, (double)((!flag) ? (0f - offset) : offset));
					if (!flag)
					{
						foreach (List<IntPoint> item in list2)
						{
							item.Reverse();
						}
					}
					list.AddRange(list2);
				}
				return list;
			}

			public static BoundingBox2D CalculateExPolygonBBox(Aura.Engine.Util.GeometryBasics.ExPolygon expoly)
			{
				// Only the contour is scanned, since holes lie inside it; an empty or missing
				// contour yields null rather than an empty box.
				if (expoly?.contour == null || expoly.contour.Count == 0)
				{
					return null;
				}
				long num = long.MaxValue;
				long num2 = long.MaxValue;
				long num3 = long.MinValue;
				long num4 = long.MinValue;
                foreach (IntPoint item in expoly.contour)
                {		
					num = Math.Min(num, item.X);
					num2 = Math.Min(num2, item.Y);
					num3 = Math.Max(num3, item.X);
					num4 = Math.Max(num4, item.Y);
				}
				return new BoundingBox2D(Point2D.FromMicrons(num, num2), Point2D.FromMicrons(num3, num4));
			}

			/// <summary>
			/// Subtracts the avoid region from subject and keeps a single piece, the one whose
			/// contour has the largest area, so the smaller fragments are dropped.
			/// </summary>
			public static Aura.Engine.Util.GeometryBasics.ExPolygons AvoidObjectRemoveSmallParts(Aura.Engine.Util.GeometryBasics.ExPolygon subject, Aura.Engine.Util.GeometryBasics.ExPolygons avoidRegion)
			{
				if (subject == null || subject.IsEmpty())
				{
					return new Aura.Engine.Util.GeometryBasics.ExPolygons();
				}
				if (avoidRegion == null || avoidRegion.Count == 0)
				{
					return new Aura.Engine.Util.GeometryBasics.ExPolygons { subject };
				}
				try
				{
					BoundingBox2D subjectBBox = CalculateExPolygonBBox(subject);
					// Trims the avoid region to the subject's box first, so the difference only
					// sees nearby geometry.
					Aura.Engine.Util.GeometryBasics.ExPolygons avoidRegionCliped = ClipWithBBox(avoidRegion, subjectBBox);
					Aura.Engine.Util.GeometryBasics.ExPolygons final = DiffEx(new Aura.Engine.Util.GeometryBasics.ExPolygons { subject }, avoidRegionCliped, ApplySafetyOffset.Yes);
					if (final.Count == 0)
					{
						return new Aura.Engine.Util.GeometryBasics.ExPolygons();
					}
					int? largestIndex = FirstAreaFitIdxMax(final);
					return largestIndex.HasValue ? new Aura.Engine.Util.GeometryBasics.ExPolygons { final[largestIndex.Value] } : new Aura.Engine.Util.GeometryBasics.ExPolygons();
				}
				catch (Exception)
				{
					return new Aura.Engine.Util.GeometryBasics.ExPolygons();
				}
				// Uses strict greater-than, so on a tie the first piece wins; if every piece has
				// zero area it returns null and the caller returns an empty set.
				static int? FirstAreaFitIdxMax(Aura.Engine.Util.GeometryBasics.ExPolygons fin)
				{
					int val = -1;
					double num = 0.0;
					for (int i = 0; i < fin.Count; i++)
					{
						double num2 = Math.Abs((double)CalculatePolygonArea(fin[i].contour));
						if (num2 > num)
						{
							num = num2;
							val = i;
						}
					}
					return (val >= 0) ? new int?(val) : null;
				}
			}

			/// <summary>
			/// Returns the nearest point on any edge, including the closing edge from the last
			/// vertex back to the first, or the input point when no path has at least 2 vertices.
			/// </summary>
			public static Point2D ProjectionOnto(List<List<IntPoint>> polygons, Point2D point)
			{
				if (polygons == null || polygons.Count == 0)
				{
					return point;
				}
				Point2D point2D = point;
				double num = double.MaxValue;
				foreach (List<IntPoint> polygon in polygons)
                {
					if (polygon != null && polygon.Count >= 2)
					{
						for (int i = 0; i < polygon.Count; i++)
						{
							IntPoint p = polygon[i];
							IntPoint p2 = polygon[(i + 1) % polygon.Count];
							Point2D b = ProjectPointOntoSegmentPoint2D(point, p, p2);
							double num2 = (double)b.X - (double)point.X;
							double num3 = (double)b.Y - (double)point.Y;
							// Squared distance is enough for ranking and avoids a square root; on
							// equal distances the earlier edge is kept.
							double num4 = num2 * num2 + num3 * num3;
							if (num4 < num)
							{
								num = num4;
								point2D = b;
							}
						}
					}
				}
				return point2D;
			}

			public static bool IsInsideAvoidance(Point2D point, List<List<IntPoint>> avoidanceAreas)
			{
				if (avoidanceAreas == null || avoidanceAreas.Count == 0)
				{
					return false;
				}
				foreach (List<IntPoint> avoidanceArea in avoidanceAreas)
                {
					// Clipper's PointInPolygon returns -1 for a point on the boundary, so boundary
					// points count as inside; paths under 3 vertices are ignored.
					if (avoidanceArea.Count >= 3 && Clipper.PointInPolygon(new IntPoint(point.X, point.Y, 0L), avoidanceArea) != 0)
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Contour and holes are both candidates, so the result is the closest point on any
			/// boundary ring; empty input returns point unchanged.
			/// </summary>
			public static Point2D ProjectionOnto(Aura.Engine.Util.GeometryBasics.ExPolygons polygons, Point2D point)
			{
				Point2D result = point;
				double num = double.MaxValue;
				foreach (Aura.Engine.Util.GeometryBasics.ExPolygon polygon in polygons)
                {
					Point2D point2D = ProjectionOntoPath(polygon.contour, point);
					double num2 = DistanceSquared(point, point2D);
					if (num2 < num)
					{
						num = num2;
						result = point2D;
					}
					if (polygon.holes == null)
					{
						continue;
					}
					foreach (List<IntPoint> hole in polygon.holes)
                    {
						point2D = ProjectionOntoPath(hole, point);
						num2 = DistanceSquared(point, point2D);
						if (num2 < num)
						{
							num = num2;
							result = point2D;
						}
					}
				}
				return result;
			}

			public static List<List<IntPoint>> ClipClipperPolygonsWithSubjectBBox(Aura.Engine.Util.GeometryBasics.ExPolygons src, BoundingBox2D bbox)
			{
				List<List<IntPoint>> list = new List<List<IntPoint>>();
				list.Capacity = src.Count;
				foreach (Aura.Engine.Util.GeometryBasics.ExPolygon item in src)
                {
					List<List<IntPoint>> collection = ClipClipperPolygonsWithSubjectBBox2(item, bbox);
					list.AddRange(collection);
				}
				// The output is flat: contours and holes from all ExPolygons lose their pairing,
				// and degenerate rings are dropped.
				list.RemoveAll((List<IntPoint> candidate) => candidate.Count < 3);
				return list;
			}

			public static TResult ClipPoly<TResult>(ClipType clipType, IEnumerable<List<IntPoint>> subject, IEnumerable<List<IntPoint>> clip, PolyFillType fillType)
			{
				Clipper val = new Clipper(0);
				AddPathsToClipper(val, subject, PolyType.ptSubject);
				AddPathsToClipper(val, clip, PolyType.ptClip);
				List<List<IntPoint>> list = new List<List<IntPoint>>();
				val.Execute(clipType, list, fillType, fillType);
				// List does not implement IConvertible, so ChangeType succeeds only when TResult
				// is exactly List<List<IntPoint>>; other types throw InvalidCastException.
				return (TResult)Convert.ChangeType(list, typeof(TResult));
			}

			/// <summary>
			/// Outcode bits are 1 left, 2 right, 4 below Min.Y and 8 above Max.Y, so inside is 0. A
			/// point left of and above the box gives 1|8=9.
			/// </summary>
			public static int GetSides(IntPoint p, BoundingBox2D bbox)
			{
				return ((p.X < bbox.Min.X) ? 1 : 0) | ((p.X > bbox.Max.X) ? 2 : 0) | ((p.Y < bbox.Min.Y) ? 4 : 0) | ((p.Y > bbox.Max.Y) ? 8 : 0);
			}

			/// <summary>
			/// Coarse box trimming: vertices are only removed, never added, so kept edges may still
			/// cross or lie beyond the box.
			/// </summary>
			public static void ClipClipperPolygonWithSubjectBBoxTempl(List<IntPoint> src, BoundingBox2D bbox, List<IntPoint> outPolygons)
			{
				outPolygons.Clear();
				int count = src.Count;
				if (count < 3)
				{
					return;
				}
				int sides = GetSides(src[^1], bbox);
				int sides2 = GetSides(src[0], bbox);
				int num = count - 1;
				for (int i = 0; i < num; i++)
				{
					int sides3 = GetSides(src[i + 1], bbox);
					// A vertex is dropped when it and both neighbours are past the same box edge.
					// With X range 0..10, (-5,2),(-8,5),(-5,8) all have bit 1, so (-8,5) is
					// dropped.
					if (sides2 == 0 || (sides & sides2 & sides3) == 0)
					{
						outPolygons.Add(src[i]);
						// sides is advanced only for kept vertices, so the previous neighbour is
						// the last kept one, not the last scanned.
						sides = sides2;
					}
					sides2 = sides3;
				}
				// The last vertex is tested after the loop, using the first kept vertex as its
				// next neighbour; if nothing was kept, the output stays empty.
				if (outPolygons.Count > 0)
				{
					int sides4 = GetSides(outPolygons[0], bbox);
					if (sides2 == 0 || (sides & sides2 & sides4) == 0)
					{
						outPolygons.Add(src[count - 1]);
					}
				}
			}

			public static PolyTree ClipPolytree(ClipType clipType, IEnumerable<List<IntPoint>> subject, IEnumerable<List<IntPoint>> clip, PolyFillType fillType)
			{
				List<List<IntPoint>> list = ClipPoly<List<List<IntPoint>>>(clipType, subject, clip, fillType);
				if (list.Count > 0)
				{
					// Re-running the clip output through a union produces the PolyTree that nests
					// holes under contours.
					return ClipperUnionPolyTree(list, fillType);
				}
				return new PolyTree();
			}

			public static Aura.Engine.Util.GeometryBasics.Polygons ClipClipperPolygonsWithSubjectBBox2(Aura.Engine.Util.GeometryBasics.ExPolygon src, BoundingBox2D bbox)
			{
				Aura.Engine.Util.GeometryBasics.Polygons polygons = new Aura.Engine.Util.GeometryBasics.Polygons();
				// The contour is added first, then each hole, each trimmed independently against
				// the same box.
				polygons.Add(ClipClipperPolygonWithSubjectBBox(src.contour, bbox));
				foreach (List<IntPoint> hole in src.holes)
				{
					polygons.Add(ClipClipperPolygonWithSubjectBBox(hole, bbox));
				}
				polygons.RemoveAll((List<IntPoint> candidate) => candidate.Count < 3);
				return polygons;
			}
		}
	}
}
