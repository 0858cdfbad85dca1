/*
 * Offsets integer polygons and holed polygons (ExPolygon) outward or inward with the Clipper
 * library, and returns raw path lists, unioned lists or PolyTree hierarchies. OffsetPaths picks
 * ExpandPaths or ShrinkPaths by the sign of the offset. Both of those run RawOffset, which offsets
 * each path on its own, and then union the pieces into a PolyTree. The ExPolygon route runs
 * OffsetExpolygonInner for each shape, which moves the contour by delta and the holes by the
 * opposite amount. Its output can be merged, or sorted back into a contour and holes by
 * IslandToExPolygon.
 */
using System;
using Cyrinia.Aura.Engine.Util;
using System.Collections.Generic;
using Cyrinia.Aura.Engine.Util.GeometryBasics;

using MSClipperLib;



namespace Cyrinia.EntityFiller;

public static partial class SupportHelper {
    public static partial class GeometryUtils
    {
        /// <summary>
        /// Turns one outer PolyTree node into an ExPolygon: the node's polygon becomes the contour
        /// and each direct child becomes a hole. Each grandchild (an island inside a hole) is
        /// passed to PolyTreeToExPolygonsRecursive before this node's ExPolygon is added, so nested
        /// islands land in expolygons ahead of the shape that encloses them.
        /// </summary>
        public static void PolyTreeToExPolygonsRecursive2(PolyNode polynode, ExPolygons expolygons)
        {
            int i = 0;
            ExPolygon item = new ExPolygon
            {
                contour = new List<IntPoint>(polynode.m_polygon),
                holes = new Polygons()
            };
            while (i < polynode.ChildCount)
            {
                List<IntPoint> list = new List<IntPoint>(polynode.Childs[i].m_polygon);
                int j = 0;
                while (j < polynode.Childs[i].ChildCount)
                {
                    PolyTreeToExPolygonsRecursive(polynode.Childs[i].Childs[j], expolygons);
                    j++;
                }
                item.holes.Add(list);
                i++;
            }
            expolygons.Add(item);
        }
        

        
         
        /// <summary>
        /// Zero is rejected because there would be no offset to make. A negative offset is passed
        /// to ShrinkPaths as its magnitude, and ShrinkPaths negates it again, so -2 reaches
        /// RawOffset as -2.
        /// </summary>
        public static PolyTree OffsetPaths<TPathsProvider>(TPathsProvider paths, float offset, JoinType joinType,
            double miterLimit) where TPathsProvider : IEnumerable<List<IntPoint>>
        {
            if (offset == 0f)
            {
                throw new ArgumentException("Offset == 0", nameof(offset));
            }

            if (offset > 0f)
            {
                return ExpandPaths(paths, offset, joinType, miterLimit);
            }

            return ShrinkPaths(paths, 0f - offset, joinType, miterLimit);
        }

        /// <summary>
        /// Grows the paths and unions the pieces, which may overlap, into a single PolyTree. An
        /// empty tree comes back when the offset gives no paths or when their bounding box has zero
        /// width or height.
        /// </summary>
        public static PolyTree ExpandPaths<TPathsProvider>(TPathsProvider paths, float offset, JoinType joinType,
            double miterLimit) where TPathsProvider : IEnumerable<List<IntPoint>>
        {
            List<List<IntPoint>> list = RawOffset(paths, offset, joinType, miterLimit);
            PolyTree pt = new PolyTree();
            if (list == null || list.Count == 0)
            {
                return pt;
            }

            Clipper clipper = new Clipper();
            IntRect bounds = Clipper.GetBounds(list);
            if (bounds.left >= bounds.right || bounds.top >= bounds.bottom)
            {
                return pt;
            }

            clipper.AddPaths(list, PolyType.ptSubject, true);
            clipper.Execute(ClipType.ctUnion, pt);
            return pt;
        }

        /// <summary>
        /// Expects a positive shrink amount and negates it before offsetting. The union runs only
        /// when some paths survive, so paths that collapse completely give an empty tree.
        /// </summary>
        public static PolyTree ShrinkPaths<TPathsProvider>(TPathsProvider paths, float offset, JoinType joinType,
            double miterLimit) where TPathsProvider : IEnumerable<List<IntPoint>>
        {
            PolyTree polyTree = new PolyTree();
            List<List<IntPoint>> list = RawOffset(paths, 0f - offset, joinType, miterLimit);
            if (list.Count > 0)
            {
                Clipper clipper = new Clipper();
                clipper.AddPaths(list, PolyType.ptSubject, true);
                clipper.Execute(ClipType.ctUnion, polyTree);
            }

            return polyTree;
        }

        /// <summary>
        /// Offsets each path separately, so overlapping results are not merged here and callers
        /// union them. The miterLimit argument is used as the arc tolerance for round joins and as
        /// the miter limit for other join types.
        /// </summary>
        public static List<List<IntPoint>> RawOffset<TPathsProvider>(TPathsProvider paths, float offset,
            JoinType joinType, double miterLimit, EndType endType = EndType.etClosedPolygon)
            where TPathsProvider : IEnumerable<List<IntPoint>>
        {
            ClipperOffset clipperOffset = new ClipperOffset();
            List<List<IntPoint>> list = new List<List<IntPoint>>();
            if (joinType == JoinType.jtRound)
            {
                clipperOffset.ArcTolerance = miterLimit;
            }
            else
            {
                clipperOffset.MiterLimit = miterLimit;
            }

            foreach (List<IntPoint> path in paths)
            {
                // Clearing keeps one ClipperOffset reusable, so each Execute sees only the current
                // path.
                clipperOffset.Clear();
                clipperOffset.AddPath(path, joinType, endType);
                // A closed path judged false by Orientation (clockwise, or zero area) is offset by
                // the negated amount and its results are reversed, so the offset direction follows
                // the path's winding. Open paths are always treated as oriented.
                bool orientation = endType == EndType.etClosedPolygon ? Orientation(path) : true;
                List<List<IntPoint>> list2 = new List<List<IntPoint>>();
                clipperOffset.Execute(ref list2, orientation ? offset : (0f - offset));
                if (!orientation)
                {
                    foreach (List<IntPoint> item in list2)
                    {
                        item.Reverse();
                    }
                }

                Append(list, list2);
            }

            return list;
        }

        /// <summary>
        /// Sums (x2 - x1) * (y2 + y1) over every edge, including the closing edge. For the square
        /// (0,0),(1,0),(1,1),(0,1) only the edge from (1,1) to (0,1) adds anything, -1 * 2 = -2, so
        /// the result is true. Empty or zero-area paths give false.
        /// </summary>
        public static bool Orientation(List<IntPoint> path)
        {
            double num = 0.0;
            for (int i = 0; i < path.Count; i++)
            {
                IntPoint intPoint = path[i];
                IntPoint intPoint2 = path[(i + 1) % path.Count];
                num += (double)((intPoint2.X - intPoint.X) * (intPoint2.Y + intPoint.Y));
            }

            return num < 0.0;
        }

        /// <summary>
        /// Adds the source lists by reference, so later changes to an inner list show up in both
        /// collections.
        /// </summary>
        public static void Append(List<List<IntPoint>> destination, List<List<IntPoint>> source)
        {
            foreach (List<IntPoint> item in source)
            {
                destination.Add(item);
            }
        }

        /// <summary>
        /// Unions only when growing and when more than one ExPolygon gave output, because only then
        /// can separate results overlap. Shrinking or a single result returns the raw paths.
        /// </summary>
        public static List<List<IntPoint>>
            ExPolygonsOffset<T>(IEnumerable<T> expolygons, float delta, JoinType joinType, double miterLimit)
            where T : ExPolygon
        {
            var (list, num) = ExPolygonsOffsetRaw(expolygons, delta, joinType, miterLimit);
            if (num > 1 && delta > 0f)
            {
                return ClipperUnion(list, PolyFillType.pftNonZero);
            }

            return list;
        }

        public static List<List<IntPoint>> ClipperUnion2(List<List<IntPoint>> subject,
            PolyFillType fillType = PolyFillType.pftNonZero)
        {
            Clipper clipper = new Clipper();
            clipper.AddPaths(subject, PolyType.ptSubject, true);
            List<List<IntPoint>> solution = new List<List<IntPoint>>();
            clipper.Execute(ClipType.ctUnion, solution, fillType);
            return solution;
        }

        /// <summary>
        /// The capacity is only a lower bound, since each ExPolygon can add several paths. The
        /// count returned is the number of ExPolygons that produced any output, not the number of
        /// paths.
        /// </summary>
        public static (List<List<IntPoint>>, int) ExPolygonsOffsetRaw<T>(IEnumerable<T> expolygons, float delta,
            JoinType joinType, double miterLimit) where T : ExPolygon
        {
            List<List<IntPoint>> list = new List<List<IntPoint>>();
            if (expolygons is ICollection<T> collection)
            {
                list.Capacity = collection.Count;
            }

            int num = 0;
            foreach (T expolygon in expolygons)
            {
                num += OffsetExpolygonInner(expolygon, delta, joinType, miterLimit, list);
            }

            return (list, num);
        }

        /// <summary>
        /// Offsets one ExPolygon and sorts the resulting outlines back into a contour and holes by
        /// their signed area.
        /// </summary>
        public static ExPolygon SingleOffset(ExPolygon expolygon, float delta, JoinType joinType, double miterLimit)
        {
            return IslandToExPolygon(ExpolygonOffset(expolygon, delta, joinType, miterLimit));
        }

        public static List<List<IntPoint>> ExpolygonOffset(ExPolygon expolygon, float delta, JoinType joinType,
            double miterLimit)
        {
            List<List<IntPoint>> list = new List<List<IntPoint>>();
            OffsetExpolygonInner(expolygon, delta, joinType, miterLimit, list);
            return list;
        }

        /// <summary>
        /// Returns 1 if this shape added paths to outPaths and 0 if it vanished. A contour that
        /// collapses under a negative delta ends the call right away.
        /// </summary>
        public static int OffsetExpolygonInner(ExPolygon expoly, float delta, JoinType joinType, double miterLimit,
            List<List<IntPoint>> outPaths)
        {
            List<List<IntPoint>> list = new List<List<IntPoint>>();
            ClipperOffset clipperOffset = new ClipperOffset();
            if (joinType == JoinType.jtRound)
            {
                clipperOffset.ArcTolerance = miterLimit;
            }
            else
            {
                clipperOffset.MiterLimit = miterLimit;
            }

            clipperOffset.AddPath(expoly.contour, joinType, EndType.etClosedPolygon);
            clipperOffset.Execute(ref list, delta);
            if (list.Count == 0)
            {
                return 0;
            }

            if (expoly.holes.Count == 0)
            {
                outPaths.AddRange(list);
                return 1;
            }

            List<List<IntPoint>> list2 = new List<List<IntPoint>>();
            foreach (List<IntPoint> hole in expoly.holes)
            {
                List<List<IntPoint>> solution = new List<List<IntPoint>>();
                ClipperOffset clipperOffset2 = new ClipperOffset();
                if (joinType == JoinType.jtRound)
                {
                    clipperOffset2.ArcTolerance = miterLimit;
                }
                else
                {
                    clipperOffset2.MiterLimit = miterLimit;
                }

                clipperOffset2.AddPath(hole, joinType, EndType.etClosedPolygon);
                // Holes move opposite to the contour: a growing island shrinks its holes, and a
                // shrinking island widens them.
                clipperOffset2.Execute(ref solution, 0f - delta);
                list2.AddRange(solution);
            }

            // If every hole collapsed, only the offset contour is left.
            if (list2.Count == 0)
            {
                outPaths.AddRange(list);
                return 1;
            }

            // When shrinking, the widened holes may cross the contour, so they are subtracted with
            // a difference. The shape counts as vanished if nothing remains.
            if (delta < 0f)
            {
                List<List<IntPoint>> list3 = DoDifference(list, list2);
                if (list3.Count > 0)
                {
                    outPaths.AddRange(list3);
                    return 1;
                }

                return 0;
            }

            outPaths.AddRange(list);
            // For zero or positive delta the holes are added without clipping, reversed so their
            // winding runs against the offset contour and they read as holes under winding or
            // signed-area tests.
            foreach (List<IntPoint> item in list2)
            {
                item.Reverse();
            }

            outPaths.AddRange(list2);
            return 1;
        }

        /// <summary>
        /// Subtracts every clip path from the subject paths. Even-odd filling is the default.
        /// </summary>
        public static List<List<IntPoint>> DoDifference(List<List<IntPoint>> subject, List<List<IntPoint>> clip,
            PolyFillType fillType = PolyFillType.pftEvenOdd)
        {
            Clipper clipper = new Clipper();
            clipper.AddPaths(subject, PolyType.ptSubject, true);
            clipper.AddPaths(clip, PolyType.ptClip, true);
            List<List<IntPoint>> solution = new List<List<IntPoint>>();
            clipper.Execute(ClipType.ctDifference, solution, fillType);
            return solution;
        }

        /// <summary>
        /// Outlines with positive signed area become the contour, and a later one replaces an
        /// earlier one. Negative ones become holes, and zero-area outlines are dropped.
        /// </summary>
        public static ExPolygon IslandToExPolygon(List<List<IntPoint>> areaOutlines)
        {
            ExPolygon expolygon = new ExPolygon();
            foreach (List<IntPoint> areaOutline in areaOutlines)
            {
                double num = CalculateSignedArea(areaOutline);
                if (num > 0.0)
                {
                    expolygon.contour =areaOutline;
                }
                else if (num < 0.0)
                {
                    expolygon.holes.Add(areaOutline);
                }
            }

            return expolygon;
        }
    }
}
