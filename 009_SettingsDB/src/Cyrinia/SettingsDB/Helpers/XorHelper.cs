/*
 * Combines two GUIDs byte by byte with XOR, so applying the same second GUID again restores the
 * first.
 */
using System;

namespace Cyrinia.SettingsDB.Helpers
{
    public static class XorHelper
    {
        public static Guid Xor(this Guid first, Guid second)
        {
            var result1 = first.ToByteArray();
            var result2 = second.ToByteArray();
            var result = new byte[16];
            for (var i = 0; i < 16; i++)
            {
                result[i] = (byte)(result1[i] ^ result2[i]);
            }

            return new Guid(result);
        }
    }
}
