// Stand-in for devDept Eyeshot (a CAD system and renderer that can't be had here).
// devDept.Eyeshot.Entities: Mesh, an indexed triangle mesh (vertices and triangles are real data:
// transforms move them, boxes and sections are computed from them, STL is written from them),
// with the primitive builders and the plane section the project calls.
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>A triangle as three indices into Mesh.Vertices.</summary>
    public class IndexTriangle : ICloneable
    {
        public int V1 { get; set; }
        public int V2 { get; set; }
        public int V3 { get; set; }

        public IndexTriangle(int v1, int v2, int v3)
        {
            V1 = v1;
            V2 = v2;
            V3 = v3;
        }

        public virtual object Clone() => MemberwiseClone();

        /// <summary>Reverses the winding (V2 and V3 swap).</summary>
        internal virtual void Flip()
        {
            (V2, V3) = (V3, V2);
        }
    }

    /// <summary>A triangle that also carries three vertex-normal indices.</summary>
    public class SmoothTriangle : IndexTriangle
    {
        public int N1 { get; set; }
        public int N2 { get; set; }
        public int N3 { get; set; }

        public SmoothTriangle(int v1, int v2, int v3, int n1, int n2, int n3)
            : base(v1, v2, v3)
        {
            N1 = n1;
            N2 = n2;
            N3 = n3;
        }

        internal override void Flip()
        {
            base.Flip();
            (N2, N3) = (N3, N2);
        }
    }

    /// <summary>An indexed triangle mesh. A transformation with negative determinant (a mirror)
    /// also reverses the triangles' winding, so faces keep pointing outwards.</summary>
    public class Mesh : Entity
    {
        public enum natureType
        {
            Smooth,
            RichSmooth,
        }

        public enum edgeStyleType
        {
            Sharp,
        }

        private readonly natureType _nature;

        public Point3D[] Vertices { get; set; }
        public IndexTriangle[] Triangles { get; set; }

        /// <summary>Angle (radians) under which neighbouring faces are shaded smooth; display only.</summary>
        public double SmoothingAngle { get; set; }

        /// <summary>A mesh with room for the given numbers of vertices and triangles (to be filled in).</summary>
        public Mesh(int vertexCount, int triangleCount, natureType meshNature)
        {
            Vertices = new Point3D[vertexCount];
            Triangles = new IndexTriangle[triangleCount];
            _nature = meshNature;
        }

        internal Mesh(List<Point3D> vertices, List<IndexTriangle> triangles, natureType meshNature)
        {
            Vertices = vertices.ToArray();
            Triangles = triangles.ToArray();
            _nature = meshNature;
        }

        internal override IEnumerable<Point3D> BoxPoints() => Vertices;

        internal override void TransformGeometry(Transformation xform)
        {
            Vertices = Vertices.Select(xform.Apply).ToArray();
            if (xform.Determinant3 < 0)
            {
                foreach (IndexTriangle t in Triangles)
                    t?.Flip();
            }
        }

        internal override void CopyGeometryFrom(Entity source)
        {
            var mesh = (Mesh)source;
            Vertices = mesh.Vertices.Select(p => p == null ? null : new Point3D(p.X, p.Y, p.Z)).ToArray();
            Triangles = mesh.Triangles.Select(t => (IndexTriangle)t?.Clone()).ToArray();
        }

        /// <summary>The closed polylines where the plane cuts the mesh (one per loop; open where the mesh is open).
        /// A vertex lying on the plane counts as above it.</summary>
        public ICurve[] Section(Plane plane, double tolerance)
        {
            double[] d = Vertices.Select(v => v == null ? 0 : plane.SignedDistance(v)).ToArray();
            var segments = new List<((int, int) a, (int, int) b)>();
            foreach (IndexTriangle t in Triangles)
            {
                if (t == null)
                    continue;
                int[] v = { t.V1, t.V2, t.V3 };
                var crossings = new List<(int, int)>(2);
                for (int k = 0; k < 3; k++)
                {
                    int i = v[k], j = v[(k + 1) % 3];
                    if ((d[i] >= 0) != (d[j] >= 0))
                        crossings.Add(i < j ? (i, j) : (j, i));
                }
                if (crossings.Count == 2)
                    segments.Add((crossings[0], crossings[1]));
            }

            Point3D PointOnEdge((int i, int j) e)
            {
                Point3D p = Vertices[e.i], q = Vertices[e.j];
                double s = d[e.i] / (d[e.i] - d[e.j]);
                return new Point3D(p.X + s * (q.X - p.X), p.Y + s * (q.Y - p.Y), p.Z + s * (q.Z - p.Z));
            }

            // chain the segments through their shared edges
            var byEdge = new Dictionary<(int, int), List<int>>();
            for (int s = 0; s < segments.Count; s++)
            {
                foreach ((int, int) e in new[] { segments[s].a, segments[s].b })
                {
                    if (!byEdge.TryGetValue(e, out List<int> list))
                        byEdge[e] = list = new List<int>(2);
                    list.Add(s);
                }
            }
            var used = new bool[segments.Count];
            var result = new List<ICurve>();
            for (int s0 = 0; s0 < segments.Count; s0++)
            {
                if (used[s0])
                    continue;
                used[s0] = true;
                var chain = new LinkedList<(int, int)>();
                chain.AddLast(segments[s0].a);
                chain.AddLast(segments[s0].b);
                foreach (bool forward in new[] { true, false })
                {
                    while (true)
                    {
                        (int, int) end = forward ? chain.Last.Value : chain.First.Value;
                        int next = byEdge[end].FirstOrDefault(s => !used[s], -1);
                        if (next < 0)
                            break;
                        used[next] = true;
                        (int, int) other = segments[next].a == end ? segments[next].b : segments[next].a;
                        if (forward)
                            chain.AddLast(other);
                        else
                            chain.AddFirst(other);
                    }
                }
                result.Add(new LinearPath(chain.Select(PointOnEdge).ToList()));
            }
            return result.ToArray();
        }

        /// <summary>A cone or frustum from baseCenter (radius baseRadius) to topCenter (radius topRadius);
        /// a zero radius makes an apex.</summary>
        public static Mesh CreateCone(double baseRadius, double topRadius, Point3D baseCenter, Point3D topCenter, int slices)
        {
            Vector3D axis = new Vector3D(baseCenter, topCenter);
            double h = axis.Length;
            var profile = new List<(double r, double h)> { (0, 0), (baseRadius, 0), (topRadius, h), (0, h) };
            return Revolve(profile, baseCenter, axis, slices);
        }

        /// <summary>A box with one corner at the origin and the opposite one at (width, depth, height).</summary>
        public static Mesh CreateBox(double width, double depth, double height)
        {
            var v = new List<Point3D>();
            for (int k = 0; k < 8; k++)
                v.Add(new Point3D((k & 1) == 0 ? 0 : width, (k & 2) == 0 ? 0 : depth, (k & 4) == 0 ? 0 : height));
            int[][] quads =
            {
                new[] { 0, 2, 3, 1 }, // bottom (z = 0), seen from below
                new[] { 4, 5, 7, 6 }, // top
                new[] { 0, 1, 5, 4 }, // y = 0
                new[] { 2, 6, 7, 3 }, // y = depth
                new[] { 0, 4, 6, 2 }, // x = 0
                new[] { 1, 3, 7, 5 }, // x = width
            };
            var t = new List<IndexTriangle>();
            foreach (int[] q in quads)
            {
                t.Add(new IndexTriangle(q[0], q[1], q[2]));
                t.Add(new IndexTriangle(q[0], q[2], q[3]));
            }
            return new Mesh(v, t, natureType.Smooth);
        }

        /// <summary>A torus about the Z axis, centred at the origin.</summary>
        public static Mesh CreateTorus(double majorRadius, double minorRadius, int slices, int sides)
        {
            slices = Math.Max(slices, 3);
            sides = Math.Max(sides, 3);
            var v = new List<Point3D>();
            var t = new List<IndexTriangle>();
            for (int i = 0; i < slices; i++)
            {
                double a = 2 * Math.PI * i / slices;
                for (int j = 0; j < sides; j++)
                {
                    double b = 2 * Math.PI * j / sides;
                    double r = majorRadius + minorRadius * Math.Cos(b);
                    v.Add(new Point3D(r * Math.Cos(a), r * Math.Sin(a), minorRadius * Math.Sin(b)));
                }
            }
            for (int i = 0; i < slices; i++)
            {
                for (int j = 0; j < sides; j++)
                {
                    int p = i * sides + j, q = i * sides + (j + 1) % sides;
                    int r = (i + 1) % slices * sides + j, s = (i + 1) % slices * sides + (j + 1) % sides;
                    t.Add(new IndexTriangle(p, r, s));
                    t.Add(new IndexTriangle(p, s, q));
                }
            }
            return Outward(new Mesh(v, t, natureType.Smooth));
        }

        /// <summary>An arrow from basePoint along direction: a shaft (cylinder) then a head (cone) whose tip is at
        /// basePoint + direction * (shaftLength + headLength).</summary>
        public static Mesh CreateArrow(Point3D basePoint, Vector3D direction, double shaftRadius, double shaftLength,
            double headRadius, double headLength, int slices, natureType meshNature, edgeStyleType edgeStyle)
        {
            var profile = new List<(double r, double h)>
            {
                (0, 0), (shaftRadius, 0), (shaftRadius, shaftLength), (headRadius, shaftLength), (0, shaftLength + headLength),
            };
            Vector3D u = direction.Normalized();
            double len = shaftLength + headLength;
            return Revolve(profile, basePoint, new Vector3D(u.X * len, u.Y * len, u.Z * len), slices);
        }

        /// <summary>The closed surface swept by a profile of (radius, height) pairs turned about axis
        /// (from origin; heights are measured along it). Rings of radius 0 are single pole vertices.</summary>
        private static Mesh Revolve(List<(double r, double h)> profile, Point3D origin, Vector3D axis, int slices)
        {
            slices = Math.Max(slices, 3);
            var plane = new Plane(origin, axis.Length == 0 ? Vector3D.AxisZ : axis);
            Vector3D n = plane.AxisZ;
            var v = new List<Point3D>();
            var rings = new List<int[]>();
            foreach ((double r, double h) in profile)
            {
                Point3D c = new Point3D(origin.X + n.X * h, origin.Y + n.Y * h, origin.Z + n.Z * h);
                int[] ring;
                if (r == 0)
                {
                    ring = new[] { v.Count };
                    v.Add(c);
                }
                else
                {
                    ring = new int[slices];
                    for (int k = 0; k < slices; k++)
                    {
                        double a = 2 * Math.PI * k / slices;
                        Point3D p = plane.PointAt(r * Math.Cos(a), r * Math.Sin(a));
                        ring[k] = v.Count;
                        v.Add(new Point3D(p.X + n.X * h, p.Y + n.Y * h, p.Z + n.Z * h));
                    }
                }
                rings.Add(ring);
            }
            var t = new List<IndexTriangle>();
            for (int i = 0; i + 1 < rings.Count; i++)
            {
                int[] a = rings[i], b = rings[i + 1];
                if (a.Length == 1 && b.Length == 1)
                    continue;
                for (int k = 0; k < slices; k++)
                {
                    int k1 = (k + 1) % slices;
                    if (a.Length == 1)
                        t.Add(new IndexTriangle(a[0], b[k1], b[k]));
                    else if (b.Length == 1)
                        t.Add(new IndexTriangle(a[k], a[k1], b[0]));
                    else
                    {
                        t.Add(new IndexTriangle(a[k], a[k1], b[k1]));
                        t.Add(new IndexTriangle(a[k], b[k1], b[k]));
                    }
                }
            }
            return Outward(new Mesh(v, t, natureType.Smooth));
        }

        /// <summary>Turns a closed mesh's triangles so that its signed volume is positive (faces point out).</summary>
        private static Mesh Outward(Mesh mesh)
        {
            double volume = 0;
            foreach (IndexTriangle t in mesh.Triangles)
            {
                Point3D a = mesh.Vertices[t.V1], b = mesh.Vertices[t.V2], c = mesh.Vertices[t.V3];
                volume += Vector3D.Dot(a, Vector3D.Cross(b, c));
            }
            if (volume < 0)
            {
                foreach (IndexTriangle t in mesh.Triangles)
                    t.Flip();
            }
            return mesh;
        }
    }
}
