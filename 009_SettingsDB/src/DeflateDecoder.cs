using System;
using System.IO;
using System.Security.Cryptography;

// A decompressor for deflate-style block data
internal sealed class DeflateDecoder
{
    public static void CopyInflated(Stream source, Stream destination)
    {
        byte[] array = new byte[81920];
        Inflater inflater = new Inflater(source);
        while (true)
        {
            int num = inflater.Read(array, 0, array.Length);
            if (num <= 0)
            {
                break;
            }
            destination.Write(array, 0, num);
        }
    }

    public sealed class Inflater
    {
        private BitReader reader;
        private HuffmanTree tree;
        private bool isLastBlock;
        private int storedRemaining;
        private long blockStart;
        private long position;
        private bool finished;
        private int matchRemaining;
        private bool blockEnded;
        private OutputWindow window = new OutputWindow(32769);
        private int blockType = -1;
        private int matchDistance = -1;

        public Inflater(Stream stream)
        {
            this.reader = new BitReader(stream);
        }

        public int Read(byte[] buf, int off, int len)
        {
            if (len == 0 || this.finished)
            {
                return 0;
            }
            int num = 0;
            while (num < len)
            {
                while (this.blockType < 0 && !this.finished)
                {
                    this.finished = !this.ReadBlockHeader();
                }
                if (this.finished)
                {
                    break;
                }
                int num2 = this.ReadBlockData(buf, off + num, len - num);
                if (num2 > 0)
                {
                    num += num2;
                }
                else
                {
                    this.blockType = -1;
                }
            }
            return num;
        }

        private bool ReadBlockHeader()
        {
            if (this.isLastBlock)
            {
                return false;
            }
            this.blockStart = this.reader.Position;
            this.isLastBlock = this.reader.ReadBits(1) > 0;
            this.blockType = this.reader.ReadBits(3);
            if (this.blockType == 1)
            {
                this.reader.AlignToByte();
                this.storedRemaining = this.reader.ReadBits(16) ^ 53055;
                this.tree = null;
                this.blockEnded = true;
            }
            else if (this.blockType == 2)
            {
                this.storedRemaining = 0;
                this.tree = DeflateTables.FixedTree;
                this.blockEnded = false;
            }
            else if (this.blockType == 4)
            {
                HuffmanCode[] literalCodes;
                HuffmanCode[] distanceCodes;
                this.ReadDynamicCodes(this.reader, out literalCodes, out distanceCodes);
                this.storedRemaining = 0;
                this.tree = DeflateTables.CreateTree(literalCodes, distanceCodes);
                this.blockEnded = false;
            }
            this.position = this.reader.Position;
            return true;
        }

        private int ReadBlockData(byte[] buf, int off, int len)
        {
            int start = off;
            if (this.blockType == 1)
            {
                if (this.storedRemaining > 0)
                {
                    int count = Math.Min(len, this.storedRemaining);
                    this.reader.ReadBytes(buf, off, count);
                    this.window.Write(buf, off, count);
                    this.storedRemaining -= count;
                    len -= count;
                    off += count;
                }
            }
            else if (!this.blockEnded)
            {
                if (this.matchRemaining > 0)
                {
                    this.CopyMatch(buf, ref off, ref len);
                }
                if (len > 0)
                {
                    do
                    {
                        int symbol = DecodeSymbol(this.reader, this.tree.literalRoot);
                        this.blockEnded = symbol == 256;
                        if (this.blockEnded)
                        {
                            break;
                        }
                        if (symbol < 256)
                        {
                            buf[off++] = (byte)symbol;
                            this.window.WriteByte((byte)symbol);
                            len -= 1;
                            continue;
                        }
                        if (symbol <= 285)
                        {
                            int length = ReadLength(this.reader, symbol);
                            int distance = ReadDistance(this.reader, this.tree.distanceRoot);
                            this.matchDistance = distance;
                            this.matchRemaining = length;
                            this.CopyMatch(buf, ref off, ref len);
                        }
                    }
                    while (len > 0);
                }
            }
            this.position = this.reader.Position;
            return off - start;
        }

        private void CopyMatch(byte[] buf, ref int off, ref int len)
        {
            int length = Math.Min(this.matchRemaining, len);
            byte[] recent = this.window.GetRecentBytes(this.matchDistance, Math.Min(length, this.matchDistance));
            len = len - length;
            this.matchRemaining -= length;
            while (length > recent.Length)
            {
                Array.Copy(recent, 0, buf, off, recent.Length);
                off = off + recent.Length;
                length -= recent.Length;
                this.window.Write(recent, 0, recent.Length);
            }
            Array.Copy(recent, 0, buf, off, length);
            off = off + length;
            this.window.Write(recent, 0, length);
        }

        public bool Skip(int count)
        {
            byte[] buffer = new byte[1024];
            int read;
            while (count > 0 && (read = this.Read(buffer, 0, Math.Min(1024, count))) > 0)
            {
                count -= read;
            }
            return count <= 0;
        }

        public void SkipToEnd()
        {
            byte[] buffer = new byte[1024];
            while (this.Read(buffer, 0, 1024) > 0)
            {
            }
        }

        private static int DecodeSymbol(BitReader reader, HuffmanNode node)
        {
            while (node != null && !node.isLeaf)
            {
                node = reader.ReadBits(1) > 0 ? node.right : node.left;
            }
            return node.symbol;
        }

        private static int ReadLength(BitReader reader, int symbol)
        {
            int baseLength;
            int extraBits;
            DeflateTables.GetLengthBase(symbol, out baseLength, out extraBits);
            if (extraBits > 0)
            {
                return baseLength + reader.ReadBits(extraBits);
            }
            return baseLength;
        }

        private static int ReadDistance(BitReader reader, HuffmanNode node)
        {
            int code = DecodeSymbol(reader, node);
            int baseDistance = DeflateTables.DistanceBase[code];
            int extraBits = DeflateTables.DistanceExtraBits[code];
            if (extraBits <= 0)
            {
                return baseDistance;
            }
            int extra = reader.ReadBits(extraBits);
            return baseDistance + extra;
        }

        private void ReadDynamicCodes(BitReader reader, out HuffmanCode[] literalCodes, out HuffmanCode[] distanceCodes)
        {
            int num = reader.ReadBits(5) + 257;
            int num2 = reader.ReadBits(5) + 1;
            int num3 = reader.ReadBits(4) + 4;
            int[] order = DeflateTables.CodeLengthOrder;
            int[] array = new int[19];
            for (int i = 0; i < num3; i++)
            {
                array[order[i]] = reader.ReadBits(3);
            }
            HuffmanNode root = DeflateTables.CreateRoot(DeflateTables.CreateCodes(array));
            int[] lengths = ReadCodeLengths(reader, root, num + num2);
            literalCodes = new HuffmanCode[num];
            for (int num4 = 0; num4 < num; num4++)
            {
                literalCodes[num4].Length = lengths[num4];
            }
            DeflateTables.AssignCodes(literalCodes);
            distanceCodes = new HuffmanCode[num2];
            for (int num5 = 0; num5 < num2; num5++)
            {
                distanceCodes[num5].Length = lengths[num5 + num];
            }
            DeflateTables.AssignCodes(distanceCodes);
        }

        private static int[] ReadCodeLengths(BitReader reader, HuffmanNode node, int count)
        {
            int[] lengths = new int[count];
            for (int i = 0; i < count; i++)
            {
                int symbol = DecodeSymbol(reader, node);
                if (symbol < 16)
                {
                    lengths[i] = symbol;
                }
                else if (symbol == 16)
                {
                    int repeat = reader.ReadBits(2) + 3;
                    for (int k = 0; k < repeat; k++)
                    {
                        lengths[i + k] = lengths[i - 1];
                    }
                    i += repeat - 1;
                }
                else if (symbol == 17)
                {
                    int repeat = reader.ReadBits(3) + 3;
                    i += repeat - 1;
                }
                else if (symbol == 18)
                {
                    int repeat = reader.ReadBits(7) + 11;
                    i += repeat - 1;
                }
            }
            return lengths;
        }
    }

    private sealed class BitReader
    {
        private uint bitBuffer;

        private int bitOffset;

        private int bitCount;

        private Stream stream;

        internal long Position;

        internal BitReader(Stream stream)
        {
            this.stream = stream;
        }

        internal int ReadBits(int count)
        {
            this.Position += count;
            for (int needed = count - (this.bitCount - this.bitOffset); needed > 0; needed -= 8)
            {
                this.bitBuffer |= checked((uint)this.stream.ReadByte()) << this.bitCount;
                this.bitCount += 8;
            }
            int value = (int)(this.bitBuffer >> this.bitOffset) & ((1 << count) - 1);
            this.bitOffset += count;
            if (this.bitCount == this.bitOffset)
            {
                this.bitCount = this.bitOffset = 0;
                this.bitBuffer = 0u;
                return value;
            }
            if (this.bitOffset >= 8)
            {
                this.bitBuffer >>= this.bitOffset;
                this.bitCount -= this.bitOffset;
                this.bitOffset = 0;
            }
            return value;
        }

        internal void AlignToByte()
        {
            if (this.bitCount != this.bitOffset)
            {
                this.Position += this.bitCount - this.bitOffset;
            }
            this.bitCount = this.bitOffset = 0;
            this.bitBuffer = 0u;
        }

        internal void ReadBytes(byte[] buffer, int offset, int count)
        {
            int total = 0;
            while (total < count)
            {
                int read = this.stream.Read(buffer, offset + total, count - total);
                if (read <= 0)
                {
                    throw new EndOfStreamException();
                }
                total += read;
            }
            this.Position += total << 3;
        }
    }

    private sealed class OutputWindow
    {
        private byte[] buffer;

        private int index;

        internal int windowSize;

        internal long totalWritten;

        internal OutputWindow(int size)
        {
            this.windowSize = size;
            this.buffer = new byte[size];
        }

        internal void WriteByte(byte value)
        {
            this.buffer[this.index++] = value;
            if (this.index >= this.windowSize)
            {
                this.index = 0;
            }
            this.totalWritten++;
        }

        internal void Write(byte[] data, int offset, int count)
        {
            this.totalWritten += count;
            if (count >= this.windowSize)
            {
                Array.Copy(data, offset + count - this.windowSize, this.buffer, 0, this.windowSize);
                this.index = 0;
                return;
            }
            if (this.index + count > this.windowSize)
            {
                int first = this.windowSize - this.index;
                int rest = this.index + count - this.windowSize;
                Array.Copy(data, offset, this.buffer, this.index, first);
                Array.Copy(data, offset + first, this.buffer, 0, rest);
                this.index = rest;
                return;
            }
            Array.Copy(data, offset, this.buffer, this.index, count);
            this.index += count;
            if (this.index == this.windowSize)
            {
                this.index = 0;
            }
        }

        internal byte[] GetRecentBytes(int distance, int length)
        {
            byte[] result = new byte[length];
            if (this.index >= distance)
            {
                Array.Copy(this.buffer, this.index - distance, result, 0, length);
            }
            else
            {
                int tail = distance - this.index;
                if (tail >= length)
                {
                    Array.Copy(this.buffer, this.windowSize - tail, result, 0, length);
                }
                else
                {
                    Array.Copy(this.buffer, this.windowSize - tail, result, 0, tail);
                    Array.Copy(this.buffer, 0, result, tail, length - tail);
                }
            }
            return result;
        }
    }
}

internal struct HuffmanCode
{
    public int Symbol;
    public int Length;
}

internal sealed class XorCipher : SymmetricAlgorithm, ICryptoTransform, IDisposable
{
    public XorCipher()
    {
        this.LegalKeySizesValue = new KeySizes[]
        {
            new KeySizes(128, 128, 0)
        };
        this.LegalBlockSizesValue = new KeySizes[]
        {
            new KeySizes(128, 128, 0)
        };
        this.BlockSize = 128;
        this.KeySize = 128;
    }

    public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
    {
        rgbKey.CopyTo(this.Key, 0);
        rgbIV.CopyTo(this.IV, 0);
        return this;
    }

    public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
    {
        rgbKey.CopyTo(this.Key, 0);
        rgbIV.CopyTo(this.IV, 0);
        return this;
    }

    public override void GenerateIV()
    {
        byte[] array = new byte[16];
        RandomNumberGenerator.Fill(array);
        this.IV = array;
    }

    public override void GenerateKey()
    {
        byte[] array = new byte[16];
        RandomNumberGenerator.Fill(array);
        this.Key = array;
    }

    public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
    {
        int num = this.Key.Length;
        int num2 = this.IV.Length;
        for (int i = 0; i < inputCount; i++)
        {
            int num3 = this.IV[i % num2];
            outputBuffer[i + outputOffset] = (byte)(inputBuffer[i + inputOffset] ^ this.Key[num3 % num]);
        }
        return inputCount;
    }

    public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
    {
        byte[] array = new byte[inputCount];
        this.TransformBlock(inputBuffer, inputOffset, inputCount, array, 0);
        return array;
    }

    public bool CanReuseTransform
    {
        get
        {
            return true;
        }
    }

    public bool CanTransformMultipleBlocks
    {
        get
        {
            return true;
        }
    }

    public int InputBlockSize
    {
        get
        {
            return 16;
        }
    }

    public int OutputBlockSize
    {
        get
        {
            return 16;
        }
    }
}
