/*
 * Clips straight segments and polylines against a region made of an outer contour minus its holes,
 * and adds integer-grid helpers for rotating, measuring and snapping coordinates to a fill
 * pattern's grid. Clipping first tests both endpoints against the region. A segment with both ends
 * inside passes through unchanged. Otherwise every edge crossing is gathered and ordered by its
 * position along the segment, and then either the nearest crossing or the first inside span is
 * kept. All methods are static and share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MSClipperLib;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util;

namespace Cyrinia.EntityFiller
{ 
    public static partial class SupportHelper
    {  
 
        public static partial class GeometryUtils
        { 
            /// <summary>
            /// Returns at most one piece, always as a two-point list ordered from the p1 side to
            /// the p2 side, or an empty list when nothing of the segment can be kept.
            /// </summary>
            public static List<IntPoint> ClipLineSegmentToPolygon(IntPoint p1, IntPoint p2, List<IntPoint> outerContour, Polygons holes)
            {  
                bool p1Inside = IsPointInPolygonWithHoles(p1, outerContour, holes);
                bool p2Inside = IsPointInPolygonWithHoles(p2, outerContour, holes);

                if (p1Inside && p2Inside)
                {
                    return new List<IntPoint> { p1, p2 };
                }
                else if (!p1Inside && !p2Inside)
                {
                    // Both ends lie outside, so any kept part must lie between two crossings; with
                    // fewer than two crossings nothing is returned.
                    var intersections = GetLineSegmentIntersections(p1, p2, outerContour, holes);
                     
                    if (intersections.Count >= 2)
                    {
                        // Only the first crossing pair whose midpoint is inside is returned, so a
                        // segment that enters and leaves the region several times keeps only its
                        // first inside stretch.
                        var validSegment = GetValidSegmentInPolygon(intersections, outerContour, holes);
                        if (validSegment != null)
                        {
                            return validSegment;
                        }
                    }
                    return new List<IntPoint>();
                }
                else
                {
                    // The search always starts from the inside endpoint, so the crossing sorted
                    // first is the one closest to it, and that is where the segment leaves the
                    // region.
                    var intersection = p1Inside
                        ? GetNearestIntersection(p1, p2, outerContour, holes)
                        : GetNearestIntersection(p2, p1, outerContour, holes);
                    if (intersection.HasValue)
                    {
                        return p1Inside ? new List<IntPoint> { p1, intersection.Value } : new List<IntPoint> { intersection.Value, p2 };
                    }
                    return new List<IntPoint>();
                }
            }
     
            public static bool IsPointInPolygonWithHoles(IntPoint point, List<IntPoint> outerContour, List<List<IntPoint>> holes)
            {
                // A point counts as inside only if it is in the outer contour and in none of the
                // holes.
                if (!IsPointInPolygon(point, outerContour))
                    return false;

                foreach (var hole in holes)
                {
                    if (IsPointInPolygon(point, hole))
                        return false;
                }

                return true;
            }
             
            public static List<(IntPoint point, double parameter)> GetLineSegmentIntersections(IntPoint p1, IntPoint p2, List<IntPoint> outerContour, Polygons holes)
            {
                var intersections = new List<(IntPoint point, double parameter)>();

                AddIntersections(intersections, p1, p2, outerContour);

                foreach (var hole in holes)
                {
                    AddIntersections(intersections, p1, p2, hole);
                }
                 
                // Sorting by the parameter t orders crossings from p1 toward p2, and later steps
                // rely on this order. A line through a polygon vertex is caught by both edges
                // meeting there, so it can add two entries with the same t.
                intersections.Sort((a, b) => a.parameter.CompareTo(b.parameter));

                return intersections;
            }

          

            public static void AddIntersections(List<(IntPoint point, double parameter)> intersections,
                IntPoint p1, IntPoint p2, List<IntPoint> polygon)
            {
                for (int i = 0; i < polygon.Count; i++)
                { 
                    // The modulo wraps the last vertex back to the first, so the closing edge of
                    // the contour is tested as well.
                    var intersection = GetLineIntersection(p1, p2, polygon[i], polygon[(i + 1) % polygon.Count]);
                    if (intersection.HasValue)
                    {  
                        intersections.Add(intersection.Value);
                    }
                }
            }
             
            public static List<IntPoint> GetValidSegmentInPolygon(
                List<(IntPoint point, double parameter)> intersections,
                List<IntPoint> outerContour,
                List<List<IntPoint>> holes)
            {
                if (intersections.Count < 2) return null;

                // Each adjacent pair of sorted crossings bounds a stretch lying wholly inside or
                // wholly outside, and the midpoint shows which. The midpoint is found with integer
                // division, which truncates.
                for (int i = 0; i < intersections.Count - 1; i++)
                {
                    var startPoint = intersections[i].point;
                    var endPoint = intersections[i + 1].point;

                    var midPoint = new IntPoint(
                        (startPoint.X + endPoint.X) / 2,
                        (startPoint.Y + endPoint.Y) / 2
                    );

                    if (IsPointInPolygonWithHoles(midPoint, outerContour, holes))
                    {
                        return new List<IntPoint> { startPoint, endPoint };
                    }
                }

                return null;
            }
         
            public static IntPoint? GetNearestIntersection(IntPoint p1, IntPoint p2, List<IntPoint> outerContour, Polygons holes)
            {
                var intersections = GetLineSegmentIntersections(p1, p2, outerContour, holes);

                if (intersections.Count > 0)
                {
                    // The first entry has the smallest t, which makes it the crossing nearest p1.
                    return intersections[0].point;
                }

                return null;
            }
         
            public static (IntPoint point, double parameter)? GetLineIntersection(IntPoint p1, IntPoint p2, IntPoint p3, IntPoint p4)
            {
                double x1 = p1.X, y1 = p1.Y;
                double x2 = p2.X, y2 = p2.Y;
                double x3 = p3.X, y3 = p3.Y;
                double x4 = p4.X, y4 = p4.Y;

                // This is the 2D cross product of the two direction vectors. All inputs are
                // integers, so the value is a whole number, and the threshold rejects only
                // parallel or collinear pairs; collinear overlaps therefore report no crossing.
                double d = (x1 - x2) * (y3 - y4) - (y1 - y2) * (x3 - x4);

                if (Math.Abs(d) < 1e-10)
                    return null;

                // t is the position along p1→p2 and u the position along p3→p4. For example, with
                // p1=(0,0), p2=(10,0), p3=(5,-5) and p4=(5,5): d=100, t=50/100=0.5 and u=0.5,
                // which gives the point (5,0).
                double t = ((x1 - x3) * (y3 - y4) - (y1 - y3) * (x3 - x4)) / d;
                double u = -((x1 - x2) * (y1 - y3) - (y1 - y2) * (x1 - x3)) / d;

                // The bounds are inclusive, so touching an endpoint of either segment counts as a
                // crossing.
                if (t >= 0 && t <= 1 && u >= 0 && u <= 1)
                {
                    double x = x1 + t * (x2 - x1);
                    double y = y1 + t * (y2 - y1);

                    // The point is rounded to the nearest integer, but t keeps its exact value for
                    // sorting.
                    return (new IntPoint((long)Math.Round(x), (long)Math.Round(y)), t);
                }

                return null;
            }
             

            public static double GetDistance(IntPoint p1, IntPoint p2)
            {
                long dx = p1.X - p2.X;
                long dy = p1.Y - p2.Y;
                // Both squares are computed in long before the square root is taken.
                return Math.Sqrt(dx * dx + dy * dy);
            }

            public static List<IntPoint> RotatePolyline(List<IntPoint> polyline, double angle, IntPoint center)
            {
                return polyline.Select(p => RotatePoint(p, angle, center)).ToList();
            }

            public static IntPoint RotatePoint(IntPoint point, double angle, IntPoint center)
            {
                // The angle is in radians, and the rotation is counterclockwise in a Y-up frame.
                double cos = Math.Cos(angle);
                double sin = Math.Sin(angle);

                long dx = point.X - center.X;
                long dy = point.Y - center.Y;

                // The casts truncate toward zero rather than round. Rotating (10,0) by π/2 about
                // the origin gives (0,10), because the 6e-16 leftover truncates to 0.
                long newX = (long)(dx * cos - dy * sin) + center.X;
                long newY = (long)(dx * sin + dy * cos) + center.Y;

                return new IntPoint(newX, newY);
            }
  
            public static List<Segment> ConvertPolylineToSegmentPolygon(List<IntPoint> polyline)
            {
                // A null list or one with fewer than two points gives null rather than an empty
                // list.
                if (polyline == null || polyline.Count < 2)
                    return null;

                var segments = new List<Segment>();

                // The chain is left open: n points give n-1 segments and no closing segment from
                // last to first.
                for (int i = 0; i < polyline.Count - 1; i++)
                {
                    segments.Add(new Segment(polyline[i], polyline[i + 1]));
                }

                return new List<Segment>(segments);
            }
          
          
         

            public static long AlignToGrid(long coord, long spacing)
            {
                if (spacing <= 0) return coord;

                // This floors the value to a multiple of spacing; plain division would round
                // negatives toward zero instead. For example, 7 with spacing 5 gives 5.
                if (coord >= 0)
                {
                    return (coord / spacing) * spacing;
                }
                else
                {
                    // Shifting by spacing-1 before the truncating division turns it into a floor.
                    // For example, -7 gives (-11/5)*5 = -10, and -5 stays -5.
                    return ((coord - spacing + 1) / spacing) * spacing;
                }
            }

            public static IntPoint AlignToGrid(IntPoint coord, IntPoint spacing)
            {
                return new IntPoint(
                    AlignToGrid(coord.X, spacing.X),
                    AlignToGrid(coord.Y, spacing.Y)
                );
            }
            public static (
                     (long minX, long minY, long maxX, long maxY) globalBoundingBox,
                     IntPoint patternShift) GetGlobalAlignmentParameters(
                 List<IntPoint> contour,
                 long lineSpacing)
            {
                var (localMinX, localMinY, localMaxX, localMaxY) = GetBoundingBox(contour);

                // The box is grown by 100 line spacings on every side; with spacing 400, each edge
                // moves out by 40000.
                var globalBoundingBox = (
                    localMinX - lineSpacing * 100,
                    localMinY - lineSpacing * 100,
                    localMaxX + lineSpacing * 100,
                    localMaxY + lineSpacing * 100

                );

                // The returned pattern shift is always zero.
                var patternShift = new IntPoint(0, 0);

                return (globalBoundingBox, patternShift);
            }

            public static (long minX, long minY, long maxX, long maxY) AlignBoundingBoxToGlobalGrid(
                (long minX, long minY, long maxX, long maxY) localBox,
                (long minX, long minY, long maxX, long maxY) globalBox,
                long lineSpacing,
                long patternShift,
                IntPoint refPoint,
                double angle)
            {
              
                // lineSpacing must be nonzero, because % by zero throws. The result is folded into
                // [0, lineSpacing); for example, -3 with spacing 10 gives 7.
                long normalizedShift = patternShift % lineSpacing;
                if (normalizedShift < 0) normalizedShift += lineSpacing;

                // Рассчитываем локальное смещение
                var localOffset = new IntPoint(
                    refPoint.X - normalizedShift,  
                    refPoint.Y   
                );
 
                // Only the minimum corner is snapped, to grid lines passing through the local
                // offset, so the box can only grow toward smaller coordinates. The Y offset is not
                // shifted.
                long alignedMinX = AlignToGrid(localBox.minX, lineSpacing, localOffset.X);
                long alignedMinY = AlignToGrid(localBox.minY, lineSpacing, localOffset.Y);

                return (
                    Math.Min(alignedMinX, localBox.minX),
                    Math.Min(alignedMinY, localBox.minY),
                    localBox.maxX,
                    localBox.maxY
                );
            }
            public static long AlignToGrid(long coord, long spacing, long refPoint)
            {
                if (spacing <= 0) return coord;

                long relative = coord - refPoint;
                // Like the two-argument overload, this floors, but relative to refPoint. For
                // example, coord 12, spacing 5 and reference 3 give relative 9, which snaps to 5
                // and returns 8.
                long aligned = relative >= 0
                    ? (relative / spacing) * spacing
                    : ((relative - spacing + 1) / spacing) * spacing;

                return refPoint + aligned;
            }

            public static List<List<IntPoint>> ClipPolylineToPolygonComplete(List<IntPoint> polyline,List<IntPoint> outerContour,Polygons holes)
            {
                var result = new List<List<IntPoint>>();

                // Each consecutive point pair is clipped on its own, so the pieces come back in
                // polyline order, but neighbouring pieces are not joined into one path.
                for (int i = 0; i < polyline.Count - 1; i++)
                {
                    var p1 = polyline[i];
                    var p2 = polyline[i + 1];

                    var clippedSegments = GeometryUtils.ClipLineSegmentToPolygonComplete(
                        p1, p2, outerContour, holes);

                    // Null pieces are dropped before the rest are added to the result.
                    result.AddRange(clippedSegments.Where(seg => seg != null));
                }

                return result; 
            }
        }
    }
}
