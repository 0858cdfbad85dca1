using System;
using System.Collections.Generic;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics.BoostVoronoiLib
{
    /// <summary>
    /// Delaunay triangulation of integer points (Bowyer-Watson), with exact orientation and in-circle
    /// tests in 128-bit integers. The points are enclosed in a large triangle of three extra vertices
    /// (indices <see cref="SuperVertex0"/>.. +2, placed after the input points).
    /// Coordinates must lie within 0..2^24; the triangles are counter-clockwise.
    /// </summary>
    internal sealed class DelaunayTriangulation
    {
        public const long MaxCoordinate = 1L << 24;

        private readonly long[] xs;
        private readonly long[] ys;

        // per triangle: vertices v0 v1 v2 (counter-clockwise) and the neighbour across edge (v[k], v[k+1])
        private int[] vertices = new int[0];
        private int[] neighbours = new int[0];
        private bool[] alive = new bool[0];
        private int[] marks = new int[0];
        private int triangleCount;
        private readonly Stack<int> freeTriangles = new Stack<int>();
        private int stamp;
        private int lastTriangle;

        public DelaunayTriangulation(IReadOnlyList<long> x, IReadOnlyList<long> y)
        {
            var n = x.Count;
            xs = new long[n + 3];
            ys = new long[n + 3];
            for (var i = 0; i < n; i++)
            {
                xs[i] = x[i];
                ys[i] = y[i];
            }

            PointCount = n;
            const long w = MaxCoordinate;
            xs[n] = -10 * w;
            ys[n] = -10 * w;
            xs[n + 1] = 20 * w;
            ys[n + 1] = -10 * w;
            xs[n + 2] = -10 * w;
            ys[n + 2] = 20 * w;
            EnsureCapacity(2 * n + 16);
            lastTriangle = NewTriangle(n, n + 1, n + 2);
            neighbours[0] = neighbours[1] = neighbours[2] = -1;
        }

        public int PointCount { get; }

        public int SuperVertex0 => PointCount;

        /// <summary>Number of triangle slots; dead slots are skipped by <see cref="IsAlive"/>.</summary>
        public int TriangleSlots => triangleCount;

        public bool IsAlive(int triangle) => alive[triangle];

        public int Vertex(int triangle, int k) => vertices[3 * triangle + k];

        /// <summary>The triangle across edge (v[k], v[k+1]), or -1.</summary>
        public int Neighbour(int triangle, int k) => neighbours[3 * triangle + k];

        public long X(int point) => xs[point];

        public long Y(int point) => ys[point];

        public bool IsSuperVertex(int point) => point >= PointCount;

        /// <summary>Inserts the points in the given order.</summary>
        public void Insert(IEnumerable<int> order)
        {
            foreach (var point in order)
                Insert(point);
        }

        /// <summary>Centre of the circle through the triangle's vertices.</summary>
        public (double X, double Y) Circumcenter(int triangle)
        {
            var a = vertices[3 * triangle];
            var b = vertices[3 * triangle + 1];
            var c = vertices[3 * triangle + 2];
            double bx = xs[b] - xs[a], by = ys[b] - ys[a];
            double cx = xs[c] - xs[a], cy = ys[c] - ys[a];
            var d = 2 * (bx * cy - by * cx);
            var b2 = bx * bx + by * by;
            var c2 = cx * cx + cy * cy;
            if (d == 0)
                return ((xs[a] + xs[b] + xs[c]) / 3.0, (ys[a] + ys[b] + ys[c]) / 3.0);
            var ux = (cy * b2 - by * c2) / d;
            var uy = (bx * c2 - cx * b2) / d;
            return (xs[a] + ux, ys[a] + uy);
        }

        private void Insert(int point)
        {
            var start = Locate(point);
            if (start < 0)
                return;

            // a point already in the triangulation is skipped
            for (var k = 0; k < 3; k++)
            {
                var v = vertices[3 * start + k];
                if (xs[v] == xs[point] && ys[v] == ys[point])
                    return;
            }

            // the cavity: the triangles whose circumcircle holds the point
            stamp += 2;
            var badMark = stamp;
            var goodMark = stamp + 1;
            var bad = new List<int> { start };
            marks[start] = badMark;
            var stack = new Stack<int>();
            stack.Push(start);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                for (var k = 0; k < 3; k++)
                {
                    var nb = neighbours[3 * t + k];
                    if (nb < 0 || marks[nb] == badMark || marks[nb] == goodMark)
                        continue;
                    if (InCircle(nb, point) > 0)
                    {
                        marks[nb] = badMark;
                        bad.Add(nb);
                        stack.Push(nb);
                    }
                    else
                    {
                        marks[nb] = goodMark;
                    }
                }
            }

            // its boundary edges, counter-clockwise as seen from inside
            var boundary = new List<(int A, int B, int Outer)>();
            foreach (var t in bad)
            {
                for (var k = 0; k < 3; k++)
                {
                    var nb = neighbours[3 * t + k];
                    if (nb >= 0 && marks[nb] == badMark)
                        continue;
                    boundary.Add((vertices[3 * t + k], vertices[3 * t + (k + 1) % 3], nb));
                }
            }

            foreach (var t in bad)
            {
                alive[t] = false;
                freeTriangles.Push(t);
            }

            var byStart = new Dictionary<int, int>(boundary.Count);
            var byEnd = new Dictionary<int, int>(boundary.Count);
            var created = new List<int>(boundary.Count);
            foreach (var (a, b, outer) in boundary)
            {
                var t = NewTriangle(a, b, point);
                neighbours[3 * t] = outer;
                if (outer >= 0)
                {
                    for (var k = 0; k < 3; k++)
                    {
                        if (vertices[3 * outer + k] == b && vertices[3 * outer + (k + 1) % 3] == a)
                        {
                            neighbours[3 * outer + k] = t;
                            break;
                        }
                    }
                }

                byStart[a] = t;
                byEnd[b] = t;
                created.Add(t);
            }

            foreach (var t in created)
            {
                var a = vertices[3 * t];
                var b = vertices[3 * t + 1];
                // edge (b, p) is shared with the triangle that starts at b, edge (p, a) with the one that ends at a
                neighbours[3 * t + 1] = byStart.TryGetValue(b, out var next) ? next : -1;
                neighbours[3 * t + 2] = byEnd.TryGetValue(a, out var previous) ? previous : -1;
            }

            lastTriangle = created.Count > 0 ? created[0] : lastTriangle;
        }

        /// <summary>A triangle that holds the point (on its boundary counts), found by walking.</summary>
        private int Locate(int point)
        {
            var t = lastTriangle;
            if (t < 0 || t >= triangleCount || !alive[t])
                t = FirstAlive();

            var maxSteps = 4 * triangleCount + 100;
            var turn = 0;
            for (var step = 0; step < maxSteps && t >= 0; step++)
            {
                var moved = false;
                for (var i = 0; i < 3; i++)
                {
                    var k = (i + turn) % 3;
                    var a = vertices[3 * t + k];
                    var b = vertices[3 * t + (k + 1) % 3];
                    if (Orient(a, b, point) < 0)
                    {
                        var nb = neighbours[3 * t + k];
                        if (nb < 0)
                            return -1;
                        t = nb;
                        moved = true;
                        break;
                    }
                }

                if (!moved)
                    return t;
                turn = (turn + 1) % 3;
            }

            // the walk did not end: search all triangles
            for (var i = 0; i < triangleCount; i++)
            {
                if (!alive[i])
                    continue;
                if (Orient(vertices[3 * i], vertices[3 * i + 1], point) >= 0
                    && Orient(vertices[3 * i + 1], vertices[3 * i + 2], point) >= 0
                    && Orient(vertices[3 * i + 2], vertices[3 * i], point) >= 0)
                    return i;
            }

            return -1;
        }

        private int FirstAlive()
        {
            for (var i = 0; i < triangleCount; i++)
                if (alive[i])
                    return i;
            return -1;
        }

        private int NewTriangle(int a, int b, int c)
        {
            int t;
            if (freeTriangles.Count > 0)
            {
                t = freeTriangles.Pop();
            }
            else
            {
                EnsureCapacity(triangleCount + 1);
                t = triangleCount++;
            }

            vertices[3 * t] = a;
            vertices[3 * t + 1] = b;
            vertices[3 * t + 2] = c;
            neighbours[3 * t] = neighbours[3 * t + 1] = neighbours[3 * t + 2] = -1;
            alive[t] = true;
            marks[t] = 0;
            return t;
        }

        private void EnsureCapacity(int triangles)
        {
            if (alive.Length >= triangles)
                return;
            var size = Math.Max(triangles, alive.Length * 2);
            Array.Resize(ref vertices, 3 * size);
            Array.Resize(ref neighbours, 3 * size);
            Array.Resize(ref alive, size);
            Array.Resize(ref marks, size);
        }

        /// <summary>Sign of the turn a -> b -> c: 1 left, -1 right, 0 straight (exact).</summary>
        private int Orient(int a, int b, int c)
        {
            var value = (Int128)(xs[b] - xs[a]) * (ys[c] - ys[a]) - (Int128)(ys[b] - ys[a]) * (xs[c] - xs[a]);
            return value.CompareTo(Int128.Zero);
        }

        /// <summary>Positive when the point lies strictly inside the circumcircle of the (counter-clockwise) triangle.</summary>
        private int InCircle(int triangle, int point)
        {
            var a = vertices[3 * triangle];
            var b = vertices[3 * triangle + 1];
            var c = vertices[3 * triangle + 2];
            long adx = xs[a] - xs[point], ady = ys[a] - ys[point];
            long bdx = xs[b] - xs[point], bdy = ys[b] - ys[point];
            long cdx = xs[c] - xs[point], cdy = ys[c] - ys[point];
            var alift = (Int128)adx * adx + (Int128)ady * ady;
            var blift = (Int128)bdx * bdx + (Int128)bdy * bdy;
            var clift = (Int128)cdx * cdx + (Int128)cdy * cdy;
            var ab = (Int128)adx * bdy - (Int128)bdx * ady;
            var bc = (Int128)bdx * cdy - (Int128)cdx * bdy;
            var ca = (Int128)cdx * ady - (Int128)adx * cdy;
            var det = alift * bc + blift * ca + clift * ab;
            return det.CompareTo(Int128.Zero);
        }
    }
}
