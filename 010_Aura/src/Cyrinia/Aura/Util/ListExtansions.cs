using System.Collections.Generic;
using System.Linq;

namespace Cyrinia.Aura.Util
{
    public static class ListExtansions
    {
        /// <summary>
        /// Get the lowest available value which is not present on the list.
        /// </summary>
        /// <param name="list">List of ints to have the value checked against.</param>
        /// <returns>An int which is not present on the given list.</returns>
        public static int GetFirstPass(this List<int> list)
        {
            for (var i = 0; i < int.MaxValue; i++)
            {
                // Contains is linear, so the scan is quadratic; {0, 1, 3} returns 2, and an empty
                // list returns 0.
                if (!list.Contains(i)) return i;
            }
            // Reached only when every value from zero below int.MaxValue is present.
            return -1;
        }
    }
}
