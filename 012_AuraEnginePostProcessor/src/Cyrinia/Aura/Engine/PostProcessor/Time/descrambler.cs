using System.Collections.Generic;

namespace Cyrinia.Aura.Engine.PostProcessor.Time
{
    /// <summary>
    /// String table the obfuscator took out of the post-processor: member names looked up by id.
    /// </summary>
    internal static class descrambler
    {
        private static readonly Dictionary<int, string> Strings = new Dictionary<int, string>
        {
            // BufferQueue.PrivateNames._buffer
            [33603] = "_buffer",
        };

        public static string Convert(int id)
        {
            if (Strings.TryGetValue(id, out var value))
            {
                return value;
            }
            throw new KeyNotFoundException($"String {id} of the post-processor string table is lost");
        }
    }
}
