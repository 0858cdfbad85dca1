using System.Collections.Generic;
using System.Linq;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Unity.Interception.Utilities;

namespace Cyrinia.SettingsDB.StoreManager
{
    public partial class StoreManager
    {
        /// <summary>
        /// Профиль, выбранный в сессии, или null
        /// </summary>
        protected virtual ProfileSettings GetProfileBySession(SessionSettings sessionSettings)
        {
            if (sessionSettings?.ProfileGuid != null)
            {
                return _factory.GetSettingStore<ProfileSettings>().Read(sessionSettings.ProfileGuid.Value, sessionSettings.IsTemp);
            }
            return null;
        }

        /// <summary>
        /// Принтер, выбранный в сессии, иначе первый принтер хранилища
        /// </summary>
        protected virtual PrinterSettings GetPrinterBySessionOrDefault(SessionSettings sessionSettings)
        {
            var printer = sessionSettings != null ? GetPrinterBySession(sessionSettings) : null;
            return printer ?? _factory.GetSettingStore<PrinterSettings>().Settings.FirstOrDefault(x => !x.IsTemp);
        }

        /// <summary>
        /// Добавляет в хранилище SEM-ы пришедшего пакета, относящиеся к слоту
        /// </summary>
        protected virtual void CreateSemForSlot(SlotSettings slot, IList<SlotExtruderMaterialSetting> sems)
        {
            sems.Where(sem => sem.PrinterSlotGuid == slot.GUID).ForEach(AddExistItem);
        }

        /// <summary>
        /// Заводит в сессию модели SEM-ов слота (экструдер и материал), если слот принадлежит принтеру сессии
        /// </summary>
        protected virtual void CloneSlotMaterials(SlotSettings slot, IList<SlotExtruderMaterialSetting> sems)
        {
            if (!GetSlotsByPrinter(SessionModel.Printer).Contains(slot))
            {
                return;
            }
            sems.Where(sem => sem.PrinterSlotGuid == slot.GUID).ForEach(sem => CreateAndAddSEMModel(sem, slot));
        }
    }
}
