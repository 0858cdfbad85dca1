using System.Collections.Generic;
using Cyrinia.Settings.Memento;

namespace Cyrinia.Settings.Stores;

/// <summary>The stored mementos of one kind: the shipped defaults and the user's own.</summary>
public interface ISettingsStore<T> where T : ISettingsMemento
{
    IEnumerable<T> Defaults { get; }
    IEnumerable<T> Users { get; }
    void Add(T item);
    /// <summary>The stored memento with the same name and the same settings, or null.</summary>
    T GetByTemplate(T template);
    /// <summary>A stored memento with the same settings under another name, or null.</summary>
    T GetByTemplateAnotherName(T template);
}
