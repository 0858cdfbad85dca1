/*
 * Generates zig-zag and grid infill for areas given as Clipper integer polygons. For zig-zag,
 * outlines are grown or copied and rotated so the infill lines run along one fixed axis. The lines
 * are then cut, sorted and grouped by the helper, which also finds joining segments between
 * neighbouring groups. Each group gets an alternating direction, ConnectPolygons chains everything
 * into continuous paths, and the result is rotated back. Grid infill runs two line passes 90
 * degrees apart, and each segment is its own path. The island overloads loop over the single-area
 * versions and concatenate the results.
 */
using System.Collections.Generic;
using System.Linq;
using MSClipperLib;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper
{
    public partial class InfillHelperPlastic
    {
        /// <summary>
        /// All line generation, sorting, island splitting and transition search is delegated to
        /// this helper.
        /// </summary>
        private readonly InfillHelperUtil infillUtil;
        private const long UnitValue = 1L;
        private const double LineWidthFactor = 1.2;
        private const double DefaultAngle = -45d;
        private const double SpacingFactor = 2.44;
        private const double OverlapFactor = 0.2;
        private const double Pi = 3.141592653589793;
        private const double TwoPi = 6.283185307179586;
        private const double Epsilon = 1e-09;
        private const double HalfPi = 1.5707963267948966;
        private readonly Dictionary<ConnectorKey, ConnectorPaths> connectorMap = new Dictionary<ConnectorKey, ConnectorPaths>();

        //****************
        //* Constructors *
        //****************
        #region Constructors
        protected InfillHelperPlastic()
        {

        }

        public InfillHelperPlastic(InfillHelperUtil infillHelperUtil)
        {
            infillUtil = infillHelperUtil;
        }
        #endregion

        //************************
        //* Public methods
        //************************
        #region Public methods
        public List<List<Segment>> GetZigZagInfill(List<List<IntPoint>> areaOutlines, long ewum, int infillPercent,
            double angle, long infillExtendIntoPerimeters, int layerIndex, double infillLayerHeight, long absoluteZUM)

        {
            // Spacing grows as density falls: ewum 400 at 20 percent gives 400*100/20 = 2000. A
            // zero percent throws DivideByZeroException from the long division.
            int lineSpacing = (int)(ewum * 100L / infillPercent);
            return GetZigZagInfillPaths(areaOutlines, lineSpacing, angle, infillExtendIntoPerimeters, ewum);

        }

        public virtual List<List<Segment>> GetZigZagInfill(List<List<List<IntPoint>>> areaIslands, long ewum,
            int infillPercent, double angle, long infillExtendIntoPerimeters, int layerIndex, double infillLayerHeight,
            long absoluteZUM)
        {
            var res = new List<List<Segment>>();
            foreach (var areaOutLines in areaIslands)
            {
                // Null or empty islands are skipped. The results are flattened into one list, so
                // island boundaries are not kept.
                if (areaOutLines != null && areaOutLines.Any())
                {
                    List<List<Segment>> lineInfill = null;

                    lineInfill = GetZigZagInfill(areaOutLines, ewum, infillPercent, angle,
                        infillExtendIntoPerimeters, layerIndex, infillLayerHeight, absoluteZUM);

                    if (lineInfill != null && lineInfill.Any())
                        res.AddRange(lineInfill);
                }
            }
            return res;
        }

        public List<List<Segment>> GetZigZagInfillPaths(List<List<IntPoint>> areaOutlines, long lineSpacing,
            double angle, long infillExtendIntoPerimeters, long ewum, int offset = 0)
        {
            // The outlines are grown by a rounded offset when infill should reach into the
            // perimeters; otherwise they are copied, so the caller's outlines are not rotated by
            // the next step.
            var sourcePerimeters = (infillExtendIntoPerimeters != 0)
                ? PolygonHelper.OffsetRound(areaOutlines, infillExtendIntoPerimeters, 10, false)
                : PolygonHelper.Clone(areaOutlines);
            // Rotating by -(angle+90) brings the requested direction onto the axis the helper
            // fills along; the rotation by angle+90 near the end reverses it.
            PointMatrix matrix = new PointMatrix(-(angle + 90));
            PolygonHelper.ApplyMatrix(sourcePerimeters, matrix);
            List<List<IntPoint>> shortLines = infillUtil.GetLineInfillPathsPoints(sourcePerimeters, (long)lineSpacing,
                 offset, ewum, 0L);
            var lines = shortLines.Select(l => new Segment(l[0], l[1])).ToList();
            var segments = infillUtil.SortLines(lines, lineSpacing);
            // Each perimeter becomes a ring of edges, and the modulo joins the last point back to
            // the first, so 4 points give 4 edges.
            var sources = sourcePerimeters
                .Select(p => p.Select((pt, idx) => new Segment(pt, p[(idx + 1) % p.Count])).ToList())
                .ToList();
            var (closed, infill) = infillUtil.SplitIslandWithInnerInfills(sources, segments);

            var cache = new Dictionary<long, List<List<Segment>>>();
            for (int i = 0; i < infill.Count - 1; i++)
            {
                // A group is keyed by the X of its first segment's start; ConnectPolygons looks
                // connectors up by a segment's end X, so the two must match.
                long layerVerticalId = infill[i].First().StartPoint.X;

                // Parity of the column index: X=4000 with spacing 2000 gives 2, which is even, so
                // the flag is true, while X=2000 gives odd. A negative X such as -2000 gives -1 %
                // 2 = -1, which counts as odd.
                bool rightToLeft = layerVerticalId / lineSpacing % 2 == 0;
                var result = new List<List<Segment>>();
                for (int j = 0; j < infill[i].Count; j++)
                for (int k = 0; k < infill[i + 1].Count; k++)
                {
                    // Every segment pair of this group and the next is tried, and parity picks
                    // which of the two returned transitions is kept, so each column pair
                    // contributes connectors for one direction only.
                    var (result1, f, result2, t) =
                        infillUtil.GetTransitionBetweenSegments(infill[i][j], infill[i + 1][k], closed, (int)lineSpacing * 3);

                    if (!rightToLeft && result1)
                        result.Add(f);

                    if (rightToLeft && result2)
                        result.Add(t);

                }

                // Even groups are turned to run upward and odd groups downward, which makes
                // consecutive columns alternate.
                SetDirection(rightToLeft, infill[i]);

                // Very last one.
                if (i == infill.Count - 2)
                    SetDirection(infill[i + 1].First().StartPoint.X / lineSpacing % 2 == 0, infill[i + 1]);

                // Dictionary.Add throws ArgumentException if two groups share the same X key.
                if (result.Count != 0)
                    cache.Add(layerVerticalId, result);
            }

            // The segments are flattened in group order, so chaining starts from the first segment
            // of the first group.
            var connected = ConnectPolygons(cache, infill.SelectMany(s => s).ToList());
            for (int i = 0; i < connected.Count; i++)
            {
                connected[i] = PolygonHelper.ApplyMatrix(connected[i], new PointMatrix(angle + 90));
            }
            return connected;
        }

        /// <summary>
        /// true gives upward segments, false gives downward ones.
        /// </summary>
        public static void SetDirection(bool even, IList<Segment> segments)
        {
            switch (even)
            {
                case true:
                    SetEven(segments);
                    break;
                default:
                    SetOdd(segments);
                    break;
            }

        }

        /// <summary>
        /// Segments whose start lies above their end are flipped; horizontal segments are left as
        /// they are.
        /// </summary>
        public static void SetEven(IList<Segment> even)
        {
            if (even == null)
                return;

            for (int i = 0; i < even.Count; i++)
            {
                if (even[i].StartPoint.Y > even[i].EndPoint.Y)
                    even[i] = even[i].Flip();
            }
        }

        /// <summary>
        /// This mirrors SetEven: segments whose start lies below their end are flipped, so all of
        /// them run downward.
        /// </summary>
        public static void SetOdd(IList<Segment> odd)
        {
            if (odd == null)
                return;

            for (int i = 0; i < odd.Count; i++)
            {
                if (odd[i].StartPoint.Y < odd[i].EndPoint.Y)
                    odd[i] = odd[i].Flip();
            }
        }


        /// <summary>
        /// Segments are chained greedily: a segment is joined to the next only through a connector
        /// that starts exactly at its end point and a remaining line that starts exactly at the
        /// connector's end point.
        /// </summary>
        public List<List<Segment>> ConnectPolygons(IReadOnlyDictionary<long, List<List<Segment>>> connectors,
            ICollection<Segment> lines)
        {
            if (lines.Count == 0)
                return new List<List<Segment>>();


            var res = new List<List<Segment>>();
            var simple = new List<Segment>();
            var current = lines.First();

            while (true)
            {
                simple.Add(current);
                // Removal happens on the caller's collection, which is consumed as chains are
                // built.
                lines.Remove(current);

                if (lines.Count == 0)
                    break;

                var connector = connectors.ContainsKey(current.EndPoint.X)
                    ? connectors[current.EndPoint.X].FirstOrDefault(addition => addition.First().StartPoint == current.EndPoint)
                    : null;
                var next = connector != null
                    ? lines.FirstOrDefault(l => l.StartPoint == connector.Last().EndPoint)
                    : null;

                if (next != null)
                {
                    simple.AddRange(connector);
                }
                else
                {
                    // When no link is found, the chain is closed and a new one begins with the
                    // first remaining line in collection order.
                    res.Add(simple);
                    simple = new List<Segment>();
                }

                current = next ?? lines.First();
            }

            // The chain in progress when the lines run out is added here.
            if (simple.Count > 0)
                res.Add(simple);

            return res;
        }

        public virtual List<List<Segment>> GetGridInfill(List<List<List<IntPoint>>> areaIslands, long ewum,
            int infillPercent, double angle, long infillExtendIntoPerimeters, int layerIndex, double infillLayerHeight,
            long absoluteZUM)
        {
            var res = new List<List<Segment>>();
            foreach (var areaOutlines in areaIslands)
            {

                // Each island's paths are appended in island order.
                var lineInfill = (GetGridInfill(areaOutlines, ewum, infillPercent, angle, infillExtendIntoPerimeters, layerIndex, infillLayerHeight, absoluteZUM));
                if (lineInfill.Any())
                    res.AddRange(lineInfill);

            }
            return res;
        }
        public List<List<Segment>> GetGridInfill(List<List<IntPoint>> areaOutlines, long ewum,
            int infillPercent, double angle, long infillExtendIntoPerimeters, int layerIndex, double infillLayerHeight,
            long absoluteZUM)
        {

            // The cast happens before doubling: 400 at 20 percent gives 2000, then 4000, because
            // the two crossing passes together lay twice as many lines.
            int lineSpacing = (int)(ewum * 100L / infillPercent) * 2;
            var paths1 = areaOutlines.Any()
                ? infillUtil.GetLineInfillPaths(areaOutlines, lineSpacing, angle, infillExtendIntoPerimeters, ewum, 0, 0L)
                : null;

            // The second pass uses the angle plus 90 degrees, passed through RecalculateAngle, so
            // its lines cross those of the first.
            angle = InfillHelperUtil.RecalculateAngle(angle + 90);

            var paths2 = areaOutlines.Any()
                ? infillUtil.GetLineInfillPaths(areaOutlines, lineSpacing, angle, infillExtendIntoPerimeters, ewum, 0, 0L)
                : null;

            var results = new List<List<Segment>>();
            // Each grid segment becomes its own single-segment path, so grid lines are never
            // joined.
            if (paths1 != null)
                results.AddRange(paths1.Select(p => new List<Segment> { p }).ToList());

            if (paths2 != null)
                results.AddRange(paths2.Select(p => new List<Segment> { p }).ToList());

            return results;
        }
        #endregion
    }
}
