internal sealed partial class FixedTables
{
    internal static IntPoint2[] FixedLiteralCodes;
    internal static IntPoint2[] FixedDistanceCodes;
    internal static HuffmanTable FixedTableRoot;
    internal static readonly int[] CodeLengthOrder;
    internal static readonly int[] LengthBase;
    internal static readonly int[] LengthExtraBits;
    internal static readonly int[] DistanceBase;
    internal static readonly int[] DistanceExtraBits;

    static FixedTables()
    {
        FixedLiteralCodes = new IntPoint2[288];
        FixedDistanceCodes = new IntPoint2[32];

        // Permutation in which code-length-code lengths appear in a dynamic header.
        CodeLengthOrder = new int[] { 16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15 };

        LengthBase = new int[]
        {
            3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31,
            35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258
        };

        LengthExtraBits = new int[29];
        int extraBits = 0;
        // Indexes 0-7 get 0 extra bits, then each group of four gets one more bit (8-11 get 1, up
        // to 24-27 get 5). Index 28 stays 0.
        for (int i = 8; i < 28; i++)
        {
            if (i % 4 == 0)
            {
                extraBits++;
            }
            LengthExtraBits[i] = extraBits;
        }

        DistanceBase = new int[]
        {
            1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193,
            257, 385, 513, 769, 1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577
        };

        DistanceExtraBits = new int[30];
        extraBits = 0;
        // Indexes 0-3 get 0 extra bits, then each pair gets one more bit, so 28-29 get 13.
        for (int i = 4; i < 30; i++)
        {
            if (i % 2 == 0)
            {
                extraBits++;
            }
            DistanceExtraBits[i] = extraBits;
        }

        // X is the code value and Y its bit length. Literals 0-143 get 8-bit codes from 48,
        // 144-255 get 9-bit codes from 400, 256-279 get 7-bit codes from 0, and 280-287 get 8-bit
        // codes from 192.
        for (int i = 0; i <= 143; i++)
        {
            FixedLiteralCodes[i].X = 48 + i;
            FixedLiteralCodes[i].Y = 8;
        }
        for (int i = 144; i <= 255; i++)
        {
            FixedLiteralCodes[i].X = 400 + i - 144;
            FixedLiteralCodes[i].Y = 9;
        }
        for (int i = 256; i <= 279; i++)
        {
            FixedLiteralCodes[i].X = i - 256;
            FixedLiteralCodes[i].Y = 7;
        }
        for (int i = 280; i <= 287; i++)
        {
            FixedLiteralCodes[i].X = 192 + i - 280;
            FixedLiteralCodes[i].Y = 8;
        }
        for (int i = 0; i <= 31; i++)
        {
            FixedDistanceCodes[i].X = i;
            FixedDistanceCodes[i].Y = 5;
        }

        // Built once and shared by every fixed-Huffman block.
        FixedTableRoot = BuildTable(FixedLiteralCodes, FixedDistanceCodes);
    }

    private struct TableEntry
    {
        internal IntPoint2 Table;
        internal ushort Code;
    }
}
