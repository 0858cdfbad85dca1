namespace Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;

/// <summary>
/// Get-only properties fix every value at construction. default(FiberInfillData) has all widths and
/// lengths zero.
/// </summary>
public struct FiberInfillData
{
    /// <summary>
    /// Fiber Filament bandwidth (&lt;=EWUM)
    /// </summary>
    public int EWUM { get; }
    /// <summary>
    /// Thermoplastic filament bandwidth (&lt;= The value of the outer wall, as an auxiliary material for internal filling). If the composite material needs to be extruded together, this value is the same as the value of EWUM.
    /// </summary>
    public int PlasticEWUM { get; }
    /// <summary>
    /// Fiber will not be printed if the path for one segment is less than this value (shorter path will be ignored).
    /// </summary>
    public int MinSegmentLengthUM { get; }
    /// <summary>
    /// Fiber will not be printed if the path will be shorter than this value.
    /// </summary>
    public int MinPathLengthUM { get; }
    /// <summary>
    /// Span length of whether the fiber filling material extends into the scope of  the perimeter.
    /// </summary>
    public int InfillExtendsIntoPerimeters { get; }

    /// <summary>
    /// Stores the arguments unchanged. The bounds in the summaries, such as PlasticEWUM relative to
    /// EWUM, are not checked here.
    /// </summary>
    public FiberInfillData(int ewum, int plasticEWUM, int minSegmentLengthUM, int minPathLengthUM, int infillExtendsIntoPerimeters)
    {
        EWUM = ewum;
        PlasticEWUM = plasticEWUM;
        MinSegmentLengthUM = minSegmentLengthUM;
        MinPathLengthUM = minPathLengthUM;
        InfillExtendsIntoPerimeters = infillExtendsIntoPerimeters;
    }
}
