/*
 * Turns each layer island (a list of closed IntPoint contours) into continuous fiber paths plus
 * leftover plastic line segments, for solid, rombic, isogrid, anisogrid and tetragrid patterns.
 * Each pattern offsets the island by InfillExtendsIntoPerimeters, lays parallel lines, sets aside
 * lines shorter than MinSegmentLengthUM, sorts the rest into levels and links neighbouring lines
 * into an InfillNode graph in GetInfillNodes. GetPathsAndSubstitutions then splits forked node
 * ends, enumerates routes from tail nodes, scores node-index combinations and keeps the longest
 * disjoint set. GetPolygonForPath and GetTail turn each kept route into a PolygonFiber of LINE and
 * TRAVEL segments, closed by a loop around the contour. Grid patterns run several angle passes,
 * and each pass hands the next one only the area left after cutting a band around its own travel
 * moves. The infillHelperUtil field is the only stored state, but GetPathsAndSubstitutions changes
 * the node list and the nodes it is given.
 */
using MSClipperLib;
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Engine.Util.PolygonOptimizer;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper
{
    public class InfillHelperFiber
    {
        /// <summary>
        /// Supplies line generation, orientation, sorting, prolonging, island splitting and
        /// transition search to every pipeline step. Only the public constructor assigns it; an
        /// instance built through the protected constructor has it null.
        /// </summary>
        private readonly InfillHelperUtil infillHelperUtil;
        protected InfillHelperFiber() { }

        public InfillHelperFiber(InfillHelperUtil infillHelperUtil)
        {
            this.infillHelperUtil = infillHelperUtil;
        }
        /// <summary>
        /// Runs the per-island overload for each island in order and concatenates its results. A
        /// null or empty list from an island with nothing to fill is skipped, so both returned
        /// lists are non-null but may be empty. Every island uses the same angle, chosen from
        /// macroLayerNumber.
        /// </summary>
        public virtual (List<PolygonFiber>, List<Segment>) GetSolidInfill(List<List<List<IntPoint>>> islands, in SolidFiberInfillData solidFiberFiberData, int macroLayerNumber)
        {
            var polygonFibers = new List<PolygonFiber>();
            var fillSegments = new List<Segment>();

            foreach (var island in islands)
            {
                var result = GetSolidInfill(island, solidFiberFiberData, macroLayerNumber);
                if (result.Item1 != null && result.Item1.Any())
                {
                    polygonFibers.AddRange(result.Item1);
                }
                if (result.Item2 != null && result.Item2.Any())
                {
                    fillSegments.AddRange(result.Item2);
                }
            }

            return (polygonFibers, fillSegments);
        }
        //<summary>Считать заливку внутри этих периметров</summary>
        public (List<PolygonFiber>, List<Segment>) GetSolidInfill(List<List<IntPoint>> island, in SolidFiberInfillData solidFiberFiberData, int macroLayerNumber)
        {
            // Lays fiber along parallel lines at the layer's angle and builds fiber paths from the
            // long lines. Lines left out of every path, together with the short ones, are not
            // returned as lines; plastic infill covering a band around each of them is returned
            // instead. The result is (null, null) when the offset leaves nothing, and (null,
            // shortSegments) with the raw short lines when no line is long enough to sort.
            var angleInGradus = GetCurrentAngleForSolid(solidFiberFiberData, macroLayerNumber);

            // Grows the island outward by InfillExtendsIntoPerimeters so the lines reach into the
            // perimeters; a null or empty offset ends the method with (null, null).
            var islandExtendedToInfill = PolygonHelper.OffsetRound(island, solidFiberFiberData.FiberInfillData.InfillExtendsIntoPerimeters, 10, false);
            if (islandExtendedToInfill == null || islandExtendedToInfill.Count == 0)
            {
                return (null, null);
            }

            // Segment form of every offset contour, used by ProlongSegments and by the transition
            // search to run lines and travel moves along the boundary.
            var polygons = new List<List<Segment>>();
            foreach (var part in islandExtendedToInfill)
            {
                polygons.Add(PolygonHelper.PointsToSegments(part, true));
            }

            const int shift = 0;
            // Line infill over the offset island at angleInGradus with zero shift; each returned
            // element contributes only its first segment, taken on the next line.
            var lines = infillHelperUtil.GetLineInfill(islandExtendedToInfill, solidFiberFiberData.FiberInfillData.EWUM, 100, angleInGradus, shift);
            var lineSegments = lines.Select(segment => segment.First()).ToList();

            // Lines are oriented before they are split and sorted; the START and END flags used by
            // every later connection refer to the start and end points these oriented lines have.
            infillHelperUtil.OrientLines(lineSegments);

            var each = solidFiberFiberData.FiberInfillData.MinSegmentLengthUM;

            // Lines under MinSegmentLengthUM never carry fiber; they are stretched to the contour
            // here and later joined to the leftover lines. With MinSegmentLengthUM 5000, a 3000
            // line lands here and a 5000 line goes to SortLines.
            var shortSegments = lineSegments.Where(l => l.LengthUM < each).ToList();
            infillHelperUtil.ProlongSegments(ref shortSegments, polygons);

            var longSegments = lineSegments.Where(l => l.LengthUM >= each).ToList();
            // Groups the long lines into levels, passing EWUM to SortLines; GetInfillNodes links
            // each level only to the level just before it.
            var result = infillHelperUtil.SortLines(longSegments, solidFiberFiberData.FiberInfillData.EWUM);

            if (!result.Any())
            {
                // With no level there is nothing to build nodes from, so the short lines come back
                // as they are, without the plastic band conversion done further down.
                return (null, shortSegments);
            }

            // Passed as the maximum transition length between lines; with EWUM 900 the limit is
            // 5400.
            var maxTransitionLength = solidFiberFiberData.FiberInfillData.EWUM * 6;
            var nodes = GetInfillNodes(result, polygons, maxTransitionLength);

            var pathSufficientForStart = solidFiberFiberData.FiberInfillData.MinPathLengthUM;
            // paths are the chosen fiber routes and fillLines are the lines of every node left out
            // of them. A route counts only when its length reaches MinPathLengthUM, where EWUM is
            // added for each move between lines inside a node.
            var (paths, fillLines) = GetPathsAndSubstitutions(nodes, pathSufficientForStart, solidFiberFiberData.FiberInfillData.EWUM);

            var polygonFibers = new List<PolygonFiber>();
            foreach (var path in paths)
            {
                // Each route becomes a LINE/TRAVEL sequence. The types are dropped here, and the
                // sequence is closed by a tail that starts where its last segment meets the
                // contour.
                var oldSegments = GetPolygonForPath(path);
                if (oldSegments.Any())
                {
                    var forSeq = oldSegments.Select(segment => segment.Segment).ToList();
                    var last = forSeq.Last();
                    var tail = GetTail(islandExtendedToInfill, last);
                    polygonFibers.Add(new PolygonFiber(forSeq, tail));
                }
            }
            // Leftover lines are stretched to the contour and the short lines are added to them;
            // both groups are replaced by plastic lines below.
            infillHelperUtil.ProlongSegments(ref fillLines, polygons);
            fillLines.AddRange(shortSegments);

            // Each fill line is thickened into a closed outline reaching EWUM/2 + 20 to either
            // side. With EWUM 900 the offset is 470, which gives a band 940 wide.
            var outlineSegments = PolygonHelper.OffsetOpenSegments(fillLines, (solidFiberFiberData.FiberInfillData.EWUM / 2) + 20, 10);

            var tempResult = new List<Segment>();

            // Each outline gets line infill at the same angle with PlasticEWUM in place of EWUM,
            // clipped to the offset island, so plastic lines stand in for the leftover fiber lines
            // and stay inside the island.
            foreach (var currentContour in outlineSegments)
            {
                var outlineLines = infillHelperUtil.GetLineInfill(currentContour, solidFiberFiberData.FiberInfillData.PlasticEWUM, 100, angleInGradus, shift);
                var outlineExtractedSegments = outlineLines.Select(segment => segment.First()).ToList();

                if (outlineExtractedSegments.Any())
                {
                    var segmentsIntersectedWithIsland = PolygonHelper.Intersect(outlineExtractedSegments, islandExtendedToInfill);
                    tempResult.AddRange(segmentsIntersectedWithIsland);
                }
            }

            return (polygonFibers, tempResult);
        }

        /// <summary>
        /// Picks Angles[macroLayerNumber % Angles.Count], cycling through the list one macro layer
        /// at a time: with Angles {0, 90, 45}, layer 4 gives index 1 and angle 90. A null or empty
        /// list gives 0. A negative macroLayerNumber also gives 0, because its negative remainder
        /// matches no index in the loop.
        /// </summary>
        public int GetCurrentAngleForSolid(in SolidFiberInfillData solidFiberData, int macroLayerNumber)
        {
            int angleInGradus;
            // Присваиваю угол в соответствии с последовательностью
            if (solidFiberData.Angles != null && solidFiberData.Angles.Count > 0)
            {
                var index = macroLayerNumber % solidFiberData.Angles.Count;
                for (var i = 0; i < solidFiberData.Angles.Count; i++)
                {
                    if (index == i)
                    {
                        angleInGradus = solidFiberData.Angles[i];
                        return angleInGradus;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Same per-island concatenation as the solid wrapper, with one rombic data set shared by
        /// all islands.
        /// </summary>
        public virtual (List<PolygonFiber>, List<Segment>) GetRombicInfill(List<List<List<IntPoint>>> islands, in RombicGridInfillData rombicGridInfillData)
        {
            var polygonFibers = new List<PolygonFiber>();
            var lineSegments = new List<Segment>();

            foreach (var island in islands)
            {
                var resultSegmentLines = GetRombicInfill(island, rombicGridInfillData);
                if (resultSegmentLines.Item1 != null && resultSegmentLines.Item1.Any())
                {
                    polygonFibers.AddRange(resultSegmentLines.Item1);
                }
                if (resultSegmentLines.Item2 != null && resultSegmentLines.Item2.Any())
                {
                    lineSegments.AddRange(resultSegmentLines.Item2);
                }
            }

            return (polygonFibers, lineSegments);
        }

        //<summary>Считать заливку внутри этих периметров</summary>
        public (List<PolygonFiber>, List<Segment>) GetRombicInfill(List<List<IntPoint>> island, in RombicGridInfillData rombicGridInfillData)
        {
            // The offset result is wrapped as the single item of a list of islands. The guard
            // checks that item and returns (null, null) when the offset leaves no contour.
            var islandExtendedToInfill = new List<List<List<IntPoint>>>();

            islandExtendedToInfill.Add(PolygonHelper.OffsetRound(island, rombicGridInfillData.FiberInfillData.InfillExtendsIntoPerimeters, 10, false));

            if (islandExtendedToInfill == null || islandExtendedToInfill.Count == 0 || islandExtendedToInfill.First() == null || islandExtendedToInfill.First().Count == 0)
            {
                return (null, null);
            }

            var polygonFiber = new List<PolygonFiber>();
            var segmentLines = new List<Segment>();

            // Distance passed to both passes as maxDistanceX, computed in integer math from left
            // to right: EWUM 900 and Density 20 give 900*100/20 = 4500, doubled to 9000. Density 0
            // throws DivideByZeroException.
            int distanceByY = rombicGridInfillData.FiberInfillData.EWUM * 100 / rombicGridInfillData.Density * 2;

            var newList = new List<List<List<IntPoint>>>();

            // First rib family at FirstRibAngle. Each call also returns the area left after
            // cutting a band around its travel moves, or the whole part when no line could be
            // sorted; the second family fills that area.
            foreach (List<List<IntPoint>> one in islandExtendedToInfill)
            {
                (var polygon, var newPointLines, var newPolygon) = InfillHelperLinearRombic(rombicGridInfillData.FirstRibAngle, one, rombicGridInfillData.FiberInfillData, distanceByY, 0, 0);

                if (polygon != null && polygon.Any())
                {
                    polygonFiber.AddRange(polygon);
                }
                if (newPointLines != null && newPointLines.Any())
                {
                    segmentLines.AddRange(newPointLines);
                }
                newList.AddRange(newPolygon);
            }

            // Second rib family at SecondRibAngle over the remaining areas; the areas this pass
            // returns are not used.
            foreach (List<List<IntPoint>> one in newList)
            {
                (var polygon, var newPointLines, var newPolygon) = InfillHelperLinearRombic(rombicGridInfillData.SecondRibAngle, one, rombicGridInfillData.FiberInfillData, distanceByY, 0, 0);

                if (polygon != null && polygon.Any())
                {
                    polygonFiber.AddRange(polygon);
                }
                if (newPointLines != null && newPointLines.Any())
                {
                    segmentLines.AddRange(newPointLines);
                }
            }

            return (polygonFiber, segmentLines);
        }

        /// <summary>
        /// Same per-island concatenation, with one isogrid data set shared by all islands.
        /// </summary>
        public virtual (List<PolygonFiber>, List<Segment>) GetIsogridInfill(List<List<List<IntPoint>>> islands, in IsogridFiberInfillData isogridFiberInfillData)
        {
            var polygonFibers = new List<PolygonFiber>();
            var lineSegments = new List<Segment>();

            foreach (var island in islands)
            {
                var resultSegmentLines = GetIsogridInfill(island, isogridFiberInfillData);
                if (resultSegmentLines.Item1 != null && resultSegmentLines.Item1.Any())
                {
                    polygonFibers.AddRange(resultSegmentLines.Item1);
                }
                if (resultSegmentLines.Item2 != null && resultSegmentLines.Item2.Any())
                {
                    lineSegments.AddRange(resultSegmentLines.Item2);
                }
            }

            return (polygonFibers, lineSegments);
        }

        //<summary>Считать заливку внутри этих периметров</summary>
        public (List<PolygonFiber>, List<Segment>) GetIsogridInfill(List<List<IntPoint>> island, in IsogridFiberInfillData isogridFiberInfillData)
        {
            // As in the rombic overload, the single offset island is wrapped in a list, and an
            // empty offset ends the method with (null, null).
            var islandExtendedToInfill = new List<List<List<IntPoint>>>();

            islandExtendedToInfill.Add(PolygonHelper.OffsetRound(island, isogridFiberInfillData.FiberInfillData.InfillExtendsIntoPerimeters, 10, false));

            if (islandExtendedToInfill == null || islandExtendedToInfill.Count == 0 || islandExtendedToInfill.First() == null || islandExtendedToInfill.First().Count == 0)
            {
                return (null, null);
            }

            var polygonFibers = new List<PolygonFiber>();
            var fillSegments = new List<Segment>();

            // Three times EWUM*100/Density, after integer division: EWUM 900 and Density 20 give
            // 4500*3 = 13500, shared by all three families. Density 0 throws
            // DivideByZeroException.
            int distanceByY = isogridFiberInfillData.FiberInfillData.EWUM * 100 / isogridFiberInfillData.Density * 3;

            // Three families run at OrientationAngle + 30, + 150 and + 90, each angle passed
            // through RecalculateAngle. Each family fills only the area the previous family left
            // outside its travel bands.
            double angle1 = isogridFiberInfillData.OrientationAngle + 30d;
            angle1 = InfillHelperUtil.RecalculateAngle(angle1);

            var newPolygons = new List<List<List<IntPoint>>>();

            foreach (var part in islandExtendedToInfill)
            {
                var (polygonFiber, newPointLines, newPolygon) = InfillHelperLinearRombic(angle1, part, isogridFiberInfillData.FiberInfillData, distanceByY, 0, 0);

                if (polygonFiber != null && polygonFiber.Any())
                {
                    polygonFibers.AddRange(polygonFiber);
                }
                if (newPointLines != null && newPointLines.Any())
                {
                    fillSegments.AddRange(newPointLines);
                }
                if (newPolygon != null && newPolygon.Any())
                {
                    newPolygons.AddRange(newPolygon);
                }
            }

            double angle2 = isogridFiberInfillData.OrientationAngle + 150d;
            angle2 = InfillHelperUtil.RecalculateAngle(angle2);

            var newPolygons2 = new List<List<List<IntPoint>>>();

            foreach (var part in newPolygons)
            {
                var (polygonFiber, newPointLines, newPolygon) = InfillHelperLinearRombic(angle2, part, isogridFiberInfillData.FiberInfillData, distanceByY, 0, 0);

                if (polygonFiber != null && polygonFiber.Any())
                {
                    polygonFibers.AddRange(polygonFiber);
                }
                if (newPointLines != null && newPointLines.Any())
                {
                    fillSegments.AddRange(newPointLines);
                }
                if (newPolygon != null && newPolygon.Any())
                {
                    newPolygons2.AddRange(newPolygon);
                }
            }

            double angle3 = isogridFiberInfillData.OrientationAngle + 90d;
            angle3 = InfillHelperUtil.RecalculateAngle(angle3);

            // The third family is shifted by 1.5 × EWUM, which is 1350 for EWUM 900; the first two
            // families use no shift. The areas this last pass leaves are not used.
            int shift = (int)(1.5 * isogridFiberInfillData.FiberInfillData.EWUM);

            foreach (var part in newPolygons2)
            {
                var (polygonFiber, newPointLines, _) = InfillHelperLinearRombic(angle3, part, isogridFiberInfillData.FiberInfillData, distanceByY, shift, 0);

                if (polygonFiber != null && polygonFiber.Any())
                {
                    polygonFibers.AddRange(polygonFiber);
                }
                if (newPointLines != null && newPointLines.Any())
                {
                    fillSegments.AddRange(newPointLines);
                }
            }
            return (polygonFibers, fillSegments);
        }

        /// <summary>
        /// Same per-island concatenation, with one anisogrid data set shared by all islands.
        /// </summary>
        public virtual (List<PolygonFiber>, List<Segment>) GetAnisogridInfill(List<List<List<IntPoint>>> islands, in AnisogridFiberInfillData anisogridFiberInfillData)
        {
            var polygonFibers = new List<PolygonFiber>();
            var lineSegments = new List<Segment>();

            foreach (var island in islands)
            {
                var resultSegmentLines = GetAnisogridInfill(island, anisogridFiberInfillData);
                if (resultSegmentLines.Item1 != null && resultSegmentLines.Item1.Any())
                {
                    polygonFibers.AddRange(resultSegmentLines.Item1);
                }
                if (resultSegmentLines.Item2 != null && resultSegmentLines.Item2.Any())
                {
                    lineSegments.AddRange(resultSegmentLines.Item2);
                }
            }

            return (polygonFibers, lineSegments);
        }
        //<summary>Считать заливку внутри этих периметров</summary>
        public (List<PolygonFiber>, List<Segment>) GetAnisogridInfill(List<List<IntPoint>> island, in AnisogridFiberInfillData anisogridFiberInfillData)
        {
            // phi is half of AngleBetweenMainRibs, in radians. distanceX = round(2*EWUM*100*(1+sin
            // phi)/Density) goes to the two main passes, and distanceY = round(distanceX/(2 sin
            // phi)) goes to the cross pass. With a 60 degree angle (sin phi 0.5), EWUM 900 and
            // Density 20, both come to 13500.
            var phi = anisogridFiberInfillData.AngleBetweenMainRibs * Math.PI / 180 / 2;

            int distanceX = (int)Math.Round(2 * anisogridFiberInfillData.FiberInfillData.EWUM * 100 * (1 + Math.Sin(phi)) / anisogridFiberInfillData.Density);
            int distanceY = (int)Math.Round(distanceX / (2 * Math.Sin(phi)));

            var islandExtendedToInfill = new List<List<List<IntPoint>>>();

            // Single offset island wrapped in a list; an empty offset ends the method with (null,
            // null).
            islandExtendedToInfill.Add(PolygonHelper.OffsetRound(island, anisogridFiberInfillData.FiberInfillData.InfillExtendsIntoPerimeters, 10, false));

            if (islandExtendedToInfill == null || islandExtendedToInfill.Count == 0 || islandExtendedToInfill.First() == null || islandExtendedToInfill.First().Count == 0)
            {
                return (null, null);
            }

            var polygonFibers = new List<PolygonFiber>();
            var lineSegments = new List<Segment>();
            // The first main family runs at OrientationAngle plus half the rib angle, and the
            // second at minus half; each fills what the previous pass left.
            double angle = anisogridFiberInfillData.OrientationAngle + anisogridFiberInfillData.AngleBetweenMainRibs / 2d;
            angle = InfillHelperUtil.RecalculateAngle(angle);
            var newPolygons = new List<List<List<IntPoint>>>();

            foreach (var whole in islandExtendedToInfill)
            {
                (var polygonFiber, var newPointLines, var newPolygon) = InfillHelperLinearRombic(angle, whole, anisogridFiberInfillData.FiberInfillData, distanceX, 0, 0);

                if (polygonFiber != null && polygonFiber.Any())
                {
                    polygonFibers.AddRange(polygonFiber);
                }
                if (newPointLines != null && newPointLines.Any())
                {
                    lineSegments.AddRange(newPointLines);
                }
                if (newPolygon != null && newPolygon.Any())
                {
                    newPolygons.AddRange(newPolygon);
                }
            }

            angle = anisogridFiberInfillData.OrientationAngle - anisogridFiberInfillData.AngleBetweenMainRibs / 2d;
            angle = InfillHelperUtil.RecalculateAngle(angle);

            var newPolygons2 = new List<List<List<IntPoint>>>();

            foreach (var part in newPolygons)
            {
                (var polygonFiber, var newPointLines, var newPolygon) = InfillHelperLinearRombic(angle, part, anisogridFiberInfillData.FiberInfillData, distanceX, 0, 0);

                if (polygonFiber != null && polygonFiber.Any())
                {
                    polygonFibers.AddRange(polygonFiber);
                }
                if (newPointLines != null && newPointLines.Any())
                {
                    lineSegments.AddRange(newPointLines);
                }
                if (newPolygon != null && newPolygon.Any())
                {
                    newPolygons2.AddRange(newPolygon);
                }
            }

            angle = anisogridFiberInfillData.OrientationAngle + 90d;
            angle = InfillHelperUtil.RecalculateAngle(angle);

            // Shift for the cross ribs. Near the apex it is EWUM/2 * (1/sin phi + 1), which is 450
            // * 3 = 1350 for EWUM 900 and a 60 degree rib angle; otherwise it is half of
            // distanceY, 6750 in the same example.
            double multiply = (double)1 / Math.Sin(phi) + 1;

            int defaultMove = 0;
            if (anisogridFiberInfillData.IsNearApex)
            {
                defaultMove = (int)((double)anisogridFiberInfillData.FiberInfillData.EWUM / 2 * multiply);
            }
            else
            {
                defaultMove = distanceY / 2;
            }

            // Cross ribs at OrientationAngle + 90, spaced by distanceY, over the area left by both
            // main families; the areas this pass returns are dropped.
            foreach (var whole in newPolygons2)
            {
                (var polygonFiber, var newPointLines, _) = InfillHelperLinearRombic(angle, whole, anisogridFiberInfillData.FiberInfillData, distanceY, defaultMove, 0);

                if (polygonFiber != null && polygonFiber.Any())
                {
                    polygonFibers.AddRange(polygonFiber);
                }
                if (newPointLines != null && newPointLines.Any())
                {
                    lineSegments.AddRange(newPointLines);
                }
            }

            return (polygonFibers, lineSegments);
        }


        /// <summary>
        /// Same per-island concatenation; currentHeight is passed unchanged to every island.
        /// </summary>
        public virtual (List<PolygonFiber>, List<Segment>) GetTetragridInfill(List<List<List<IntPoint>>> islands, in TetragridFiberInfillData tetragridFiberInfillData, long currentHeight)
        {
            var polygonFibers = new List<PolygonFiber>();
            var lineSegments = new List<Segment>();

            foreach (var island in islands)
            {
                var resultSegmentLines = GetTetragridInfill(island, tetragridFiberInfillData, currentHeight);
                if (resultSegmentLines.Item1 != null && resultSegmentLines.Item1.Any())
                {
                    polygonFibers.AddRange(resultSegmentLines.Item1);
                }
                if (resultSegmentLines.Item2 != null && resultSegmentLines.Item2.Any())
                {
                    lineSegments.AddRange(resultSegmentLines.Item2);
                }
            }

            return (polygonFibers, lineSegments);
        }
        //<summary>Считать заливку внутри этих периметров</summary>
        public (List<PolygonFiber>, List<Segment>) GetTetragridInfill(List<List<IntPoint>> island, in TetragridFiberInfillData tetragridFiberInfillData, long currentHeight)
        {
            // phi, distanceX and distanceY are computed exactly as in the anisogrid overload, from
            // AngleBetweenMainRibs, EWUM and Density.
            var phi = tetragridFiberInfillData.AngleBetweenMainRibs * Math.PI / 180 / 2;

            int distanceX = (int)Math.Round(2 * tetragridFiberInfillData.FiberInfillData.EWUM * 100 * (1 + Math.Sin(phi)) / tetragridFiberInfillData.Density);
            int distanceY = (int)Math.Round(distanceX / (2 * Math.Sin(phi)));

            var islandExtendedToInfill = new List<List<List<IntPoint>>>();

            islandExtendedToInfill.Add(PolygonHelper.OffsetRound(island, tetragridFiberInfillData.FiberInfillData.InfillExtendsIntoPerimeters, 10, false));

            if (islandExtendedToInfill == null || islandExtendedToInfill.Count == 0 || islandExtendedToInfill.First() == null || islandExtendedToInfill.First().Count == 0)
            {
                return (null, null);
            }

            var polygonFibers = new List<PolygonFiber>();
            var fillSegments = new List<Segment>();

            // All three family angles are computed up front: plus and minus half the rib angle for
            // the main families, and OrientationAngle + 90 for the cross family, each normalized
            // by RecalculateAngle.
            double angle = tetragridFiberInfillData.OrientationAngle + tetragridFiberInfillData.AngleBetweenMainRibs / 2d;
            angle = InfillHelperUtil.RecalculateAngle(angle);
            var newPolygons = new List<List<List<IntPoint>>>();

            double angleSecond = tetragridFiberInfillData.OrientationAngle - tetragridFiberInfillData.AngleBetweenMainRibs / 2d;
            angleSecond = InfillHelperUtil.RecalculateAngle(angleSecond);
            var newPolygons2 = new List<List<List<IntPoint>>>();

            double angle2 = tetragridFiberInfillData.OrientationAngle + 90d;
            angle2 = InfillHelperUtil.RecalculateAngle(angle2);

            // move = EWUM/2 * (1/sin phi + 1), truncated: EWUM 900 and a 60 degree rib angle give
            // 450 * 3 = 1350. It shifts the cross family, and distanceY - move is the diagonal
            // given to GetTetraSlantingAngle.
            double halfWidth = tetragridFiberInfillData.FiberInfillData.EWUM / 2d;
            double multiply = 1d / Math.Sin(phi) + 1d;
            int move = (int)(halfWidth * multiply);

            // The height-dependent value from GetTetraSlantingAngle shifts the two main families
            // in opposite directions (-angle1 and +angle1) and is the last argument of the cross
            // pass, so the grid moves with currentHeight from layer to layer.
            int angle1 = GetTetraSlantingAngle(tetragridFiberInfillData.SideAngle, distanceY - move, phi, currentHeight, (int)halfWidth);

            foreach (List<List<IntPoint>> whole in islandExtendedToInfill)
            {
                (var polygonFiber, var newPointLines, var newPolygon) = InfillHelperLinearRombic(angle, whole, tetragridFiberInfillData.FiberInfillData, distanceX, -angle1, 0);

                if (polygonFiber != null && polygonFiber.Any())
                {
                    polygonFibers.AddRange(polygonFiber);
                }
                if (newPointLines != null && newPointLines.Any())
                {
                    fillSegments.AddRange(newPointLines);
                }
                if (newPolygon != null && newPolygon.Any())
                {
                    newPolygons.AddRange(newPolygon);
                }
            }

            foreach (var whole in newPolygons)
            {
                (var polygonFiber, var newPointLines, var newPolygon) = InfillHelperLinearRombic(angleSecond, whole, tetragridFiberInfillData.FiberInfillData, distanceX, angle1, 0);

                if (polygonFiber != null && polygonFiber.Any())
                {
                    polygonFibers.AddRange(polygonFiber);
                }
                if (newPointLines != null && newPointLines.Any())
                {
                    fillSegments.AddRange(newPointLines);
                }
                if (newPolygon != null && newPolygon.Any())
                {
                    newPolygons2.AddRange(newPolygon);
                }
            }

            // Cross family over what both main families left; the areas it returns are not used.
            foreach (var whole in newPolygons2)
            {
                (var polygonFiber, var newPointLines, _) = InfillHelperLinearRombic(angle2, whole, tetragridFiberInfillData.FiberInfillData, distanceY, move, angle1);

                if (polygonFiber != null && polygonFiber.Any())
                {
                    polygonFibers.AddRange(polygonFiber);
                }
                if (newPointLines != null && newPointLines.Any())
                {
                    fillSegments.AddRange(newPointLines);
                }
            }

            return (polygonFibers, fillSegments);

        }

        /// <summary>
        /// Maps a height to a horizontal offset that rises and falls as a triangle wave. One rise,
        /// cycleHeight, is (diagonal / cos(roofingAngle) * sin(roofingAngle) * tan(roofDegree/2) -
        /// outline) * tan(angleGrad), because cos(pi/2 - x) = sin x. Even whole cycles count up
        /// from 0 and odd cycles count down, and dividing the height residue by tan(angleGrad)
        /// turns it back into a run.
        /// </summary>
        private int GetTetraSlantingAngle(int angleGrad, int diagonal, double roofingAngle, long currentHeight, int outline)
        {
            var lengthHead = diagonal / Math.Cos(roofingAngle);
            var roofDegree = Math.PI / 2 - roofingAngle;
            var cycleHeight = ((lengthHead * Math.Cos(roofDegree) * Math.Tan(roofDegree / 2)) - outline) * Math.Tan(angleGrad * Math.PI / 180);
            var cycleLengt = (int)(currentHeight / cycleHeight);
            double residue;
            // With cycleHeight 1000, height 2200 is in cycle 2 (even) with residue 200, and 3200
            // is in cycle 3 (odd) with residue 1000 - 200 = 800. At angleGrad 45 these return 200
            // and 800, and the result stays between 0 and cycleHeight / tan(angleGrad).
            if (cycleLengt % 2 == 0)
            {
                residue = currentHeight - (cycleLengt * cycleHeight);
            }
            else
            {
                residue = cycleHeight - (currentHeight - (cycleLengt * cycleHeight));
            }
            var res = residue / Math.Tan(angleGrad * Math.PI / 180);
            return (int)res;
        }

        /// <summary>
        /// One pass of a grid pattern at one angle. Lines from GetLineInfillPaths, using
        /// maxDistanceX and the given shift, are oriented, split at MinSegmentLengthUM and sorted
        /// into levels, and the long ones become fiber paths as in the solid pattern. Returns the
        /// fibers, the plastic substitute lines, and the part of the island left after removing a
        /// band around every travel move; the caller feeds that part to the next pass.
        /// </summary>
        private (List<PolygonFiber>, List<Segment>, List<List<List<IntPoint>>>) InfillHelperLinearRombic(double angle, List<List<IntPoint>> island, in FiberInfillData thingPerFiber, int maxDistanceX, int defaultMove = 0, long residanceHeight = 0)
        {
            // Contour segments used to stretch short, leftover and substitute lines to the
            // boundary and to build transitions.
            var polygons = island.Select(points => PolygonHelper.PointsToSegments(points, true)).ToList();

            var segmentLevels = infillHelperUtil.GetLineInfillPaths(island, maxDistanceX, angle, 0, thingPerFiber.EWUM, defaultMove, residanceHeight);

            infillHelperUtil.OrientLines(segmentLevels);

            var minSegmentLength = thingPerFiber.MinSegmentLengthUM;

            var shortSegments = segmentLevels.Where(l => l.LengthUM < minSegmentLength).ToList();
            infillHelperUtil.ProlongSegments(ref shortSegments, polygons);

            var longSegments = segmentLevels.Where(l => l.LengthUM >= minSegmentLength).ToList();
            var resultRombic = infillHelperUtil.SortLines(longSegments, maxDistanceX);

            // With no sortable level this pass makes no fiber. Each short line of at least 1000
            // becomes a pair of parallel plastic lines, and the whole island is returned as the
            // remaining area so the next pass sees it unchanged.
            if (!resultRombic.Any())
            {
                var substitutions = new List<Segment>();
                foreach (var segment in shortSegments)
                {
                    // Lines under 1000 are dropped outright, and each side line is kept only if it
                    // is still longer than 1000 after being stretched to the contour.
                    if (segment.LengthUM >= 1000)
                    {
                        var (first, second) = GetSubstitutionPair(segment, polygons, thingPerFiber.PlasticEWUM);
                        if (first != null && first.LengthUM > 1000)
                        {
                            substitutions.Add(first);
                        }
                        if (second != null && second.LengthUM > 1000)
                        {
                            substitutions.Add(second);
                        }
                    }
                }
                return (null, substitutions, new List<List<List<IntPoint>>> { island });
            }

            // Passed as the maximum transition length, 4.5 times maxDistanceX: a distance of 9000
            // allows 40500.
            int maxLineSpacing = (int)(maxDistanceX * 4.5);

            var nodes = GetInfillNodes(resultRombic, polygons, maxLineSpacing);

            // Here maxDistanceX, not EWUM, is the per-move bonus added to each route length.
            var (paths, notEnough) = GetPathsAndSubstitutions(nodes, thingPerFiber.MinPathLengthUM, maxDistanceX);

            var polygonFibers = new List<PolygonFiber>();
            var travelSegments = new List<Segment>();
            foreach (var path in paths)
            {
                var pathSegments = GetPolygonForPath(path);
                if (pathSegments.Any())
                {
                    // Travel moves are collected separately because they are what gets thickened
                    // and cut out of the island below.
                    var sh = pathSegments.Where(segment => segment.SegmentType == SegmentType.TRAVEL)
                    .Select(segment => segment.Segment).ToList();
                    if (sh.Any())
                    {
                        travelSegments.AddRange(sh);
                    }

                    var seq = pathSegments.Select(segment => segment.Segment).ToList();
                    var last = seq.Last();
                    var tail = GetTail(island, last);
                    polygonFibers.Add(new PolygonFiber(seq, tail));
                }
            }

            // Each travel move is thickened by EWUM + 20 to either side (920 for EWUM 900), and
            // the bands are subtracted from the island; the next family's lines stop at those
            // bands.
            var outlineSegments = PolygonHelper.OffsetOpenSegments(travelSegments, thingPerFiber.EWUM + 20, 10);
            var newPolygonsForIsogrid = PolygonHelper.Difference(island, outlineSegments, 10, true);

            // Lines left out of every path are stretched to the contour and the short lines are
            // added to them. Each one of at least 1000 is then swapped for two plastic lines half
            // of PlasticEWUM to either side, each kept only if longer than 1000.
            infillHelperUtil.ProlongSegments(ref notEnough, polygons);

            notEnough.AddRange(shortSegments);

            var result = new List<Segment>();
            foreach (var segment in notEnough)
            {
                if (segment.LengthUM >= 1000)
                {
                    var (first, second) = GetSubstitutionPair(segment, polygons, thingPerFiber.PlasticEWUM);
                    if (first != null && first.LengthUM > 1000)
                    {
                        result.Add(first);
                    }
                    if (second != null && second.LengthUM > 1000)
                    {
                        result.Add(second);
                    }
                }
            }

            return (polygonFibers, result, newPolygonsForIsogrid);
        }

        /// <summary>
        /// A node starts with one line; merging in GetInfillNodes may append more lines to it.
        /// </summary>
        public InfillNode CreateNewNode(Segment segment)
        {
            var result = new InfillNode();
            result.AddLine(segment);
            return result;
        }

        /// <summary>
        /// True as soon as any segment of linesConnections shares an endpoint, in either
        /// orientation, with any segment of linesForCheck. Only exact point equality counts, not
        /// crossings elsewhere along a segment, and an empty list on either side gives false.
        /// </summary>
        public bool HasAnotherLineIntersection(List<Segment> linesConnections, List<Segment> linesForCheck)
        {
            foreach (var nowLine in linesForCheck)
            {
                foreach (var existLine in linesConnections)
                {
                    if (existLine.EndPoint.Equals(nowLine.StartPoint) || existLine.StartPoint.Equals(nowLine.StartPoint) ||
                        existLine.EndPoint.Equals(nowLine.EndPoint) || existLine.StartPoint.Equals(nowLine.EndPoint))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the node graph level by level. Each line of the first level opens its own node,
        /// and each line of a later level is tried against every line of the level before it
        /// through GetTransitionBetweenSegments, which reports a forward (START to START) and a
        /// reverse (END to END) transition along the contour. A transition is discarded when it
        /// touches an endpoint of any other line in either level. Nodes are returned in creation
        /// order.
        /// </summary>
        public List<InfillNode> GetInfillNodes(List<List<Segment>> segmentLevels, List<List<Segment>> island, int maxTransitionLength)
        {
            // The split supplies the contour and the level lists that the transition search and
            // the rest of this method use in place of the inputs.
            var firstAndSecond = infillHelperUtil.SplitIslandWithInnerInfills(island, segmentLevels);
            var secondLevelIsland = firstAndSecond.Item1;
            var secondLevelInfill = firstAndSecond.Item2;

            var result = new List<InfillNode>();
            // Maps every placed line to the node that holds it. Every line of level i-1 is in the
            // map by the time level i is processed, which the dict[first] lookups need.
            var dict = new Dictionary<Segment, InfillNode>();

            // First() throws when the split returns no level; both callers return earlier when
            // SortLines gives none.
            foreach (var first in secondLevelInfill.First())
            {
                var firstNode = CreateNewNode(first);
                result.Add(firstNode);
                dict.Add(first, firstNode);
            }

            for (var i = 1; i < secondLevelInfill.Count; i++)
            {
                var thisList = secondLevelInfill[i - 1];
                for (var j = 0; j < secondLevelInfill[i].Count; j++)
                {
                    // Set once the line is placed, either merged into an old node or given a
                    // connected new node; a line left unset gets a standalone node at the end.
                    bool wasOnlyInOldNode = false;
                    var newSegment = secondLevelInfill[i][j];
                    InfillNode newNode = null;
                    foreach (var first in thisList)
                    {
                        var segmentTransition = infillHelperUtil.GetTransitionBetweenSegments(first, newSegment, secondLevelIsland, maxTransitionLength);
                        var wasTransition = segmentTransition.Item1;
                        var segments = segmentTransition.Item2;
                        var wasTransitionReverse = segmentTransition.Item3;
                        var segmentsReverse = segmentTransition.Item4;

                        if (!wasTransition && !wasTransitionReverse)
                        {
                            continue;
                        }

                        var hasFurtherForward = false;
                        var hasFurtherReverse = false;

                        if (wasTransition)
                        {
                            // A transition is usable only if its segments touch no endpoint of
                            // another line in the previous level or in the current one.
                            hasFurtherForward = HasAnotherLineIntersection(segments, thisList.Except(new List<Segment> { first }).ToList()) ||
                                HasAnotherLineIntersection(segments, secondLevelInfill[i].Except(new List<Segment> { newSegment }).ToList());
                        }
                        if (wasTransitionReverse)
                        {
                            hasFurtherReverse = HasAnotherLineIntersection(segmentsReverse, thisList.Except(new List<Segment> { first }).ToList()) ||
                                HasAnotherLineIntersection(segmentsReverse, secondLevelInfill[i].Except(new List<Segment> { newSegment }).ToList());
                        }

                        // With both transitions usable, the new line joins the previous line's
                        // node as its next zigzag line: the two transitions become inner
                        // connections on the start and end sides, and the search for this line
                        // stops. Lines of the next level can then merge into the same node through
                        // dict, so one node can gather a line from each of many levels.
                        if (wasTransition && wasTransitionReverse && !hasFurtherForward && !hasFurtherReverse)
                        {
                            dict[first].AddLine(newSegment);
                            dict[first].AddInnerConnectionToStart(first, newSegment, segments);
                            dict[first].AddInnerConnectionToEnd(first, newSegment, segmentsReverse);
                            dict.Add(newSegment, dict[first]);
                            wasOnlyInOldNode = true;
                            break;
                        }

                        // Skips this pair unless at least one transition is usable.
                        if (!(wasTransition && !hasFurtherForward) && !(wasTransitionReverse && !hasFurtherReverse))
                        {
                            continue;
                        }

                        // At most one new node per line, even when several previous lines connect
                        // to it.
                        if (newNode == null)
                        {
                            newNode = CreateNewNode(newSegment);
                            result.Add(newNode);
                            dict.Add(newSegment, newNode);
                        }

                        wasOnlyInOldNode = true;
                        /*from New to First*/
                        if (wasTransition && !hasFurtherForward)
                        {
                            // Each usable transition becomes a pair of connections, one per
                            // direction: the new node gets the flipped segment list and the
                            // previous node gets the list as returned.
                            newNode.AddConnection(
                                new(StartFlag.START, newSegment),
                                new(StartFlag.START, first, dict[first]),
                                PolygonHelper.GetFlipped(segments));

                            dict[first].AddConnection(
                                new(StartFlag.START, first),
                                new(StartFlag.START, newSegment, newNode),
                                segments);
                        }
                        if (wasTransitionReverse && !hasFurtherReverse)
                        {
                            newNode.AddConnection(
                                new(StartFlag.END, newSegment),
                                new(StartFlag.END, first, dict[first]),
                                PolygonHelper.GetFlipped(segmentsReverse));

                            dict[first].AddConnection(
                                new(StartFlag.END, first),
                                new(StartFlag.END, newSegment, newNode),
                                segmentsReverse);
                        }
                        /*End from New to First*/
                    }
                    // No usable transition to any previous line, so the line starts a node with no
                    // connections.
                    if (!wasOnlyInOldNode)
                    {
                        newNode = CreateNewNode(newSegment);
                        dict.Add(newSegment, newNode);
                        result.Add(newNode);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Chooses which nodes become fiber. Forked node ends are split off first, so every later
        /// step works with the split list and its indexes. The inserts also reach the caller's list
        /// object, since ref only rebinds the local. nodeNumbers holds each node's index and summed
        /// line length.
        /// </summary>
        public (List<List<PathNode>> path, List<Segment> notEnough) GetPathsAndSubstitutions(List<InfillNode> nodes, int sufficientPathLength, int lineSpacing)
        {
            SplitNodeEnds(ref nodes);

            foreach (var node in nodes)
            {
                node.LengthUM = node.Lines.Sum(x => x.LengthUM);
            }

            var nodeNumbers = new Dictionary<InfillNode, (int, int)>();
            for (var i = 0; i < nodes.Count; i++)
            {
                nodeNumbers.Add(nodes[i], (i, nodes[i].Lines.Sum(x => x.LengthUM)));
            }

            // Routes start only at tails. FindPaths from each tail yields every maximal route
            // through unvisited nodes, and the number of routes can grow quickly with the number
            // of connected nodes.
            var tail = FindTails(nodes);

            var allPaths = new List<List<PathNode>>();

            foreach (var tailNode in tail)
            {
                var foundPaths = FindPaths(null, new PathNode() { InfillNode = tailNode });

                allPaths.AddRange(foundPaths);
            }
            // Every long enough route, long enough part of a route and long enough single node
            // becomes a combination of node indexes mapped to its route.
            var combinationToPath = CreateDictCombinationToPath(nodes, sufficientPathLength, lineSpacing, allPaths, nodeNumbers);

            // Larger combinations come first, so each greedy set in GetBestCombinations is seeded
            // in that order. The set with the most line length wins, and ties go to the set with
            // fewer combinations.
            var orderedCombinations = combinationToPath.Keys.OrderByDescending(x => x.Count).ToList();
            var bestCombinations = GetBestCombinations(orderedCombinations);
            var bestOfbestCombination = GetBestLongCombination(nodes, bestCombinations, nodeNumbers);

            var bestPaths = GetBestPaths(nodes, bestOfbestCombination, combinationToPath);

            // Nodes that are in no chosen combination hand back all their lines as leftovers.
            var notEnough = GetNotEnoughLengthLines(nodes, bestOfbestCombination);


            return (bestPaths, notEnough);
        }

        /// <summary>
        /// Scores every candidate set by the summed line length of the nodes it covers and keeps
        /// the highest, preferring fewer combinations on a tie. For example, {[0,1],[3]} and
        /// {[0,1,3]} with node lengths 10, 20 and 5 both score 35, and {[0,1,3]} is returned
        /// whichever comes first. An empty candidate list gives an empty list.
        /// </summary>
        public List<Combination> GetBestLongCombination(List<InfillNode> nodes, List<List<Combination>> bestCombinations, Dictionary<InfillNode, (int, int)> nodeNumbers)
        {
            var result = new List<Combination>();
            var maxLen = int.MinValue;
            foreach (var combinations in bestCombinations)
            {
                var sum = 0;
                foreach (var combination in combinations)
                {
                    foreach (var g in combination)
                    {
                        sum += nodeNumbers[nodes[g]].Item2;
                    }
                }
                if (maxLen < sum)
                {
                    maxLen = sum;
                    result = combinations;
                }
                else if (maxLen == sum && combinations.Count < result.Count)
                {
                    result = combinations;
                }
            }

            return result;
        }

        /// <summary>
        /// Full routes are returned as built. A partial combination carries the whole route it was
        /// cut from, so the route is trimmed to the span between the first two positions holding
        /// its first or last node, both ends included. The copies are fresh PathNode objects that
        /// keep Enter and Exit. If the first and last node are the same, only one position is found
        /// and the span is that one node.
        /// </summary>
        public List<List<PathNode>> GetBestPaths(List<InfillNode> nodes, List<Combination> bestLongCombination, Dictionary<Combination, (List<PathNode>, bool)> combinationToPaths)
        {
            var result = new List<List<PathNode>>();

            foreach (var combination in bestLongCombination)
            {
                var (path, isPartial) = combinationToPaths[combination];
                if (!isPartial)
                {
                    result.Add(path);
                    continue;
                }
                var pathNodeIndexes = new List<int>();
                var startNode = nodes[combination.First()];
                var lastNode = nodes[combination.Last()];
                for (var i = 0; i < path.Count; i++)
                {
                    if (path[i].InfillNode.Equals(startNode) || path[i].InfillNode.Equals(lastNode))
                    {
                        pathNodeIndexes.Add(i);
                    }
                    if (pathNodeIndexes.Count == 2)
                    {
                        break;
                    }
                }

                pathNodeIndexes = pathNodeIndexes.OrderBy(x => x).ToList();
                var rightPath = new List<PathNode>();
                for (var i = pathNodeIndexes.First(); i <= pathNodeIndexes.Last(); i++)
                {
                    var nextPathNode = path[i];
                    rightPath.Add(new PathNode
                    {
                        InfillNode = nextPathNode.InfillNode,
                        Enter = nextPathNode.Enter,
                        Exit = nextPathNode.Exit
                    });
                }
                result.Add(rightPath);
            }
            return result;
        }

        /// <summary>
        /// Merges three candidate sources into one map: full routes, their long enough parts marked
        /// partial, and single nodes whose own line length reaches sufficientPathLength. Each such
        /// node gets a one-node route marked IsIndifferent, which makes GetPolygonForPathNode emit
        /// its first line unflipped.
        /// </summary>
        public Dictionary<Combination, (List<PathNode>, bool)> CreateDictCombinationToPath(List<InfillNode> nodes, int sufficientPathLength, int lineSpacing, List<List<PathNode>> allPaths, Dictionary<InfillNode, (int, int)> nodeNumbers)
        {
            var combinationToPath = CreateDictCombinationToPath(sufficientPathLength, lineSpacing, allPaths, nodeNumbers);
            var tempCombinationToPath = CreateDictAdditionCombinationToPath(nodes, sufficientPathLength, combinationToPath);

            foreach (var pair in tempCombinationToPath)
            {
                combinationToPath.Add(pair.Key, pair.Value);

            }

            foreach (var node in nodes)
            {
                if (nodeNumbers[node].Item2 >= sufficientPathLength)
                {
                    var combination1 = new Combination
                    {
                        nodeNumbers[node].Item1
                    };
                    var path = new List<PathNode>
                        {
                            new PathNode
                            {
                                InfillNode = node,
                                IsIndifferent = true
                            }
                        };
                    combinationToPath.Add(combination1, (path, false));
                }
            }

            return combinationToPath;
        }

        /// <summary>
        /// Adds each part of a route's combination, as given by GetParts, whose nodes' LengthUM sum
        /// reaches sufficientPathLength, mapped to the parent route with the partial flag set.
        /// Unlike full routes, no per-move spacing is added. A part that is already present, or was
        /// added from an earlier route, keeps its first route.
        /// </summary>
        public Dictionary<Combination, (List<PathNode>, bool)> CreateDictAdditionCombinationToPath(List<InfillNode> nodes, int sufficientPathLength, Dictionary<Combination, (List<PathNode>, bool)> combinationToPaths)
        {
            var result = new Dictionary<Combination, (List<PathNode>, bool)>();

            foreach (var pathPair in combinationToPaths)
            {
                foreach (var combination1 in pathPair.Key.GetParts())
                {
                    var rigthAditionSum = 0;
                    foreach (var num in combination1)
                    {
                        rigthAditionSum += nodes[num].LengthUM;
                    }
                    if (rigthAditionSum >= sufficientPathLength)
                    {
                        if (!combinationToPaths.ContainsKey(combination1) && !result.ContainsKey(combination1))
                        {

                            result.Add(combination1, (pathPair.Value.Item1, true));
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Maps the node-index sequence of each route to that route when its length reaches
        /// sufficientPathLength. Each node adds its line length plus lineSpacing for every move
        /// between its own lines: a node of three 5000 lines with spacing 900 adds 15000 + 2*900 =
        /// 16800. A combination already present keeps its first route.
        /// </summary>
        public Dictionary<Combination, (List<PathNode>, bool)> CreateDictCombinationToPath(int sufficientPathLength, int lineSpacing, List<List<PathNode>> allPaths,
                                                                    Dictionary<InfillNode, (int, int)> nodeNumbers)
        {
            Dictionary<Combination, (List<PathNode>, bool)> combinationToPath = new();
            foreach (var path in allPaths)
            {
                var combination = new Combination();
                var sum = 0;
                foreach (var pathNode in path)
                {
                    combination.Add(nodeNumbers[pathNode.InfillNode].Item1);
                    sum += nodeNumbers[pathNode.InfillNode].Item2;
                    sum += (pathNode.InfillNode.Lines.Count - 1) * lineSpacing;
                }

                if (sum < sufficientPathLength)
                {
                    continue;
                }
                if (!combinationToPath.ContainsKey(combination))
                {
                    combinationToPath.Add(combination, (path, false));
                }
            }
            return combinationToPath;
        }

        /// <summary>
        /// A tail is a node with exactly one connection, or with two that both leave from the same
        /// line. Nodes without connections are never tails; they can reach the result only as
        /// single-node combinations.
        /// </summary>
        public List<InfillNode> FindTails(List<InfillNode> nodes)
        {
            return nodes.Where(x => x.Connections.Count > 0).
                       Where(x => x.Connections.Count == 1 ||
                       (x.Connections.Count == 2 && x.Connections[0].From.Item2.Equals(x.Connections[1].From.Item2))).ToList();
        }

        /// <summary>
        /// Collects the lines of every node whose index appears in none of the chosen combinations;
        /// the indexes refer to the list after SplitNodeEnds.
        /// </summary>
        public List<Segment> GetNotEnoughLengthLines(List<InfillNode> nodes, List<Combination> bestLongCombination)
        {
            var indexes = new List<int>();
            for (var i = 0; i < nodes.Count; i++)
            {
                var hasOne = false;
                foreach (var combination in bestLongCombination)
                {
                    foreach (var num in combination)
                    {
                        if (i == num)
                        {
                            hasOne = true;
                            break;
                        }
                        if (hasOne)
                        {
                            break;
                        }
                    }
                }
                if (!hasOne)
                {
                    indexes.Add(i);
                }
            }

            var result = new List<Segment>();
            foreach (var index in indexes)
            {
                result.AddRange(nodes[index].Lines);
            }

            return result;
        }

        /// <summary>
        /// For each combination in order, greedily adds every other combination that shares no
        /// index with those already taken, then removes duplicate sets with
        /// ListCombinationComparer. For example, [0,1,2], [2,3], [3], [4] give {[0,1,2],[3],[4]}
        /// and {[2,3],[4]}, plus the sets seeded by [3] and [4], which hold the first set's
        /// combinations in another order.
        /// </summary>
        public List<List<Combination>> GetBestCombinations(List<Combination> combinations)
        {
            var all = new List<List<Combination>>();
            foreach (var major in combinations)
            {
                var thisWas = new List<Combination> { major };
                foreach (var minor in combinations)
                {
                    if (!major.Equals(minor) && thisWas.Count(x => x.HasIntersect(minor)) == 0)
                    {
                        thisWas.Add(minor);
                    }
                }
                all.Add(thisWas);
            }

            return all.Distinct(Combination.ListCombinationComparer).ToList();
        }

        /// <summary>
        /// Entering at a node's first line means leaving at its last, and the other way round; for
        /// a one-line node both are that line. A segment at neither end gives null.
        /// </summary>
        public Segment GetOppositeEndSegment(InfillNode node, Segment enterSegment)
        {
            if (node.Lines.First().Equals(enterSegment))
            {
                return node.Lines.Last();
            }
            if (node.Lines.Last().Equals(enterSegment))
            {
                return node.Lines.First();
            }

            return null;
        }
        /// <summary>
        /// nodeParity is true for an even number of lines, and then the returned flag is the
        /// opposite of enterFlag; for an odd count enterFlag is returned unchanged.
        /// </summary>
        public StartFlag GetOppositeEndFlag(bool nodeParity, StartFlag enterFlag)
        {
            if (nodeParity)
            {
                if (enterFlag == StartFlag.START)
                {
                    return StartFlag.END;
                }
                return StartFlag.START;
            }
            return enterFlag;
        }

        /// <summary>
        /// Depth-first walk from head. A head with no entry segment starts a route: all its
        /// connections are tried, and its entry is set to the end opposite the chosen exit. Later
        /// nodes follow only connections whose two flags match and that lead to a node not yet on
        /// the route. A node with no such connection ends the route, taking the end opposite its
        /// entry as exit. Each branch copies the route list before recursing, so routes share only
        /// their common PathNode objects.
        /// </summary>
        public List<List<PathNode>> FindPaths(List<PathNode> currentPath, PathNode head)
        {
            if (currentPath == null)
            {
                currentPath = new List<PathNode>();
            }
            var nodeParity = head.InfillNode.Lines.Count % 2 == 0;
            var wasHead = head.Enter.Item2 == null;
            var connections = wasHead ? head.InfillNode.Connections.ToList() :
                                       head.InfillNode.Connections.Where(x => ((x.To.Item1 == StartFlag.START && x.From.Item1 == StartFlag.START) ||
                                                                               (x.To.Item1 == StartFlag.END && x.From.Item1 == StartFlag.END))
                                                                               && !currentPath.Select(node => node.InfillNode).Contains(x.To.Item3)).ToList();
            var res = new List<List<PathNode>>();
            if (connections.Count == 0)
            {
                head.Exit = (GetOppositeEndFlag(nodeParity, head.Enter.Item1), GetOppositeEndSegment(head.InfillNode, head.Enter.Item2));

                var path = new List<PathNode>(currentPath) { head };
                res.Add(path);

                return res;
            }
            foreach (var connect in connections)
            {
                head.Exit = connect.From;
                if (wasHead)
                {
                    head.Enter = (GetOppositeEndFlag(nodeParity, head.Exit.Item1), GetOppositeEndSegment(head.InfillNode, head.Exit.Item2));
                }

                var path = new List<PathNode>(currentPath) { head };
                var newHead = new PathNode()
                {
                    InfillNode = connect.To.Item3,
                    Enter = (connect.To.Item1, connect.To.Item2)
                };
                var all = FindPaths(path, newHead);
                res.AddRange(all);

            }
            return res;
        }

        /// <summary>
        /// Detaches a multi-line node's first or last line into a node of its own when that line
        /// has more than one outside connection, linking it back through the inner moves it had.
        /// The first line's node goes before the source node and the last line's node after it.
        /// </summary>
        public void SplitNodeEnds(ref List<InfillNode> nodes)
        {
            for (var i = 0; i < nodes.Count; i++)
            {
                InfillNode node = nodes[i];
                if (node.Lines.Count == 1)
                {
                    continue;
                }
                Segment firstLine = node.Lines.First();
                Segment lastLine = node.Lines.Last();

                // Outside connections are grouped by the end line they leave from.
                var firstNodeConnections = node.Connections.Where(x => x.From.Item2.Equals(firstLine)).ToList();
                var secondNodeConnections = node.Connections.Where(x => x.From.Item2.Equals(lastLine)).ToList();

                if (firstNodeConnections.Count > 1)
                {
                    var newNode = CreateNewEdgeInfillNode(firstLine, firstNodeConnections, node);
                    ConnectNodesFromNewToSource(node.Lines.First(), node, firstLine, newNode);
                    // Inserting at i pushes the source node to i+1, and the i++ keeps i on the
                    // source node; the later i++ skips the node inserted after it.
                    nodes.Insert(i, newNode);
                    i++;
                }
                // A two-line node that has just lost its first line has one line left, and the
                // Count check stops that line from being split again.
                if (secondNodeConnections.Count > 1 && node.Lines.Count != 1)
                {
                    var newNode2 = CreateNewEdgeInfillNode(lastLine, secondNodeConnections, node);

                    ConnectNodesFromSourceToNew(node.Lines.Last(), node, lastLine, newNode2);
                    nodes.Insert(i + 1, newNode2);
                    i++;
                }
            }
        }

        /// <summary>
        /// Moves line and its given outside connections from oldNode to a new node. For each moved
        /// connection, every connection of the neighbour it reaches that points at oldNode is
        /// redirected to the new node, and the connection is then removed from oldNode.
        /// </summary>
        public InfillNode CreateNewEdgeInfillNode(Segment line, List<Connection> connections, InfillNode oldNode)
        {
            var result = new InfillNode();

            result.AddLine(line);
            oldNode.RemoveLine(line);

            foreach (var connection in connections)
            {
                result.AddConnection(connection.From, connection.To, connection.Segments);
                foreach (var rev in connection.To.Item3.Connections)
                {
                    if (!rev.To.Item3.Equals(oldNode))
                    {
                        continue;
                    }
                    rev.To = (rev.To.Item1, rev.To.Item2, result);
                }
                oldNode.RemoveConnection(connection);
            }

            return result;
        }

        /// <summary>
        /// Turns the two inner moves between the detached first line and the node's new first line
        /// into outside connections in both directions, on the START side and the END side. The new
        /// node keeps a copy of the stored list and the source node gets it flipped. The indexer
        /// throws KeyNotFoundException if an inner move is missing.
        /// </summary>
        public void ConnectNodesFromNewToSource(Segment sourceEdge, InfillNode sourceNode, Segment edgeInNewNode, InfillNode newNode)
        {
            var edgeToEdge = new SegmentPairConnection
            {
                From = (edgeInNewNode, StartFlag.START),
                To = (sourceEdge, StartFlag.START)
            };
            var segments = sourceNode.InnerConnection[edgeToEdge];
            sourceNode.RemoveInnerConnection(edgeToEdge);

            newNode.AddConnectionForStart(edgeInNewNode, sourceEdge, sourceNode, new List<Segment>(segments));
            sourceNode.AddConnectionForStart(sourceEdge, edgeInNewNode, newNode, PolygonHelper.GetFlipped(segments));

            var edgeReverseToEdgeReverse = new SegmentPairConnection
            {
                From = (edgeInNewNode, StartFlag.END),
                To = (sourceEdge, StartFlag.END)
            };
            var reverseSegments = sourceNode.InnerConnection[edgeReverseToEdgeReverse];
            sourceNode.RemoveInnerConnection(edgeReverseToEdgeReverse);

            newNode.AddConnectionForEnd(edgeInNewNode, sourceEdge, sourceNode, new List<Segment>(reverseSegments));
            sourceNode.AddConnectionForEnd(sourceEdge, edgeInNewNode, newNode, PolygonHelper.GetFlipped(reverseSegments));
        }


        /// <summary>
        /// Mirror of ConnectNodesFromNewToSource for a detached last line. Here the inner moves are
        /// keyed from the source's last line to the detached line, so the source keeps the copy and
        /// the new node gets the flipped list.
        /// </summary>
        public void ConnectNodesFromSourceToNew(Segment sourceEdge, InfillNode sourceNode, Segment edgeInNewNode, InfillNode newNode)
        {
            var edgeToEdge = new SegmentPairConnection
            {
                From = (sourceEdge, StartFlag.START),
                To = (edgeInNewNode, StartFlag.START)
            };
            var segments = sourceNode.InnerConnection[edgeToEdge];
            sourceNode.RemoveInnerConnection(edgeToEdge);

            newNode.AddConnectionForStart(edgeInNewNode, sourceEdge, sourceNode, PolygonHelper.GetFlipped(segments));
            sourceNode.AddConnectionForStart(sourceEdge, edgeInNewNode, newNode, new List<Segment>(segments));

            var edgeReverseToEdgeReverse = new SegmentPairConnection
            {
                From = (sourceEdge, StartFlag.END),
                To = (edgeInNewNode, StartFlag.END)
            };
            var reverseSegments = sourceNode.InnerConnection[edgeReverseToEdgeReverse];
            sourceNode.RemoveInnerConnection(edgeReverseToEdgeReverse);

            newNode.AddConnectionForEnd(edgeInNewNode, sourceEdge, sourceNode, PolygonHelper.GetFlipped(reverseSegments));
            sourceNode.AddConnectionForEnd(sourceEdge, edgeInNewNode, newNode, new List<Segment>(reverseSegments));
        }

        /// <summary>
        /// Builds the closing tail of a fiber: the whole contour loop, run in one direction from
        /// where line meets the contour. The polygons are rebuilt here from island, so splitting a
        /// contour segment leaves the caller's data untouched. Min throws InvalidOperationException
        /// when GetLstPolys returns no entry.
        /// </summary>
        public List<Segment> GetTail(List<List<IntPoint>> island, Segment line)
        {
            var polygons = new List<List<Segment>>();
            foreach (var part in island)
            {
                polygons.Add(PolygonHelper.PointsToSegments(part, true));
            }

            var intersections = infillHelperUtil.GetLstPolys(polygons, line).Item2;
            // The entry with the smallest Item2 gives the start point (its segment's EndPoint),
            // the contour (Item3) and the contour segment (Item4).
            var minLength = intersections.Min(x => x.Item2);
            var min = intersections.FirstOrDefault(x => x.Item2 == minLength);
            var currentPoint = min.Item1.EndPoint;

            var partsToJoin = new List<Segment>();

            var currentPolynomilnGuide = polygons[min.Item3];
            var wasFlip = false;
            var currentIndex = min.Item4;

            // When the hit point is a contour segment's end, the loop starts at the next segment,
            // wrapping to 0 after the last. It is flipped when the turn from the line's start
            // through the hit point to that segment's start is under a right angle.
            if (currentPolynomilnGuide[currentIndex].EndPoint.Equals(currentPoint))
            {
                if (Math.Abs(IntPointHelper.GetTurnAmount(line.StartPoint, currentPoint, currentPolynomilnGuide[currentIndex].StartPoint)) < Math.PI / 2)
                {
                    wasFlip = true;
                }

                currentIndex++;
                if (currentIndex >= currentPolynomilnGuide.Count)
                {
                    currentIndex = 0;
                }
            }
            else
            {
                // Otherwise the turn toward the segment's end decides, flipping when it is above a
                // right angle. A hit inside the segment splits the segment there, and the loop
                // starts with the second piece.
                if (Math.Abs(IntPointHelper.GetTurnAmount(line.StartPoint, currentPoint, currentPolynomilnGuide[currentIndex].EndPoint)) > Math.PI / 2)
                {
                    wasFlip = true;
                }

                if (!currentPolynomilnGuide[currentIndex].StartPoint.Equals(currentPoint))
                {
                    var (forw, rev) = currentPolynomilnGuide[currentIndex].Split(currentPoint);
                    currentPolynomilnGuide.Replace(currentIndex, new List<Segment> { forw, rev });
                    currentIndex++;
                }
            }

            // Rotating the list to currentIndex makes the loop begin at the hit point before any
            // flip is applied.
            currentPolynomilnGuide = currentPolynomilnGuide.ReorderList(currentIndex);

            if (wasFlip)
            {
                currentPolynomilnGuide = PolygonHelper.GetFlipped(currentPolynomilnGuide);
            }

            if (currentPolynomilnGuide.Any())
            {
                partsToJoin.AddRange(currentPolynomilnGuide);
            }

            return partsToJoin;
        }

        public List<(Segment Segment, SegmentType SegmentType)> GetPolygonForPathNode(PathNode pathNode)
        {
            var res = new List<(Segment Segment, SegmentType SegmentType)>();
            var allNodeSegments = pathNode.InfillNode.Lines.Select(segment => segment.Clone() as Segment).ToList();


            if (!allNodeSegments.First().Equals(pathNode.Enter.Item2))
            {
                allNodeSegments.Reverse();
            }

            var first = allNodeSegments.First();
            StartFlag wasPlusDirection;
            if (pathNode.IsIndifferent || pathNode.Enter.Item1 == StartFlag.START)
            {
                res.Add((first, SegmentType.LINE));
                wasPlusDirection = StartFlag.END;
            }
            else
            {
                res.Add((first.Flip(), SegmentType.LINE));
                wasPlusDirection = StartFlag.START;
            }

            for (var i = 1; i < allNodeSegments.Count; i++)
            {
                //Travel from first to second
                var second = allNodeSegments[i];

                // The inner move is looked up as stored (previous to next) or, failing that,
                // stored the other way and then flipped. The keys are built from the clones, so
                // the lookups rely on Segment equality matching a clone to its stored line; the
                // second lookup throws KeyNotFoundException when neither key exists.
                var travelConnection = new SegmentPairConnection
                {
                    From = (allNodeSegments[i - 1], wasPlusDirection),
                    To = (second, wasPlusDirection)
                };

                if (pathNode.InfillNode.InnerConnection.ContainsKey(travelConnection))
                {
                    var or = pathNode.InfillNode.InnerConnection[travelConnection];
                    foreach (var travelSegment in or)
                    {
                        res.Add((travelSegment, SegmentType.TRAVEL));
                    }
                }
                else
                {
                    SegmentPairConnection tempConnection = travelConnection;
                    tempConnection.From = travelConnection.To;
                    tempConnection.To = travelConnection.From;
                    var tempList = pathNode.InfillNode.InnerConnection[tempConnection];

                    foreach (var travelSegment in PolygonHelper.GetFlipped(tempList))
                    {
                        res.Add((travelSegment, SegmentType.TRAVEL));
                    }
                }

                if (wasPlusDirection == StartFlag.START)
                {
                    res.Add((second, SegmentType.LINE));
                    wasPlusDirection = StartFlag.END;
                }
                else
                {
                    res.Add((second.Flip(), SegmentType.LINE));
                    wasPlusDirection = StartFlag.START;
                }
            }
            return res;
        }

        /// <summary>
        /// Concatenates the segments of each node along a route, joined by the travel moves of the
        /// connection that leaves the previous node at its Exit line and enters the next node at
        /// its Enter line. Flags are not compared, and a missing connection throws.
        /// </summary>
        public List<(Segment Segment, SegmentType SegmentType)> GetPolygonForPath(List<PathNode> path)
        {
            var res = new List<(Segment Segment, SegmentType SegmentType)>();
            var first = GetPolygonForPathNode(path.First());
            res.AddRange(first);
            for (var i = 1; i < path.Count; i++)
            {
                var before = path[i - 1];
                var now = path[i];

                var connection = before.InfillNode.Connections.FirstOrDefault(x => x.From.Item2.Equals(before.Exit.Item2)
                                                                            && x.To.Item3.Equals(now.InfillNode)
                                                                            && x.To.Item2.Equals(now.Enter.Item2));
                if (connection == null)
                {
                    connection = before.InfillNode.Connections.FirstOrDefault(x => x.From.Item2.Equals(before.Exit.Item2)
                                                                            && x.To.Item3.Equals(now.InfillNode)
                                                                            && x.To.Item2.Equals(now.Enter.Item2));
                    if (connection == null)
                    {
                        throw new Exception("No connection find");
                    }
                }

                foreach (var segment in connection.Segments)
                {
                    res.Add((segment, SegmentType.TRAVEL));
                }

                var now1 = GetPolygonForPathNode(path[i]);
                res.AddRange(now1);
            }
            return res;
        }
        /// <summary>
        /// Replaces one leftover line by two parallel lines, half of targetLineWidth (integer
        /// division) to its left and right, each stretched to the contour. Each perpendicular is
        /// multiplied by that half width and divided by its own length: for a 10000 long line and
        /// width 400, each copy lies 200 away. Callers pass only lines of at least 1000, so the
        /// length is not zero.
        /// </summary>
        public (Segment, Segment) GetSubstitutionPair(Segment segment, List<List<Segment>> island, int targetLineWidth)
        {
            var catet = targetLineWidth / 2;
            var catetVec = segment.EndPoint - segment.StartPoint;

            var catetVecPerp = IntPointHelper.GetPerpendicularLeft(catetVec);
            var length = IntPointHelper.Length(catetVecPerp);
            catetVecPerp *= catet;
            catetVecPerp /= length;

            var startLeftPoint = segment.StartPoint + catetVecPerp;
            var endLeftPoint = segment.EndPoint + catetVecPerp;

            var perp = IntPointHelper.GetPerpendicularRight(catetVec);
            length = IntPointHelper.Length(perp);
            perp *= catet;
            perp /= length;

            var startNewRight = segment.StartPoint + perp;
            var endNewRight = segment.EndPoint + perp;

            var left = new Segment(startLeftPoint, endLeftPoint);
            var right = new Segment(startNewRight, endNewRight);

            var fiberSubstitution = new List<Segment> { left, right };
            // Both items are indexed afterwards, so the result relies on the list still holding
            // the two segments, in order, after ProlongSegments.
            infillHelperUtil.ProlongSegments(ref fiberSubstitution, island);

            return (fiberSubstitution[0], fiberSubstitution[1]);
        }

        /// <summary>
        /// LINE marks fiber laid along an infill line, and TRAVEL marks a move between lines along
        /// the contour; InfillHelperLinearRombic cuts the island only around TRAVEL segments.
        /// </summary>
        public enum SegmentType
        {
            LINE = 0,
            TRAVEL = 1,
        }
    }
}
