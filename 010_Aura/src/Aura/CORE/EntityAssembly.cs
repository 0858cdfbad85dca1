/*
 * Wraps an Eyeshot entity together with working layup and mask rule collections for the UI, and
 * writes them back into the persisted EntityWithLayupData form. One constructor starts from a
 * fresh EntityModel with empty rule lists. The other rebuilds the model and rules from stored data
 * on a given layer. Both measure the entity's initial bounding size. The rule-list setters move
 * the CollectionChanged handlers from the old collection to the new one, and those handlers keep
 * the Has…Ext flags in step and switch off the matching Enable flag once a list becomes empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Cyrinia.SettingsDB.Settings.ProjectSettings;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using Unity.Interception.Utilities;
using Cyrinia.Aura.Util;

namespace Aura.CORE;

/// <summary>
/// Класс-сборка для работы с объектом <see cref="Entity"/>
/// </summary>
public class EntityAssembly : EntityWithLayupData, ICloneable, IDisposable
{
    private bool _isFrozen;
    private bool _isSelected;
    private bool _hasLayupDataExt;
    private ObservableCollection<LayupRule> _layupRulesExt;
    private bool _hasMaskDataExt;
    private ObservableCollection<MaskRuleExt> _maskRulesExt;
    private bool _isEdit;

    /// <summary>
    /// Информация, о объекте.
    /// </summary>
    public EntityModel EntityModel { get; private set; }

    /// <summary>
    /// Замок объекта, если он стоит на месте 
    /// </summary>
    public bool IsFrozen
    {
        get => _isFrozen;
        set
        {
            _isFrozen = value;
            OnPropertyChanged();
        }
    }


    /// <summary>
    /// Объект выделен и готов к работе. 
    /// </summary>
    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            _isSelected = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Исходный размер объекта
    /// </summary>
    public Point3D InitialSize { get; private set; }

    /// <summary>
    /// Содержит ли сущность дополнительных правил послойных режимов для отображения в остальном UI 
    /// </summary>
    public bool HasLayupDataExt
    {
        get => _hasLayupDataExt;
        set
        {
            _hasLayupDataExt = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Дополнительные правила послойных режимов, не сохраняются в сущности для отображения в остальном UI 
    /// </summary>
    public ObservableCollection<LayupRule> LayupRulesExt
    {
        get => _layupRulesExt;
        private set
        {
            if (_layupRulesExt != null)
            {
                _layupRulesExt.CollectionChanged -= OnLayupRulesExtCollectionChanged;
            }

            _layupRulesExt = value;
            if (_layupRulesExt != null)
            {
                _layupRulesExt.CollectionChanged += OnLayupRulesExtCollectionChanged;
            }

            // Replacing the collection raises no CollectionChanged event, so the flag is
            // recomputed here instead.
            HasLayupDataExt = _layupRulesExt is { Count: > 0 };
            OnPropertyChanged();
        }
    }


    /// <summary>
    /// Содержит ли сущность дополнительных правил масок для отображения в остальном UI 
    /// </summary>
    public bool HasMaskDataExt
    {
        get => _hasMaskDataExt;
        set
        {
            _hasMaskDataExt = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Дополнительные правила масок, не сохраняются в сущности для отображения в остальном UI 
    /// </summary>
    public ObservableCollection<MaskRuleExt> MaskRulesExt
    {
        get => _maskRulesExt;
        private set
        {
            if (_maskRulesExt != null)
            {
                _maskRulesExt.CollectionChanged -= OnMaskDataCollectionChanged;
            }

            _maskRulesExt = value;
            if (_maskRulesExt != null)
            {
                _maskRulesExt.CollectionChanged += OnMaskDataCollectionChanged;
            }

            // Unlike the layup setter, this one leaves HasMaskDataExt unchanged, so the
            // constructors and Clone set that flag themselves.
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// При включении данного режима происходит полное смещение объекта на локацию печати.
    /// Это требуется для того, чтобы правила не затронули момент обрезки самого объекта.
    /// </summary>
    public bool IsEdit
    {
        get => _isEdit;
        set
        {
            _isEdit = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Создание новой сущности, без вложений. 
    /// </summary>
    /// <param name="entityModel">Модель объекта.</param>
    /// <param name="enabled">Активен ли объект.</param>
    /// <param name="isSelected">Объект выделен и готов к работе.</param>
    public EntityAssembly(
        EntityModel entityModel, bool enabled, bool isSelected, bool enabledLayupData, bool enableMaskData) : base(
        enabled, enableMaskData, enabledLayupData)
    {
        // A fresh identity is generated here, while the data-based constructor keeps the stored
        // GUID.
        GUID = Guid.NewGuid();
        EntityModel = entityModel;
        LayupRulesExt = [];
        MaskRulesExt = [];
        HasLayupDataExt = _layupRulesExt is { Count: > 0 };
        HasMaskDataExt = MaskRulesExt is { Count: > 0 };
        IsSelected = isSelected;
        // InitSize reads EntityModel.Entity, so it must run after EntityModel is assigned.
        InitSize();
    }

    /// <summary>
    /// Создание сущности сборки по основной сущности и связанной с ней сущности (будь е сущность самого Aura или Eyeshot)
    /// </summary>
    public EntityAssembly(EntityWithLayupData entityWithLayupData, Layer layer) : base(
        entityWithLayupData.IsEnabled, entityWithLayupData.EnableMaskData, entityWithLayupData.EnableLayupData)
    {
        GUID = entityWithLayupData.GUID;
        EntityModel =
            new EntityModel(entityWithLayupData.Model, entityWithLayupData.ModelName, entityWithLayupData.ModelType,
                layer);
        // The spread copies references into a new observable list, so the LayupRule objects are
        // shared with the source, whereas each mask rule is wrapped in a new MaskRuleExt bound to
        // the layer.
        LayupRulesExt = [.. entityWithLayupData.LayupRules];
        MaskRulesExt = new ObservableCollection<MaskRuleExt>(entityWithLayupData.MaskRules.Select(
            a => new MaskRuleExt(a, layer)
        ));
        HasLayupDataExt = _layupRulesExt is { Count: > 0 };
        HasMaskDataExt = MaskRulesExt is { Count: > 0 };
        InitSize();
    }


    /// <summary>
    /// Runs on every add, remove or reset; emptying the list switches EnableLayupData off, but a
    /// later add does not switch it back on, which SetLayupRules does instead.
    /// </summary>
    private void OnLayupRulesExtCollectionChanged(object sender,
        NotifyCollectionChangedEventArgs e)
    {
        HasLayupDataExt = _layupRulesExt is { Count: > 0 };
        if (!HasLayupDataExt)
        {
            EnableLayupData = false;
        }
    }

    private void OnMaskDataCollectionChanged(object sender,
        NotifyCollectionChangedEventArgs e)
    {
        HasMaskDataExt = MaskRulesExt is { Count: > 0 };
        if (!HasMaskDataExt)
        {
            EnableMaskData = false;
        }
    }

    /// <summary>
    /// Regen with tolerance 0.1 builds the geometry so the bounding box can be updated; for example
    /// BoxMin (0,0,0) and BoxMax (10,5,2) give an InitialSize of (10,5,2).
    /// </summary>
    private void InitSize()
    {
        EntityModel.Entity.Regen(0.1);
        EntityModel.Entity.UpdateBoundingBox(new TraversalParams());
        InitialSize = EntityModel.Entity.BoxMax - EntityModel.Entity.BoxMin;
    }

    /// <summary>
    /// Null clears the rules and disables layup data; otherwise the flag is switched on only when
    /// there were no rules before and the new list is non-empty, and this check must run before the
    /// replacement recomputes HasLayupDataExt. An empty list clears the rules but leaves
    /// EnableLayupData as it was, because only collection events switch it off.
    /// </summary>
    public void SetLayupRules(List<LayupRule> datas)
    {
        if (datas == null)
        {
            LayupRulesExt = [];
            EnableLayupData = false;
            return;
        }

        if (HasLayupDataExt == false && datas.Count > 0)
        {
            EnableLayupData = true;
        }

        LayupRulesExt = [.. datas];
    }

    /// <summary>
    /// Получение GW объекта из основного с его смещением, для поставки для пост обработки
    /// </summary>
    public MaskRuleExt GetEntityModelsAsMasks(EntityModel model, ProfileSettings profile)
    {
        // Every existing mask moves back one priority so that the new mask, created with priority
        // 1, comes first. The used layer indexes are passed to GetFirstPass to choose its layer,
        // and the new mask is returned without being added to MaskRulesExt.
        MaskRulesExt.ForEach(a => a.Priority++);
        var layerIndex = MaskRulesExt.Select(a => a.LayerIndex).ToList().GetFirstPass();
        var mask = new MaskRuleExt(model, layerIndex, 1, profile, GUID, IsTemp);

        return mask;
    }

    public MaskRuleExt CloneMask(MaskRuleExt mask)
    {
        // The copy goes last, for example priority 4 when three masks exist, and it is not added
        // to the list here.
        var priority = MaskRulesExt.Count + 1;
        var layerIndex = MaskRulesExt.Select(a => a.LayerIndex).ToList().GetFirstPass();

        return new MaskRuleExt(mask, mask.ParentGUID, mask.IsTemp)
        { Priority = priority, LayerIndex = layerIndex };
    }

    public void RemoveMask(MaskRuleExt mask)
    {
        // Removal fires OnMaskDataCollectionChanged, so removing the last mask also turns
        // EnableMaskData off.
        MaskRulesExt.Remove(mask);
    }

    public object Clone()
    {
        // The initializer runs after the constructor, so it replaces the empty collections and the
        // freshly measured size. It re-parents every copied rule to the new GUID, marks mask
        // copies as not temporary, and leaves the clone unselected.
        var guid = Guid.NewGuid();
        return new EntityAssembly((EntityModel)EntityModel.Clone(), IsEnabled, IsSelected, EnableLayupData,
            EnableMaskData)
        {
            GUID = guid,
            IsFrozen = IsFrozen,
            InitialSize = InitialSize,
            EnableLayupData = EnableLayupData,
            IsSelected = false,
            LayupRulesExt = new ObservableCollection<LayupRule>(LayupRulesExt.Select(a => new LayupRule(a, guid))),
            MaskRulesExt = new ObservableCollection<MaskRuleExt>(MaskRulesExt.Select(a => new MaskRuleExt(a, guid, false))),
            HasMaskDataExt = HasMaskDataExt,
            HasLayupDataExt = HasLayupDataExt,
            EnableMaskData = EnableMaskData
        };
    }

    public EntityWithLayupData ToEntityWithLayupData()
    {
        // This mutates the inherited properties of this instance and returns the same object
        // rather than a copy, serializing the entity through EntityModel.
        MaskRules = MaskRulesExt.Select(a => a.ToMaskRule()).ToList();
        LayupRules = LayupRulesExt.ToList();
        ModelType = EntityModel.ModelType.ToString();
        ModelName = EntityModel.Name;
        Model = EntityModel.ConvertEntityToString();
        return this;
    }

    #region Overrides of BaseSettings

    public override bool EqualsWithoutTemp(object obj)
    {
        // The cast throws if obj is another type, and SequenceEqual compares rules in order, so
        // the same rules in a different order count as unequal.
        var other = (EntityAssembly)obj;
        return base.EqualsWithoutTemp(obj) && IsSelected == other.IsSelected && IsFrozen == other.IsFrozen &&
            InitialSize == other.InitialSize && HasLayupDataExt == other.HasLayupDataExt &&
            LayupRulesExt.SequenceEqual(other.LayupRulesExt) && HasMaskDataExt == other.HasMaskDataExt &&
            MaskRulesExt.SequenceEqual(other.MaskRulesExt) && Equals(EntityModel, other.EntityModel);
    }

    #endregion

    public void Dispose()
    {
        // The handlers are detached before Clear so that clearing does not switch off
        // EnableMaskData or EnableLayupData.
        _maskRulesExt.CollectionChanged -= OnMaskDataCollectionChanged;
        _maskRulesExt.Clear();
        
        _layupRulesExt.CollectionChanged -= OnLayupRulesExtCollectionChanged;
        _layupRulesExt.Clear();

    }
}
