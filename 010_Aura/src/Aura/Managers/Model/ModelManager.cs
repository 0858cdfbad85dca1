/*
 * Keeps the scene's model assemblies and their masks in step with the viewport manager and with
 * the selection state the GUI binds to. Models arrive from file-reader work units, from a saved
 * list of entities with layup data, or from an extracted import archive. Each added assembly is
 * hooked to a property-change handler and pushed to the viewport, and its masks go into one flat
 * mask collection that mirrors them in the viewport. Mouse-down messages toggle IsSelected flags,
 * and handlers turn those flags into InteractiveItems and InteractiveMasks, the selections that
 * the shift, resize, rotation and layup modes act on. Those modes keep shared state in fields, so
 * each mode's load, configure, apply and unload calls expect to run in order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Aura;
using Aura.CLI;
using Aura.CORE;
using Aura.CORE.Enums;
using Aura.GuiModels.Enums;
using Aura.ViewModels;
using Aura.ViewModels.DictionariesForVMs;
using Aura.ViewModels.RotateModelVMs;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Models.Entities;
using Cyrinia.Aura.Models.Enums;
using Cyrinia.Aura.Util;
using Cyrinia.LM;
using LicenseManager = Cyrinia.LM.LicenseManager;
using Cyrinia.SettingsDB.Helpers;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.ProjectSettings;
using devDept;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using Point3D = devDept.Geometry.Point3D;
using devDept.Graphics;
using EyeshotUtils.Helpers;
using EyeshotUtils.Services;
using GUI;
using Aura.ViewModels.GUI;
using GUILib.Localization;
using Microsoft.Win32;
using MyToolkit.Messaging;
using Newtonsoft.Json;
using SettingsJson;
using Unity.Interception.Utilities;

namespace Aura.Managers.Model;

/// <summary>
/// Raises PropertyChanged so the view can bind to flags such as HasInteractiveItems, IsLayupMode
/// and InProcess. Most setters notify on every assignment. HasActiveItems notifies only when its
/// value actually changes.
/// </summary>
public class ModelManager : INotifyPropertyChanged
{
    /// <summary>
    /// Holds every loaded assembly. Adding to or removing from this collection is what adds or
    /// removes a model in the viewport, because OnItemsCollectionChanged reacts to each Add and
    /// Remove.
    /// </summary>
    private readonly ObservableCollection<EntityAssembly> _items;
    private readonly AuraViewportManager _auraViewportManager;
    private readonly ISettingsManager _settingsManager;
    private readonly ISessionModel _session;
    private AuraViewportLayout _auraViewportLayout;

    /// <summary>
    /// Creates the collections before any handler that reads them is attached. The items handler is
    /// attached only after the viewport manager is stored, because that handler pushes entities to
    /// it. The constructor ends by entering standard mask mode.
    /// </summary>
    internal ModelManager(LicenseManager licenseManager, AuraViewportManager auraViewportManager,
        ISettingsManager settingsManager, ISessionModel session, AuraViewportLayout auraViewportLayout,
        Action<FileStatus> setFileStatus)
    {
        _setFileStatus = setFileStatus;
        _session = session;
        _licenseManager = licenseManager;
        // On every license change, each mask and layup rule re-syncs its edition. Losing premium
        // also turns off mask data on every assembly, and through ItemOnPropertyChanged that
        // deselects those assemblies' masks.
        _licenseManager.LicenseChanged += (_, _) =>
        {
            SyncLicense();

            if (!licenseManager.HasPremium)
            {
                _items.ForEach(c => c.EnableMaskData = false);
            }
        };
        _additionalEntitiesForAction = new List<MaskRuleExt>();
        _masks = new ObservableCollection<MaskRuleExt>();
        // Subscribed before any mask is added, so every mask gets its property handler and its
        // viewport entity.
        _masks.CollectionChanged += OnMasksCollectionChanged;
        InteractiveMasks = new ObservableCollection<MaskRuleExt>();
        _items = new ObservableCollection<EntityAssembly>();
        ActiveItems = new ObservableCollection<EntityAssembly>();
        InteractiveItems = new ObservableCollection<EntityAssembly>();
        _workUnits = new List<WorkUnit>();

        // ActiveItems holds the enabled assemblies. This handler keeps HasActiveItems current and
        // re-raises ActiveItems so bindings refresh after adds and removes.
        ActiveItems.CollectionChanged += (_, _) =>
        {
            HasActiveItems = ActiveItems.Count > 0;
            OnPropertyChanged(nameof(ActiveItems));
        };
        InteractiveItems.CollectionChanged += (_, _) =>
        {
            HasInteractiveItems = InteractiveItems.Count > 0;
        };
        InteractiveMasks.CollectionChanged += (_, _) =>
        {
            HasInteractiveMasks = InteractiveMasks.Count > 0;
        };
        _settingsManager = settingsManager;

        _auraViewportManager = auraViewportManager;
        // Models finished loading by the viewport come back through OnModelAdded, which also
        // dispatches the next queued file.
        _auraViewportManager.ModelsAdded += OnModelAdded;
        _auraViewportLayout = auraViewportLayout;

        // OnItemsCollectionChanged adds entities to the viewport, so it is attached only after
        // _auraViewportManager has been set.
        _items.CollectionChanged += OnItemsCollectionChanged;
        // Clicks reach selection through this registration. MarkUnderMouseObjects temporarily
        // swaps it for a mouse-move handler, and CancelMarkUnderMouseObjects swaps it back.
        Messenger.Default.Register<MainWindow.MouseDownMessage>(this, SelectDeselect);
        // Receives the completion of the layer-slicing work unit started by EnterMode.
        _auraViewportLayout.WorkCompleted += AuraViewportLayoutOnWorkCompleted;

        // Sets the global mask mode and repaints the active items. None exist yet at this point,
        // so in effect only the intersection check runs.
        SetMode(MaskMode.STANDARD_MODE);
    }

    /// <summary>
    /// With no models there is nothing to center, so the viewport call is skipped.
    /// </summary>
    public void CenterModels(double newPrinterX, double newPrinterY)
    {
        if (_items.Count == 0)
        {
            return;
        }
        _auraViewportManager.PutModelsAndMasksToTableCenter(newPrinterX, newPrinterY);
    }

    /// <summary>
    /// Asks every mask rule and layup rule of every assembly to re-sync its edition with the
    /// current license.
    /// </summary>
    public void SyncLicense()
    {
        foreach (var c in _items)
        {
            c.MaskRulesExt.ForEach(a => ((BaseSettings)a).SyncEdition());
            c.LayupRulesExt.ForEach(a => ((BaseSettings)a).SyncEdition());
        }
    }

    /// <summary>
    /// Adds entity as an assembly of model with its masks items. Adds all the assembly's masks's
    /// graphic entities to graphic panel. Adds the assembly to items collection panel.
    /// </summary>
    /// <param name="entity">'EntityAssembly' instance.</param>
    public void AddModelData(EntityAssembly entity)
    {
        // An assembly with no geometry is ignored, so it never reaches the collection or the
        // viewport.
        if (entity.EntityModel.Entity == null)
        {
            return;
        }
        
        // Gives a duplicate name the smallest free numeric suffix among the current models. For
        // example, a second "Part" becomes "Part (1)".
        entity.EntityModel.Name = GetUniqueName(entity.EntityModel.Name, _items.Select(a => a.EntityModel.Name).ToList());
        
        // The model must be in _items before its masks are added, because OnMasksCollectionChanged
        // and AddMaskData find a mask's parent in _items by GUID.
        _items.Add(entity);
        entity.MaskRulesExt.ForEach(AddMaskData);
    }

    /// <summary>
    /// Handling 'ModelAdded' event.
    /// </summary>
    /// <param name="sender">the event sender.</param>
    /// <param name="models">Opened models entities.</param>
    public void OnModelAdded(object sender, List<EntityModel> models)
    {
        // Wraps each model the viewport has loaded in a new assembly. It then calls
        // CheckAndAddFirstModelInList, which hands over the next queued file or, once the queue is
        // empty, finishes the import.
        foreach (EntityModel model in models)
        {
            var assembly = new EntityAssembly(model, true, false, true, false);
            AddModelData(assembly);
        }
        
        CheckAndAddFirstModelInList();
    }

    /// <summary>
    /// Returns the name unchanged if it is not taken. Otherwise it strips any " (n)" suffix to get
    /// a base name, collects the suffix numbers already used by names that start with that base,
    /// counts the bare base as 0, and returns the smallest free positive number. For example, with
    /// existing names "Part", "Part (1)" and "Part (3)", both "Part" and "Part (1)" become "Part
    /// (2)". A name that only starts with the base, such as "Parts (4)", also reserves its number.
    /// </summary>
    private string GetUniqueName(string name, IReadOnlyCollection<string> allNames)
    {
        // The suffix is a space, then 1 to 18 digits in parentheses at the end of the name.
        // Eighteen digits always fit in a long, so the later parse cannot overflow.
        var suffixRegex = new Regex("\\s\\(\\d{1,18}\\)$", RegexOptions.Compiled);
        var numberRegex = new Regex("\\d+", RegexOptions.Compiled);
        var suffixMatch = suffixRegex.Match(name);
        var baseName = suffixMatch.Success ? name.Substring(0, name.Length - suffixMatch.Length) : name;

        if (!allNames.Contains(name))
        {
            return name;
        }

        var existingNumbers = allNames
            .Where(n => n.StartsWith(baseName))
            .Select(n => suffixRegex.Match(n))
            .Where(m => m.Success)
            .Select(m => numberRegex.Match(m.Value))
            .Where(m => m.Success && long.TryParse(m.Value, out _))
            .Select(m => long.Parse(m.Value))
            .ToHashSet();

        // Counting the bare base name as 0 means its first copy gets suffix 1.
        if (allNames.Contains(baseName))
        {
            existingNumbers.Add(0);
        }

        // Scans upward from 1 and returns the first number not in the set.
        for (long i = 1; i < long.MaxValue; i++)
        {
            if (!existingNumbers.Contains(i))
            {
                return $"{baseName} ({i})";
            }
        }

        return baseName + " (2)";
    }

    /// <summary>
    /// Clicks are ignored while InProcess is true. A click on an entity toggles that entity, and a
    /// click on empty space clears both model and mask selection.
    /// </summary>
    private void SelectDeselect(MainWindow.MouseDownMessage obj)
    {
        if (InProcess)
        {
            return;
        }

        MouseButtonEventArgs e = obj.E;

        Entity selectedEntity = _auraViewportManager.SelectUnderMouse(e);

        if (selectedEntity != null)
        {
            SelectEntityAndDeselectOther(selectedEntity);
            return;
        }

        DeselectAllItems();
        DeselectAllMasks();
    }

    /// <summary>
    /// Method that toggles the selection of the given entity and deselects the entities of the other kind.
    /// </summary>
    /// <param name="selectedEntity">The entity to select.</param>
    private void SelectEntityAndDeselectOther(Entity selectedEntity)
    {
        // Looks the entity up first among the models and then among the masks. A hit that is
        // neither, such as a layer section, changes nothing. The other kind is deselected first,
        // so the selection holds only models or only masks.
        var assembly = _items.FirstOrDefault(a => a.EntityModel.Entity.Equals(selectedEntity));
        if (assembly == null)
        {
            MaskRuleExt mask = _masks.FirstOrDefault(a => a.EntityModel.Entity.Equals(selectedEntity));
            if (mask == null)
            {
                return;
            }

            if (InteractiveItems.Count > 0)
            {
                DeselectAllItems();
            }

            // Only flips the flag. MaskOnPropertyChanged then updates InteractiveMasks and the
            // viewport highlight.
            mask.IsSelected = !mask.IsSelected;
        }
        else
        {
            if (InteractiveMasks.Count > 0)
            {
                DeselectAllMasks();
            }

            assembly.IsSelected = !assembly.IsSelected;
        }
    }

    /// <summary>
    /// Deselects all the models.
    /// </summary>
    public void DeselectAllItems()
    {
        // Each assignment fires ItemOnPropertyChanged, which removes the item from
        // InteractiveItems.
        _items.ForEach(a => a.IsSelected = false);
    }

    /// <summary>
    /// Dispatches assembly property changes to selection, visibility and mask-data handling. A
    /// sender that is not an EntityAssembly throws.
    /// </summary>
    private void ItemOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        var item = sender as EntityAssembly;
        if (item == null)
        {
            throw new Exception();
        }

        switch (e.PropertyName)
        {
            case nameof(EntityAssembly.IsSelected):
                UpdateInteractiveItems(item);
                break;
            case nameof(EntityAssembly.IsEnabled):
                UpdateItemsVisibilityOnIsEnabledChanged(item);
                break;
            case nameof(EntityAssembly.EnableLayupData):
                // Switching layup data only needs listeners to rebuild. Nothing in the viewport
                // changes here.
                ModelsChanged?.Invoke(this, null);
                break;
            case nameof(EntityAssembly.EnableMaskData):
                // Turning mask data off deselects the assembly's masks. Turning it on shows them
                // only in mask mode and only while the model is enabled.
                if (!item.EnableMaskData)
                {
                    item.MaskRulesExt.ForEach(a => a.IsSelected = false);
                }
                else
                {
                    item.MaskRulesExt.ForEach(a =>
                        _auraViewportManager.SetVisibility(a.EntityModel.Entity,
                            item.EnableMaskData && GlobalVariables.CurrentMaskMode == MaskMode.MASK_MODE &&
                            item.IsEnabled));
                }

                ModelsChanged?.Invoke(this, null);
                break;
        }
    }

    /// <summary>
    /// Has two behaviours. Normally, selecting an assembly adds it to InteractiveItems and
    /// highlights it. While IsMaskSelectActive is true, selecting an assembly instead turns every
    /// currently selected model into a mask of the clicked one. Either way, selecting a model
    /// clears any mask selection.
    /// </summary>
    private void UpdateInteractiveItems(EntityAssembly item)
    {
        // In mask-select mode the clicked assembly is about to be deselected again, so it is not
        // highlighted.
        if (!IsMaskSelectActive)
        {
            _auraViewportManager.SetSelection(item, item.IsSelected);
        }

        if (item.IsSelected)
        {
            if (IsMaskSelectActive)
            {
                IsMaskSelectActive = false;
                // The entity models are captured before RemoveItems disposes their assemblies. The
                // captured models then become masks of the clicked item.
                var interactiveEntities = InteractiveItems.Select(a => a.EntityModel).ToList();
                RemoveItems(InteractiveItems);
                // Clearing the flag re-enters this method through the property handler. Because
                // IsMaskSelectActive is already false, that call takes the plain deselect path.
                item.IsSelected = false;
                bool hasMaskDataExt = item.HasMaskDataExt;
                foreach (var model in interactiveEntities)
                {
                    var mask = item.GetEntityModelsAsMasks(model, _session.Profile);
                    AddMaskData(mask);

                    // Inserting at Priority - 1 keeps each mask's list index equal to its 1-based
                    // priority, which the priority-move methods rely on.
                    item.MaskRulesExt.Insert(mask.Priority - 1, mask);
                }

                // An assembly that had no mask data gets mask data switched on. One that already
                // had masks keeps its current setting.
                item.EnableMaskData = !hasMaskDataExt || item.EnableMaskData;
            }
            else
            {
                if (!InteractiveItems.Contains(item))
                {
                    InteractiveItems.Add(item);
                }
            }

            if (HasInteractiveMasks)
            {
                DeselectAllMasks();
            }
        }
        else
        {
            // Deselecting while mask-select mode is active cancels that mode and clears all model
            // selection.
            if (IsMaskSelectActive)
            {
                IsMaskSelectActive = false;
                DeselectAllItems();
            }

            if (InteractiveItems.Contains(item))
            {
                InteractiveItems.Remove(item);
            }
        }
    }

    /// <summary>
    /// A model stays visible while it is enabled or selected. Disabling it drops it from
    /// ActiveItems and leaves only its selected masks visible. Enabling it re-adds it and shows its
    /// masks in mask mode when mask data is on. Intersections are rechecked because the set of
    /// visible models has changed.
    /// </summary>
    private void UpdateItemsVisibilityOnIsEnabledChanged(EntityAssembly item)
    {
        _auraViewportManager.SetVisibility(item.EntityModel.Entity, item.IsEnabled || item.IsSelected);
        if (!item.IsEnabled)
        {
            if (ActiveItems.Contains(item))
            {
                ActiveItems.Remove(item);
            }

            item.MaskRulesExt.ForEach(a => _auraViewportManager.SetVisibility(a.EntityModel.Entity, a.IsSelected));
        }
        else
        {
            if (!ActiveItems.Contains(item))
            {
                ActiveItems.Add(item);
            }

            item.MaskRulesExt.ForEach(a =>
                    _auraViewportManager.SetVisibility(a.EntityModel.Entity,
                        GlobalVariables.CurrentMaskMode == MaskMode.MASK_MODE && item.EnableMaskData));
        }

        _auraViewportManager.CheckIntersections();
    }

    /// <summary>
    /// Removes the selected models with their masks and the selected masks from the graphic panel
    /// and from the items collection.
    /// </summary>
    public void RemoveInteractiveItems()
    {
        // Models go first, each together with its own masks, and then any masks selected on their
        // own.
        RemoveItems(InteractiveItems);
        RemoveMasks(InteractiveMasks);
    }

    /// <summary>
    /// Iterates over a copy because the argument may be InteractiveItems or _items itself, and both
    /// shrink inside the loop. Each model's masks are removed while the model is still in _items,
    /// because RemoveMask finds the parent there. Only one ModelsChanged is raised for the whole
    /// batch.
    /// </summary>
    private void RemoveItems(IList<EntityAssembly> entities)
    {
        if (entities.Count == 0)
        {
            return;
        }

        foreach (var item in entities.ToList())
        {
            RemoveMasks(item.MaskRulesExt);
            _items.Remove(item);
            ActiveItems.Remove(item);
            InteractiveItems.Remove(item);
            // Disposal comes last, after the assembly has left every collection and its entity has
            // left the viewport.
            item.Dispose();
        }

        ModelsChanged?.Invoke(this, null);
    }

    /// <summary>
    /// Sets the flag only on unselected items. Each change goes through the property handler, which
    /// adds the item to InteractiveItems.
    /// </summary>
    public void SelectAll()
    {
        _items.ForEach(a =>
        {
            if (!a.IsSelected)
            {
                a.IsSelected = true;
            }
        });
    }

    /// <summary>
    /// Only Add and Remove actions are handled, which is why ClearAll removes items one at a time.
    /// On Add, each assembly is hooked, added to ActiveItems if enabled, placed in the viewport
    /// with matching visibility, and given the standard material. On Remove, the hook, the active
    /// entry and the viewport entity are dropped.
    /// </summary>
    private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
    {
        if (args.Action == NotifyCollectionChangedAction.Add)
        {
            foreach (var item in args.NewItems)
            {
                EntityAssembly a = (EntityAssembly)item;
                ((BaseSettings)a).PropertyChanged += ItemOnPropertyChanged;
                if (!ActiveItems.Contains(a) && a.IsEnabled)
                {
                    ActiveItems.Add(a);
                }

                _auraViewportManager.AddPartEntity(a.EntityModel.Entity);
                _auraViewportManager.SetVisibility(a.EntityModel.Entity, a.IsEnabled);

                SetMaterialToItem(a.EntityModel);
            }

            // The intersection check is skipped during LoadModels batches and while file work
            // units are still queued, so it runs once after the last model instead of once per
            // model.
            if (!_blockCheckIntersections && _workUnits.Count == 0)
            {
                _auraViewportManager.CheckIntersections();
            }
        }

        if (args.Action == NotifyCollectionChangedAction.Remove)
        {
            foreach (var item in args.OldItems)
            {
                EntityAssembly a = (EntityAssembly)item;
                ((BaseSettings)a).PropertyChanged -= ItemOnPropertyChanged;

                if (ActiveItems.Contains(a))
                {
                    ActiveItems.Remove(a);
                }

                _auraViewportManager.RemoveModelEntity(a.EntityModel.Entity);
            }

            if (!_blockCheckIntersections && _workUnits.Count == 0)
            {
                _auraViewportManager.CheckIntersections();
            }
        }

        // Forwards the original sender and arguments, so subscribers see _items as the sender.
        ItemsChanged?.Invoke(sender, args);
    }

    public event NotifyCollectionChangedEventHandler ItemsChanged = (a, b) => { };

    /// <summary>
    /// While true, the next model the user selects receives all currently selected models as masks
    /// (see UpdateInteractiveItems).
    /// </summary>
    public bool IsMaskSelectActive
    {
        get => _isMaskSelectMackMode;
        set
        {
            _isMaskSelectMackMode = value;
            OnPropertyChanged(nameof(IsMaskSelectActive));
        }
    }

    /// <summary>
    /// Opens a file dialog and returns chosen file paths.
    /// </summary>
    /// <returns>Chosen file paths.</returns>
    public (bool, string[]) OpenModelDialog()
    {
        (bool? res, string[] paths) = DialogHelper.OpenFileDialog(_settingsManager.ModelDirectory,
            LocalizationProvider.Instance.GetString("Common", "ModelFilter"), true);

        // A null dialog result counts as cancel. The first chosen file's folder becomes the next
        // starting directory.
        if (res ?? false)
        {
            _settingsManager.ModelDirectory = Path.GetDirectoryName(paths?.FirstOrDefault());
            return (true, paths);
        }

        return (false, null);
    }

    /// <summary>
    /// The method inits all models that needs to be opened and sends them to graphic panel.
    /// </summary>
    /// <param name="paths">Paths of chosen drawings.</param>
    public void OpenModels(string[] paths)
    {
        // The queue is rebuilt for each call. Every supported extension, compared in lower case,
        // becomes one reader work unit. An unsupported file sets the error status, but the other
        // files are still queued.
        _workUnits.Clear();
        _setFileStatus(FileStatus.OPENING_MODEL);

        foreach (var path in paths)
        {
            string extension = Path.GetExtension(path).ToLower();

            if (extension == ".stl")
            {
                ReadSTL mainModel = new ReadSTL(path);
                _workUnits.Add(mainModel);
            }
            else if (extension == ".step" || extension == ".stp")
            {
                ReadSTEP mainModel = new ReadSTEP(path);
                _workUnits.Add(mainModel);
            }
            else if (extension == ".obj")
            {
                ReadOBJ mainModel = new ReadOBJ(path);
                _workUnits.Add(mainModel);
            }
            else
            {
                _setFileStatus(FileStatus.ERROR);
            }
        }

        CheckAndAddFirstModelInList();
    }

    /// <summary>
    /// Hands the viewport one work unit at a time. OnModelAdded calls back here, so each
    /// ModelsAdded event dispatches the next file. When nothing is left, which also happens at once
    /// if no file was supported, it asks for the import options, finalises the loaded models,
    /// checks intersections and reports completion.
    /// </summary>
    private void CheckAndAddFirstModelInList()
    {
        var itemsCount = _workUnits.Count;
        if (itemsCount == 0)
        {
            var (prepareForPrinting, moveBelowZero) = DialogHelper.OpenModelImportConfirmationDialog();
            _auraViewportManager.LoadAndRenderImportedModels(prepareForPrinting, moveBelowZero);
            CheckIntersections();
            _setFileStatus(FileStatus.OPENING_MODEL_COMPLETE);
        }
        else if (itemsCount > 0)
        {
            _auraViewportManager.AddWorkUnit(_workUnits.FirstOrDefault(), WorkerType.LOAD_MODEL);
            // The unit is removed only after it has been passed on. Until the last one has been
            // taken, OnItemsCollectionChanged sees a non-empty queue and skips its intersection
            // check.
            _workUnits.RemoveAt(0);
        }
    }

    public void ExportModel(Entity entity, string path)
    {
        _auraViewportManager.SaveToStl(entity, path);
    }

    /// <summary>
    /// Replaces every current model with the given entities. A null list leaves the scene
    /// untouched. Per-item intersection checks are suppressed during the batch and run once at the
    /// end.
    /// </summary>
    public void LoadModels(IList<EntityWithLayupData> entityLayupDatas)
    {
        if (entityLayupDatas == null)
        {
            return;
        }

        // Passes _items itself. RemoveItems iterates over a copy, so removing from the live
        // collection is allowed.
        RemoveItems(_items);
        _blockCheckIntersections = true;
        foreach (var entityLayup in entityLayupDatas)
        {
            var assembly = new EntityAssembly(entityLayup, _auraViewportManager.GetFirstLayer());
            AddModelData(assembly);
        }

        _blockCheckIntersections = false;
        _auraViewportManager.CheckIntersections();
        ModelsChanged?.Invoke(this, null);
    }

    /// <summary>
    /// Requires premium. The user picks an archive, which is extracted to a folder. The JSON
    /// manifest in that folder lists the model and mask files, which are loaded asynchronously and
    /// turned into assemblies with their layup rules and masks, added, and placed. Any failure
    /// along the way shows a message and sets the error status. The extracted folder is deleted in
    /// every case.
    /// </summary>
    public async Task ImportModelsFromFormflowFile()
    {
        if (!_licenseManager.HasPremium)
        {
            MessageBox.Show(LocalizationProvider.Instance.GetString("Common", "ModelsImportErrorPremium"),
                LocalizationProvider.Instance.GetString("Common", "ModelsOpeningExceptionCaption"), MessageBoxButton.OK,
                MessageBoxImage.Error);
            return;
        }

        var openFileDialog = new OpenFileDialog
        {
            InitialDirectory = _settingsManager.ImportModelsDirectory,
            Filter = LocalizationProvider.Instance.GetString("Common", "ImportModelsFilter")
        };
        if (!(openFileDialog.ShowDialog() ?? false))
        {
            return;
        }

        // Starting empty means that if extraction never ran, the finally block finds no directory
        // and deletes nothing.
        string path = string.Empty;
        _setFileStatus(FileStatus.IMPORT_MODELS);
        try
        {
            var entityHelper = new EntityHelper(new FileService(), new EntityLoaderService());

            _settingsManager.ImportModelsDirectory = Path.GetDirectoryName(openFileDialog.FileName);
            // The returned folder is used both to resolve the manifest's file paths and for the
            // cleanup in finally.
            path = SettingsSerializer.ExtractFFAura(openFileDialog.FileName);

            (var models, var paths) = GetEntitiesFromFiles(path);
            List<(string, Entity[])> allEntities = await entityHelper.LoadEntitiesAsync(paths);
            var entitiesForAssembly = GetEntityAssemblyFromModelsInputData(models.Models, allEntities, path);
            // AddModelData also registers each assembly's masks, which were attached to it during
            // construction.
            entitiesForAssembly.ForEach(AddModelData);
            PutModelsOnPositions(entitiesForAssembly, entityHelper);
        }
        catch (Exception)
        {
            MessageBox.Show(LocalizationProvider.Instance.GetString("Common", "ModelsOpeningExceptionText"),
                LocalizationProvider.Instance.GetString("Common", "ModelsOpeningExceptionCaption"), MessageBoxButton.OK,
                MessageBoxImage.Error);
            _setFileStatus(FileStatus.ERROR);
        }
        finally
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }

        _setFileStatus(FileStatus.IMPORT_MODELS_COMPLETE);
    }


    /// <summary>
    /// A saved start transformation is applied to a model and its masks together, so the masks keep
    /// their alignment. Each assembly is then centered on the table with its masks.
    /// </summary>
    private void PutModelsOnPositions(List<EntityAssembly> models, EntityHelper entityHelper)
    {
        foreach (var entityAssembly in models)
        {
            if (entityAssembly.EntityModel.StartTransformation != null)
            {
                ModelTransformation transformation = entityAssembly.EntityModel.StartTransformation;
                List<Entity> entitiesForTransformation = new List<Entity>
                {
                    entityAssembly.EntityModel.Entity,
                };
                entitiesForTransformation.AddRange(
                    entityAssembly.MaskRulesExt.Select(a => a.EntityModel.Entity));
                entityHelper.TransformEntities(entitiesForTransformation.ToArray(), transformation.Mirror,
                    transformation.Rotation, transformation.Scale, transformation.Translation);
            }

            _auraViewportManager.PutEntityAndMasksToTableCenter(entityAssembly.EntityModel.Entity,
                entityAssembly.MaskRulesExt.Select(a => a.EntityModel.Entity).ToList());
        }
    }

    /// <summary>
    /// The first .json file in the folder is read as the manifest. Model and mask entries without a
    /// file path are skipped. Every path is resolved through CombineInsideFolder, so a path that
    /// leaves the folder aborts the import.
    /// </summary>
    private (ModelsInputData, List<string>) GetEntitiesFromFiles(string path)
    {
        string[] modelsFiles = Directory.GetFiles(path);
        string modelsFile = modelsFiles.FirstOrDefault(a => a.EndsWith(".json"));
        ModelsInputData modelsInputData =
            JsonConvert.DeserializeObject<ModelsInputData>(File.ReadAllText(modelsFile),
                new JsonSerializerSettings { ContractResolver = new CustomContractResolver() });

        List<string> paths = new List<string>();
        paths.AddRange(
            modelsInputData.Models.Where(a => a.Filepath != null).Select(a => CombineInsideFolder(path, a.Filepath)));
        paths.AddRange(modelsInputData.Models.Where(a => a.Masks != null)
            .SelectMany(a => a.Masks).Where(a => a.Filepath != null)
            .Select(a => CombineInsideFolder(path, a.Filepath)));

        return (modelsInputData, paths);
    }

    /// <summary>
    /// Accepts a relative path only if its full form stays under the folder. The separator is
    /// appended to the base so that a sibling such as "C:\tmp\ex2" does not pass as being inside
    /// "C:\tmp\ex". For example, "..\evil.stl" under "C:\tmp\ex" resolves to "C:\tmp\evil.stl" and
    /// throws. The un-normalised combined string is returned because the later lookups build their
    /// keys with the same Path.Combine.
    /// </summary>
    private static string CombineInsideFolder(string folder, string relativePath)
    {
        string combined = Path.Combine(folder, relativePath);
        string baseFull = Path.TrimEndingDirectorySeparator(Path.GetFullPath(folder)) + Path.DirectorySeparatorChar;
        string full = Path.GetFullPath(combined);
        if (!full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
        {
            throw new InvalidDataException("Model file path points outside of the extracted folder.");
        }

        return combined;
    }

    /// <summary>
    /// A model file can yield several entities, and each one becomes its own assembly with its own
    /// copies of the layup rules and masks. The lookup key is Path.Combine of the folder and the
    /// file path, the same string used when loading. Single throws if that key is not found or
    /// appears twice, and the import's catch handles it.
    /// </summary>
    private List<EntityAssembly> GetEntityAssemblyFromModelsInputData(
        List<ModelInputData> modelsInputDatas, List<(string, Entity[])> allEntities, string path)
    {
        List<EntityAssembly> result = new List<EntityAssembly>();
        foreach (var modelInputData in modelsInputDatas)
        {
            foreach (var entity in allEntities.Single(a => a.Item1 == Path.Combine(path, modelInputData.Filepath))
                         .Item2)
            {
                var assembly = new EntityAssembly(
                    new EntityModel(entity, Path.GetFileNameWithoutExtension(modelInputData.Filepath),
                        ModelType.USER_MODEL,
                        _auraViewportManager.GetFirstLayer(), modelInputData.Transformation),
                    true, false, enabledLayupData: modelInputData.LayupRules.TrueAny(), enableMaskData: modelInputData.Masks.TrueAny());

                result.Add(assembly);

                if (modelInputData.LayupRules != null)
                {
                    List<LayupRule> layupRuleExts =
                        GetLayupRulesExtFromLayupRules(modelInputData.LayupRules, ((BaseSettings)assembly).GUID);
                    assembly.SetLayupRules(layupRuleExts);
                }

                if (modelInputData.Masks != null)
                {
                    List<MaskRuleExt> masksForModel =
                        GetMasksFromMaskInputData(modelInputData.Masks, allEntities, ((BaseSettings)assembly).GUID, path);
                    // The masks go only into the assembly's own list here. They reach _masks and
                    // the viewport later, through AddModelData.
                    assembly.MaskRulesExt.AddRange(masksForModel);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Priorities are normalised before any mask is built. All entities loaded from one mask file
    /// share that file's priority, while i counts every mask entity created across all the files.
    /// </summary>
    private List<MaskRuleExt> GetMasksFromMaskInputData(List<MaskInputData> masksInputData,
        List<(string, Entity[])> allEntities, Guid parentGuid, string path)
    {
        List<MaskRuleExt> result = new List<MaskRuleExt>();
        int i = 0;
        SetPriorityToMaskInputData(masksInputData);
        foreach (var maskInputData in masksInputData)
        {
            foreach (var entity in allEntities.Single(a => a.Item1 == Path.Combine(path, maskInputData.Filepath))
                         .Item2)
            {
                MaskRuleExt mask = new MaskRuleExt(
                    new EntityModel(entity, Path.GetFileNameWithoutExtension(maskInputData.Filepath),
                        ModelType.USER_MODEL,
                        _auraViewportManager.GetFirstLayer()), i, maskInputData.MaskRule.Priority,
                    maskInputData.MaskRule, parentGuid, false);
                result.Add(mask);
                i++;
            }
        }

        return result;
    }

    /// <summary>
    /// Renumbers the rules in place to 1..n with no gaps or duplicates, keeping their relative
    /// order. For each target priority it either takes the first rule already at that value and
    /// bumps any duplicates up by one, or, if none has it, pulls down the rule with the lowest
    /// remaining value. Example: [1, 1, 5] gives p=1 taking the first 1 and bumping the other to 2,
    /// p=2 taking that rule, and p=3 pulling 5 down to 3, for a result of [1, 2, 3].
    /// </summary>
    private void SetPriorityToMaskInputData(List<MaskInputData> masksInputData)
    {
        List<MaskInputData> masksForChange = new List<MaskInputData>(masksInputData);
        for (int currentPriority = 1; currentPriority < int.MaxValue; currentPriority++)
        {
            var maskWithPriority = masksForChange.FirstOrDefault(a => a.MaskRule.Priority == currentPriority);
            if (maskWithPriority == null)
            {
                int minPriority = masksForChange.Min(a => a.MaskRule.Priority);
                var maskWithMinPriority =
                    masksForChange.First(a => a.MaskRule.Priority == minPriority);
                maskWithMinPriority.MaskRule.Priority = currentPriority;
                masksForChange.Remove(maskWithMinPriority);
            }
            else
            {
                masksForChange.Remove(maskWithPriority);
                // A bumped duplicate may now collide with the next value. That collision is
                // resolved in the next iteration, so [1, 1, 2] ends as [1, 2, 3].
                masksForChange.Where(a => a.MaskRule.Priority == currentPriority).ForEach(a =>
                {
                    a.MaskRule.Priority++;
                });
            }

            if (masksForChange.Count == 0)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Produces copies bound to the parent GUID, so imported rules are not shared with the manifest
    /// objects.
    /// </summary>
    private List<LayupRule> GetLayupRulesExtFromLayupRules(List<LayupRule> layupRules, Guid parentGuid)
    {
        List<LayupRule> result = new List<LayupRule>();
        foreach (var layupRule in layupRules)
        {
            LayupRule lr = new LayupRule(layupRule, parentGuid);
            result.Add(lr);
        }

        return result;
    }

    public void CheckIntersections()
    {
        _auraViewportManager.CheckIntersections();
    }

    /// <summary>
    /// Clears both mask and model collections.
    /// </summary>
    public void ClearAll()
    {
        // Removes one element at a time from the end so that each Remove event fires, unhooking
        // the element and deleting its viewport entity. Masks are cleared before models.
        for (var i = _masks.Count - 1; i >= 0; i--)
        {
            _masks.Remove(_masks[i]);
        }

        for (var i = _items.Count - 1; i >= 0; i--)
        {
            _items.Remove(_items[i]);
        }

        InteractiveMasks.Clear();
        InteractiveItems.Clear();
        ActiveItems.Clear();
    }

    /// <summary>
    /// Lets callers raise ModelsChanged after changes this class cannot observe itself.
    /// </summary>
    public void ModelChangedExecute()
    {
        ModelsChanged?.Invoke(this, null);
    }

    public event EventHandler ModelsChanged;

    /// <summary>
    /// Handles the new and old items of any change action. A new mask is visible if its parent has
    /// mask data and mask mode is on, or if the mask is selected (&amp;&amp; binds tighter than
    /// ||). The parent must already be in _items, because its EnableMaskData is read here.
    /// </summary>
    private void OnMasksCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
    {
        if (args.NewItems != null && args.NewItems.Count > 0)
        {
            foreach (var newItem in args.NewItems)
            {
                MaskRuleExt mask = (MaskRuleExt)newItem;
                ((BaseSettings)mask).PropertyChanged += MaskOnPropertyChanged;

                EntityAssembly assembly = GetMaskParent(mask);

                _auraViewportManager.AddMaskEntity(mask.EntityModel, mask.LayerIndex,
                    assembly.EnableMaskData && GlobalVariables.CurrentMaskMode == MaskMode.MASK_MODE ||
                    mask.IsSelected);
            }
        }

        if (args.OldItems != null && args.OldItems.Count > 0)
        {
            foreach (var oldItem in args.OldItems)
            {
                MaskRuleExt mask = (MaskRuleExt)oldItem;
                ((BaseSettings)mask).PropertyChanged -= MaskOnPropertyChanged;

                _auraViewportManager.RemoveMaskEntity(mask.EntityModel.Entity);
            }
        }
    }

    /// <summary>
    /// Iterates over a copy because the argument may be InteractiveMasks or an assembly's
    /// MaskRulesExt, and both shrink during the loop. The mask leaves _masks, and with it the
    /// viewport, before RemoveMask detaches it from its parent.
    /// </summary>
    private void RemoveMasks(ICollection<MaskRuleExt> entities)
    {
        if (entities.Count == 0)
        {
            return;
        }

        foreach (var item in entities.ToList())
        {
            _masks.Remove(item);
            RemoveMask(item);
            InteractiveMasks.Remove(item);
        }

        ModelsChanged?.Invoke(this, null);
    }

    /// <summary>
    /// Removes mask from its parent assembly and shifts the priorities of the following masks.
    /// </summary>
    /// <param name="mask">The mask to be removed.</param>
    public void RemoveMask(MaskRuleExt mask)
    {
        // Every mask ranked after the removed one moves up by one. For example, removing priority
        // 2 from 1, 2, 3 leaves 1 and 2. The parent must still be in _items.
        EntityAssembly assembly = GetMaskParent(mask);
        var updatePriority = assembly.MaskRulesExt.Where(a => a.Priority > mask.Priority);
        foreach (var maskForUpdate in updatePriority)
        {
            maskForUpdate.Priority--;
        }

        assembly.RemoveMask(mask);
    }

    private EntityAssembly GetMaskParent(MaskRuleExt mask)
    {
        // Returns null when no assembly has the mask's parent GUID, and throws if two assemblies
        // share that GUID.
        return _items.SingleOrDefault(a => ((BaseSettings)a).GUID == mask.ParentGUID);
    }

    /// <summary>
    /// Swaps ranks with the mask one place above. For example, a mask at 3 and its neighbour at 2
    /// become 2 and 3, and Move(1, 2) then moves the neighbour from index 1 to index 2 so the list
    /// order matches again. A mask already at priority 1 has no neighbour above, and Single throws.
    /// </summary>
    public void UpPriorityToMask(MaskRuleExt mask)
    {
        var assembly = GetMaskParent(mask);
        MaskRuleExt upMask = assembly.MaskRulesExt.Single(a => a.Priority == mask.Priority - 1);
        upMask.Priority++;
        mask.Priority--;
        assembly.MaskRulesExt.Move(mask.Priority - 1, upMask.Priority - 1);
    }

    /// <summary>
    /// The mirror of UpPriorityToMask. A mask at 2 and its neighbour at 3 become 3 and 2, and
    /// Move(2, 1) moves the neighbour from index 2 to index 1. The last mask has no neighbour
    /// below, and Single throws.
    /// </summary>
    public void DownPriorityToMask(MaskRuleExt mask)
    {
        var assembly = GetMaskParent(mask);
        MaskRuleExt downMask = assembly.MaskRulesExt.Single(a => a.Priority == mask.Priority + 1);
        downMask.Priority--;
        mask.Priority++;
        assembly.MaskRulesExt.Move(mask.Priority - 1, downMask.Priority - 1);
    }

    public bool IsMaxPriority(MaskRuleExt mask)
    {
        var assembly = GetMaskParent(mask);
        // The highest rank among the parent's masks, which is the last place in its list.
        var maxPriority = assembly.MaskRulesExt.Max(a => a.Priority);
        return mask.Priority == maxPriority;
    }

    /// <summary>
    /// Selecting a mask highlights it, deselects masks that belong to other parents so the mask
    /// selection stays within one assembly, adds it to InteractiveMasks and clears model selection.
    /// Deselecting a mask hides it unless its parent is enabled with mask data on. Any other
    /// property change on a mask of an enabled, mask-enabled assembly re-raises ActiveItems so
    /// bound views refresh.
    /// </summary>
    private void MaskOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        var item = sender as MaskRuleExt;
        if (item == null)
        {
            throw new Exception();
        }

        if (e.PropertyName == nameof(MaskRuleExt.IsSelected))
        {
            _auraViewportManager.SetMaskSelection(item.EntityModel.Entity, item.IsSelected);
            if (item.IsSelected)
            {
                if (InteractiveMasks.Count > 0)
                {
                    InteractiveMasks.Where(a => !a.ParentGUID.Equals(item.ParentGUID)).ToList().ForEach(a => a.IsSelected = false);
                }

                InteractiveMasks.Add(item);
                if (InteractiveItems.Count > 0)
                {
                    DeselectAllItems();
                }
            }
            else
            {
                EntityAssembly assembly = GetMaskParent(item);
                if (!assembly.IsEnabled || !assembly.EnableMaskData)
                {
                    _auraViewportManager.SetVisibility(item.EntityModel.Entity, false);
                }

                InteractiveMasks.Remove(item);
            }
        }
        else if (ActiveItems
            .Where(a => a.EnableMaskData && a.IsEnabled).SelectMany(a => a.MaskRulesExt)
            .Any(a => a == sender))
        {
            OnPropertyChanged(nameof(ActiveItems));
        }
    }

    /// <summary>
    /// Deselects all masks in the items collection for masking.
    /// </summary>
    public void DeselectAllMasks()
    {
        // Each change runs MaskOnPropertyChanged, which removes the mask from InteractiveMasks and
        // restores its visibility.
        _masks.ForEach(a => a.IsSelected = false);
    }

    /// <summary>
    /// The mode is stored globally first, because the recolouring and the visibility rules
    /// throughout this class read GlobalVariables.CurrentMaskMode.
    /// </summary>
    public void SetMode(MaskMode maskMode)
    {
        GlobalVariables.CurrentMaskMode = maskMode;
        SetAllModelsColorAndTransparent();
        _auraViewportManager.CheckIntersections();
    }

    /// <summary>
    /// Gives every active model its standard material and recolours its masks. The flag passed is
    /// true when the model is enabled with mask data outside standard mode, or when the mask is
    /// selected. Masks hidden for a running manipulator action are skipped so they stay hidden.
    /// Disabled models are not in ActiveItems and are left as they are.
    /// </summary>
    private void SetAllModelsColorAndTransparent()
    {
        foreach (var activeItem in ActiveItems)
        {
            _auraViewportManager.SetStandardMaterialForEntity(activeItem.EntityModel.Entity);
            foreach (var mask in activeItem.MaskRulesExt)
            {
                if (_additionalEntitiesForAction.Contains(mask))
                {
                    continue;
                }

                _auraViewportManager.SetEntityColor(mask.EntityModel, mask.LayerIndex,
                    activeItem.EnableMaskData && activeItem.IsEnabled &&
                    GlobalVariables.CurrentMaskMode != MaskMode.STANDARD_MODE || mask.IsSelected);
            }
        }

        _auraViewportManager.Focus();
    }

    public void ObjectManipulatorResizeApply()
    {
        _auraViewportManager.ObjectManipulatorApply();
    }


    /// <summary>
    /// Hides the masks of the selected models and stores the selected entity models and their
    /// lowest bottom Z for PutResizeModelsOnInitZ. It returns the size of their combined bounding
    /// box. For example, two boxes spanning X 0–10 and 5–20 give a width of 20. With nothing
    /// selected, GetItemsForManipulator throws.
    /// </summary>
    public (double, double, double) ResizeOnLoad()
    {
        SetAdditionalEntitiesForAction();
        _resizeEntities = GetModelItemsForManipulator();
        _initResizeZ = GetItemsForManipulator().Min(a => a.BoxMin.Z);

        double tableX;
        double tableY;
        double tableZ;
        if (_resizeEntities.Count == 1)
        {
            tableX = _resizeEntities[0].Entity.BoxSize.X;
            tableY = _resizeEntities[0].Entity.BoxSize.Y;
            tableZ = _resizeEntities[0].Entity.BoxSize.Z;
        }
        else
        {
            var minX = _resizeEntities.Min(a => a.Entity.BoxMin.X);
            var maxX = _resizeEntities.Max(a => a.Entity.BoxMax.X);
            var minY = _resizeEntities.Min(a => a.Entity.BoxMin.Y);
            var maxY = _resizeEntities.Max(a => a.Entity.BoxMax.Y);
            var minZ = _resizeEntities.Min(a => a.Entity.BoxMin.Z);
            var maxZ = _resizeEntities.Max(a => a.Entity.BoxMax.Z);
            tableX = maxX - minX;
            tableY = maxY - minY;
            tableZ = maxZ - minZ;
        }

        return (tableX, tableY, tableZ);
    }

    public void ResizeOnUnload()
    {
        UnsetAdditionalEntitiesForAction();
    }

    /// <summary>
    /// The manipulator is centred on the selection's bounding box and moves the selected entities
    /// together with their masks.
    /// </summary>
    public void ConfigureObjectManipulatorForResize()
    {
        _auraViewportManager.ConfigureObjectManipulatorForResize(GetItemOrigin(), GetAllEntitiesForManipulator());
    }

    /// <summary>
    /// After resizing, moves the resized entities and their masks so the selection's lowest bottom
    /// returns to the Z recorded in ResizeOnLoad.
    /// </summary>
    public void PutResizeModelsOnInitZ()
    {
        MoveOnZWithMasks(_resizeEntities, _initResizeZ);
        _auraViewportManager.CheckIntersections();
    }

    #region rotation

    /// <summary>
    /// Holds the entity models captured by ResizeOnLoad, together with the lowest bottom Z recorded
    /// at the same time.
    /// </summary>
    private IList<EntityModel> _resizeEntities;
    private double _initResizeZ;
    private IList<EntityModel> _rotationEntities;
    /// <summary>
    /// Maps each rotated entity model to the rotation accumulated since RotationOnLoad. It starts
    /// at identity and is composed by ApplyRotation and CancelRotation.
    /// </summary>
    private Dictionary<EntityModel, Transformation> _rotationData;

    /// <summary>
    /// Both position maps hold bottom-centre points, the box centre in X and Y at BoxMin.Z, for
    /// each rotated entity model.
    /// </summary>
    private Dictionary<EntityModel, Point3D> _startPositions;
    private Dictionary<EntityModel, Point3D> _currentPositions;
    private double _initRotationZ;

    /// <summary>
    /// Valid only after InitRotationMode, because _rotationEntities is null before that.
    /// </summary>
    public int RotationItemsCount => _rotationEntities.Count;

    /// <summary>
    /// With models selected, the rotated set also holds their masks. The recorded Z, however, is
    /// taken from the selected models alone.
    /// </summary>
    public void InitRotationMode()
    {
        _rotationEntities = GetAllModelEntitiesForManipulator();
        _initRotationZ = GetItemsForManipulator().Min(a => a.BoxMin.Z);
    }

    public void ConfigureObjectManipulatorForRotate()
    {
        _auraViewportManager.ConfigureObjectManipulatorForRotate(GetItemOrigin(),
            GetAllEntitiesForManipulator());
    }


    /// <summary>
    /// The order matters. The entity list must exist before the positions and rotation data are
    /// built from it, and the dictionaries must exist before UpdatePosition, which does nothing
    /// when they are null.
    /// </summary>
    public void RotationOnLoad()
    {
        InitRotationMode();
        SetAdditionalEntitiesForAction();
        CreateRotationPositions();
        UpdateRotateStartPosition();
        UpdateRotateCurrentPosition();
        CreateRotationData();
        
    }

    public ObjectManipulator GetObjectManipulatorForRotate()
    {
        ObjectManipulator om = _auraViewportManager.GetObjectManipulator();
        _auraViewportManager.Focus();
        return om;
    }

    public void OnUnloadRotation()
    {
        // Hands each entity the rotation accumulated in this session. The null check covers an
        // unload that happens without a load.
        _rotationEntities?.ForEach(a => a.UpdateInitRotationData(_rotationData[a]));
        UnsetAdditionalEntitiesForAction();
    }

    /// <summary>
    /// Composes the manipulator's current transform into every record before it is applied. The
    /// manipulator is then reset to identity, so the next drag is measured from zero and is not
    /// counted twice.
    /// </summary>
    public void ApplyRotation()
    {
        foreach (var entityModel in _rotationEntities)
        {
            UpdateRotationData(entityModel, _auraViewportManager.GetObjectManipulatorTransformation());
        }
        
        _auraViewportManager.ObjectManipulatorApply();
        _auraViewportManager.SetObjectManipulatorTransformation(Transformation.CreateIdentity());
    }

    private void UpdateRotationData(EntityModel item, Transformation newRotation)
    {
        // The newest transform is multiplied on the left of the stored one.
        _rotationData[item] = newRotation * _rotationData[item];
    }


    public void ResetCurrentPosition()
    {
        ResetPosition(_currentPositions);
    }

    /// <summary>
    /// With models selected, each model's bottom centre is moved to its stored point, and its masks
    /// are shifted by the same offset so they stay aligned. Mask entries in the map match no
    /// assembly and are skipped, because they move with their parent. With only masks selected,
    /// each entry is moved straight to its point.
    /// </summary>
    public void ResetPosition(Dictionary<EntityModel, Point3D> positions)
    {
        if (HasInteractiveItems)
        {
            foreach (var position in positions)
            {
                var item = InteractiveItems.SingleOrDefault(a => a.EntityModel == position.Key);
                if (item == null)
                {
                    continue;
                }

                // The model's centre is read before it is moved, so delta is the distance the
                // model actually travels.
                Point3D itemCenter = new Point3D(
                    item.EntityModel.Entity.BoxMin.X + item.EntityModel.Entity.BoxSize.X / 2,
                    item.EntityModel.Entity.BoxMin.Y + item.EntityModel.Entity.BoxSize.Y / 2,
                    item.EntityModel.Entity.BoxMin.Z);
                Point3D positionPoint = position.Value;
                var entity = position.Key;
                _auraViewportManager.ShiftBoxToPosition(entity.Entity, positionPoint);
                var delta = positionPoint - itemCenter;
                foreach (var mask in item.MaskRulesExt)
                {
                    var maskEntity = mask.EntityModel.Entity;
                    itemCenter = new Point3D(
                        maskEntity.BoxMin.X + maskEntity.BoxSize.X / 2,
                        maskEntity.BoxMin.Y + maskEntity.BoxSize.Y / 2,
                        maskEntity.BoxMin.Z);
                    // Each mask keeps its offset from the model by moving by the same delta from
                    // its own bottom centre.
                    positionPoint = itemCenter + delta;
                    _auraViewportManager.ShiftBoxToPosition(maskEntity, positionPoint);
                }
            }
        }
        else if (HasInteractiveMasks)
        {
            foreach (var position in positions)
            {
                var positionPoint = position.Value;
                var entity = position.Key;
                _auraViewportManager.ShiftBoxToPosition(entity.Entity, positionPoint);
            }
        }
    }

    public void UpdateRotateStartPosition()
    {
        UpdatePosition(_startPositions);
    }

    public void UpdateRotateCurrentPosition()
    {
        UpdatePosition(_currentPositions);
    }

    /// <summary>
    /// Records or overwrites each rotated entity's bottom centre. For example, BoxMin (2, 4, 1)
    /// with BoxSize (6, 2, 3) gives (5, 5, 1). A null map is ignored.
    /// </summary>
    private void UpdatePosition(IDictionary<EntityModel, Point3D> positions)
    {
        if (positions == null) return;
        _rotationEntities.ForEach(a =>
        {
            Point3D point = new Point3D(a.Entity.BoxMin.X + a.Entity.BoxSize.X / 2,
                a.Entity.BoxMin.Y + a.Entity.BoxSize.Y / 2, a.Entity.BoxMin.Z);
            if (positions.ContainsKey(a))
            {
                positions[a] = point;
            }
            else
            {
                positions.Add(a, point);
            }
        });
    }
    
    /// <summary>
    /// The offset is measured from the selection's current lowest bottom. Because the rotated set
    /// includes masks, they move by the same delta.
    /// </summary>
    public void PutRotateModelsOnInitZ()
    {
        MoveOnZ(_rotationEntities, _initRotationZ);
    }

    /// <summary>
    /// CANCEL undoes the rotation accumulated in this session, and RESET undoes the entity's
    /// initial rotation data. Each rotation is reduced to an axis and an angle and applied with the
    /// opposite sign. Near-zero angles (below 0.0001) and invalid or zero axes are skipped. An
    /// unknown mode returns before anything changes. After each reversal the stored start positions
    /// are restored, because rotating about the entity moves its box.
    /// </summary>
    public void CancelRotation(CancelRotationMode mode)
    {
        foreach (var item in _rotationEntities)
        {
            Transformation rotationData;
            switch (mode)
            {
                case CancelRotationMode.CANCEL:
                    rotationData = _rotationData[item];
                    break;
                case CancelRotationMode.RESET:
                    rotationData = item.InitRotationData;
                    break;
                default:
                    return;
            }

            if (rotationData == null)
            {
                continue;
            }

            var (axis, angle) = GUIGeometryHelper.CalculateVectorAndAngle(rotationData.Matrix);
            if (!axis.IsValid() || axis.IsZero || Math.Abs(angle) < 0.0001)
            {
                continue;
            }

            // Recording the reverse rotation keeps the record consistent with the geometry. After
            // CANCEL, a pure rotation record composes back to identity.
            UpdateRotationData(item,
                Transformation.CreateRotation(-angle, axis));
            item.Entity.Rotate(-angle, axis);
            item.Entity.Regen();

            ResetPosition(_startPositions);
        }
    }

    public void CreateRotationData()
    {
        _rotationData = new Dictionary<EntityModel, Transformation>();
        foreach (var item in _rotationEntities)
        {
            // A transformation at the origin with the standard axes, that is, identity.
            _rotationData.Add(item, new Transformation(new Point3D(0, 0), Vector3D.AxisX, Vector3D.AxisY,
                Vector3D.AxisZ));
        }
    }

    public void CreateRotationPositions()
    {
        // Recreated empty for each rotation session, so positions from an earlier selection cannot
        // leak in.
        _currentPositions = new Dictionary<EntityModel, Point3D>();
        _startPositions = new Dictionary<EntityModel, Point3D>();
    }

    #endregion

    public void ConfigureObjectManipulatorForRotateEmpty()
    {
        _auraViewportManager.ConfigureObjectManipulatorForRotateEmpty(GetItemOrigin(), GetAllEntitiesForManipulator());
    }

    public void ResetSelectedFace()
    {
        _auraViewportManager.ResetSelectedFace();
    }

    public Plane GetPlaneOnMouseClick(MouseButtonEventArgs e)
    {
        Plane plane = _auraViewportManager.GetPlaneOnMouseClick(e);
        return plane;
    }

    public async Task SelectFaceOnMouseMoveAsync(MouseEventArgs e, CancellationToken token)
    {
        await _auraViewportManager.SelectFaceOnMouseMoveAsync(e, token);
    }

    #region shifting

    /// <summary>
    /// Commits the manipulator's transform, rechecks intersections for the new placement, and then
    /// shows the masks that were hidden for the action.
    /// </summary>
    public void ApplyObjectManipulator()
    {
        _auraViewportManager.ObjectManipulatorApply();
        _auraViewportManager.CheckIntersections();
        UnsetAdditionalEntitiesForAction();
    }

    public ObjectManipulator GetObjectManipulatorForShift()
    {
        // Masks of the selected models are hidden before the manipulator is configured. They are
        // still part of the moved entities, so they travel with their models.
        SetAdditionalEntitiesForAction();
        _auraViewportManager.ConfigureObjectManipulatorForShift(GetItemOriginForShift(), GetAllEntitiesForManipulator());
        return _auraViewportManager.GetObjectManipulator();
    }

    /// <summary>
    /// A shift is anchored at the minimum corner of the selection's combined box, not at its
    /// centre.
    /// </summary>
    private Point3D GetItemOriginForShift()
    {
        var items = GetItemsForManipulator();
        var minX = items.Min(a => a.BoxMin.X);
        var minY = items.Min(a => a.BoxMin.Y);
        var minZ = items.Min(a => a.BoxMin.Z);

        return new Point3D(minX, minY, minZ);
    }

    /// <summary>
    /// An entity counts as resting on the table when its bottom Z is within 0.00001 of zero.
    /// </summary>
    public bool HasInteractiveEntitiesNotOnTheTable()
    {
        foreach (EntityAssembly interactiveItem in InteractiveItems)
        {
            if (Math.Abs(interactiveItem.EntityModel.Entity.BoxMin.Z) > 0.00001)
            {
                return true;
            }
        }

        foreach (var mask in InteractiveMasks)
        {
            if (Math.Abs(mask.EntityModel.Entity.BoxMin.Z) > 0.00001)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Records each selected model's vertical extent, drops the selected models and masks onto the
    /// table, and then moves the layup heights of models with layup data by the same change.
    /// </summary>
    public void PutEntityOnTheTable()
    {
        List<(EntityAssembly, double, double)> assembliesWithPrevBox = new List<(EntityAssembly, double, double)> ();
        SetAssemblyBeforeTransformation(assembliesWithPrevBox);
        foreach (EntityAssembly assembly in InteractiveItems)
        {
            _auraViewportManager.PutEntityOnTable(assembly);
        }

        if (InteractiveMasks.Count > 0)
        {
            foreach (MaskRuleExt mask in InteractiveMasks)
            {
                _auraViewportManager.PutEntityOnTable(mask.EntityModel.Entity);
            }
        }

        UpdateSelfLayupData(assembliesWithPrevBox);

        ModelsChanged?.Invoke(this, null);
    }

    public Transformation GetObjectManipulatorTransformation()
    {
        return _auraViewportManager.GetObjectManipulatorTransformation();
    }

    /// <summary>
    /// Only the masks of selected models are hidden and remembered. When only masks are selected,
    /// the list stays empty.
    /// </summary>
    private void SetAdditionalEntitiesForAction()
    {
        _additionalEntitiesForAction = new List<MaskRuleExt>();
        if (HasInteractiveItems)
        {
            foreach (var assembly in InteractiveItems)
            {
                foreach (var mask in assembly.MaskRulesExt)
                {
                    _auraViewportManager.SetVisibility(mask.EntityModel.Entity, false
                    );
                    _additionalEntitiesForAction.Add(mask);
                }
            }
        }
    }

    /// <summary>
    /// Restores the normal visibility rule for each hidden mask: visible only if its parent is
    /// enabled with mask data in mask mode. The list is then cleared so a later unload has nothing
    /// to restore.
    /// </summary>
    private void UnsetAdditionalEntitiesForAction()
    {
        if (_additionalEntitiesForAction.TrueAny())
        {
            _additionalEntitiesForAction.ForEach(a =>
            {
                EntityAssembly maskParent = GetMaskParent(a);

                _auraViewportManager.SetVisibility(
                    a.EntityModel.Entity, maskParent.IsEnabled && maskParent.EnableMaskData &&
                                             GlobalVariables.CurrentMaskMode == MaskMode.MASK_MODE);
            });
            _additionalEntitiesForAction.Clear();
        }
    }

    /// <summary>
    /// Selected models take precedence over selected masks. Every manipulator action calls this, so
    /// any action with nothing selected throws here.
    /// </summary>
    private IList<Entity> GetItemsForManipulator()
    {
        if (HasInteractiveItems)
        {
            return InteractiveItems.Select(a => a.EntityModel.Entity).ToList();
        }

        if (HasInteractiveMasks)
        {
            return InteractiveMasks.Select(a => a.EntityModel.Entity).ToList();
        }

        throw new Exception("Wrong models for action");
    }

    private IList<EntityModel> GetModelItemsForManipulator()
    {
        if (HasInteractiveItems)
        {
            return InteractiveItems.Select(a => a.EntityModel).ToList();
        }

        if (HasInteractiveMasks)
        {
            return InteractiveMasks.Select(a => a.EntityModel).ToList();
        }

        throw new Exception("Wrong models for action");
    }

    public void ResetObjectManipulator()
    {
        _auraViewportManager.SetObjectManipulatorTransformation(Transformation.CreateIdentity());
        _auraViewportManager.ObjectManipulatorCancel();
        UnsetAdditionalEntitiesForAction();
    }

    public Point3D GetObjectManipulatorPosition()
    {
        return _auraViewportManager.GetObjectManipulatorPosition();
    }

    /// <summary>
    /// For selected models, the list holds all their masks followed by the models themselves, so
    /// the manipulator moves them as one group.
    /// </summary>
    private IList<Entity> GetAllEntitiesForManipulator()
    {
        if (HasInteractiveItems)
        {
            var entitiesForAction = new List<Entity>();
            foreach (var assembly in InteractiveItems)
            {
                entitiesForAction.AddRange(assembly.MaskRulesExt.Select(a => a.EntityModel.Entity));
            }

            entitiesForAction.AddRange(InteractiveItems.Select(a => a.EntityModel.Entity));
            return entitiesForAction;
        }

        if (HasInteractiveMasks)
        {
            return InteractiveMasks.Select(a => a.EntityModel.Entity).ToList();
        }

        throw new Exception("Wrong models for action");
    }

    private IList<EntityModel> GetAllModelEntitiesForManipulator()
    {
        if (HasInteractiveItems)
        {
            var entitiesForAction = new List<EntityModel>();
            foreach (var assembly in InteractiveItems)
            {
                entitiesForAction.AddRange(assembly.MaskRulesExt.Select(a => a.EntityModel));
            }

            entitiesForAction.AddRange(InteractiveItems.Select(a => a.EntityModel));
            return entitiesForAction;
        }

        if (HasInteractiveMasks)
        {
            return InteractiveMasks.Select(a => a.EntityModel).ToList();
        }

        throw new Exception("Wrong models for action");
    }

    /// <summary>
    /// Returns the centre of the selection's combined bounding box. For example, boxes spanning X
    /// 0–10 and 20–30 give x = 15.
    /// </summary>
    private Point3D GetItemOrigin()
    {
        var items = GetItemsForManipulator();
        var itemMaxX = items.Max(a => a.BoxMax.X);
        var itemMinX = items.Min(a => a.BoxMin.X);
        var itemMaxY = items.Max(a => a.BoxMax.Y);
        var itemMinY = items.Min(a => a.BoxMin.Y);
        var itemMaxZ = items.Max(a => a.BoxMax.Z);
        var itemMinZ = items.Min(a => a.BoxMin.Z);
        double x = (itemMaxX - itemMinX) / 2.0 + itemMinX;
        double y = (itemMaxY - itemMinY) / 2.0 + itemMinY;
        double z = (itemMaxZ - itemMinZ) / 2.0 + itemMinZ;

        Point3D origin = new Point3D(x, y, z);
        return origin;
    }

    /// <summary>
    /// The offset comes from the selection's lowest bottom, not from the given models. For example,
    /// a lowest bottom of 2 and a target of 0 give a delta of -2 for every model.
    /// </summary>
    public void MoveOnZ(IList<EntityModel> models, double z)
    {
        var minZ = GetItemsForManipulator().Min(a => a.BoxMin.Z);

        var deltaZ = z - minZ;
        foreach (var entity in models)
        {
            _auraViewportManager.MoveEntityOnDeltaZ(entity.Entity, deltaZ);
        }
    }

    /// <summary>
    /// Also moves the masks of any model that is an assembly's own entity model. Mask entity models
    /// match no assembly and are moved alone.
    /// </summary>
    public void MoveOnZWithMasks(IList<EntityModel> models, double z)
    {
        var minZ = GetItemsForManipulator().Min(a => a.BoxMin.Z);

        var deltaZ = z - minZ;
        foreach (var interactiveEntity in models)
        {
            _auraViewportManager.MoveEntityOnDeltaZ(interactiveEntity.Entity, deltaZ);
            var currentAssembly = _items.FirstOrDefault(a => a.EntityModel.Equals(interactiveEntity));
            if (currentAssembly == null)
            {
                continue;
            }

            currentAssembly.MaskRulesExt.ForEach(a => _auraViewportManager.MoveEntityOnDeltaZ(a.EntityModel.Entity, deltaZ));
        }
    }

    public void UpdateObjectManipulator(Transformation translation)
    {
        _auraViewportManager.SetObjectManipulatorTransformation(translation);
    }

    /// <summary>
    /// Clears the list and then records each selected assembly's bottom and top Z, for
    /// UpdateSelfLayupData to compare against after a transform.
    /// </summary>
    public void SetAssemblyBeforeTransformation(List<(EntityAssembly, double, double)> assembliesBefore)
    {
        assembliesBefore.Clear();
        InteractiveItems.ForEach(a => assembliesBefore.Add((a, a.EntityModel.Entity.BoxMin.Z, a.EntityModel.Entity.BoxMax.Z)));
    }

    #endregion

    #region layup

    /// <summary>
    /// Raised after the sliced layer entities have been added to the viewport.
    /// </summary>
    public event EventHandler Completed;

    private Entity _interactiveEntity;
    /// <summary>
    /// Slice entities keyed by their cut height, filled when the slicing work unit completes and
    /// read by Refresh, HighlightLayer and GetHeight.
    /// </summary>
    private Dictionary<double, EntityList> _entititiesByHeights;
    private Dictionary<int, Layer> _layers;
    private bool _isLayupMode;
    public bool IsLayupMode
    {
        get => _isLayupMode;
        set
        {
            _isLayupMode = value;
            OnPropertyChanged(nameof(IsLayupMode));
        }
    }

    /// <summary>
    /// Requires exactly one selected model, and Single throws otherwise. That model turns
    /// transparent and the other active models ultra-transparent, all masks are hidden, viewport
    /// layers are created from the first colour of each pair, and a background unit slices the
    /// model at each height.
    /// </summary>
    public void EnterMode(double firstLayerHeight, double macroLayerHeight,
        Dictionary<int, (Color, Color)> layerColors)
    {
        _interactiveEntity = InteractiveItems.Single().EntityModel.Entity;

        _auraViewportManager.SetSelection(_interactiveEntity, false);
        foreach (EntityAssembly item in ActiveItems)
        {
            _auraViewportManager.SetMaterialToEntity(item.EntityModel.Entity, _interactiveEntity.Equals(item.EntityModel.Entity) ? MaterialTypes.TRANSPARENT : MaterialTypes.ULTRA_TRANSPARENT);
        }

        foreach (MaskRuleExt item in _masks)
        {
            _auraViewportManager.SetVisibility(item.EntityModel.Entity, false);
        }

        // The first height is always kept. Later heights step by macroLayerHeight up to the
        // model's top, are kept only from the model's bottom up, and are rounded to 3 decimals.
        // Example: first 0.2, step 1.0 and a box from Z 0 to 3.0 give 0.2, 1.2 and 2.2. The next
        // step, 3.2, is past the top.
        var heights = new List<double>();
        var height = firstLayerHeight;
        heights.Add(height);
        while (height + macroLayerHeight <= _interactiveEntity.BoxMax.Z)
        {
            height += macroLayerHeight;
            if (height >= _interactiveEntity.BoxMin.Z)
            {
                heights.Add(Math.Round(height, 3));
            }
        }

        _layers = new Dictionary<int, Layer>();
        foreach (var (key, (firstColor, _)) in layerColors)
        {
            var color = Color.FromArgb(firstColor.A, firstColor.R, firstColor.G, firstColor.B);
            
            // The layer is named by its key, the same string Refresh writes into LayerName.
            Layer layer = new Layer(key.ToString(), color);
            _layers.Add(key, layer);
            _auraViewportManager.AddLayer(layer);
        }

        GenerateModelLayersWorkUnit workUnit =
            new GenerateModelLayersWorkUnit(heights, _interactiveEntity);
        _auraViewportManager.AddWorkUnit(workUnit, WorkerType.INIT_LAYUP);
        IsLayupMode = true;
    }

    /// <summary>
    /// The dictionary is recreated for every completed work unit, but only a layer-slicing unit
    /// fills it. Each slice is added to the viewport on the model layer, and the view is redrawn
    /// before Completed is raised.
    /// </summary>
    private void AuraViewportLayoutOnWorkCompleted(object sender, WorkUnitEventArgs e)
    {
        _entititiesByHeights = new Dictionary<double, EntityList>();
        if (e.WorkUnit is GenerateModelLayersWorkUnit generateModelLayersWorkUnit)
        {
            foreach (var keyValuePair in generateModelLayersWorkUnit.InnerModelLayers)
            {
                _auraViewportManager.AddModelEntity(keyValuePair.Value, _auraViewportManager.GetModelLayerName());
                _entititiesByHeights.Add(keyValuePair.Key, keyValuePair.Value);
            }

            _auraViewportLayout.Invalidate();
            Completed?.Invoke(this, null);
        }
    }

    /// <summary>
    /// Undoes EnterMode: the model is reselected, materials and mask visibility are restored, slice
    /// entities and layers are removed, and intersections are rechecked.
    /// </summary>
    public void ExitMode()
    {
        _auraViewportManager.SetSelection(_interactiveEntity, true);
        foreach (EntityAssembly item in ActiveItems)
        {
            _auraViewportManager.SetStandardMaterialForEntity(item.EntityModel.Entity);
        }

        foreach (MaskRuleExt item in _masks)
        {
            var assembly = GetMaskParent(item);
            _auraViewportManager.SetVisibility(item.EntityModel.Entity,
                GlobalVariables.CurrentMaskMode == MaskMode.MASK_MODE && assembly.IsEnabled &&
                assembly.EnableMaskData);
        }

        foreach (var keyValuePair in _entititiesByHeights)
        {
            _auraViewportManager.RemoveModelEntities(keyValuePair.Value.ToList());
        }

        _entititiesByHeights.Clear();
        foreach (var keyValuePair in _layers)
        {
            _auraViewportManager.RemoveLayer(keyValuePair.Value);
        }

        _layers.Clear();
        _auraViewportManager.CheckIntersections();
        IsLayupMode = false;
    }

    /// <summary>
    /// Each layup tuple is used as (layer index, priority, start, end). A slice is covered when
    /// start &lt; height &lt;= end. Among the covering tuples, the lowest priority number sets the
    /// slice's layer and colour. Example: the tuple (3, 1, 0, 1.2) covers the slice at 1.2 and
    /// paints it with layer 3's colour. A slice with no covering tuple returns to the model layer.
    /// Two covering tuples with the same lowest priority make Single throw.
    /// </summary>
    public void Refresh(List<(int, int, double, double)> layups)
    {
        if (_entititiesByHeights == null)
        {
            return;
        }

        foreach (var entititiesByHeight in _entititiesByHeights)
        {
            var layupsWithRightHeights = layups.Where(a => a.Item3 < entititiesByHeight.Key && a.Item4 >= entititiesByHeight.Key)
                .ToList();
            if (layupsWithRightHeights.Count > 0)
            {
                var minPriority = layupsWithRightHeights.Min(a => a.Item2);
                var layerIndex = layupsWithRightHeights.Single(a => a.Item2 == minPriority).Item1;
                entititiesByHeight.Value.ForEach(a => a.LayerName = layerIndex.ToString());
                var (f,_) = Dictionaries.LayerColors[layerIndex];
                var color = Color.FromArgb(f.A, f.R, f.G, f.B);
                entititiesByHeight.Value.ForEach(a => a.Color = color);
            }
            else
            {
                entititiesByHeight.Value.ForEach(a => a.LayerName = _auraViewportManager.GetModelLayerName());
            }
        }

        _auraViewportLayout.Invalidate();
    }

    /// <summary>
    /// Finds the hovered slice height through GetHeight. Slices at that height that are not yet
    /// selected become selected. Every other slice, including one at that height that was already
    /// selected, is unselected.
    /// </summary>
    public void HighlightLayer(MouseEventArgs e)
    {
        var entities = _auraViewportLayout.GetAllEntitiesUnderMouseCursor(
            RenderContextUtility.ConvertPoint(_auraViewportLayout.GetMousePosition(e)));
        if (entities == null || entities.Length == 0)
        {
            return;
        }

        var (found, _, height) = GetHeight(e);

        foreach (var keyValuePair in _entititiesByHeights)
        {
            foreach (var entity in keyValuePair.Value)
            {
                if (found && Math.Abs(height - keyValuePair.Key) < 0.001 && !entity.GetSelection())
                {
                    _auraViewportManager.SetSelection(entity, true);
                }
                else
                {
                    _auraViewportManager.SetSelection(entity, false);
                }
            }
        }
    }

    /// <summary>
    /// Returns whether a slice is under the cursor, the key enumerated before that slice's height
    /// (0 for the first), and the slice's height. For example, a hit on the 2.2 slice with keys
    /// 0.2, 1.2 and 2.2 returns (true, 1.2, 2.2).
    /// </summary>
    public (bool, double, double) GetHeight(MouseEventArgs e)
    {
        var entities = _auraViewportLayout.GetAllEntitiesUnderMouseCursor(
            RenderContextUtility.ConvertPoint(_auraViewportLayout.GetMousePosition(e)));
        if (entities == null || entities.Length == 0)
        {
            return (false, 0, 0);
        }

        foreach (var id in entities)
        {
            // The cursor query returns indices into the viewport's entity list.
            var entity = _auraViewportLayout.Entities[id];
            var previousHeight = 0d;
            foreach (var keyValuePair in _entititiesByHeights)
            {
                foreach (var entityWithHeight in keyValuePair.Value)
                {
                    if (entityWithHeight.Equals(entity))
                    {
                        return (true, previousHeight, keyValuePair.Key);
                    }
                }

                previousHeight = keyValuePair.Key;
            }
        }

        return (false, 0, 0);
    }

    public void DehighlightAll()
    {
        foreach (var keyValuePair in _entititiesByHeights)
        {
            foreach (var entity in keyValuePair.Value)
            {
                _auraViewportManager.SetSelection(entity, false);
            }
        }
    }

    public void SetCursorToEyeDropper()
    {
        _auraViewportLayout.Cursor = AuraCursors.Eyedropper;
    }

    public void SetCursorToDefault()
    {
        _auraViewportLayout.Cursor = null;
    }

    private Entity _currentUnmarkEntity;
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Swaps click selection for hover highlighting. The given entity is excluded from the hover
    /// reset until CancelMarkUnderMouseObjects restores clicks.
    /// </summary>
    public void MarkUnderMouseObjects(Entity currentEntity)
    {
        _currentUnmarkEntity = currentEntity;
        Messenger.Default.Deregister<MainWindow.MouseDownMessage>(this, SelectDeselect);
        Messenger.Default.Register<MainWindow.MouseMoveMessage>(this, SelectModelOnMouseMoveAsync);
    }

    public void CancelMarkUnderMouseObjects()
    {
        Messenger.Default.Deregister<MainWindow.MouseMoveMessage>(this, SelectModelOnMouseMoveAsync);
        Messenger.Default.Register<MainWindow.MouseDownMessage>(this, SelectDeselect);
        ResetSelectedModelsWithoutEntity(_currentUnmarkEntity);
        _currentUnmarkEntity = null;
    }

    /// <summary>
    /// With nothing under the cursor, every entity except the current one is reset. Hovering an
    /// unselected mesh resets the others and highlights that mesh with normal material. The current
    /// entity's own mesh is left alone.
    /// </summary>
    private void SelectModelOnMouseMoveAsync(MainWindow.MouseMoveMessage obj)
    {
        Mesh mesh = _auraViewportManager.GetUnderMouseModel(obj.E);
        if (mesh == null)
        {
            ResetSelectedModelsWithoutEntity(_currentUnmarkEntity);
            return;
        }

        if (!mesh.Selected)
        {
            ResetSelectedModelsWithoutEntity(_currentUnmarkEntity);
        }
        if (AuraViewportManager.GetMesh(_currentUnmarkEntity) == mesh)
        {
            return;
        }
        _auraViewportManager.SetMaterialToEntity(mesh, MaterialTypes.NORMAL);
        mesh.SetSelection(true);
    }


    /// <summary>
    /// Each viewport entity other than the given one is unselected and made ultra-transparent.
    /// </summary>
    public void ResetSelectedModelsWithoutEntity(Entity currentEntity)
    {
        foreach (var entity in _auraViewportLayout.Entities)
        {
            if (entity != currentEntity)
            {
                entity.SetSelection(false);
                _auraViewportManager.SetMaterialToEntity(entity, MaterialTypes.ULTRA_TRANSPARENT);
            }
        }
    }

    public Entity GetUnderMouse(MouseButtonEventArgs e)
    {
        return _auraViewportManager.GetUnderMouse(e);
    }

    public void Focus()
    {
        _auraViewportManager.Focus();
    }

    /// <summary>
    /// Returns rescaled copies of the assembly's layup rules, mapping the heights from the
    /// assembly's box onto the box of the single selected item. It returns null when there are no
    /// rules or when the selection is not exactly one item.
    /// </summary>
    public List<LayupRule> UpdateLayupData(EntityAssembly assembly)
    {
        if (assembly.LayupRulesExt == null || assembly.LayupRulesExt.Count == 0)
        {
            return null;
        }

        if (InteractiveItems.Count != 1)
        {
            return null;
        }

        var result = new List<LayupRule>();
        var minOld = assembly.EntityModel.Entity.BoxMin.Z;
        var maxOld = assembly.EntityModel.Entity.BoxMax.Z;
        foreach (var layupRuleExt in assembly.LayupRulesExt)
        {
            var layupRule = layupRuleExt.Clone();
            result.Add(layupRule);
        }

        UpdateLayupDataHeights(result, minOld, maxOld, InteractiveItems[0].EntityModel.Entity.BoxMin.Z,
            InteractiveItems[0].EntityModel.Entity.BoxMax.Z);
        return result;
    }

    public void UpdateSelfLayupData(List<(EntityAssembly, double, double)> assembliesWithPrevBox)
    {
        foreach (var assembliesWithBox in assembliesWithPrevBox)
        {
            if (assembliesWithBox.Item1.HasLayupDataExt)
            {
                // The bounding box is refreshed first, because the entity has just moved and the
                // new Z extent is read next.
                assembliesWithBox.Item1.EntityModel.Entity.UpdateBoundingBox(new TraversalParams((Transformation)null));
                UpdateLayupDataHeights(assembliesWithBox.Item1.LayupRulesExt, assembliesWithBox.Item2, assembliesWithBox.Item3,
                    assembliesWithBox.Item1.EntityModel.Entity.BoxMin.Z, assembliesWithBox.Item1.EntityModel.Entity.BoxMax.Z);
            }
        }
    }

    /// <summary>
    /// Maps each height linearly from the old Z range onto the current one and rounds to 3
    /// decimals. The formula reduces to minCurrent + (h − minOld) × coefficient. For example, old
    /// 10–30, new 0–10 and h = 20 give coefficient 0.5 and a result of 5.
    /// </summary>
    private void UpdateLayupDataHeights(IList<LayupRule> layupRules, double minOld, double maxOld,
        double minCurrent, double maxCurrent)
    {
        var rangeOld = maxOld - minOld;
        var coefficient = (maxCurrent - minCurrent) / rangeOld;
        var shiftCoefficient = minCurrent - minOld;
        foreach (var layupRule in layupRules)
        {
            var regulatedStart = minOld + shiftCoefficient +
                                 (layupRule.StartHeightMM - minOld) * coefficient;
            var regulatedEnd = minOld + shiftCoefficient +
                               (layupRule.EndHeightMM - minOld) * coefficient;
            layupRule.StartHeightMM = Math.Round(regulatedStart * 1000) / 1000;
            layupRule.EndHeightMM = Math.Round(regulatedEnd * 1000) / 1000;
        }
    }

    /// <summary>
    /// Runs on a BackgroundWorker, cutting the model's mesh with a horizontal plane at each height
    /// and keeping the cut curves keyed by that height.
    /// </summary>
    private sealed class GenerateModelLayersWorkUnit : WorkUnit
    {
        private readonly List<double> _heights;
        private readonly Entity _entity;

        public Dictionary<double, EntityList> InnerModelLayers { get; }

        public GenerateModelLayersWorkUnit(List<double> heights, Entity entity)
        {
            _heights = heights;
            _entity = entity;
            InnerModelLayers = new Dictionary<double, EntityList>();
        }

        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            int progress = 0;
            Mesh mesh = AuraViewportManager.GetMesh(_entity);
            if (mesh == null)
            {
                // A non-mesh entity produces no slices, but full progress is still reported so the
                // work is seen as finished.
                UpdateProgress(_heights.Count, _heights.Count, string.Empty, worker, false);
                return;
            }

            foreach (double height in _heights)
            {
                Plane plane = new Plane(new Point3D(0, 0, height), new Vector3D(0, 0, 1));
                List<ICurve> sections = mesh.Section(plane, 0).ToList();
                EntityList layerEntities = new EntityList();
                foreach (ICurve curve in sections)
                {
                    Entity sectionEntity = curve as Entity;
                    sectionEntity.ColorMethod = colorMethodType.byEntity;
                    sectionEntity.LineTypeMethod = colorMethodType.byEntity;
                    sectionEntity.LayerName = "2";
                    layerEntities.Add(sectionEntity);
                }

                InnerModelLayers.Add(height, layerEntities);
                // Cancellation is checked after each height, so a cancelled run keeps the slices
                // made so far.
                if (Cancelled(worker, doWorkEventArgs))
                {
                    return;
                }

                progress++;
                UpdateProgress(progress, _heights.Count, string.Empty, worker, false);
            }
        }
    }

    #endregion

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private bool _isMaskSelectMackMode;
    private bool _blockCheckIntersections;

    /// <summary>
    /// Notifies only on real changes, unlike the other flags, which notify on every assignment.
    /// </summary>
    public bool HasActiveItems
    {
        get => _hasActiveItems;
        private set
        {
            if (_hasActiveItems == value)
            {
                return;
            }

            _hasActiveItems = value;
            OnPropertyChanged(nameof(HasActiveItems));
        }
    }

    public bool HasInteractiveItems
    {
        get => _hasInteractiveItems;
        private set
        {
            _hasInteractiveItems = value;
            OnPropertyChanged(nameof(HasInteractiveItems));
        }
    }


    public ObservableCollection<EntityAssembly> ActiveItems
    {
        get => _activeItems;
        private set
        {
            _activeItems = value;
            OnPropertyChanged(nameof(ActiveItems));
            HasActiveItems = _activeItems is { Count: > 0 };
        }
    }

    public ObservableCollection<EntityAssembly> InteractiveItems
    {
        get => _interactiveItems;
        private set
        {
            _interactiveItems = value;
            OnPropertyChanged(nameof(InteractiveItems));
            HasInteractiveItems = _interactiveItems is { Count: > 0 };
        }
    }

    /// <summary>
    /// Models take precedence. Masks get a "mask " or "masks: " prefix. Names are joined with ", ",
    /// and the trailing separator is trimmed. For example, two masks A and B give "masks: A, B",
    /// which is then placed into the localized delete prompt.
    /// </summary>
    public string GetInteractiveItemsStringNames()
    {
        string itemNames = "";
        if (InteractiveItems.Count > 0)
        {
            foreach (var item in InteractiveItems)
            {
                itemNames += item.EntityModel.Name + ", ";
            }
        }
        else if (InteractiveMasks.Count > 0)
        {
            if (InteractiveMasks.Count == 1)
            {
                itemNames += "mask ";
            }
            else
            {
                itemNames += "masks: ";
            }

            foreach (var item in InteractiveMasks)
            {
                itemNames += item.EntityModel.Name + ", ";
            }
        }

        itemNames = itemNames.Trim(' ', ',');
        return string.Format(LocalizationProvider.Instance.GetString("Common", "DeleteModelsText"), itemNames);
    }

    public bool SlicingInProcess
    {
        get => _slicingInProcess;
        set
        {
            _slicingInProcess = value;
            OnPropertyChanged(nameof(SlicingInProcess));
        }
    }

    /// <summary>
    /// While true, every assembly is frozen and SelectDeselect ignores clicks.
    /// </summary>
    public bool InProcess
    {
        get => _inProcess;
        set
        {
            _inProcess = value;
            OnPropertyChanged(nameof(InProcess));
            if (_inProcess)
            {
                _items.ForEach(a => a.IsFrozen = true);
            }
            else
            {
                _items.ForEach(a => a.IsFrozen = false);
            }

        }
    }


    public List<EntityAssembly> GetItems()
    {
        // Returns a snapshot copy, so callers cannot change the managed collection.
        return _items.ToList();
    }

    private readonly LicenseManager _licenseManager;
    /// <summary>
    /// The masks hidden for the current manipulator action. SetAllModelsColorAndTransparent skips
    /// them, and UnsetAdditionalEntitiesForAction restores them.
    /// </summary>
    private List<MaskRuleExt> _additionalEntitiesForAction;
    private Action<FileStatus> _setFileStatus;
    /// <summary>
    /// The file readers still waiting to be handed to the viewport, one per OnModelAdded call.
    /// </summary>
    private List<WorkUnit> _workUnits;

    private bool _hasActiveItems;
    private ObservableCollection<EntityAssembly> _activeItems;
    private bool _hasInteractiveItems;
    private ObservableCollection<EntityAssembly> _interactiveItems;
    private bool _slicingInProcess;
    private bool _inProcess;
    /// <summary>
    /// Every mask across all assemblies in one list. Its change handler mirrors masks into the
    /// viewport, and selection and visibility code searches it.
    /// </summary>
    private readonly ObservableCollection<MaskRuleExt> _masks;
    private bool _hasInteractiveMasks;
    public bool HasInteractiveMasks
    {
        get => _hasInteractiveMasks;
        private set
        {
            _hasInteractiveMasks = value;
            OnPropertyChanged(nameof(HasInteractiveMasks));
        }
    }

    public ObservableCollection<MaskRuleExt> InteractiveMasks { get; private set; }

    /// <summary>
    /// Sets graphics settings to the specified model.
    /// </summary>
    /// <param name="model">Model which settings will be set.</param>
    private void SetMaterialToItem(EntityModel model)
    {
        _auraViewportManager.SetStandardMaterialForEntity(model.Entity);
    }

    /// <summary>
    /// Adds mask to the graphic panel.
    /// </summary>
    /// <param name="mask">The mask to be added.</param>
    public void AddMaskData(MaskRuleExt mask)
    {
        // A mask without geometry is ignored.
        if (mask.EntityModel.Entity == null)
        {
            return;
        }

        // Names need only be unique among masks of the same parent, so different models may have
        // masks with the same name.
        mask.EntityModel.Name =
            GetUniqueName(mask.EntityModel.Name,
                _masks.Where(a => a.ParentGUID == mask.ParentGUID).Select(a => a.EntityModel.Name)
                    .ToList());
        _masks.Add(mask);
    }

    /// <summary>
    /// Clones the given mask and adds it to the graphic panel.
    /// </summary>
    /// <param name="mask">The mask to be cloned.</param>
    public void CloneMask(MaskRuleExt mask)
    {
        EntityAssembly assembly = GetMaskParent(mask);
        // The clone goes through AddMaskData for a unique name and viewport registration. It is
        // then inserted at the index matching its priority.
        MaskRuleExt clone = assembly.CloneMask(mask);
        AddMaskData(clone);
        assembly.MaskRulesExt.Insert(clone.Priority - 1, clone);
    }

    public void ViewPortFocus()
    {
        _auraViewportManager.Focus();
    }
}
