/*
 * Builds space-filling-curve and hexagon-pattern infill for islands of polygon outlines, returning
 * connected segment lists. The curve path takes one bounding box over every island. It lays a
 * square grid of curve points spaced by extrusion width and density, rotates it, and clips it
 * against each island's outer contours and their holes. The honeycomb path turns width and density
 * into cached pattern parameters and adds a per-layer rotation cycling through three angles. It
 * then clips rotated raster lines against each valid contour. Both paths return one segment list
 * per clipped polyline.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Cyrinia.Aura.Engine.Util.GeometryBasics.BoostVoronoiLib.Outputs;
using Cyrinia.Aura.Engine.Util.TreeBuilder;
using MSClipperLib;
using static Cyrinia.EntityFiller.SupportHelper;

// ReSharper disable InconsistentNaming

// ReSharper disable once CheckNamespace
namespace Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper
{
    public partial class InfillHelperPlastic
	{

        public virtual List<List<Segment>> GetHilbertCurveInfill(List<List<List<IntPoint>>> areaIslands, long ewum, int infillPercent, double angle, long infillExtendIntoPerimeters, int layerIndex, double infillLayerHeight, long absoluteZUM)
        {
            if (areaIslands == null || !areaIslands.Any())
                return new List<List<Segment>>();
            var all_points = new List<IntPoint>();
            foreach (List<List<IntPoint>> vars in areaIslands)
                foreach (List<IntPoint> island in vars)
                    all_points.AddRange(island);
            if (!all_points.Any())
                return new List<List<Segment>>();
            // The box covers all islands together, so every island is clipped from the same curve
            // around the same pivot and the pattern stays continuous across islands.
            BoundingBox bounds = GeometryUtils.GetBoundingBox2(all_points);
            var infill = new List<List<Segment>>();
            foreach (List<List<IntPoint>> vars in areaIslands)
            {
                List<List<Segment>> infillpath = GenerateRotatedSegments(vars, bounds, ewum, infillPercent, angle, infillExtendIntoPerimeters);
                if (infillpath.Any())
					infill.AddRange(infillpath);
            }
            return infill;
        }

        /// <summary>
        /// Returns one segment list per piece of the rotated curve that survives clipping to a
        /// contour of this area; a density under 1% yields nothing.
        /// </summary>
        List<List<Segment>> GenerateRotatedSegments(List<List<IntPoint>> area, BoundingBox bounds, long ewum, int infillPercent, double angle, long extendDistance)
        {
            var scope = new ContourScope();
            if (area == null || !area.Any() || bounds == null)
                return new List<List<Segment>>();
            // The angle arrives in degrees, and the rotation below works in radians.
            angle = (angle * Math.PI) / 180.0;
            List<List<IntPoint>> contours;
            List<List<IntPoint>> holes;
            (contours, holes) = GeometryUtils.SeparateContoursAndHoles(area);
            var infillcontours = new List<List<IntPoint>>();
            var clipper = new Clipper();
            // Each outer contour is unioned alone with positive fill, which turns it into zero or
            // more closed polygons before clipping.
            foreach (List<IntPoint> contour in contours)
            {
                clipper.Clear();
                clipper.AddPath(contour, PolyType.ptSubject, true);
                var solution = new List<List<IntPoint>>();
                clipper.Execute(ClipType.ctUnion, solution, PolyFillType.pftPositive, PolyFillType.pftPositive);
                infillcontours.AddRange(solution);
            }
            var ret = new List<List<Segment>>();
            if (infillcontours.Count == 0)
                return ret;
            double density = infillPercent / 100d;
            if (density < 0.01)
                return ret;
            // Period is the distance between neighbouring curve points: an extrusion width of 400
            // at 20% gives 400 / 0.2 = 2000.
            double period = ewum / density;

            BoundingBox srcbb = bounds;
            scope.Pivot = srcbb.Center();
            // The bounds are re-expressed relative to their centre, so the curve can be built and
            // rotated around the origin.
            var rotated_bounds = new BoundingBox(
                new IntPoint(srcbb.Min.X - scope.Pivot.X, srcbb.Min.Y - scope.Pivot.Y, 0),
                new IntPoint(srcbb.Max.X - scope.Pivot.X, srcbb.Max.Y - scope.Pivot.Y, 0));

            long w = rotated_bounds.Max.X - rotated_bounds.Min.X, h = rotated_bounds.Max.Y - rotated_bounds.Min.Y;
            // size2 is the half-diagonal in periods, rounded up, so the square still covers the
            // box after any rotation. A 60000 by 60000 box has a half-diagonal of about 42426,
            // which over a period of 2000 gives 22 and a square from -22 to 22.
            long size2 = (long)Math.Ceiling(Math.Sqrt(w * w + h * h) / 2d / period);
            long l = -size2, b = -size2, r = size2, t = size2;
            List<IntPoint> poly = GeometryUtils.RotatePolyline(HilbertPointsForSquare(l, b, r, t, period), angle);

            foreach (List<IntPoint> contour in infillcontours)
            {
                var filter = new ContourFilter { Vertices = contour };
                List<List<IntPoint>> contourHoles = holes.Where(filter.IsInside).ToList();
                // The contour and its holes are moved through the scope into the same
                // pivot-relative frame as the curve.
                var shiftedContour = new List<IntPoint>(filter.Vertices.Select(scope.ShiftPoint));
                List<List<IntPoint>> shiftedHoles = contourHoles.Select(scope.ShiftContour).ToList();
                // A curve with fewer than two points cannot form a segment.
                if (poly.Count < 2)
                    continue;
                List<List<IntPoint>> clipped = GeometryUtils.ClipPolylinesToPolygon2(
                    new List<List<IntPoint>> { poly }, shiftedContour, shiftedHoles);
                foreach (List<IntPoint> path in clipped)
                {
                    if (path.Count <= 1)
                        continue;
                    // Clipping happened in the pivot-relative frame, so the path is moved by the
                    // pivot offset to undo the earlier centring.
                    GeometryUtils.TranslatePolyline(path, scope.Pivot.X, scope.Pivot.Y);
                    var segments = new List<Segment>();
                    // Consecutive points become segments, so a path of n points gives n - 1
                    // segments.
                    for (int i = 0; i < path.Count - 1; i++)
                        segments.Add(new Segment(path[i], path[i + 1]));
                    if (segments.Any())
                        ret.Add(segments);
                }

            }
            return ret;
        }

        /// <summary>
        /// The grid side is the smallest power of two, at least 2, that covers the wider extent in
        /// cells. For -22..22 the extent of 45 becomes 64, giving 4096 points. Right and top only
        /// set the extent, so the grid may run past them. Each index is mapped to its curve cell,
        /// offset by left and bottom, and scaled by period.
        /// </summary>
        List<IntPoint> HilbertPointsForSquare(long left, long bottom, long right, long top, double period)
        {
            long size = 2;
            long extent = Math.Max(right + 1 - left, top + 1 - bottom);
            while (size < extent)
            {
                size <<= 1;
            }

            long totalTriangles = size * size;

            var allpoints = new List<IntPoint>
            {
                Capacity = (int) totalTriangles
            };

            for (long i = 0; i < totalTriangles; i++)
            {
                IntPoint p = HilbertPointForIndex(i);
                var translated_p = new IntPoint(
                    (long)((p.X + left)*period),
                    (long)((p.Y + bottom)*period),
                    0);
                allpoints.Add(translated_p);
            }
            return allpoints;
        }

        /// <summary>
        /// Converts a position along the curve to its grid cell. It reads the index two bits at a
        /// time, and each pair advances a state that picks one x bit and one y bit from the tables.
        /// </summary>
        IntPoint HilbertPointForIndex(long index)
        {
            int[] nextState = { 4, 0, 0, 12, 0, 4, 4, 8, 12, 8, 8, 4, 8, 12, 12, 0 };
            int[] xBits = { 0, 1, 1, 0, 0, 0, 1, 1, 1, 0, 0, 1, 1, 1, 0, 0 };
            int[] yBits = { 0, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0, 1 };

            // Order is the number of base-4 digits in the index: 5 gives floor(log4 5) + 1 = 2,
            // and 16 gives 3. Index 0 counts as one digit. A negative index leaves order at 0, so
            // the loop is skipped and the origin is returned.
            long order = 0;
            if (index > 0)
                order = (long)Math.Floor(Math.Log((double)index) / Math.Log(4)) + 1L;
            else if (index == 0)
                order = 1;

            int state = (order & 1L) != 0 ? 4 : 0;
            long x = 0, y = 0;	// Output gets made here
            for (long s = order - 1; s >= 0; s--)
            {
                // s counts down, so the most significant pair is read first and its bits land at
                // the highest position s.
                long pointbit = (index >> (int)(s * 2)) & 3L;
                state += (int)pointbit;
                x |= (long)xBits[state] << (int)s;
                y |= (long)yBits[state] << (int)s;
                state = nextState[state];
            }

            return new IntPoint(x, y, 0);
        }



        /// <summary>
        /// Runs the single-island overload on each island and concatenates the results.
        /// </summary>
        public virtual List<List<Segment>> GetHoneycombInfill(List<List<List<IntPoint>>> areaIslands, long ewum, int infillPercent, double angle, long infillExtendIntoPerimeters, int layerIndex, double infillLayerHeight, long absoluteZUM)
		{
			var infill = new List<List<Segment>>();
			foreach (List<List<IntPoint>> vars in areaIslands)
			{
                List<List<Segment>> infillpath = GetHoneycombInfill(vars, ewum, infillPercent, angle, infillExtendIntoPerimeters, layerIndex, infillLayerHeight, absoluteZUM);
                if (infillpath.Any())
					infill.AddRange(infillpath);
			}
			return infill;
		}
        /// <summary>
        /// An exception anywhere stops the remaining contours, and the segments gathered so far are
        /// returned.
        /// </summary>
        public List<List<Segment>> GetHoneycombInfill(List<List<IntPoint>> areaOutlines, long ewum, int infillPercent, double angle, long infillExtendIntoPerimeters, int layerIndex, double infillLayerHeight, long absoluteZUM)
        {
            var ret = new List<List<Segment>>();
            if (!areaOutlines.Any()) return ret;
            try
            {
                ConnectorPaths hilbert_values = HilbertValuesFor(ewum, infillPercent);
                (List<List<IntPoint>> contours, List<List<IntPoint>> holes) = GeometryUtils.SeparateContoursAndHoles(areaOutlines);
                // Adds a per-layer turn cycling through 0, 60 and 120 degrees; layer 4 gives 4 % 3
                // = 1, so 60 degrees. A negative layer index gives a negative remainder and so a
                // negative turn.
                double o = layerIndex % 3 * Math.PI / 3d;
                double h = angle * Math.PI / 180d + o;
                foreach (List<IntPoint> contour in contours)
                {
                    var edge = new EdgeScope { Edge = contour };
                    // Contours that fail the validity check are skipped, and holes are assigned to
                    // a contour by the inside test.
                    if (!GeometryUtils.IsValidPolygon(edge.Edge)) continue;
                    List<List<IntPoint>> contour_holes = holes.Where(edge.IsInside).ToList();
                    List<List<Segment>> insets = SegmentsInsideIsland(edge.Edge, contour_holes, hilbert_values, h, infillExtendIntoPerimeters);
                    ret.AddRange(insets);
                }
            }
            catch (Exception)
            {
            }
            return ret;
        }

        /// <summary>
        /// Parameters are cached per density and nozzle size, so layers with the same settings
        /// reuse one object. Density is clamped to at least 1%, so 0% still produces a pattern,
        /// with line_width at 100 times the nozzle size.
        /// </summary>
        ConnectorPaths HilbertValuesFor(long nozzleSize, int percent)
        {
            double density = Math.Max(percent / 100d, 0.01);
            var key = new ConnectorKey(density, nozzleSize);
            if (connectorMap.TryGetValue(key, out ConnectorPaths val))
            {
                return val;
            }

            // With a nozzle size of 400 at 20%, line_width is 2000, deltaX is 2309, h is 4000,
            // lineSpacing is 6927, o is 1154 and h2 is 200. Every value is truncated to whole
            // units.
            long n = nozzleSize;
            long line_width = (long)(n / density);
            long deltaX = (long)(line_width / 0.8660254037844386);
            long h = line_width * 2;
            long lineSpacing = deltaX * 2 + deltaX;
            long o = (long)(line_width * 0.5773502691896258);
            long h2 = n / 2;

            // The values are stored under the fields shown, as computed above. With the numbers
            // above, Count is 115, Pivot is (2000, 2309), Min is 1000, Max is 999 and Tolerance is
            // 2309.
            var hilbert_values = new ConnectorPaths
            {
                Left = line_width,
                Bottom = deltaX,
                Right = h,
                Top = lineSpacing,
                StepX = o,
                StepY = h2,
                Count = (long)(h2 * 0.5773502691896258),
                Pivot = new IntPoint(h / 2, deltaX, 0),
                Min = line_width / 2,
                Max = (long)(deltaX * 0.8660254037844386 / 2d),
                Tolerance = deltaX
            };

            connectorMap[key] = hilbert_values;
            return hilbert_values;
        }

        List<List<Segment>> SegmentsInsideIsland(List<IntPoint> polygon, List<List<IntPoint>> holes, ConnectorPaths values, double angle, long extendDistance)
        {
            var context = new AngleContext { Angle = angle };

            var ret = new List<List<Segment>>();

            try
            {
                var box = GeometryUtils.GetBoundingBox(polygon);
                // The pattern's pivot becomes the probe that is passed, with the angle, into the
                // bounds rotation.
                context.Probe = values.Pivot;

                (long xMin, long yMin, long xMax, long yMax) = RotateBounds(box, values, context.Angle, context.Probe);

                // A positive extension widens the raster area by that distance on every side; zero
                // or a negative value leaves it unchanged.
                if (extendDistance > 0)
                {
                    (xMin, yMin, xMax, yMax) = (xMin - extendDistance, yMin - extendDistance, xMax + extendDistance, yMax + extendDistance);
                }

                // Raster lines are generated over the bounds and rotated through the context
                // before being clipped to the polygon and its holes.
                List<List<IntPoint>> path_lines = GenerateRasterLines((xMin, yMin, xMax, yMax), values).Select(context.RotatePath).ToList();

                List<List<IntPoint>> tmp = GeometryUtils.ClipPolylinesToPolygon(path_lines, polygon, holes);
                foreach (List<IntPoint> path in tmp)
                {
                    List<Segment> lineset = GeometryUtils.ConvertPolylineToSegmentPolygon(path);
                    // Paths that convert to no segments are dropped.
                    if (lineset == null || !lineset.Any())
                        continue;
                    ret.Add(lineset);
                }
            }
            catch (Exception)
            {
            }
            // If an exception was caught, this returns only the lines collected before it.
            return ret;
        }
    }
}
