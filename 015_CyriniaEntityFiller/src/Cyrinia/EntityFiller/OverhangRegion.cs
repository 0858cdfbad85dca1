/*
 * OverhangRegion holds one layer's overhang polygon (an outer shape plus holes) with its
 * measurements and a flag-based type. SharpTailRegion is a plain record of a shape, an accumulated
 * height and a lowest-layer flag. The constructor that takes a shape computes the bounds and area
 * at once. Perimeter, maximum distance, angle and the support flags are not set by any constructor
 * and keep their defaults until assigned. SeverityScore reads those values and the type flags to
 * produce a 1–10 rating.
 */
using System;
using System.Collections.Generic;
using MSClipperLib;
using static Cyrinia.EntityFiller.SupportHelper;

namespace Cyrinia.EntityFiller
{
    /// <summary>
    /// 悬垂区域
    /// </summary>
    public partial class OverhangRegion
    {
        /// <summary>
        /// 层索引
        /// </summary>
        public int LayerIndex { get; set; }
        
        /// <summary>
        /// 悬垂形状
        /// </summary>
        public List<List<IntPoint>> Shape { get; set; }
        
        /// <summary>
        /// 孔洞
        /// </summary>
        public List<List<List<IntPoint>>> Holes { get; set; } = new List<List<List<IntPoint>>>();
        
        /// <summary>
        /// 边界框
        /// </summary>
        public BoundingBox2D Bounds { get; set; }
        
        /// <summary>
        /// 悬垂类型
        /// </summary>
        public OverhangType Type { get; set; } = OverhangType.Normal;
        
        /// <summary>
        /// 面积（平方毫米）
        /// </summary>
        public double AreaMM { get; set; }
        
        /// <summary>
        /// 周长（毫米）
        /// </summary>
        public double PerimeterMM { get; set; }
        
        /// <summary>
        /// 最大延伸距离（毫米）
        /// </summary>
        public double MaxDistanceMM { get; set; }
        
        /// <summary>
        /// 悬垂角度（度）
        /// </summary>
        public double OverhangAngle { get; set; }
        
        /// <summary>
        /// 桥接长度（毫米）
        /// </summary>
        public double? BridgeLengthMM { get; set; } = null;
        
        /// <summary>
        /// 是否需要支撑
        /// </summary>
        public bool RequiresSupport { get; set; }
        
        /// <summary>
        /// 是否为关键区域
        /// </summary>
        public bool IsCritical { get; set; } = false;
        
        /// <summary>
        /// 轮廓点
        /// </summary>
        public List<Point2D> ContourPoints { get; set; } = new List<Point2D>();
        
        /// <summary>
        /// 支撑建议点
        /// </summary>
        public List<Point2D> SuggestedSupportPoints { get; set; } = new List<Point2D>();
        
        /// <summary>
        /// 用户自定义属性
        /// </summary>
        public Dictionary<string, object> Properties { get; set; } = new Dictionary<string, object>();
        
        /// <summary>
        /// 初始化悬垂区域实例
        /// </summary>
        public OverhangRegion()
        {
            // The property initializer already creates an empty dictionary, so this assignment
            // replaces it with another empty one; the parameterized constructor relies on the
            // initializer alone.
            Properties = new Dictionary<string, object>();
        }
        
        /// <summary>
        /// 从轮廓创建悬垂区域
        /// </summary>
        /// <param name="layerIndex">层索引</param>
        /// <param name="shape">悬垂形状</param>
        /// <param name="holes">悬垂孔洞</param>
        /// <param name="type">悬垂类型</param>
        public OverhangRegion(int layerIndex, List<List<IntPoint>> shape, List<List<List<IntPoint>>> holes, OverhangType type = OverhangType.Normal)
        {
            // A null shape is rejected before any property is set, while a null holes argument is
            // accepted.
            if (shape == null) throw new ArgumentNullException(nameof(shape));
            
            LayerIndex = layerIndex;
            Shape = shape;
            // Null holes become an empty list, so the area calculation and the hole count in
            // ToString always receive a list.
            Holes = holes ?? new List<List<List<IntPoint>>>();
            // Bounds and area are computed once, here. Later changes to Shape or Holes do not
            // update them.
            Bounds = GeometryUtils.CalculateBoundingBox(Shape);
            AreaMM = GeometryUtils.CalculateAreaWithHoles(Shape, Holes);
            // The type is assigned last and defaults to Normal when the caller omits it.
            Type = type;
        }
        
        /// <summary>
        /// 判断是否属于指定的悬垂类型
        /// </summary>
        /// <param name="typeFlag">悬垂类型标志</param>
        /// <returns>是否属于该类型</returns>
        public bool IsType(OverhangType typeFlag)
        {
            // Bitwise test that is true when any bit of typeFlag is set in Type. A combined flag
            // matches on any overlap, and a flag value with no bits always gives false.
            return (Type & typeFlag) != 0;
        }
        
        /// <summary>
        /// 设置悬垂类型标志
        /// </summary>
        /// <param name="typeFlag">悬垂类型标志</param>
        /// <param name="enable">是否启用</param>
        public void SetType(OverhangType typeFlag, bool enable)
        {
            // Enabling ORs the bits in, and disabling clears only those bits, so other flags
            // already set are kept.
            if (enable)
                Type |= typeFlag;
            else
                Type &= ~typeFlag;
        }
        
        /// <summary>
        /// 是否为小面积悬垂
        /// </summary>
        public bool IsSmallOverhang => IsType(OverhangType.Small);
        
        /// <summary>
        /// 是否为悬臂结构
        /// </summary>
        public bool IsCantilever => IsType(OverhangType.Cantilever);
        
        /// <summary>
        /// 是否为尖尾区域
        /// </summary>
        public bool IsSharpTail => IsType(OverhangType.SharpTail);
        
        /// <summary>
        /// 计算悬垂严重程度评分（1-10，越高越严重）
        /// </summary>
        public int SeverityScore
        {
            // Each threshold is a strict greater-than, so an area of exactly 100 adds 2, not 3.
            get
            {
                // The score starts at 1. Example: area 30 (+2), angle 60 (+2), distance 3 (+1) and
                // cantilever (+2) give 8.
                int score = 1;
                
                // 面积影响
                if (AreaMM > 100) score += 3;
                else if (AreaMM > 25) score += 2;
                else if (AreaMM > 5) score += 1;
                
                // 角度影响
                if (OverhangAngle > 70) score += 3;
                else if (OverhangAngle > 50) score += 2;
                else if (OverhangAngle > 30) score += 1;
                
                // 延伸距离影响
                if (MaxDistanceMM > 5) score += 2;
                else if (MaxDistanceMM > 2) score += 1;
                
                // 特殊类型附加分
                if (IsCantilever) score += 2;
                // The sharp-tail and critical bonuses stack with the cantilever bonus.
                if (IsSharpTail) score += 1;
                if (IsCritical) score += 2;
                
                // The highest raw total is 1+3+3+2+2+1+2 = 14, so scores above 10 are cut to 10.
                // The lowest possible result stays 1.
                return Math.Min(score, 10);
            }
        }
        
        /// <summary>
        /// 转换为字符串表示
        /// </summary>
        public override string ToString()
        {
            // Area and distance are formatted to two decimals and the angle to one, using the
            // current culture's number format.
            return $"Layer: {LayerIndex}, Type: {Type}, Area: {AreaMM:F2}mm², Angle: {OverhangAngle:F1}°, " +
                   $"Max Distance: {MaxDistanceMM:F2}mm, Holes: {Holes.Count}, Support: {RequiresSupport}";
        }
    }
    
    /// <summary>
    /// 尖尾区域类
    /// </summary>
    public class SharpTailRegion
    {
        /// <summary>
        /// 区域形状
        /// </summary>
        public List<List<IntPoint>> Shape { get; set; }
        
        /// <summary>
        /// 累积高度
        /// </summary>
        public double AccumulatedHeight { get; set; }
        
        /// <summary>
        /// 是否为最低层
        /// </summary>
        public bool IsLowest { get; set; }
    }
}
