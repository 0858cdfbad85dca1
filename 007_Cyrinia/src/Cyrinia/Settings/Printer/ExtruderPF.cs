using Cyrinia.Settings.Material;
using Cyrinia.Settings.Memento;

namespace Cyrinia.Settings.Printer;

public sealed class ExtruderPF : IExtruderPF
{
    public int Id => Memento.TrueExtruderIndex;
    public IMaterialP MaterialP { get; }
    public IMaterialF MaterialF { get; }
    public IExtruderPFMemento Memento { get; }

    public ExtruderPF(IMaterialP materialP, IMaterialF materialF, IExtruderPFMemento extruder)
    {
        MaterialP = materialP;
        MaterialF = materialF;
        Memento = extruder;
    }
}
