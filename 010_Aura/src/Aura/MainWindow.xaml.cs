using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Aura.CORE;
using Aura.CORE.Enums;
using Aura.GuiModels.CodeViewer;
using Aura.GuiModels.Enums;
using Aura.Managers;
using Aura.Managers.Model;
using Aura.ViewModels;
using Aura.ViewModels.DictionariesForVMs;
using Aura.ViewModels.LicenseVMs;
using Aura.ViewModels.PreferencesViewModel;
using Aura.ViewModels.RotateModelVMs;
using Aura.ViewModels.UpdateWindowVMs;
using Aura.ViewModels.WelcomeWindowVMs;
using Cyrinia.Aura.Models.Enums;
using Cyrinia.Aura.Util;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Settings.ProjectSettings;
using Cyrinia.SettingsDB.StoreManager;
using devDept;
using devDept.Eyeshot.Entities;
using GUILib.Localization;
using MyToolkit.Messaging;
using Prism.Commands;
using EntityType = Cyrinia.Aura.Models.Enums.EntityType;
using LicenseManager = Cyrinia.LM.LicenseManager;

namespace Aura
{
    /// <summary>
    /// The GUI's shell: creates the managers and view models and sets them going — the viewport with the models and
    /// masks, the code viewer, the tabs (slicing, models, settings editors, support), and the licence, welcome,
    /// preferences, update and rotation windows. Mouse events of the viewport go out as messages.
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>A mouse button went down in the viewport.</summary>
        public class MouseDownMessage
        {
            public MouseButtonEventArgs E { get; }

            public MouseDownMessage(MouseButtonEventArgs e)
            {
                E = e;
            }
        }

        /// <summary>The mouse moved in the viewport.</summary>
        public class MouseMoveMessage
        {
            public MouseEventArgs E { get; }

            public MouseMoveMessage(MouseEventArgs e)
            {
                E = e;
            }
        }

        private const string ProjectFilter = "Aura project (*.auprojx)|*.auprojx";
        private const string GCodeFilter = "G-code (*.gcode;*.gco;*.g)|*.gcode;*.gco;*.g|All files (*.*)|*.*";

        private readonly LicenseManager _licenseManager;
        private readonly ISettingsManager _settingsManager;
        private readonly IHotkeysManager _hotkeysManager;
        private readonly StoreManager _storeManager;
        private readonly UpdateManager _updateManager;
        private readonly AuraViewportManager _viewportManager;
        private readonly ModelManager _modelManager;
        private readonly CodeViewerManager _codeViewerManager;
        private readonly ViewModels.SessionVM.SessionVM _sessionVM;
        private readonly bool _slicingAvailable;
        private List<MacroLayerVisualData> _codeData;
        private string _slicedGCode;
        private string _statusText = string.Empty;
        private string _gCodeText = string.Empty;

        public TabsVM TabsVM { get; }

        public RotateModelVM RotateModelVM { get; }

        public string StatusText { get => _statusText; private set { _statusText = value; OnPropertyChanged(nameof(StatusText)); } }

        /// <summary>The G-code opened in the code viewer.</summary>
        public string GCodeText { get => _gCodeText; private set { _gCodeText = value; OnPropertyChanged(nameof(GCodeText)); } }

        public DelegateCommand NewProjectCommand { get; }
        public DelegateCommand OpenProjectCommand { get; }
        public DelegateCommand SaveProjectCommand { get; }
        public DelegateCommand OpenModelsCommand { get; }
        public DelegateCommand OpenGCodeCommand { get; }
        public DelegateCommand SaveGCodeCommand { get; }
        public DelegateCommand ExitCommand { get; }
        public DelegateCommand RotateCommand { get; }
        public DelegateCommand CloneCommand { get; }
        public DelegateCommand PutOnTableCommand { get; }
        public DelegateCommand SelectAllCommand { get; }
        public DelegateCommand RemoveCommand { get; }
        public DelegateCommand<string> ShowCodeModeCommand { get; }
        public DelegateCommand ExitCodeViewCommand { get; }
        public DelegateCommand WelcomeCommand { get; }
        public DelegateCommand LicenseCommand { get; }
        public DelegateCommand PreferencesCommand { get; }
        public DelegateCommand UpdateCommand { get; }
        public DelegateCommand GenerateCommand { get; }

        public MainWindow(LicenseManager licenseManager, ISettingsManager settingsManager, IHotkeysManager hotkeysManager,
            StoreManager storeManager, UpdateManager updateManager)
        {
            InitializeComponent();
            _licenseManager = licenseManager;
            _settingsManager = settingsManager;
            _hotkeysManager = hotkeysManager;
            _storeManager = storeManager;
            _updateManager = updateManager;

            // viewport, models and masks
            _viewportManager = new AuraViewportManager(Viewport, settingsManager, storeManager.SessionModel);
            _modelManager = new ModelManager(licenseManager, _viewportManager, settingsManager, storeManager.SessionModel, Viewport, SetFileStatus);
            Viewport.MouseDown += (_, e) => Messenger.Default.Send(new MouseDownMessage(e));
            Viewport.MouseMove += (_, e) => Messenger.Default.Send(new MouseMoveMessage(e));
            Viewport.WorkCompleted += OnWorkCompleted;
            Viewport.WorkFailed += (_, e) => StatusText = LocalizationProvider.Instance.GetString("Common", "WorkFailed");
            storeManager.SessionModel.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(storeManager.SessionModel.Printer) && storeManager.SessionModel.Printer != null)
                {
                    _modelManager.CenterModels(storeManager.SessionModel.Printer.AreaSizeX.Total, storeManager.SessionModel.Printer.AreaSizeY.Total);
                }
            };

            // code viewer
            _codeViewerManager = new CodeViewerManager();
            _codeViewerManager.Initialize(_viewportManager);
            InitCodeViewerLayers();

            // slicing (the GUI's SlicingManager over the engine)
            bool slicingAvailable = false;
            InitSlicing(ref slicingAvailable);
            _slicingAvailable = slicingAvailable;
            GenerateCommand = new DelegateCommand(() => StartSlicing(), CanSlice);
            _sessionVM = new ViewModels.SessionVM.SessionVM(storeManager, () => StartSlicing(), () => CancelSlicing(), CanSlice);
            if (!_slicingAvailable)
            {
                _sessionVM.Status = LocalizationProvider.Instance.GetString("Common", "SlicingNotInBuild");
            }

            // tabs
            TabsVM = new TabsVM(licenseManager);
            AddTab(TabsVM.ViewModels.SLICING, "Slicing", _sessionVM);
            AddTab(TabsVM.ViewModels.MODELS, "Models", new ModelsCollectionVM(_modelManager, licenseManager, storeManager.SessionModel));
            AddTab(TabsVM.ViewModels.PRINTERS, "Printers", new SettingsCollectionPrinterVM(storeManager, settingsManager, licenseManager, OpenLicenseError));
            AddTab(TabsVM.ViewModels.PROFILES, "Profiles", new SettingsCollectionProfileVM(storeManager, settingsManager, licenseManager, OpenLicenseError));
            AddTab(TabsVM.ViewModels.PLASTICS, "Plastics", new SettingsCollectionPlasticVM(storeManager, settingsManager, licenseManager, OpenLicenseError));
            AddTab(TabsVM.ViewModels.COMPOSITES, "Composites", new SettingsCollectionCompositeVM(storeManager, settingsManager, licenseManager, OpenLicenseError));
            AddTab(TabsVM.ViewModels.SUPPORT, "Support", new SendReportVM(licenseManager, "2.6.2.7"));
            TabsVM.SelectViewModelCommand.Execute(TabsVM.ViewModels.SLICING);

            // rotation
            RotateModelVM = new RotateModelVM(settingsManager);
            RotateModelVM.Initialize(_modelManager);

            // licence
            licenseManager.LicenseChanged += (_, _) => Dispatcher.Invoke(OnLicenseChanged);
            licenseManager.LicenseManagerMessageSent = (_, message) =>
                Dispatcher.Invoke(() => ShowWindow(new LicenseVM(licenseManager, message), "License"));

            NewProjectCommand = new DelegateCommand(() => { if (ConfirmDiscardProject()) NewProject(); });
            OpenProjectCommand = new DelegateCommand(() => OpenProjectByDialog());
            SaveProjectCommand = new DelegateCommand(() => SaveProject());
            OpenModelsCommand = new DelegateCommand(OpenModels);
            OpenGCodeCommand = new DelegateCommand(OpenGCode);
            SaveGCodeCommand = new DelegateCommand(SaveGCode, () => _slicedGCode != null);
            ExitCommand = new DelegateCommand(Close);
            RotateCommand = new DelegateCommand(OpenRotateWindow, HasSelection);
            CloneCommand = new DelegateCommand(CloneModels, () => _modelManager.HasInteractiveItems);
            PutOnTableCommand = new DelegateCommand(_modelManager.PutEntityOnTheTable, HasSelection);
            SelectAllCommand = new DelegateCommand(_modelManager.SelectAll);
            RemoveCommand = new DelegateCommand(_modelManager.RemoveInteractiveItems, HasSelection);
            ShowCodeModeCommand = new DelegateCommand<string>(ShowCode, _ => _codeData != null);
            ExitCodeViewCommand = new DelegateCommand(ExitCodeView, () => _codeData != null);
            WelcomeCommand = new DelegateCommand(ShowWelcomeWindow);
            LicenseCommand = new DelegateCommand(ShowLicenseWindow);
            PreferencesCommand = new DelegateCommand(ShowPreferencesWindow);
            UpdateCommand = new DelegateCommand(ShowUpdateWindow);
            _modelManager.PropertyChanged += (_, _) =>
            {
                RotateCommand.RaiseCanExecuteChanged();
                CloneCommand.RaiseCanExecuteChanged();
                PutOnTableCommand.RaiseCanExecuteChanged();
                RemoveCommand.RaiseCanExecuteChanged();
                GenerateCommand.RaiseCanExecuteChanged();
                _sessionVM.GenerateCommand.RaiseCanExecuteChanged();
            };

            CommandBindings.Add(new CommandBinding(AuraCommands.OpenAbout, (_, _) =>
                MessageBox.Show(this, "Aura " + _updateManager.CurrentVersion, "Aura", MessageBoxButton.OK, MessageBoxImage.Information)));
            ApplyHotkeys();

            DataContext = this;
            Loaded += OnLoaded;
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            await _updateManager.CheckForUpdateAsync();
            if (_settingsManager.ShowWelcomeOnStart)
            {
                ShowWelcomeWindow();
            }
        }

        #region Windows

        private Window ShowWindow(object viewModel, string titleKey, bool modal = false)
        {
            var window = new ViewModelWindow(viewModel, LocalizationProvider.Instance.GetString("Windows", titleKey), this);
            if (modal)
            {
                window.ShowDialog();
            }
            else
            {
                window.Show();
            }

            return window;
        }

        private void ShowLicenseWindow() => ShowWindow(new LicenseVM(_licenseManager), "License");

        private void OpenLicenseError(LicenseErrorCode code, string message) => ShowWindow(new LicenseVM(_licenseManager, code, message), "License");

        private void ShowWelcomeWindow()
        {
            Window welcomeWindow = null;
            var closeWelcomeWindow = new DelegateCommand(() => welcomeWindow?.Close());
            var commands = new WelcomeWindowCommands(
                openNewProjectDialog: ConfirmDiscardProject,
                openNewProject: NewProject,
                openModelsDialog: _modelManager.OpenModelDialog,
                openModels: _modelManager.OpenModels,
                openProjectDialog: () => DialogHelper.OpenFileDialog(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), ProjectFilter, false).fileNames?.FirstOrDefault(),
                openProject: OpenProject,
                saveProjectIfChangedDialog: ConfirmDiscardProject,
                closeWelcomeWindow: closeWelcomeWindow,
                openUpdateWindow: ShowUpdateWindow,
                activateTrial: () => _licenseManager.ActivateTrial(),
                openLicenseWindow: ShowLicenseWindow);
            welcomeWindow = ShowWindow(new WelcomeWindowVM(_licenseManager, _storeManager, _updateManager, commands), "Welcome");
        }

        private void ShowPreferencesWindow()
        {
            ShowWindow(new PreferencesVM(_hotkeysManager, _settingsManager), "Preferences", true);
            ApplyHotkeys();
        }

        private void ShowUpdateWindow()
        {
            UpdateWindowVM vm = _updateManager.UpdateInfo != null
                ? new UpdateWindowVM(_updateManager, SaveProjectBeforeUpdating)
                : new UpdateWindowVM(LocalizationProvider.Instance.GetString("Update", "NoUpdate"));
            ShowWindow(vm, "Update");
        }

        private void OpenRotateWindow()
        {
            RotateModelVM.OnLoad();
            Window window = ShowWindow(RotateModelVM, "Rotate");
            EventHandler close = (_, _) => window.Close();
            RotateModelVM.Applied += close;
            RotateModelVM.Canceled += close;
            window.Closed += (_, _) =>
            {
                RotateModelVM.Applied -= close;
                RotateModelVM.Canceled -= close;
                RotateModelVM.OnUnload();
            };
        }

        private void OnLicenseChanged()
        {
            _storeManager.SetNewEdition(_licenseManager.Edition, _licenseManager.EditionPackage);
            TabsVM.EditionChanged();
        }

        /// <summary>Binds each hotkey to its command.</summary>
        private void ApplyHotkeys()
        {
            InputBindings.Clear();
            var bindings = new (Gesture gesture, ICommand command, object parameter)[]
            {
                (_hotkeysManager.RotateModelGesture, RotateCommand, null),
                (_hotkeysManager.CloneModelGesture, CloneCommand, null),
                (_hotkeysManager.GenerateGesture, GenerateCommand, null),
                (_hotkeysManager.SaveCodeToFileGesture, SaveGCodeCommand, null),
                (_hotkeysManager.ExitGesture, ExitCommand, null),
                (_hotkeysManager.SelectAllModelsGesture, SelectAllCommand, null),
                (_hotkeysManager.OpenModelGesture, OpenModelsCommand, null),
                (_hotkeysManager.OpenGCodeGesture, OpenGCodeCommand, null),
                (_hotkeysManager.NewProjectGesture, NewProjectCommand, null),
                (_hotkeysManager.SaveProjectGesture, SaveProjectCommand, null),
                (_hotkeysManager.OpenProjectGesture, OpenProjectCommand, null),
                (_hotkeysManager.RemoveModelGesture, RemoveCommand, null),
                (_hotkeysManager.PlasticsGesture, TabsVM.SelectViewModelCommand, TabsVM.ViewModels.PLASTICS),
                (_hotkeysManager.FibersGesture, TabsVM.SelectViewModelCommand, TabsVM.ViewModels.COMPOSITES),
                (_hotkeysManager.PrintersGesture, TabsVM.SelectViewModelCommand, TabsVM.ViewModels.PRINTERS),
                (_hotkeysManager.ProfilesGesture, TabsVM.SelectViewModelCommand, TabsVM.ViewModels.PROFILES),
                (_hotkeysManager.SlicingGesture, TabsVM.SelectViewModelCommand, TabsVM.ViewModels.SLICING),
                (_hotkeysManager.SupportGesture, TabsVM.SelectViewModelCommand, TabsVM.ViewModels.SUPPORT),
                (_hotkeysManager.ModelsGesture, TabsVM.SelectViewModelCommand, TabsVM.ViewModels.MODELS),
            };
            foreach ((Gesture gesture, ICommand command, object parameter) in bindings)
            {
                if (gesture == null || gesture.Key == Key.None)
                {
                    continue;
                }

                InputBindings.Add(new KeyBinding(command, gesture.Key, gesture.ModifierKeys) { CommandParameter = parameter });
            }
        }

        private void AddTab(TabsVM.ViewModels kind, string nameKey, INotifyPropertyChanged vm)
        {
            TabsVM.Tabs.Add(new ViewModels.TabItem
            {
                ViewModel = kind,
                Name = LocalizationProvider.Instance.GetString("Tabs", nameKey),
                VM = vm
            });
        }

        #endregion

        #region Projects and models

        private bool HasSelection() => _modelManager.HasInteractiveItems || _modelManager.HasInteractiveMasks;

        private bool ConfirmDiscardProject()
        {
            if (_modelManager.GetItems().Count == 0)
            {
                return true;
            }

            MessageBoxResult answer = MessageBox.Show(this, LocalizationProvider.Instance.GetString("Common", "SaveProjectQuestion"), "Aura",
                MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            return answer == MessageBoxResult.No || answer == MessageBoxResult.Yes && SaveProject();
        }

        private bool SaveProjectBeforeUpdating() => ConfirmDiscardProject();

        private void NewProject()
        {
            _modelManager.ClearAll();
            ExitCodeView();
        }

        private void OpenModels()
        {
            (bool ok, string[] paths) = _modelManager.OpenModelDialog();
            if (ok)
            {
                _modelManager.OpenModels(paths);
            }
        }

        private void OpenProjectByDialog()
        {
            (bool? result, string[] paths) = DialogHelper.OpenFileDialog(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), ProjectFilter, false);
            if (result == true && ConfirmDiscardProject())
            {
                OpenProject(paths[0]);
            }
        }

        /// <summary>Opens a project file: its settings join the session (as the licence allows), its models go onto the plate.</summary>
        private void OpenProject(string path)
        {
            try
            {
                (IList<EntityWithLayupData> models, LicenseErrorCode code) =
                    _storeManager.OpenDBProject(path, _licenseManager.EditionPackage, _licenseManager.HasPremium);
                if (code != LicenseErrorCode.OK)
                {
                    OpenLicenseError(code, Path.GetFileName(path));
                }

                if (models != null)
                {
                    _modelManager.LoadModels(models);
                    _storeManager.UpdateRecentlyProjectsByOpenProjectPath(path);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.Message, "Aura", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private bool SaveProject()
        {
            (bool? result, string path) = DialogHelper.SaveFileDialog(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), ProjectFilter);
            if (result != true)
            {
                return false;
            }

            var projectInfo = new ProjectInfo(Guid.NewGuid(), null, null, null, Path.GetFileNameWithoutExtension(path), string.Empty, RepeatQuestion.ASK);
            _storeManager.ExportProject(path, _modelManager.GetItems().Select(a => a.ToEntityWithLayupData()).ToList(), projectInfo);
            _storeManager.UpdateRecentlyProjectsByOpenProjectPath(path);
            return true;
        }

        /// <summary>The selected models and their masks, cloned onto the plate.</summary>
        private void CloneModels()
        {
            foreach (EntityAssembly item in _modelManager.InteractiveItems.ToList())
            {
                _modelManager.AddModelData((EntityAssembly)item.Clone());
            }
        }

        private void SetFileStatus(FileStatus status)
        {
            StatusText = LocalizationProvider.Instance.GetString("FileStatus", status.ToString());
        }

        #endregion

        #region Code viewer

        private void InitCodeViewerLayers()
        {
            _codeViewerManager.Styles = new Dictionary<string, Color>
            {
                { BlockType.Travel.ToString(), ColorHelper.LIGHT_GRAY },
                { BlockType.PrintP.ToString(), ColorHelper.BLUE },
                { BlockType.PrintF.ToString(), ColorHelper.SELNOVIA_ORANGE },
            };
            _codeViewerManager.PrintSimLayers = _codeViewerManager.Styles.Keys.ToDictionary(a => a, _ => true);

            var geometryColors = new (EntityType type, Color color)[]
            {
                (EntityType.INSET_0, ColorHelper.BLUE), (EntityType.MICROINFILL_PLASTIC, ColorHelper.BLUE_GREEN),
                (EntityType.OVERHANG_MICROINFILL, ColorHelper.PURPLE), (EntityType.OVERHANG_SOLIDINFILL, ColorHelper.VIOLET),
                (EntityType.INSET_XP, ColorHelper.GREEN), (EntityType.INFILL_SOLID_PLASTIC, ColorHelper.YELLOW),
                (EntityType.INFILL_CELLULAR_PLASTIC, ColorHelper.KHAKI), (EntityType.INFILL_XF, ColorHelper.RED),
                (EntityType.INFILL_FIBER, ColorHelper.SELNOVIA_ORANGE), (EntityType.BRIM, ColorHelper.DARK_GRAY),
                (EntityType.SKIRT, ColorHelper.LIGHT_GRAY), (EntityType.SUPPORT_THICK, ColorHelper.PINK),
                (EntityType.SUPPORT_INTERFACE, ColorHelper.DARK_MAGENTA), (EntityType.WIPE_TOWER, ColorHelper.CHOCALATE),
            };
            _codeViewerManager.CreateGeometryLayers(geometryColors
                .Select(a => new LayerGeometryEntity { Type = a.type, Name = a.type.ToString(), Color = a.color, Visibility = true })
                .ToList());
            _codeViewerManager.CreateBlockLayers(new[] { BlockType.Extruder, BlockType.ExtruderPF, BlockType.Retract, BlockType.Cut }
                .Select(a => new LayerCodeEntity { Type = a, Name = a.ToString(), Color = ColorHelper.BLACK, Visibility = true })
                .ToList());
            _codeViewerManager.CreateLayers(new[] { (BlockType.Nozzle.ToString(), ColorHelper.RED) });
        }

        private void OpenGCode()
        {
            (bool? result, string[] paths) = DialogHelper.OpenFileDialog(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), GCodeFilter, false);
            if (result == true)
            {
                _viewportManager.AddWorkUnit(new ParseGCodeWorkUnit(paths[0]), WorkerType.INIT_CODE_VIEWER);
            }
        }

        /// <summary>G-code read → its blocks grouped into layers; sliced or grouped layers → shown.</summary>
        private void OnWorkCompleted(object sender, WorkUnitEventArgs e)
        {
            switch (e.WorkUnit)
            {
                case ParseGCodeWorkUnit parse:
                    GCodeText = parse.GCodeString;
                    _codeViewerManager.FillGCodeEntities(parse.CodeBlocks);
                    break;
                case GroupCodeBlocksWorkUnit group:
                    SetCodeData(group.MacroLayerVisualData);
                    break;
                case CodeViewerWorkUnit sliced:
                    SetCodeData(sliced.MacroLayerVisualData);
                    break;
            }
        }

        /// <summary>New code (parsed G-code or a slicing result) replaces the shown one; the view turns to the code.</summary>
        private void SetCodeData(List<MacroLayerVisualData> data)
        {
            if (_codeData == null)
            {
                _codeViewerManager.EnterViewCode();
            }
            else
            {
                RemoveCodeEntities();
            }

            _codeData = data;
            _codeViewerManager.SetVisualData(data, BlockModes.BLOCKS);
            ShowCode(nameof(BlockModes.BLOCKS));
            ShowCodeModeCommand.RaiseCanExecuteChanged();
            ExitCodeViewCommand.RaiseCanExecuteChanged();
        }

        /// <summary>Shows every layer of the code: the print simulation (BLOCKS) or the layers' geometry (GEOMETRY).</summary>
        private void ShowCode(string mode)
        {
            if (_codeData == null)
            {
                return;
            }

            int layers = _codeViewerManager.NumLayers;
            if (Enum.Parse<BlockModes>(mode) == BlockModes.BLOCKS)
            {
                _codeViewerManager.SwitchToBlocks();
                _codeViewerManager.RenderBlockReferences(1, layers);
                if (_codeViewerManager.SimToolpath != null)
                {
                    _codeViewerManager.RenderSimulation(false, _codeViewerManager.SimToolpath.MotionList.Count - 1, 0, Math.Max(0, layers - 1));
                }
            }
            else
            {
                _codeViewerManager.SwitchToGeometry();
            }

            StatusText = string.Format(LocalizationProvider.Instance.GetString("Common", "CodeLayers"), layers,
                _codeViewerManager.HasAnyFiber() ? LocalizationProvider.Instance.GetString("Common", "WithFiber") : string.Empty);
        }

        private void ExitCodeView()
        {
            if (_codeData == null)
            {
                return;
            }

            RemoveCodeEntities();
            _codeViewerManager.ExitViewCode();
            _codeData = null;
            GCodeText = string.Empty;
            ShowCodeModeCommand.RaiseCanExecuteChanged();
            ExitCodeViewCommand.RaiseCanExecuteChanged();
        }

        /// <summary>Takes the shown code's toolpaths, markers and print simulation out of the viewport.</summary>
        private void RemoveCodeEntities()
        {
            List<Entity> entities = _codeData.SelectMany(a => a.MicroLayers)
                .SelectMany(a => a.GetAllGeometryToolpaths().Cast<Entity>().Concat(a.CodeBlockNonMotionList.BlockReferenceList))
                .ToList();
            if (_codeViewerManager.PrintSimulationMesh != null)
            {
                entities.Add(_codeViewerManager.PrintSimulationMesh);
            }

            _viewportManager.RemoveModelEntities(entities);
        }

        #endregion

        #region Slicing

        private bool CanSlice() => _slicingAvailable && _modelManager.HasActiveItems && !_modelManager.SlicingInProcess &&
                                   _storeManager.SessionModel.Printer != null && _storeManager.SessionModel.Profile != null;

        /// <summary>Writes the last slicing result's G-code to a file.</summary>
        private void SaveGCode()
        {
            (bool? result, string path) = DialogHelper.SaveFileDialog(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), GCodeFilter);
            if (result == true)
            {
                File.WriteAllText(path, _slicedGCode);
            }
        }

        /// <summary>Creates the GUI's slicing manager (MainWindow.Slicing.cs, with the slicing engine).</summary>
        partial void InitSlicing(ref bool available);

        /// <summary>Slices the active models with the session's settings; the result goes to the code viewer.</summary>
        partial void StartSlicing();

        partial void CancelSlicing();

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
