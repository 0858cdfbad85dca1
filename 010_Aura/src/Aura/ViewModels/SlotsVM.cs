using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.StoreManager;

namespace Aura.ViewModels
{
    /// <summary>
    /// The slots of a printer.
    /// </summary>
    public class SlotsVM
    {
        public ObservableCollection<SlotVM> SlotVMs { get; } = new ObservableCollection<SlotVM>();

        public void Initialize(PrinterSettings printer, StoreManager storeManager)
        {
            SlotVMs.Clear();
            foreach (SlotSettings slot in storeManager.GetSlotsByPrinter(printer))
            {
                SlotVMs.Add(new SlotVM(slot));
            }
        }
    }

    /// <summary>
    /// A slot of the printer; tells when its settings change.
    /// </summary>
    public class SlotVM : INotifyPropertyChanged
    {
        public SlotSettings Slot { get; }

        public List<SettingVM> Settings => SettingVM.Of(Slot);

        public SlotVM(SlotSettings slot)
        {
            Slot = slot;
            Slot.PropertyChanged += (_, e) => PropertyChanged?.Invoke(this, e);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
