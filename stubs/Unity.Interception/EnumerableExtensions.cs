// Stand-in for Unity.Interception's Unity.Interception.Utilities.EnumerableExtensions:
// only ForEach, the one member the project calls (on sequences that are not List<T>).

namespace Unity.Interception.Utilities
{
    public static class EnumerableExtensions
    {
        /// <summary>Runs the action on each item of the sequence, in order.</summary>
        public static void ForEach<T>(this IEnumerable<T> sequence, Action<T> action)
        {
            if (sequence == null) throw new ArgumentNullException(nameof(sequence));
            if (action == null) throw new ArgumentNullException(nameof(action));
            foreach (T item in sequence)
            {
                action(item);
            }
        }
    }
}
