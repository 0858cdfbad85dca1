/*
 * General-purpose extension helpers: in-place list splicing that swaps one element for a sequence,
 * sublists and reversed copies, millimetre-to-micrometre conversion, invariant-culture number
 * formatting into a StringBuilder, key-based difference of sequences, and flattening of nested
 * sequences. The methods share no state and act only on their arguments.
 */
namespace Cyrinia.Aura.Util.Extensions;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;

[ExcludeFromCodeCoverage]
public static class Extensions
{
    /// <summary>
    /// Removes the first occurrence of item and inserts newItems at that index. With A,B,C,
    /// replacing B with X,Y gives A,X,Y,C. If item is absent, IndexOf yields -1, which a
    /// List&lt;T&gt; rejects in RemoveAt.
    /// </summary>
    public static void Replace<T>(this IList<T> source, T item, IList<T> newItems)
    {
        var itemIndex = source.IndexOf(item);
        source.RemoveAt(itemIndex);

        // Inserting each element at the same index pushes earlier ones right, so the items are
        // inserted back to front to keep their order.
        newItems = newItems.Reverse().ToList();

        foreach (var newItem in newItems)
        {
            source.Insert(itemIndex, newItem);
        }
    }

    /// <summary>
    /// itemIndex must lie from 0 to Count-1.
    /// </summary>
    public static void Replace<T>(this IList<T> source, int itemIndex, IList<T> newItems)
    {
        source.RemoveAt(itemIndex);

        newItems = newItems.Reverse().ToList();

        foreach (var newItem in newItems)
        {
            source.Insert(itemIndex, newItem);
        }
    }

    /// <summary>
    /// Null or empty input returns the same reference. Otherwise GetRange copies from startIndex to
    /// the end, so a,b,c with 1 gives b,c. startIndex must be from 0 to Count.
    /// </summary>
    public static List<T> GetRanged<T>(this List<T> source, int startIndex)
    {
        if (source == null || !source.Any())
        {
            return source;
        }

        return source.GetRange(startIndex, source.Count - startIndex);
    }

    /// <summary>
    /// The cast truncates toward zero, so 1.2345 mm becomes 1234.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static int ToUM(this double mm)
    {
        return (int)(mm * 1000);
    }

    public static void AddDigit(this StringBuilder builder, double value, int precision)
    {
        // Values within 0.00001 above their floor print with no decimals: 3.000001 gives "3". But
        // 2.999999 has floor 2, so with precision 2 it prints "3.00".
        if (Math.Abs(Math.Floor(value) - value) < 0.00001)
        {
            builder.Append(((int)value).ToString("D", System.Globalization.CultureInfo.InvariantCulture));
            return;
        }

        // Precision 1 to 5 sets that many decimals, and any other value uses 5. Invariant culture
        // keeps '.' as the separator.
        switch (precision)
        {
            case 1:
                builder.Append(value.ToString("F1", System.Globalization.CultureInfo.InvariantCulture));
                break;
            case 2:
                builder.Append(value.ToString("F2", System.Globalization.CultureInfo.InvariantCulture));
                break;
            case 3:
                builder.Append(value.ToString("F3", System.Globalization.CultureInfo.InvariantCulture));
                break;
            case 4:
                builder.Append(value.ToString("F4", System.Globalization.CultureInfo.InvariantCulture));
                break;
            case 5:
                builder.Append(value.ToString("F5", System.Globalization.CultureInfo.InvariantCulture));
                break;
            default:
                builder.Append(value.ToString("F5", System.Globalization.CultureInfo.InvariantCulture));
                break;
        }
    }

    /// <summary>
    /// Null gives null and empty gives a new empty list. The source list is never changed.
    /// </summary>
    public static List<T>? GetReverse<T>(this List<T>? enumerable)
    {
        if (enumerable == null)
        {
            return null;
        }

        if (!enumerable.Any())
        {
            return [];
        }

        var reversed = new List<T>();

        for (var i = enumerable.Count - 1; i >= 0; i--)
        {
            reversed.Add(enumerable[i]);
        }

        return reversed;
    }

    /// <summary>
    /// Keeps source elements whose key is not among other's keys, in source order and with repeats.
    /// Source keys 1,2,2,3 against 2 keep keys 1 and 3.
    /// </summary>
    public static IEnumerable<T> Except<T>(this IEnumerable<T> source, IEnumerable<T> other, Func<T, object> selectorForSource, Func<T, object> selectorForOther)
    {
        var enumeratedSource = source.ToList();
        var selectedSource = enumeratedSource.Select(selectorForSource);

        var selectedOthers = other.Select(selectorForOther);

        var except = selectedSource.Except(selectedOthers);

        return enumeratedSource.Where(a => except.Contains(selectorForSource(a))).ToList();
    }
}

public static class ListExtension
{
    /// <summary>
    /// Flattens firstPortion, then secondPortion, into one list.
    /// </summary>
    public static List<T> MakeAHugeMess<T>(IEnumerable<IEnumerable<T>> firstPortion, IEnumerable<IEnumerable<T>> secondPortion)
    {
        var returnValue = new List<T>();

        returnValue.AddRange(MakeAHugeMess(firstPortion));
        returnValue.AddRange(MakeAHugeMess(secondPortion));

        return returnValue;
    }

    public static List<T> MakeAHugeMess<T>(this IEnumerable<IEnumerable<T>> firstPortion)
    {
        var returnValue = new List<T>();

        foreach (var portion in firstPortion)
        {
            returnValue.AddRange(portion);
        }

        return returnValue;
    }

    public static bool TrueAny<T>(this IEnumerable<T>? source)
    {
        // False for null or empty, true otherwise.
        return source?.Any() == true;
    }
}
