using System.Collections.Generic;

namespace Cyrinia.Aura.Models.DTO.Engine;

/// <summary>
/// Контейнер, содержащий грани полигонов и их описательные части
/// </summary>
public class PolygonFiberDTO
{
    public IEnumerable<SegmentDTO> Polygon { get; }

    public IEnumerable<SegmentDTO> Tail { get; }

    /// <summary>
    /// Both sequences are kept as given, without null checks or copying, so a lazy source is re-run
    /// on each enumeration.
    /// </summary>
    public PolygonFiberDTO(IEnumerable<SegmentDTO> polygon, IEnumerable<SegmentDTO> tail)
    {
        Polygon = polygon;
        Tail = tail;
    }
}
