using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using MSClipperLib;
using ClipperOffset = MSClipperLib.ClipperOffset;
using EndType = MSClipperLib.EndType;
using JoinType = MSClipperLib.JoinType;



namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        /// <summary>
        /// This class provides geometric utility functions for island point testing.
        /// These are the core mathematical functions needed to determine if 2D points
        /// fall inside ExPolygons with proper hole handling.
        /// </summary>
        public static partial class GeometryUtils
        {
            /// <summary>
            /// Test if a 2D point lies within an ExPolygons structure (union of multiple ExPolygons)
            /// </summary>
            /// <param name="point">Point to test</param>
            /// <param name="expolygons">ExPolygons structure to test against</param>
            /// <returns>True if point is inside any valid region, false otherwise</returns>
            public static bool IsPointInExPolygons(Point2D point, ExPolygons expolygons)
            {
                // A null or empty set contains no point.
                if (expolygons == null || expolygons.Count == 0)
                    return false;
                try
                {
                    foreach (var expoly in expolygons)
                    {
                        // Holes are checked only once the point is inside this contour. A point
                        // inside a hole of one ExPolygon does not return false straight away; the
                        // loop moves on, so another ExPolygon covering that spot can still claim
                        // it.
                        if (expoly != null && !expoly.IsEmpty() && IsPointInPolygon(point, expoly.contour))
                        {
                            bool inHole = false;
                            if (expoly.holes != null && expoly.holes.Count > 0)
                            {
                                foreach (var hole in expoly.holes)
                                {
                                    // Holes with fewer than 3 points enclose no area and are
                                    // treated as absent.
                                    if (hole == null || hole.Count < 3) continue;
                                    if (IsPointInPolygon(point, hole))
                                    {
                                        inHole = true;
                                        break;
                                    }
                                }
                            }
                            // A point that falls in a hole just skips this ExPolygon. The result
                            // is true if any member of the union contains it.
                            if (!inHole)
                                return true;
                        }
                    }
                    return false;
                }
                catch (Exception)
                {
                    // Any failure is reported as "outside", so callers cannot tell an error apart
                    // from a miss.
                    return false;
                }
            }
            
            /// <summary>
            /// Test if a 2D point lies within a single ExPolygon (contour minus holes)
            /// </summary>
            /// <param name="point">Point to test</param>
            /// <param name="expoly">ExPolygon to test against</param>
            /// <returns>True if point is inside the ExPolygon, false otherwise</returns>
            public static bool IsPointInExPolygon(Point2D point, ExPolygon expoly)
            {
                // A null or empty ExPolygon contains no point.
                if (expoly == null || expoly.IsEmpty())
                    return false;
                
                try
                {
                    // First check if point is inside the main contour
                    if (!IsPointInPolygon(point, expoly.contour))
                        return false;
                    
                    // Then check if it's inside any holes (which would exclude it)
                    if (expoly.holes != null && expoly.holes.Count > 0)
                    {
                        foreach (var hole in expoly.holes)
                        {
                            // Holes with fewer than 3 points are ignored, as in
                            // IsPointInExPolygons.
                            if (hole != null && hole.Count >= 3)
                            {
                                // If point is inside a hole, exclude it
                                if (IsPointInPolygon(point, hole))
                                    return false;
                            }
                        }
                    }
                    
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            
            /// <summary>
            /// Test if a 2D point lies on the boundary of a polygon
            /// </summary>
            /// <param name="point">Point to test</param>
            /// <param name="polygon">Polygon to test against</param>
            /// <param name="toleranceMicrons">Tolerance for boundary detection in microns</param>
            /// <returns>True if point is on polygon boundary, false otherwise</returns>
            public static bool IsPointOnPolygonBoundary(Point2D point, List<IntPoint> polygon, long toleranceMicrons = 100)
            {
                // Fewer than 3 points cannot form edges to measure against.
                if (polygon == null || polygon.Count < 3)
                    return false;
                
                try
                {
                    // Test each edge of the polygon
                    for (int i = 0; i < polygon.Count; i++)
                    {
                        Point2D p1 = new Point2D(polygon[i]);
                        // The modulo closes the polygon: with 4 vertices, i = 3 pairs vertex 3
                        // with vertex 0.
                        Point2D p2 = new Point2D(polygon[(i + 1) % polygon.Count]);
                        
                        // Calculate distance from point to line segment
                        double distance = DistanceToSegment(point, p1, p2);

                        // The comparison is inclusive and uses the same units as the coordinates.
                        // With the default of 100, a point exactly 100 away counts as on the
                        // boundary.
                        if (distance <= toleranceMicrons) 
                            return true;
                    }
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            
            /// <summary>
            /// Calculate the distance from a point to a line segment
            /// </summary>
            /// <param name="point">Point to measure from</param>
            /// <param name="segStart">Start of line segment</param>
            /// <param name="segEnd">End of line segment</param>
            /// <returns>Distance in microns</returns>
            public static double DistanceToSegment(Point2D point, Point2D segStart, Point2D segEnd)
            {
                try
                {
                    double dx = segEnd.X - segStart.X;
                    double dy = segEnd.Y - segStart.Y;
                    
                    // A zero-length segment would make the denominator below zero, so it is
                    // measured as a single point instead.
                    if (Math.Abs(dx) < 1e-10 && Math.Abs(dy) < 1e-10)
                    {
                        // Degenerate segment (point)
                        return Distance(point, segStart);
                    }

                    // t is where the point projects onto the segment, as a fraction of its length.
                    // For segment (0,0)-(10,0) and point (5,3), t = 50/100 = 0.5, the projection
                    // is (5,0) and the distance is 3.
                    double t = ((point.X - segStart.X) * dx + (point.Y - segStart.Y) * dy) / (dx * dx + dy * dy);
                    // Clamping makes points beyond an end measure to that endpoint. For point
                    // (15,3), t = 1.5 becomes 1, the projection is (10,0) and the distance is
                    // sqrt(25+9) ≈ 5.83.
                    t = Math.Max(0, Math.Min(1, t));
                    
                    double projX = segStart.X + t * dx;
                    double projY = segStart.Y + t * dy;
                    
                    double dxFinal = point.X - projX;
                    double dyFinal = point.Y - projY;
                    
                    return Math.Sqrt(dxFinal * dxFinal + dyFinal * dyFinal);
                }
                catch (Exception)
                {
                    // MaxValue makes a failed measurement fail any "distance <= tolerance" test
                    // rather than look like a hit.
                    return double.MaxValue;
                }
            }
            
            /// <summary>
            /// Test if a point is inside or on the boundary of an ExPolygons
            /// </summary>
            /// <param name="point">Point to test</param>
            /// <param name="expolygons">ExPolygons to test against</param>
            /// <param name="toleranceMicrons">Tolerance for boundary detection</param>
            /// <returns>True if point is inside or on boundary</returns>
            public static bool IsPointInOrOnExPolygons(Point2D point, ExPolygons expolygons, long toleranceMicrons = 100)
            {
                if (expolygons == null || expolygons.Count == 0)
                    return false;
                
                try
                {
                    foreach (var expoly in expolygons)
                    {
                        if (expoly != null && !expoly.IsEmpty())
                        {
                            // Check interior
                            if (IsPointInExPolygon(point, expoly))
                                return true;
                            
                            // Check boundary
                            if (IsPointOnPolygonBoundary(point, expoly.contour, toleranceMicrons))
                                return true;
                        }
                    }
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            
            /// <summary>
            /// Test if a point is inside a polygon using Clipper's built-in function (alternative method)
            /// </summary>
            /// <param name="point">Point to test</param>
            /// <param name="polygon">Polygon to test against</param>
            /// <returns>True if point is inside polygon</returns>
            public static bool IsPointInPolygonClipper(Point2D point, List<IntPoint> polygon)
            {
                // Fewer than 3 points enclose no area.
                if (polygon == null || polygon.Count < 3)
                    return false;
                
                try
                {
                    // Clipper works on integer points, so the test point is converted before the
                    // call.
                    IntPoint ip = new IntPoint(point.X, point.Y);
                    // Nonzero includes -1 for a point on the edge, so boundary points count as
                    // inside here.
                    return Clipper.PointInPolygon(ip, polygon) != 0;
                }
                catch (Exception)
                {
                    // Fallback to our manual implementation
                    return IsPointInPolygon(point, polygon);
                }
            }
            
            /// <summary>
            /// Batch test multiple points against ExPolygons (more efficient for multiple points)
            /// </summary>
            /// <param name="points">Points to test</param>
            /// <param name="expolygons">ExPolygons to test against</param>
            /// <returns>List of boolean results corresponding to input points</returns>
            public static List<bool> ArePointsInExPolygons(List<Point2D> points, ExPolygons expolygons)
            {
                var results = new List<bool>();
                
                if (points == null || points.Count == 0)
                    return results;
                
                if (expolygons == null || expolygons.Count == 0)
                {
                    // With nothing to test against, every point is outside, and the result still
                    // has one entry per point.
                    results.AddRange(Enumerable.Repeat(false, points.Count));
                    return results;
                }
                
                try
                {
                    foreach (var point in points)
                    {
                        // Each result at index i matches points[i]. If the loop throws, the list
                        // stops early and is shorter than points.
                        results.Add(IsPointInExPolygons(point, expolygons));
                    }
                }
                catch (Exception)
                {
                    // Return partial results on error
                }
                
                return results;
            }
            
            /// <summary>
            /// Filter points to keep only those inside an ExPolygons
            /// </summary>
            /// <param name="points">Points to filter</param>
            /// <param name="expolygons">ExPolygons to filter against</param>
            /// <returns>Points that are inside the ExPolygons</returns>
            public static List<Point2D> FilterPointsInsideExPolygons(List<Point2D> points, ExPolygons expolygons)
            {
                var result = new List<Point2D>();
                
                // An empty or null ExPolygons contains nothing, so no point passes.
                if (points == null || points.Count == 0 || expolygons == null || expolygons.Count == 0)
                    return result;
                
                try
                {
                    foreach (var point in points)
                    {
                        if (IsPointInExPolygons(point, expolygons))
                        {
                            result.Add(point);
                        }
                    }
                }
                catch (Exception)
                {
                    // Return partial results on error
                }
                
                return result;
            }
            
            /// <summary>
            /// Filter points to keep only those outside an ExPolygons
            /// </summary>
            /// <param name="points">Points to filter</param>
            /// <param name="expolygons">ExPolygons to filter against</param>
            /// <returns>Points that are outside the ExPolygons</returns>
            public static List<Point2D> FilterPointsOutsideExPolygons(List<Point2D> points, ExPolygons expolygons)
            {
                var result = new List<Point2D>();
                
                if (points == null || points.Count == 0)
                    return result;
                
                if (expolygons == null || expolygons.Count == 0)
                    return new List<Point2D>(points); // All points are outside empty expolygons

                try
                {
                    foreach (var point in points)
                    {
                        if (!IsPointInExPolygons(point, expolygons))
                        {
                            result.Add(point);
                        }
                    }
                }
                catch (Exception)
                {
                    // Return partial results on error
                }
                
                return result;
            }


            /// <summary>
            /// Apply safety offset to overhang regions to prevent support placement at boundary edges
            /// </summary>
            /// <param name="island">Original overhang regions</param>
            /// <param name="offsetMicrons">Offset distance in microns (100 = 0.1mm)</param>
            /// <param name="autoFixOrientation">Whether to automatically fix hole orientations</param>
            /// <returns>Offset overhang regions</returns>
            public static List<List<IntPoint>> OffsetIsland(
                List<List<IntPoint>> island, 
                long offsetMicrons, 
                bool autoFixOrientation = true)
            {
                if (island == null || island.Count == 0)
                    return new List<List<IntPoint>>();

                // Work with copies to preserve original
                if (autoFixOrientation)
                {
                    // Reverse works in place, so the copy keeps the caller's lists unchanged.
                    // Without autoFixOrientation the caller's paths go to Clipper as they are, in
                    // whatever winding they have.
                    island = CopyIsland(island);
                    ValidateAndFixIslandOrientation(island);
                }

                // The arguments are Clipper's miter limit (2.0), which has no effect with round
                // joins, and its arc tolerance (0.25 coordinate units), which sets how closely
                // rounded corners follow a true arc.
                ClipperOffset offsetter = new ClipperOffset(2.0, 0.25);
                
                // Add all paths to the offsetter
                foreach (var path in island)
                {
                    if (path != null && path.Count >= 3)
                    {
                        // Clipper recognises holes by their winding being opposite to the outer
                        // path, so the orientation fix in OffsetIsland must run before paths are
                        // added here; jtRound rounds corners and etClosedPolygon treats each path
                        // as closed.
                        offsetter.AddPath(path, JoinType.jtRound, EndType.etClosedPolygon);
                    }
                }
                
                // Execute the offset operation
                List<List<IntPoint>> offsetIslandResult = new List<List<IntPoint>>();
                // A positive offset grows outer boundaries and shrinks holes, and a negative one
                // does the reverse. Shrinking can split a region in two or remove it entirely, so
                // the result may hold more or fewer paths than the input.
                offsetter.Execute(ref offsetIslandResult, offsetMicrons);

                List<List<IntPoint>> safeIsland = new List<List<IntPoint>>();
                foreach (var region in offsetIslandResult)
                {
                    // Results with fewer than 3 points enclose no area and are dropped.
                    if (region != null && region.Count >= 3)
                    {
                        safeIsland.Add(region);
                    }
                }

                return safeIsland;
            }
            



            /// <summary>
            /// Ensure proper orientation of outer polygons and holes for correct point-in-polygon testing
            /// </summary>
            /// <param name="island">The island structure with outer polygons and holes</param>
            public static void ValidateAndFixIslandOrientation(List<List<IntPoint>> island)
            {
                if (island == null || island.Count == 0)
                    return;
                
                // First polygon is assumed to be the outer boundary
                // Make sure it's counter-clockwise
                for (int i = 0; i < island.Count; i++)
                {
                    var polygon = island[i];
                    if (polygon == null || polygon.Count < 3)
                        continue;
                        
                    // Calculate orientation using signed area
                    bool isCCW = Clipper.Orientation(polygon);
                    
                    // Index 0 is always treated as the outer boundary and every later entry as a
                    // hole, whatever the actual nesting. The outer path gets positive Clipper
                    // orientation and holes get negative.
                    if (i == 0)
                    {
                        // Outer boundary should be CCW
                        if (!isCCW)
                        {
                            // Reverse to make CCW
                            polygon.Reverse();
                        }
                    }
                    else
                    {
                        // Holes should be CW (opposite of outer boundary)
                        if (isCCW)
                        {
                            // Reverse to make CW
                            polygon.Reverse();
                        }
                    }
                }
            }

            /// <summary>
            /// Create a deep copy of point lists
            /// </summary>
            /// <param name="regions">Original point lists</param>
            /// <returns>Deep copy of point lists</returns>
            private static List<List<IntPoint>> CopyIsland(List<List<IntPoint>> regions)
            {
                var result = new List<List<IntPoint>>();

                foreach (var region in regions)
                {
                    // Null entries are dropped, so later entries move down. Whichever region ends
                    // up at index 0 is then treated as the outer boundary by the orientation step.
                    if (region != null)
                    {
                        // The new list is reversed independently of the caller's list.
                        result.Add(new List<IntPoint>(region));
                    }
                }

                return result;
            }

            /// <summary>
            /// Apply safety offset to island to prevent support placement at boundary edges
            /// </summary>
            /// <param name="island">Original island regions</param>
            /// <param name="offsetMicrons">Offset distance in microns ( 100 = 0.1mm)</param>
            /// <returns>Offset island regions</returns>
            public static List<List<IntPoint>> OffsetIsland2(List<List<IntPoint>> island, long offsetMicrons)
            {
                if (island == null || island.Count == 0)
                    return new List<List<IntPoint>>();

                // Unlike OffsetIsland, this passes paths to Clipper in their given winding. Holes
                // offset correctly only if the caller already wound them opposite to the outer
                // path.
                ClipperOffset offsetter = new ClipperOffset(2.0, 0.25);
                
                // Add all paths to the offsetter
                foreach (var path in island)
                {
                    if (path != null && path.Count >= 3)
                    {
                        offsetter.AddPath(path, JoinType.jtRound, EndType.etClosedPolygon);
                    }
                }

                // Execute the offset operation
                List<List<IntPoint>> offsetIslandResult = new List<List<IntPoint>>();
                offsetter.Execute(ref offsetIslandResult, offsetMicrons);

                List<List<IntPoint>> safeIsland = new List<List<IntPoint>>();
                foreach (var region in offsetIslandResult)
                {
                    // Results with fewer than 3 points enclose no area and are dropped.
                    if (region != null && region.Count >= 3)
                    {
                        safeIsland.Add(region);
                    }
                }

                return safeIsland;
            }

            /// <summary>
            /// Test if a point lies within an island structure (outer boundary with holes)
            /// </summary>
            /// <param name="point">Point to test in micrometers, {x=valX, y=valY}</param>
            /// <param name="island">Island structure: outer boundary with holes</param>
            /// <returns>True if point is inside the island (inside outer boundary, outside all holes), false otherwise</returns>
            public static bool IsPointInIsland(IntPoint point, List<List<IntPoint>> island)
            {
                // With no outer boundary there is nothing to be inside.
                if (island == null || island.Count == 0)
                    return false;

                if (island.Count > 0)
                {
                    // Check if point is inside the outer boundary (first polygon)
                    if (Clipper.PointInPolygon(point, island[0]) == 0)
                        return false; // Outside outer boundary
                }
                else
                        return false;


                // Check if point is outside all holes (additional polygons)
                for (int i = 1; i < island.Count; i++)
                {
                    // Any nonzero result, including -1 on a hole's edge, excludes the point. A
                    // point lying exactly on a hole boundary is therefore outside the island.
                    if (Clipper.PointInPolygon(point, island[i]) != 0)
                        return false; // Inside a hole, so not within island
                }

                 // Point is inside outer boundary and outside all holes
                return true;
            }


            /// <summary>
            /// Test if a point lies within an island structure (outer boundary with holes)
            /// </summary>
            /// <param name="point">Point to test</param>
            /// <param name="island">Island structure: outer boundary with holes</param>
            /// <returns>True if point is inside the island (inside outer boundary, outside all holes), false otherwise</returns>
            public static bool IsPointInIsland(Point2D point, ExPolygon island)
            {
                // Same contour-minus-holes rule as IsPointInExPolygon.
                if (island == null || island.IsEmpty())
                    return false;

                
                try
                {
                    // First check if point is inside the main contour
                    if (!IsPointInPolygon(point, island.contour))
                        return false;
                    
                    // Then check if it's inside any holes (which would exclude it)
                    if (island.holes != null && island.holes.Count > 0)
                    {
                        foreach (var hole in island.holes)
                        {
                            if (hole != null && hole.Count >= 3)
                            {
                                // If point is inside a hole, exclude it
                                if (IsPointInPolygon(point, hole))
                                    return false;
                            }
                        }
                    }
                    
                    return true;
                    
                    
                    
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}
