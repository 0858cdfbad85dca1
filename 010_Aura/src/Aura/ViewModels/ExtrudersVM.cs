using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.StoreManager;

namespace Aura.ViewModels
{
    /// <summary>
    /// The extruders of a printer: plastic ones, then composite ones.
    /// </summary>
    public class ExtrudersVM
    {
        public ObservableCollection<INotifyPropertyChanged> ExtrudersVMs { get; } = new ObservableCollection<INotifyPropertyChanged>();

        public void Initialize(PrinterSettings printer, StoreManager storeManager)
        {
            ExtrudersVMs.Clear();
            foreach (ExtruderPSettings extruder in storeManager.GetExtrudersPByPrinter(printer))
            {
                ExtrudersVMs.Add(new ExtruderPlasticVM(extruder));
            }

            foreach (ExtruderCSettings extruder in storeManager.GetExtrudersCByPrinter(printer))
            {
                ExtrudersVMs.Add(new ExtruderCompositeVM(extruder));
            }
        }
    }

    /// <summary>
    /// A plastic extruder of the printer; tells when its settings change.
    /// </summary>
    public class ExtruderPlasticVM : INotifyPropertyChanged
    {
        public ExtruderPSettings Extruder { get; }

        public List<SettingVM> Settings => SettingVM.Of(Extruder);

        public ExtruderPlasticVM(ExtruderPSettings extruder)
        {
            Extruder = extruder;
            Extruder.PropertyChanged += (_, e) => PropertyChanged?.Invoke(this, e);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// A composite extruder of the printer; tells when its settings change.
    /// </summary>
    public class ExtruderCompositeVM : INotifyPropertyChanged
    {
        public ExtruderCSettings Extruder { get; }

        public List<SettingVM> Settings => SettingVM.Of(Extruder);

        public ExtruderCompositeVM(ExtruderCSettings extruder)
        {
            Extruder = extruder;
            Extruder.PropertyChanged += (_, e) => PropertyChanged?.Invoke(this, e);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
