using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MSClipperLib;
using Cyrinia.Aura.Engine.Util.GeometryBasics;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        /// <summary>
        /// Geometry utilities
        /// </summary>
        public static partial class GeometryUtils
        {
            /// <summary>
            /// Check if two islands actually overlap or touch
            /// </summary>
            public static bool DoIslandsIntersect(List<List<IntPoint>> island1, List<List<IntPoint>> island2)
            {
                try
                {
                    if (island1 == null || island2 == null || 
                        !island1.Any() || !island2.Any())
                        return false;

                    // Convert to ExPolygons for proper intersection testing
                    var ex1 = IslandsToExPolygons(new List<List<List<IntPoint>>> { island1 });
                    var ex2 = IslandsToExPolygons(new List<List<List<IntPoint>>> { island2 });

                    // Use difference to check for intersection
                    var difference = DiffExSafe(ex1, ex2, false);
                    
                    // If difference has fewer polygons than original, there was an intersection
                    if (difference.Count < ex1.Count)
                        return true;

                    return CalculateTotalAreaEx(difference) < CalculateTotalAreaEx(ex1);
                }
                catch
                {
                    return false;
                }
            }

            /// <summary>
            /// Calculate total area of ExPolygons
            /// </summary>
            public static double CalculateTotalAreaEx(ExPolygons exPolygons)
            {
                if (exPolygons == null) return 0;

                double total = 0;
                foreach (var expoly in exPolygons)
                {
                    if (expoly?.contour != null)
                    {
                        total += CalculatePolygonArea(expoly.contour);
                        if (expoly.holes != null)
                        {
                            foreach (var hole in expoly.holes)
                            {
                                total -= Math.Abs(CalculatePolygonArea(hole));
                            }
                        }
                    }
                }
                return total;
            }

            /// <summary>
            /// Get bounds of an integer polygon
            /// </summary>
            public static Rectangle GetBounds(List<IntPoint> polygon)
            {
                if (polygon == null || !polygon.Any())
                    return Rectangle.Empty;

                var minX = polygon.Min(p => p.X);
                var maxX = polygon.Max(p => p.X);
                var minY = polygon.Min(p => p.Y);
                var maxY = polygon.Max(p => p.Y);

                return new Rectangle((int)minX, (int)minY, (int)(maxX - minX), (int)(maxY - minY));
            }

            /// <summary>
            /// Calculate perimeter of a polygon in millimeters
            /// </summary>
            public static double CalculatePerimeterMM(List<Point2D> polygon)
            {
                if (polygon == null || polygon.Count < 2) return 0;

                double perimeter = 0;
                for (int i = 0; i < polygon.Count; i++)
                {
                    int next = (i + 1) % polygon.Count;
                    perimeter += polygon[i].DistanceToMM(polygon[next]);
                }
                return perimeter;
            }

            /// <summary>
            /// Calculate perimeter of an integer polygon
            /// </summary>
            public static double CalculatePerimeter(List<IntPoint> contour)
            {
                if (contour == null || contour.Count < 2) return 0;

                double perimeter = 0;
                for (int i = 0; i < contour.Count; i++)
                {
                    var p1 = contour[i];
                    var p2 = contour[(i + 1) % contour.Count];
                    
                    var dx = p2.X - p1.X;
                    var dy = p2.Y - p1.Y;
                    perimeter += Math.Sqrt(dx * dx + dy * dy);
                }
                return perimeter * 0.001; // Convert microns to mm
            }

            /// <summary>
            /// Calculate perimeter in mm for integer polygon
            /// </summary>
            public static double CalculatePerimeterMM(List<IntPoint> contour)
            {
                return CalculatePerimeter(contour);
            }

            /// <summary>
            /// Calculate perimeter in microns for integer polygon
            /// </summary>
            public static double CalculatePerimeterUM(List<IntPoint> contour)
            {
                if (contour == null || contour.Count < 2) return 0;

                double perimeter = 0;
                for (int i = 0; i < contour.Count; i++)
                {
                    var p1 = contour[i];
                    var p2 = contour[(i + 1) % contour.Count];
                    
                    var dx = p2.X - p1.X;
                    var dy = p2.Y - p1.Y;
                    perimeter += Math.Sqrt(dx * dx + dy * dy);
                }
                return perimeter;
            }

            /// <summary>
            /// Calculate distance between two points in mm
            /// </summary>
            public static double DistanceMM(Point2D p1, Point2D p2)
            {
                return p1.DistanceToMM(p2);
            }

            /// <summary>
            /// Calculate distance between two points in microns
            /// </summary>
            public static long DistanceMicrons(Point2D p1, Point2D p2)
            {
                return p1.DistanceToMicrons(p2);
            }

            /// <summary>
            /// Calculate distance between two points (generic method for Point2D)
            /// </summary>
            public static double Distance(Point2D p1, Point2D p2)
            {
                var dx = p1.X - p2.X;
                var dy = p1.Y - p2.Y;
                return Math.Sqrt(dx * dx + dy * dy);
            }

            /// <summary>
            /// Calculate distance between two IntPoints (convenience overload)
            /// </summary>
            public static double Distance(IntPoint p1, IntPoint p2)
            {
                var dx = p1.X - p2.X;
                var dy = p1.Y - p2.Y;
                return Math.Sqrt(dx * dx + dy * dy);
            }

            /// <summary>
            /// Calculate distance from point to origin
            /// </summary>
            public static double Distance(Point2D point)
            {
                return Math.Sqrt(point.X * point.X + point.Y * point.Y);
            }

            /// <summary>
            /// Calculate distance from point to a line segment
            /// </summary>
            public static double PointToSegmentDistanceMM(Point2D point, Point2D segStart, Point2D segEnd)
            {
                var dx = point.X - segStart.X;
                var dy = point.Y - segStart.Y;
                var lenSq = (segEnd.X - segStart.X) * (segEnd.X - segStart.X) + 
                           (segEnd.Y - segStart.Y) * (segEnd.Y - segStart.Y);
                
                if (lenSq == 0) return point.DistanceToMM(segStart);
                
                var t = (dx * (segEnd.X - segStart.X) + dy * (segEnd.Y - segStart.Y)) / (double)lenSq;
                Point2D projection;
                if (t < 0)
                    projection = segStart;
                else if (t > 1)
                    projection = segEnd;
                else
                    projection = Point2D.FromMicrons(
                        segStart.X + (long)(t * (segEnd.X - segStart.X)),
                        segStart.Y + (long)(t * (segEnd.Y - segStart.Y))
                    );
                
                return point.DistanceToMM(projection);
            }

            /// <summary>
            /// Convert island (list of contours) to a single polygon (for compatibility)
            /// </summary>
            public static List<IntPoint> ConvertIslandToPolygon(List<List<IntPoint>> island)
            {
                var result = new List<IntPoint>();
                foreach (var contour in island)
                {
                    result.AddRange(contour);
                }
                return result;
            }

            /// <summary>
            /// Test if a point is inside a polygon using ray casting algorithm
            /// </summary>
            public static bool IsPointInPolygon(Point2D testPoint, List<IntPoint> contour)
            {
                if (contour == null || contour.Count < 3) return false;

                int intersections = 0;

                for (int i = 0; i < contour.Count; i++)
                {
                    var xi = contour[i].X;
                    var yi = contour[i].Y;
                    var xj = contour[(i + 1) % contour.Count].X;
                    var yj = contour[(i + 1) % contour.Count].Y;

                    var px = testPoint.X;
                    var py = testPoint.Y;

                    if (((yi > py) != (yj > py)) && 
                        (px < (xj - xi) * (py - yi) / (yj - yi) + xi))
                    {
                        intersections++;
                    }
                }

                return (intersections % 2) == 1;
            }

            /// <summary>
            /// Test if a point is inside a polygon (using System.Drawing.Point)
            /// </summary>
            public static bool IsPointInPolygon(Point testPoint, List<Point2D> contour)
            {
                if (contour == null || contour.Count < 3) return false;

                int intersections = 0;

                for (int i = 0; i < contour.Count; i++)
                {
                    var xi = contour[i].X;
                    var yi = contour[i].Y;
                    var xj = contour[(i + 1) % contour.Count].X;
                    var yj = contour[(i + 1) % contour.Count].Y;

                    if (((yi > testPoint.Y) != (yj > testPoint.Y)) && 
                        (testPoint.X < (xj - xi) * (testPoint.Y - yi) / (yj - yi) + xi))
                    {
                        intersections++;
                    }
                }

                return (intersections % 2) == 1;
            }

            /// <summary>
            /// Convert IntPoint to Point2D
            /// </summary>
            public static Point2D FromIntPoint(IntPoint point)
            {
                return new Point2D(point);
            }

            /// <summary>
            /// Convert Point2D to IntPoint
            /// </summary>
            public static IntPoint ToIntPoint(Point2D point)
            {
                return point.ToClipperPoint();
            }

            /// <summary>
            /// Convert list of Point2D to list of IntPoint
            /// </summary>
            public static List<IntPoint> ToIntPoints(List<Point2D> points)
            {
                return points?.Select(ToIntPoint).ToList() ?? new List<IntPoint>();
            }

            /// <summary>
            /// Convert list of IntPoint to list of Point2D
            /// </summary>
            public static List<Point2D> FromIntPoints(List<IntPoint> points)
            {
                return points?.Select(FromIntPoint).ToList() ?? new List<Point2D>();
            }

            /// <summary>
            /// Convert island (list of contours) to list of Point2D contours
            /// </summary>
            public static List<List<Point2D>> FromIsland(List<List<IntPoint>> island)
            {
                return island?.Select(contour => FromIntPoints(contour)).ToList() ?? new List<List<Point2D>>();
            }

            /// <summary>
            /// Convert list of Point2D contours to island (list of contours)
            /// </summary>
            public static List<List<IntPoint>> ToIsland(List<List<Point2D>> contours)
            {
                return contours?.Select(contour => ToIntPoints(contour)).ToList() ?? new List<List<IntPoint>>();
            }
        }
    }
}
