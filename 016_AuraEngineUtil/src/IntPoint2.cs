/*
 * Mutable pair of integer X and Y coordinates, visible only within this assembly.
 */
#pragma warning disable 1591

internal struct IntPoint2
{
    public int X;
    public int Y;
}
