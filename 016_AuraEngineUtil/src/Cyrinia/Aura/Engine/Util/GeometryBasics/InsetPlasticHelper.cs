/*
 * Repeatedly shrinks a multi-polygon area by a width, collecting for each loop the closed segments
 * of the half-width-shrunk outline and the slivers that shrinking and growing back cannot cover.
 * GenerateInsets drives the loops. The ref overload of GetInsetIslands spreads one loop over the
 * islands and replaces the island list with the islands one full width further in. The
 * single-outline overload does the offsets, and the private overload turns each polygon into
 * closed segments. The island list passed by ref is the state carried from one loop to the next.
 */
using MSClipperLib;
using System.Collections.Generic;
using System.Linq;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics
{
    /// <summary>
    /// Holds one polygon as closed segments; the private GetInsetIslands builds one for each
    /// polygon of a half-width-shrunk island.
    /// </summary>
    public struct InsetP
    {
        public List<Segment> MiddleSegments { readonly get; set; }
    }

    public class InsetPlasticHelper
    {
        /// <summary>
        /// return [loopIndex][volumeIndex]
        /// </summary>
        public virtual (List<List<List<IntPoint>>> insets, List<List<List<Segment>>> gapSegments, List<List<List<Segment>>> remainingSegments, List<List<List<IntPoint>>> syncInterLines) GenerateInsets(
            int ewUM, int loops, List<List<IntPoint>> area, bool doOffsetRound, bool doClean, bool firstLoopGap = true)
        {
            var insets = new List<List<List<IntPoint>>>();
            var gapSegments = new List<List<List<Segment>>>();
            var remainingSegments = new List<List<List<Segment>>>();
            var generatedPerimeters = new List<List<List<IntPoint>>>();

            // An empty area returns four empty lists, not nulls.
            if (!area.TrueAny())
            {
                return (insets, gapSegments, remainingSegments, generatedPerimeters);
            }

            var clone = PolygonHelper.Clone(area);

            // Each element of insets is one island, held as a list of polygons, and each loop
            // replaces the whole list with the islands left after shrinking.
            insets = new List<List<List<IntPoint>>> { clone };
            for (int i = 0; i < loops; i++)
            {
                var curGapSegments = new List<List<Segment>>();
                var curRemainingSegments = new List<List<Segment>>();
                var newInsets = new List<List<List<IntPoint>>>();

                foreach (var outline in insets)
                {
                    // Wrapping the single outline lets the ref overload overwrite outer with the
                    // islands one full width further in; with doClean, 10 is passed as the clean
                    // distance.
                    var outer = new List<List<List<IntPoint>>> { outline };
                    (var edges, var innerList) = GetInsetIslands(ref outer, ewUM, doClean ? 10 : 0, doOffsetRound);

                    if (outer.TrueAny())
                    {
                        newInsets.AddRange(outer);
                    }
                    // When firstLoopGap is false, the slivers from the first loop are dropped;
                    // later loops always keep theirs.
                    if (firstLoopGap || i > 0)
                    {
                        generatedPerimeters.AddRange(innerList);
                    }

                    if (edges.TrueAny())
                    {
                        // The first polygon of each island feeds gapSegments and the remaining
                        // polygons feed remainingSegments; empty segment lists are skipped.
                        var filtered = edges
                            .Select(p => p[0].MiddleSegments)
                            .Where(p => p.TrueAny())
                            .ToList();

                        var segX = new List<List<Segment>>();
                        foreach (var edge in edges)
                        {
                            if (edge.Count > 1)
                            {
                                var p = edge.Skip(1)
                                    .Select(p => p.MiddleSegments)
                                    .Where(p => p.TrueAny())
                                    .ToList();
                                segX.AddRange(p);
                            }
                        }

                        if (filtered.Any())
                        {
                            curGapSegments.AddRange(filtered);
                        }

                        if (segX.Any())
                        {
                            curRemainingSegments.AddRange(segX);
                        }
                    }
                }
                insets = newInsets;
                // A loop adds an entry only when it found segments, so after a loop with none the
                // outer indices stop matching loop numbers.
                if (curGapSegments.Any())
                {
                    gapSegments.Add(curGapSegments);
                }
                if (curRemainingSegments.Any())
                {
                    remainingSegments.Add(curRemainingSegments);
                }
            }

            // After the last loop, insets holds the islands that remain, not the segment outlines.
            return (insets, gapSegments, remainingSegments, generatedPerimeters);
        }

        /// <summary>
        /// Returns the segments of the outline shrunk by half of ewum, the islands shrunk by the
        /// full ewum, and the slivers. For example, with ewum 400, offsetInner lies 200 inward and
        /// extended lies 400 inward. Integer division drops an odd remainder, so 401 also gives
        /// 200.
        /// </summary>
        public (List<List<InsetP>> edge, List<List<List<IntPoint>>> inner, List<List<List<IntPoint>>> extend) GetInsetIslands(
            List<List<IntPoint>> areaOutline,
            int ewum, int cleanDistance, bool doOffsetRound)
        {
            // Null or empty input returns three nulls.
            if (areaOutline == null || !areaOutline.Any())
            {
                return (null, null, null);
            }
            var result = new List<List<InsetP>>();

            List<List<IntPoint>> offsetInner = doOffsetRound ? PolygonHelper.OffsetRound(areaOutline, -ewum / 2, cleanDistance, false) : PolygonHelper.Offset(areaOutline, -ewum / 2, cleanDistance, false);
            List<List<List<IntPoint>>> p1 = PolygonHelper.ProcessIntoSeparateIsland(offsetInner);
            var edges = GetInsetIslands(p1);
            result.AddRange(edges);

            // Growing the half-shrunk outline back out loses parts narrower than ewum, so
            // subtracting it from the original outline below leaves exactly those slivers.
            var offsetOut = doOffsetRound ? PolygonHelper.OffsetRound(offsetInner, ewum / 2, cleanDistance, false) : PolygonHelper.Offset(offsetInner, ewum / 2, cleanDistance, false);
            var extended = PolygonHelper.ProcessIntoSeparateIsland(
                PolygonHelper.CleanPolygons(
                    doOffsetRound ? PolygonHelper.OffsetRound(offsetInner, -ewum / 2, cleanDistance, false) : PolygonHelper.Offset(offsetInner, -ewum / 2, cleanDistance, false),
                    cleanDistance, false, 8000, 150000
                ));

            var inside = PolygonHelper.ProcessIntoSeparateIsland(offsetOut);

            var diff = PolygonHelper.Difference(areaOutline, inside, 10, true);

            return (result, extended, diff);
        }


        /// <summary>
        /// Runs the single-outline overload on each island and gathers its segments. It then
        /// replaces areaIslands with all the next-level islands and returns the slivers as the
        /// second item, skipping empty results.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public (List<List<InsetP>> edge, List<List<List<IntPoint>>> inner) GetInsetIslands(
            ref List<List<List<IntPoint>>> areaIslands,
            int ewum, int cleanDistance, bool doOffsetRound)
        {
            var result = new List<List<InsetP>>();

            List<List<List<IntPoint>>> temp1 = new List<List<List<IntPoint>>>();
            List<List<List<IntPoint>>> temp2 = new List<List<List<IntPoint>>>();

            foreach (var outer in areaIslands)
            {
                (var edge, var inner, var extend) = GetInsetIslands(outer, ewum, cleanDistance, doOffsetRound);

                result.AddRange(edge);
                if (inner.TrueAny())
                {
                    temp1.AddRange(inner);
                }
                if (extend.TrueAny())
                {
                    temp2.AddRange(extend);
                }
            }


            areaIslands = temp1;
            return (result, temp2);
        }

        private IEnumerable<List<InsetP>> GetInsetIslands(IEnumerable<List<List<IntPoint>>> areas)
        {
            // Each polygon becomes one InsetP through PointsToSegments with true, keeping the
            // island grouping as one list per island.
            return areas.Select(p => p.Select(p => new InsetP { MiddleSegments = PolygonHelper.PointsToSegments(p, true) }).ToList()).ToList();
        }
    }
}
