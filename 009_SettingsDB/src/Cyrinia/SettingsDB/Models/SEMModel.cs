#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Helpers;
using Cyrinia.SettingsDB.Settings;
using Newtonsoft.Json;

#endregion

namespace Cyrinia.SettingsDB.Models;

/// <summary>
///  The SlotExtruderMaterialModel observes/triggers changes in the SlotSettings, SlotExtruderMaterialSettings
///  and the extruder/material assigned to the settings
///  and will trigger PropertyChanged events in these objects
/// </summary>
/// <remarks>
///  For convenience sake, the "observation" is wireup into the setting changing, so you don't need to call a Notify event.
///  Also, if you change a (sub)SETTING, e.g. the Slot.SlotType,
///  the SemSetting extruder/material will be set to null if they have a contradicting type
/// </remarks>
[JsonConverter(typeof(SEMModelJsonConverter))]
public class SEMModel : ISEMModel, INotifyPropertyChanged, IDisposable
{
    #region Events

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// This will notify the change of a Property
    /// </summary>
    /// <param name="propertyName"></param>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChangedEventHandler handler = PropertyChanged;
        handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public event PropertyChangingEventHandler? PropertyChanging;

    /// <summary>
    /// This will notify that the Property will be changed
    /// </summary>
    /// <param name="propertyName"></param>
    protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null)
    {
        PropertyChangingEventHandler handler = PropertyChanging;
        handler?.Invoke(this, new PropertyChangingEventArgs(propertyName));
    }

    #endregion Events

    #region Accessors

    protected IExtruder? _extruder;
    protected IMaterial? _material;

    /// <summary>The settings for the slot/extruder/material and their assignment</summary>
    [JsonIgnore] public SlotExtruderMaterialSetting SemSettings { get; }

    /// <summary>Reflects the GUID of the current SEMSetting</summary>
    [JsonIgnore] public Guid GUID => SemSettings.GUID;

    /// <summary>Reflects the IsTemp bool form the SlotExtruderMaterialSetting </summary>
    [JsonIgnore] public bool IsTempSemSettings => SemSettings.IsTemp;

    /// <summary>Setting that defines the type of slot</summary>
    public SlotSettings Slot { get; }

    /// <summary>Index of the printer's slot (SlotSettings.SlotIndex)</summary>
    [JsonIgnore] public int SlotNumber => Slot.SlotIndex.Total;

    /// <summary>The extruder that is supposed to be assigned to the Slot</summary>
    public virtual IExtruder? Extruder
    {
        get => _extruder;
        set
        {
            if (value == _extruder) return;

            OnPropertyChanging();
            IExtruder? oldExtruder = _extruder;
            _extruder = value;

            // synchronize assignment of SettingsGuid
            SemSettings.ExtruderPGuid = (_extruder is ExtruderPSettings extruderP ? extruderP : null)?.GUID;
            SemSettings.ExtruderCGuid = (_extruder is ExtruderCSettings extruderC ? extruderC : null)?.GUID;

            // if the value was changed to "conflicting items", 
            // the material needs to be removed due to possible safety issues
            if (_extruder == null || (oldExtruder != null && _extruder.GetType() != oldExtruder.GetType()))
                Material = null;

            OnPropertyChanged();
        }
    }

    /// <summary>Reflects the CompositeSettings with the assigned GUID</summary>
    public virtual IMaterial? Material
    {
        get => _material;
        set
        {
            if (_material == value) return;
            OnPropertyChanging();

            _material = value;
            // synchronize assignment of SettingsGuid
            SemSettings.PlasticGuid = (_material is PlasticSettings plastic ? plastic : null)?.GUID;
            SemSettings.CompositeGuid = (_material is CompositeSettings composite ? composite : null)?.GUID;
            OnPropertyChanged();
        }
    }

    #endregion

    public static IEqualityComparer<ISEMModel> SlotIndexComparer { get; } = new SlotIndexEqualityComparer();

    public SEMModel(SlotExtruderMaterialSetting semSettings, SlotSettings slotSetting, IExtruder? extruder, IMaterial? material)
    {
        SemSettings = semSettings;
        Slot = slotSetting;
        _extruder = extruder;
        _material = material;

        if (Slot == null)
        {
            return;
        }

        Slot.SlotType.PropertyChanged += OnSlotTypeChanged;

        // if assignment changed by setting a settings.guid, 
        // the searching guid needs to be synchronized against the used settings
        SynchronizeSEMsAndSEMModel();
    }

    /// <summary>Dummy Constructor for Aurabox synchronization</summary>
    public SEMModel()
    {
    }

    #region Management of assignment of GUID versus the settings objects

    /// <summary>
    /// This guaranties that the guid's belonging to the settions are valid or set to null, if the typing isn't valid.
    /// If the settings are valid any settings CAN be assigned or NONE
    /// </summary>
    [ExcludeFromCodeCoverage]
    protected void SynchronizeSEMsAndSEMModel()
    {
        // The guids for the extruder and material need to be assigned or set to null
        if (_extruder == null && (SemSettings.ExtruderPGuid != null || SemSettings.ExtruderCGuid != null))
        {
            SemSettings.ExtruderPGuid = null;
            SemSettings.ExtruderCGuid = null;
        }

        if (_material == null && (SemSettings.PlasticGuid != null || SemSettings.CompositeGuid != null))
        {
            SemSettings.PlasticGuid = null;
            SemSettings.CompositeGuid = null;
        }
    }

    /// <summary>
    /// If the SlotType is changed, the setting of the extruder and material may need to be changed as well,
    /// if the assigned types do not match the SlotType anymore
    /// </summary>
    protected virtual void OnSlotTypeChanged(object sender, PropertyChangedEventArgs e)
    {
        SlotType newSlotType = ((ValueGeneric.ValueSimple<SlotType>)sender).Total;

        // If something is changed that doesn't allow extruder or a material,
        // the extruder or material NEED to be changed accordingly in the model,
        // so the saved SlotExtruderMaterialSettings will match
        if (newSlotType == SlotType.SingleMaterial && Extruder is ExtruderCSettings ||
            newSlotType == SlotType.Composite && Extruder is ExtruderPSettings)
            Extruder = null;

        // propagate change if ANY of the settings changed
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PrivateNames.OnSlotTypeChangedName));
    }

    #endregion

    #region Methods

    public static class PrivateNames
    {
        #region Constants

        public static string OnPropertyChangingName => nameof(OnPropertyChanging);
        public static string OnPropertyChangedName => nameof(OnPropertyChanged);
        public static string OnSlotTypeChangedName => nameof(OnSlotTypeChanged);

        #endregion
    }

    public virtual bool IsGood()
    {
        return !(Extruder == null || Material == null
                 || (Material is PlasticSettings && Slot.SlotType.Total == SlotType.Composite)
                 || (Material is CompositeSettings && Slot.SlotType.Total == SlotType.SingleMaterial)
                 || (Material is PlasticSettings && Extruder is ExtruderCSettings)
                 || (Material is CompositeSettings && Extruder is ExtruderPSettings));
    }

    /// <summary>Implements the ISEMModel interface: checks if the SEMSettings or any of the settings are temporary by asking the settings</summary>
    public virtual bool IsTempModel() => (SemSettings is not null && SemSettings.IsTemp)
                                         || (Slot is not null && Slot.IsTemp)
                                         || (Material is not null && Material.IsTemp)
                                         || (Extruder is not null && Extruder.IsTemp);

    #endregion

    #region Comparer

    /// <summary>
    /// This comparer is required for the tracking of duplicates of Slots <br />
    /// If passed with the hashsets and list contains functionalities
    /// these collections will ensure that no two objects are present
    /// </summary>
    protected class SlotIndexEqualityComparer : IEqualityComparer<ISEMModel>
    {
        // objects are equal, if the Id is equal
        public bool Equals(ISEMModel x, ISEMModel y) => x.Slot.SlotIndex.Total == y.Slot.SlotIndex.Total;
        public int GetHashCode(ISEMModel obj)
        {
            return obj.Slot == null ? 0 : obj.Slot.SlotIndex.Total.GetHashCode();
        }
    }

    public void Dispose()
    {
        if (Slot != null)
            Slot.SlotType.PropertyChanged -= OnSlotTypeChanged;
    }
    #endregion
}
