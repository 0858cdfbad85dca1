using Cyrinia.Settings.Material;
using Cyrinia.Settings.Memento;

namespace Cyrinia.Settings.Printer;

/// <summary>A composite (plastic + fibre) extruder of the session: its memento and the materials loaded in it.</summary>
public interface IExtruderPF
{
    /// <summary>The extruder's index on the printer (<see cref="IExtruderPFMemento.TrueExtruderIndex"/>).</summary>
    int Id { get; }
    IMaterialP MaterialP { get; }
    IMaterialF MaterialF { get; }
    IExtruderPFMemento Memento { get; }
}
