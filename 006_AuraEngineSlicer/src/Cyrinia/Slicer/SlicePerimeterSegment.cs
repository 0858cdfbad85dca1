using MSClipperLib;

namespace Cyrinia.Slicer;

/// <summary>
/// The segment where one triangle crosses the plane of a layer (µm)
/// </summary>
public class SlicePerimeterSegment
{
    // fields: the slicer writes the coordinates one by one
    public IntPoint Start;
    public IntPoint End;
    public bool HasBeenAddedToPolygon;

    public SlicePerimeterSegment()
    {
    }

    public SlicePerimeterSegment(IntPoint start, IntPoint end)
    {
        Start = start;
        End = end;
    }

    public override string ToString()
    {
        return $"({Start.X}, {Start.Y}) -> ({End.X}, {End.Y})";
    }
}
