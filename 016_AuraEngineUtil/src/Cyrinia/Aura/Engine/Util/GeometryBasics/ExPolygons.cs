/*
 * Holds a list of ExPolygon shapes and adds totals and bulk operations that act on each shape in
 * turn. TotalPointCount and TotalArea add up per-shape values again on every read, and ToString
 * reads both. Offset, FromIslands and ToPolygons build a new collection and leave out shapes that
 * are empty. Simplify and RemoveEmpty change this list in place. ToIslands and FromIslands convert
 * to and from nested IntPoint lists, with one outer entry per shape.
 */
using MSClipperLib;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics;

public class ExPolygons : List<ExPolygon>
{
    public List<ExPolygon> expolygons { get; set; } = new();

    /// <summary>
    /// 添加 expolygon
    /// </summary>
    public new void Add(ExPolygon expolygon)
    {
        base.Add(expolygon);
    }

    public ExPolygons() : base() { }
    public ExPolygons(int capacity): base(capacity) { }
    /// <summary>
    /// A null collection gives an empty list and null items are skipped, so this constructor never
    /// stores a null.
    /// </summary>
    public ExPolygons(IEnumerable<ExPolygon> collection)
    {
        if (collection != null)
            foreach (var item in collection)
                if (item != null)
                    Add(item);
    }
    /// <summary>
    /// Each element goes through ExPolygon's copy constructor instead of being added by reference,
    /// and Clone relies on this constructor.
    /// </summary>
    public ExPolygons(ExPolygons? other)
    {
        if (other != null && other.Count>0)
            foreach (var expolygon in other)
                if (expolygon != null)
                    Add(new ExPolygon(expolygon));
    }
    
    /// <summary>
    /// 得到的多边形边数
    /// </summary>
    public int TotalPointCount
    {
        get
        {
            // The sum is recomputed by walking every element each time the property is read.
            int numPoints = 0;
            foreach (var expolygon in this)
            {
                numPoints += expolygon.TotalPointCount;
            }

            return numPoints;
        }
    }

    /// <summary>
    /// 多边形总面积
    /// </summary>
    public double TotalArea 
    {
        get
        {
            // Adds up GetTotalArea of each shape; TotalAreaMM2 divides this by 1,000,000, so a sum
            // of 2,500,000 reads as 2.5.
            double areaSum = 0;
            foreach (var expolygon in this)
            {
                areaSum += expolygon.GetTotalArea();
            }

            return areaSum;
        }
    }

    /// <summary>
    /// 多边形总面积，单位为mm2
    /// </summary>
    public double TotalAreaMM2 => TotalArea / 1000000;

    /// <summary>
    /// 是否为空
    /// </summary>
    public bool IsEmpty()
    {
        if (Count == 0)
            return true;
        // A non-empty list still counts as empty when every element reports itself empty.
        return this.All(e => e.IsEmpty());
        
    }

    /// <summary>
    /// 克隆多边形
    /// </summary>
    public ExPolygons Clone()
    {
        return new ExPolygons(this);
    }

    /// <summary>
    /// 移除空多边形
    /// </summary>
    public void RemoveEmpty()
    {
        // Unlike IsEmpty, this also handles null entries, by removing them.
        RemoveAll(e => e == null || e.IsEmpty());
    }

    /// <summary>
    /// 内缩
    /// </summary>
    /// <param name="offsetDistance">内缩距离</param>
    public ExPolygons Offset(double offsetDistance)
    {
        var res = new ExPolygons();
        foreach (var expolygon in this)
        {
            // Empty inputs are skipped and empty offset results are dropped, so the result can
            // hold fewer shapes than this list.
            if (!expolygon.IsEmpty())
            {
                var tem = expolygon.Offset(offsetDistance);
                if (!tem.IsEmpty())
                    res.Add(tem);
            }
            
        }

        return res;
    }
    /// <summary>
    /// 简化生成的掩码的的的线，以提速
    /// </summary>
    /// <param name="tolerance">公差</param>
    public void Simplify(double tolerance = 10.0)
    {
        // Each shape is simplified in place and null entries are skipped.
        foreach (var item in this)
        {
            if (item == null)
                continue;

            item.Simplify(tolerance);
        }
    }

    /// <summary>
    /// 展平
    /// </summary>
    public List<List<List<IntPoint>>> ToIslands()
    {
        var res = new List<List<List<IntPoint>>>();
        foreach (var expolygon in this)
        {
            if (!expolygon.IsEmpty())
            {
                res.Add(expolygon.ToIsland());
            }
        }
        
        return res;

    }

    public static ExPolygons FromIslands(List<List<List<IntPoint>>>? islands)
    {
        var res = new ExPolygons();
        // Null or empty input returns an empty collection, and islands that build into an empty
        // ExPolygon are dropped.
        if (islands != null && islands.Count>0)
            foreach (var el in islands)
            {
                var t = ExPolygon.FromIsland(el);
                if (!t.IsEmpty()) 
                    res.Add(t);
            }

        return res;
    }
    
    
    public Polygons ToPolygons()
    {
        var res = new Polygons();
        foreach (var expolygon in this)
        {
            if (!expolygon.IsEmpty())
            {
                // Only the outer contour of each shape is taken, so holes are not carried into the
                // result.
                res.Add(expolygon.contour);
            }
        }
        
        return res;
    }

    /// <summary>
    /// Walks the list twice, once for the point count and once for the area.
    /// </summary>
    public override string ToString() => $"ExPolygons（多边形数量：{Count}，总共有{TotalPointCount}个边 总面积{TotalAreaMM2}mm^2）";

}
