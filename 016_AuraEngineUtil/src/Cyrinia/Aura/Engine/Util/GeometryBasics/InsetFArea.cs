/*
 * Holds an inset region as an outer boundary, optional holes and optional middle segments, plus a
 * winding tag. GetArea rebuilds the region as a single island. Equality looks only at the middle
 * segments and the orientation.
 */
using MSClipperLib;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics;

public struct InsetFArea
{
    /// <summary>
    /// 外边界
    /// </summary>
    public List<IntPoint> Outer { get; set; }
    /// <summary>
    /// 中间的细分线段
    /// </summary>
    public List<Segment>? Middle  { get; set; }
    /// <summary>
    /// 洞
    /// </summary>
    public List<List<IntPoint>>? Inners  { get; set; }
    /// <summary>
    /// 绕圈方向
    /// </summary>
    public PolygonHelper.ClockWise Orientation { get; set; }

    /// <summary>
    /// 获得完整区域
    /// </summary>
    public List<List<IntPoint>> GetArea()
    {
        var res = new List<List<IntPoint>>
        {
            Outer
        };
        // Outer is reversed in place when it is not clockwise; res holds the same list reference,
        // so the reversal shows there too, and the caller's Outer stays changed afterwards.
        if (PolygonHelper.Orientation(Outer) != PolygonHelper.ClockWise.CW)
        {
            Outer.Reverse();
        }

        if (Inners != null && Inners.Any()) {
            foreach (var inner in Inners)
            {
                // Holes are also turned clockwise in place before they go with the outer boundary
                // into ProcessIntoSeparateIsland.
                if (PolygonHelper.Orientation(inner) != PolygonHelper.ClockWise.CW) {
                    inner.Reverse();
                }
            }

            res.AddRange(Inners);
        }

        // Only the first island is returned, and First throws if the processing yields none.
        return PolygonHelper.ProcessIntoSeparateIsland(res).First()!;
    }

    private bool Equals(InsetFArea other)
    {
        // Outer and Inners are ignored, and Middle lists are compared with List's reference
        // equality, so separate lists holding equal segments compare unequal.
        return Equals(Middle, other.Middle) && Orientation == other.Orientation;
    }

    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public override bool Equals(object? obj)
    {
        if (obj is null)
            return false;
        return obj is InsetFArea a && Equals(a);
    }

    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public override int GetHashCode()
    {
        unchecked
        {
            // Hashes the same two fields that Equals compares; a null Middle hashes as 0.
            var hashCode = Middle?.GetHashCode() ?? 0;
            hashCode = (hashCode * 397) ^ (int)Orientation;
            return hashCode;
        }
    }
}
