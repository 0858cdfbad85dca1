using System;
using System.Collections.Generic;
using System.Linq;
using MSClipperLib;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics;

/// <summary>
/// A straight move from <see cref="StartPoint"/> to <see cref="EndPoint"/> (microns), with the
/// extrusion width factor and an optional speed of its own. Lengths count X, Y and Z.
/// Two segments are equal when they run between the same points (clones are looked up by value).
/// </summary>
public class Segment : ICloneable
{
    /// <summary>Distance (microns) under which a split point counts as one of the ends.</summary>
    private const double SplitTolerance = 1;

    public IntPoint StartPoint { get; set; }

    public IntPoint EndPoint { get; set; }

    /// <summary>Same as <see cref="StartPoint"/>.</summary>
    public IntPoint Start
    {
        get => StartPoint;
        set => StartPoint = value;
    }

    /// <summary>Same as <see cref="EndPoint"/>.</summary>
    public IntPoint End
    {
        get => EndPoint;
        set => EndPoint = value;
    }

    /// <summary>Factor on the nominal extrusion width (1 = nominal).</summary>
    public double ExtrusionWidthCorrection { get; set; } = 1;

    /// <summary>Speed of this segment (mm/s), or null for the speed of its entity.</summary>
    public double? Speed { get; set; }

    public Segment()
    {
    }

    public Segment(IntPoint startPoint, IntPoint endPoint)
    {
        StartPoint = startPoint;
        EndPoint = endPoint;
    }

    public Segment(IntPoint startPoint, IntPoint endPoint, double extrusionWidthCorrection, double? speed)
        : this(startPoint, endPoint)
    {
        ExtrusionWidthCorrection = extrusionWidthCorrection;
        Speed = speed;
    }

    public override bool Equals(object obj) =>
        obj is Segment other && other.StartPoint == StartPoint && other.EndPoint == EndPoint;

    public override int GetHashCode() => HashCode.Combine(StartPoint, EndPoint);

    /// <summary>Exact length in microns.</summary>
    private double LengthExact => Math.Sqrt((EndPoint - StartPoint).LengthSquaredDouble());

    /// <summary>Length in millimetres.</summary>
    public double Length => LengthExact / 1000.0;

    /// <summary>Length in microns, rounded.</summary>
    public int LengthUM => (int)Math.Round(LengthExact);

    /// <summary>Length in microns, rounded.</summary>
    public long GetLength()
    {
        return (long)Math.Round(LengthExact);
    }

    /// <summary>The axes along which the segment moves.</summary>
    public Directions Direction
    {
        get
        {
            var direction = Directions.None;
            if (StartPoint.X != EndPoint.X)
                direction |= Directions.OX;
            if (StartPoint.Y != EndPoint.Y)
                direction |= Directions.OY;
            if (StartPoint.Z != EndPoint.Z)
                direction |= Directions.OZ;
            return direction;
        }
    }

    public void SetSpeed(double? speed)
    {
        Speed = speed;
    }

    /// <summary>Puts both ends at the height z (microns).</summary>
    public void SetZFastWay(long z)
    {
        var start = StartPoint;
        start.Z = z;
        StartPoint = start;
        var end = EndPoint;
        end.Z = z;
        EndPoint = end;
    }

    /// <summary>Seconds needed at the speed (mm/s).</summary>
    public double GetTime(int speed)
    {
        if (speed <= 0)
            return 0;
        return Length / speed;
    }

    /// <summary>A new segment running the other way, with the same width and speed.</summary>
    public Segment Flip()
    {
        return new Segment(EndPoint, StartPoint, ExtrusionWidthCorrection, Speed);
    }

    public object Clone()
    {
        return new Segment(StartPoint, EndPoint, ExtrusionWidthCorrection, Speed);
    }

    /// <summary>Projection of the point on the endless line through the segment.</summary>
    public IntPoint GetPointProjection(IntPoint point)
    {
        return IntPointHelper.ProjectPointOnLine(point, StartPoint, EndPoint);
    }

    /// <summary>Whether the point lies in the bounding box of the segment (XY, with a tolerance in microns).</summary>
    public bool IsPointInSegmentBounding(IntPoint point, long tolerance = 1)
    {
        return point.X >= Math.Min(StartPoint.X, EndPoint.X) - tolerance
               && point.X <= Math.Max(StartPoint.X, EndPoint.X) + tolerance
               && point.Y >= Math.Min(StartPoint.Y, EndPoint.Y) - tolerance
               && point.Y <= Math.Max(StartPoint.Y, EndPoint.Y) + tolerance;
    }

    /// <summary>The point of the segment nearest to the point (XY) and its distance.</summary>
    public (IntPoint point, long length) GetClosestPoint(IntPoint point)
    {
        var (closest, distance) = IntPointHelper.GetClosestPointBounded(point, StartPoint, EndPoint);
        return (closest, distance);
    }

    /// <summary>
    /// Whether the two segments have a point in common (XY). The point is where they cross, or for
    /// overlapping collinear segments the first common point along this segment. Z is taken from this segment.
    /// </summary>
    public bool HasIntersect(Segment other, out IntPoint? intersection)
    {
        intersection = null;
        var p = StartPoint;
        var r = EndPoint - StartPoint;
        var q = other.StartPoint;
        var s = other.EndPoint - other.StartPoint;
        var qp = q - p;

        // exact integer orientation tests decide whether they meet
        var d1 = Orientation(other.StartPoint, other.EndPoint, StartPoint);
        var d2 = Orientation(other.StartPoint, other.EndPoint, EndPoint);
        var d3 = Orientation(StartPoint, EndPoint, other.StartPoint);
        var d4 = Orientation(StartPoint, EndPoint, other.EndPoint);

        if (d1 == 0 && d2 == 0 && d3 == 0 && d4 == 0)
        {
            // collinear: overlap of the parameter ranges along this segment
            var lengthSquared = (double)r.X * r.X + (double)r.Y * r.Y;
            if (lengthSquared == 0)
            {
                if (!IsOnSegment(other.StartPoint, other.EndPoint, StartPoint))
                    return false;
                intersection = StartPoint;
                return true;
            }

            var t0 = (qp.X * (double)r.X + qp.Y * (double)r.Y) / lengthSquared;
            var t1 = ((other.EndPoint.X - p.X) * (double)r.X + (other.EndPoint.Y - p.Y) * (double)r.Y) / lengthSquared;
            var from = Math.Max(0, Math.Min(t0, t1));
            var to = Math.Min(1, Math.Max(t0, t1));
            if (from > to)
                return false;
            intersection = IntPointHelper.Interpolate(StartPoint, EndPoint, from);
            return true;
        }

        if (d1 * d2 > 0 || d3 * d4 > 0)
            return false;

        var denominator = (double)r.X * s.Y - (double)r.Y * s.X;
        if (denominator == 0)
            return false;

        var t = ((double)qp.X * s.Y - (double)qp.Y * s.X) / denominator;
        intersection = IntPointHelper.Interpolate(StartPoint, EndPoint, Math.Clamp(t, 0, 1));
        return true;
    }

    /// <summary>Where the endless lines through the two segments cross (XY); false when they are parallel.</summary>
    public bool HasIntersectAsLine(Segment other, out IntPoint? intersection)
    {
        intersection = null;
        var r = EndPoint - StartPoint;
        var s = other.EndPoint - other.StartPoint;
        var qp = other.StartPoint - StartPoint;
        var denominator = (double)r.X * s.Y - (double)r.Y * s.X;
        if (denominator == 0)
            return false;

        var t = ((double)qp.X * s.Y - (double)qp.Y * s.X) / denominator;
        intersection = IntPointHelper.Interpolate(StartPoint, EndPoint, t);
        return true;
    }

    /// <summary>
    /// Point at the distance (microns) from the start towards the end; a negative distance or one
    /// longer than the segment goes on along the same line.
    /// </summary>
    public IntPoint GetPointFromStartByDist(long distance)
    {
        var length = LengthExact;
        if (length == 0)
            return StartPoint;
        return IntPointHelper.Interpolate(StartPoint, EndPoint, distance / length);
    }

    /// <summary>
    /// Point at the distance (microns) from the end towards the start; a negative distance goes on
    /// beyond the end.
    /// </summary>
    public IntPoint GetPointFromEndByDist(long distance)
    {
        var length = LengthExact;
        if (length == 0)
            return EndPoint;
        return IntPointHelper.Interpolate(EndPoint, StartPoint, distance / length);
    }

    /// <summary>Point at the ratio (0 = start, 1 = end) of the segment.</summary>
    public IntPoint Split(double ratio)
    {
        return IntPointHelper.Interpolate(StartPoint, EndPoint, ratio);
    }

    /// <summary>
    /// Splits the segment at the point (its Z follows the segment). Both parts keep width and speed;
    /// a part has length 0 when the point is an end.
    /// </summary>
    public (Segment, Segment) Split(IntPoint point)
    {
        var splitPoint = PointOnSegment(point);
        return (CopyWith(StartPoint, splitPoint), CopyWith(splitPoint, EndPoint));
    }

    /// <summary>Splits at the distance (microns) from the start; a part of length 0 is null.</summary>
    public (Segment, Segment) SplitFromStart(int distance)
    {
        var length = LengthUM;
        if (distance <= 0)
            return (null, CopyWith(StartPoint, EndPoint));
        if (distance >= length)
            return (CopyWith(StartPoint, EndPoint), null);

        var point = GetPointFromStartByDist(distance);
        return (CopyWith(StartPoint, point), CopyWith(point, EndPoint));
    }

    /// <summary>
    /// Splits into a first part of distFirst microns, a last part of distThird microns and the middle
    /// between them. A part of length 0 is null.
    /// </summary>
    public (Segment, Segment, Segment) SplitToThree(int distFirst, int distThird)
    {
        var length = LengthUM;
        distFirst = Math.Clamp(distFirst, 0, length);
        distThird = Math.Clamp(distThird, 0, length - distFirst);

        var firstPoint = distFirst <= 0 ? StartPoint : GetPointFromStartByDist(distFirst);
        var thirdPoint = distThird <= 0 ? EndPoint : GetPointFromEndByDist(distThird);

        var first = distFirst > 0 ? CopyWith(StartPoint, firstPoint) : null;
        var middle = length - distFirst - distThird > 0 ? CopyWith(firstPoint, thirdPoint) : null;
        var third = distThird > 0 ? CopyWith(thirdPoint, EndPoint) : null;
        return (first, middle, third);
    }

    /// <summary>
    /// Cuts the segment where the points of the polygon that lie within maxProximityDistance of it
    /// project onto it, so that a line running close along it gets cuts opposite its corners.
    /// Returns the parts in order, or an empty list when nothing cuts the segment.
    /// </summary>
    public List<Segment> Split(List<IntPoint> polygon, long maxProximityDistance)
    {
        var result = new List<Segment>();
        if (polygon == null || polygon.Count == 0)
            return result;

        var length = LengthExact;
        if (length <= 2 * SplitTolerance)
            return result;

        var cuts = new List<double>();
        foreach (var point in polygon)
        {
            var t = IntPointHelper.GetProjectionParameter(point, StartPoint, EndPoint);
            var along = t * length;
            if (along < SplitTolerance || along > length - SplitTolerance)
                continue;

            var foot = IntPointHelper.Interpolate(StartPoint, EndPoint, t);
            var dx = (double)(point.X - foot.X);
            var dy = (double)(point.Y - foot.Y);
            if (dx * dx + dy * dy > (double)maxProximityDistance * maxProximityDistance)
                continue;

            cuts.Add(t);
        }

        if (cuts.Count == 0)
            return result;

        cuts.Sort();
        var previous = StartPoint;
        var previousAlong = 0.0;
        foreach (var t in cuts)
        {
            if (t * length - previousAlong < SplitTolerance)
                continue;
            var point = IntPointHelper.Interpolate(StartPoint, EndPoint, t);
            if (point == previous)
                continue;
            result.Add(CopyWith(previous, point));
            previous = point;
            previousAlong = t * length;
        }

        if (result.Count == 0)
            return result;

        if (previous == EndPoint)
            result[^1].EndPoint = EndPoint;
        else
            result.Add(CopyWith(previous, EndPoint));

        return result;
    }

    /// <summary>
    /// <see cref="Split(List{IntPoint}, long)"/> with the end points of the segments.
    /// </summary>
    public List<Segment> Split(List<Segment> polygon, long maxProximityDistance)
    {
        if (polygon == null || polygon.Count == 0)
            return new List<Segment>();

        var points = new List<IntPoint>(polygon.Count + 1);
        foreach (var segment in polygon)
        {
            points.Add(segment.StartPoint);
            points.Add(segment.EndPoint);
        }

        return Split(points.Distinct().ToList(), maxProximityDistance);
    }

    public override string ToString()
    {
        return $"({StartPoint}) -> ({EndPoint}) w{ExtrusionWidthCorrection}" + (Speed.HasValue ? $" v{Speed}" : string.Empty);
    }

    private Segment CopyWith(IntPoint start, IntPoint end)
    {
        return new Segment(start, end, ExtrusionWidthCorrection, Speed);
    }

    /// <summary>The point with the Z of the segment at its position.</summary>
    private IntPoint PointOnSegment(IntPoint point)
    {
        if (point == StartPoint)
            return new IntPoint(point.X, point.Y, StartPoint.Z);
        if (point == EndPoint)
            return new IntPoint(point.X, point.Y, EndPoint.Z);

        var t = Math.Clamp(IntPointHelper.GetProjectionParameter(point, StartPoint, EndPoint), 0, 1);
        return new IntPoint(point.X, point.Y, (long)Math.Round(StartPoint.Z + (EndPoint.Z - StartPoint.Z) * t));
    }

    /// <summary>Sign of the turn a -> b -> c in XY: 1 left, -1 right, 0 collinear (exact).</summary>
    private static int Orientation(IntPoint a, IntPoint b, IntPoint c)
    {
        var value = (Int128)(b.X - a.X) * (c.Y - a.Y) - (Int128)(b.Y - a.Y) * (c.X - a.X);
        return value > 0 ? 1 : value < 0 ? -1 : 0;
    }

    private static bool IsOnSegment(IntPoint a, IntPoint b, IntPoint p)
    {
        return Orientation(a, b, p) == 0
               && p.X >= Math.Min(a.X, b.X) && p.X <= Math.Max(a.X, b.X)
               && p.Y >= Math.Min(a.Y, b.Y) && p.Y <= Math.Max(a.Y, b.Y);
    }
}
