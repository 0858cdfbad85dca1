/*
 * Keeps one session model, built from the stored session, in step with the settings stores
 * supplied by an IStoreFactory, and routes generic create, add, clone and change-notification
 * calls to the store for each settings type. The constructor builds the session model, then runs
 * UpdateToNewAP and ClearBadLicense. After that, a Printer change on the session model adds
 * slot/extruder/material models for the new printer. Cloning a printer or profile also copies its
 * child records (extruders, slots, slot bindings or PM settings), so that the copy points at its
 * own children.
 */
using Cyrinia.SettingsDB.Factory;
using Cyrinia.SettingsDB.Helpers;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Security.Principal;
using Cyrinia.LM;
using Cyrinia.LM.Enums;
using Cyrinia.SettingsDB.DataBase;
using System.Collections.ObjectModel;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings.ProjectSettings;
using System.Collections.Specialized;
using LicenseManager = Cyrinia.LM.LicenseManager;

namespace Cyrinia.SettingsDB.StoreManager
{
    public partial class StoreManager
    {
        private const int Zero = 0;
        private const int MaxItems = 50;
        private const int RetryCount = 9;
        private const int DefaultLimit = 10;

        private readonly IStoreFactory storeFactory;
        private ILogger logger;

        /// <summary>
        /// With the parameterless constructor, storeFactory stays null, so a derived type that uses
        /// the factory has to override this property.
        /// </summary>
        protected virtual IStoreFactory _factory => storeFactory;

        private InitialDataBaseWrapper initialDataBaseWrapper;
        protected virtual InitialDataBaseWrapper _initialDataBaseWrapper
        {
            get => initialDataBaseWrapper;
            private set => initialDataBaseWrapper = value;
        }

        private ISessionModel sessionModel;
        public virtual ISessionModel SessionModel
        {
            get => sessionModel;
            protected set => sessionModel = value;
        }
        protected LicenseManager _licenseManager;

        public readonly ObservableCollection<KeyValuePair<int, RecentProject>> RecentProjectsCollection = new();

        protected StoreManager()
        {
        }

        /// <summary>
        /// The factory must be assigned before InitSessionModel, which reads
        /// _factory.SessionStore.Session. The license manager must be non-null, because its
        /// EditionPackage is passed to ClearBadLicense.
        /// </summary>
        public StoreManager(IStoreFactory factory, LicenseManager licenseManager, ILogger crashLogger)
        {
            storeFactory = factory;
            _licenseManager = licenseManager;
            _initialDataBaseWrapper = new InitialDataBaseWrapper();
            logger = crashLogger;

            InitSessionModel();
            UpdateToNewAP();
            ClearBadLicense(_licenseManager.EditionPackage);
        }

        #region API

        /// <summary>
        /// The session's printer and profile are dropped when their edition package fails the
        /// ANDFlags check against the new package. Setting Printer to null raises PropertyChanged,
        /// but SessionModelOnPropertyChanged returns early on a null printer. Six stores then
        /// switch to the new edition.
        /// </summary>
        public void SetNewEdition(Edition edition, EditionPackage editionPackage)
        {
            if (SessionModel.Printer != null)
                if (!SessionModel.Printer.EditionPackage.ANDFlags(editionPackage))
                    SessionModel.Printer = null;

            if (SessionModel.Profile != null)
                if (!SessionModel.Profile.EditionPackage.ANDFlags(editionPackage))
                    SessionModel.Profile = null;

            _factory.GetSettingStore<ProfileSettings>().ChangeSettingsEdition(edition);
            _factory.GetSettingStore<PrinterSettings>().ChangeSettingsEdition(edition);
            _factory.GetSettingStore<PlasticSettings>().ChangeSettingsEdition(edition);
            _factory.GetSettingStore<CompositeSettings>().ChangeSettingsEdition(edition);
            _factory.GetSettingStore<ExtruderCSettings>().ChangeSettingsEdition(edition);
            _factory.GetSettingStore<ExtruderPSettings>().ChangeSettingsEdition(edition);
        }

        /// <summary>
        /// The handler is wrapped as act.Invoke. Unsubscribing removes it only when the same Action
        /// instance is passed, because delegates created from Invoke compare equal only when they
        /// share the same target.
        /// </summary>
        public void SubscribeOnCollectionChanged<T>(Action<object, NotifyCollectionChangedEventArgs> act)
            where T : class, IBaseSettings
        {
            _factory.GetSettingStore<T>().Settings.CollectionChanged += act.Invoke;
        }

        public void UnsubscribeOnCollectionChanged<T>(Action<object, NotifyCollectionChangedEventArgs> act)
            where T : class, IBaseSettings
        {
            _factory.GetSettingStore<T>().Settings.CollectionChanged -= act.Invoke;
        }

        #endregion API

        #region Session model

        /// <summary>
        /// The printer comes from the session, or a default. Its slots are each paired with every
        /// SEM that ListSlotSems returns for that slot, and one SEM model is built per pair. The
        /// profile is read from the same session.
        /// </summary>
        protected virtual void InitSessionModel()
        {
            var printerSettings = GetPrinterBySessionOrDefault(_factory.SessionStore.Session);
            var slots = GetSlotsByPrinter(printerSettings);
            var slotSems = slots
                    .SelectMany(
                        x => ListSlotSems(x),
                        (x, y) => new
                        {
                            SlotSetting = x,
                            SlotExtruderMaterialSetting = y
                        })
                    .Where(m => true)
                .Select(x => new
                {
                    x.SlotExtruderMaterialSetting,
                    x.SlotSetting
                });

            List<ISEMModel> semModels = new();
            foreach (var item in slotSems)
            {
                var semModel = CreateSEMModel(item.SlotExtruderMaterialSetting, item.SlotSetting);
                semModels.Add(semModel);
            }

            SessionModel = _factory.CreateSessionModel(
                printerSettings,
                GetProfileBySession(_factory.SessionStore.Session),
                semModels);
            // The handler is attached only after the model is created, so printer assignments made
            // while the model is built do not reach it.
            SessionModel.PropertyChanged += SessionModelOnPropertyChanged;
        }

        /// <summary>
        /// Only Printer changes are handled. The sender is cast to the concrete SessionModel, so
        /// any other ISessionModel implementation raising this event would throw
        /// InvalidCastException.
        /// </summary>
        protected virtual void SessionModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(ISessionModel.Printer))
                return;

            var sessionModel = (SessionModel)sender;
            var printer = sessionModel.Printer;
            if (printer == null)
                return;

            foreach ((SlotExtruderMaterialSetting semSettingsReadByParentGuid, SlotSettings slotSettings) in GetSEMsForPrinter(printer))
            {
                // A binding with neither an ExtruderC nor an ExtruderP GUID gets no model.
                if (semSettingsReadByParentGuid.ExtruderCGuid is null && semSettingsReadByParentGuid.ExtruderPGuid is null)
                    continue;

                CreateAndAddSEMModel(semSettingsReadByParentGuid, slotSettings);
            }
        }

        public virtual ObservableCollection<TModel> GetItemSettings<TModel>()
            where TModel : class, IBaseSettings
        {
            return _factory.GetSettingStore<TModel>().Settings;
        }

        public virtual void CreateAndAddNewItem<TModel>()
            where TModel : class, IBaseSettings
        {
            _factory.GetSettingStore<TModel>().CreateAndAdd(false);
        }

        protected virtual void AddExistItem<TModel>(TModel model)
            where TModel : class, IBaseSettings
        {
            _factory.GetSettingStore<TModel>().Add(model);
        }

        /// <summary>
        /// The store clones the item first. The type checks below then add type-specific child
        /// copies, and any type without a branch throws.
        /// </summary>
        public virtual TModel CloneItemSettings<TModel>(TModel item, bool isTemp, bool lowAp = false)
            where TModel : class, IBaseSettings
        {
            TModel model = _factory.GetSettingStore<TModel>().Clone(item, isTemp);

            if (model is PrinterSettings printer) // for printer settings
            {
                Dictionary<IExtruder, IExtruder> extrudersDictionary = new();
                // Children are read with the source item's GUID and IsTemp, and their copies are
                // attached to the clone's GUID and IsTemp. ToList takes a snapshot, so clones
                // added to the same store are not enumerated during the loop. Dictionary.Add
                // throws if an extruder appears twice.
                foreach (ExtruderPSettings extruderP in _factory.GetSettingStore<ExtruderPSettings>().ReadByParent(item.GUID, item.IsTemp).ToList())
                {
                    ExtruderPSettings clonedExtruderP = _factory.GetSettingStore<ExtruderPSettings>().Clone(extruderP, printer.GUID, printer.IsTemp);
                    extrudersDictionary.Add(extruderP, clonedExtruderP);
                }
                foreach (var extruderc in _factory.GetSettingStore<ExtruderCSettings>().ReadByParent(item.GUID, item.IsTemp).ToList())
                {
                    ExtruderCSettings clonedExtruderC = _factory.GetSettingStore<ExtruderCSettings>().Clone(extruderc, printer.GUID, printer.IsTemp);
                    extrudersDictionary.Add(extruderc, clonedExtruderC);
                }

                Dictionary<SlotSettings, SlotSettings> oldNewSlotsDictionary = new();
                foreach (var slotSetting in _factory.GetSettingStore<SlotSettings>().ReadByParent(item.GUID, item.IsTemp).ToList())
                {
                    SlotSettings clonedSlot = _factory.GetSettingStore<SlotSettings>().Clone(slotSetting, printer.GUID, printer.IsTemp);
                    oldNewSlotsDictionary.Add(slotSetting, clonedSlot);
                }

                // Each slot binding from an original slot is recreated on its cloned slot. An
                // extruder that belongs to the source printer is swapped for its copy, for example
                // an old ExtruderP for its cloned ExtruderP. An extruder not found in the map, and
                // every material, is passed on unchanged.
                foreach (var oldNewSlot in oldNewSlotsDictionary)
                {
                    foreach (var sem in GetSEMsForSlot(oldNewSlot.Key).ToList())
                    {
                        IExtruder extrudercProp = null;
                        IMaterial materialProp = null;
                        extrudercProp = GetExtruderBySEM(sem);
                        materialProp = GetMaterialBySEM(sem);

                        if (extrudercProp != null)
                            if (extrudersDictionary.TryGetValue(extrudercProp, out var newExtruder))
                                extrudercProp = newExtruder;

                        CreateAndAddSEMWithModel(
                            oldNewSlot.Value,
                            extrudercProp,
                            materialProp
                        );
                    }
                }

                // Like the plastic, composite and profile branches, this one ends with
                // AddSettingTotal for the clone's type and name.
                AddSettingTotal<TModel>(printer.Name);
            }
            else if (model is PlasticSettings plastic) // for plastic settings
            {
                AddSettingTotal<TModel>(plastic.Name);
            }
            else if (model is CompositeSettings composite) // for composite settings
            {
                AddSettingTotal<TModel>(composite.Name);
            }
            else if (model is ProfileSettings profile) // for profile settings
            {
                // PM settings are matched on ProfileGuid alone, with no IsTemp filter, and every
                // match is cloned onto the new profile.
                foreach (var pmSettings in _factory.GetSettingStore<PMSettings>().ReadAll().Where(x => x.ProfileGuid == item.GUID).ToList())
                {
                    _factory.GetSettingStore<PMSettings>().Clone(pmSettings, profile.GUID, profile.IsTemp);
                }

                AddSettingTotal<TModel>(profile.Name);
            }
            else
            {
                // At this point the store's Clone call has already run for the item.
                throw new Exception(Resource.No_one_allowed_to_clone_this_item);
            }

            // LowAP runs on the clone after all its child records have been copied.
            if (lowAp) this.LowAP(model);

            return model;
        }

        #endregion Session model

    }
}
