/*
 * Wraps a List<T> and keeps a separate copied snapshot in Items, rebuilt after every Add, Remove
 * and Set, so a holder of Items keeps the contents as of the last change made through these
 * methods. Enumeration runs over an array copy of the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Cyrinia.Aura.Engine.Util;

public class SafeList<T> : IEnumerable<T>
{
    private List<T> list;
    private IReadOnlyCollection<T> readOnlyCollection;

    public int Count => list.Count;

    public IReadOnlyCollection<T> Items
    {
        get => readOnlyCollection;
        private set => readOnlyCollection = value;
    }

    public SafeList()
    {
        list = new List<T>();
        Items = new List<T>(list);
    }

    /// <summary>
    /// Keeps the caller's list itself, not a copy, so later direct changes to it show in Count and
    /// enumeration but not in Items until the next Add, Remove or Set.
    /// </summary>
    public SafeList(List<T> items)
    {
        list = items;
        Items = new List<T>(items);
    }

    public void Add(T item)
    {
        list.Add(item);
        Items = new List<T>(list);
    }

    public void Add(List<T> items)
    {
        list.AddRange(items);
        Items = new List<T>(list);
    }

    public void Add(SafeList<T> safeList)
    {
        list.AddRange(safeList.list);
        Items = new List<T>(list);
    }

    public bool Remove(T item)
    {
        var removed = list.Remove(item);
        Items = new List<T>(list);
        return removed;
    }

    public void Set(List<T> items)
    {
        list = items;
        Items = new List<T>(list);
    }

    public void Set(SafeList<T> items)
    {
        list = items.list;
        Items = new List<T>(list);
    }

    public bool Any()
    {
        return list.Any();
    }

    public IEnumerable<TResult> Select<TResult>(Func<T, TResult> selector)
    {
        return list.Select(selector);
    }

    public IEnumerable<TResult> Select<TResult>(Func<T, int, TResult> selector)
    {
        return list.Select(selector);
    }

    public SafeList<T> Clone()
    {
        // Copies the list so clone and original change independently; the elements themselves are
        // shared.
        return new SafeList<T>(new List<T>(list));
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public IEnumerator<T> GetEnumerator()
    {
        return new SaveListEnum<T>(list.ToArray());
    }
}
