using Cyrinia.Settings.Material;
using Cyrinia.Settings.Memento;

namespace Cyrinia.Settings.Printer;

/// <summary>A plastic extruder of the session: its memento and the plastic loaded in it.</summary>
public interface IExtruderP
{
    /// <summary>The extruder's index on the printer (<see cref="IExtruderPMemento.TrueExtruderIndex"/>).</summary>
    int Id { get; }
    IMaterialP Material { get; }
    IExtruderPMemento Memento { get; }
}
