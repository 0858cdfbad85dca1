/// <summary>
/// Pairs the root nodes of the literal and distance code trees.
/// </summary>
internal sealed class HuffmanCodes
{
    public HuffmanCodes()
    {
    }
    internal HuffmanNode LiteralRoot;
    internal HuffmanNode DistanceRoot;
}
