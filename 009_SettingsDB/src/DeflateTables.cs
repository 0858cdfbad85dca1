internal sealed partial class DeflateTables
{
  /// <summary>
  /// This holds the fixed DEFLATE literal/length code, with each entry's code bits in Symbol and
  /// their bit count in Length.
  /// </summary>
  internal static HuffmanCode[] FixedLitLenTable;
  internal static HuffmanCode[] FixedDistTable;
  internal static HuffmanTree FixedTree;
  internal static readonly int[] CodeLengthOrder;
  internal static readonly int[] LengthBase;
  internal static readonly int[] LengthExtraBits;
  internal static readonly int[] DistanceBase;
  internal static readonly int[] DistanceExtraBits;

  static DeflateTables()
  {
    FixedLitLenTable = new HuffmanCode[288];
    FixedDistTable = new HuffmanCode[32];

    // This is the order in which code-length code lengths appear in a dynamic block header.
    CodeLengthOrder = new[] { 16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15 };

    LengthBase = new[]
    {
      3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31,
      35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258
    };

    // Codes 0-7 and 28 (length 258) keep zero extra bits. Codes 8-27 get 1 to 5, rising every four
    // codes, so code 12 gets 2.
    LengthExtraBits = new int[29];
    int extraBits = 0;
    for (int code = 8; code < 28; code++)
    {
      if (code % 4 == 0)
      {
        extraBits++;
      }

      LengthExtraBits[code] = extraBits;
    }

    DistanceBase = new[]
    {
      1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193,
      257, 385, 513, 769, 1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577
    };

    // Distance codes 0-3 keep zero extra bits. From code 4 the count rises every two codes, so
    // codes 28-29 get 13.
    DistanceExtraBits = new int[30];
    extraBits = 0;
    for (int code = 4; code < 30; code++)
    {
      if (code % 2 == 0)
      {
        extraBits++;
      }

      DistanceExtraBits[code] = extraBits;
    }

    // Ranges 0-143, 144-255, 256-279 and 280-287 get 8, 9, 7 and 8 bit codes. For example, literal
    // 0 is 48 in 8 bits and symbol 256 is 0 in 7 bits.
    for (int i = 0; i <= 143; i++)
    {
      FixedLitLenTable[i].Symbol = 48 + i;
      FixedLitLenTable[i].Length = 8;
    }

    for (int i = 144; i <= 255; i++)
    {
      FixedLitLenTable[i].Symbol = 400 + i - 144;
      FixedLitLenTable[i].Length = 9;
    }

    for (int i = 256; i <= 279; i++)
    {
      FixedLitLenTable[i].Symbol = i - 256;
      FixedLitLenTable[i].Length = 7;
    }

    for (int i = 280; i <= 287; i++)
    {
      FixedLitLenTable[i].Symbol = 192 + i - 280;
      FixedLitLenTable[i].Length = 8;
    }

    // Each distance code is its own 5-bit value.
    for (int i = 0; i <= 31; i++)
    {
      FixedDistTable[i].Symbol = i;
      FixedDistTable[i].Length = 5;
    }

    FixedTree = BuildTree(FixedLitLenTable, FixedDistTable);
  }

  private struct TableEntry
  {
    internal HuffmanCode symbol;
    internal ushort bitLength;
  }
}
