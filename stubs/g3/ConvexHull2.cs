// Stand-in for geometry3Sharp: 2D convex hull (ConvexHull2, QueryNumberType, Polygon2d) with only the members the repo calls.
namespace g3
{
    /// <summary>Arithmetic the hull predicates use; the stand-in always computes in double.</summary>
    public enum QueryNumberType
    {
        QT_INTEGER,
    }

    /// <summary>Closed polygon given by its vertices.</summary>
    public class Polygon2d
    {
        public List<Vector2d> Vertices { get; }

        internal Polygon2d(List<Vector2d> vertices)
        {
            Vertices = vertices;
        }
    }

    /// <summary>Convex hull of 2D points (Andrew's monotone chain), counter-clockwise, collinear points dropped.</summary>
    public class ConvexHull2
    {
        private readonly List<Vector2d> hull;

        public ConvexHull2(IList<Vector2d> vertices, double epsilon, QueryNumberType queryType)
        {
            var pts = new List<Vector2d>(vertices);
            pts.Sort((p, q) => p.x != q.x ? p.x.CompareTo(q.x) : p.y.CompareTo(q.y));
            hull = new List<Vector2d>();
            if (pts.Count == 0)
                return;
            var h = new Vector2d[2 * pts.Count];
            int n = 0;
            for (int i = 0; i < pts.Count; i++)
            {
                while (n >= 2 && Cross(h[n - 2], h[n - 1], pts[i]) <= 0)
                    n--;
                h[n++] = pts[i];
            }
            for (int i = pts.Count - 2, lower = n + 1; i >= 0; i--)
            {
                while (n >= lower && Cross(h[n - 2], h[n - 1], pts[i]) <= 0)
                    n--;
                h[n++] = pts[i];
            }
            for (int i = 0; i < n - 1; i++)   // last point repeats the first
                hull.Add(h[i]);
            // Degenerate input (all points equal or collinear): no area, so no hull polygon.
            if (hull.Count < 3)
                hull.Clear();
        }

        private static double Cross(Vector2d o, Vector2d a, Vector2d b) =>
            (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);

        /// <summary>The hull as a polygon; throws if the points span no area (fewer than 3 hull vertices).</summary>
        public Polygon2d GetHullPolygon()
        {
            if (hull.Count < 3)
                throw new InvalidOperationException("convex hull is degenerate: the points span no area");
            return new Polygon2d(new List<Vector2d>(hull));
        }
    }
}
