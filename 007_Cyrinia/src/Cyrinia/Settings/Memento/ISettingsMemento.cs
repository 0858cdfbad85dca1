namespace Cyrinia.Settings.Memento;

/// <summary>A settings memento that is stored as a file of its own: it has a name and defaults.</summary>
public interface ISettingsMemento
{
    string Name { get; set; }
    void SetDefault();
}
