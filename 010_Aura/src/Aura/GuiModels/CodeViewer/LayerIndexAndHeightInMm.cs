/*
 * Tracks a selected layer index and a height in millimetres, and notifies listeners when either
 * changes. Setting LayerIndex to a new value first saves the old one in PreviousLayerIndex, so a
 * PropertyChanged handler can tell which layer was left. Assigning the same value does nothing,
 * and PreviousLayerIndex itself raises no event.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace Aura.GuiModels.CodeViewer;

public class LayerIndexAndHeightInMm : INotifyPropertyChanged
{
    private int _layerIndex;
    private double _heightInMm;

    public int PreviousLayerIndex { get; set; }

    public int LayerIndex
    {
        get => _layerIndex;
        set
        {
            if (value == _layerIndex)
            {
                return;
            }

            PreviousLayerIndex = _layerIndex;
            _layerIndex = value;
            OnPropertyChanged();
        }
    }

    public double HeightInMm
    {
        get => _heightInMm;
        set
        {
            if (value == _heightInMm)
            {
                return;
            }

            _heightInMm = value;
            OnPropertyChanged();
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string caller = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(caller));
    }
}
