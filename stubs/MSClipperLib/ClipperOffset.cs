// Stand-in for MSClipperLib (the Clipper 6 API as used by MatterSlice), a facade over Clipper2.
// ClipperOffset: grows (delta > 0) or shrinks (delta < 0) closed polygons and widens open
// paths, run by Clipper2's ClipperOffset. Output vertices keep the Z of an input vertex at
// the same X,Y, else the inputs' common Z, else 0.

using C2 = Clipper2Lib;

namespace MSClipperLib
{
    public class ClipperOffset
    {
        private readonly List<(List<IntPoint> path, JoinType join, EndType end)> paths =
            new List<(List<IntPoint>, JoinType, EndType)>();

        public ClipperOffset(double miterLimit = 2.0, double arcTolerance = 0.25)
        {
            MiterLimit = miterLimit;
            ArcTolerance = arcTolerance;
        }

        /// <summary>The furthest a mitred corner may reach, in multiples of delta.</summary>
        public double MiterLimit { get; set; }

        /// <summary>The largest distance (in coordinate units) a rounded arc may stray from the true arc.</summary>
        public double ArcTolerance { get; set; }

        public void AddPath(List<IntPoint> path, JoinType joinType, EndType endType)
        {
            if (path == null || path.Count == 0) return;
            paths.Add((new List<IntPoint>(path), joinType, endType));
        }

        public void AddPaths(IEnumerable<List<IntPoint>> paths, JoinType joinType, EndType endType)
        {
            if (paths == null) return;
            foreach (List<IntPoint> path in paths) AddPath(path, joinType, endType);
        }

        public void Clear() => paths.Clear();

        public void Execute(ref List<List<IntPoint>> solution, double delta)
        {
            if (solution == null) solution = new List<List<IntPoint>>();
            solution.Clear();

            var z = new ZMap();
            var c = new C2.ClipperOffset(MiterLimit, ArcTolerance);
            // all paths with the same join and end type are offset together, as one set, so that
            // holes (the other orientation) move against their outer polygons as in Clipper 6
            foreach (var group in paths.GroupBy(p => (p.join, p.end)))
            {
                var group64 = new C2.Paths64();
                foreach (var (path, _, end) in group)
                {
                    z.Add(path, end == EndType.etClosedPolygon || end == EndType.etClosedLine);
                    group64.Add(ZMap.ToPath64(path));
                }

                c.AddPaths(group64, ToJoinType(group.Key.join), ToEndType(group.Key.end));
            }

            var result = new C2.Paths64();
            c.Execute(delta, result);

            // as in Clipper 6, the solution is the union of what the offset gives: outer polygons
            // come out counter-clockwise and holes clockwise, whatever the input's orientation
            result = C2.Clipper.Union(result, C2.FillRule.NonZero);
            solution.AddRange(z.ToIntPoints(result, false));
        }

        private static C2.JoinType ToJoinType(JoinType joinType) => joinType switch
        {
            JoinType.jtSquare => C2.JoinType.Square,
            JoinType.jtRound => C2.JoinType.Round,
            _ => C2.JoinType.Miter,
        };

        private static C2.EndType ToEndType(EndType endType) => endType switch
        {
            EndType.etClosedPolygon => C2.EndType.Polygon,
            EndType.etClosedLine => C2.EndType.Joined,
            EndType.etOpenButt => C2.EndType.Butt,
            EndType.etOpenSquare => C2.EndType.Square,
            _ => C2.EndType.Round,
        };
    }
}
