/*
 * A region of a part bounded by a start and end height, carrying an ILayupRule and a priority;
 * implementations raise PropertyChanged so bound views can track edits, and Clone yields another
 * IRegionData.
 */
using System.ComponentModel;
using Cyrinia.Settings.Memento;

namespace Cyrinia.Settings.LayupData;

public interface IRegionData : INotifyPropertyChanged
{
    double StartHeightMM { get; set; }
    /// <summary>
    /// Start and end heights are set in mm; their UM forms and HeightMM/HeightUM are get-only
    /// values read alongside them.
    /// </summary>
    int StartHeightUM { get; }
    double EndHeightMM { get; set; }
    int EndHeightUM { get; }
    ILayupRule LayupRule { get; set; }
        
    int TruePriority { get; }
    /// <summary>
    /// Priority is nullable and settable, while TruePriority is a non-nullable int read next to it.
    /// </summary>
    int? Priority { get; set; }
    double HeightMM { get; }
    int HeightUM { get; }

    IRegionData Clone();
}
