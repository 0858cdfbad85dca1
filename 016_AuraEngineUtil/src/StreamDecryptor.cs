/*
 * Turns a wrapped stream into a readable MemoryStream. It reads a header whose length is a 16-bit
 * prefix, unmasks it with a cyclic XOR key that follows it, then reads a mode byte, a type byte
 * and cipher key material from the header. The mode picks a SymmetricAlgorithm, and the same mask
 * key becomes its IV. The type byte decides whether the rest of the stream is decrypted and
 * optionally inflated, or copied unchanged. XorCipher is one selectable algorithm and serves as
 * its own transform.
 */
using System.IO;
using System.Security.Cryptography;
using System;

using System.Reflection;
#pragma warning disable CS0169
#pragma warning disable IDE0044
#pragma warning disable IDE1006

internal sealed class XorCipher : SymmetricAlgorithm, ICryptoTransform, IDisposable
{
    public XorCipher()
    {
        LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
        LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
        BlockSize = 128;
        KeySize = 128;
    }
    public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
    {
        // Both directions return the same instance, because XOR with the same key stream undoes
        // itself.
        key.CopyTo(Key, 0);
        iv.CopyTo(IV, 0);
        return this;
    }

    public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
    {
        key.CopyTo(Key, 0);
        iv.CopyTo(IV, 0);
        return this;
    }
    public override void GenerateIV()
    {
        byte[] _iv = new byte[16];
        RandomNumberGenerator.Fill(_iv);
        IV = _iv;
    }

    public override void GenerateKey()
    {
        byte[] _key = new byte[16];
        RandomNumberGenerator.Fill(_key);
        Key = _key;
    }
    public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
    {
        // No safety checks are in the interest of speed
        int keylen = Key.Length;
        int ivlen = IV.Length;
        int key;
        // Each output byte is the input XOR Key[IV[x % ivlen] % keylen]. For example, with x=17
        // and a 16-byte IV, IV[1] is read; if that is 20 and the key has 16 bytes, Key[4] is used.
        // The index x restarts at zero in every call.
        for (int x = 0; x < inputCount; x++)
        {
            key = IV[x % ivlen];
            outputBuffer[x + outputOffset] = (byte)(inputBuffer[x + inputOffset] ^ Key[key % keylen]);
        }
        // Output length always equals input length, since no padding is added.
        return inputCount;
    }

    public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
    {
        // No safety checks are made in the interest of speed
        byte[] outputBuffer = new byte[inputCount];
        // Output is sized to exactly inputCount, so empty input yields an empty array.
        TransformBlock(inputBuffer, inputOffset, inputCount, outputBuffer, 0);
        return outputBuffer;
    }
    public bool CanReuseTransform => true;
    public bool CanTransformMultipleBlocks => true;
    public int InputBlockSize => 16;
    public int OutputBlockSize => 16;
}
internal class StreamDecryptor
{

    public static Stream DecryptStream(Stream input)
    {
        BinaryReader binaryReader = new(input);
        int count = binaryReader.ReadUInt16();
        byte[] data = new byte[count];
        binaryReader.Read(data, 0, count);
        // A key length of zero with a nonzero header length throws DivideByZeroException in the
        // loop below.
        int keyCount = binaryReader.ReadByte();
        byte[] key = new byte[keyCount];
        binaryReader.Read(key, 0, key.Length);
        for (int i = 0; i < count; i++)
        {
            data[i] ^= key[i % keyCount];
        }
        byte encType = 0;
        SymmetricAlgorithm algo = null;
        using (BinaryReader reader = new(new MemoryStream(data, false)))
        {
            // A leading length-prefixed string is read and discarded.
            reader.ReadString();
            encType = reader.ReadByte();
            byte mode = reader.ReadByte();
            byte offset = reader.ReadByte();
            int blockLength = reader.ReadByte();
            byte[] block = new byte[blockLength];
            reader.Read(block, 0, blockLength);
            // An offset below 64 takes the cipher key from the header; otherwise it is copied from
            // the assembly's public key, starting at offset + 12.
            if (offset < 64)
            {
                reader.Read(block, 0, blockLength);
            }
            else
            {
                byte[] pubkey = Assembly.GetExecutingAssembly().GetName().GetPublicKey();
                // An assembly without a public key cannot supply the key, so this throws.
                if (pubkey == null) throw new InvalidOperationException();
                Buffer.BlockCopy(pubkey, offset + 12, block, 0, blockLength);
            }
            algo = GetAlgo(mode);
            // The header's mask key doubles as the cipher IV.
            algo.IV = key;
            algo.Key = block;
        }

        MemoryStream output = new();
        // If the 2 bit is clear, the rest of the base stream is decrypted from just past the
        // header. If the 1 bit is also set, the result is then inflated.
        if ((encType & 2) == 0)
        {
            using (CryptoStream s = new(binaryReader.BaseStream, algo.CreateDecryptor(), CryptoStreamMode.Read))
            {
                CopyStream(s, output);
            }
            if ((encType & 1) != 0)
            {
                // Copying left the position at the end, so it is rewound before inflating.
                output.Position = 0;
                MemoryStream decompressed = new();
                Deflate.ͱ(output, decompressed);
                output = decompressed;
            }
        }
        else if (encType == 1)
        {
            Deflate.ͱ(binaryReader.BaseStream, output);
        }
        else
        {
            // With the 2 bit set, the remaining bytes are copied as they are.
            CopyStream(binaryReader.BaseStream, output);
        }

        // Rewound so the caller reads from the first byte.
        output.Position = 0;

        return output;
    }
    public static SymmetricAlgorithm GetAlgo(byte mode)
    {
        // Unknown mode codes throw NotSupportedException; code 6 selects XorCipher.
        switch (mode)
        {
            case 1:
                return DES.Create();
            case 2:
                return Aes.Create();
            case 3:
                return TripleDES.Create();
            case 4:
                return Rijndael.Create();
            case 5:
                return RC2.Create();
            case 6:
                return new XorCipher();
            default:
                throw new NotSupportedException(String.Format("Not supported encryption code {0}", mode));
        }
    }
    public static void CopyStream(Stream source, Stream destination)
    {
        // Copies in 4096-byte chunks until Read returns zero.
        byte[] array = new byte[0x1000];
        while (true)
        {
            int count = source.Read(array, 0, array.Length);
            if (count <= 0)
            {
                return;
            }
            destination.Write(array, 0, count);
        }
    }

}
