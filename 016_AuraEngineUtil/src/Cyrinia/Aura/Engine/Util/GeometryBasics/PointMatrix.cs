using System;
using MSClipperLib;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics;

/// <summary>
/// A rotation in the XY plane by an angle in degrees (counter-clockwise positive).
/// <see cref="Apply(IntPoint)"/> rotates a point about the origin; Z is kept.
/// </summary>
public class PointMatrix
{
    private readonly double[] matrix = new double[4];

    public PointMatrix(double rotationDegrees)
    {
        var radians = rotationDegrees / 180 * Math.PI;
        matrix[0] = Math.Cos(radians);
        matrix[1] = -Math.Sin(radians);
        matrix[2] = -matrix[1];
        matrix[3] = matrix[0];
    }

    public IntPoint Apply(IntPoint point)
    {
        return new IntPoint(
            (long)Math.Round(point.X * matrix[0] + point.Y * matrix[1]),
            (long)Math.Round(point.X * matrix[2] + point.Y * matrix[3]),
            point.Z);
    }

    /// <summary>A rotated copy of the segment, with its width and speed.</summary>
    public Segment Apply(Segment segment)
    {
        return new Segment(Apply(segment.StartPoint), Apply(segment.EndPoint), segment.ExtrusionWidthCorrection, segment.Speed);
    }
}
