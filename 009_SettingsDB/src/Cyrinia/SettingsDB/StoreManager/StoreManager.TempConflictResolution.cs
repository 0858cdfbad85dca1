using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Factory;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Cyrinia.SettingsDB.Stores;
using Cyrinia.Aura.Util.Extensions;
using Unity.Interception.Utilities;
namespace Cyrinia.SettingsDB.StoreManager
{
    public partial class StoreManager
    {
        /// <summary>
        /// Применить пришедший пакет конфликтов и удалений на исходную БД
        /// </summary>
        /// <param name="conflicts">Конфликты</param>
        /// <param name="clears">Удаляемые настройки</param>
        /// <param name="tempSlots">Слоты пришедшего пакета</param>
        /// <param name="tempExtrudersC">Картриджные экструдеры пришедшего пакета</param>
        /// <param name="tempExtrudersP">Проволочные экструдеры пришедшего пакета</param>
        protected virtual void ProcessConflictsAndClearsForTemp
        (
            Dictionary<PrinterSettings, ConflictMode> conflicts,
            IReadOnlyCollection<PrinterSettings> clears,
            List<ExtruderCSettings> tempExtrudersC,
            List<ExtruderPSettings> tempExtrudersP,
            List<SlotSettings> tempSlots
        )
        {
            var itemsStore = _factory.GetSettingStore<PrinterSettings>();
            var slotsStore = _factory.GetSettingStore<SlotSettings>();
            var extSlotMatStore = _factory.GetSettingStore<SlotExtruderMaterialSetting>();


            //Обработка конфликтов
            foreach (var conflict in conflicts)
            {
                var pair = conflict;
                var key = pair.Key!;
                
                //Читаем исходный принтер из храналища
                var itemFromStart = itemsStore.Read(key.GUID, false);               
                
                //Получаем массив слотов, относящихся к новому принтеру из пришедшего пакета
                var newSlots = tempSlots.Where(n => n.ParentGUID == key.GUID);
                
                //Получаем материалы слотов-экструдеров принтера из пришедшего пакета
                var newExtSlotMats = newSlots
                    .Join(extSlotMatStore.ReadAll().Where(s => s is not null), n => n.GUID, s => s!.GUID, (a, b) => b)
                    .ToList();

                //Получаем массив слотов, принадлежащих принтеру из исходного хранилища
                var slotsFromStart = slotsStore.ReadByParent(key.GUID, false).ToList();

                //Получаем материалы слотов-экструдеров исходного принтера
                var extSlotMatsFromStart = extSlotMatStore.ReadAll()
                    .Where(s => s is not null)
                    .Join(slotsFromStart, s => s!.GUID, n => n.GUID, (a, b) => a)
                    .ToList();

                var action = pair.Value;

                //Если выполняем автомердж
                if (action == ConflictMode.FILL_OLD_FROM_NEW)
                {
                    //Заполняем пустые поля принтера из исходного пакета значениями
                    //из пришедшего пакета
                    ApplySettingsUpdate(itemFromStart, key);

                    //Если принтер не одобрен Belmeto, т.е. слоты
                    // зависят от прошивки
                    if(!itemFromStart.IsBelmetoApproved.Total)
                    {
                        //Одобряем слоты для принтеров из исходного пакета которые не одобрены Belmeto
                        UpdateChildren(newExtSlotMats, extSlotMatsFromStart);
                    }


                    //Удаляем все проволочные экструдеры исходного принтера
                    UpdateChildren(tempExtrudersP, itemFromStart);
                    //Удаляем все картриджные инструдеры исходного принтера
                    UpdateChildren(tempExtrudersC, itemFromStart);
                    UpdateChildren(tempSlots, itemFromStart);
                }

                //Если выполняем перезапись (overwrite)
                else if (action == ConflictMode.WRITE)
                {
                    CloneItemSettings(key, true, true);
                }
            }


            


            //Обработка удалений
            //если нет чего удалять, выходим из метода обработки
            if (clears.TrueAny())
            {
                //Читаем из слотов-экструдеров
                var extSlotMats = tempSlots
                    .Join(extSlotMatStore.ReadAll().Where(s => s is not null), n => n.GUID, s => s!.GUID, (a, b) => b)
                    .ToList();

                foreach (var item in clears)
                {
                    LowAP(item);
                    itemsStore.WriteToDB(item);
                }

                //Обновлем слоты из клиентского пакета в sqlite
                tempSlots.ForEach(slotsStore.WriteToDB);

                //Обновлем картриджные экструдеры из клиентского пакета в sqlite
                tempExtrudersC.ForEach(_factory.GetSettingStore<ExtruderCSettings>().WriteToDB);

                //Обновлем проволочные экструдеры из клиентского пакета в sqlite
                tempExtrudersP.ForEach(_factory.GetSettingStore<ExtruderPSettings>().WriteToDB);

                extSlotMats.ForEach(extSlotMatStore.WriteToDB);
            }
           
        }




        /// <summary>
        /// Применить пришедший пакет конфликтов и удалений на исходную БД
        /// </summary>
        /// <param name="conflicts">Конфликты</param>
        /// <param name="clears">Удаляемые настройки</param>
        /// <param name="tempPMSettings">Настройки PM пришедшего пакета</param>
        [ExcludeFromCodeCoverage]
        protected virtual void ProcessConflictsAndClearsForTemp
        (
            Dictionary<Settings.Profile.ProfileSettings, ConflictMode> conflicts,
            List<Settings.Profile.ProfileSettings> clears,
            IList<PMSettings> tempPMSettings
        )
        {
            var itemsStore = _factory.GetSettingStore<Settings.Profile.ProfileSettings>();
            var pmsStore = _factory.GetSettingStore<PMSettings>();

            //Обработка конфликтов
            foreach(var pair in conflicts)
            {
                var key = pair.Key;
                var startItem = itemsStore.Read(key.GUID, false);
                var newPMs = pmsStore.ReadAll().Where(n => n.ProfileGuid == startItem!.GUID).ToList();
                var action = pair.Value;

                switch(action)
                {
                    case ConflictMode.FILL_OLD_FROM_NEW:
                        ApplySettingsUpdate(startItem!, key);
                        ResolveConflictPmSettings(startItem, key, newPMs!, tempPMSettings);
                        break;
                    case ConflictMode.WRITE:
                        
                        //Это длолно быть перезапись всего профиля, даже данных его PM
                        var newBDItem = itemsStore.Clone(key, true);

                        ///Отменяем ОдобреноBelmeto для профилей и PM
                        LowAP(newBDItem!);
                        ResolveConflictPmSettings(null, newBDItem!, null, tempPMSettings);
                        break;
                }
            }

            //Обработка Удалений
            if(clears.TrueAny())
            {
                foreach (var item in clears)
                {
                    LowAP(item);
                    itemsStore.WriteToDB(item);
                }

                if (tempPMSettings is not null)
                {
                    tempPMSettings.ForEach(pmsStore.WriteToDB);
                }
            }
        }


        /// <summary>
        /// Разрешить конфликт настроек PM профиля
        /// </summary>
        /// <param name="theirs">Заемная база</param>
        /// <param name="start">Наследуемая база</param>
        /// <param name="startItems">Наследуемый лист PM</param>
        /// <param name="theirsItems">Заемный лист PM</param>
        private void ResolveConflictPmSettings(ProfileSettings? theirs, ProfileSettings? start,
            IList<PMSettings>? startItems, IList<PMSettings>? theirsItems)
        {
            //Если обе базы заданы, а заемная уже одобрена, делать нечего
            if(theirs is not null && start is not null && ((IBelmetoApproved)theirs).IsBelmetoApproved.Total) { return; }

            if(theirs is not null && start is not null && !((IBelmetoApproved)theirs).IsBelmetoApproved.Total)
            {
                //Чистим листы PM, от которых нет толку
                RemoveMissingPmSettings(theirsItems!);

                //Удаляем информацию из пустых полей из наследуемого списка PM 
                startItems!.ForEach(RemoveItemSettings);

                theirsItems!.ForEach(ClonePmSettings);
            }

            if(theirs is null && start is not null && theirsItems is not null)
            {
                //Чистим листы PM, в которых нет толку
                RemoveMissingPmSettings(theirsItems);

                //Если пустым был исходный профиль, данные всех PM из заемного листа
                //становятся данными в исходном профиле
                foreach (var item in theirsItems)
                {
                    IMaterial? material;
                    if (item.PlasticGuid.HasValue)
                    {
                        material = _factory.GetSettingStore<PlasticSettings>().Read(item.PlasticGuid.Value, false);
                    }
                    else
                    {
                        material = _factory.GetSettingStore<CompositeSettings>().Read(item.CompositeGuid!.Value, false);
                    }

                    CreateAndAddNewPM(start, material!);
                }
            }
        }


        /// <summary>
        /// Удаление PM, у которых не существует материал или композит в базе
        /// </summary>
        /// <param name="allItems">Лист PM</param>
        private void RemoveMissingPmSettings(IList<PMSettings> allItems)
        {
            for(int num = allItems.Count - 1; num >= 0; num--)
            {
                if (allItems[num].PlasticGuid.HasValue)
                {
                    if
                    (
                        _factory.GetSettingStore<PlasticSettings>()
                            .Read(allItems[num].PlasticGuid!.Value, false) is null
                    )
                    {
                        allItems.RemoveAt(num);
                        continue;
                    }
                }

                if (allItems[num].CompositeGuid.HasValue)
                {
                    if
                    (
                        _factory.GetSettingStore<CompositeSettings>()
                            .Read(allItems[num].CompositeGuid!.Value, false) is null
                    )
                    {
                        allItems.RemoveAt(num);
                        continue;
                    }
                }
            }
        }
    }
}
