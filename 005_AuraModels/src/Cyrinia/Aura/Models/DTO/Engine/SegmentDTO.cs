/*
 * Describes one straight move from StartPoint to EndPoint as Clipper IntPoint values, with an
 * extrusion width correction and an optional speed.
 */
using MSClipperLib;

namespace Cyrinia.Aura.Models.DTO.Engine;

public class SegmentDTO
{
    public IntPoint StartPoint { get; }
    public IntPoint EndPoint { get; }
    public double ExtrusionWidthCorrection { get; }
    /// <summary>
    /// Null means the segment carries no speed of its own.
    /// </summary>
    public double? Speed { get; }

    public SegmentDTO(IntPoint startPoint, IntPoint endPoint, double extrusionWidthCorrection, double? speed)
    {
        StartPoint = startPoint;
        EndPoint = endPoint;
        ExtrusionWidthCorrection = extrusionWidthCorrection;
        Speed = speed;
    }
}
