/*
 * TrueAny returns false for a null or empty sequence and true otherwise, with one overload typed
 * for SafeList and one for any sequence.
 */
using System.Collections.Generic;
using System.Linq;

namespace Cyrinia.Aura.Engine.Util;

public static class SafeListExtension
{
    public static bool TrueAny<T>(this SafeList<T> lst)
    {
        return lst != null && lst.Any();
    }

    public static bool TrueAny<T>(this IEnumerable<T> lst)
    {
        return lst != null && lst.Any();
    }
}
