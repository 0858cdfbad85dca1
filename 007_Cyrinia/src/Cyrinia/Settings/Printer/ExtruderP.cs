using Cyrinia.Settings.Material;
using Cyrinia.Settings.Memento;

namespace Cyrinia.Settings.Printer;

public sealed class ExtruderP : IExtruderP
{
    public int Id => Memento.TrueExtruderIndex;
    public IMaterialP Material { get; }
    public IExtruderPMemento Memento { get; }

    public ExtruderP(IMaterialP material, IExtruderPMemento extruder)
    {
        Material = material;
        Memento = extruder;
    }
}
