using System.ComponentModel;

namespace Cyrinia.Settings.Memento;

public interface IInsetSettingsMemento : INotifyPropertyChanged
{
    bool TrueExpandThinWalls { get; }
    bool? ExpandThinWalls { get; set; }
    void SetDefault();
}
