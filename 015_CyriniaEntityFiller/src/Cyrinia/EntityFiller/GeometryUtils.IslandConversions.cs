using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.EntityFiller;
using MSClipperLib;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        public static partial class GeometryUtils
        {
            /// <summary>
            /// Converts ExPolygons to separate islands where outer contours and holes are separate polygons
            /// This is needed for rendering algorithms that expect islands as separate contours without holes in the same structure
            /// </summary>
            /// <param name="expolygons">ExPolygons to convert</param>
            /// <returns>List of islands (each island is a list of contours and holes as separate polygons)</returns>
            public static List<List<IntPoint>> ConvertExPolygonsToIsland(ExPolygons expolygons)
            {
                var islands = new List<List<IntPoint>>();
                
                foreach (var expoly in expolygons)
                {
                    if (expoly?.contour != null && expoly.contour.Count > 0)
                    {
                        // Add the outer contour as a separate island
                        islands.Add(expoly.contour);
                        
                        // Add each hole as a separate island
                        if (expoly.holes != null)
                        {
                            foreach (var hole in expoly.holes)
                            {
                                if (hole != null && hole.Count > 0)
                                {
                                    islands.Add(hole);
                                }
                            }
                        }
                    }
                }
                
                return islands;
            }

            /// <summary>
            /// Converts an island (List of List of IntPoint) back to ExPolygons
            /// </summary>
            /// <param name="inputPolygons">Input island to convert</param>
            /// <returns>ExPolygons representation</returns>
            public static ExPolygons ConvertIslandToExPolygons(List<List<IntPoint>> inputPolygons)
            {
                var result = new ExPolygons();
                
                foreach (var contour in inputPolygons)
                {
                    var expoly = new ExPolygon();
                    expoly.contour = contour;
                    result.Add(expoly);
                }
                
                return result;
            }

            /// <summary>
            /// Converts an array of islands back to ExPolygons
            /// </summary>
            /// <param name="islands">Array of islands to convert</param>
            /// <returns>ExPolygons representation</returns>
            public static ExPolygons ConvertIslandsToExPolygons(List<List<List<IntPoint>>> islands)
            {
                var result = new ExPolygons();
                
                foreach (var island in islands)
                {
                    if (island != null)
                    {
                        foreach (var contour in island)
                        {
                            var expoly = new ExPolygon();
                            expoly.contour = contour;
                            result.Add(expoly);
                        }
                    }
                }
                
                return result;
            }

            /// <summary>
            /// Converts an island (List of List of IntPoint) to ExPolygons
            /// </summary>
            /// <param name="areaOutlines">The island data to convert</param>
            /// <returns>ExPolygons representation of the island</returns>
            public static ExPolygons IslandToExPolygons(List<List<IntPoint>> areaOutlines)
            {
                var result = new ExPolygons();
                var currentPolygon = new List<ExPolygon>();

                foreach (var contour in areaOutlines)
                {
                    double area = CalculateSignedArea(contour);

                    if (area > 0) // Outer contour
                    {
                        var expoly = new ExPolygon();
                        expoly.contour = contour;
                        currentPolygon.Add(expoly);
                    }
                    else if (area < 0 && currentPolygon.Count > 0) // Hole
                    {
                        // Add hole to the last polygon
                        currentPolygon.Last().holes.Add(contour);
                    }
                }

                result.AddRange(currentPolygon);
                return result;
            }

            /// <summary>
            /// Converts islands (List of List of List of IntPoint) to a flat list of polygons
            /// </summary>
            /// <param name="islands">The island data to convert</param>
            /// <returns>Flat list of polygon contours</returns>
            public static List<List<IntPoint>> IslandsToPolygons(List<List<List<IntPoint>>> islands)
            {
                var result = new List<List<IntPoint>>();
                
                if (islands != null)
                {
                    foreach (var island in islands)
                    {
                        if (island != null)
                        {
                            result.AddRange(island);
                        }
                    }
                }
                
                return result;
            }

            /// <summary>
            /// Converts a single contour into island format
            /// </summary>
            /// <param name="contour">The contour to convert</param>
            /// <returns>Island format (single-element list)</returns>
            public static List<List<IntPoint>> ContourToIsland(List<IntPoint> contour)
            {
                if (contour == null || !contour.Any())
                    return new List<List<IntPoint>>();
                
                return new List<List<IntPoint>> { new List<IntPoint>(contour) };
            }

            /// <summary>
            /// Helper method to extract all polygons from an island
            /// </summary>
            public static List<List<IntPoint>> ConvertIslandsToPolygons(List<List<List<IntPoint>>> islands)
            {
                var result = new List<List<IntPoint>>();
                
                foreach (var island in islands)
                {
                    if (island != null)
                    {
                        result.AddRange(island);
                    }
                }
                
                return result;
            }

            /// <summary>
            /// Translates 2D points by an offset
            /// </summary>
            /// <param name="points">Points to translate</param>
            /// <param name="offset">Translation offset</param>
            /// <returns>Translated points</returns>
            public static List<Point2D> Translate(List<Point2D> points, Point2D offset)
            {
                if (points == null)
                    return new List<Point2D>();

                return points.Select(p => new Point2D(
                    p.X + offset.X,
                    p.Y + offset.Y
                )).ToList();
            }

            /// <summary>
            /// Scales 2D points by a factor
            /// </summary>
            /// <param name="points">Points to scale</param>
            /// <param name="factor">Scale factor</param>
            /// <returns>Scaled points</returns>
            public static List<Point2D> Scale(List<Point2D> points, double factor)
            {
                if (points == null)
                    return new List<Point2D>();

                return points.Select(p => new Point2D(
                    (long)(p.X * factor),
                    (long)(p.Y * factor)
                )).ToList();
            }

            /// <summary>
            /// Rotates 2D points by an angle around a center point
            /// </summary>
            /// <param name="points">Points to rotate</param>
            /// <param name="angleDegrees">Rotation angle in degrees</param>
            /// <param name="center">Rotation center point</param>
            /// <returns>Rotated points</returns>
            public static List<Point2D> Rotate(List<Point2D> points, double angleDegrees, Point2D center)
            {
                if (points == null)
                    return new List<Point2D>();

                double angleRad = DegreesToRadians(angleDegrees);
                double cosAngle = Math.Cos(angleRad);
                double sinAngle = Math.Sin(angleRad);

                return points.Select(p =>
                {
                    // Translate to origin
                    double x = p.X - center.X;
                    double y = p.Y - center.Y;

                    // Rotate
                    double xNew = x * cosAngle - y * sinAngle;
                    double yNew = x * sinAngle + y * cosAngle;

                    // Translate back
                    return new Point2D(
                        (long)(xNew + center.X),
                        (long)(yNew + center.Y)
                    );
                }).ToList();
            }

            /// <summary>
            /// Performs offset operation on ExPolygons and returns the result as a PolyTree
            /// This preserves the hierarchical structure of the polygons (contours and holes)
            /// </summary>
            /// <param name="expolygons">Input ExPolygons to offset</param>
            /// <param name="delta">Offset distance in scaled coordinates</param>
            /// <param name="joinType">Join type for offset</param>
            /// <param name="miterLimit">Miter limit for sharp corners</param>
            /// <returns>PolyTree containing the offset result</returns>
            public static PolyTree OffsetExPolyTree(ExPolygons expolygons, double delta, JoinType joinType = JoinType.jtSquare, double miterLimit = 2.0)
            {
                if (expolygons == null || expolygons.Count == 0)
                {
                    return new PolyTree();
                }

                // Use common offset pipeline
                var (processed, pass) = OffsetExRaw(expolygons, delta, joinType, miterLimit);
                if (processed == null || processed.Count == 0)
                {
                    return new PolyTree();
                }

                // Determine safetyOffset logic
                if (pass > 1 && delta > 0)
                {
                    return ClipperUnionPolyTree(processed);
                }
                else
                {
                    // When offset is zero/pass <= 1, just clean the results
                    return ClipperDoPolyTree(
                        ClipType.ctUnion,
                        processed,
                        new ExPolygons(),
                        PolyFillType.pftNonZero,
                        ApplySafetyOffset.No);
                }
            }

            /// <summary>
            /// Expand polygons using Clipper offset operation
            /// </summary>
            public static List<List<IntPoint>> ExpandPolygons(List<List<IntPoint>> polygons, long expansionDistance)
            {
                if (polygons == null || !polygons.Any())
                    return new List<List<IntPoint>>();

                var expanded = new List<List<IntPoint>>();
                
                foreach (var polygon in polygons)
                {
                    if (polygon == null || polygon.Count < 3) continue;
                    
                    try
                    {
                        var co = new ClipperOffset();
                        co.AddPath(polygon, JoinType.jtRound, EndType.etClosedPolygon);
                        
                        var expandedPolygons = new List<List<IntPoint>>();
                        co.Execute(ref expandedPolygons, (double)expansionDistance);
                        
                        expanded.AddRange(expandedPolygons.Where(p => p != null && p.Count >= 3));
                    }
                    catch (Exception)
                    {
                        // Skip this polygon if expansion fails
                    }
                }
                
                return expanded;
            }

            /// <summary>
            /// Subtract clip polygons from subject polygons
            /// </summary>
            public static List<List<IntPoint>> SubtractPolygons(List<List<IntPoint>> subject, List<List<IntPoint>> clip)
            {
                if (subject == null || !subject.Any())
                    return new List<List<IntPoint>>();
                    
                if (clip == null || !clip.Any())
                    return new List<List<IntPoint>>(subject);
                
                try
                {
                    var clipper = new Clipper();
                    var solution = new List<List<IntPoint>>();
                    
                    clipper.AddPaths(subject, PolyType.ptSubject, true);
                    clipper.AddPaths(clip, PolyType.ptClip, true);
                    clipper.Execute(ClipType.ctDifference, solution, PolyFillType.pftEvenOdd);
                    
                    return solution.Where(p => p != null && p.Count >= 3).ToList();
                }
                catch (Exception)
                {
                    return new List<List<IntPoint>>(subject);
                }
            }
            /// <summary>
            /// Intersect subject and clip polygons
            /// </summary>
            public static List<List<IntPoint>> IntersectPolygons(List<List<IntPoint>> subject, List<List<IntPoint>> clip)
            {
                if (subject == null || !subject.Any() || clip == null || !clip.Any())
                    return new List<List<IntPoint>>();
                
                try
                {
                    var clipper = new Clipper();
                    var solution = new List<List<IntPoint>>();
                    
                    clipper.AddPaths(subject, PolyType.ptSubject, true);
                    clipper.AddPaths(clip, PolyType.ptClip, true);
                    clipper.Execute(ClipType.ctIntersection, solution, PolyFillType.pftEvenOdd);
                    
                    return solution.Where(p => p != null && p.Count >= 3).ToList();
                }
                catch (Exception)
                {
                    return new List<List<IntPoint>>();
                }
            }

            /// <summary>
            /// Union operation using Clipper
            /// </summary>
            public static List<List<IntPoint>> ClipperUnion(List<List<IntPoint>> polygons, PolyFillType fillType = PolyFillType.pftNonZero)
            {
                if (polygons == null || polygons.Count == 0)
                    return new List<List<IntPoint>>();

                try
                {
                    var clipper = new Clipper();
                    var solution = new List<List<IntPoint>>();

                    clipper.AddPaths(polygons, PolyType.ptSubject, true);
                    clipper.Execute(ClipType.ctUnion, solution, fillType, fillType);

                    return solution;
                }
                catch (Exception)
                {
                    return new List<List<IntPoint>>();
                }
            }

            /// <summary>
            /// Perform Clipper union operation for island processing
            /// </summary>
            public static PolyTree ClipperUnionPolyTree(List<List<IntPoint>> polygons, PolyFillType fillType = PolyFillType.pftNonZero)
            {
                if (polygons == null || polygons.Count == 0)
                    return new PolyTree();

                try
                {
                    var clipper = new Clipper();
                    var solution = new PolyTree();

                    clipper.AddPaths(polygons, PolyType.ptSubject, true);
                    clipper.Execute(ClipType.ctUnion, solution, fillType, fillType);

                    return solution;
                }
                catch (Exception)
                {
                    return new PolyTree();
                }
            }

            /// <summary>
            /// Perform Clipper union operation using ExPolygons and return PolyTree for island processing
            /// </summary>
            /// <param name="expolygons">Input ExPolygons to union</param>
            /// <param name="fillType">Fill type for Clipper operations</param>
            /// <returns>PolyTree containing the union result</returns>
            public static PolyTree ClipperUnionPolyTree(ExPolygons expolygons, PolyFillType fillType = PolyFillType.pftNonZero)
            {
                if (expolygons == null || expolygons.Count == 0)
                {
                    return new PolyTree();
                }

                var safetyOffset = ApplySafetyOffset.No;

                return ClipperDoPolyTree(
                    ClipType.ctUnion,
                    expolygons,
                    new ExPolygons(),
                    fillType,
                    safetyOffset);
            }
        }
    }
}
