using System.Collections.Generic;

namespace Cyrinia.LayersStruct
{
    /// <summary>
    /// String table the obfuscator took out of the print layers, looked up by id:
    /// the G-code comments around the fibre priming line
    /// </summary>
    public static class ResourceStrings
    {
        private static readonly Dictionary<int, string> Strings = new Dictionary<int, string>
        {
            // FiberPreparation.GenerateBlocksToCollection, before the priming line
            [30661] = "Fiber preparation",
            // FiberPreparation.GenerateBlocksToCollection, after the priming line
            [30711] = "Fiber preparation end",
        };

        public static string pn(int id)
        {
            if (Strings.TryGetValue(id, out var value))
            {
                return value;
            }
            throw new KeyNotFoundException($"String {id} of the print layers string table is lost");
        }
    }
}
