internal sealed partial class FixedHuffmanTables
{
    static FixedHuffmanTables()
    {
        int i;
        // Sized for literal/length symbols 0 to 287 and distance symbols 0 to 31; each entry pairs
        // a code value in First with its bit length in Second.
        FixedLiteralCodes = new IntPair[288];
        FixedDistanceCodes = new IntPair[32];

        // DEFLATE order in which the code lengths of the code-length alphabet are listed.
        CodeLengthOrder = new int[] {
            16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15 };

        LengthBases = new int[] {
            3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31,
            35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258 };

        LengthExtraBits = new int[29];
        int extra = 0;
        // Leaves entries 0 to 7 and 28 at zero and bumps the count at every fourth index: 8 gets
        // 1, 12 gets 2, up to 5 for 24 to 27, so base 258 takes no extra bits.
        for(i = 8; i < 28; i++)
        {
            if(i % 4 == 0)
                extra++;
            LengthExtraBits[i] = extra;
        }

        DistanceBases = new int[] {
            1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193, 257, 385, 513,
            769, 1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577 };

        DistanceExtraBits = new int[30];
        extra = 0;
        // Entries 0 to 3 stay zero; the count rises every second index, giving 1 at index 4 and 13
        // at indices 28 and 29.
        for(i = 4; i < 30; i++)
        {
            if(i % 2 == 0)
                extra++;
            DistanceExtraBits[i] = extra;
        }

        for(i = 0; i <= 143; i++)
        {
            FixedLiteralCodes[i].First = 48 + i;
            FixedLiteralCodes[i].Second = 8;
        }
        // Codes 400 to 511 in 9 bits; symbol 255 gets 400 + 111 = 511.
        for(i = 144; i <= 255; i++)
        {
            FixedLiteralCodes[i].First = 400 + i - 144;
            FixedLiteralCodes[i].Second = 9;
        }
        for(i = 256; i <= 279; i++)
        {
            FixedLiteralCodes[i].First = i - 256;
            FixedLiteralCodes[i].Second = 7;
        }
        for(i = 280; i <= 287; i++)
        {
            FixedLiteralCodes[i].First = 192 + i - 280;
            FixedLiteralCodes[i].Second = 8;
        }
        for(i = 0; i <= 31; i++)
        {
            FixedDistanceCodes[i].First = i;
            FixedDistanceCodes[i].Second = 5;
        }
        // Runs last because it takes both code tables, which must be filled by now.
        FixedCodes = cm(FixedLiteralCodes, FixedDistanceCodes);
    }

    internal static IntPair[] FixedLiteralCodes;
    internal static IntPair[] FixedDistanceCodes;
    internal static HuffmanCodes FixedCodes;
    internal static readonly int[] CodeLengthOrder;
    internal static readonly int[] LengthBases;
    internal static readonly int[] LengthExtraBits;
    internal static readonly int[] DistanceBases;
    internal static readonly int[] DistanceExtraBits;
    private sealed class Marker
    {
    }

    private struct CodeEntry
    {
        internal IntPair Table;
        internal ushort Bits;
    }
}
