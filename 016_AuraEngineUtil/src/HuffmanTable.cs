/// <summary>
/// Literal/length tree and distance tree used together by one block.
/// </summary>
internal sealed class HuffmanTable
{
    internal HuffmanNode literalRoot;
    internal HuffmanNode distanceRoot;
}
