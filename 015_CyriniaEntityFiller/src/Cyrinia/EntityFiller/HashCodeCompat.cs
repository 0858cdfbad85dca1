/*
 * Mixes the hash codes of two or five values into one int, with null values counted as zero.
 */
using System.Runtime.CompilerServices;

namespace Cyrinia.EntityFiller;

public static class HashCodeCompat
{
  public static int Combine<T1, T2>(T1 value1, T2 value2)
  {
    int num = value1?.GetHashCode() ?? 0;
    int num2 = value2?.GetHashCode() ?? 0;
    // Shift and add bind tighter than XOR, so this is num times 33, then XORed with num2.
    return (num << 5) + num ^ num2;
  }

  public static int Combine<T1, T2, T3, T4, T5>(T1 value1, T2 value2, T3 value3, T4 value4, T5 value5)
  {
    int num = unchecked(17 * 23);
    int num2 = (num + (value1?.GetHashCode() ?? 0)) * 23;
    int num3 = (num2 + (value2?.GetHashCode() ?? 0)) * 23;
    int num4 = (num3 + (value3?.GetHashCode() ?? 0)) * 23;
    int num5 = (num4 + (value4?.GetHashCode() ?? 0)) * 23;
    return num5 + (value5?.GetHashCode() ?? 0);
  }
}
