/*
 * Contract for a model that holds a slot, an assignable extruder and material, and their combined
 * settings, with change events raised before and after edits and disposal.
 */
using System.ComponentModel;
using Cyrinia.SettingsDB.Settings;

namespace Cyrinia.SettingsDB.Models;

public interface ISEMModel : INotifyPropertyChanged, IDisposable
{
    SlotExtruderMaterialSetting SemSettings { get; }
    bool IsTempSemSettings { get; }
    
    Guid GUID { get; }
    SlotSettings Slot { get; }
    int SlotNumber { get; }
    IExtruder Extruder { get; set; }
    IMaterial Material { get; set; }
    
    bool IsGood();
    bool IsTempModel();
    
    event PropertyChangingEventHandler PropertyChanging;
}
