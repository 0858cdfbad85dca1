/*
 * Builds ring-shaped inset areas around the holes and along the outer boundary of polygon islands,
 * and turns them into PolygonFiber results through tree-based path selection. Each inset step
 * offsets contours by multiples of ewum, trims overlapping neighbouring rings and regrows their
 * outers, records a middle line half an ewum from the inner, and subtracts the rings from the
 * island to leave a rest for the next step. CalcInsetOuters and CalcInsetInners repeat these steps
 * a given number of times and store each round's areas as one level for TreeCollection.
 * GeneratePolygonByTree then selects and optimizes paths with the injected PolygonOptimizer and
 * returns the polygons and the consumed areas. It also merges the areas of paths shorter than the
 * cut length back into the rest islands passed by ref.
 */
using Cyrinia.Aura.Engine.Util.PolygonOptimizer;
using Cyrinia.Aura.Engine.Util.TreeBuilder;
using MSClipperLib;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics
{

    /// <summary>
    /// A polygon here is a list of contours whose first entry is the outer boundary and whose
    /// remaining entries are holes; an island list holds several such polygons.
    /// </summary>
    public class InsetFiberHelper
    {
        /// <summary>
        /// Used only by GeneratePolygonByTree, which passes it to ProcessPaths and to each path's
        /// JoinToPolygon; the inset methods do not touch it.
        /// </summary>
        private readonly PolygonOptimizer.PolygonOptimizer polygonOptimizer;

        public InsetFiberHelper(PolygonOptimizer.PolygonOptimizer polygonOptimizer)
        {
            this.polygonOptimizer = polygonOptimizer;
        }


        /// <summary>
        /// Builds one ring per qualifying hole of a single polygon: the hole grown by ewum becomes
        /// the inner contour, the outer contour lies a further 1.05 ewum out, and the middle line
        /// sits half an ewum from the inner.
        /// </summary>
        public List<InsetFArea> GetInsetFInners(List<List<IntPoint>> areaOutline, int ewum,
              List<List<IntPoint>> border, out List<List<List<IntPoint>>> newAreaIslands)
        {
            newAreaIslands = new List<List<List<IntPoint>>>() { areaOutline };

            // newAreaIslands was already set, so a null, empty or hole-free polygon comes back
            // unchanged as rest while the method returns null.
            if (areaOutline == null || !areaOutline.Any() || areaOutline.Count == 1)
            {
                return null;
            }

            var outer = areaOutline.First();
            var holes = areaOutline.Skip(1).ToList();
            // With ewum 400 the outer offset is 420 and the middle offset 200; Math.Round rounds
            // exact halves to even, so ewum 401 gives a middle offset of 200, not 201.
            var offsetDistance = (long)Math.Round(1.05 * ewum);
            var middleOffset = (long)Math.Round(0.5 * ewum);
            var offsetInners = CreateOffsetInners(ewum, border, holes, outer);
            // One entry per surviving hole: its inner contours, its outer contour, whether overlap
            // trimming has removed it, and its orientation, which fixes the sign of every later
            // offset.
            var innersToOuters = new List<(List<List<IntPoint>> inners, List<IntPoint> outer, bool isOuterEaten, PolygonHelper.ClockWise orientation)>();

            for (int i = 0; i < offsetInners.Count; i++)
            {
                var orientation = PolygonHelper.Orientation(offsetInners[i]);
                // CCW contours are offset by a negative distance and CW contours by a positive
                // one, so the two orientations grow their outers with opposite signs.
                var offsetOuters = orientation == PolygonHelper.ClockWise.CCW
                    ? PolygonHelper.OffsetRound(offsetInners[i], -offsetDistance, 5, false)
                    : PolygonHelper.OffsetRound(offsetInners[i], offsetDistance, 5, false);
                var inner = offsetInners[i];
                List<IntPoint> newOuter;
                // Offsetting can split the contour into pieces; only the longest piece is kept as
                // outer, and the inner is rebuilt from it by offsetting back with the opposite
                // sign so inner and outer stay paired. A piece that yields no inner drops the
                // hole.
                if (offsetOuters.Count > 1)
                {
                    var (newInner, biggestOuter) = GetNewInnerFromMultipleOutersForInners(offsetOuters,
                        orientation == PolygonHelper.ClockWise.CCW ? offsetDistance : -offsetDistance);
                    if (!newInner.TrueAny()) { continue; }
                    newOuter = biggestOuter;
                    inner = newInner;
                }
                else
                {
                    // In the single-piece case the original inner is kept; an empty offset result
                    // drops the hole.
                    newOuter = offsetOuters.FirstOrDefault();
                    if (!newOuter.TrueAny()) { continue; }
                }

                innersToOuters.Add((new List<List<IntPoint>>() { inner }, newOuter, false, orientation));
            }

            // Must run before the areas are built: it trims inners whose outers overlap, flags the
            // entries that vanish, and later pairs already see the regrown outers.
            ClearIntersectionsInnerWithOuter_ForInners(innersToOuters, offsetDistance);
            var areas = new List<InsetFArea>();

            for (int i = 0; i < innersToOuters.Count; i++)
            {
                // Flagged or emptied entries produce no area, so their region stays in the rest
                // islands.
                if (innersToOuters[i].isOuterEaten) { continue; }
                if (innersToOuters[i].inners == null || !innersToOuters[i].inners.Any()) { continue; }
                InsetFArea area = default;
                area.Outer = innersToOuters[i].outer;
                area.Orientation = innersToOuters[i].orientation;
                area.Inners = innersToOuters[i].inners;
                // The middle line is the first inner contour offset by half ewum with the same
                // sign as its outer, so it runs between the two; with ewum 400 it lies 200 from
                // the inner while the outer lies 420 away.
                if (area.Orientation == PolygonHelper.ClockWise.CCW)
                {
                    area.Middle = PolygonHelper.PointsToSegments(
                        PolygonHelper.OffsetRound(area.Inners.First(), -middleOffset, 5, false).First(), true, 1d);
                }

                if (area.Orientation == PolygonHelper.ClockWise.CW)
                {
                    area.Middle = PolygonHelper.PointsToSegments(
                        PolygonHelper.OffsetRound(area.Inners.First(), middleOffset, 5, false).First(), true, 1d);
                }

                areas.Add(area);
            }

            // Every area's outer and inners are subtracted from the input polygon, and the result
            // is what later steps still have to fill.
            var cutOff = new List<List<IntPoint>>();
            foreach (var area in areas)
            {
                cutOff.Add(area.Outer);
                cutOff.AddRange(area.Inners);
            }

            newAreaIslands = PolygonHelper.Difference(areaOutline, cutOff, 10, false, true);
            return areas;
        }

        /// <summary>
        /// Picks the piece with the largest closed length from GetLength; on a tie the earlier
        /// piece wins because equal lengths are skipped. An empty list gives both nulls. Otherwise
        /// the chosen piece is offset by offsetDistance, and the first resulting contour, which may
        /// be null, becomes the new inner.
        /// </summary>
        public static (List<IntPoint> newInner, List<IntPoint> outer) GetNewInnerFromMultipleOutersForInners(List<List<IntPoint>> outers,
            long offsetDistance)
        {
            long length = 0;
            // Starting at long.MinValue lets the first candidate win even when its length is zero.
            long maxLength = long.MinValue;
            List<IntPoint> biggest = null;

            foreach (var candidate in outers)
            {
                length = PolygonHelper.GetLength(candidate, true);
                if (length <= maxLength) { continue; }

                maxLength = length;
                biggest = candidate;
            }

            if (biggest == null) { return (null, null); }
            return (PolygonHelper.OffsetRound(biggest, offsetDistance, 5, false).FirstOrDefault(), biggest);
        }

        /// <summary>
        /// Compares every pair once, with i before j. When two live entries have partly overlapping
        /// outers, the shared region is cut from both entries' inners, and the first island left
        /// becomes the new inner. That inner's outer is regrown by w110 with the orientation's
        /// sign. An entry with nothing left is flagged as eaten and keeps its old contours.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public static void ClearIntersectionsInnerWithOuter_ForInners(
              List<(List<List<IntPoint>> inners, List<IntPoint> outer, bool isOuterEaten, PolygonHelper.ClockWise orientation)> innersToOuters, long w110)
        {
            for (int i = 0; i < innersToOuters.Count; i++)
            {
                for (int j = i + 1; j < innersToOuters.Count; j++)
                {
                    // Checked inside the j loop because entry i can become eaten during an earlier
                    // j.
                    if (innersToOuters[i].isOuterEaten) { continue; }
                    if (innersToOuters[j].isOuterEaten) { continue; }
                    var intersection = PolygonHelper.Intersect(new List<List<IntPoint>>() { innersToOuters[i].outer },
                        new List<List<IntPoint>>() { innersToOuters[j].outer });
                    if (!intersection.Any()) { continue; }
                    // Nested outers do not count as a conflict, so only partly overlapping rings
                    // are trimmed.
                    if (PolygonHelper.IsInside(innersToOuters[i].outer, innersToOuters[j].outer))
                    {
                        continue;
                    }

                    if (PolygonHelper.IsInside(innersToOuters[j].outer, innersToOuters[i].outer))
                    {
                        continue;
                    }

                    // Only the first island of the difference is kept; any further pieces are
                    // dropped.
                    var first = PolygonHelper.Difference(innersToOuters[i].inners, intersection, 10, false, true).FirstOrDefault();
                    if (first == null || !first.Any())
                    {
                        // The old contours stay with the eaten flag set; callers skip the entry by
                        // the flag alone.
                        innersToOuters[i] = (innersToOuters[i].inners, innersToOuters[i].outer, true, innersToOuters[i].orientation);
                    }
                    else
                    {
                        var firstOuter = innersToOuters[i].orientation == PolygonHelper.ClockWise.CCW
                            ? PolygonHelper.OffsetRound(first, -w110, 5, false).FirstOrDefault()
                            : PolygonHelper.OffsetRound(first, w110, 5, false).FirstOrDefault();
                        innersToOuters[i] = (first, firstOuter, false, innersToOuters[i].orientation);
                    }

                    // Uses the intersection computed before entry i changed, so both entries lose
                    // the same shared region.
                    var second = PolygonHelper.Difference(innersToOuters[j].inners, intersection, 10, false, true).FirstOrDefault();
                    if (second == null || !second.Any())
                    {
                        innersToOuters[j] = (innersToOuters[j].inners, innersToOuters[j].outer, true, innersToOuters[j].orientation);
                    }
                    else
                    {
                        var secondOuter = innersToOuters[j].orientation == PolygonHelper.ClockWise.CCW
                            ? PolygonHelper.OffsetRound(second, -w110, 5, false).FirstOrDefault()
                            : PolygonHelper.OffsetRound(second, w110, 5, false).FirstOrDefault();
                        innersToOuters[j] = (second, secondOuter, false, innersToOuters[j].orientation);
                    }
                }
            }
        }

        /// <summary>
        /// Grows every hole by ewum and keeps a grown contour only if it does not cross the outer
        /// boundary and leaves some of the outer uncovered. It must also relate to a hole of
        /// border. A CCW result must pass PolygonHelper.IsInside with some border hole. A CW result
        /// must come within 1.1 ewum of an original hole that passes that test.
        /// </summary>
        public static List<List<IntPoint>> CreateOffsetInners(int ewum,
              List<List<IntPoint>> border, List<List<IntPoint>> inners, List<IntPoint> outer)
        {
            // With ewum 400, checkDistance is 440.
            var checkDistance = (long)Math.Round(1.1 * ewum);
            var offsetInners = PolygonHelper.OffsetRound(inners, (long)ewum, 5, false);

            // Iterates backwards so removing the current entry does not shift entries not yet
            // visited.
            for (int i = offsetInners.Count - 1; i >= 0; i--)
            {
                // A grown hole that crosses the outer boundary would give a ring leaving the
                // polygon, so it is dropped.
                if (PolygonHelper.HasIntersect(offsetInners[i], outer))
                {
                    offsetInners.Remove(offsetInners[i]);
                    continue;
                }

                // An empty difference means the grown hole covers the whole outer, leaving no room
                // for a ring.
                var difference = PolygonHelper.Difference(outer, offsetInners[i], false);
                if (difference == null || !difference.Any())
                {
                    offsetInners.Remove(offsetInners[i]);
                }
                else if (PolygonHelper.Orientation(offsetInners[i]) == PolygonHelper.ClockWise.CCW)
                {
                    var containsBorderHole = false;
                    // The first contour of border is its outer, so only its holes are tested.
                    foreach (var hole in border.Skip(1))
                    {
                        if (PolygonHelper.IsInside(hole, offsetInners[i]))
                        {
                            containsBorderHole = true;
                            break;
                        }
                    }

                    if (!containsBorderHole)
                    {
                        offsetInners.Remove(offsetInners[i]);
                    }
                }
                else
                {
                    // The grown copy only serves to find original holes near this contour; the
                    // contour that is kept is still the ewum offset.
                    var grown = PolygonHelper.OffsetRound(offsetInners[i], checkDistance, 5, false).First();
                    var touchesBorderHole = false;
                    // Loops over the holes as passed in, not over the offset list.
                    foreach (var inner in inners)
                    {
                        if (!PolygonHelper.HasIntersect(inner, grown)) { continue; }

                        foreach (var hole in border.Skip(1))
                        {
                            if (PolygonHelper.IsInside(hole, inner))
                            {
                                touchesBorderHole = true;
                                break;
                            }
                        }

                        if (touchesBorderHole) { break; }
                    }

                    if (!touchesBorderHole)
                    {
                        offsetInners.Remove(offsetInners[i]);
                    }
                }
            }

            // A contour needs at least three points to enclose an area.
            return offsetInners.Where(points => points.Count > 2).ToList();
        }


        /// <summary>
        /// Runs the single-polygon version on each island and replaces areaIslands with the
        /// collected rests. Hole-free islands come back unchanged through the out value, so they
        /// stay in the list.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public List<InsetFArea> GetInsetFInners(ref List<List<List<IntPoint>>> areaIslands,
            List<List<IntPoint>> border, int ewum)
        {
            var areas = new List<InsetFArea>();
            var rest = new List<List<List<IntPoint>>>();

            foreach (var areaIsland in areaIslands)
            {
                var inset = GetInsetFInners(areaIsland, ewum, border, out List<List<List<IntPoint>>> outAreaIslandRest);
                if (inset != null && inset.Any())
                {
                    areas.AddRange(inset);
                }

                if (outAreaIslandRest != null && outAreaIslandRest.Any())
                {
                    rest.AddRange(outAreaIslandRest);
                }
            }

            areaIslands = rest;
            return areas;
        }

        /// <summary>
        /// Builds rings along the outer boundary of a single polygon. The polygon is shrunk by ewum
        /// to give the inner contours, each inner is regrown by 1.1 ewum for its outer, and the
        /// middle line lies 0.5 ewum out from the inner. With ewum 400, along straight edges the
        /// outer ends 40 beyond the original boundary and the middle line runs 200 inside it. A
        /// null or empty polygon returns null and leaves newAreaIslands as the input.
        /// </summary>
        public List<InsetFArea> GetInsetFOuters(List<List<IntPoint>> areaOutlines, int ewum,
            out List<List<List<IntPoint>>> newAreaIslands)
        {
            newAreaIslands = new List<List<List<IntPoint>>>() { areaOutlines };
            if (areaOutlines == null || !areaOutlines.Any())
            {
                return null;
            }

            var outer = areaOutlines.First();
            var holes = areaOutlines.Skip(1).ToList();
            var middleOffset = (long)Math.Round(0.5 * ewum);
            var outerOffset = (long)Math.Round(1.1 * ewum);
            var holeOffset = (long)Math.Round(1.05 * ewum);
            // Starts from the outer contour alone; holes are subtracted only when the loop below
            // finds them close to the boundary.
            var islands = new List<List<List<IntPoint>>>() { new List<List<IntPoint>>() { outer } };

            // Holes grown by 1.05 ewum are merged into separate islands. A grown group that
            // crosses the outer or fails IsInside against it is too close to the boundary for a
            // full ring. Every original hole inside such a group is cut from the shape before
            // shrinking and removed from holes.
            foreach (var grownHoles in PolygonHelper.ProcessIntoSeparateIsland(PolygonHelper.OffsetRound(holes, holeOffset, 10, false)))
            {
                var grownHole = grownHoles.First();
                if (PolygonHelper.HasIntersect(grownHole, outer) || !PolygonHelper.IsInside(grownHole, outer))
                {
                    // Counting down keeps the remaining indices valid after RemoveAt.
                    for (int i = holes.Count - 1; i >= 0; i--)
                    {
                        if (PolygonHelper.IsInside(holes[i], grownHole))
                        {
                            islands = PolygonHelper.Difference(islands, holes[i], false);
                            holes.RemoveAt(i);
                        }
                    }
                }
            }

            var ins = new List<InsetFArea>();
            var shrunk = new List<List<List<IntPoint>>>();
            foreach (var island in islands)
            {
                // Shrinking by ewum can split an island into several parts, and each part becomes
                // its own ring.
                var inners = PolygonHelper.ProcessIntoSeparateIsland(PolygonHelper.OffsetRound(island, (long)-ewum, 10, false));
                if (inners != null && inners.Any())
                {
                    shrunk.AddRange(inners);
                }
            }

            var innersAndOuters = new List<(List<List<IntPoint>> inners, List<List<IntPoint>> outers, bool isOuterEaten)>();
            foreach (var inner in shrunk)
            {
                // Only the first contour of the grown shape is used as outer.
                var outers = new List<List<IntPoint>>() { PolygonHelper.OffsetRound(inner, outerOffset, 10, false).First() };
                innersAndOuters.Add((inner, outers, false));
            }

            // Resolves overlapping outers before the areas are built; trimmed inners get an outer
            // regrown by the same 1.1 ewum.
            ClearIntersectionsInnerWithOuter_ForOuters(innersAndOuters, outerOffset);

            for (int i = 0; i < innersAndOuters.Count; i++)
            {
                if (innersAndOuters[i].isOuterEaten) { continue; }
                if (innersAndOuters[i].inners == null || !innersAndOuters[i].inners.Any()) { continue; }
                // Orientation keeps its default value here; only the inner step sets it.
                InsetFArea area = default;
                area.Inners = innersAndOuters[i].inners;
                // All inner contours are offset by half ewum, and the first resulting contour is
                // the middle line.
                area.Middle = PolygonHelper.PointsToSegments(
                    PolygonHelper.OffsetRound(innersAndOuters[i].inners, middleOffset, 10, false).First(), true, 1d);
                area.Outer = innersAndOuters[i].outers.First();
                ins.Add(area);
            }

            var cutOff = new List<List<IntPoint>>();
            foreach (var area in ins)
            {
                cutOff.Add(area.Outer);
                cutOff.AddRange(area.Inners);
            }

            newAreaIslands = PolygonHelper.Difference(areaOutlines, cutOff, 10, false, true);
            return ins;
        }

        /// <summary>
        /// Same pairwise trimming as the inner variant, but without the nesting check, and the new
        /// outer is always the trimmed inner grown by w110 with a positive sign. An entry with
        /// nothing left is flagged and keeps its old contours.
        /// </summary>
        public static void ClearIntersectionsInnerWithOuter_ForOuters(
            List<(List<List<IntPoint>> inners, List<List<IntPoint>> outers, bool isOuterEaten)> innersToOuters, long w110)
        {

            for (int i = 0; i < innersToOuters.Count; i++)
            {
                for (int j = i + 1; j < innersToOuters.Count; j++)
                {
                    if (innersToOuters[i].isOuterEaten || innersToOuters[j].isOuterEaten) continue;

                    // The intersection is taken over the full outer lists of both entries.
                    var intersection = PolygonHelper.Intersect(innersToOuters[i].outers, innersToOuters[j].outers);
                    if (intersection == null || !intersection.Any()) continue;

                    var first = PolygonHelper.Difference(innersToOuters[i].inners, intersection, 10, false, true).FirstOrDefault();
                    if (first == null || !first.Any())
                    {
                        innersToOuters[i] = (innersToOuters[i].inners, innersToOuters[i].outers, true);//removing irrelevant
                    }
                    else
                    {
                        innersToOuters[i] = (first, new List<List<IntPoint>>() { PolygonHelper.OffsetRound(first, w110, 10, false).First() }, false);
                    }

                    var second = PolygonHelper.Difference(innersToOuters[j].inners, intersection, 10, false, true).FirstOrDefault();
                    if (second == null || !second.Any())
                    {
                        innersToOuters[j] = (innersToOuters[j].inners, innersToOuters[j].outers, true);//removing irrelevant
                    }
                    else
                    {
                        innersToOuters[j] = (second, new List<List<IntPoint>>() { PolygonHelper.OffsetRound(second, w110, 10, false).First() }, false);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the single-polygon version to each island and replaces areaIslands with the
        /// collected rests; an empty island list yields no areas and an empty rest.
        /// </summary>
        public List<InsetFArea> GetInsetFOuters(ref List<List<List<IntPoint>>> areaIslands,
            int ewum)
        {
            var areas = new List<InsetFArea>();
            var rest = new List<List<List<IntPoint>>>();

            foreach (var areaIsland in areaIslands)
            {
                var inset = GetInsetFOuters(areaIsland, ewum, out List<List<List<IntPoint>>> outAreaIslandRest);
                if (inset != null && inset.Any())
                {
                    areas.AddRange(inset);
                }

                if (outAreaIslandRest != null && outAreaIslandRest.Any())
                {
                    rest.AddRange(outAreaIslandRest);
                }
            }

            areaIslands = rest;
            return areas;
        }

        /// <summary>
        /// Returns the first area for which outer.IsInside holds against its middle line converted
        /// back to points. The order of insetFAreas decides which match wins. With no match it
        /// returns the default value, which callers recognise by a null Middle.
        /// </summary>
        public InsetFArea GetAppropriate(IEnumerable<InsetFArea> insetFAreas, List<IntPoint> outer)
        {
            foreach (var insetFArea in insetFAreas)
            {
                if (outer.IsInside(insetFArea.Middle.SegmentsToPoints()))
                {
                    return insetFArea;
                }
            }

            return default;
        }

        /// <summary>
        /// For each tree, picks the best paths by the container's minimum perimeter and cut length
        /// and lets the optimizer process them. Every path marked CanProcess is then joined into a
        /// polygon, and its curves are straightened with the given minimum lengths. The areas of
        /// those paths are unioned into the eaten result. Short paths return their areas to
        /// outAreaIslandRest, and short nodes are unioned into the third result.
        /// </summary>
        public (List<PolygonFiber> polygons, List<List<List<IntPoint>>> outerEaten, List<List<List<IntPoint>>> shortNodes)
            GeneratePolygonByTree(InsetFiberHelper.GeneratePolygonByTreeContainer container,
                ref List<List<List<IntPoint>>> outAreaIslandRest, bool needReverse,
                int minStraightSegmentLengthUM, int minTrueCurveLengthUM)
        {
            var polygons = new List<PolygonFiber>();
            var outerEaten = new List<List<List<IntPoint>>>();
            var shortArray = new List<List<List<IntPoint>>>();

            foreach (var tree in container.TreeCollection.Trees)
            {
                var bestPaths = tree.GetBestPaths(container.MinPerimeterLength,
                    container.LengthOfCutExtended);
                // ProcessPaths receives the path list by ref, so the CanProcess filter below reads
                // the processed list.
                polygonOptimizer.ProcessPaths(ref bestPaths.Item1, container.LayerIndex,
                    container.EWUM, container.LengthOfCutExtended);

                var paths = bestPaths.Item1.Where(path => path.CanProcess).ToList();

                var intersection = new List<List<List<IntPoint>>>();
                if (paths.Any())
                {
                    foreach (var path in paths)
                    {
                        var polygon = path.JoinToPolygon(container.EWUM,
                            needReverse, polygonOptimizer);
                        polygon.Polygon = PolygonPath
                            .StraightCurvesAfterCut(polygon.Polygon,
                            container.MinPerimeterLength, minStraightSegmentLengthUM,
                            minTrueCurveLengthUM);
                        polygons.Add(polygon);
                        var intFic = new List<List<List<IntPoint>>>() { path.GetArea() };
                        // Areas are unioned per tree first and merged into the overall eaten area
                        // once the tree is done.
                        intersection = intersection.UnionPoly(intFic).ToList();
                    }

                    outerEaten = outerEaten.UnionPoly(intersection).ToList();
                }
                // Checks all best paths of the tree, not only the ones turned into polygons.
                ProcessNotLongEnoughPaths(container.LengthOfCutExtended, ref outAreaIslandRest, bestPaths);
                List<List<List<IntPoint>>> shortNodes = ProcessShortNodes(bestPaths.Item1, bestPaths.Item2);
                if (shortNodes != null)
                {
                    shortArray.AddRange(shortNodes);
                }
            }

            return (polygons, outerEaten, shortArray);
        }

        /// <summary>
        /// Returns null when there are no short nodes, which the caller checks before adding;
        /// otherwise returns the union of every node's area.
        /// </summary>
        public List<List<List<IntPoint>>> ProcessShortNodes(List<PolygonPath> bestPaths, List<ITreeNode> shortNodes)
        {
            if (!shortNodes.TrueAny())
            {
                return null;
            }
            var shortArray = new List<List<List<IntPoint>>>();
            foreach (var shortNode in shortNodes)
            {
                shortArray = shortArray.UnionPoly(shortNode.Data.GetArea()).ToList();
            }

            return shortArray;
        }

        /// <summary>
        /// Unions the areas of paths whose LaidFiberLength is below lengthOfCutExtended and adds
        /// them to outAreaIslandRest; with no such path the rest list is left untouched. With a cut
        /// length of 2000, a path that laid 1500 returns its area, while one that laid 2000 does
        /// not.
        /// </summary>
        public void ProcessNotLongEnoughPaths(int lengthOfCutExtended,
                                              ref List<List<List<IntPoint>>> outAreaIslandRest,
                                              (List<PolygonPath> List, List<ITreeNode>) paths)
        {
            var outer = paths.Item1.Where(path => path.LaidFiberLength < lengthOfCutExtended).ToList();
            if (outer.Any())
            {
                var outerEaten = new List<List<List<IntPoint>>>();
                foreach (var path in outer)
                {
                    outerEaten = outerEaten.UnionPoly(new List<List<List<IntPoint>>> { path.GetArea() }).ToList();
                }

                outAreaIslandRest = outAreaIslandRest.UnionPoly(outerEaten).ToList();
            }
        }

        /// <summary>
        /// Runs outersCount rounds of boundary insetting, each on every rest island separately, and
        /// stores each round's areas as one level for TreeCollection. The rest left after the
        /// rounds goes to GeneratePolygonByTree, which may add short-path areas back before it is
        /// returned.
        /// </summary>
        public (List<PolygonFiber> outerPolygon, List<List<List<IntPoint>>> outOuters, List<List<List<IntPoint>>> shortNodes, List<List<List<IntPoint>>> outAreaIslandRest)
            CalcInsetOuters(List<List<List<IntPoint>>> outAreaIslandRest,
                int ewUM, int outersCount, int minPerimeterLengthUM,
                int cutDistanceUMExtended, int macroLayerIndex,
                int minStraightSegmentLengthUM)
        {
            var areaStepOuters = new List<List<InsetFArea>>();
            for (int i = 0; i < outersCount; i++)
            {
                var outAreaIslandRest2 = new List<List<List<IntPoint>>>();
                var newsOuters = new List<InsetFArea>();
                foreach (var outerPrev in outAreaIslandRest)
                {
                    var outAreaIslandRest11 = new List<List<List<IntPoint>>> { outerPrev };
                    var insetFAreasK = GetInsetFOuters(ref outAreaIslandRest11, ewUM);

                    if (insetFAreasK != null && insetFAreasK.Any())
                    {
                        // An island's areas count only when something of it remains after the
                        // step; an island consumed entirely contributes no areas this round.
                        if (outAreaIslandRest11 != null && outAreaIslandRest11.Any())
                        {
                            newsOuters.AddRange(insetFAreasK);
                        }
                    }

                    if (outAreaIslandRest11 != null && outAreaIslandRest11.Any())
                    {
                        outAreaIslandRest2.AddRange(outAreaIslandRest11);
                    }
                }

                // A round that produces no areas adds no level, so there can be fewer levels than
                // outersCount.
                if (newsOuters.Any())
                {
                    areaStepOuters.Add(newsOuters);
                }

                // The next round works only on what this round left.
                outAreaIslandRest = outAreaIslandRest2;
            }

            var outerTrees = new TreeCollection(areaStepOuters);
            var exec = new InsetFiberHelper.GeneratePolygonByTreeContainer();
            exec.EWUM = ewUM;
            exec.LengthOfCutExtended = cutDistanceUMExtended;
            exec.MinPerimeterLength = minPerimeterLengthUM;
            exec.LayerIndex = macroLayerIndex;
            exec.TreeCollection = outerTrees;
            // The minimum true-curve length is ewUM times pi, truncated; ewUM 400 gives 1256.
            var trueMinimumHorizontalPointer = (int)(ewUM * Math.PI);
            var (outerPolygon, outOuters, shortNodes) =
                GeneratePolygonByTree(exec, ref outAreaIslandRest, true, minStraightSegmentLengthUM, trueMinimumHorizontalPointer);
            return (outerPolygon, outOuters, shortNodes, outAreaIslandRest);
        }

        /// <summary>
        /// Runs innerCount rounds over the rest islands. After the first round, an island whose
        /// outer lies within a middle line of the latest stored outer level first gets a boundary
        /// inset. If the island has holes, the hole inset then runs on what remains. CCW hole rings
        /// form the inner levels, and CW ones join that round's outer level. Inner trees run with
        /// needReverse false and outer trees with true, and their results are combined.
        /// </summary>
        public (List<PolygonFiber> easyout, List<List<List<IntPoint>>> outOuters,
            List<List<List<IntPoint>>> shortNodes, List<List<List<IntPoint>>> outAreaIslandRest)
            CalcInsetInners(List<List<List<IntPoint>>> outAreaIslandRest, int ewUM, int innerCount,
                List<List<IntPoint>> border, int minPerimeterLengthUM, int cutDistanceExtendedUM, int macroLayerIndex,
                int minStraightSegmentLengthUM)
        {
            var areaStepInners = new List<List<InsetFArea>>();
            var areaStepOuters = new List<List<InsetFArea>>();

            for (var breakNoori = 0; breakNoori < innerCount; breakNoori++)
            {
                var next = new List<InsetFArea>();
                var nextNext = new List<InsetFArea>();
                var outAreaIslandRest2 = new List<List<List<IntPoint>>>();
                // If the latest round stored no outer level, the last stored level comes from an
                // earlier round; in the first round the list is empty, so no boundary inset
                // happens.
                var prevOuterInSeparateLoop = breakNoori > 0 && areaStepOuters.Any()
                    ? areaStepOuters.Last() : new List<InsetFArea>();
                foreach (var outerPrev in outAreaIslandRest)
                {
                    var intOOUut = new List<List<List<IntPoint>>> { outerPrev };
                    var stepOuters = new List<InsetFArea>();
                    if (breakNoori > 0 && prevOuterInSeparateLoop.Any())
                    {
                        // Only the island's outer contour is matched against the previous middle
                        // lines.
                        var appropriate = GetAppropriate(prevOuterInSeparateLoop, outerPrev.First());
                        if (appropriate.Middle != null && appropriate.Middle.Any())
                        {
                            var outers = GetInsetFOuters(ref intOOUut, ewUM);
                            if (intOOUut != null && intOOUut.Any() && outers != null && outers.Any())
                            {
                                outers.ForEach(area => area.Orientation = PolygonHelper.ClockWise.CW);
                                stepOuters.AddRange(outers);
                            }
                        }
                    }

                    // Runs after the boundary step on the rest it left, while the hole test uses
                    // the contour count of the original island.
                    if (outerPrev.Count > 1)
                    {
                        var inners = GetInsetFInners(ref intOOUut, border, ewUM);
                        // As in the boundary step, areas are kept only when some rest remains.
                        if (intOOUut != null && intOOUut.Any() && inners != null && inners.Any())
                        {
                            var counterClockwise = inners.Where(area => area.Orientation == PolygonHelper.ClockWise.CCW).ToList();
                            if (counterClockwise.Any())
                            {
                                next.AddRange(counterClockwise);
                            }

                            // CW rings go with this round's boundary areas and so end up in the
                            // outer trees.
                            var clockwise = inners.Where(area => area.Orientation == PolygonHelper.ClockWise.CW).ToList();
                            if (clockwise.Any())
                            {
                                stepOuters.AddRange(clockwise);
                            }
                        }
                    }

                    if (intOOUut != null && intOOUut.Any())
                    {
                        outAreaIslandRest2.AddRange(intOOUut);
                    }

                    if (stepOuters.Any())
                    {
                        nextNext.AddRange(stepOuters);
                    }
                }

                if (next.Any())
                {
                    areaStepInners.Add(next);
                }

                if (nextNext.Any())
                {
                    areaStepOuters.Add(nextNext);
                }

                outAreaIslandRest = outAreaIslandRest2;
            }

            var outEasyInn = new List<PolygonFiber>();
            var easy = new List<List<List<IntPoint>>>();
            var shortNodes = new List<List<List<IntPoint>>>();
            if (areaStepInners.Any())
            {
                // Reversed so the level from the last round comes first in the tree collection.
                areaStepInners.Reverse();
                var innerTrees = new TreeCollection(areaStepInners);
                var exec = new InsetFiberHelper.GeneratePolygonByTreeContainer();
                exec.EWUM = ewUM;
                exec.LengthOfCutExtended = cutDistanceExtendedUM;
                exec.MinPerimeterLength = minPerimeterLengthUM;
                exec.LayerIndex = macroLayerIndex;
                exec.TreeCollection = innerTrees;
                var trueMinimumHorizontalPointer = (int)(ewUM * Math.PI);
                var (easyIn, outerEatenIn, shortNodesIn) =
                    GeneratePolygonByTree(exec, ref outAreaIslandRest, false, minStraightSegmentLengthUM, trueMinimumHorizontalPointer);
                outEasyInn.AddRange(easyIn);
                easy = outerEatenIn;
                shortNodes = shortNodesIn;
            }

            if (areaStepOuters.Any())
            {
                var outerTrees = new TreeCollection(areaStepOuters);
                var exec = new InsetFiberHelper.GeneratePolygonByTreeContainer();
                exec.EWUM = ewUM;
                exec.LengthOfCutExtended = cutDistanceExtendedUM;
                exec.MinPerimeterLength = minPerimeterLengthUM;
                exec.LayerIndex = macroLayerIndex;
                exec.TreeCollection = outerTrees;
                var trueMinimumHorizontalPointer = (int)(ewUM * Math.PI);
                var (easyOut, outerEatenOut, shortNodesOut) = GeneratePolygonByTree(exec,
                    ref outAreaIslandRest, true, minStraightSegmentLengthUM, trueMinimumHorizontalPointer);
                outEasyInn.AddRange(easyOut);
                // Eaten areas and short nodes from both passes are unioned; without inner levels
                // they start out empty.
                easy = PolygonHelper.UnionPoly(easy, outerEatenOut);
                shortNodes = PolygonHelper.UnionPoly(shortNodes, shortNodesOut);
            }
            return (outEasyInn, easy, shortNodes, outAreaIslandRest);
        }

        /// <summary>
        /// Carries the settings GeneratePolygonByTree reads: the trees, the cut length used both
        /// for path choice and for the short-path test, the minimum perimeter, and the layer index
        /// and ewum passed to the optimizer.
        /// </summary>
        public struct GeneratePolygonByTreeContainer
        {
            public TreeCollection TreeCollection { readonly get; set; }
            public int LengthOfCutExtended { readonly get; set; }
            public int MinPerimeterLength { readonly get; set; }
            public int LayerIndex { readonly get; set; }
            public int EWUM { readonly get; set; }
        }
    }


}
