/*
 * Observable session state: the printer, the profile, every SEM model in the session, the lists
 * usable for plastic and for composite, and the SEM model assigned to each of ten named slots. It
 * raises both the property changing and property changed events, so bindings can react before and
 * after an update.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;

namespace Cyrinia.SettingsDB.Models;

public interface ISessionModel : INotifyPropertyChanged, INotifyPropertyChanging
{
    ObservableCollection<ISEMModel> CurrentSessionSEMs { get; }
    
    ObservableCollection<ISEMModel> GoodPlasticSEMs { get; }
    
    ObservableCollection<ISEMModel> GoodCompositeSEMs { get; }

    PrinterSettings Printer { get; set; }
    ProfileSettings Profile { get; set; }
    
    bool HasEmptyPlasticSlot();
    
    /// <summary>
    /// The parameters follow the same order as the ten slot properties below, one nullable GUID for
    /// each slot.
    /// </summary>
    void SetSEMs(Guid? inset0Slot, Guid? insetPlasticSlot, Guid? infillSolidSlot, Guid? infillPlasticCellularSlot,
        Guid? supportSlot, Guid? interfaceSupportSlot, Guid? brimSlot, Guid? skirtSlot, Guid? insetFiberSlot, Guid? infillFiberSlot);

    ISEMModel Inset0Slot { get; set; }
    ISEMModel InsetPlasticSlot { get; set; }
    ISEMModel InfillSolidSlot { get; set; }
    ISEMModel InfillPlasticCellularSlot { get; set; }
    ISEMModel SupportSlot { get; set; }
    ISEMModel InterfaceSupportSlot { get; set; }
    ISEMModel BrimSlot { get; set; }
    ISEMModel SkirtSlot { get; set; }
    ISEMModel InsetFiberSlot { get; set; }
    ISEMModel InfillFiberSlot { get; set; }
    
    void AddNewSEMModel(ISEMModel semModel);
    
    void RemoveSEMModel(ISEMModel semModel);
}
