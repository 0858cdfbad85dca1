using System;
using System.Collections.Generic;
using System.Linq;
using MSClipperLib;

namespace Cyrinia.EntityFiller;

public static partial class SupportHelper
{
    // The polyline members the plastic infill (016 InfillHelperPlastic) calls.
    public static partial class GeometryUtils
    {
        public static (long minX, long minY, long maxX, long maxY) GetBoundingBox(List<IntPoint> points)
        {
            var box = GetBoundingBox2(points);
            return (box.Min.X, box.Min.Y, box.Max.X, box.Max.Y);
        }

        /// <summary>
        /// Outer contours are the paths with positive orientation, holes the ones with negative orientation.
        /// </summary>
        public static (List<List<IntPoint>> contours, List<List<IntPoint>> holes) SeparateContoursAndHoles(List<List<IntPoint>> polygons)
        {
            var contours = new List<List<IntPoint>>();
            var holes = new List<List<IntPoint>>();
            if (polygons == null)
            {
                return (contours, holes);
            }

            foreach (var path in polygons)
            {
                if (path == null || path.Count < 3)
                {
                    continue;
                }

                if (Clipper.Orientation(path))
                    contours.Add(path);
                else
                    holes.Add(path);
            }
            return (contours, holes);
        }

        /// <summary>
        /// Clips open polylines to the area of the contour minus its holes (one pass, even-odd fill).
        /// </summary>
        public static List<List<IntPoint>> ClipPolylinesToPolygon(List<List<IntPoint>> lines, List<IntPoint> contour, List<List<IntPoint>> holes)
        {
            var result = new List<List<IntPoint>>();
            if (lines == null || lines.Count == 0 || contour == null || contour.Count < 3)
            {
                return result;
            }

            var clipper = new Clipper();
            clipper.AddPaths(lines.Where(l => l != null && l.Count >= 2), PolyType.ptSubject, false);
            clipper.AddPath(contour, PolyType.ptClip, true);
            if (holes != null && holes.Count > 0)
            {
                clipper.AddPaths(holes.Where(h => h != null && h.Count >= 3), PolyType.ptClip, true);
            }

            var tree = new PolyTree();
            clipper.Execute(ClipType.ctIntersection, tree, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);
            result.AddRange(Clipper.OpenPathsFromPolyTree(tree).Where(p => p.Count >= 2));
            return result;
        }

        /// <summary>
        /// Clips open polylines to the contour, then cuts the holes out of what is left (two passes).
        /// </summary>
        public static List<List<IntPoint>> ClipPolylinesToPolygon2(List<List<IntPoint>> lines, List<IntPoint> contour, List<List<IntPoint>> holes)
        {
            var result = new List<List<IntPoint>>();
            if (lines == null || lines.Count == 0 || contour == null || contour.Count < 3)
            {
                return result;
            }

            var clipper = new Clipper();
            clipper.AddPaths(lines.Where(l => l != null && l.Count >= 2), PolyType.ptSubject, false);
            clipper.AddPath(contour, PolyType.ptClip, true);
            var tree = new PolyTree();
            clipper.Execute(ClipType.ctIntersection, tree, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
            var inside = Clipper.OpenPathsFromPolyTree(tree).Where(p => p.Count >= 2).ToList();

            var validHoles = holes?.Where(h => h != null && h.Count >= 3).ToList();
            if (validHoles == null || validHoles.Count == 0 || inside.Count == 0)
            {
                return inside;
            }

            clipper.Clear();
            clipper.AddPaths(inside, PolyType.ptSubject, false);
            clipper.AddPaths(validHoles, PolyType.ptClip, true);
            tree = new PolyTree();
            clipper.Execute(ClipType.ctDifference, tree, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
            result.AddRange(Clipper.OpenPathsFromPolyTree(tree).Where(p => p.Count >= 2));
            return result;
        }

        /// <summary>
        /// True when no point of the first path lies outside the second one.
        /// </summary>
        public static bool IsFirstPathInsideSecondPath(List<IntPoint> first, List<IntPoint> second)
        {
            if (first == null || second == null || first.Count == 0 || second.Count < 3)
            {
                return false;
            }

            return first.All(p => Clipper.PointInPolygon(p, second) != 0);
        }

        public static void TranslatePolylineList(List<List<IntPoint>> polylines, long dx, long dy)
        {
            if (polylines == null)
            {
                return;
            }

            TranslatePolylines(polylines, dx, dy);
        }
    }
}

public static partial class SupportHelper
{
    public static partial class GeometryUtils
    {
        public static bool IsPointInPolygon(IntPoint point, List<IntPoint> contour)
            => contour != null && contour.Count >= 3 && Clipper.PointInPolygon(point, contour) != 0;

        /// <summary>True when the bounding boxes of the two contours overlap.</summary>
        private static bool DoesRectangleContour_appear_in_anylayer(List<List<IntPoint>> contour, List<List<IntPoint>> layerContour)
        {
            var a = contour?.SelectMany(p => p).ToList();
            var b = layerContour?.SelectMany(p => p).ToList();
            if (a == null || b == null || a.Count == 0 || b.Count == 0)
                return false;
            var (aMinX, aMinY, aMaxX, aMaxY) = GetBoundingBox(a);
            var (bMinX, bMinY, bMaxX, bMaxY) = GetBoundingBox(b);
            return aMinX <= bMaxX && bMinX <= aMaxX && aMinY <= bMaxY && bMinY <= aMaxY;
        }
    }
}
