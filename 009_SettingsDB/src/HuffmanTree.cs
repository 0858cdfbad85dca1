/// <summary>
/// These are binary decoding nodes whose leaves hold a symbol, and each tree has separate literal
/// and distance roots.
/// </summary>
internal sealed class HuffmanNode
{
  internal bool isLeaf;
  internal ushort symbol;
  internal HuffmanNode left;
  internal HuffmanNode right;
}

internal sealed class HuffmanTree
{
  internal HuffmanNode literalRoot;
  internal HuffmanNode distanceRoot;
}
