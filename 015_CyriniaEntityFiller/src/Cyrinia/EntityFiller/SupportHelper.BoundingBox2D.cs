using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Cyrinia.EntityFiller.MicroLayer;
using MSClipperLib;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        #region [PointFunction]
        /// <summary>
        /// 2D point structure for support geometry calculations
        /// 支撑几何计算的2D点结构
        /// </summary>
        public readonly partial struct Point2D : IEquatable<Point2D>
        {
            /// <summary>
            /// Convert IntPoint array to Point2D array
            /// </summary>
            public static Point2D[] FromIntPoints(IntPoint[] points)
            {
                var result = new Point2D[points.Length];
                for (int i = 0; i < points.Length; i++)
                {
                    result[i] = new Point2D(points[i]);
                }
                return result;
            }

            /// <summary>
            /// Convert Point2D array to IntPoint array
            /// </summary>
            public static IntPoint[] ToIntPoints(Point2D[] points)
            {
                var result = new IntPoint[points.Length];
                for (int i = 0; i < points.Length; i++)
                {
                    result[i] = points[i].ToIntPoint();
                }
                return result;
            }

            /// <summary>
            /// Create Point2D from millimeter coordinates
            /// </summary>
            public static Point2D FromMM(double xMM, double yMM)
            {
                return new Point2D(xMM, yMM);
            }

            /// <summary>
            /// Create Point2D from micron coordinates
            /// </summary>
            public static Point2D FromMicrons(long xMicrons, long yMicrons)
            {
                return new Point2D(xMicrons, yMicrons);
            }

            /// <summary>
            /// Create Point2D from polar coordinates (radius and angle)
            /// </summary>
            public static Point2D FromPolar(double radiusMM, double angleRadians)
            {
                double x = radiusMM * Math.Cos(angleRadians);
                double y = radiusMM * Math.Sin(angleRadians);
                return new Point2D(x, y);
            }

            /// <summary>
            /// Check if this point is at origin (0,0)
            /// </summary>
            public bool IsZero => X == 0 && Y == 0;

            /// <summary>
            /// Check if this point is valid (not max value sentinel)
            /// </summary>
            public bool IsValid => X != long.MaxValue && Y != long.MaxValue;

            /// <summary>
            /// Check if point is near another point within tolerance
            /// </summary>
            public bool IsNear(Point2D other, long toleranceMicrons = 10)
            {
                long dx = Math.Abs(X - other.X);
                long dy = Math.Abs(Y - other.Y);
                return dx <= toleranceMicrons && dy <= toleranceMicrons;
            }

            /// <summary>
            /// Check if point is within bounding box
            /// </summary>
            public bool IsWithinBounds(Point2D minBound, Point2D maxBound)
            {
                return X >= minBound.X && X <= maxBound.X &&
                       Y >= minBound.Y && Y <= maxBound.Y;
            }

            // IEquatable implementation
            public override bool Equals(object? obj) => obj is Point2D other && Equals(other);
            public bool Equals(Point2D other) => X == other.X && Y == other.Y;
            public override int GetHashCode() => X.GetHashCode() * 397 ^ Y.GetHashCode();

            public override string ToString() => $"({XMM:F2}mm, {YMM:F2}mm)";
            public string ToStringMicrons() => $"(X: {X}μm, Y: {Y}μm)";
            public string ToStringDetailed() => $"Point(X: {X}μm, Y: {Y}μm, XMM: {XMM:F3}mm, YMM: {YMM:F3}mm)";
        }
        #endregion
        

        #region [BoundingBoxUtility]
        /// <summary>
        /// 2D bounding box structure for spatial boundaries
        /// 空间边界的2D边界框结构
        /// </summary>
        public class BoundingBox2D
        {
            public Point2D Min { get; set; }
            public Point2D Max { get; set; }

            public BoundingBox2D(Point2D min, Point2D max)
            {
                Min = min;
                Max = max;
            }

            public BoundingBox2D(double minXMM, double minYMM, double maxXMM, double maxYMM)
            {
                Min = new Point2D(minXMM, minYMM);
                Max = new Point2D(maxXMM, maxYMM);
            }

            /// <summary>
            /// Create from micron coordinates
            /// </summary>
            public static BoundingBox2D FromMicrons(long minX, long minY, long maxX, long maxY)
            {
                return new BoundingBox2D(
                    Point2D.FromMicrons(minX, minY), 
                    Point2D.FromMicrons(maxX, maxY)
                );
            }

            /// <summary>
            /// Get width in microns
            /// </summary>
            public long WidthMicrons => Max.X - Min.X;

            /// <summary>
            /// Get height in microns
            /// </summary>
            public long HeightMicrons => Max.Y - Min.Y;
            
            /// <summary>
            /// Get width in millimeters
            /// </summary>
            public double WidthMM => Point2D.MicronsToMM(WidthMicrons);

            /// <summary>
            /// Get height in millimeters
            /// </summary>
            public double HeightMM => Point2D.MicronsToMM(HeightMicrons);

            /// <summary>
            /// Get center point
            /// </summary>
            public Point2D Center => new Point2D(
                (Min.X + Max.X) / 2,
                (Min.Y + Max.Y) / 2
            );

            /// <summary>
            /// Get area in square millimeters
            /// </summary>
            public double AreaMM => WidthMM * HeightMM;

            /// <summary>
            /// Get area in square microns
            /// </summary>
            public long AreaMicrons => WidthMicrons * HeightMicrons;

            /// <summary>
            /// Check if this bounding box is valid (Min <= Max)
            /// </summary>
            public bool IsValid => Min.X <= Max.X && Min.Y <= Max.Y;

            /// <summary>
            /// Check if point is within this bounding box
            /// </summary>
            public bool Contains(Point2D point)
            {
                return point.X >= Min.X && point.X <= Max.X &&
                       point.Y >= Min.Y && point.Y <= Max.Y;
            }

            /// <summary>
            /// Check if this bounding box overlaps with another
            /// </summary>
            public bool Overlaps(BoundingBox2D other)
            {
                return Max.X >= other.Min.X && Min.X <= other.Max.X &&
                       Max.Y >= other.Min.Y && Min.Y <= other.Max.Y;
            }

            /// <summary>
            /// Expand bounding box to include another bounding box
            /// </summary>
            public void Merge(BoundingBox2D other)
            {
                Min = new Point2D(Math.Min(Min.X, other.Min.X), Math.Min(Min.Y, other.Min.Y));
                Max = new Point2D(Math.Max(Max.X, other.Max.X), Math.Max(Max.Y, other.Max.Y));
            }

            /// <summary>
            /// Expand bounding box by specified amount in millimeters
            /// </summary>
            public BoundingBox2D ExpandedMM(double offsetMM)
            {
                // 转换毫米为微米（1mm = 1000μm）
                long offsetMicrons = Point2D.MMToMicrons(offsetMM);
                
                return new BoundingBox2D(
                    new Point2D(Min.X - offsetMicrons, Min.Y - offsetMicrons),
                    new Point2D(Max.X + offsetMicrons, Max.Y + offsetMicrons)
                );
            }

            /// <summary>
            /// Union with another bounding box
            /// </summary>
            public BoundingBox2D Union(BoundingBox2D other)
            {
                if (other == null) return this;
                
                var newMin = new Point2D(
                    Math.Min(Min.X, other.Min.X),
                    Math.Min(Min.Y, other.Min.Y)
                );
                
                var newMax = new Point2D(
                    Math.Max(Max.X, other.Max.X),
                    Math.Max(Max.Y, other.Max.Y)
                );
                
                return new BoundingBox2D(newMin, newMax);
            }
            
            /// <summary>
            /// 基于微米坐标的包围盒扩展
            /// </summary>
            public BoundingBox2D ExpandedMicrons(long expandMicrons)
            {
                return new BoundingBox2D(
                    new Point2D(Min.X - expandMicrons, Min.Y - expandMicrons),
                    new Point2D(Max.X + expandMicrons, Max.Y + expandMicrons)
                );
            }

            public override string ToString()
            {
                return $"[{Min} - {Max}] ({WidthMM:F2}×{HeightMM:F2}mm)";
            }
        }
        #endregion


        #region [GeometryUtils]
        /// <summary>
        /// Geometry utility classes for polygon operations
        /// 多边形操作几何工具类
        /// </summary>
        public static partial class GeometryUtils
        {
            private const double MicronsToMillimetersFactor = 0.001;
            private const double CoincidenceEpsilon = 1e-6;
            private const double ZeroEpsilon = 1e-9;
            private const double HundredthTolerance = 0.01;
            private const double ClipperScale = 10.0;
            private const long PolygonCleanDistance = 10;
            private const double UnitValue = 1.0;
            private const double OffsetMiterLimit = 2.0;         // 偏移斜接限制
            private const float FloatScale = 10f;
            private const double DefaultMiterLimit = 2.0;
            private const double DefaultJoinRatio = 1.0;
            
            /// <summary>
            /// Move out a point from polygons with safety clearance
            /// 将点从多边形中安全移出，带安全间隙
            /// </summary>
            /// <param name="polygons">Existing polygons</param>
            /// <param name="point">Point to move (may be modified in place)</param>
            /// <param name="maxMoveDistanceMicrons">Maximum movement distance allowed</param>
            /// <param name="clearanceMicrons">Minimum clearance from polygon edges</param>
            /// <returns>True if point was successfully moved outside polygons, false otherwise</returns>
            public static bool MoveOutPolygons(
                List<List<IntPoint>> polygons, 
                ref Point2D point, 
                long maxMoveDistanceMicrons, 
                long clearanceMicrons)
            {
                if (polygons == null || polygons.Count == 0)
                    return true; // No obstacles, point is valid
                
                // Create clearance polygons
                var clearancePolygons = OffsetPolygons(polygons, clearanceMicrons);
                if (clearancePolygons == null || clearancePolygons.Count == 0)
                {
                    // If clearance fails, just check if point is inside original polygons
                    return !IsPointInPolygons(point, polygons);
                }
        
                // Check if point is already outside clearance area
                if (!IsPointInPolygons(point, clearancePolygons))
                {
                    return true; // Point is already safe
                }
        
                // Find nearest point on clearance polygon boundary
                var nearestPoint = ProjectionOnto(clearancePolygons, point);
                
                // Calculate direction and move distance
                var direction = new Point2D(
                    nearestPoint.X - point.X, 
                    nearestPoint.Y - point.Y
                );
                
                var distanceSquared = (double)direction.X * direction.X + (double)direction.Y * direction.Y;
                var maxDistanceSquared = (double)maxMoveDistanceMicrons * maxMoveDistanceMicrons;
                
                Point2D targetPoint;
                
                if (distanceSquared <= maxDistanceSquared)
                {
                    // Can reach target point directly
                    targetPoint = nearestPoint;
                }
                else
                {
                    // Move as far as allowed towards target
                    var distance = Math.Sqrt(distanceSquared);
                    targetPoint = new Point2D(
                        (long)(point.X + (direction.X / distance) * maxMoveDistanceMicrons),
                        (long)(point.Y + (direction.Y / distance) * maxMoveDistanceMicrons)
                    );
                }
                
                if (!IsPointInPolygons(point, polygons))
                {
                    // Point is outside the original polygons - move it
                    point = targetPoint;
                    return true;
                }
                else if (!IsPointInPolygons(targetPoint, polygons))
                {
                    // Point was inside and target is outside - update to safe position
                    point = targetPoint;
                    return true;
                }
                else
                {
                    // Target would still be inside polygons - invalid move
                    return false;
                }
            }

            /// <summary>
            /// Offset polygons inward or outward by specified distance
            /// 多边形向内或向外偏移指定距离
            /// </summary>
            /// <param name="polygons">Polygons to offset</param>
            /// <param name="delta">Offset in microns (positive = expand, negative = shrink)</param>
            /// <returns>Offset polygons or empty list if operation fails</returns>
            public static List<List<IntPoint>> OffsetPolygons(List<List<IntPoint>> polygons, long delta)
            {
                if (polygons == null || polygons.Count == 0)
                    return new List<List<IntPoint>>();
    
                try
                {
                    // Validate input polygons
                    var validPolygons = polygons.Where(IsValidPolygon).ToList();
                    if (validPolygons.Count == 0)
                        return new List<List<IntPoint>>();
    
                    // Perform offset using Clipper
                    var offset = new ClipperOffset(OffsetMiterLimit);
                    offset.MiterLimit = DefaultMiterLimit;
                    
                    foreach (var path in validPolygons)
                    {
                        offset.AddPath(path, JoinType.jtRound, EndType.etClosedPolygon);
                    }
                    
                    var result = new List<List<IntPoint>>();
                    offset.Execute(ref result, delta);
                    
                    if (result.Count == 0)
                        return new List<List<IntPoint>>();
    
                    // Clean up the result
                    var cleanedPolygons = RemoveDegeneratePolygons(result, 10, false);
                    
                    // Filter out invalid results
                    var finalResult = cleanedPolygons.Where(IsValidPolygon).ToList();
                    
                    return finalResult.Count > 0 ? finalResult : new List<List<IntPoint>>();
                }
                catch (Exception)
                {
                    // If offset fails, return different results based on expand vs shrink
                    if (delta > 0)
                    {
                        // Failed to expand - return original
                        return polygons;
                    }
                    else
                    {
                        // Failed to shrink - return empty (everything is too small)
                        return new List<List<IntPoint>>();
                    }
                }
            }
        }
        #endregion
    }
}
