/*
 * Steps forward through a T array. Current is readable only after a MoveNext call that returned
 * true.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cyrinia.Aura.Engine.Util;

public sealed class SaveListEnum<T> : IEnumerator<T>
{
    private T[] _items;

    /// <summary>
    /// -1 means before the first element, which Reset also restores.
    /// </summary>
    private int _position = -1;

    public SaveListEnum(T[] list)
    {
        _items = list;
    }

    object IEnumerator.Current => Current;

    public T Current
    {
        get
        {
            try
            {
                return _items[_position];
            }
            catch (IndexOutOfRangeException)
            {
                // Reading before the first MoveNext or past the end surfaces as
                // InvalidOperationException instead.
                throw new InvalidOperationException();
            }
        }
    }

    public bool MoveNext()
    {
        _position++;
        // Repeated calls past the end keep raising the position and keep returning false.
        return _position < _items.Length;
    }

    public void Reset()
    {
        _position = -1;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        _items = null;
        _position = -1;
    }
}
