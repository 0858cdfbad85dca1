using System;
using System.Collections.Generic;
using System.Linq;
using MSClipperLib;
using Paths64 = System.Collections.Generic.List<MSClipperLib.IntPoint>;
using Cyrinia.Aura.Engine.Util.GeometryBasics;

namespace Cyrinia.EntityFiller
{
    /// <summary>
    /// Helper class for support generation calculations.
    /// </summary>
    public static partial class SupportHelper
    {
        /// <summary>
        /// Geometry processing utilities for support generation
        /// </summary>
        public static partial class GeometryUtils
        {
            /// <summary>
            /// Simplify a polygon by removing points that are too close to the line between adjacent points.
            /// </summary>
            /// <param name="polygon">The input polygon</param>
            /// <param name="toleranceMM">The minimum distance from the line in mm</param>
            /// <returns>The simplified polygon</returns>
            public static List<IntPoint> SimplifyPolygon(List<IntPoint> polygon, double toleranceMM = 0.01)
            {
                if (polygon == null || polygon.Count < 3)
                    return polygon;

                long toleranceMicrons = MMToMicrons(toleranceMM);
                var simplified = new List<IntPoint>();
                
                for (int i = 0; i < polygon.Count; i++)
                {
                    IntPoint p1 = polygon[(i - 1 + polygon.Count) % polygon.Count]; 
                    IntPoint p2 = polygon[i];
                    IntPoint p3 = polygon[(i + 1) % polygon.Count];

                    // Calculate minimum distance from p2 to line between p1 and p3
                    long dx = p3.X - p1.X;
                    long dy = p3.Y - p1.Y;
                    long lineLengthSquared = dx * dx + dy * dy;

                    if (lineLengthSquared == 0) continue; // p1 and p3 are the same point

                    // Project point p2 onto the line
                    double t = ((p2.X - p1.X) * dx + (p2.Y - p1.Y) * dy) / (double)lineLengthSquared;
                    
                    double projX = p1.X + t * dx;
                    double projY = p1.Y + t * dy;

                    // Calculate distance from p2 to projected point
                    double distX = p2.X - projX;
                    double distY = p2.Y - projY;
                    double distanceSquared = distX * distX + distY * distY;

                    // Keep point if it's far enough from the line
                    if (distanceSquared > toleranceMicrons * toleranceMicrons)
                    {
                        simplified.Add(p2);
                    }
                }

                // Ensure we don't over-simplify
                if (simplified.Count < 3)
                    return polygon;

                return simplified;
            }
            
            /// <summary>
            /// Clean polygon by removing collinear points and small segments.
            /// </summary>
            /// <param name="polygon">The input polygon</param>
            /// <param name="distanceMM">Minimum distance threshold in mm</param>
            /// <returns>The cleaned polygon</returns>
            public static List<IntPoint> CleanPolygon(List<IntPoint> polygon, double distanceMM = 0.01)
            {
                if (polygon == null || polygon.Count < 3)
                    return polygon ?? new List<IntPoint>();

                try
                {
                    List<IntPoint> cleaned = Clipper.CleanPolygon(polygon, MMToMicrons(distanceMM), true);
                    return cleaned != null && cleaned.Count >= 3 ? cleaned : polygon;
                }
                catch (Exception)
                {
                    return polygon;
                }
            }
            
            /// <summary>
            /// Clean multiple polygons by removing collinear points and small segments.
            /// </summary>
            /// <param name="polygons">The input polygons</param>
            /// <param name="distanceMM">Minimum distance threshold in mm</param>
            /// <returns>The cleaned polygons</returns>
            public static List<List<IntPoint>> CleanPolygons(List<List<IntPoint>> polygons, double distanceMM = 0.01)
            {
                if (polygons == null || !polygons.Any())
                    return polygons ?? new Polygons();

                try
                {
                    List<List<IntPoint>> cleaned = Clipper.CleanPolygons(polygons, MMToMicrons(distanceMM));
                    return cleaned?.Where(p => p != null && p.Count >= 3).ToList() ?? new List<List<IntPoint>>();
                }
                catch (Exception)
                {
                    return polygons;
                }
            }
            
            /// <summary>
            /// Clean an island (outer polygon + holes) by removing collinear points and small segments.
            /// </summary>
            /// <param name="island">The input island</param>
            /// <param name="distanceMM">Minimum distance threshold in mm</param>
            /// <returns>The cleaned island</returns>
            public static List<List<IntPoint>> CleanIsland(List<List<IntPoint>> island, double distanceMM = 0.01)
            {
                if (island == null || !island.Any())
                    return island ?? new List<List<IntPoint>>();

                try
                {
                    List<List<IntPoint>> cleaned = Clipper.CleanPolygons(island, MMToMicrons(distanceMM));
                    return cleaned?.Where(p => p != null && p.Count >= 3).ToList() ?? new List<List<IntPoint>>();
                }
                catch (Exception)
                {
                    return island;
                }
            }
            /// <summary>
            /// Clean ExPolygons by removing collinear points and small segments.
            /// The contour and each hole are cleaned separately; an ExPolygon whose contour
            /// degenerates is dropped, degenerate holes are dropped.
            /// </summary>
            /// <param name="expolygons">Input ExPolygons</param>
            /// <param name="distanceMM">Cleaning distance in millimeters (default 0.01mm = 10 microns)</param>
            /// <returns>Cleaned ExPolygons</returns>
            public static ExPolygons CleanExPolygons(ExPolygons expolygons, double distanceMM = 0.01)
            {
                if (expolygons == null || !expolygons.Any())
                    return expolygons ?? new ExPolygons();

                var cleaned = new ExPolygons();
                long distMicrons = MMToMicrons(distanceMM);
                
                foreach (var expoly in expolygons)
                {
                    if (expoly == null || expoly.IsEmpty())
                        continue;
                    
                    try
                    {
                        if (expoly.contour == null || expoly.contour.Count < 3)
                            continue;

                        List<IntPoint> cleanedContour = Clipper.CleanPolygon(expoly.contour, distMicrons, true);
                        if (cleanedContour != null && cleanedContour.Count >= 3)
                        {
                            // Clean holes
                            ExPolygon cleanedExPoly = new ExPolygon();
                            cleanedExPoly.contour = cleanedContour;

                            if (expoly.holes != null)
                            {
                                foreach (var hole in expoly.holes)
                                {
                                    if (hole == null || hole.Count < 3)
                                        continue;

                                    List<IntPoint> cleanedHole = Clipper.CleanPolygon(hole, distMicrons, true);
                                    if (cleanedHole != null && cleanedHole.Count >= 3)
                                    {
                                        cleanedExPoly.holes.Add(cleanedHole);
                                    }
                                }
                            }

                            cleaned.Add(cleanedExPoly);
                        }
                    }
                    catch (Exception)
                    {
                        // If cleaning fails, keep original
                        cleaned.Add(expoly);
                    }
                }

                return cleaned;
            }
            
            /// <summary>
            /// Perform Clipper union operation and return PolyTree for proper hole handling.
            /// </summary>
            /// <param name="expolygons">Input ExPolygons</param>
            /// <returns>PolyTree containing union result</returns>
            public static PolyTree ClipperUnionPolyTree(ExPolygons expolygons)
            {
                if (expolygons == null || expolygons.Count == 0)
                    return new PolyTree();
                
                return ClipperDoPolyTree(ClipType.ctUnion, expolygons, new ExPolygons(), PolyFillType.pftNonZero, ApplySafetyOffset.No);
            }

            /// <summary>
            /// Union polygon paths and return PolyTree.
            /// </summary>
            public static PolyTree ClipperUnionPolyTree(List<Paths64> paths)
            {
                if (paths == null || paths.Count == 0)
                    return new PolyTree();

                ExPolygons expolygons = new();
                foreach (var poly in paths)
                {
                    if (poly != null && poly.Count >= 3)
                    {
                        expolygons.Add(new ExPolygon { contour = poly });
                    }
                }

                return ClipperUnionPolyTree(expolygons);
            }
            
            /// <summary>
            /// Perform Clipper difference operation with PolyTree result.
            /// </summary>
            /// <param name="subject">Subject ExPolygons</param>
            /// <param name="clip">Clip ExPolygons</param>
            /// <param name="applySafetyOffset">Whether to apply safety offset</param>
            /// <returns>PolyTree containing difference result</returns>
            public static PolyTree ClipperDiffPolyTree(ExPolygons subject, ExPolygons clip, ApplySafetyOffset applySafetyOffset = ApplySafetyOffset.Yes)
            {
                if (subject == null || subject.Count == 0)
                    return new PolyTree();
                
                if (clip == null || clip.Count == 0)
                    return ClipperDoPolyTree(ClipType.ctUnion, subject, new ExPolygons(), PolyFillType.pftNonZero, ApplySafetyOffset.No); // doesn't apply safety offset
                
                return ClipperDoPolyTree(ClipType.ctDifference, subject, clip, PolyFillType.pftNonZero, applySafetyOffset);
            }

            /// <summary>
            /// Perform Clipper intersection operation with PolyTree result.
            /// </summary>
            /// <param name="subject">Subject ExPolygons</param>
            /// <param name="clip">Clip ExPolygons</param>
            /// <param name="applySafetyOffset">Whether to apply safety offset (default: No)</param>
            /// <returns>PolyTree containing intersection result</returns>
            public static PolyTree ClipperIntersectionPolyTree(
                ExPolygons subject, 
                ExPolygons clip, 
                ApplySafetyOffset applySafetyOffset = ApplySafetyOffset.No)
            {
                if (subject == null || subject.Count == 0 || clip == null || clip.Count == 0)
                    return new PolyTree();
                
                return ClipperDoPolyTree(ClipType.ctIntersection, subject, clip, PolyFillType.pftNonZero, applySafetyOffset);
            }
            
            /// <summary>
            /// MATLAB: clipPolytree
            /// Performs polygon clipping/boolean operations and returns the result as a PolyTree structure.
            /// </summary>
            /// <param name="clipType">Type of clipping operation (Union, Difference, Intersection, Xor)</param>
            /// <param name="subject">Subject paths</param>
            /// <param name="clip">Clip paths</param>
            /// <param name="fillType">Polygon fill type</param>
            /// <param name="doSafetyOffset">Whether to apply safety offset to clip</param>
            /// <returns>PolyTree containing the clipping result</returns>
            public static PolyTree ClipPolytree(ClipType clipType, IEnumerable<List<IntPoint>> subject, IEnumerable<List<IntPoint>> clip, PolyFillType fillType, ApplySafetyOffset doSafetyOffset)
            {
                if (doSafetyOffset == ApplySafetyOffset.Yes && clipType == ClipType.ctUnion)
                    throw new ArgumentException("If ApplySafetyOffset==DoNot, then clipType can not be Union");
                
                if (doSafetyOffset == ApplySafetyOffset.Yes) 
                {
                    var safetyOffsetResult = SafetyOffset(clip);
                    clip = safetyOffsetResult;
                }

                var clipper = new Clipper();
                clipper.AddPaths(subject.ToList(), PolyType.ptSubject, true);
                clipper.AddPaths(clip.ToList(), PolyType.ptClip, true);
                var polyTree = new PolyTree();
                clipper.Execute(clipType, polyTree, fillType, fillType);
                return polyTree;
            }

            /// <summary>
            /// Check if a polygon is valid (has enough points, non-zero area and no repeated consecutive points).
            /// </summary>
            /// <param name="polygon">The polygon to validate</param>
            /// <returns>True if valid, false otherwise</returns>
            public static bool IsValidPolygon(List<IntPoint> polygon)
            {
                if (polygon == null || polygon.Count < 3)
                    return false;

                double area = Clipper.Area(polygon);
                if (Math.Abs(area) < 1e-9)
                    return false;

                for (int i = 0; i < polygon.Count; i++)
                {
                    IntPoint current = polygon[i];
                    IntPoint next = polygon[(i + 1) % polygon.Count];

                    if (current.X == next.X && current.Y == next.Y)
                        return false;
                }

                return true;
            }
            
            /// <summary>
            /// Check if an island (outer polygon + holes) is valid.
            /// </summary>
            /// <param name="island">The island to validate</param>
            /// <returns>True if valid, false otherwise</returns>
            public static bool IsValidIsland(List<List<IntPoint>> island)
            {
                if (island == null || !island.Any())
                    return false;

                foreach (var polygon in island)
                {
                    if (!IsValidPolygon(polygon))
                        return false;
                }

                return true;
            }

            /// <summary>
            /// Filter out invalid polygons from a list of polygons.
            /// </summary>
            /// <param name="polygons">The polygons to filter</param>
            /// <returns>List of valid polygons</returns>
            public static List<List<IntPoint>> FilterValidPolygons(List<List<IntPoint>> polygons)
            {
                if (polygons == null)
                    return new List<List<IntPoint>>();

                return polygons.Where(p => IsValidPolygon(p)).ToList();
            }
            
            /// <summary>
            /// Find the closest point on a polygon to a given point.
            /// </summary>
            /// <param name="point">The reference point</param>
            /// <param name="polygon">The polygon to search (can be any valid polygon, including outerSupport)</param>
            /// <returns>The closest point on the polygon, or the original point if polygon is empty</returns>
            public static IntPoint FindClosestPointOnPolygon(List<IntPoint> polygon, SupportHelper.Point2D point)
            {
                if (polygon == null || polygon.Count == 0)
                    return new IntPoint(point.X, point.Y);

                var closestPoint = polygon[0];
                double minDistance = double.MaxValue;

                for (int i = 0; i < polygon.Count; i++)
                {
                    var currentPoint = polygon[i];
                    var nextPoint = polygon[(i + 1) % polygon.Count];

                    // Find closest point on this edge
                    var closestOnEdge = ProjectPointOntoSegmentIntPoint(
                        point, currentPoint, nextPoint);

                    double distance = DistanceSquaredIntPoint(point, closestOnEdge);
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        closestPoint = closestOnEdge;
                    }
                }
                return closestPoint;
            }


            /// <summary>
            /// Project a point onto a line segment.
            /// </summary>
            /// <param name="point">The point to project</param>
            /// <param name="lineStart">Start of the line segment</param>
            /// <param name="lineEnd">End of the line segment</param>
            /// <returns>The projected point</returns>
            public static IntPoint ProjectPointOntoSegmentIntPoint(SupportHelper.Point2D point, IntPoint lineStart, IntPoint lineEnd)
            {
                long dx = lineEnd.X - lineStart.X;
                long dy = lineEnd.Y - lineStart.Y;

                if (dx == 0 && dy == 0)
                    return lineStart;

                double t = ((point.X - lineStart.X) * dx + (point.Y - lineStart.Y) * dy) / (double)(dx * dx + dy * dy);
                t = Math.Max(0, Math.Min(1, t));

                return new IntPoint(
                    lineStart.X + (long)(t * dx),
                    lineStart.Y + (long)(t * dy)
                );
            }


            public static SupportHelper.Point2D ProjectPointOntoSegmentPoint2D(SupportHelper.Point2D point, IntPoint a, IntPoint b)
            {
                long dx = b.X - a.X;
                long dy = b.Y - a.Y;

                if (dx == 0 && dy == 0)
                    return new SupportHelper.Point2D(a.X, a.Y);

                double t = ((point.X - a.X) * dx + (point.Y - a.Y) * dy) / (double)(dx * dx + dy * dy);
                t = Math.Max(0, Math.Min(1, t));

                return new SupportHelper.Point2D(
                    (long)(a.X + t * dx),
                    (long)(a.Y + t * dy)
                );
            }


            /// <summary>
            /// Calculate squared distance between two IntPoints.
            /// </summary>
            /// <param name="p1">First point</param>
            /// <param name="p2">Second point</param>
            /// <returns>Squared distance</returns>
            public static double DistanceSquaredIntPoint(SupportHelper.Point2D p1, IntPoint p2)
            {
                long dx = p2.X - p1.X;
                long dy = p2.Y - p1.Y;
                return dx * dx + dy * dy;
            }

        }
    }

}
