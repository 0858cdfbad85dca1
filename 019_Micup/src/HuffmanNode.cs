/// <summary>
/// Binary tree node holding a leaf flag, a symbol and two children.
/// </summary>
internal sealed class HuffmanNode
{
    public HuffmanNode()
    {
    }

    internal bool IsLeaf;
    internal ushort Symbol;
    internal HuffmanNode Left;
    internal HuffmanNode Right;
}
