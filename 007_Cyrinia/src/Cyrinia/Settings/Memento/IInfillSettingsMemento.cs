using System.ComponentModel;

namespace Cyrinia.Settings.Memento;

public interface IInfillSettingsMemento : INotifyPropertyChanged
{
    bool Generate { get; set; }
    void SetDefault();
}
