// Stand-in for MSClipperLib (the Clipper 6 API as used by MatterSlice), a facade over Clipper2.
// IntPoint: the integer point (microns) the whole engine passes around. It carries a Z that
// Clipper2's Point64 lacks; the clipping classes convert at their boundary and restore Z.
// Geometry helpers (Length, DistanceTo, ...) are not here: they are the project's IntPointHelper.

namespace MSClipperLib
{
    public struct IntPoint : IEquatable<IntPoint>
    {
        public long X;
        public long Y;
        public long Z;

        public IntPoint(long x, long y)
        {
            X = x; Y = y; Z = 0;
        }

        public IntPoint(long x, long y, long z)
        {
            X = x; Y = y; Z = z;
        }

        // Doubles are cut toward zero, as the Clipper 6 IntPoint does.
        public IntPoint(double x, double y)
        {
            X = (long)x; Y = (long)y; Z = 0;
        }

        public IntPoint(double x, double y, double z)
        {
            X = (long)x; Y = (long)y; Z = (long)z;
        }

        public IntPoint(IntPoint pt)
        {
            X = pt.X; Y = pt.Y; Z = pt.Z;
        }

        /// <summary>Coordinates in millimetres (the fields are microns).</summary>
        public double xMM => X / 1000.0;
        public double yMM => Y / 1000.0;
        public double zMM => Z / 1000.0;

        public static IntPoint operator +(IntPoint a, IntPoint b) => new IntPoint(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public static IntPoint operator -(IntPoint a, IntPoint b) => new IntPoint(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static IntPoint operator *(IntPoint p, long factor) => new IntPoint(p.X * factor, p.Y * factor, p.Z * factor);

        public static IntPoint operator *(long factor, IntPoint p) => p * factor;

        public static IntPoint operator *(IntPoint p, double factor) =>
            new IntPoint((long)Math.Round(p.X * factor), (long)Math.Round(p.Y * factor), (long)Math.Round(p.Z * factor));

        public static IntPoint operator *(double factor, IntPoint p) => p * factor;

        public static IntPoint operator /(IntPoint p, long divisor) => new IntPoint(p.X / divisor, p.Y / divisor, p.Z / divisor);

        public static IntPoint operator /(IntPoint p, double divisor) =>
            new IntPoint((long)Math.Round(p.X / divisor), (long)Math.Round(p.Y / divisor), (long)Math.Round(p.Z / divisor));

        // Equality is on X and Y only, as in Clipper 6: Z is a passenger.
        public static bool operator ==(IntPoint a, IntPoint b) => a.X == b.X && a.Y == b.Y;

        public static bool operator !=(IntPoint a, IntPoint b) => !(a == b);

        public bool Equals(IntPoint other) => this == other;

        public override bool Equals(object obj) => obj is IntPoint other && this == other;

        public override int GetHashCode() => HashCode.Combine(X, Y);

        public override string ToString() => $"{X},{Y},{Z}";
    }
}
