/*
 * Presents one profile's settings to the UI. The constructor fills localized option lists for the
 * enum pickers. Initialize must run before Subscribe, Unsubscribe or Dispose, because it creates
 * PMVMs and sets the StoreManager they use. It loads the section-visibility flags from the
 * settings manager, derives show/hide flags from the profile's support and infill choices, and
 * builds PMVMs from the plastic and composite material stores. Store collection events keep PMVMs
 * in step with those stores, and toggling a PMVM's availability creates or removes the matching
 * PMSettings entry for the profile.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Linq;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Cyrinia.SettingsDB.Enums;
using System.Collections.ObjectModel;
using Aura.Managers;
using Cyrinia.LM;
using LicenseManager = Cyrinia.LM.LicenseManager;
using Cyrinia.SettingsDB.StoreManager;
using GUILib.Localization;
using Unity.Interception.Utilities;


namespace Aura.ViewModels
{
    public class SettingsItemVMProfile : SettingsItemVM<ProfileSettings>
    {
        #region private fields
        /// <summary>
        /// Backs ShowTreeSupportSection. It holds true only while the model both generates support
        /// and uses the Tree support fill type.
        /// </summary>
        private bool _showTreeSupportSection;
        /// <summary>
        /// Backs HasInterfaceSupport and mirrors Model.GenerateSupport.Total.
        /// </summary>
        private bool _hasInterfaceSupport;
        /// <summary>
        /// The Not*Show fields from here down to _notCrossZigZagShow are each true unless the
        /// model's cellular infill type is the pattern in their name. At most one of them is false
        /// at a time.
        /// </summary>
        private bool _notConcentricShow;
        private bool _notHoneycombShow;
        private bool _notTriHexagonShow;
        private bool _notGyroidShow;
        private bool _not3DHoneycombShow;
        private bool _notCubicShow;
        private bool _notCrossHatchShow;
        private bool _notHilbertCurveShow;
        private bool _notArchimedeanChordsShow;
        private bool _notOctagramSpiralShow;
        private bool _notCrossZigZagShow;
        /// <summary>
        /// The fields from here to _otherShow hold section visibility. Initialize loads them from
        /// the settings manager, and their setters write changes back to it.
        /// </summary>
        private bool _availableMaterialsShow;
        private bool _layerThicknessShow;
        private bool _firstLayerShow;
        private bool _externalShellShow;
        private bool _plasticPerimetersShow;
        private bool _reinforcedEntititesShow;
        private bool _reinforcedPerimetersShow;
        private bool _reinforcedInfillsShow;
        private bool _solidFiberInfillShow;
        private bool _cellularFiberInfillShow;
        private bool _solidPlasticInfillShow;
        private bool _cellularPlasticInfillShow;
        private bool _brimShow;
        private bool _skirtShow;
        private bool _overhangShow;
        private bool _supportShow;
        private bool _interfaceSupportShow;
        private bool _oozePreventionShow;
        private bool _wipeTowerShow;
        private bool _otherShow;
        #endregion

        #region public fields

        protected override bool IsModelBelmetoApproved => Model.IsBelmetoApproved.Total;

        /// <summary>
        /// Orders items by the base comparison first and breaks ties by profile name.
        /// string.Compare here is culture-sensitive and case-sensitive. Example: two profiles the
        /// base treats as equal, named "B" and "A", give a positive result, so "A" sorts first.
        /// </summary>
        public override int CompareTo(SettingsItemVM<ProfileSettings> other)
        {
            int delta = base.CompareTo(other);
            if (delta != 0)
                return delta;
            // Reached only when the base comparison ties, so the name never overrides it.
            return string.Compare(Model.Name.Total, other.Model.Name.Total);
        }

        /// <summary>
        /// The caption is looked up on each access, so it follows the localization provider's
        /// current strings.
        /// </summary>
        protected override string ModelTypeCaption => LocalizationProvider.Instance.GetString("Profile", "Entity");
        protected override string ModelName => Model.Name.Total;

        /// <summary>
        /// Each pair maps an enum value to its localized caption, in the order listed in the
        /// constructor. The list is built once, so captions use the language active when the view
        /// model was created.
        /// </summary>
        public IEnumerable<KeyValuePair<InfillType, string>> InfillTypesCollection { get; private set; }

        public IEnumerable<KeyValuePair<SupportInfillType, string>> SupportInfillTypesCollection { get; private set; }
        
        public IEnumerable<KeyValuePair<TreeSupportStyle, string>> TreeSupportStyleCollection { get; private set; }
        public IEnumerable<KeyValuePair<InterfaceSupportInfillType, string>> InterfaceSupportInfillTypesCollection { get; private set; }
        public IEnumerable<KeyValuePair<AnisogridRibPlacement, string>> AnisogridRibPlacementCollection { get; private set; }
        public IEnumerable<KeyValuePair<FiberPrintOrder, string>> FiberPrintOrdersCollection { get; private set; }
        /// <summary>
        /// Null until Initialize runs. Initialize swaps in a fresh collection each time it is
        /// called, so any binding should re-read this property.
        /// </summary>
        public ObservableCollection<PMVM> PMVMs { get; private set; }

        /// <summary>
        /// Drives the tree-support section. Like the other flag setters, it raises PropertyChanged
        /// only when the value really changes.
        /// </summary>
        public bool ShowTreeSupportSection
        {
            get => _showTreeSupportSection;
            set
            {
                // The equality guard keeps repeated recomputation in ModelOnPropertyChanged from
                // sending redundant notifications.
                if (_showTreeSupportSection == value) return;
                _showTreeSupportSection = value;
                OnPropertyChanged(nameof(ShowTreeSupportSection));
            }
        }

        public bool HasInterfaceSupport
        {
            get => _hasInterfaceSupport;
            set
            {
                if (_hasInterfaceSupport == value) return;
                _hasInterfaceSupport = value;
                OnPropertyChanged(nameof(HasInterfaceSupport));
            }
        }

        /// <summary>
        /// Example: with Concentric selected this is false while every other Not*Show flag is true.
        /// Selecting Grid, which has no flag of its own, leaves all of them true.
        /// </summary>
        public bool NotConcentricShow
        {
            get => _notConcentricShow;
            set
            {
                if (_notConcentricShow == value) return;
                _notConcentricShow = value;
                OnPropertyChanged(nameof(NotConcentricShow));
            }
        }

        public bool NotHoneycombShow
        {
            get => _notHoneycombShow;
            set
            {
                if (_notHoneycombShow == value) return;
                _notHoneycombShow = value;
                OnPropertyChanged(nameof(NotHoneycombShow));
            }
        }

        public bool NotTriHexagonShow
        {
            get => _notTriHexagonShow;
            set
            {
                if (_notTriHexagonShow == value) return;
                _notTriHexagonShow = value;
                OnPropertyChanged(nameof(NotTriHexagonShow));
            }
        }

        public bool NotGyroidShow
        {
            get => _notGyroidShow;
            set
            {
                if (_notGyroidShow == value) return;
                _notGyroidShow = value;
                OnPropertyChanged(nameof(NotGyroidShow));
            }
        }

        public bool Not3DHoneycombShow
        {
            get => _not3DHoneycombShow;
            set
            {
                if (_not3DHoneycombShow == value) return;
                _not3DHoneycombShow = value;
                OnPropertyChanged(nameof(Not3DHoneycombShow));
            }
        }

        public bool NotCubicShow
        {
            get => _notCubicShow;
            set
            {
                if (_notCubicShow == value) return;
                _notCubicShow = value;
                OnPropertyChanged(nameof(NotCubicShow));
            }
        }        
        
        public bool NotCrossHatchShow
        {
            get => _notCrossHatchShow;
            set
            {
                if (_notCrossHatchShow == value) return;
                _notCrossHatchShow = value;
                OnPropertyChanged(nameof(NotCrossHatchShow));
            }
        }      
        
        public bool NotHilbertCurveShow
        {
            get => _notHilbertCurveShow;
            set
            {
                if (_notHilbertCurveShow == value) return;
                _notHilbertCurveShow = value;
                OnPropertyChanged(nameof(NotHilbertCurveShow));
            }
        }
        
        public bool NotArchimedeanChordsShow
        {
            get => _notArchimedeanChordsShow;
            set
            {
                if (_notArchimedeanChordsShow == value) return;
                _notArchimedeanChordsShow = value;
                OnPropertyChanged(nameof(NotArchimedeanChordsShow));
            }
        }
        
        public bool NotOctagramSpiralShow
        {
            get => _notOctagramSpiralShow;
            set
            {
                if (_notOctagramSpiralShow == value) return;
                _notOctagramSpiralShow = value;
                OnPropertyChanged(nameof(NotOctagramSpiralShow));
            }
        }
        
        public bool NotCrossZigZagShow
        {
            get => _notCrossZigZagShow;
            set
            {
                if (_notCrossZigZagShow == value) return;
                _notCrossZigZagShow = value;
                OnPropertyChanged(nameof(NotCrossZigZagShow));
            }
        }
        #region показать поля
        /// <summary>
        /// Each visibility setter below first updates the field, then saves the value to
        /// SettingsManager, then notifies. The saved value is what the next Initialize reads back,
        /// so a user's expanded or collapsed state carries over.
        /// </summary>
        public bool AvailableMaterialsShow
        {
            get => _availableMaterialsShow;
            set
            {
                // Skipping unchanged values also skips the write to the settings manager.
                if (_availableMaterialsShow == value) return;
                _availableMaterialsShow = value;
                SettingsManager.ProfileAvailableMaterialsShow = value;
                OnPropertyChanged(nameof(AvailableMaterialsShow));
            }
        }        

        public bool LayerThicknessShow
        {
            get => _layerThicknessShow;
            set
            {
                if (_layerThicknessShow == value) return;
                _layerThicknessShow = value;
                SettingsManager.ProfileLayerThicknessShow = value;
                OnPropertyChanged(nameof(LayerThicknessShow));
            }
        }        
        
        public bool FirstLayerShow
        {
            get => _firstLayerShow;
            set
            {
                if (_firstLayerShow == value) return;
                _firstLayerShow = value;
                SettingsManager.ProfileFirstLayerShow = value;
                OnPropertyChanged(nameof(FirstLayerShow));
            }
        }        
        
        public bool ExternalShellShow
        {
            get => _externalShellShow;
            set
            {
                if (_externalShellShow == value) return;
                _externalShellShow = value;
                SettingsManager.ProfileExternalShellShow = value;
                OnPropertyChanged(nameof(ExternalShellShow));
            }
        }        
        
        public bool PlasticPerimetersShow
        {
            get => _plasticPerimetersShow;
            set
            {
                if (_plasticPerimetersShow == value) return;
                _plasticPerimetersShow = value;
                SettingsManager.ProfilePlasticPerimetersShow = value;
                OnPropertyChanged(nameof(PlasticPerimetersShow));
            }
        }        
        
        public bool ReinforcedEntititesShow
        {
            get => _reinforcedEntititesShow;
            set
            {
                if (_reinforcedEntititesShow == value) return;
                _reinforcedEntititesShow = value;
                SettingsManager.ProfileReinforcedEntititesShow = value;
                OnPropertyChanged(nameof(ReinforcedEntititesShow));
            }
        }        
        
        public bool ReinforcedPerimetersShow
        {
            get => _reinforcedPerimetersShow;
            set
            {
                if (_reinforcedPerimetersShow == value) return;
                _reinforcedPerimetersShow = value;
                SettingsManager.ProfileReinforcedPerimetersShow = value;
                OnPropertyChanged(nameof(ReinforcedPerimetersShow));
            }
        }        
        
        public bool ReinforcedInfillsShow
        {
            get => _reinforcedInfillsShow;
            set
            {
                if (_reinforcedInfillsShow == value) return;
                _reinforcedInfillsShow = value;
                SettingsManager.ProfileReinforcedInfillsShow = value;
                OnPropertyChanged(nameof(ReinforcedInfillsShow));
            }
        }        
        
        public bool SolidFiberInfillShow
        {
            get => _solidFiberInfillShow;
            set
            {
                if (_solidFiberInfillShow == value) return;
                _solidFiberInfillShow = value;
                SettingsManager.ProfileSolidFiberInfillShow = value;
                OnPropertyChanged(nameof(SolidFiberInfillShow));
            }
        }        
        
        public bool CellularFiberInfillShow
        {
            get => _cellularFiberInfillShow;
            set
            {
                if (_cellularFiberInfillShow == value) return;
                _cellularFiberInfillShow = value;
                SettingsManager.ProfileCellularFiberInfillShow = value;
                OnPropertyChanged(nameof(CellularFiberInfillShow));
            }
        }        
        
        public bool SolidPlasticInfillShow
        {
            get => _solidPlasticInfillShow;
            set
            {
                if (_solidPlasticInfillShow == value) return;
                _solidPlasticInfillShow = value;
                SettingsManager.ProfileSolidPlasticInfillShow = value;
                OnPropertyChanged(nameof(SolidPlasticInfillShow));
            }
        }        
        
        public bool CellularPlasticInfillShow
        {
            get => _cellularPlasticInfillShow;
            set
            {
                if (_cellularPlasticInfillShow == value) return;
                _cellularPlasticInfillShow = value;
                SettingsManager.ProfileCellularPlasticInfillShow = value;
                OnPropertyChanged(nameof(CellularPlasticInfillShow));
            }
        }        
        
        public bool BrimShow
        {
            get => _brimShow;
            set
            {
                if (_brimShow == value) return;
                _brimShow = value;
                SettingsManager.ProfileBrimShow = value;
                OnPropertyChanged(nameof(BrimShow));
            }
        }        
        
        public bool SkirtShow
        {
            get => _skirtShow;
            set
            {
                if (_skirtShow == value) return;
                _skirtShow = value;
                SettingsManager.ProfileSkirtShow = value;
                OnPropertyChanged(nameof(SkirtShow));
            }
        }        
        
        /// <summary>
        /// This property maps to SettingsManager.ProfileOverhangsShow (plural), which is the same
        /// name Initialize reads.
        /// </summary>
        public bool OverhangShow
        {
            get => _overhangShow;
            set
            {
                if (_overhangShow == value) return;
                _overhangShow = value;
                SettingsManager.ProfileOverhangsShow = value;
                OnPropertyChanged(nameof(OverhangShow));
            }
        }        
        
        public bool SupportShow
        {
            get => _supportShow;
            set
            {
                if (_supportShow == value) return;
                _supportShow = value;
                SettingsManager.ProfileSupportShow = value;
                OnPropertyChanged(nameof(SupportShow));
            }
        }        
        
        public bool InterfaceSupportShow
        {
            get => _interfaceSupportShow;
            set
            {
                if (_interfaceSupportShow == value) return;
                _interfaceSupportShow = value;
                SettingsManager.ProfileInterfaceSupportShow = value;
                OnPropertyChanged(nameof(InterfaceSupportShow));
            }
        }        
        
        public bool OozePreventionShow
        {
            get => _oozePreventionShow;
            set
            {
                if (_oozePreventionShow == value) return;
                _oozePreventionShow = value;
                SettingsManager.ProfileOozePreventionShow = value;
                OnPropertyChanged(nameof(OozePreventionShow));
            }
        }        
        
        public bool WipeTowerShow
        {
            get => _wipeTowerShow;
            set
            {
                if (_wipeTowerShow == value) return;
                _wipeTowerShow = value;
                SettingsManager.ProfileWipeTowerShow = value;
                OnPropertyChanged(nameof(WipeTowerShow));
            }
        }        
        
        public bool OtherShow
        {
            get => _otherShow;
            set
            {
                if (_otherShow == value) return;
                _otherShow = value;
                SettingsManager.ProfileOtherShow = value;
                OnPropertyChanged(nameof(OtherShow));
            }
        }        
        #endregion
        #endregion
        #region private methods

        #region constructors
        /// <summary>
        /// Only the option lists are built here. Everything that depends on the model or the stores
        /// waits for Initialize, because Model and StoreManager are not available yet.
        /// </summary>
        public SettingsItemVMProfile()
        {
            // The order of entries here is the order offered to the user.
            InfillTypesCollection = new List<KeyValuePair<InfillType, string>>()
            {
                new KeyValuePair<InfillType, string>(InfillType.Rectilinear, LocalizationProvider.Instance.GetString("InfillPlasticCellular", "TypeRectilinear")),
                new KeyValuePair<InfillType, string>(InfillType.Grid, LocalizationProvider.Instance.GetString("InfillPlasticCellular", "TypeGrid")),
                new KeyValuePair<InfillType, string>(InfillType.Triangles, LocalizationProvider.Instance.GetString("InfillPlasticCellular", "TypeTriangles")),
                new KeyValuePair<InfillType, string>(InfillType.ZigZag, LocalizationProvider.Instance.GetString("InfillPlasticCellular", "TypeZigZag")),
                new KeyValuePair<InfillType, string>(InfillType.Concentric, LocalizationProvider.Instance.GetString("InfillPlasticCellular", "TypeConcentric")),           
                new KeyValuePair<InfillType, string>(InfillType.Honeycomb, LocalizationProvider.Instance.GetString("InfillPlasticCellular", "TypeHoneycomb")),
                new KeyValuePair<InfillType, string>(InfillType.TriHexagon, LocalizationProvider.Instance.GetString("InfillPlasticCellular", "TypeTriHexagon")),
                new KeyValuePair<InfillType, string>(InfillType.Gyroid, LocalizationProvider.Instance.GetString("InfillPlasticCellular", "TypeGyroid")),
                new KeyValuePair<InfillType, string>(InfillType.Honeycomb3D, LocalizationProvider.Instance.GetString("InfillPlasticCellular", "Type3DHoneycomb")),
                new KeyValuePair<InfillType, string>(InfillType.Cubic, LocalizationProvider.Instance.GetString("InfillPlasticCellular", "TypeCubic")),
                new KeyValuePair<InfillType, string>(InfillType.CrossHatch, LocalizationProvider.Instance.GetString("InfillPlasticCellular", "TypeCrossHatch")),
                new KeyValuePair<InfillType, string>(InfillType.HilbertCurve, LocalizationProvider.Instance.GetString("InfillPlasticCellular", "TypeHilbertCurve")),
                new KeyValuePair<InfillType, string>(InfillType.ArchimedeanChords, LocalizationProvider.Instance.GetString("InfillPlasticCellular", "TypeArchimedeanChords")),
                new KeyValuePair<InfillType, string>(InfillType.OctagramSpiral, LocalizationProvider.Instance.GetString("InfillPlasticCellular", "TypeOctagramSpiral")),
            };

            SupportInfillTypesCollection = new List<KeyValuePair<SupportInfillType, string>>()
            {
                new KeyValuePair<SupportInfillType, string>(SupportInfillType.Grid, LocalizationProvider.Instance.GetString("Support", "InfillTypeGrid")),
                new KeyValuePair<SupportInfillType, string>(SupportInfillType.ZigZag, LocalizationProvider.Instance.GetString("Support", "InfillTypeZigZag")),
                new KeyValuePair<SupportInfillType, string>(SupportInfillType.Tree, LocalizationProvider.Instance.GetString("Support", "InfillTypeTree")),
            };

            TreeSupportStyleCollection = new List<KeyValuePair<TreeSupportStyle, string>>()
            {
                new KeyValuePair<TreeSupportStyle, string>(TreeSupportStyle.Slim, LocalizationProvider.Instance.GetString("Support", "TreeSupportStyleSlim")),
                new KeyValuePair<TreeSupportStyle, string>(TreeSupportStyle.Strong, LocalizationProvider.Instance.GetString("Support", "TreeSupportStyleStrong")),
            };

            // Interface support reuses the cellular infill captions (TypeZigZag, TypeGrid,
            // TypeLine) rather than having captions of its own.
            InterfaceSupportInfillTypesCollection = new List<KeyValuePair<InterfaceSupportInfillType, string>>()
            {
                new KeyValuePair<InterfaceSupportInfillType, string>(InterfaceSupportInfillType.ZigZag, LocalizationProvider.Instance.GetString("InfillPlasticCellular", "TypeZigZag")),
                new KeyValuePair<InterfaceSupportInfillType, string>(InterfaceSupportInfillType.Grid, LocalizationProvider.Instance.GetString("InfillPlasticCellular", "TypeGrid")),
                new KeyValuePair<InterfaceSupportInfillType, string>(InterfaceSupportInfillType.Line, LocalizationProvider.Instance.GetString("InfillPlasticCellular", "TypeLine")),
            };
        AnisogridRibPlacementCollection = new List<KeyValuePair<AnisogridRibPlacement, string>>()
            {
                new KeyValuePair<AnisogridRibPlacement, string>(AnisogridRibPlacement.NearApex, LocalizationProvider.Instance.GetString("InfillFiber", "RibPlacementTypeNearApex")),
                new KeyValuePair<AnisogridRibPlacement, string>(AnisogridRibPlacement.Middle, LocalizationProvider.Instance.GetString("InfillFiber", "RibPlacementTypeMiddle")),
            };
            FiberPrintOrdersCollection = new List<KeyValuePair<FiberPrintOrder, string>>()
            {
                new KeyValuePair<FiberPrintOrder, string>(FiberPrintOrder.First, LocalizationProvider.Instance.GetString("FiberPrinting", "FiberPrintOrderFirst")),
                new KeyValuePair<FiberPrintOrder, string>(FiberPrintOrder.Last, LocalizationProvider.Instance.GetString("FiberPrinting", "FiberPrintOrderLast")),
                new KeyValuePair<FiberPrintOrder, string>(FiberPrintOrder.BeforeInset0, LocalizationProvider.Instance.GetString("FiberPrinting", "FiberPrintOrderBeforeInset0")),
            };
        }
        #endregion

        #region events
        /// <summary>
        /// Keeps exactly one IsAvailableChanged subscription per PMVM while it is in the
        /// collection. Only Add and Remove actions are handled. Move notifications from SortPMVMs
        /// change no handlers.
        /// </summary>
        private void PMVMsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // NewItems holds the PMVMs just inserted. Each of them starts routing availability
                // toggles to PMVMOnPropertyChanged.
                foreach (var PMVM in e.NewItems.Cast<PMVM>())
                {
                    PMVM.IsAvailableChanged += PMVMOnPropertyChanged;
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Detaching on removal stops a dropped PMVM from creating or deleting PMSettings
                // later.
                foreach (var PMVM in e.OldItems.Cast<PMVM>())
                {
                    PMVM.IsAvailableChanged -= PMVMOnPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Sorts in place with Move instead of clearing and re-adding, so subscriptions and bound
        /// item containers stay intact. It relies on PMVM's own comparison. Example: PMVMs [C, A,
        /// B] sorts to [A, B, C]. At i=0, A moves from 1 to 0, giving [A, C, B]. At i=1, B moves
        /// from 2 to 1, giving [A, B, C]. At i=2, C is already in place.
        /// </summary>
        private void SortPMVMs()
        {
            // A copy is sorted so that PMVMs can be moved step by step toward it. Sorting PMVMs
            // directly is not possible, because ObservableCollection has no Sort.
            var materialsSorted = new List<PMVM>(PMVMs);
            materialsSorted.Sort();
            for (int i = 0; i < materialsSorted.Count; i++)
            {
                // After step i, positions 0..i already match the sorted copy, so IndexOf always
                // finds the item at index i or later.
                PMVMs.Move(PMVMs.IndexOf(materialsSorted[i]), i);
            }
        }

        /// <summary>
        /// Turns a PMVM availability toggle into a store change. The flag e is the new
        /// availability. If it is true and no PMSettings exists, one is created. If it is false and
        /// one exists, it is removed. Any other combination does nothing, so repeated or echoed
        /// toggles never duplicate or double-delete an entry.
        /// </summary>
        private void PMVMOnPropertyChanged(object sender, bool e)
        {
            var model = (PMVM)sender;
            // Looks up the entry for this profile and the PMVM's current material, which
            // SetMaterial may have changed.
            var settings = StoreManager.GetPMSettings(Model, model.Material);
            if (e && settings == null)
            {
                StoreManager.CreateAndAddNewPM(Model, model.Material);
            }
            else if (!e && settings != null)
            {
                StoreManager.RemoveItemSettings(settings);
            }
        }

        /// <summary>
        /// Mirrors changes to the plastic and composite stores into PMVMs. Both store events share
        /// this handler. PMVMs are matched by GUID on add and by reference on remove, and the list
        /// is re-sorted after either change.
        /// </summary>
        private void MaterialStoreOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var material in e.NewItems.Cast<IMaterial>())
                {
                    // Composite materials appear only while the profile allows fiber generation.
                    // ModelOnPropertyChanged adds or removes them when that setting flips.
                    if (material is CompositeSettings && !Model.AllowGenerateFiber.Total)
                        continue;

                    var pMSettings = StoreManager.GetPMSettings(Model, material);
                    // SingleOrDefault throws if two PMVMs share a GUID, so the code depends on at
                    // most one PMVM per material GUID.
                    var findVM = PMVMs.SingleOrDefault(a => a.Material.GUID == material.GUID);
                    // A PMVM already showing a temporary material keeps it. A newly added material
                    // with the same GUID does not displace it.
                    if (findVM != null && findVM.Material.IsTemp)
                        continue;

                    if (findVM != null)
                    {
                        // Rebinds an existing PMVM to the added material and recomputes
                        // availability from the store. If that raises IsAvailableChanged,
                        // PMVMOnPropertyChanged finds the store already matching and changes
                        // nothing.
                        findVM.SetMaterial(material);
                        findVM.IsAvailable = pMSettings != null;
                    }
                    else
                    {
                        // New PMVMs are hooked by PMVMsOnCollectionChanged when added, so they
                        // need no manual subscription here.
                        var PMVM = new PMVM(pMSettings != null, material);
                        PMVMs.Add(PMVM);
                    }
                }
                SortPMVMs();
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var material in e.OldItems.Cast<IMaterial>())
                {
                    // Matched by reference, so the lookup finds only the PMVM holding this exact
                    // removed instance.
                    var findVM = PMVMs.SingleOrDefault(a => a.Material == material);
                    if (findVM != null)
                    {
                        // When a temporary material goes away, the PMVM falls back to the
                        // persistent material with the same GUID if there is one. Its availability
                        // then comes from the lookup with false. Only when no persistent material
                        // exists is the PMVM removed.
                        if (material.IsTemp)
                        {
                            var pmSettings = StoreManager.GetPMSettings(Model, material, false);
                            var persistentMaterial = StoreManager.GetMaterial(material.GUID, false);
                            if (persistentMaterial == null)
                                PMVMs.Remove(findVM);
                            else
                            {
                                findVM.SetMaterial(persistentMaterial);
                                findVM.IsAvailable = pmSettings != null;
                            }
                        }
                        else
                            PMVMs.Remove(findVM);
                    }
                }
                SortPMVMs();
            }
        }

        /// <summary>
        /// Keeps IsAvailable in step when PMSettings entries are added or removed outside this view
        /// model. Entries that do not contain this profile are ignored, and so are materials that
        /// have no PMVM.
        /// </summary>
        private void PMStoreCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var pmSettings in e.NewItems.Cast<PMSettings>())
                {
                    // The store holds entries for every profile, so only those where
                    // IsContainerFor returns true for this Model apply here.
                    if (pmSettings.IsContainerFor(Model))
                    {
                        Guid materialGuid = pmSettings.GetMaterialGuid();
                        var findVM = PMVMs.SingleOrDefault(a => a.Material.GUID == materialGuid);
                        if (findVM != null)
                            findVM.IsAvailable = true;
                    }
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var pmSettings in e.OldItems.Cast<PMSettings>())
                {
                    if (pmSettings.IsContainerFor(Model))
                    {
                        Guid materialGuid = pmSettings.GetMaterialGuid();
                        var findVM = PMVMs.SingleOrDefault(a => a.Material.GUID == materialGuid);
                        if (findVM != null)
                            findVM.IsAvailable = false;
                    }
                }
            }
        }
        #endregion

        #region others
        /// <summary>
        /// Builds the initial PMVMs. A temporary material replaces the non-temporary one with the
        /// same GUID. Example: non-temporary {G1, G2} and temporary {G1'} give {G2, G1'}.
        /// Composites are skipped unless fiber generation is allowed, and the result is sorted once
        /// at the end.
        /// </summary>
        private void InitFromStores()
        {
            var nonTempMaterials = (StoreManager.GetItemSettings<PlasticSettings>().Where(a => !a.IsTemp)).Cast<IMaterial>().Concat(StoreManager.GetItemSettings<CompositeSettings>().Where(a => !a.IsTemp)).ToList();
            var tempMaterials = StoreManager.GetItemSettings<PlasticSettings>().Where(a => a.IsTemp).Cast<IMaterial>().Concat(StoreManager.GetItemSettings<CompositeSettings>().Where(a => a.IsTemp)).ToList();
            foreach (var tempMaterial in tempMaterials)
            {
                var first = nonTempMaterials.FirstOrDefault(a => a.GUID == tempMaterial.GUID);
                // If no non-temporary twin exists, first is null and Remove finds nothing, so the
                // list is unchanged.
                nonTempMaterials.Remove(first);
            }
            nonTempMaterials.AddRange(tempMaterials);
            foreach (var material in nonTempMaterials)
            {
                if (material is CompositeSettings && !Model.AllowGenerateFiber.Total)
                    continue;

                // A material counts as available if either lookup finds an entry. The overload
                // with false is tried only when the default lookup returns null.
                var pmSettings = StoreManager.GetPMSettings(Model, material) ?? StoreManager.GetPMSettings(Model, material, false);
                var PMVMVM = new PMVM(pmSettings != null, material);
                // PMVMsOnCollectionChanged is already attached by Initialize, so each PMVM added
                // here gets its IsAvailableChanged handler.
                PMVMs.Add(PMVMVM);
            }
            SortPMVMs();
        }
        #endregion
        #endregion
        #region public methods


        /// <summary>
        /// Binds the view model to a profile and its stores. Call it before Subscribe, Unsubscribe
        /// or Dispose, which all use PMVMs and StoreManager. It runs the base setup first, so Model
        /// and StoreManager are set before anything below reads them.
        /// </summary>
        public override void Initialize(ProfileSettings item, StoreManager storeManager,
            ISettingsManager settingsManager, LicenseManager licenseManager, Action<LicenseErrorCode, string> openErrorLicenseWindow)
        {
            base.Initialize(item, storeManager, settingsManager, licenseManager, openErrorLicenseWindow);

            // Detaches from the previous collection so that a repeated Initialize does not leave
            // the old one wired to this instance.
            if (PMVMs != null)
                PMVMs.CollectionChanged -= PMVMsOnCollectionChanged;
            PMVMs = new ObservableCollection<PMVM>();
            PMVMs.CollectionChanged += PMVMsOnCollectionChanged;

            // Store handlers are attached before InitFromStores. Plastic and composite stores
            // share one handler.
            StoreManager.GetItemSettings<PlasticSettings>().CollectionChanged += MaterialStoreOnCollectionChanged;
            
            StoreManager.GetItemSettings<CompositeSettings>().CollectionChanged += MaterialStoreOnCollectionChanged;
            StoreManager.GetItemSettings<PMSettings>().CollectionChanged += PMStoreCollectionChanged;
            InitFromStores();

            // Fields are assigned directly rather than through the setters. This avoids
            // PropertyChanged events and avoids writing the just-read values straight back to the
            // settings manager.
            _availableMaterialsShow = settingsManager.ProfileAvailableMaterialsShow;
            _layerThicknessShow = settingsManager.ProfileLayerThicknessShow;
            _firstLayerShow = settingsManager.ProfileFirstLayerShow;
            _externalShellShow = settingsManager.ProfileExternalShellShow;
            _plasticPerimetersShow = settingsManager.ProfilePlasticPerimetersShow;
            _reinforcedEntititesShow = settingsManager.ProfileReinforcedEntititesShow;
            _reinforcedPerimetersShow = settingsManager.ProfileReinforcedPerimetersShow;
            _reinforcedInfillsShow = settingsManager.ProfileReinforcedInfillsShow;
            _solidFiberInfillShow = settingsManager.ProfileSolidFiberInfillShow;
            _cellularFiberInfillShow = settingsManager.ProfileCellularFiberInfillShow;
            _solidPlasticInfillShow = settingsManager.ProfileSolidPlasticInfillShow;
            _cellularPlasticInfillShow = settingsManager.ProfileCellularPlasticInfillShow;
            _brimShow = settingsManager.ProfileBrimShow;
            _skirtShow = settingsManager.ProfileSkirtShow;
            _overhangShow = settingsManager.ProfileOverhangsShow;
            _supportShow = settingsManager.ProfileSupportShow;
            _interfaceSupportShow = settingsManager.ProfileInterfaceSupportShow;
            _oozePreventionShow = settingsManager.ProfileOozePreventionShow;
            _wipeTowerShow = settingsManager.ProfileWipeTowerShow;
            _otherShow = settingsManager.ProfileOtherShow;
            // Each Not*Show flag starts from the model's current cellular infill type, using the
            // same tests ModelOnPropertyChanged applies later.
            _notConcentricShow = Model.InfillPCellularFillType.Total != InfillType.Concentric;
            _notHoneycombShow = Model.InfillPCellularFillType.Total != InfillType.Honeycomb;
            _notTriHexagonShow = Model.InfillPCellularFillType.Total != InfillType.TriHexagon;
            _not3DHoneycombShow = Model.InfillPCellularFillType.Total != InfillType.TriHexagon;
            _notGyroidShow = Model.InfillPCellularFillType.Total != InfillType.Gyroid;
            _not3DHoneycombShow = Model.InfillPCellularFillType.Total != InfillType.Honeycomb3D;
            _notCubicShow = Model.InfillPCellularFillType.Total != InfillType.Cubic;
            _notCrossHatchShow = Model.InfillPCellularFillType.Total != InfillType.CrossHatch;
            _notHilbertCurveShow = Model.InfillPCellularFillType.Total != InfillType.HilbertCurve;
            _notArchimedeanChordsShow = Model.InfillPCellularFillType.Total != InfillType.ArchimedeanChords;
            _notOctagramSpiralShow = Model.InfillPCellularFillType.Total != InfillType.OctagramSpiral;
            _notCrossZigZagShow = Model.InfillPCellularFillType.Total != InfillType.CrossZigZag;
            // Uses the same formula as ModelOnPropertyChanged. Example: GenerateSupport true with
            // Grid fill gives false here while _hasInterfaceSupport is true.
            _showTreeSupportSection = Model.GenerateSupport.Total && Model.SupportFillType.Total == SupportInfillType.Tree;
            _hasInterfaceSupport = Model.GenerateSupport.Total;
        }


        /// <summary>
        /// Runs the base handling first, then recomputes only the flags tied to the changed
        /// property. Assignments go through the property setters, so bindings are notified only
        /// when a flag actually flips.
        /// </summary>
        protected override void ModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ModelOnPropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                // Both properties feed the same two flags, so either one changing triggers a full
                // recomputation of both.
                case nameof(Model.GenerateSupport):
                case nameof(Model.SupportFillType):
                    ShowTreeSupportSection = Model.GenerateSupport.Total && Model.SupportFillType.Total == SupportInfillType.Tree;
                    HasInterfaceSupport = Model.GenerateSupport.Total;
                    break;
                case nameof(Model.InfillPCellularFillType):
                    NotConcentricShow = Model.InfillPCellularFillType.Total != InfillType.Concentric;
                    NotHoneycombShow = Model.InfillPCellularFillType.Total != InfillType.Honeycomb;
                    NotTriHexagonShow = Model.InfillPCellularFillType.Total != InfillType.TriHexagon;
                    NotGyroidShow = Model.InfillPCellularFillType.Total != InfillType.Gyroid;
                    Not3DHoneycombShow = Model.InfillPCellularFillType.Total != InfillType.Honeycomb3D;
                    NotCubicShow = Model.InfillPCellularFillType.Total != InfillType.Cubic;
                    NotCrossHatchShow = Model.InfillPCellularFillType.Total != InfillType.CrossHatch;
                    NotHilbertCurveShow = Model.InfillPCellularFillType.Total != InfillType.HilbertCurve;
                    NotArchimedeanChordsShow = Model.InfillPCellularFillType.Total != InfillType.ArchimedeanChords;
                    NotOctagramSpiralShow = Model.InfillPCellularFillType.Total != InfillType.OctagramSpiral;
                    NotCrossZigZagShow = Model.InfillPCellularFillType.Total != InfillType.CrossZigZag;
                    break;
                // Adds or removes composite PMVMs to match the profile's permission to generate
                // fiber.
                case nameof(Model.AllowGenerateFiber):
                    if (Model.AllowGenerateFiber.Total)
                    {
                        var materials = StoreManager.GetItemSettings<CompositeSettings>();
                        foreach (var composite in materials)
                        {
                            // Skips a non-temporary composite that has a temporary twin with the
                            // same GUID, matching the shadowing used in InitFromStores.
                            if (!composite.IsTemp && materials.FirstOrDefault(a => a.IsTemp && a.GUID == composite.GUID) != null)
                                continue;
                            // Matched by reference, so a composite already shown by a PMVM is not
                            // added twice.
                            if (PMVMs.SingleOrDefault(a => a.Material == composite) == null)
                            {
                                // Availability reflects whether this profile already has a
                                // PMSettings entry for the composite.
                                var PMVM = new PMVM(StoreManager.GetPMSettings(Model, composite) != null, composite);
                                PMVMs.Add(PMVM);
                            }
                        }
                        SortPMVMs();
                    }
                    else
                    {
                        // Walks backwards so that RemoveAt does not shift items still to be
                        // visited. Example: [P, C1, C2] removes C2 at index 2, then C1 at index 1,
                        // and keeps P. Each removal detaches its handler through
                        // PMVMsOnCollectionChanged.
                        for (int i = PMVMs.Count - 1; i >= 0; i--)
                        {
                            if (!PMVMs[i].IsPlastic)
                                PMVMs.RemoveAt(i);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Provides the fixed base file name the base class uses when exporting this item.
        /// </summary>
        protected override string GetFileNameForExport()
        {
            return "profile";
        }

        #region Subscribe/Unsubscribe

        /// <summary>
        /// Re-attaches the same handlers that Unsubscribe removes, including each current PMVM's
        /// IsAvailableChanged. The pair is meant to be used as a balanced on/off switch around
        /// periods when store events should be ignored.
        /// </summary>
        public override void Subscribe()
        {
            PMVMs.CollectionChanged += PMVMsOnCollectionChanged;
            StoreManager.GetItemSettings<PlasticSettings>().CollectionChanged += MaterialStoreOnCollectionChanged;
            StoreManager.GetItemSettings<CompositeSettings>().CollectionChanged += MaterialStoreOnCollectionChanged;
            StoreManager.GetItemSettings<PMSettings>().CollectionChanged += PMStoreCollectionChanged;
            // PMVMs already in the collection raise no Add event, so their handlers are attached
            // directly here.
            PMVMs.ForEach(a => a.IsAvailableChanged += PMVMOnPropertyChanged);
        }

        /// <summary>
        /// Stops store and collection events from reaching this instance and detaches every PMVM.
        /// Nothing fires later to recreate or delete PMSettings on its behalf.
        /// </summary>
        public override void Unsubscribe()
        {
            PMVMs.CollectionChanged -= PMVMsOnCollectionChanged;
            StoreManager.GetItemSettings<PlasticSettings>().CollectionChanged -= MaterialStoreOnCollectionChanged;
            StoreManager.GetItemSettings<CompositeSettings>().CollectionChanged -= MaterialStoreOnCollectionChanged;
            StoreManager.GetItemSettings<PMSettings>().CollectionChanged -= PMStoreCollectionChanged;
            PMVMs.ForEach(a => a.IsAvailableChanged -= PMVMOnPropertyChanged);
        }

        /// <summary>
        /// Disposal only unhooks events; PMVMs and the option lists are left as they are.
        /// </summary>
        public override void Dispose()
        {
            Unsubscribe();
        }
        #endregion
        #endregion
    }
}
