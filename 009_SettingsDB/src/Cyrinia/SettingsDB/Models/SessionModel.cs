using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Cyrinia.SettingsDB.Helpers;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Cyrinia.SettingsDB.Models
{
    public class SessionModel : ISessionModel, INotifyPropertyChanged, INotifyPropertyChanging
    {
        private PrinterSettings printer;
        private ProfileSettings profile;
        private ISEMModel inset0Slot;
        private ISEMModel insetPlasticSlot;
        private ISEMModel infillSolidSlot;
        private ISEMModel infillPlasticCellularSlot;
        private ISEMModel supportSlot;
        private ISEMModel interfaceSupportSlot;
        private ISEMModel brimSlot;
        private ISEMModel skirtSlot;
        private ISEMModel insetFiberSlot;
        private ISEMModel infillFiberSlot;

        /// <summary>
        /// Модель настроек сессии
        /// </summary>
        protected virtual SessionSettings SessionSettings { get; set; }
        
        /// <summary>
        /// Признак того, что сессия временная. Скрыт от сериализатора.
        /// </summary>
        [JsonIgnore]
        private bool IsTemp { get; set; }

        /// <summary>
        /// Список моделей фиксаторов, с которыми в данный момент работает список
        /// </summary>
        [JsonIgnore]
        public virtual ObservableCollection<ISEMModel> CurrentSessionSEMs { get; protected set; }
        
        /// <summary>
        /// Коллекция хороших пластиковых моделей, лежащих в <see cref="CurrentSessionSEMs"/>.
        /// Она нужна для оптимизации поиска при установке моделей в слоты.
        /// </summary>
        [JsonIgnore]
        public virtual ObservableCollection<ISEMModel> GoodPlasticSEMs { get; } = new ObservableCollection<ISEMModel>();
        
        /// <summary>
        /// Коллекция хороших композитных моделей, лежащих в <see cref="CurrentSessionSEMs"/>.
        /// Она нужна для оптимизации поиска при установке моделей в слоты.
        /// </summary>
        [JsonIgnore]
        public virtual ObservableCollection<ISEMModel> GoodCompositeSEMs { get; } = new ObservableCollection<ISEMModel>();

        /// <summary>
        /// Модель принтера в данной сессии
        /// </summary>
        public virtual PrinterSettings Printer
        {
            get => printer;
            set
            {
                if (printer == value) return;

                OnPropertyChanging();
                printer = value;
                DeleteAllSEMModels();
                if (!GetIsTempAndRefresh())
                    SessionSettings.PrinterGuid = printer?.GUID;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Модель профиля печати в данной сессии
        /// </summary>
        public virtual ProfileSettings Profile
        {
            get => profile;
            set
            {
                if (profile == value) return;

                OnPropertyChanging();
                profile = value;
                if (!GetIsTempAndRefresh())
                    SessionSettings.ProfileGuid = profile?.GUID;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Проверить наличие пустых слотов для пластика
        /// </summary>
        /// <returns>true если есть хотя бы один пустой слот</returns>
        public virtual bool HasEmptyPlasticSlot()
        {
            if (Inset0Slot == null ||
                InsetPlasticSlot == null ||
                InfillSolidSlot == null ||
                InfillPlasticCellularSlot == null ||
                SupportSlot == null ||
                InterfaceSupportSlot == null ||
                BrimSlot == null ||
                SkirtSlot == null ||
                Inset0Slot.Material == null ||
                Inset0Slot.Extruder == null ||
                InsetPlasticSlot.Material == null ||
                InsetPlasticSlot.Extruder == null ||
                InfillSolidSlot.Material == null ||
                InfillSolidSlot.Extruder == null ||
                InfillPlasticCellularSlot.Material == null ||
                InfillPlasticCellularSlot.Extruder == null ||
                SupportSlot.Material == null ||
                SupportSlot.Extruder == null ||
                InterfaceSupportSlot.Material == null ||
                InterfaceSupportSlot.Extruder == null ||
                BrimSlot.Material == null ||
                BrimSlot.Extruder == null ||
                SkirtSlot.Material == null ||
                SkirtSlot.Extruder == null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Проверить модель на временность и инициализировать GUID'ы
        /// </summary>
        /// <returns>истину, если модель или её связанные модели временные</returns>
        [ExcludeFromCodeCoverage]
        protected virtual bool GetIsTempAndRefresh()
        {
            var prevIsTempValue = IsTemp;
            IsTemp = false;
            var fields = GetType().GetProperties()
                .Where(e => e.PropertyType == typeof(ISEMModel))
                .ToList();
            foreach (var field in fields)
            {
                if (field.GetValue(this) is not ISEMModel comp) continue;
                IsTemp |= comp.IsTempModel();
                if (IsTemp) return true;
            }

            if ((Printer != null && Printer.IsTemp) ||
                (Profile != null && Profile.IsTemp)) 
                IsTemp = true;

            if (prevIsTempValue && !IsTemp)
                SetNotIsTempValues();
            
            return IsTemp;
        }

        [ExcludeFromCodeCoverage]
        protected virtual bool CheckAllForNull() =>
            printer == null && profile == null && 
            inset0Slot == null && insetPlasticSlot == null && 
            infillSolidSlot == null && infillPlasticCellularSlot == null &&
            supportSlot == null && interfaceSupportSlot == null &&
            brimSlot == null && skirtSlot == null &&
            insetFiberSlot == null && infillFiberSlot == null;

        /// <summary>
        /// Вызывается при снятия режима временного сессии
        /// Устанавливает реальные GUID-ы сэмов в сессию
        /// </summary>
        protected virtual void SetNotIsTempValues()
        {
            if (CheckAllForNull()) return;
            SessionSettings.PrinterGuid = Printer?.GUID;
            SessionSettings.ProfileGuid = Profile?.GUID;
            SessionSettings.Inset0SlotGuid = Inset0Slot?.GUID;
            SessionSettings.InsetPlasticSlotGuid = InsetPlasticSlot?.GUID;
            SessionSettings.InfillSolidSlotGuid = InfillSolidSlot?.GUID;
            SessionSettings.InfillPlasticCellularSlotGuid = InfillPlasticCellularSlot?.GUID;
            SessionSettings.SupportSlotGuid = SupportSlot?.GUID;
            SessionSettings.InterfaceSupportSlotGuid = InterfaceSupportSlot?.GUID;
            SessionSettings.BrimSlotGuid = BrimSlot?.GUID;
            SessionSettings.SkirtSlotGuid = SkirtSlot?.GUID;
            SessionSettings.InsetFiberSlotGuid = InsetFiberSlot?.GUID;
            SessionSettings.InfillFiberSlotGuid = InfillFiberSlot?.GUID;
        }

        /// <summary>
        /// Задать модели фиксаторов в сессию
        /// </summary>
        /// <param name="inset0Slot">модель фиксатора для внешнего контура</param>
        /// <param name="insetPlasticSlot">модель фиксатора для внутреннего контура</param>
        /// <param name="infillSolidSlot">модель фиксатора для монолитного заполнения</param>
        /// <param name="infillPlasticCellularSlot">модель фиксатора для ячеистого заполнения</param>
        /// <param name="supportSlot">модель фиксатора для обычной поддержки</param>
        /// <param name="interfaceSupportSlot">модель фиксатора для интерфейсной поддержки</param>
        /// <param name="brimSlot">модель фиксатора для каемки</param>
        /// <param name="skirtSlot">модель фиксатора для юбки</param>
        /// <param name="insetFiberSlot">модель фиксатора для волоконного внешнего контура</param>
        /// <param name="infillFiberSlot">модель фиксатора для волоконного заполнения</param>
        public virtual void SetSEMs(Guid? inset0Slot,
            Guid? insetPlasticSlot,
            Guid? infillSolidSlot,
            Guid? infillPlasticCellularSlot,
            Guid? supportSlot,
            Guid? interfaceSupportSlot,
            Guid? brimSlot,
            Guid? skirtSlot,
            Guid? insetFiberSlot,
            Guid? infillFiberSlot)
        {
            Inset0Slot = CurrentSessionSEMs.FirstOrDefault(e => e.GUID == inset0Slot)
                      ?? GoodPlasticSEMs.FirstOrDefault();
            InsetPlasticSlot = CurrentSessionSEMs.FirstOrDefault(e => e.GUID == insetPlasticSlot)
                            ?? GoodPlasticSEMs.FirstOrDefault();
            InfillSolidSlot = CurrentSessionSEMs.FirstOrDefault(e => e.GUID == infillSolidSlot)
                           ?? GoodPlasticSEMs.FirstOrDefault();
            InfillPlasticCellularSlot = CurrentSessionSEMs.FirstOrDefault(e => e.GUID == infillPlasticCellularSlot)
                                     ?? GoodPlasticSEMs.FirstOrDefault();
            SupportSlot = CurrentSessionSEMs.FirstOrDefault(e => e.GUID == supportSlot)
                       ?? GoodPlasticSEMs.FirstOrDefault();
            InterfaceSupportSlot = CurrentSessionSEMs.FirstOrDefault(e => e.GUID == interfaceSupportSlot)
                                ?? GoodPlasticSEMs.FirstOrDefault();
            BrimSlot = CurrentSessionSEMs.FirstOrDefault(e => e.GUID == brimSlot)
                    ?? GoodPlasticSEMs.FirstOrDefault();
            SkirtSlot = CurrentSessionSEMs.FirstOrDefault(e => e.GUID == skirtSlot)
                     ?? GoodPlasticSEMs.FirstOrDefault();
            InsetFiberSlot = CurrentSessionSEMs.FirstOrDefault(e => e.GUID == insetFiberSlot)
                          ?? GoodCompositeSEMs.FirstOrDefault();
            InfillFiberSlot = CurrentSessionSEMs.FirstOrDefault(e => e.GUID == infillFiberSlot)
                           ?? GoodCompositeSEMs.FirstOrDefault();
        }
        
        /// <summary>
        /// Модель фиксатора для внешнего контура
        /// </summary>
        [JsonConverter(typeof(SEMModelJsonConverter))]
        public virtual ISEMModel Inset0Slot
        {
            get => inset0Slot;
            set
            {
                if (inset0Slot == value) return;
                inset0Slot = value;
                if (!GetIsTempAndRefresh())
                    SessionSettings.Inset0SlotGuid = inset0Slot?.GUID;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Модель фиксатора для внутреннего контура
        /// </summary>
        [JsonConverter(typeof(SEMModelJsonConverter))]
        public virtual ISEMModel InsetPlasticSlot
        {
            get => insetPlasticSlot;
            set
            {
                if (insetPlasticSlot == value) return;
                insetPlasticSlot = value;
                if (!GetIsTempAndRefresh())
                    SessionSettings.InsetPlasticSlotGuid = insetPlasticSlot?.GUID;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Модель фиксатора для монолитного заполнения
        /// </summary>
        [JsonConverter(typeof(SEMModelJsonConverter))]
        public virtual ISEMModel InfillSolidSlot
        {
            get => infillSolidSlot;
            set
            {
                if (infillSolidSlot == value) return;
                infillSolidSlot = value;
                if (!GetIsTempAndRefresh())
                    SessionSettings.InfillSolidSlotGuid = infillSolidSlot?.GUID;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Модель фиксатора для ячеистого заполнения
        /// </summary>
        [JsonConverter(typeof(SEMModelJsonConverter))]
        public virtual ISEMModel InfillPlasticCellularSlot
        {
            get => infillPlasticCellularSlot;
            set
            {
                if (infillPlasticCellularSlot == value) return;
                infillPlasticCellularSlot = value;
                if (!GetIsTempAndRefresh())
                    SessionSettings.InfillPlasticCellularSlotGuid = infillPlasticCellularSlot?.GUID;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Модель фиксатора для обычной поддержки
        /// </summary>
        [JsonConverter(typeof(SEMModelJsonConverter))]
        public virtual ISEMModel SupportSlot
        {
            get => supportSlot;
            set
            {
                if (supportSlot == value) return;
                supportSlot = value;
                if (!GetIsTempAndRefresh())
                    SessionSettings.SupportSlotGuid = supportSlot?.GUID;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Модель фиксатора для интерфейсной поддержки
        /// </summary>
        [JsonConverter(typeof(SEMModelJsonConverter))]
        public virtual ISEMModel InterfaceSupportSlot
        {
            get => interfaceSupportSlot;
            set
            {
                if (interfaceSupportSlot == value) return;
                interfaceSupportSlot = value;
                if (!GetIsTempAndRefresh())
                    SessionSettings.InterfaceSupportSlotGuid = interfaceSupportSlot?.GUID;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Модель фиксатора для каемки
        /// </summary>
        [JsonConverter(typeof(SEMModelJsonConverter))]
        public virtual ISEMModel BrimSlot
        {
            get => brimSlot;
            set
            {
                if (brimSlot == value) return;
                brimSlot = value;
                if (!GetIsTempAndRefresh())
                    SessionSettings.BrimSlotGuid = brimSlot?.GUID;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Модель фиксатора для юбки
        /// </summary>
        [JsonConverter(typeof(SEMModelJsonConverter))]
        public virtual ISEMModel SkirtSlot
        {
            get => skirtSlot;
            set
            {
                if (skirtSlot == value) return;
                skirtSlot = value;
                if (!GetIsTempAndRefresh())
                    SessionSettings.SkirtSlotGuid = skirtSlot?.GUID;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Модель фиксатора для волоконного внешнего контура
        /// </summary>
        [JsonConverter(typeof(SEMModelJsonConverter))]
        public virtual ISEMModel InsetFiberSlot
        {
            get => insetFiberSlot;
            set
            {
                if (insetFiberSlot == value) return;
                insetFiberSlot = value;
                if (!GetIsTempAndRefresh())
                    SessionSettings.InsetFiberSlotGuid = insetFiberSlot?.GUID;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Модель фиксатора для волоконного заполнения
        /// </summary>
        [JsonConverter(typeof(SEMModelJsonConverter))]
        public virtual ISEMModel InfillFiberSlot
        {
            get => infillFiberSlot;
            set
            {
                if (infillFiberSlot == value) return;
                infillFiberSlot = value;
                if (!GetIsTempAndRefresh())
                    SessionSettings.InfillFiberSlotGuid = infillFiberSlot?.GUID;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Конструктор фабрики
        /// </summary>
        /// <param name="sessionSettings">модель настроек сессии</param>
        /// <param name="printer">модель принтера, которая будет записана в сессию</param>
        /// <param name="profile">модель профиля печати, которая будет записана в сессию</param>
        /// <param name="currentSessionSems">список моделей, которые были открыты при создании сессии</param>
        public SessionModel(SessionSettings sessionSettings, PrinterSettings printer, ProfileSettings profile,
            List<ISEMModel> currentSessionSems)
        {
            CurrentSessionSEMs = new ObservableCollection<ISEMModel>();
            SessionSettings = sessionSettings;
            this.profile = profile;
            this.printer = printer;
            OnPropertyChanged(nameof(Printer));
            GoodPlasticSEMs.CollectionChanged += GoodSEMsOnCollectionChanged;
            GoodCompositeSEMs.CollectionChanged += GoodSEMsOnCollectionChanged;
            CurrentSessionSEMs.CollectionChanged += CurrentSessionSEMsCollectionChanged;

            Inset0Slot = currentSessionSems.FirstOrDefault(e => e.GUID == SessionSettings.Inset0SlotGuid)
                      ?? GoodPlasticSEMs.FirstOrDefault();
            InsetPlasticSlot = currentSessionSems.FirstOrDefault(e => e.GUID == SessionSettings.InsetPlasticSlotGuid)
                            ?? GoodPlasticSEMs.FirstOrDefault();
            InfillSolidSlot = currentSessionSems.FirstOrDefault(e => e.GUID == SessionSettings.InfillSolidSlotGuid)
                           ?? GoodPlasticSEMs.FirstOrDefault();
            InfillPlasticCellularSlot = currentSessionSems.FirstOrDefault(e => e.GUID == SessionSettings.InfillPlasticCellularSlotGuid)
                                     ?? GoodPlasticSEMs.FirstOrDefault();
            SupportSlot = currentSessionSems.FirstOrDefault(e => e.GUID == SessionSettings.SupportSlotGuid)
                       ?? GoodPlasticSEMs.FirstOrDefault();
            InterfaceSupportSlot = currentSessionSems.FirstOrDefault(e => e.GUID == SessionSettings.InterfaceSupportSlotGuid)
                                ?? GoodPlasticSEMs.FirstOrDefault();
            BrimSlot = currentSessionSems.FirstOrDefault(e => e.GUID == SessionSettings.BrimSlotGuid)
                    ?? GoodPlasticSEMs.FirstOrDefault();
            SkirtSlot = currentSessionSems.FirstOrDefault(e => e.GUID == SessionSettings.SkirtSlotGuid)
                     ?? GoodPlasticSEMs.FirstOrDefault();
            
            InsetFiberSlot = currentSessionSems.FirstOrDefault(e => e.GUID == SessionSettings.InsetFiberSlotGuid)
                          ?? GoodCompositeSEMs.FirstOrDefault();
            InfillFiberSlot = currentSessionSems.FirstOrDefault(e => e.GUID == SessionSettings.InfillFiberSlotGuid)
                           ?? GoodCompositeSEMs.FirstOrDefault();

            // after the slots are read: each SEM added fills the empty slots (ModifySlotsP/C), whose setters write their GUIDs
            currentSessionSems.ForEach(e => AddNewSEMModel(e));
        }

        /// <summary>
        /// Конструктор для Json
        /// </summary>
        /// <param name="printer">модель принтера, которая будет записана в сессию</param>
        /// <param name="profile">модель профиля печати, которая будет записана в сессию</param>
        /// <param name="inset0Slot">модель фиксатора для внешнего контура</param>
        /// <param name="insetPlasticSlot">модель фиксатора для внутреннего контура</param>
        /// <param name="infillSolidSlot">модель фиксатора для монолитного заполнения</param>
        /// <param name="infillPlasticCellularSlot">модель фиксатора для ячеистого заполнения</param>
        /// <param name="supportSlot">модель фиксатора для обычной поддержки</param>
        /// <param name="interfaceSupportSlot">модель фиксатора для интерфейсной поддержки</param>
        /// <param name="brimSlot">модель фиксатора для каемки</param>
        /// <param name="skirtSlot">модель фиксатора для юбки</param>
        /// <param name="insetFiberSlot">модель фиксатора для волоконного внешнего контура</param>
        /// <param name="infillFiberSlot">модель фиксатора для волоконного заполнения</param>
        [JsonConstructor]
        public SessionModel(PrinterSettings printer, ProfileSettings profile, SEMModel inset0Slot,
            SEMModel insetPlasticSlot, SEMModel infillSolidSlot, SEMModel infillPlasticCellularSlot,
            SEMModel supportSlot, SEMModel interfaceSupportSlot, SEMModel brimSlot, SEMModel skirtSlot,
            SEMModel insetFiberSlot, SEMModel infillFiberSlot)
        {
            this.printer = printer;
            this.profile = profile;
            this.inset0Slot = inset0Slot;
            this.insetPlasticSlot = insetPlasticSlot;
            this.infillSolidSlot = infillSolidSlot;
            this.infillPlasticCellularSlot = infillPlasticCellularSlot;
            this.supportSlot = supportSlot;
            this.interfaceSupportSlot = interfaceSupportSlot;
            this.brimSlot = brimSlot;
            this.skirtSlot = skirtSlot;
            this.insetFiberSlot = insetFiberSlot;
            this.infillFiberSlot = infillFiberSlot;
            CurrentSessionSEMs = new ObservableCollection<ISEMModel>();
            SessionSettings = new SessionSettings(false);
            GoodPlasticSEMs.CollectionChanged += GoodSEMsOnCollectionChanged;
            GoodCompositeSEMs.CollectionChanged += GoodSEMsOnCollectionChanged;
            CurrentSessionSEMs.CollectionChanged += CurrentSessionSEMsCollectionChanged;
        }

        protected SessionModel()
        {
        }

        /// <summary>
        /// Метод-обработчик события <see cref="CurrentSessionSEMs"/> <see cref="ObservableCollection{T}.CollectionChanged"/> 
        /// </summary>
        /// <param name="sender">отправитель события</param>
        /// <param name="e">аргументы события</param>
        protected virtual void CurrentSessionSEMsCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
                foreach (var newItem in e.NewItems.Cast<ISEMModel>())
                {
                    newItem.PropertyChanged += OnSEMUpdated;
                    if (!newItem.IsGood()) continue;
                    if (newItem.Material is PlasticSettings)
                        GoodPlasticSEMs.Add(newItem);
                    else if (newItem.Material is CompositeSettings)
                        GoodCompositeSEMs.Add(newItem);
                }
            if (e.Action == NotifyCollectionChangedAction.Remove)
                foreach (var oldItem in e.OldItems.Cast<ISEMModel>())
                {
                    oldItem.PropertyChanged -= OnSEMUpdated;
                    GoodPlasticSEMs.Remove(oldItem);
                    GoodCompositeSEMs.Remove(oldItem);

                    oldItem.Dispose();
                }
        }

        /// <summary>
        /// Метод-обработчик события <see cref="GoodPlasticSEMs"/> и <see cref="GoodCompositeSEMs"/>
        /// <see cref="ObservableCollection{T}.CollectionChanged"/> 
        /// </summary>
        /// <param name="sender">отправитель события</param>
        /// <param name="e">аргументы события</param>
        protected virtual void GoodSEMsOnCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
                foreach (var newItem in e.NewItems.Cast<ISEMModel>())
                    ModifySlotsByNew(newItem);
            if (e.Action == NotifyCollectionChangedAction.Remove)
                foreach (var oldItem in e.OldItems.Cast<ISEMModel>())
                    ModifySlotsByOld(oldItem);
        }

        /// <summary>
        /// Метод-обработчик события другой фиксатор был обновлён
        /// </summary>
        /// <param name="sender">отправитель события</param>
        /// <param name="e">аргументы события</param>
        protected virtual void OnSEMUpdated(object sender, PropertyChangedEventArgs e)
        {
            var item = (ISEMModel) sender;
            if (!item.IsGood())
            {
                GoodPlasticSEMs.Remove(item);
                GoodCompositeSEMs.Remove(item);
                return;
            }

            if (item.Material is PlasticSettings)
            {
                if (!GoodPlasticSEMs.Contains(item))
                    GoodPlasticSEMs.Add(item);
            }
            else if (item.Material is CompositeSettings)
            {
                if (!GoodCompositeSEMs.Contains(item))
                    GoodCompositeSEMs.Add(item);
            }
        }

        /// <summary>
        /// Добавить новую модель фиксатора на текущий пресет
        /// </summary>
        /// <param name="semModel">модель фиксатора</param>
        public virtual void AddNewSEMModel(ISEMModel semModel)
        {
            if (semModel == null) return;
            var filtered = CurrentSessionSEMs.Where(e => e.Equals(semModel)).ToList();
            if (filtered.Any()) return;
            semModel.PropertyChanged += OnSEMUpdated;
            CurrentSessionSEMs.Add(semModel);
        }

        /// <summary>
        /// Удалить модель фиксатора из текущей сессии
        /// </summary>
        /// <param name="semModel">модель фиксатора</param>
        public virtual void RemoveSEMModel(ISEMModel semModel)
        {
            if (semModel == null || !CurrentSessionSEMs.Contains(semModel)) return;
            semModel.PropertyChanged -= OnSEMUpdated;
            CurrentSessionSEMs.Remove(semModel);
            semModel.Dispose();
        }

        /// <summary>
        /// Удалить все модели фиксаторов из текущей сессии
        /// </summary>
        protected virtual void DeleteAllSEMModels()
        {
            for (int i = CurrentSessionSEMs.Count - 1; i >= 0; i--)
            {
                var item = CurrentSessionSEMs[i];
                item.PropertyChanged -= OnSEMUpdated;
                CurrentSessionSEMs.Remove(item);
                item.Dispose();
            }
        }

        /// <summary>
        /// Модификация для всех слотов при добавлени новой модели фиксатора в группы хороших моделей пластика и композита.
        /// </summary>
        /// <param name="newItem">добавляемая модель</param>
        protected virtual void ModifySlotsByNew(ISEMModel newItem)
        {
            if (newItem.Material is PlasticSettings)
                ModifySlotsP(null, newItem);
            else if (newItem.Material is CompositeSettings)
                ModifySlotsC(null, newItem);
        }

        /// <summary>
        /// Модификация для всех слотов при удалении модели фиксатора из групп хороших моделей пластика и композита.
        /// </summary>
        /// <param name="oldItem">удаляемая модель</param>
        protected virtual void ModifySlotsByOld(ISEMModel oldItem)
        {
            ModifySlotsP(oldItem);
            ModifySlotsC(oldItem);
        }

        /// <summary>
        /// Модификация для всех зависимых от пластика слотов.
        /// </summary>
        /// <param name="badSEM">модель, которая была не в хороших собственных группах</param>
        /// <param name="goodSEMP">модель, которая стала хорошей для собственной пластиковой группы</param>
        protected virtual void ModifySlotsP(ISEMModel badSEM = null, ISEMModel goodSEMP = null)
        {
            var first = GoodPlasticSEMs.FirstOrDefault(e => e.Material is PlasticSettings);
            if (Inset0Slot == null || Inset0Slot == badSEM)
                Inset0Slot = goodSEMP ?? first;
            if (InsetPlasticSlot == null || InsetPlasticSlot == badSEM)
                InsetPlasticSlot = goodSEMP ?? first;
            if (InfillSolidSlot == null || InfillSolidSlot == badSEM)
                InfillSolidSlot = goodSEMP ?? first;
            if (InfillPlasticCellularSlot == null || InfillPlasticCellularSlot == badSEM)
                InfillPlasticCellularSlot = goodSEMP ?? first;
            if (SupportSlot == null || SupportSlot == badSEM)
                SupportSlot = goodSEMP ?? first;
            if (InterfaceSupportSlot == null || InterfaceSupportSlot == badSEM)
                InterfaceSupportSlot = goodSEMP ?? first;
            if (BrimSlot == null || BrimSlot == badSEM)
                BrimSlot = goodSEMP ?? first;
            if (SkirtSlot == null || SkirtSlot == badSEM)
                SkirtSlot = goodSEMP ?? first;
        }
        
        /// <summary>
        /// Модификация для всех зависимых от композита слотов.
        /// </summary>
        /// <param name="badSEM">модель, которая была не в хороших собственных группах</param>
        /// <param name="goodSEMC">модель, которая стала хорошей для собственной композитной группы</param>
        protected virtual void ModifySlotsC(ISEMModel badSEM = null, ISEMModel goodSEMC = null)
        {
            var first = GoodCompositeSEMs.FirstOrDefault(e => e.Material is CompositeSettings);
            if (InsetFiberSlot == null || InsetFiberSlot == badSEM)
                InsetFiberSlot = goodSEMC ?? first;
            if (InfillFiberSlot == null || InfillFiberSlot == badSEM)
                InfillFiberSlot = goodSEMC ?? first;
        }

        #region -- propeties --

        public static class PrivateNames
        {
            public static string DeleteAllSEMModelsName => nameof(DeleteAllSEMModels);
            public static string SessionSettingsName => nameof(SessionSettings);
            public static string OnPropertyChangedName => nameof(OnPropertyChanged);
            public static string OnPropertyChangingName => nameof(OnPropertyChanging);
            public static string CheckAllForNullName => nameof(CheckAllForNull);
            public static string SetNotIsTempValuesName => nameof(SetNotIsTempValues);
            public static string GetIsTempAndRefreshName => nameof(GetIsTempAndRefresh);

            public static string CurrentSessionSEMsCollectionChangedName =>
                nameof(CurrentSessionSEMsCollectionChanged);

            public static string GoodSEMsOnCollectionChangedName => nameof(GoodSEMsOnCollectionChanged);
            public static string ModifySlotsByNewName => nameof(ModifySlotsByNew);
            public static string ModifySlotsByOldName => nameof(ModifySlotsByOld);
            public static string OnSEMUpdatedName => nameof(OnSEMUpdated);
            public static string ModifySlotsPName => nameof(ModifySlotsP);
            public static string ModifySlotsCName => nameof(ModifySlotsC);
        }
        #endregion

        #region -- INotifyChange realization --

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null) =>
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));

        #endregion
    }
}
