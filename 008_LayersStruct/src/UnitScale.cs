/// <summary>
/// Conversion factors: 1000 micro-units per millimeter, 1,000,000 per meter.
/// </summary>
internal static class UnitScale
{
    internal static int MicrosPerMillimeter = 1000;
    internal static int MicrosPerMeter = 1000000;
}
