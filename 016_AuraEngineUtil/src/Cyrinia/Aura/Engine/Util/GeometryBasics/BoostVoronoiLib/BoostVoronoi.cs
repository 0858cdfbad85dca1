using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Engine.Util.GeometryBasics.BoostVoronoiLib.Outputs;
using MSClipperLib;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics.BoostVoronoiLib
{
    /// <summary>
    /// Voronoi diagram of line segments (the sites are the input segments and their end points, as in
    /// Boost.Polygon's voronoi), with half-edges, twins and cells.
    /// <para>
    /// It is built from a dense sampling: every segment is cut into sample points (spaced at most
    /// <see cref="MaxSampleSpacing"/>, closer and closer towards its ends), the end points are samples of
    /// their own, and the Delaunay triangulation of all samples is computed with exact predicates. Its
    /// dual, with the cells of the samples of one site merged, is the Voronoi diagram of the segments:
    /// a Delaunay triangle whose corners belong to three different sites is a Voronoi vertex, and the
    /// chain of triangles between two such vertices whose corners belong to the same two sites is one
    /// Voronoi edge. Vertices lie within about spacing^2 / (8 * local width) of the exact ones; edges
    /// between a point and a segment (parabolic arcs) are given by their two end vertices, as Boost does.
    /// Input segments must not cross one another (they may share end points).
    /// </para>
    /// </summary>
    public class BoostVoronoi
    {
        /// <summary>Largest distance (microns) between two samples of a segment.</summary>
        private const double MaxSampleSpacing = 20;

        /// <summary>Sample distance (microns) from a segment end; it doubles up to the spacing.</summary>
        private const double FirstSampleDistance = 1;

        /// <summary>At most this many samples: the spacing grows for very long inputs.</summary>
        private const int MaxSamples = 400_000;

        private readonly List<Segment> inputSegments = new List<Segment>();
        private readonly List<Edge> edges = new List<Edge>();
        private readonly List<Vertex> vertices = new List<Vertex>();
        private readonly List<Cell> cells = new List<Cell>();

        public void AddSegment(Segment segment)
        {
            if (segment != null)
                inputSegments.Add(segment);
        }

        /// <summary>The half-edges of the diagram (each edge and its twin).</summary>
        public List<Edge> GetEdges()
        {
            return edges;
        }

        /// <summary>Builds the diagram of the segments added so far.</summary>
        public void Construct()
        {
            edges.Clear();
            vertices.Clear();
            cells.Clear();
            if (inputSegments.Count == 0)
                return;

            var sites = BuildSites();
            if (sites.Count < 2)
                return;

            // scaled integer frame: origin at the minimum corner, 1/16 micron where the size allows
            long minX = long.MaxValue, minY = long.MaxValue, maxX = long.MinValue, maxY = long.MinValue;
            foreach (var segment in inputSegments)
            {
                foreach (var p in new[] { segment.StartPoint, segment.EndPoint })
                {
                    minX = Math.Min(minX, p.X);
                    minY = Math.Min(minY, p.Y);
                    maxX = Math.Max(maxX, p.X);
                    maxY = Math.Max(maxY, p.Y);
                }
            }

            var extent = Math.Max(1, Math.Max(maxX - minX, maxY - minY));
            var scale = Math.Min(16.0, DelaunayTriangulation.MaxCoordinate / (double)extent);
            var z = inputSegments[0].StartPoint.Z;

            var (sampleX, sampleY, sampleSite) = BuildSamples(sites, minX, minY, scale);
            if (sampleX.Count < 3)
                return;

            var triangulation = new DelaunayTriangulation(sampleX, sampleY);
            triangulation.Insert(InsertionOrder(sampleX, sampleY));

            BuildDiagram(triangulation, sampleSite, sites, minX, minY, scale, z);
        }

        #region sites and samples

        private sealed class Site
        {
            public Segment Segment;
            public IntPoint Point;
            public int StartSite = -1;
            public int EndSite = -1;
            public Cell Cell;

            public bool IsSegment => Segment != null;
        }

        private List<Site> BuildSites()
        {
            var sites = new List<Site>();
            var pointSites = new Dictionary<(long, long), int>();

            int PointSite(IntPoint p, CellSourceCategory category)
            {
                if (pointSites.TryGetValue((p.X, p.Y), out var index))
                    return index;
                index = sites.Count;
                sites.Add(new Site { Point = p, Cell = new Cell(null, p, category) });
                pointSites.Add((p.X, p.Y), index);
                return index;
            }

            foreach (var segment in inputSegments)
            {
                var start = PointSite(segment.StartPoint, CellSourceCategory.SegmentStartPoint);
                var end = PointSite(segment.EndPoint, CellSourceCategory.SegmentEndPoint);
                if (start == end)
                    continue;
                sites.Add(new Site
                {
                    Segment = segment,
                    StartSite = start,
                    EndSite = end,
                    Cell = new Cell(segment, null, CellSourceCategory.InitialSegment)
                });
            }

            foreach (var site in sites)
                cells.Add(site.Cell);
            return sites;
        }

        private static (List<long> X, List<long> Y, List<int> Site) BuildSamples(List<Site> sites, long minX, long minY, double scale)
        {
            var xs = new List<long>();
            var ys = new List<long>();
            var owner = new List<int>();
            var taken = new HashSet<(long, long)>();

            void Add(double x, double y, int site)
            {
                var sx = (long)Math.Round((x - minX) * scale);
                var sy = (long)Math.Round((y - minY) * scale);
                if (!taken.Add((sx, sy)))
                    return;
                xs.Add(sx);
                ys.Add(sy);
                owner.Add(site);
            }

            // end points first: where a segment sample falls on one, the point keeps it
            for (var i = 0; i < sites.Count; i++)
                if (!sites[i].IsSegment)
                    Add(sites[i].Point.X, sites[i].Point.Y, i);

            var totalLength = sites.Where(s => s.IsSegment).Sum(s => Math.Sqrt(LengthSquared(s.Segment)));
            var spacing = Math.Max(MaxSampleSpacing, totalLength / MaxSamples);

            for (var i = 0; i < sites.Count; i++)
            {
                var site = sites[i];
                if (!site.IsSegment)
                    continue;

                var a = site.Segment.StartPoint;
                var b = site.Segment.EndPoint;
                var length = Math.Sqrt(LengthSquared(site.Segment));
                foreach (var d in SampleDistances(length, spacing))
                {
                    var t = d / length;
                    Add(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t, i);
                }
            }

            return (xs, ys, owner);
        }

        /// <summary>Distances from the start of a segment of the given length to its inner samples.</summary>
        private static IEnumerable<double> SampleDistances(double length, double spacing)
        {
            var distances = new List<double>();
            if (length <= 2 * FirstSampleDistance)
            {
                distances.Add(length / 2);
                return distances;
            }

            var count = Math.Max(1, (int)Math.Ceiling(length / spacing));
            for (var k = 1; k < count; k++)
                distances.Add(k * length / count);

            var uniform = length / count;
            for (var d = FirstSampleDistance; d < uniform && d < length / 2; d *= 2)
            {
                distances.Add(d);
                distances.Add(length - d);
            }

            distances.Sort();
            var result = new List<double>(distances.Count);
            var last = 0.0;
            foreach (var d in distances)
            {
                if (d - last < FirstSampleDistance / 2 || length - d < FirstSampleDistance / 2)
                    continue;
                result.Add(d);
                last = d;
            }

            return result;
        }

        private static double LengthSquared(Segment segment)
        {
            var dx = (double)(segment.EndPoint.X - segment.StartPoint.X);
            var dy = (double)(segment.EndPoint.Y - segment.StartPoint.Y);
            return dx * dx + dy * dy;
        }

        /// <summary>
        /// Random rounds of growing size, each in Hilbert-curve order: short walks, small cavities.
        /// The order is fixed for the same input.
        /// </summary>
        private static List<int> InsertionOrder(List<long> xs, List<long> ys)
        {
            var n = xs.Count;
            var order = Enumerable.Range(0, n).ToArray();
            var random = new Random(20250101);
            for (var i = n - 1; i > 0; i--)
            {
                var j = random.Next(i + 1);
                (order[i], order[j]) = (order[j], order[i]);
            }

            var keys = new long[n];
            for (var i = 0; i < n; i++)
                keys[i] = HilbertKey(xs[i] >> 8, ys[i] >> 8, 16);

            var result = new List<int>(n);
            var start = 0;
            var end = Math.Min(n, 64);
            while (start < n)
            {
                var round = order.Skip(start).Take(end - start).OrderBy(i => keys[i]).ToList();
                result.AddRange(round);
                start = end;
                end = Math.Min(n, end * 2);
            }

            return result;
        }

        private static long HilbertKey(long x, long y, int order)
        {
            long d = 0;
            var n = 1L << order;
            x = Math.Clamp(x, 0, n - 1);
            y = Math.Clamp(y, 0, n - 1);
            for (var s = n / 2; s > 0; s /= 2)
            {
                var rx = (x & s) > 0 ? 1L : 0L;
                var ry = (y & s) > 0 ? 1L : 0L;
                d += s * s * ((3 * rx) ^ ry);
                if (ry == 0)
                {
                    if (rx == 1)
                    {
                        x = s - 1 - x;
                        y = s - 1 - y;
                    }

                    (x, y) = (y, x);
                }
            }

            return d;
        }

        #endregion

        #region diagram

        private void BuildDiagram(DelaunayTriangulation dt, List<int> sampleSite, List<Site> sites, long minX, long minY, double scale, long z)
        {
            var slots = dt.TriangleSlots;
            int SiteOf(int point) => dt.IsSuperVertex(point) ? -1 - (point - dt.SuperVertex0) : sampleSite[point];

            // terminal triangles (corners from three sites) are the vertices of the diagram
            var terminal = new bool[slots];
            var finite = new bool[slots];
            var vertexOf = new Vertex[slots];
            for (var t = 0; t < slots; t++)
            {
                if (!dt.IsAlive(t))
                    continue;
                int s0 = SiteOf(dt.Vertex(t, 0)), s1 = SiteOf(dt.Vertex(t, 1)), s2 = SiteOf(dt.Vertex(t, 2));
                terminal[t] = s0 != s1 && s1 != s2 && s0 != s2;
                finite[t] = s0 >= 0 && s1 >= 0 && s2 >= 0;
                if (!terminal[t] || !finite[t])
                    continue;

                var point = SnappedVertex(sites, s0, s1, s2);
                if (point == null)
                {
                    var (cx, cy) = dt.Circumcenter(t);
                    point = new IntPoint((long)Math.Round(minX + cx / scale), (long)Math.Round(minY + cy / scale), z);
                }

                vertexOf[t] = new Vertex(point.Value, vertices.Count);
                vertices.Add(vertexOf[t]);
            }

            // one edge per chain of triangles between two terminal triangles
            var outgoing = new Edge[3 * slots];
            var incoming = new Edge[3 * slots];
            var done = new bool[3 * slots];
            for (var t = 0; t < slots; t++)
            {
                if (!dt.IsAlive(t) || !terminal[t])
                    continue;

                for (var k = 0; k < 3; k++)
                {
                    if (done[3 * t + k])
                        continue;
                    done[3 * t + k] = true;

                    var a = dt.Vertex(t, k);
                    var b = dt.Vertex(t, (k + 1) % 3);
                    int siteA = SiteOf(a), siteB = SiteOf(b);
                    if (siteA < 0 || siteB < 0 || siteA == siteB)
                        continue;

                    var (end, endSlot) = FollowChain(dt, SiteOf, t, k, slots);
                    if (end < 0)
                        continue;
                    done[3 * end + endSlot] = true;

                    // leaving t across edge (a, b): the cell of b lies on the left
                    var edge = new Edge { Cell = sites[siteB].Cell, StartVertex = vertexOf[t], EndVertex = vertexOf[end] };
                    var twin = new Edge { Cell = sites[siteA].Cell, StartVertex = vertexOf[end], EndVertex = vertexOf[t] };
                    edge.TwinEdge = twin;
                    twin.TwinEdge = edge;
                    edge.IsFinite = twin.IsFinite = finite[t] && finite[end];
                    edge.IsPrimary = twin.IsPrimary = IsPrimary(sites, siteA, siteB);
                    edges.Add(edge);
                    edges.Add(twin);

                    outgoing[3 * t + k] = edge;
                    incoming[3 * t + k] = twin;
                    incoming[3 * end + endSlot] = edge;
                    outgoing[3 * end + endSlot] = twin;
                }
            }

            // around a vertex, counter-clockwise cells p0 p1 p2: in the cell of p(i) the edge that comes in
            // across (p(i), p(i+1)) goes on with the edge that leaves across (p(i-1), p(i))
            for (var t = 0; t < slots; t++)
            {
                if (!dt.IsAlive(t) || !terminal[t])
                    continue;
                for (var i = 0; i < 3; i++)
                {
                    var inEdge = incoming[3 * t + i];
                    var outEdge = outgoing[3 * t + (i + 2) % 3];
                    if (inEdge == null || outEdge == null || inEdge.Cell != outEdge.Cell)
                        continue;
                    inEdge.Next = outEdge;
                    outEdge.Previous = inEdge;
                }
            }

            // an open cell goes on from the edge that runs out to infinity to the one that comes back
            foreach (var group in edges.GroupBy(e => e.Cell))
            {
                var open = group.Where(e => e.Next == null).ToList();
                var back = group.Where(e => e.Previous == null).ToList();
                if (open.Count == 1 && back.Count == 1)
                {
                    open[0].Next = back[0];
                    back[0].Previous = open[0];
                }
            }
        }

        /// <summary>
        /// From terminal triangle t across its edge k through the triangles whose corners belong to the
        /// same two sites, to the next terminal triangle and the edge by which it is entered.
        /// </summary>
        private static (int Triangle, int Slot) FollowChain(DelaunayTriangulation dt, Func<int, int> siteOf, int t, int k, int slots)
        {
            var current = t;
            var edge = k;
            for (var step = 0; step <= slots; step++)
            {
                var a = dt.Vertex(current, edge);
                var b = dt.Vertex(current, (edge + 1) % 3);
                var next = dt.Neighbour(current, edge);
                if (next < 0)
                    return (-1, -1);

                var entry = -1;
                for (var j = 0; j < 3; j++)
                {
                    if (dt.Vertex(next, j) == b && dt.Vertex(next, (j + 1) % 3) == a)
                    {
                        entry = j;
                        break;
                    }
                }

                if (entry < 0)
                    return (-1, -1);

                int s0 = siteOf(dt.Vertex(next, 0)), s1 = siteOf(dt.Vertex(next, 1)), s2 = siteOf(dt.Vertex(next, 2));
                if (s0 != s1 && s1 != s2 && s0 != s2)
                    return (next, entry);

                var exit = -1;
                for (var j = 0; j < 3; j++)
                {
                    if (j == entry)
                        continue;
                    if (siteOf(dt.Vertex(next, j)) != siteOf(dt.Vertex(next, (j + 1) % 3)))
                    {
                        exit = j;
                        break;
                    }
                }

                if (exit < 0)
                    return (-1, -1);

                current = next;
                edge = exit;
            }

            return (-1, -1);
        }

        /// <summary>
        /// The vertex of a point and the two segments that end at it is the point itself.
        /// </summary>
        private static IntPoint? SnappedVertex(List<Site> sites, int s0, int s1, int s2)
        {
            foreach (var (p, q, r) in new[] { (s0, s1, s2), (s1, s2, s0), (s2, s0, s1) })
            {
                if (sites[p].IsSegment || !sites[q].IsSegment || !sites[r].IsSegment)
                    continue;
                if (EndsAt(sites[q], p) && EndsAt(sites[r], p))
                    return sites[p].Point;
            }

            return null;
        }

        private static bool EndsAt(Site segmentSite, int pointSite)
        {
            return segmentSite.StartSite == pointSite || segmentSite.EndSite == pointSite;
        }

        /// <summary>Secondary: between a segment and one of its own end points.</summary>
        private static bool IsPrimary(List<Site> sites, int siteA, int siteB)
        {
            var a = sites[siteA];
            var b = sites[siteB];
            if (a.IsSegment && !b.IsSegment)
                return !EndsAt(a, siteB);
            if (b.IsSegment && !a.IsSegment)
                return !EndsAt(b, siteA);
            return true;
        }

        #endregion
    }
}
