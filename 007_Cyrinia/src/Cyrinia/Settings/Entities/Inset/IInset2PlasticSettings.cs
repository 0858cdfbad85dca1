/*
 * Inset2 exposes only a percent and a speed, both ints.
 */
using Cyrinia.Settings.Memento;
using Cyrinia.Settings.Printer;

namespace Cyrinia.Settings.Entities.Inset;

public interface IInset2PlasticSettings
{
    int Percent { get; }
    int Speed { get; }
}
