using System;
using MSClipperLib;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics;

/// <summary>
/// Vector helpers for <see cref="IntPoint"/> (coordinates in microns).
/// Lengths with Z take all three axes; the "XY" forms ignore Z.
/// Angles are in radians, counter-clockwise positive.
/// </summary>
public static class IntPointHelper
{
    /// <summary>Length of the vector, X, Y and Z.</summary>
    public static long Length(this IntPoint point)
    {
        return (long)Math.Round(Math.Sqrt(point.LengthSquaredDouble()));
    }

    /// <summary>Length of the vector in the XY plane.</summary>
    public static long LengthXY(this IntPoint point)
    {
        return (long)Math.Round(Math.Sqrt((double)point.X * point.X + (double)point.Y * point.Y));
    }

    /// <summary>Squared length of the vector, X, Y and Z.</summary>
    public static long LengthSquared(this IntPoint point)
    {
        return point.X * point.X + point.Y * point.Y + point.Z * point.Z;
    }

    /// <summary>Squared distance between two points, X, Y and Z.</summary>
    public static long LengthSquared(this IntPoint point, IntPoint other)
    {
        return (point - other).LengthSquared();
    }

    /// <summary>Squared length in doubles (no overflow for long vectors).</summary>
    public static double LengthSquaredDouble(this IntPoint point)
    {
        return (double)point.X * point.X + (double)point.Y * point.Y + (double)point.Z * point.Z;
    }

    /// <summary>Distance between two points, X, Y and Z.</summary>
    public static long DistanceTo(this IntPoint point, IntPoint other)
    {
        return (point - other).Length();
    }

    /// <summary>Dot product of two vectors, X, Y and Z.</summary>
    public static long Dot(this IntPoint one, IntPoint two)
    {
        return one.X * two.X + one.Y * two.Y + one.Z * two.Z;
    }

    /// <summary>Same XY position, within the tolerance (microns).</summary>
    public static bool IsTheSamePoints(this IntPoint point, IntPoint other, long tolerance = 0)
    {
        return Math.Abs(point.X - other.X) <= tolerance && Math.Abs(point.Y - other.Y) <= tolerance;
    }

    /// <summary>
    /// Orders two points by their polar angle around this anchor (smaller angle first),
    /// the nearer one first when the angles are equal (Graham scan order).
    /// </summary>
    public static int CompareTo(this IntPoint anchor, IntPoint one, IntPoint two)
    {
        if (one == two)
            return 0;

        var v1 = one - anchor;
        var v2 = two - anchor;
        if (v1.X == 0 && v1.Y == 0)
            return -1;
        if (v2.X == 0 && v2.Y == 0)
            return 1;

        // same direction: the nearer point first
        var cross = (double)v1.X * v2.Y - (double)v1.Y * v2.X;
        var dot = (double)v1.X * v2.X + (double)v1.Y * v2.Y;
        if (cross == 0 && dot > 0)
        {
            var d1 = (double)v1.X * v1.X + (double)v1.Y * v1.Y;
            var d2 = (double)v2.X * v2.X + (double)v2.Y * v2.Y;
            return d1.CompareTo(d2);
        }

        var angle1 = Math.Atan2(v1.Y, v1.X);
        var angle2 = Math.Atan2(v2.Y, v2.X);
        if (angle1 < 0)
            angle1 += 2 * Math.PI;
        if (angle2 < 0)
            angle2 += 2 * Math.PI;

        return angle1.CompareTo(angle2);
    }

    /// <summary>The vector turned 90 degrees counter-clockwise.</summary>
    public static IntPoint GetPerpendicularLeft(this IntPoint point)
    {
        return new IntPoint(-point.Y, point.X, point.Z);
    }

    /// <summary>The vector turned 90 degrees clockwise.</summary>
    public static IntPoint GetPerpendicularRight(this IntPoint point)
    {
        return new IntPoint(point.Y, -point.X, point.Z);
    }

    /// <summary>The vector rotated counter-clockwise by the angle (radians) around the Z axis.</summary>
    public static IntPoint GetRotated(this IntPoint point, double radians)
    {
        var cos = Math.Cos(radians);
        var sin = Math.Sin(radians);
        return new IntPoint(
            (long)Math.Round(point.X * cos - point.Y * sin),
            (long)Math.Round(point.X * sin + point.Y * cos),
            point.Z);
    }

    /// <summary>
    /// Signed angle (radians, -PI..PI) by which the way prev -> current -> next turns at current:
    /// positive to the left (counter-clockwise), 0 straight on or when two points coincide.
    /// </summary>
    public static double GetTurnAmount(this IntPoint prevPoint, IntPoint currentPoint, IntPoint nextPoint)
    {
        if (prevPoint == currentPoint || currentPoint == nextPoint || nextPoint == prevPoint)
            return 0;

        var incoming = currentPoint - prevPoint;
        var outgoing = nextPoint - currentPoint;
        var cross = (double)incoming.X * outgoing.Y - (double)incoming.Y * outgoing.X;
        var dot = (double)incoming.X * outgoing.X + (double)incoming.Y * outgoing.Y;
        return Math.Atan2(cross, dot);
    }

    /// <summary>Projection of the point on the endless line through lineStart and lineEnd (XY, Z interpolated).</summary>
    public static IntPoint ProjectPointOnLine(IntPoint point, IntPoint lineStart, IntPoint lineEnd)
    {
        var t = GetProjectionParameter(point, lineStart, lineEnd);
        return Interpolate(lineStart, lineEnd, t);
    }

    /// <summary>The point of the segment start-end nearest to the point, and its distance.</summary>
    public static (IntPoint Point, long Distance) GetClosestPointBounded(IntPoint point, IntPoint start, IntPoint end)
    {
        var t = Math.Clamp(GetProjectionParameter(point, start, end), 0, 1);
        var closest = t <= 0 ? start : t >= 1 ? end : Interpolate(start, end, t);
        var dx = (double)(point.X - closest.X);
        var dy = (double)(point.Y - closest.Y);
        return (closest, (long)Math.Round(Math.Sqrt(dx * dx + dy * dy)));
    }

    /// <summary>Parameter t of the projection of the point on the line start + t * (end - start), in XY.</summary>
    internal static double GetProjectionParameter(IntPoint point, IntPoint start, IntPoint end)
    {
        var dx = (double)(end.X - start.X);
        var dy = (double)(end.Y - start.Y);
        var lengthSquared = dx * dx + dy * dy;
        if (lengthSquared == 0)
            return 0;
        return ((point.X - start.X) * dx + (point.Y - start.Y) * dy) / lengthSquared;
    }

    /// <summary>start + t * (end - start), rounded to microns, Z included.</summary>
    internal static IntPoint Interpolate(IntPoint start, IntPoint end, double t)
    {
        return new IntPoint(
            (long)Math.Round(start.X + (end.X - start.X) * t),
            (long)Math.Round(start.Y + (end.Y - start.Y) * t),
            (long)Math.Round(start.Z + (end.Z - start.Z) * t));
    }
}
