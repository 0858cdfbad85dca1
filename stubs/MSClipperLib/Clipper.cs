// Stand-in for MSClipperLib (the Clipper 6 API as used by MatterSlice), a facade over Clipper2.
// Clipper: boolean operations on paths of IntPoint, run by Clipper2's Clipper64, plus the
// static helpers the project calls (Area, Orientation, PointInPolygon, CleanPolygon, ...).

using C2 = Clipper2Lib;

namespace MSClipperLib
{
    public class Clipper
    {
        private const int ioReverseSolution = 1;
        private const int ioPreserveCollinear = 4;

        private readonly List<List<IntPoint>> subjects = new List<List<IntPoint>>();
        private readonly List<List<IntPoint>> openSubjects = new List<List<IntPoint>>();
        private readonly List<List<IntPoint>> clips = new List<List<IntPoint>>();
        private readonly bool reverseSolution;
        private readonly bool preserveCollinear;

        public Clipper() : this(0)
        {
        }

        public Clipper(int initOptions)
        {
            reverseSolution = (initOptions & ioReverseSolution) != 0;
            preserveCollinear = (initOptions & ioPreserveCollinear) != 0;
        }

        /// <summary>Adds a subject (closed or open) or a clip (closed only). False for an empty path.</summary>
        public bool AddPath(List<IntPoint> path, PolyType polyType, bool closed)
        {
            if (!closed && polyType == PolyType.ptClip)
                throw new ClipperException("AddPath: Open paths must be subject.");
            if (path == null || path.Count < (closed ? 3 : 2)) return false;
            var copy = new List<IntPoint>(path);
            if (polyType == PolyType.ptClip) clips.Add(copy);
            else if (closed) subjects.Add(copy);
            else openSubjects.Add(copy);
            return true;
        }

        public bool AddPaths(IEnumerable<List<IntPoint>> paths, PolyType polyType, bool closed)
        {
            bool result = false;
            if (paths == null) return false;
            foreach (List<IntPoint> path in paths)
            {
                if (AddPath(path, polyType, closed)) result = true;
            }
            return result;
        }

        public void Clear()
        {
            subjects.Clear();
            openSubjects.Clear();
            clips.Clear();
        }

        // The solution list gets the closed results, then any open ones.
        public bool Execute(ClipType clipType, List<List<IntPoint>> solution) =>
            Execute(clipType, solution, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);

        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType fillType) =>
            Execute(clipType, solution, fillType, fillType);

        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            solution.Clear();
            var closed = new C2.Paths64();
            var open = new C2.Paths64();
            bool ok = Run(subjFillType, clipFillType, out ZMap z, (c, fill) => c.Execute(ToClipType(clipType), fill, closed, open));
            if (!ok) return false;
            solution.AddRange(z.ToIntPoints(closed, true));
            solution.AddRange(z.ToIntPoints(open, true));
            return true;
        }

        public bool Execute(ClipType clipType, PolyTree polytree) =>
            Execute(clipType, polytree, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);

        public bool Execute(ClipType clipType, PolyTree polytree, PolyFillType fillType) =>
            Execute(clipType, polytree, fillType, fillType);

        public bool Execute(ClipType clipType, PolyTree polytree, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            polytree.ClearChilds();
            var tree = new C2.PolyTree64();
            var open = new C2.Paths64();
            bool ok = Run(subjFillType, clipFillType, out ZMap z, (c, fill) => c.Execute(ToClipType(clipType), fill, tree, open));
            if (!ok) return false;
            CopyTree(tree, polytree, z);
            foreach (C2.Path64 path in open) polytree.AddChild(z.ToIntPoints(path, true), true);
            return true;
        }

        private bool Run(PolyFillType subjFill, PolyFillType clipFill, out ZMap z, Func<C2.Clipper64, C2.FillRule, bool> execute)
        {
            z = new ZMap();
            foreach (var p in subjects) z.Add(p, true);
            foreach (var p in openSubjects) z.Add(p, false);
            foreach (var p in clips) z.Add(p, true);

            C2.Paths64 subj = ToPaths64(subjects);
            C2.Paths64 clip = ToPaths64(clips);
            C2.FillRule fill;
            if (subjFill == clipFill)
            {
                fill = ToFillRule(subjFill);
            }
            else
            {
                // Clipper2 has one fill rule for both sets: resolve each set with its own rule
                // first; the resolved sets do not overlap themselves, so NonZero then holds for both.
                if (subj.Count > 0) subj = C2.Clipper.Union(subj, ToFillRule(subjFill));
                if (clip.Count > 0) clip = C2.Clipper.Union(clip, ToFillRule(clipFill));
                fill = C2.FillRule.NonZero;
            }

            var c = new C2.Clipper64 { ReverseSolution = reverseSolution, PreserveCollinear = preserveCollinear };
            if (subj.Count > 0) c.AddSubject(subj);
            if (openSubjects.Count > 0) c.AddOpenSubject(ToPaths64(openSubjects));
            if (clip.Count > 0) c.AddClip(clip);
            return execute(c, fill);
        }

        private static void CopyTree(C2.PolyPathBase from, PolyNode to, ZMap z)
        {
            foreach (C2.PolyPath64 child in from)
            {
                PolyNode node = to.AddChild(z.ToIntPoints(child.Polygon, true), false);
                CopyTree(child, node, z);
            }
        }

        private static C2.Paths64 ToPaths64(List<List<IntPoint>> paths)
        {
            var result = new C2.Paths64(paths.Count);
            foreach (var p in paths) result.Add(ZMap.ToPath64(p));
            return result;
        }

        private static C2.ClipType ToClipType(ClipType clipType) => clipType switch
        {
            ClipType.ctIntersection => C2.ClipType.Intersection,
            ClipType.ctUnion => C2.ClipType.Union,
            ClipType.ctDifference => C2.ClipType.Difference,
            _ => C2.ClipType.Xor,
        };

        internal static C2.FillRule ToFillRule(PolyFillType fillType) => fillType switch
        {
            PolyFillType.pftEvenOdd => C2.FillRule.EvenOdd,
            PolyFillType.pftNonZero => C2.FillRule.NonZero,
            PolyFillType.pftPositive => C2.FillRule.Positive,
            _ => C2.FillRule.Negative,
        };

        // ---- static helpers ----

        /// <summary>Signed area: positive for a counter-clockwise path (Y up).</summary>
        public static double Area(List<IntPoint> poly)
        {
            int n = poly?.Count ?? 0;
            if (n < 3) return 0;
            double a = 0;
            for (int i = 0, j = n - 1; i < n; j = i, i++)
            {
                a += ((double)poly[j].X + poly[i].X) * ((double)poly[j].Y - poly[i].Y);
            }
            return -a * 0.5;
        }

        /// <summary>True when the area is not negative (counter-clockwise, Y up).</summary>
        public static bool Orientation(List<IntPoint> poly) => Area(poly) >= 0;

        /// <summary>0 outside, 1 inside, -1 on the boundary.</summary>
        public static int PointInPolygon(IntPoint pt, List<IntPoint> path)
        {
            if (path == null || path.Count < 3) return 0;
            var r = C2.Clipper.PointInPolygon(new C2.Point64(pt.X, pt.Y), ZMap.ToPath64(path));
            return r switch
            {
                C2.PointInPolygonResult.IsInside => 1,
                C2.PointInPolygonResult.IsOn => -1,
                _ => 0,
            };
        }

        /// <summary>The open paths of a clipping result.</summary>
        public static List<List<IntPoint>> OpenPathsFromPolyTree(PolyTree polytree)
        {
            var result = new List<List<IntPoint>>();
            foreach (PolyNode node in polytree.Childs)
            {
                if (node.IsOpenPath) result.Add(node.Contour);
            }
            return result;
        }

        /// <summary>All closed contours (outers and holes, at every depth) of a clipping result.</summary>
        public static List<List<IntPoint>> ClosedPathsFromPolyTree(PolyTree polytree)
        {
            var result = new List<List<IntPoint>>();
            AddClosed(polytree, result);
            return result;
        }

        private static void AddClosed(PolyNode node, List<List<IntPoint>> result)
        {
            foreach (PolyNode child in node.Childs)
            {
                if (child.IsOpenPath) continue;
                if (child.Contour.Count > 0) result.Add(child.Contour);
                AddClosed(child, result);
            }
        }

        /// <summary>Resolves self-intersections of a polygon with the given fill rule (a union).</summary>
        public static List<List<IntPoint>> SimplifyPolygon(List<IntPoint> poly, PolyFillType fillType = PolyFillType.pftEvenOdd)
        {
            var result = new List<List<IntPoint>>();
            var c = new Clipper();
            c.AddPath(poly, PolyType.ptSubject, true);
            c.Execute(ClipType.ctUnion, result, fillType, fillType);
            return result;
        }

        public static IntRect GetBounds(List<List<IntPoint>> paths)
        {
            bool any = false;
            var r = new IntRect();
            if (paths == null) return r;
            foreach (List<IntPoint> path in paths)
            {
                if (path == null) continue;
                foreach (IntPoint p in path)
                {
                    if (!any)
                    {
                        r = new IntRect(p.X, p.Y, p.X, p.Y);
                        any = true;
                        continue;
                    }
                    if (p.X < r.left) r.left = p.X;
                    if (p.X > r.right) r.right = p.X;
                    if (p.Y < r.top) r.top = p.Y;
                    if (p.Y > r.bottom) r.bottom = p.Y;
                }
            }
            return r;
        }

        /// <summary>
        /// Cleans a closed polygon: drops duplicate vertices, vertices closer than distance to a
        /// neighbour or to the vertex after next (with the vertex between), and vertices that sit
        /// within distance of the line through their neighbours. Fewer than 3 left: empty.
        /// </summary>
        public static List<IntPoint> CleanPolygon(List<IntPoint> path, double distance = 1.415) =>
            CleanPolygon(path, distance, true);

        /// <summary>CleanPolygon for a closed polygon or, with closed false, an open polyline whose end points stay.</summary>
        public static List<IntPoint> CleanPolygon(List<IntPoint> path, double distance, bool closed)
        {
            if (path == null) return new List<IntPoint>();
            return closed ? CleanClosed(path, distance) : CleanOpen(path, distance);
        }

        public static List<List<IntPoint>> CleanPolygons(List<List<IntPoint>> polys, double distance = 1.415)
        {
            var result = new List<List<IntPoint>>(polys?.Count ?? 0);
            if (polys == null) return result;
            foreach (List<IntPoint> poly in polys) result.Add(CleanPolygon(poly, distance, true));
            return result;
        }

        private static bool Close(IntPoint a, IntPoint b, double distSqrd)
        {
            double dx = (double)a.X - b.X, dy = (double)a.Y - b.Y;
            return dx * dx + dy * dy <= distSqrd;
        }

        private static double DistSqrdToLine(IntPoint p, IntPoint a, IntPoint b)
        {
            double dx = (double)b.X - a.X, dy = (double)b.Y - a.Y;
            double len2 = dx * dx + dy * dy;
            if (len2 == 0)
            {
                double ex = (double)p.X - a.X, ey = (double)p.Y - a.Y;
                return ex * ex + ey * ey;
            }
            double cross = dx * ((double)p.Y - a.Y) - dy * ((double)p.X - a.X);
            return cross * cross / len2;
        }

        // Whether p is between a and b along their main direction.
        private static bool Between(IntPoint p, IntPoint a, IntPoint b)
        {
            if (Math.Abs(a.X - b.X) >= Math.Abs(a.Y - b.Y))
                return (p.X >= a.X && p.X <= b.X) || (p.X <= a.X && p.X >= b.X);
            return (p.Y >= a.Y && p.Y <= b.Y) || (p.Y <= a.Y && p.Y >= b.Y);
        }

        // prev, pt, next nearly on one line: whichever of them lies between the other two is
        // within distance of the line through those two (this also catches collinear spikes).
        // For an open polyline only the first case counts: turning back there is real geometry.
        private static bool NearCollinear(IntPoint prev, IntPoint pt, IntPoint next, double distSqrd, bool closed = true)
        {
            if (Between(pt, prev, next)) return DistSqrdToLine(pt, prev, next) < distSqrd;
            if (!closed) return false;
            if (Between(prev, pt, next)) return DistSqrdToLine(prev, pt, next) < distSqrd;
            if (Between(next, pt, prev)) return DistSqrdToLine(next, pt, prev) < distSqrd;
            return DistSqrdToLine(pt, prev, next) < distSqrd;
        }

        private static List<IntPoint> CleanClosed(List<IntPoint> path, double distance)
        {
            double distSqrd = distance * distance;
            int n = path.Count;
            if (n < 3) return new List<IntPoint>();

            // A ring of indices: next/prev links, a removed flag and a checked flag.
            var next = new int[n];
            var prev = new int[n];
            var done = new bool[n];
            for (int i = 0; i < n; i++)
            {
                next[i] = (i + 1) % n;
                prev[i] = (i + n - 1) % n;
            }

            int count = n;
            int op = 0;
            void Remove(int i)
            {
                next[prev[i]] = next[i];
                prev[next[i]] = prev[i];
                done[prev[i]] = false;
                done[next[i]] = false;
                count--;
            }

            while (!done[op] && count > 2)
            {
                IntPoint p = path[op], pp = path[prev[op]], pn = path[next[op]];
                if (Close(p, pp, distSqrd))
                {
                    int back = prev[op];
                    Remove(op);
                    op = back;
                }
                else if (Close(pp, pn, distSqrd))
                {
                    int after = next[op];
                    int back = prev[op];
                    Remove(after);
                    Remove(op);
                    op = back;
                }
                else if (NearCollinear(pp, p, pn, distSqrd))
                {
                    int back = prev[op];
                    Remove(op);
                    op = back;
                }
                else
                {
                    done[op] = true;
                    op = next[op];
                }
            }

            if (count < 3) return new List<IntPoint>();
            var result = new List<IntPoint>(count);
            for (int i = 0, k = op; i < count; i++, k = next[k]) result.Add(path[k]);
            // Keep the caller's starting vertex first where it survived.
            int start = result.IndexOf(path[0]);
            if (start > 0)
            {
                var rotated = result.GetRange(start, result.Count - start);
                rotated.AddRange(result.GetRange(0, start));
                result = rotated;
            }
            return result;
        }

        private static List<IntPoint> CleanOpen(List<IntPoint> path, double distance)
        {
            double distSqrd = distance * distance;
            int n = path.Count;
            if (n < 2) return new List<IntPoint>();

            // Drop points too close to the last kept one; the last point stays and replaces
            // the kept point before it when that one is too close.
            var kept = new List<IntPoint> { path[0] };
            for (int i = 1; i < n - 1; i++)
            {
                if (!Close(path[i], kept[kept.Count - 1], distSqrd)) kept.Add(path[i]);
            }
            IntPoint last = path[n - 1];
            while (kept.Count > 1 && Close(last, kept[kept.Count - 1], distSqrd)) kept.RemoveAt(kept.Count - 1);
            if (Close(last, kept[0], distSqrd) && kept.Count == 1) return new List<IntPoint>();
            kept.Add(last);

            // Drop interior points within distance of the line through their neighbours.
            bool changed = true;
            while (changed && kept.Count > 2)
            {
                changed = false;
                for (int i = 1; i < kept.Count - 1; i++)
                {
                    if (NearCollinear(kept[i - 1], kept[i], kept[i + 1], distSqrd, false))
                    {
                        kept.RemoveAt(i);
                        changed = true;
                        i--;
                    }
                }
            }
            return kept;
        }
    }
}
