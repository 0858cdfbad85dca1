using System;
using System.IO;
using System.Security.Cryptography;

internal class StreamDecryptor
{
    public static Stream Decrypt(Stream stream)
    {
        int block_length;
        byte[] buf;
        int key_length;
        byte[] key;

        //
        // Wrap data in a binary reader
        //
        BinaryReader br = new BinaryReader(stream);
        block_length = br.ReadUInt16();
        buf = new byte[block_length];
        br.Read(buf, 0, block_length);
        key_length = br.ReadByte();
        key = new byte[key_length];
        br.Read(key, 0, key.Length);

        for (int k = 0; k < block_length; k++)
            buf[k] = (byte)(buf[k] ^ key[k % key_length]);


        // Read the header fields from the decoded block
        byte encryption_format = 0;
        SymmetricAlgorithm sa = null;

        using (BinaryReader brb = new BinaryReader(new MemoryStream(buf, false)))
        {
            string verify_file = brb.ReadString();
            encryption_format = brb.ReadByte();
            byte enc_code = brb.ReadByte();
            byte pub_key_pos = brb.ReadByte();
            int size = brb.ReadByte();
            byte[] vector = new byte[size];

            brb.Read(vector, 0, size);
            if (pub_key_pos < 64)
            {
                brb.Read(vector, 0, size);
            }
            else
            {
                byte[] data = System.Reflection.Assembly.GetExecutingAssembly().GetName().GetPublicKey();
                if (null == data)
                    throw new InvalidOperationException();
                Buffer.BlockCopy(data, pub_key_pos + 12, vector, 0, size);
            }


            sa = CreateAlgorithm(enc_code);

            sa.IV = key;
            sa.Key = vector;
        }
        MemoryStream ms = new MemoryStream();
        if ((encryption_format & 2) == 0)
        {
            using (CryptoStream cs = new CryptoStream(br.BaseStream, sa.CreateDecryptor(), CryptoStreamMode.Read))
            {
                CopyStream(cs, ms);
            }
            if ((encryption_format & 1) != 0)
            {
                ms.Position = 0;
                MemoryStream dst = new MemoryStream();
                DeflateDecoder.CopyInflated(ms, dst);
                ms = dst;
            }
        }
        else
        {
            if ((encryption_format & 1) != 0)
            {
                DeflateDecoder.CopyInflated(br.BaseStream, ms);
            }
            else
            {
                CopyStream(br.BaseStream, ms);
            }
        }
        ms.Position = 0;

        return ms;
    }

    public static SymmetricAlgorithm CreateAlgorithm(byte encCode)
    {
        switch (encCode)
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
                throw new NotSupportedException(string.Format("Not supported encryption code {0}", encCode));
        }
    }

    public static void CopyStream(Stream src, Stream dest)
    {
        // Copy the decrypted data into a second stream
        byte[] buffer = new byte[4096];
        int numBytesToRead = buffer.Length;
        while (numBytesToRead > 0)
        {
            int n = src.Read(buffer, 0, buffer.Length);
            if (n <= 0)
                break;
            dest.Write(buffer, 0, n);
        }
    }
}
