/*
 * An enumerable inclusive integer range, so IntRange(3, 5) yields 3, 4 and 5, and an End below
 * Start yields nothing. Each GetEnumerator call copies Start and End into a fresh Enumerator, so
 * changing the properties during a loop does not affect an enumeration already running.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace Cyrinia.Settings;

[ExcludeFromCodeCoverage]
public class IntRange : IEnumerable<int>
{
    public int Start { get; set; }
    public int End { get; set; }

    public IntRange(int start, int end)
    {
        Start = start;
        End = end;
    }

    public IEnumerator<int> GetEnumerator()
    {
        return new Enumerator(Start, End);
    }

    [ExcludeFromCodeCoverage]
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    private class Enumerator : IEnumerator<int>
    {
        private readonly int _start;
        private readonly int _end;
        private int _current;

        public Enumerator(int x, int y)
        {
            _start = x;
            // Starting one below Start lets the first MoveNext land exactly on Start.
            _current = _start - 1;
            _end = y;
        }

        public void Dispose() { }

        public bool MoveNext()
        {
            _current++;
            return _current <= _end;
        }

        [ExcludeFromCodeCoverage]
        public void Reset()
        {
            _current = _start - 1;
        }

        [ExcludeFromCodeCoverage]
        object? IEnumerator.Current => Current;

        public int Current => _current;
    }
}
