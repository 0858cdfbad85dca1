/*
 * Presents one printer settings item in a settings list, wrapping a PrinterSettings model together
 * with child view models for its extruders and slots. Nine section-visibility flags are kept in
 * backing fields and mirrored to the settings manager. Initialize loads the flags without raising
 * notifications, and each setter writes its value back. Property changes on any extruder or slot
 * item make the reset and save commands re-check whether they can run. Initialize must run before
 * Subscribe, Unsubscribe or Dispose, because those use the child view models it creates.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Aura.Managers;
using Cyrinia.LM;
using LicenseManager = Cyrinia.LM.LicenseManager;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.StoreManager;
using GUILib.Localization;
using Unity.Interception.Utilities;

namespace Aura.ViewModels
{
    public class SettingsItemVMPrinter : SettingsItemVM<PrinterSettings>
    {
        /// <summary>
        /// Both child view models stay null until Initialize creates them.
        /// </summary>
        public ExtrudersVM ExtrudersVM { get; private set; }
        public SlotsVM SlotsVM { get; private set; }
        
        private bool _buildPlateShow;
        /// <summary>
        /// The setter returns early when the value is unchanged, so it writes nothing and raises no
        /// notification. Otherwise it stores the value on SettingsManager before notifying, which
        /// keeps the flag and the manager's copy equal. The other eight flags follow the same
        /// pattern.
        /// </summary>
        public bool BuildPlateShow
        {
            get { return _buildPlateShow; }
            set
            {
                if (_buildPlateShow == value)
                    return;
                _buildPlateShow = value;
                SettingsManager.PrinterBuildShow = value;
                OnPropertyChanged(nameof(BuildPlateShow));
            }
        }
        
        private bool _travelSpeedShow;
        /// <summary>
        /// Mirrored to SettingsManager.PrinterTravelSpeedShow.
        /// </summary>
        public bool TravelSpeedShow
        {
            get { return _travelSpeedShow; }
            set
            {
                if (_travelSpeedShow == value)
                    return;
                _travelSpeedShow = value;
                SettingsManager.PrinterTravelSpeedShow = value;
                OnPropertyChanged(nameof(TravelSpeedShow));
            }
        }
        
        private bool _accelerationShow;
        public bool AccelerationShow
        {
            get { return _accelerationShow; }
            set
            {
                if (_accelerationShow == value)
                    return;
                _accelerationShow = value;
                SettingsManager.PrinterAccelerationShow = value;
                OnPropertyChanged(nameof(AccelerationShow));
            }
        }
        
        private bool _featuresShow;
        public bool FeaturesShow
        {
            get { return _featuresShow; }
            set
            {
                if (_featuresShow == value)
                    return;
                _featuresShow = value;
                SettingsManager.PrinterFeaturesShow = value;
                OnPropertyChanged(nameof(FeaturesShow));
            }
        }
        
        private bool _extruderShow;
        public bool ExtruderShow
        {
            get { return _extruderShow; }
            set
            {
                if (_extruderShow == value)
                    return;
                _extruderShow = value;
                SettingsManager.PrinterExtruderShow = value;
                OnPropertyChanged(nameof(ExtruderShow));
            }
        }
        
        private bool _slotShow;
        /// <summary>
        /// Mirrored to SettingsManager.PrinterSlotShow.
        /// </summary>
        public bool SlotShow
        {
            get { return _slotShow; }
            set
            {
                if (_slotShow == value)
                    return;
                _slotShow = value;
                SettingsManager.PrinterSlotShow = value;
                OnPropertyChanged(nameof(SlotShow));
            }
        }
        
        private bool _gCodeShow;
        public bool GCodeShow
        {
            get { return _gCodeShow; }
            set
            {
                if (_gCodeShow == value)
                    return;
                _gCodeShow = value;
                SettingsManager.PrinterGCodeShow = value;
                OnPropertyChanged(nameof(GCodeShow));
            }
        }
        
        private bool _kinematicsShow;
        public bool KinematicsShow
        {
            get { return _kinematicsShow; }
            set
            {
                if (_kinematicsShow == value)
                    return;
                _kinematicsShow = value;
                SettingsManager.PrinterKinematicsShow = value;
                OnPropertyChanged(nameof(KinematicsShow));
            }
        }
        
        private bool _otherShow;
        /// <summary>
        /// Mirrored to SettingsManager.PrinterOtherShow.
        /// </summary>
        public bool OtherShow
        {
            get { return _otherShow; }
            set
            {
                if (_otherShow == value)
                    return;
                _otherShow = value;
                SettingsManager.PrinterOtherShow = value;
                OnPropertyChanged(nameof(OtherShow));
            }
        }

        protected override string ModelTypeCaption =>
            LocalizationProvider.Instance.GetString("Printer", "Entity");

        /// <summary>
        /// Reads the Total value of the model's name.
        /// </summary>
        protected override string ModelName => Model.Name.Total;

        protected override bool IsModelBelmetoApproved => Model.IsBelmetoApproved.Total;
        
        /// <summary>
        /// The base ordering decides first, and only a tie falls back to a culture-sensitive
        /// string.Compare of the names. For example, if both items compare equal in the base and
        /// are named "A" and "B", the result is negative.
        /// </summary>
        public override int CompareTo(SettingsItemVM<PrinterSettings> other)
        {
            int compare = base.CompareTo(other);
            if (compare != 0)
                return compare;
            return string.Compare(Model.Name.Total, other.Model.Name.Total);
        }

        /// <summary>
        /// Each collection's CollectionChanged handler is attached before that child's Initialize
        /// runs. Items the child adds during Initialize through an Add change therefore get their
        /// PropertyChanged handler. The flags are set through their fields, not their properties,
        /// so loading them neither writes back to the manager nor raises notifications.
        /// </summary>
        public override void Initialize(PrinterSettings item, StoreManager storeManager, ISettingsManager settingsManager, LicenseManager licenseManager, Action<LicenseErrorCode, string> openErrorLicenseWindow)
        {
            base.Initialize(item, storeManager, settingsManager, licenseManager, openErrorLicenseWindow);
            
            ExtrudersVM = new ExtrudersVM();
            ExtrudersVM.ExtrudersVMs.CollectionChanged += ExtruderSlotVMsOnCollectionChanged;
            ExtrudersVM.Initialize(item, storeManager);

            SlotsVM = new SlotsVM();
            SlotsVM.SlotVMs.CollectionChanged += ExtruderSlotVMsOnCollectionChanged;
            SlotsVM.Initialize(item, storeManager);

            _buildPlateShow = settingsManager.PrinterBuildShow;
            _travelSpeedShow = settingsManager.PrinterTravelSpeedShow;
            _accelerationShow = settingsManager.PrinterAccelerationShow;
            _featuresShow = settingsManager.PrinterFeaturesShow;
            _extruderShow = settingsManager.PrinterExtruderShow;
            _slotShow = settingsManager.PrinterSlotShow;
            _gCodeShow = settingsManager.PrinterGCodeShow;
            _kinematicsShow = settingsManager.PrinterKinematicsShow;
            _otherShow = settingsManager.PrinterOtherShow;
        }

        /// <summary>
        /// Reset is also allowed when any plastic or composite extruder, or any slot, is
        /// overridden. An extruder view model of any other type never enables it.
        /// </summary>
        protected override bool ResetItemCommandCanExecute() =>
            base.ResetItemCommandCanExecute() || ExtrudersVM.ExtrudersVMs.Any(
                    a =>
                        a is ExtruderPlasticVM plastic && plastic.Extruder.IsOverriden ||
                        a is ExtruderCompositeVM composite && composite.Extruder.IsOverriden) ||
                SlotsVM.SlotVMs.Any(a => a.Slot.IsOverriden);

        /// <summary>
        /// Save uses exactly the same override test as reset, so both commands enable and disable
        /// together.
        /// </summary>
        protected override bool SaveItemCommandCanExecute() =>
            base.SaveItemCommandCanExecute() || ExtrudersVM.ExtrudersVMs.Any(
                    a =>
                        a is ExtruderPlasticVM plastic && plastic.Extruder.IsOverriden ||
                        a is ExtruderCompositeVM composite && composite.Extruder.IsOverriden) ||
                SlotsVM.SlotVMs.Any(a => a.Slot.IsOverriden);

        /// <summary>
        /// Hooks PropertyChanged on items added to either collection and unhooks it from removed
        /// ones. Every other action, including Reset and Replace, leaves the subscriptions as they
        /// are. The cast throws if an item does not implement INotifyPropertyChanged.
        /// </summary>
        private void ExtruderSlotVMsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (INotifyPropertyChanged property in e.NewItems.Cast<INotifyPropertyChanged>())
                    {
                        property.PropertyChanged += ExtruderSlotOnPropertyChanged;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (INotifyPropertyChanged property in e.OldItems.Cast<INotifyPropertyChanged>())
                    {
                        property.PropertyChanged -= ExtruderSlotOnPropertyChanged;
                    }
                    break;
            }
        }

        /// <summary>
        /// Any property change on any child, not only a change to the override state, makes both
        /// commands query their can-execute checks again.
        /// </summary>
        private void ExtruderSlotOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ResetItemCommand.RaiseCanExecuteChanged();
            SaveItemCommand.RaiseCanExecuteChanged();
        }
        
        /// <summary>
        /// Supplies the base name used for the export file.
        /// </summary>
        protected override string GetFileNameForExport() => "printer";

        /// <summary>
        /// Events accept duplicate delegates, so every call adds one more copy of each handler.
        /// Calls must pair with Unsubscribe, or one change will raise the commands' notifications
        /// several times.
        /// </summary>
        public override void Subscribe()
        {
            ExtrudersVM.ExtrudersVMs.CollectionChanged += ExtruderSlotVMsOnCollectionChanged;
            SlotsVM.SlotVMs.CollectionChanged += ExtruderSlotVMsOnCollectionChanged;
            ExtrudersVM.ExtrudersVMs.ForEach(a => a.PropertyChanged += ExtruderSlotOnPropertyChanged);
            SlotsVM.SlotVMs.ForEach(a => a.PropertyChanged += ExtruderSlotOnPropertyChanged);
        }

        /// <summary>
        /// Removing a handler that was never attached does nothing, so calling this while
        /// unsubscribed is harmless.
        /// </summary>
        public override void Unsubscribe()
        {
            ExtrudersVM.ExtrudersVMs.CollectionChanged -= ExtruderSlotVMsOnCollectionChanged;
            SlotsVM.SlotVMs.CollectionChanged -= ExtruderSlotVMsOnCollectionChanged;
            ExtrudersVM.ExtrudersVMs.ForEach(a => a.PropertyChanged -= ExtruderSlotOnPropertyChanged);
            SlotsVM.SlotVMs.ForEach(a => a.PropertyChanged -= ExtruderSlotOnPropertyChanged);
        }

        /// <summary>
        /// Disposing only detaches the handlers this class attached.
        /// </summary>
        public override void Dispose()
        {
            Unsubscribe();
        }
    }
}
