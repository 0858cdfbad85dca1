using System;
using System.Collections.Generic;
using System.Linq;
using MSClipperLib;
using Cyrinia.Aura.Engine.Util.GeometryBasics;

namespace Cyrinia.EntityFiller
{
    /// <summary>
    /// Provides geometric utility methods for 3D printing support structure generation.
    /// Handles polygon operations, overlap detection, and measurement conversions.
    /// </summary>
    public static partial class SupportHelper
    {
        public static partial class GeometryUtils
        {
            /// <summary>
            /// Performs iterative island offsetting operations.
            /// Applies sequential offset transformations to an island geometry.
            /// </summary>
            /// <param name="island">Input island geometry</param>
            /// <param name="delta">Offset distance per iteration</param>
            /// <param name="iterations">Number of offset iterations to perform</param>
            /// <param name="joinType">Join style for offset corners</param>
            /// <param name="miterLimit">Miter limit for corner treatment</param>
            /// <returns>Offset island geometry after all iterations</returns>
            public static List<List<IntPoint>> IslandOffsetMultiple(
                List<List<IntPoint>> island, 
                double delta, 
                int iterations,
                JoinType joinType = JoinType.jtSquare,
                double miterLimit = 2.0)
            {
                if (island == null || island.Count == 0 || iterations <= 0)
                    return island ?? new List<List<IntPoint>>();
                
                var result = new List<List<IntPoint>>(island); // Clone the island
                
                for (int i = 0; i < iterations; i++)
                {
                    result = IslandOffset(result, delta, joinType, miterLimit);
                    if (result == null || result.Count == 0)
                        break;
                }
                
                return result;
            }
            
            /// <summary>
            /// Performs layer-wise offsetting operations for multi-layer support structures.
            /// </summary>
            /// <param name="island">Input island geometry for offsetting</param>
            /// <param name="delta">Offset distance per layer</param>
            /// <param name="layerCount">Number of layers to process</param>
            /// <param name="joinType">Join style for offset corners</param>
            /// <param name="miterLimit">Miter limit for corner treatment</param>
            /// <returns>List of offset geometries for each layer</returns>
            public static List<List<List<IntPoint>>> IslandOffsetLayers(
                List<List<IntPoint>> island, 
                double delta, 
                int layerCount,
                JoinType joinType = JoinType.jtSquare,
                double miterLimit = 2.0)
            {
                var result = new List<List<List<IntPoint>>>();
                
                if (island == null || island.Count == 0 || layerCount <= 0)
                    return result;
                
                var currentState = new List<List<IntPoint>>(island); // Clone the island
                
                for (int layer = 0; layer < layerCount; layer++)
                {
                    result.Add(currentState);
                    
                    if (layer < layerCount - 1) // Don't offset on the last layer
                    {
                        currentState = IslandOffset(currentState, delta, joinType, miterLimit);
                        if (currentState == null || currentState.Count == 0)
                            break;
                    }
                }
                
                return result;
            }
            
            /// <summary>
            /// Core polygon offsetting operation using MSClipper.
            /// Expands or contracts polygon boundaries by specified distance.
            /// Positive delta expands, negative delta contracts.
            /// </summary>
            /// <param name="polygon">Input polygon geometry</param>
            /// <param name="delta">Offset distance (positive=expand, negative=contract)</param>
            /// <param name="joinType">Join style for offset corners</param>
            /// <param name="miterLimit">Miter limit for corner treatment</param>
            /// <returns>Offset polygon geometry</returns>
            public static List<IntPoint> PolygonOffset(List<IntPoint> polygon, double delta, 
                JoinType joinType = JoinType.jtSquare, double miterLimit = 2.0)
            {
                if (polygon == null || polygon.Count < 3)
                    return new List<IntPoint>();

                try
                {
                    var co = new ClipperOffset(miterLimit, 0.25);
                    if (joinType == JoinType.jtMiter)
                        co.MiterLimit = miterLimit;
                    else
                        co.ArcTolerance = miterLimit;

                    co.AddPath(polygon, joinType, EndType.etClosedPolygon);
                    var result = new List<List<IntPoint>>();
                    co.Execute(ref result, MMToMicrons(delta));

                    return result.FirstOrDefault() ?? new List<IntPoint>();
                }
                catch (Exception)
                {
                    return new List<IntPoint>();
                }
            }

            /// <summary>
            /// Offsets multiple polygons using MSClipper.
            /// Applies offset operation to collection of polygon geometries.
            /// </summary>
            /// <param name="polygons">Collection of input polygon geometries</param>
            /// <param name="delta">Offset distance for all polygons</param>
            /// <param name="joinType">Join style for offset corners</param>
            /// <param name="miterLimit">Miter limit for corner treatment</param>
            /// <returns>Collection of offset polygon geometries</returns>
            public static List<List<IntPoint>> PolygonsOffset(
                List<List<IntPoint>> polygons, 
                double delta, 
                JoinType joinType = JoinType.jtSquare, 
                double miterLimit = 2.0)
            {
                if (polygons == null || polygons.Count == 0)
                    return new List<List<IntPoint>>();

                try
                {
                    var co = new ClipperOffset(miterLimit, 0.25);
                    if (joinType == JoinType.jtMiter)
                        co.MiterLimit = miterLimit;
                    else
                        co.ArcTolerance = miterLimit;

                    co.AddPaths(polygons, joinType, EndType.etClosedPolygon);
                    var result = new List<List<IntPoint>>();
                    co.Execute(ref result, MMToMicrons(delta));
                    
                    return result.Where(poly => poly.Count >= 3).ToList();
                }
                catch (Exception)
                {
                    return new List<List<IntPoint>>();
                }
            }

            /// <summary>
            /// Offsets an ExPolygon (polygon with holes) by specified distance.
            /// </summary>
            /// <param name="expoly">Input ExPolygon</param>
            /// <param name="delta">Offset distance</param>
            /// <param name="joinType">Join style for corners</param>
            /// <param name="miterLimit">Miter limit for corner treatment</param>
            /// <returns>Offset ExPolygon</returns>
            public static ExPolygon ExPolygonOffset(
                ExPolygon expoly, 
                double delta, 
                JoinType joinType = JoinType.jtSquare, 
                double miterLimit = 2.0)
            {
                if (expoly == null || expoly.IsEmpty())
                    return new ExPolygon();

                var offsetResults = OffsetEx(new ExPolygons { expoly }, delta, joinType, miterLimit);
                return offsetResults.FirstOrDefault() ?? new ExPolygon();
            }

            /// <summary>
            /// Shrinks ExPolygons by specified amount using morphological erosion
            /// </summary>
            /// <param name="expolygons">ExPolygons to shrink</param>
            /// <param name="shrinkDistance">Distance to shrink</param>
            /// <returns>Shrunk ExPolygons</returns>
            public static ExPolygons ShrinkExPolygons(ExPolygons expolygons, double shrinkDistance)
            {
                if (expolygons == null || expolygons.Count == 0)
                    return new ExPolygons();

                // Apply negative offset to shrink the ExPolygons
                return OffsetEx(expolygons, -Math.Abs(shrinkDistance), JoinType.jtRound, 2.0);
            }

            /// <summary>
            /// Expands ExPolygons by specified amount using morphological dilation
            /// </summary>
            /// <param name="expolygons">ExPolygons to expand</param>
            /// <param name="expandDistance">Distance to expand</param>
            /// <returns>Expanded ExPolygons</returns>
            public static ExPolygons ExpandExPolygons(ExPolygons expolygons, double expandDistance)
            {
                if (expolygons == null || expolygons.Count == 0)
                    return new ExPolygons();

                // Apply positive offset to expand the ExPolygons
                return OffsetEx(expolygons, Math.Abs(expandDistance), JoinType.jtRound, 2.0);
            }

            /// <summary>
            /// Calculates if two island geometries overlap using bounding box and polygon intersection tests.
            /// Overlap detection is critical for effective support structure placement.
            /// </summary>
            /// <param name="island1">First island geometry</param>
            /// <param name="island2">Second island geometry</param>
            /// <returns>True if islands overlap, false otherwise</returns>
            public static bool IslandOverlaps(List<List<IntPoint>> island1, List<List<IntPoint>> island2)
            {
                if (island1 == null || island1.Count == 0 || island2 == null || island2.Count == 0)
                    return false;
                
                // Quick bounding box check first
                var bbox1 = CalculateBoundingBox(island1);
                var bbox2 = CalculateBoundingBox(island2);
                
                if (bbox1 == null || bbox2 == null || !bbox1.Overlaps(bbox2))
                    return false;
                
                // Detailed polygon intersection check
                var intersection = IntersectPolygons(island1, island2);
                return intersection != null && intersection.Count > 0;
            }

            /// <summary>
            /// Checks if two sets of ExPolygons overlap.
            /// </summary>
            /// <param name="expolygons1">First set of ExPolygons</param>
            /// <param name="expolygons2">Second set of ExPolygons</param>
            /// <returns>True if ExPolygons overlap, false otherwise</returns>
            public static bool ExPolygonsOverlap(ExPolygons expolygons1, ExPolygons expolygons2)
            {
                if (expolygons1 == null || expolygons1.Count == 0 || 
                    expolygons2 == null || expolygons2.Count == 0)
                    return false;

                var intersection = IntersectionEx(expolygons1, expolygons2, ApplySafetyOffset.No);
                return intersection != null && intersection.Count > 0;
            }

            /// <summary>
            /// Calculates the overlap area between two islands in square millimeters.
            /// </summary>
            /// <param name="island1">First island geometry</param>
            /// <param name="island2">Second island geometry</param>
            /// <returns>Overlap area in square millimeters</returns>
            public static double CalculateOverlapArea(List<List<IntPoint>> island1, List<List<IntPoint>> island2)
            {
                if (island1 == null || island1.Count == 0 || 
                    island2 == null || island2.Count == 0)
                    return 0.0;

                var intersection = IntersectPolygons(island1, island2);
                return CalculateAreaMM(intersection);
            }

            /// <summary>
            /// Unions multiple islands into a single island geometry.
            /// Combines overlapping geometries to optimize support structures.
            /// </summary>
            /// <param name="islands">List of island geometries to union</param>
            /// <returns>United island geometry</returns>
            public static List<List<IntPoint>> UnionIslands(List<List<List<IntPoint>>> islands)
            {
                if (islands == null || islands.Count == 0)
                    return new List<List<IntPoint>>();

                if (islands.Count == 1)
                    return new List<List<IntPoint>>(islands[0]);

                // Combine all polygons from all islands
                var allPolygons = new List<List<IntPoint>>();
                foreach (var island in islands)
                {
                    if (island != null)
                        allPolygons.AddRange(island);
                }

                if (allPolygons.Count == 0)
                    return new List<List<IntPoint>>();

                // Perform union operation
                return UnionPolygons(allPolygons);
            }

            /// <summary>
            /// Unions two islands into a single island geometry.
            /// </summary>
            /// <param name="island1">First island geometry</param>
            /// <param name="island2">Second island geometry</param>
            /// <returns>United island geometry</returns>
            public static List<List<IntPoint>> UnionIslands2(List<List<IntPoint>> island1, List<List<IntPoint>> island2)
            {
                if (island1 == null || island1.Count == 0)
                    return island2 ?? new List<List<IntPoint>>();

                if (island2 == null || island2.Count == 0)
                    return island1;

                var combinedPolygons = new List<List<IntPoint>>();
                combinedPolygons.AddRange(island1);
                combinedPolygons.AddRange(island2);

                return UnionPolygons(combinedPolygons);
            }

            /// <summary>
            /// Converts microns to millimeters for geometric calculations.
            /// Provides precise conversion for area calculations.
            /// </summary>
            /// <param name="squareMicrons">Area in square microns</param>
            /// <returns>Area in square millimeters</returns>
            public static double MicronsSquareToMMSquare(long squareMicrons)
            {
                return squareMicrons / 1e6;
            }

            /// <summary>
            /// Performs union operation on multiple ExPolygon sets.
            /// </summary>
            /// <param name="expolygonsList">List of ExPolygon sets to union</param>
            /// <returns>United ExPolygon set</returns>
            public static ExPolygons UnionExPolygons(List<ExPolygons> expolygonsList)
            {
                if (expolygonsList == null || expolygonsList.Count == 0)
                    return new ExPolygons();

                if (expolygonsList.Count == 1)
                    return new ExPolygons(expolygonsList[0]);

                var allExPolygons = new ExPolygons();
                foreach (var expolygons in expolygonsList)
                {
                    if (expolygons != null)
                        allExPolygons.AddRange(expolygons);
                }

                return UnionEx(allExPolygons, PolyFillType.pftNonZero);
            }

            /// <summary>
            /// Performs union operation on two ExPolygon sets.
            /// </summary>
            /// <param name="expolygons1">First ExPolygon set</param>
            /// <param name="expolygons2">Second ExPolygon set</param>
            /// <returns>United ExPolygon set</returns>
            public static ExPolygons UnionExPolygons(ExPolygons expolygons1, ExPolygons expolygons2)
            {
                if (expolygons1 == null || expolygons1.Count == 0)
                    return expolygons2 ?? new ExPolygons();

                if (expolygons2 == null || expolygons2.Count == 0)
                    return expolygons1;

                var combined = new ExPolygons();
                combined.AddRange(expolygons1);
                combined.AddRange(expolygons2);

                return UnionEx(combined, PolyFillType.pftNonZero);
            }

            /// <summary>
            /// Calculates centroid of an island geometry.
            /// </summary>
            /// <param name="island">Island geometry</param>
            /// <returns>Centroid point</returns>
            public static Point2D CalculateIslandCentroid(List<List<IntPoint>> island)
            {
                return CalculateCentroid(island);
            }

            /// <summary>
            /// Calculates centroid of ExPolygons.
            /// </summary>
            /// <param name="expolygons">ExPolygon geometry</param>
            /// <returns>Centroid point</returns>
            public static Point2D CalculateExPolygonsCentroid(ExPolygons expolygons)
            {
                return CalculateCentroid(expolygons);
            }

            /// <summary>
            /// Determines if a circle is completely inside the island geometry.
            /// </summary>
            /// <param name="center">Center of the circle in mesh coordinates</param>
            /// <param name="radiusMM">Radius of the circle in millimeters</param>
            /// <param name="island">Island geometry to check containment</param>
            /// <returns>True if circle is completely within island bounds</returns>
            public static bool IsCircleCompletelyInsideIsland(Point2D center, double radiusMM, List<List<IntPoint>> island)
            {
                if (island == null || island.Count == 0)
                    return false;

                long radiusMicrons = MMToMicrons(radiusMM);
                
                // First check if center is inside the island (even-odd over all contours, so holes are excluded)
                bool centerInside = false;
                foreach (var polygon in island)
                {
                    if (IsPointInPolygon(center, polygon))
                    {
                        centerInside = !centerInside;
                    }
                }

                if (!centerInside)
                    return false;

                // Check if circle boundary intersects with any polygon edge
                foreach (var polygon in island)
                {
                    // Check each edge of the polygon
                    for (int i = 0; i < polygon.Count; i++)
                    {
                        var p1 = new Point2D(polygon[i]);
                        var p2 = new Point2D(polygon[(i + 1) % polygon.Count]);
                        
                        // Calculate distance from circle center to line segment
                        double distance = PointToSegmentDistance(center, p1, p2);
                        
                        // If distance is less than radius, circle intersects the boundary
                        if (distance < radiusMicrons)
                            return false;
                    }
                }

                return true;
            }
        }
    }
}
