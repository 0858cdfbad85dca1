// Stand-in for geometry3Sharp: vector, index and quaternion types with only the members the repo calls.
namespace g3
{
    /// <summary>Double-precision 3D vector with mutable fields (the repo writes v.x, v.y, v.z).</summary>
    public struct Vector3d
    {
        public double x;
        public double y;
        public double z;

        public Vector3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3d Zero => new Vector3d(0, 0, 0);

        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3d operator /(Vector3d v, double d) => new Vector3d(v.x / d, v.y / d, v.z / d);

        internal static Vector3d Scale(Vector3d v, double s) => new Vector3d(v.x * s, v.y * s, v.z * s);
        internal static Vector3d Cross(Vector3d a, Vector3d b) =>
            new Vector3d(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        internal double LengthInternal => Math.Sqrt(x * x + y * y + z * z);
    }

    /// <summary>Single-precision 3D vector (vertex normals).</summary>
    public struct Vector3f
    {
        public float x;
        public float y;
        public float z;

        internal Vector3f(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        internal Vector3d ToVector3d() => new Vector3d(x, y, z);
        internal static Vector3f From(Vector3d v) => new Vector3f((float)v.x, (float)v.y, (float)v.z);
    }

    /// <summary>Double-precision 2D vector.</summary>
    public struct Vector2d
    {
        public double x;
        public double y;

        public Vector2d(double x, double y)
        {
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>Three vertex indices of a triangle, read through the indexer [0..2].</summary>
    public struct Index3i
    {
        internal int a;
        internal int b;
        internal int c;

        internal Index3i(int a, int b, int c)
        {
            this.a = a;
            this.b = b;
            this.c = c;
        }

        public int this[int i]
        {
            get
            {
                switch (i)
                {
                    case 0: return a;
                    case 1: return b;
                    case 2: return c;
                    default: throw new IndexOutOfRangeException("Index3i index must be 0, 1 or 2, was " + i);
                }
            }
        }
    }

    /// <summary>Unit quaternion for a rotation about an axis by an angle in degrees.</summary>
    public struct Quaterniond
    {
        internal double x;
        internal double y;
        internal double z;
        internal double w;

        public Quaterniond(Vector3d axis, double angleDeg)
        {
            double len = axis.LengthInternal;
            if (len == 0)
            {
                // No axis: identity rotation.
                x = y = z = 0;
                w = 1;
                return;
            }
            double half = angleDeg * Math.PI / 180.0 / 2.0;
            double s = Math.Sin(half) / len;
            x = axis.x * s;
            y = axis.y * s;
            z = axis.z * s;
            w = Math.Cos(half);
        }

        /// <summary>Rotates v: v + 2w(u x v) + 2 u x (u x v), u = vector part.</summary>
        internal Vector3d Rotate(Vector3d v)
        {
            var u = new Vector3d(x, y, z);
            Vector3d t = Vector3d.Scale(Vector3d.Cross(u, v), 2.0);
            return v + Vector3d.Scale(t, w) + Vector3d.Cross(u, t);
        }
    }
}
