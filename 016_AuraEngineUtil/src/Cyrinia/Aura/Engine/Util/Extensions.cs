/*
 * Stateless extension helpers for lists, sequences, doubles and StringBuilder. They splice a list
 * in place, take a list's tail, reverse a list into a new one, scale a double by 1000, write
 * numbers as invariant-culture text, and take a set difference by key. None of the methods calls
 * another.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Cyrinia.Aura.Engine.Util;

[ExcludeFromCodeCoverage]
public static class Extensions
{
    /// <summary>
    /// Replaces the first occurrence of item with newItems' elements in their order; if item is
    /// absent, IndexOf gives -1 and RemoveAt throws. Example: [a,x,d] with x replaced by [b,c]
    /// becomes [a,d], then c is inserted at 1 giving [a,c,d], then b at 1 giving [a,b,c,d].
    /// </summary>
    public static void Replace<T>(this IList<T> source, T item, IList<T> newItems)
    {
        var num = source.IndexOf(item);
        source.RemoveAt(num);
        // Each insert goes to the same index and pushes earlier inserts right, so the items are
        // reversed first to come out in their original order; the caller's list is not reordered.
        newItems = newItems.Reverse().ToList();
        var enumerator = newItems.GetEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                var current = enumerator.Current;
                source.Insert(num, current);
            }
        }
        finally
        {
            if (enumerator != null) enumerator.Dispose();
        }
    }

    /// <summary>
    /// Same splice as above, but at a given position, which must be within 0..Count-1.
    /// </summary>
    public static void Replace<T>(this IList<T> source, int itemIndex, IList<T> newItems)
    {
        source.RemoveAt(itemIndex);
        newItems = newItems.Reverse().ToList();
        var enumerator = newItems.GetEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                var current = enumerator.Current;
                source.Insert(itemIndex, current);
            }
        }
        finally
        {
            if (enumerator != null) enumerator.Dispose();
        }
    }

    public static List<T> GetRanged<T>(this List<T> source, int startIndex)
    {
        // Returns the items from startIndex to the end, so [1,2,3,4] with startIndex 1 gives
        // [2,3,4]. Null or empty input comes back as the same object, and a startIndex past Count
        // makes GetRange throw.
        return (source == null || !source.Any()) ? source : source.GetRange(startIndex, source.Count - startIndex);
    }

    [ExcludeFromCodeCoverage]
    public static int ToUM(this double mm)
    {
        // Truncates toward zero: 1.2349 gives 1234, and -0.0019 gives -1.
        return (int)(mm * 1000.0);
    }

    public static void AddDigit(this StringBuilder builder, double value, int precision)
    {
        // Only values at or just above a whole number count as whole: 3.000001 prints "3", but
        // 2.999999 has a floor of 2 and goes through the switch.
        if (Math.Abs(Math.Floor(value) - value) < 1E-05)
            builder.Append(((int)value).ToString("D", CultureInfo.InvariantCulture));
        else
            switch (precision)
            {
                // Precision 1 to 5 picks F1 to F5, and the invariant culture always uses '.' as
                // the decimal mark.
                case 1:
                    {
                        builder.Append(
                            value.ToString("F1", CultureInfo.InvariantCulture));
                        break;
                    }

                case 2:
                    {
                        builder.Append(
                            value.ToString("F2", CultureInfo.InvariantCulture));
                        break;
                    }

                case 3:
                    {
                        builder.Append(value.ToString("F3", CultureInfo.InvariantCulture));
                        break;
                    }

                case 4:
                    {
                        builder.Append(
                            value.ToString("F4", CultureInfo.InvariantCulture));
                        break;
                    }

                case 5:
                    {
                        builder.Append(
                            value.ToString("F5", CultureInfo.InvariantCulture));
                        break;
                    }

                // Zero, negative and any precision above 5 all fall back to five decimals.
                default:
                    {
                        builder.Append(
                            value.ToString("F5", CultureInfo.InvariantCulture));
                        break;
                    }
            }
    }

    /// <summary>
    /// Null gives null and empty gives a new empty list; otherwise it returns a new list in reverse
    /// order and leaves the source untouched.
    /// </summary>
    public static List<T> GetReverse<T>(this List<T> enumerable)
    {
        if (enumerable == null)
            return null;

        if (!enumerable.Any())
            return new List<T>();

        var result = new List<T>();
        for (var i = enumerable.Count - 1; i >= 0; i--) result.Add(enumerable[i]);

        return result;
    }

    /// <summary>
    /// Keeps the source items whose selectorForSource key is not among the selectorForOther keys of
    /// other, comparing keys with object equality. Duplicate source items are kept, because the
    /// filter runs over the source list itself: sources with keys 1, 2, 2 against other key 1
    /// return both items with key 2.
    /// </summary>
    public static IEnumerable<T> Except<T>(
        this IEnumerable<T> source,
        IEnumerable<T> other,
        Func<T, object> selectorForSource,
        Func<T, object> selectorForOther)
    {
        // Materialized so the source is enumerated only once, even though it is read twice below.
        var sourceList = source.ToList();

        var otherAfterSelect = other
            .Select(selectorForOther);

        var sourceAfterSelect = sourceList
            .Select(selectorForSource);

        var items = sourceAfterSelect
            .Except(otherAfterSelect);

        return sourceList
            .Where(item => items.Contains(selectorForSource(item)))
            .ToList();
    }
}
