// Stand-in for devDept Eyeshot (a CAD system and renderer that can't be had here).
// devDept.Geometry: points, vectors, 4x4 transformations (column vectors: (A * B) applies B first),
// mirror, planes and intervals, with the members the project calls. The arithmetic is real.

namespace devDept.Geometry
{
    /// <summary>A point in model space (mm). Mutable; equality compares coordinates.</summary>
    public class Point3D
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Point3D(double x, double y)
            : this(x, y, 0)
        {
        }

        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>The vector from the origin to this point.</summary>
        public Vector3D AsVector => new Vector3D(X, Y, Z);

        /// <summary>True when every coordinate is a finite number.</summary>
        public bool IsValid() => double.IsFinite(X) && double.IsFinite(Y) && double.IsFinite(Z);

        public static Point3D operator +(Point3D a, Point3D b) => new Point3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        /// <summary>The vector from b to a.</summary>
        public static Vector3D operator -(Point3D a, Point3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static Point3D operator /(Point3D p, double d) => new Point3D(p.X / d, p.Y / d, p.Z / d);

        public static bool operator ==(Point3D a, Point3D b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(Point3D a, Point3D b) => !(a == b);

        public override bool Equals(object obj) => obj is Point3D p && p.X == X && p.Y == Y && p.Z == Z;

        public override int GetHashCode() => HashCode.Combine(X, Y, Z);

        public override string ToString() => FormattableString.Invariant($"{X}, {Y}, {Z}");
    }

    /// <summary>A direction or displacement; a Point3D (a difference of points is a Vector3D).</summary>
    public class Vector3D : Point3D
    {
        public Vector3D(double x, double y, double z)
            : base(x, y, z)
        {
        }

        /// <summary>The vector from <paramref name="from"/> to <paramref name="to"/>.</summary>
        public Vector3D(Point3D from, Point3D to)
            : base(to.X - from.X, to.Y - from.Y, to.Z - from.Z)
        {
        }

        public static Vector3D AxisX => new Vector3D(1, 0, 0);
        public static Vector3D AxisY => new Vector3D(0, 1, 0);
        public static Vector3D AxisZ => new Vector3D(0, 0, 1);
        public static Vector3D AxisMinusZ => new Vector3D(0, 0, -1);

        public bool IsZero => X == 0 && Y == 0 && Z == 0;

        internal double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        internal Vector3D Normalized()
        {
            double l = Length;
            return l == 0 ? new Vector3D(0, 0, 0) : new Vector3D(X / l, Y / l, Z / l);
        }

        internal static double Dot(Point3D a, Point3D b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        internal static Vector3D Cross(Point3D a, Point3D b) =>
            new Vector3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
    }

    /// <summary>An affine transformation held as a 4x4 matrix acting on column vectors.</summary>
    public class Transformation
    {
        private readonly double[,] _m;

        internal Transformation(double[,] m)
        {
            _m = m;
        }

        /// <summary>The frame with the given origin and axes: maps (1,0,0) to xAxis etc., (0,0,0) to origin.</summary>
        public Transformation(Point3D origin, Vector3D xAxis, Vector3D yAxis, Vector3D zAxis)
            : this(new double[,]
            {
                { xAxis.X, yAxis.X, zAxis.X, origin.X },
                { xAxis.Y, yAxis.Y, zAxis.Y, origin.Y },
                { xAxis.Z, yAxis.Z, zAxis.Z, origin.Z },
                { 0, 0, 0, 1 },
            })
        {
        }

        /// <summary>A copy of the 4x4 matrix (row, column).</summary>
        public double[,] Matrix => (double[,])_m.Clone();

        public static Transformation CreateIdentity() => new Transformation(Identity());

        public static Transformation CreateTranslation(Vector3D v) => CreateTranslation(v.X, v.Y, v.Z);

        public static Transformation CreateTranslation(double dx, double dy, double dz)
        {
            double[,] m = Identity();
            m[0, 3] = dx;
            m[1, 3] = dy;
            m[2, 3] = dz;
            return new Transformation(m);
        }

        /// <summary>Rotation by angle (radians, right-handed) about an axis through the origin.</summary>
        public static Transformation CreateRotation(double angle, Vector3D axis) =>
            CreateRotation(angle, axis, new Point3D(0, 0, 0));

        /// <summary>Rotation by angle (radians, right-handed) about an axis through center.</summary>
        public static Transformation CreateRotation(double angle, Vector3D axis, Point3D center)
        {
            Vector3D u = axis.Normalized();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            double x = u.X, y = u.Y, z = u.Z;
            double[,] m =
            {
                { t * x * x + c, t * x * y - s * z, t * x * z + s * y, 0 },
                { t * x * y + s * z, t * y * y + c, t * y * z - s * x, 0 },
                { t * x * z - s * y, t * y * z + s * x, t * z * z + c, 0 },
                { 0, 0, 0, 1 },
            };
            // p' = R (p - c) + c
            for (int r = 0; r < 3; r++)
                m[r, 3] = (r == 0 ? center.X : r == 1 ? center.Y : center.Z)
                          - (m[r, 0] * center.X + m[r, 1] * center.Y + m[r, 2] * center.Z);
            return new Transformation(m);
        }

        internal static Transformation CreateScaling(double sx, double sy, double sz)
        {
            double[,] m = Identity();
            m[0, 0] = sx;
            m[1, 1] = sy;
            m[2, 2] = sz;
            return new Transformation(m);
        }

        /// <summary>The product: (a * b) applies b first, then a.</summary>
        public static Transformation operator *(Transformation a, Transformation b)
        {
            var m = new double[4, 4];
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                {
                    double sum = 0;
                    for (int k = 0; k < 4; k++)
                        sum += a._m[r, k] * b._m[k, c];
                    m[r, c] = sum;
                }
            return new Transformation(m);
        }

        internal Point3D Apply(Point3D p)
        {
            if (p is null)
                return null;
            double x = _m[0, 0] * p.X + _m[0, 1] * p.Y + _m[0, 2] * p.Z + _m[0, 3];
            double y = _m[1, 0] * p.X + _m[1, 1] * p.Y + _m[1, 2] * p.Z + _m[1, 3];
            double z = _m[2, 0] * p.X + _m[2, 1] * p.Y + _m[2, 2] * p.Z + _m[2, 3];
            return p is Vector3D ? new Vector3D(x, y, z) : new Point3D(x, y, z);
        }

        /// <summary>Applies only the linear part (no translation): for directions.</summary>
        internal Vector3D ApplyToVector(Point3D v) =>
            new Vector3D(_m[0, 0] * v.X + _m[0, 1] * v.Y + _m[0, 2] * v.Z,
                         _m[1, 0] * v.X + _m[1, 1] * v.Y + _m[1, 2] * v.Z,
                         _m[2, 0] * v.X + _m[2, 1] * v.Y + _m[2, 2] * v.Z);

        /// <summary>Determinant of the linear part; negative for a reflection.</summary>
        internal double Determinant3 =>
            _m[0, 0] * (_m[1, 1] * _m[2, 2] - _m[1, 2] * _m[2, 1])
            - _m[0, 1] * (_m[1, 0] * _m[2, 2] - _m[1, 2] * _m[2, 0])
            + _m[0, 2] * (_m[1, 0] * _m[2, 1] - _m[1, 1] * _m[2, 0]);

        private static double[,] Identity() => new double[,]
        {
            { 1, 0, 0, 0 },
            { 0, 1, 0, 0 },
            { 0, 0, 1, 0 },
            { 0, 0, 0, 1 },
        };
    }

    /// <summary>Reflection through a plane (through the plane's origin, across its normal).</summary>
    public class Mirror : Transformation
    {
        public Mirror(Plane plane)
            : base(Reflection(plane))
        {
        }

        private static double[,] Reflection(Plane plane)
        {
            Vector3D n = plane.AxisZ.Normalized();
            double[] nv = { n.X, n.Y, n.Z };
            var m = new double[4, 4];
            for (int r = 0; r < 3; r++)
                for (int c = 0; c < 3; c++)
                    m[r, c] = (r == c ? 1 : 0) - 2 * nv[r] * nv[c];
            // p' = p - 2 ((p - o) . n) n  =>  translation 2 (o . n) n
            double on = Vector3D.Dot(plane.Origin, n);
            for (int r = 0; r < 3; r++)
                m[r, 3] = 2 * on * nv[r];
            m[3, 3] = 1;
            return m;
        }
    }

    /// <summary>A plane: an origin and an orthonormal frame whose AxisZ is the normal.</summary>
    public class Plane
    {
        public Point3D Origin { get; }
        public Vector3D AxisX { get; }
        public Vector3D AxisY { get; }
        public Vector3D AxisZ { get; }

        /// <summary>The plane through origin with the given normal.</summary>
        public Plane(Point3D origin, Vector3D normal)
        {
            Origin = new Point3D(origin.X, origin.Y, origin.Z);
            AxisZ = normal.Normalized();
            // any unit vector perpendicular to the normal; for a Z normal it is X
            Vector3D helper = Math.Abs(AxisZ.X) < 0.9 ? Vector3D.AxisX : Vector3D.AxisY;
            AxisY = Vector3D.Cross(AxisZ, helper).Normalized();
            AxisX = Vector3D.Cross(AxisY, AxisZ).Normalized();
        }

        private Plane(Vector3D axisX, Vector3D axisY, Vector3D axisZ)
        {
            Origin = new Point3D(0, 0, 0);
            AxisX = axisX;
            AxisY = axisY;
            AxisZ = axisZ;
        }

        /// <summary>The XY plane (normal Z).</summary>
        public static Plane XY => new Plane(Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ);

        /// <summary>The YZ plane (normal X).</summary>
        public static Plane YZ => new Plane(Vector3D.AxisY, Vector3D.AxisZ, Vector3D.AxisX);

        /// <summary>The XZ plane (normal -Y, so that X, Z, normal is right-handed).</summary>
        public static Plane XZ => new Plane(Vector3D.AxisX, Vector3D.AxisZ, new Vector3D(0, -1, 0));

        /// <summary>The point at plane coordinates (u, v).</summary>
        internal Point3D PointAt(double u, double v) =>
            new Point3D(Origin.X + u * AxisX.X + v * AxisY.X,
                        Origin.Y + u * AxisX.Y + v * AxisY.Y,
                        Origin.Z + u * AxisX.Z + v * AxisY.Z);

        /// <summary>Signed distance of p from the plane along the normal.</summary>
        internal double SignedDistance(Point3D p) =>
            (p.X - Origin.X) * AxisZ.X + (p.Y - Origin.Y) * AxisZ.Y + (p.Z - Origin.Z) * AxisZ.Z;
    }

    /// <summary>A real interval [Min, Max] (e.g. the angle domain of an arc, radians).</summary>
    public class Interval
    {
        public double Min { get; }
        public double Max { get; }

        public Interval(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }

    /// <summary>An integer interval with both ends included.</summary>
    public struct IntInterval
    {
        public int Start { get; }
        public int End { get; }

        public IntInterval(int start, int end)
        {
            Start = start;
            End = end;
        }

        public override string ToString() => $"[{Start}, {End}]";
    }

    /// <summary>A curve; mesh sections are curves that are also entities.</summary>
    public interface ICurve
    {
    }
}
