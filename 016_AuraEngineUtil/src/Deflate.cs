/*
 * Decompresses a DEFLATE bit stream. CopyStream pulls inflated bytes through InflaterStream in
 * 81920-byte chunks and writes them to the output. InflaterStream reads block headers through
 * BitReader and decodes stored, fixed-Huffman and dynamic-Huffman blocks. Every output byte is
 * also written into a SlidingWindow, so back-references can copy earlier output. Decoding state
 * lives in fields and carries across Read calls: a match longer than the caller's buffer is kept
 * in pendingLength and copyDistance and finished on the next call.
 */
using System;
using System.IO;

internal sealed class Deflate
{
	/// <summary>
	/// Loops until Read returns 0, which only happens after the final block has been fully decoded;
	/// the output stream is neither flushed nor closed here.
	/// </summary>
	public static void CopyStream(System.IO.Stream input, System.IO.Stream output)
	{
		byte[] b = new byte[81920];
		Deflate.InflaterStream inflater = new Deflate.InflaterStream(input);
		int r;
		while ((r = inflater.Read(b, 0, b.Length)) > 0)
		{
			output.Write(b, 0, r);
		}
	}

	public sealed class InflaterStream
	{
		private BitReader bitReader;
		private HuffmanTable currentTable;
		private bool isFinalBlock;
		private int storedRemaining;
		private long blockStartPosition;
		private long bitPosition;
		private bool endOfStream;
		private int pendingLength;
		private bool blockFinished;
		/// <summary>
		/// Distances are checked against totalWritten, not against this size; the array wraps
		/// around.
		/// </summary>
		private SlidingWindow window = new SlidingWindow(32769);
		/// <summary>
		/// -1 means no block is active, so Read must load the next header before decoding.
		/// </summary>
		private int blockType = -1;
		private int copyDistance = -1;

		public InflaterStream(System.IO.Stream stream)
		{
			bitReader = new BitReader(stream);
		}

		/// <summary>
		/// Fills up to count bytes across block boundaries. A 0 from ReadFromBlock means the
		/// current block is exhausted, so blockType is reset and the next header is read. Fewer
		/// than count bytes are returned only at end of stream.
		/// </summary>
		public int Read(byte[] buffer, int offset, int count)
		{
			if (count == 0 || endOfStream)
			{
				return 0;
			}
			int total = 0;
			while (total < count)
			{
				while (blockType < 0 && !endOfStream)
				{
					endOfStream = !ReadBlockHeader();
				}
				if (endOfStream)
				{
					break;
				}
				int read = ReadFromBlock(buffer, offset + total, count - total);
				if (read > 0)
				{
					total += read;
				}
				else
				{
					blockType = -1;
				}
			}
			return total;
		}

		/// <summary>
		/// Returns false once the previous block was marked final, which makes Read set
		/// endOfStream. The header is 1 final-flag bit, then 2 type bits.
		/// </summary>
		private bool ReadBlockHeader()
		{
			if (isFinalBlock)
			{
				return false;
			}
			blockStartPosition = bitReader.BitPosition;
			isFinalBlock = bitReader.ReadBits(1) > 0;
			blockType = bitReader.ReadBits(2);
			if (blockType == 0)
			{
				// Stored data starts on a byte boundary, so unread bits of the current byte are
				// dropped. Then the 16-bit length is read and the following 16-bit field is
				// consumed and discarded.
				bitReader.AlignToByte();
				int length = bitReader.ReadBits(16);
				bitReader.ReadBits(16);
				storedRemaining = length;
				currentTable = null;
				// Setting this true keeps ReadFromBlock's Huffman branch from running for a stored
				// block.
				blockFinished = true;
			}
			else if (blockType == 1)
			{
				storedRemaining = 0;
				currentTable = FixedTables.FixedTableRoot;
				blockFinished = false;
			}
			else if (blockType == 2)
			{
				IntPoint2[] literalCodes;
				IntPoint2[] distanceCodes;
				ReadDynamicCodes(bitReader, out literalCodes, out distanceCodes);
				storedRemaining = 0;
				currentTable = FixedTables.BuildTable(literalCodes, distanceCodes);
				blockFinished = false;
			}
			bitPosition = bitReader.BitPosition;
			return true;
		}

		/// <summary>
		/// Returns the number of bytes produced. It returns 0 when a stored block has no bytes left
		/// or after the end-of-block symbol has been seen.
		/// </summary>
		private int ReadFromBlock(byte[] buffer, int offset, int count)
		{
			int start = offset;
			if (blockType == 0)
			{
				if (storedRemaining > 0)
				{
					int length = Math.Min(count, storedRemaining);
					bitReader.ReadRaw(buffer, offset, length);
					window.Write(buffer, offset, length);
					storedRemaining -= length;
					count -= length;
					offset += length;
				}
			}
			else if (!blockFinished)
			{
				// A match cut short by the previous call must be finished before any new symbol is
				// decoded.
				if (pendingLength > 0)
				{
					CopyPending(buffer, ref offset, ref count);
				}
				if (count > 0)
				{
					do
					{
						int symbol = DecodeSymbol(bitReader, currentTable.literalRoot);
						// Symbol 256 ends the block; later calls skip both branches and return 0.
						blockFinished = symbol == 256;
						if (blockFinished)
						{
							break;
						}
						if (symbol < 256)
						{
							buffer[offset++] = (byte)symbol;
							window.AddByte((byte)symbol);
							count -= 1;
							continue;
						}
						if (symbol <= 285)
						{
							int length = ReadLength(bitReader, symbol);
							int distance = ReadDistance(bitReader, currentTable.distanceRoot);
							// A distance may not reach back before the first decoded byte.
							if (distance > window.totalWritten)
							{
								throw new InvalidDataException("Distance exceeds decoded data.");
							}
							copyDistance = distance;
							pendingLength = length;
							CopyPending(buffer, ref offset, ref count);
						}
					} while (count > 0);
				}
			}
			bitPosition = bitReader.BitPosition;
			return offset - start;
		}

		/// <summary>
		/// Copies up to count bytes of the pending match and leaves the rest in pendingLength. The
		/// history is taken once, at most copyDistance bytes long, and reused. For example,
		/// distance 1 and length 5 yields a 1-byte history; the loop copies it four times and the
		/// tail copy once more, giving five repeats.
		/// </summary>
		private void CopyPending(byte[] buffer, ref int offset, ref int count)
		{
			int length = Math.Min(pendingLength, count);
			byte[] history = window.GetHistory(copyDistance, Math.Min(length, copyDistance));
			count = count - length;
			pendingLength -= length;
			while (length > history.Length)
			{
				Array.Copy(history, 0, buffer, offset, history.Length);
				offset = offset + history.Length;
				length -= history.Length;
				window.Write(history, 0, history.Length);
			}
			Array.Copy(history, 0, buffer, offset, length);
			offset = offset + length;
			window.Write(history, 0, length);
		}

		/// <summary>
		/// Returns true if count bytes were decoded and discarded, or false if the stream ended
		/// first.
		/// </summary>
		public bool Skip(int count)
		{
			byte[] buffer = new byte[1024];
			int read;
			while (count > 0 && (read = Read(buffer, 0, Math.Min(1024, count))) > 0)
			{
				count -= read;
			}
			return count <= 0;
		}

		public void Drain()
		{
			byte[] buffer = new byte[1024];
			while (Read(buffer, 0, 1024) > 0)
			{
			}
		}

		/// <summary>
		/// Reads one bit per tree level. A missing child means the bits form no valid code.
		/// </summary>
		private static int DecodeSymbol(BitReader reader, HuffmanNode node)
		{
			while (node != null && !node.isLeaf)
			{
				node = reader.ReadBits(1) > 0 ? node.oneChild : node.zeroChild;
			}
			if (node == null)
			{
				throw new InvalidDataException("Invalid Huffman code.");
			}
			return node.symbol;
		}

		private static int ReadLength(BitReader reader, int symbol)
		{
			int baseLength;
			int extraBits;
			FixedTables.GetLengthBase(symbol, out baseLength, out extraBits);
			if (extraBits > 0)
			{
				return baseLength + reader.ReadBits(extraBits);
			}
			return baseLength;
		}

		/// <summary>
		/// Example: code 4 has base 5 and 1 extra bit, giving distance 5 or 6.
		/// </summary>
		private static int ReadDistance(BitReader reader, HuffmanNode root)
		{
			int code = DecodeSymbol(reader, root);
			if (code >= FixedTables.DistanceBase.Length)
			{
				throw new InvalidDataException("Invalid distance code.");
			}
			int baseDistance = FixedTables.DistanceBase[code];
			int extraBits = FixedTables.DistanceExtraBits[code];
			if (extraBits > 0)
			{
				int extra = reader.ReadBits(extraBits);
				return baseDistance + extra;
			}
			return baseDistance;
		}

		/// <summary>
		/// Header counts are 5 bits plus 257, 5 bits plus 1, and 4 bits plus 4. The 3-bit
		/// code-length-code lengths arrive in CodeLengthOrder's permutation, and unlisted entries
		/// stay 0. Literal and distance lengths are decoded as one run, so a repeat may span both
		/// sets; the run is split afterwards, with Y holding each length.
		/// </summary>
		private void ReadDynamicCodes(BitReader reader, out IntPoint2[] literalCodes, out IntPoint2[] distanceCodes)
		{
			int literalCount = reader.ReadBits(5) + 257;
			int distanceCount = reader.ReadBits(5) + 1;
			int codeLengthCount = reader.ReadBits(4) + 4;
			int[] order = FixedTables.CodeLengthOrder;
			int[] codeLengthLengths = new int[19];
			for (int i = 0; i < codeLengthCount; i++)
			{
				codeLengthLengths[order[i]] = reader.ReadBits(3);
			}
			HuffmanNode codeLengthRoot = FixedTables.BuildTree(FixedTables.CodesFromLengths(codeLengthLengths));
			int[] lengths = ReadCodeLengths(reader, codeLengthRoot, literalCount + distanceCount);
			literalCodes = new IntPoint2[literalCount];
			for (int i = 0; i < literalCount; i++)
			{
				literalCodes[i].Y = lengths[i];
			}
			FixedTables.AssignCodes(literalCodes);
			distanceCodes = new IntPoint2[distanceCount];
			for (int i = 0; i < distanceCount; i++)
			{
				distanceCodes[i].Y = lengths[i + literalCount];
			}
			FixedTables.AssignCodes(distanceCodes);
		}

		/// <summary>
		/// Symbols 0-15 are lengths. Symbol 16 repeats the previous length 3-6 times, 17 gives 3-10
		/// zeros and 18 gives 11-138 zeros. Zeros need no writing because the array starts zeroed.
		/// The index advances by run-1 because the loop adds 1, and a run that would overrun count
		/// throws.
		/// </summary>
		private static int[] ReadCodeLengths(BitReader reader, HuffmanNode root, int count)
		{
			int[] lengths = new int[count];
			for (int i = 0; i < count; i++)
			{
				int symbol = DecodeSymbol(reader, root);
				if (symbol < 16)
				{
					lengths[i] = symbol;
				}
				else if (symbol == 16)
				{
					int repeat = reader.ReadBits(2) + 3;
					if (i == 0 || i + repeat > count)
					{
						throw new InvalidDataException("Invalid code length repeat.");
					}
					for (int j = 0; j < repeat; j++)
					{
						lengths[i + j] = lengths[i - 1];
					}
					i += repeat - 1;
				}
				else if (symbol == 17)
				{
					int zeros = reader.ReadBits(3) + 3;
					if (i + zeros > count)
					{
						throw new InvalidDataException("Invalid code length repeat.");
					}
					i += zeros - 1;
				}
				else if (symbol == 18)
				{
					int zeros = reader.ReadBits(7) + 11;
					if (i + zeros > count)
					{
						throw new InvalidDataException("Invalid code length repeat.");
					}
					i += zeros - 1;
				}
			}
			return lengths;
		}
	}

	/// <summary>
	/// Reads bits least-significant first from a byte stream, buffering bytes in a uint.
	/// </summary>
	private sealed class BitReader
	{
		private uint bitBuffer;
		private int bitIndex;
		private int bitCount;
		private System.IO.Stream stream;
		internal long BitPosition;

		internal BitReader(System.IO.Stream stream)
		{
			this.stream = stream;
		}

		/// <summary>
		/// Example from empty: ReadBits(3) loads one byte (bitCount 8), returns its low 3 bits and
		/// sets bitIndex to 3. ReadBits(7) then loads a second byte at bit 8, returns bits 3-9 and,
		/// because bitIndex reaches 10, shifts the buffer down. At end of stream ReadByte gives -1
		/// and the checked cast throws OverflowException.
		/// </summary>
		internal int ReadBits(int count)
		{
			BitPosition += count;
			for (int missing = count - (bitCount - bitIndex); missing > 0; missing -= 8)
			{
				bitBuffer |= checked((uint)stream.ReadByte()) << bitCount;
				bitCount += 8;
			}
			int value = (int)(bitBuffer >> bitIndex) & ((1 << count) - 1);
			bitIndex += count;
			if (bitCount == bitIndex)
			{
				bitCount = bitIndex = 0;
				bitBuffer = 0u;
				return value;
			}
			if (bitIndex >= 8)
			{
				bitBuffer >>= bitIndex;
				bitCount -= bitIndex;
				bitIndex = 0;
			}
			return value;
		}

		/// <summary>
		/// Discards the unread bits of the current byte and still counts them in BitPosition.
		/// </summary>
		internal void AlignToByte()
		{
			if (bitCount != bitIndex)
			{
				BitPosition += bitCount - bitIndex;
			}
			bitCount = bitIndex = 0;
			bitBuffer = 0u;
		}

		/// <summary>
		/// Bypasses the bit buffer, so the caller must align first. Throws EndOfStreamException if
		/// the stream runs short.
		/// </summary>
		internal void ReadRaw(byte[] buffer, int offset, int count)
		{
			int total = 0;
			while (total < count)
			{
				int read = stream.Read(buffer, offset + total, count - total);
				if (read <= 0)
				{
					throw new EndOfStreamException();
				}
				total += read;
			}
			BitPosition += total << 3;
		}
	}

	/// <summary>
	/// Circular record of recent output. position is the next slot to write, and totalWritten
	/// counts every byte ever written.
	/// </summary>
	private sealed class SlidingWindow
	{
		private byte[] buffer;
		private int position;
		internal int size;
		internal long totalWritten;

		internal SlidingWindow(int size)
		{
			this.size = size;
			buffer = new byte[size];
		}

		internal void AddByte(byte value)
		{
			buffer[position++] = value;
			if (position >= size)
			{
				position = 0;
			}
			totalWritten++;
		}

		/// <summary>
		/// When count is at least size, only the last size bytes are kept. Otherwise the write
		/// wraps into at most two copies.
		/// </summary>
		internal void Write(byte[] data, int offset, int count)
		{
			totalWritten += count;
			if (count >= size)
			{
				Array.Copy(data, offset + count - size, buffer, 0, size);
				position = 0;
				return;
			}
			if (position + count > size)
			{
				int firstPart = size - position;
				int secondPart = position + count - size;
				Array.Copy(data, offset, buffer, position, firstPart);
				Array.Copy(data, offset + firstPart, buffer, 0, secondPart);
				position = secondPart;
				return;
			}
			Array.Copy(data, offset, buffer, position, count);
			position += count;
			if (position == size)
			{
				position = 0;
			}
		}

		/// <summary>
		/// Callers pass length no greater than distance, so reads never pass position. Example:
		/// with position 2, distance 5 and length 3, tail is 3, so all three bytes come from the
		/// end of the buffer.
		/// </summary>
		internal byte[] GetHistory(int distance, int length)
		{
			byte[] result = new byte[length];
			if (position >= distance)
			{
				Array.Copy(buffer, position - distance, result, 0, length);
				return result;
			}
			int tail = distance - position;
			if (tail >= length)
			{
				Array.Copy(buffer, size - tail, result, 0, length);
				return result;
			}
			Array.Copy(buffer, size - tail, result, 0, tail);
			Array.Copy(buffer, 0, result, tail, length - tail);
			return result;
		}
	}
}
