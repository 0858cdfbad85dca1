// Stand-in for MSClipperLib (the Clipper 6 API as used by MatterSlice), a facade over Clipper2.
// Conversion between IntPoint and Clipper2's Point64 (which has no Z), and the Z restore:
// an output vertex gets the Z of the input vertex at the same X,Y; a new vertex (an
// intersection, an offset corner) gets the inputs' Z when they all share one, otherwise
// (clipping only) the Z interpolated along the nearest input edge, otherwise 0.

using Clipper2Lib;

namespace MSClipperLib
{
    internal sealed class ZMap
    {
        private readonly Dictionary<(long, long), long> byXY = new Dictionary<(long, long), long>();
        private readonly List<(List<IntPoint> path, bool closed)> inputs = new List<(List<IntPoint>, bool)>();
        private bool any;
        private bool uniform = true;
        private long uniformZ;

        public void Add(List<IntPoint> path, bool closed)
        {
            inputs.Add((path, closed));
            foreach (IntPoint p in path)
            {
                byXY.TryAdd((p.X, p.Y), p.Z);
                if (!any)
                {
                    any = true;
                    uniformZ = p.Z;
                }
                else if (p.Z != uniformZ)
                {
                    uniform = false;
                }
            }
        }

        public long ZOf(Point64 p, bool interpolate)
        {
            if (byXY.TryGetValue((p.X, p.Y), out long z)) return z;
            if (!any) return 0;
            if (uniform) return uniformZ;
            return interpolate ? InterpolateZ(p) : 0;
        }

        private long InterpolateZ(Point64 p)
        {
            double best = double.MaxValue;
            double bestZ = 0;
            foreach (var (path, closed) in inputs)
            {
                int n = path.Count;
                int edges = closed ? n : n - 1;
                for (int i = 0; i < edges; i++)
                {
                    IntPoint a = path[i];
                    IntPoint b = path[(i + 1) % n];
                    double dx = b.X - a.X, dy = b.Y - a.Y;
                    double len2 = dx * dx + dy * dy;
                    double t = len2 > 0 ? ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / len2 : 0;
                    t = Math.Clamp(t, 0, 1);
                    double qx = a.X + t * dx - p.X, qy = a.Y + t * dy - p.Y;
                    double d2 = qx * qx + qy * qy;
                    if (d2 < best)
                    {
                        best = d2;
                        bestZ = a.Z + t * (b.Z - a.Z);
                    }
                }
            }
            return (long)Math.Round(bestZ);
        }

        public static Path64 ToPath64(IEnumerable<IntPoint> path)
        {
            var result = new Path64();
            foreach (IntPoint p in path) result.Add(new Point64(p.X, p.Y));
            return result;
        }

        public List<IntPoint> ToIntPoints(Path64 path, bool interpolate)
        {
            var result = new List<IntPoint>(path.Count);
            foreach (Point64 p in path) result.Add(new IntPoint(p.X, p.Y, ZOf(p, interpolate)));
            return result;
        }

        public List<List<IntPoint>> ToIntPoints(Paths64 paths, bool interpolate)
        {
            var result = new List<List<IntPoint>>(paths.Count);
            foreach (Path64 path in paths) result.Add(ToIntPoints(path, interpolate));
            return result;
        }
    }
}
