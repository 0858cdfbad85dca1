/*
 * Holds a list of integers whose equality and hashing ignore element order, so the same values in
 * any order compare equal and hash alike. Equals, the == and != operators and both comparers use
 * this sorted comparison, and the list comparer extends it to lists of combinations in any order.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;
public class Combination:List<int>
{
    public Combination()
    {
    }

    public Combination(IEnumerable<int> collection) : base(collection)
    {
    }


    #region [Equalityity Test]

    /// <summary>
    /// Sorts copies of both lists and compares them, so {3,1,2} equals {1,2,3} but {1,1,2} does not
    /// equal {1,2,2}; the count check returns early when sizes differ.
    /// </summary>
    protected bool Equals(Combination other)
    {
        if (other.Count != Count)
        {
            return false;
        }
        var t1 = this.OrderBy(r => r).ToList();
        var t2 = other.OrderBy(r => r).ToList();
        return t1.SequenceEqual(t2);
    }
    public override bool Equals(object? obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        // Requires an exact type match, so an instance of a derived type never equals a
        // Combination.
        if (obj.GetType() != this.GetType())
        {
            return false;
        }

        return Equals((Combination)obj);
    }

    /// <summary>
    /// True as soon as any value of other occurs here; an empty other gives false.
    /// </summary>
    public bool HasIntersect(Combination other)
    {
        foreach (var r in other)
        {
            if (this.Contains(r))
            {
                return true;
            }
        }

        return false;

    }

    /// <summary>
    /// Hashes the sorted values so equal combinations get the same hash; each step multiplies by
    /// 397, then XORs the value, e.g. {1} gives 397 ^ 1 = 396.
    /// </summary>
    public override int GetHashCode()
    {
        var g = this.OrderBy(r => r);
        var r = 1;
        foreach (var t in g)
        {
            r = (r) * 397 ^ t;
        }

        return r;
    }

    [ExcludeFromCodeCoverage]
    public override string ToString()
    {
        var s = "";
        foreach (var r in this)
        {
            s += r + ", ";
        }

        return s.Substring(0, s.Length - 4);


    }
    #endregion
    public static bool operator ==(Combination? left, Combination? right)
    {
        return Equals(left, right);
    }
    public static bool operator !=(Combination? left, Combination? right)
    {
        return !Equals(left, right);
    }

    /// <summary>
    /// Compare the equality of two Combinations, ignoring the order
    /// </summary>
    public static IEqualityComparer<Combination> CombinationComparer { get; } = new CombinationEqualityComparer();
    [ExcludeFromCodeCoverage]
    private sealed class CombinationEqualityComparer : IEqualityComparer<Combination>
    {
        public bool Equals(Combination? a, Combination? b)
        {
            return a != null && a.Equals(b);
        }

        public int GetHashCode(Combination a)
        {
            var n = a.OrderBy(r => r);
            var result = 1;
            foreach (var r in n)
            {
                result = (result) * 397 ^ (r);
            }

            return result;
        }
    }

    /// <summary>
    /// Compare the equality between two lists of Combination, order is not considered
    /// </summary>
    public static IEqualityComparer<List<Combination>> ListCombinationComparer { get; } = new ListCombinationEqualityComparer();
    private sealed class ListCombinationEqualityComparer : IEqualityComparer<List<Combination>>
    {
        /// <summary>
        /// Counts the elements of a that have an order-insensitive match somewhere in b; the lists
        /// are equal when every element of a matched.
        /// </summary>
        public bool Equals(List<Combination>? a, List<Combination>? b)
        {

            if (a.Count != b.Count)
            {
                return false;
            }

            var sameCount = 0;
            foreach (var t in a)
            {
                foreach (var c in b)
                {
                    if (t.Equals(c))
                    {
                        sameCount++;
                        break;
                    }
                }
            }

            return sameCount == a.Count;
        }

        public int GetHashCode(List<Combination> a)
        {
            var result = 1;
            foreach (var t in a)
            {
                // Multiplying the element hashes makes the result independent of list order.
                result *= t.GetHashCode();
            }

            return result;
        }
    }




    /// <summary>
    /// Obtain all contiguous parts of this combination with a length from Count - 1 down to 2
    /// </summary>
    public List<Combination> GetParts()
    {
        var ans = new List<Combination>();
        var all = Count;
        // i is the part length and j each start position; Count 4 gives two parts of length 3 and
        // three of length 2, and Count 2 or less gives an empty list.
        for (var i = all - 1; i >= 2; i--)
        {
            for (var j = 0; j <= all - i; j++)
            {
                var r = new Combination();
                foreach (var t in this.Skip(j).Take(i).ToList())
                {
                    r.Add(t);
                }
                ans.Add(r);

            }
        }

        return ans;
    }


}
