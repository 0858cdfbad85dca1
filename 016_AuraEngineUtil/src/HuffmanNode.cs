/// <summary>
/// Decoding-tree node: leaves hold a symbol, inner nodes branch per bit.
/// </summary>
internal sealed class HuffmanNode
{
    internal bool isLeaf;
    internal ushort symbol;
    internal HuffmanNode zeroChild;
    internal HuffmanNode oneChild;
}
