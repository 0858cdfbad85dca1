namespace Cyrinia.Settings.Memento;

/// <summary>An extruder of a printer memento (plastic or composite).</summary>
public interface IExtruderMemento : ISettingsMemento
{
}
