/// <summary>
/// Exposes indexed reads of a sixteen-element int array and a count that starts at zero.
/// </summary>
internal class IntWindow
{
    public IntWindow()
    {
        values = new int[16];
    }
    public int this[int index]
    {
        get { return values[index]; }
    }

    public int Count
    {
        get { return count; }
    }
    private int[] values;
    private int count;
}
