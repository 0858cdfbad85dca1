/*
 * True when both enum values, taken as ints, share a set bit: 5 and 4 give true.
 */
using System;

namespace Cyrinia.SettingsDB.Helpers
{
    public static class EnumExtensions
    {
        public static bool ANDFlags(this Enum edition, Enum otherEdition)
        {
            return (Convert.ToInt32(edition) & Convert.ToInt32(otherEdition)) != 0;
        }
    }
}
