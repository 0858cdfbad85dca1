/*
 * Wraps a mask rule for display, exposing a localized priority label, a fiber-generation flag read
 * from the profile, and eleven flags, each true unless the model's cellular fill type equals that
 * flag's infill type. The constructor and SetProfile subscribe to change events on the profile's
 * fiber setting and on the fill type, and each change is re-raised as PropertyChanged so bound
 * views refresh. The Up and Down commands pass priority moves to the model manager and report
 * themselves disabled after disposal. Dispose detaches both handlers, and only its first call has
 * any effect.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Aura.CORE;
using Aura.Managers.Model;
using Cyrinia.LM;
using LicenseManager = Cyrinia.LM.LicenseManager;
using Cyrinia.LM.Enums;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Settings.Profile;
using GUILib.Localization;
using Prism.Commands;

namespace Aura.ViewModels
{
    public class MaskDataVM : INotifyPropertyChanged, IDisposable
    {
        private readonly ModelManager _modelManager;
        private readonly LicenseManager _licenseManager;

        /// <summary>
        /// Set by Dispose and read by both commands' can-execute predicates, so neither command
        /// reports itself executable afterwards.
        /// </summary>
        private bool _isDisposed;
        /// <summary>
        /// May be null, in which case IsAllowGenerateFiber is false and nothing is subscribed;
        /// SetProfile can replace it later.
        /// </summary>
        private ProfileSettings _profile;

        /// <summary>
        /// Backing values for the flags. They stay false until UpdatShow runs, which the
        /// constructor does only when the model has a fill type.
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

        public Edition Edition => _licenseManager.Edition;

        public MaskRuleExt Model { get; private set; }

        /// <summary>
        /// Appends the numeric priority to a localized prefix. This class raises no change notice
        /// for it when the priority moves.
        /// </summary>
        public string PriorityString => LocalizationProvider.Instance.GetString("Common", "PriorityForConcat") + Model.Priority;

        /// <summary>
        /// False without a profile. Otherwise it follows the setting's Total, and any property
        /// change on that setting re-raises this property's notice.
        /// </summary>
        public bool IsAllowGenerateFiber => _profile is not null && _profile.AllowGenerateFiber.Total;

        public bool NotConcentricShow
        {
            get => _notConcentricShow;
            // Equal values are ignored, so UpdatShow notifies only flags that flip. For example,
            // switching from Gyroid to Cubic notifies NotGyroidShow (false to true) and
            // NotCubicShow (true to false) only.
            private set
            {
                if (_notConcentricShow == value) return;
                _notConcentricShow = value;
                OnPropertyChanged();
            }
        }

        public bool NotHoneycombShow
        {
            get => _notHoneycombShow;
            private set
            {
                if (_notHoneycombShow == value) return;
                _notHoneycombShow = value;
                OnPropertyChanged();
            }
        }

        public bool NotTriHexagonShow
        {
            get => _notTriHexagonShow;
            private set
            {
                if (_notTriHexagonShow == value) return;
                _notTriHexagonShow = value;
                OnPropertyChanged();
            }
        }

        public bool NotGyroidShow
        {
            get => _notGyroidShow;
            private set
            {
                if (_notGyroidShow == value) return;
                _notGyroidShow = value;
                OnPropertyChanged();
            }
        }

        public bool Not3DHoneycombShow
        {
            get => _not3DHoneycombShow;
            private set
            {
                if (_not3DHoneycombShow == value) return;
                _not3DHoneycombShow = value;
                OnPropertyChanged();
            }
        }

        public bool NotCubicShow
        {
            get => _notCubicShow;
            private set
            {
                if (_notCubicShow == value) return;
                _notCubicShow = value;
                OnPropertyChanged();
            }
        }

        public bool NotCrossHatchShow
        {
            get => _notCrossHatchShow;
            private set
            {
                if (_notCrossHatchShow == value) return;
                _notCrossHatchShow = value;
                OnPropertyChanged();
            }
        }

        public bool NotHilbertCurveShow
        {
            get => _notHilbertCurveShow;
            private set
            {
                if (_notHilbertCurveShow == value) return;
                _notHilbertCurveShow = value;
                OnPropertyChanged();
            }
        }

        public bool NotArchimedeanChordsShow
        {
            get => _notArchimedeanChordsShow;
            private set
            {
                if (_notArchimedeanChordsShow == value) return;
                _notArchimedeanChordsShow = value;
                OnPropertyChanged();
            }
        }

        public bool NotOctagramSpiralShow
        {
            get => _notOctagramSpiralShow;
            private set
            {
                if (_notOctagramSpiralShow == value) return;
                _notOctagramSpiralShow = value;
                OnPropertyChanged();
            }
        }

        public bool NotCrossZigZagShow
        {
            get => _notCrossZigZagShow;
            private set
            {
                if (_notCrossZigZagShow == value) return;
                _notCrossZigZagShow = value;
                OnPropertyChanged();
            }
        }

        public DelegateCommand UpCommand { get; private set; }

        public DelegateCommand DownCommand { get; private set; }

        public MaskDataVM(MaskRuleExt model, ModelManager modelManager, ProfileSettings profile, LicenseManager licenseManager)
        {
            _modelManager = modelManager;
            _licenseManager = licenseManager;
            _profile = profile;
            Model = model;

            // Keeps IsAllowGenerateFiber bindings current when the profile's setting changes.
            if (_profile is not null)
                _profile.AllowGenerateFiber.PropertyChanged += AllowGenerateFiberOnPropertyChanged;

            // Without a fill type there is no subscription and the flags keep their false
            // defaults.
            if (Model.InfillPCellularFillType is not null)
            {
                Model.InfillPCellularFillType.PropertyChanged += InfillPCellularFillType_PropertyChanged;
                UpdatShow();
            }

            // Up is enabled only while priority is above 1, so 1 is the highest position. Down
            // asks the manager whether the rule is already at its maximum. Both lambdas capture
            // the model parameter, which is the same object stored in Model.
            UpCommand = new DelegateCommand(() => _modelManager.UpPriorityToMask(model), () => !_isDisposed && model.Priority > 1);
            DownCommand = new DelegateCommand(() => _modelManager.DownPriorityToMask(model), () => !_isDisposed && !_modelManager.IsMaxPriority(model));
        }

        /// <summary>
        /// Moves the fiber subscription from the old profile to the new one, then re-raises the
        /// fiber flag and recomputes the infill flags.
        /// </summary>
        public void SetProfile(ProfileSettings profile)
        {
            if (_profile is not null)
                _profile.AllowGenerateFiber.PropertyChanged -= AllowGenerateFiberOnPropertyChanged;

            // Removing before re-adding leaves exactly one fill type subscription, however often
            // SetProfile is called.
            if (Model.InfillPCellularFillType is not null)
                Model.InfillPCellularFillType.PropertyChanged -= InfillPCellularFillType_PropertyChanged;

            _profile = profile;

            if (_profile is not null)
                _profile.AllowGenerateFiber.PropertyChanged += AllowGenerateFiberOnPropertyChanged;

            if (Model.InfillPCellularFillType is not null)
                Model.InfillPCellularFillType.PropertyChanged += InfillPCellularFillType_PropertyChanged;

            OnPropertyChanged(nameof(IsAllowGenerateFiber));
            UpdatShow();
        }

        private void InfillPCellularFillType_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Total feeds the flags, so other property changes are ignored.
            if (e.PropertyName == nameof(Model.InfillPCellularFillType.Total))
                UpdatShow();
        }

        /// <summary>
        /// Reads Total for every comparison. When it matches one of the eleven types, exactly one
        /// flag ends up false; otherwise all are true.
        /// </summary>
        private void UpdatShow()
        {
            NotConcentricShow = Model.InfillPCellularFillType.Total != InfillType.Concentric;
            NotHoneycombShow = Model.InfillPCellularFillType.Total != InfillType.Honeycomb;
            NotTriHexagonShow = Model.InfillPCellularFillType.Total != InfillType.TriHexagon;
            NotGyroidShow = Model.InfillPCellularFillType.Total != InfillType.Gyroid;
            Not3DHoneycombShow = Model.InfillPCellularFillType.Total != InfillType.ThreeDHoneycomb;
            NotCubicShow = Model.InfillPCellularFillType.Total != InfillType.Cubic;
            NotCrossHatchShow = Model.InfillPCellularFillType.Total != InfillType.CrossHatch;
            NotHilbertCurveShow = Model.InfillPCellularFillType.Total != InfillType.HilbertCurve;
            NotArchimedeanChordsShow = Model.InfillPCellularFillType.Total != InfillType.ArchimedeanChords;
            NotOctagramSpiralShow = Model.InfillPCellularFillType.Total != InfillType.OctagramSpiral;
            NotCrossZigZagShow = Model.InfillPCellularFillType.Total != InfillType.CrossZigZag;
        }

        private void AllowGenerateFiberOnPropertyChanged(object sender, PropertyChangedEventArgs e) => OnPropertyChanged(nameof(IsAllowGenerateFiber));

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no argument, CallerMemberName supplies the calling property's name, so each setter
        /// notifies for itself.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string caller = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(caller));
        }

        /// <summary>
        /// Repeated calls return early. Unsubscribing stops the profile setting and the fill type
        /// from calling back into this instance, and setting the flag disables both commands.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed) return;
            if (_profile is not null)
                _profile.AllowGenerateFiber.PropertyChanged -= AllowGenerateFiberOnPropertyChanged;
            if (Model.InfillPCellularFillType is not null)
                Model.InfillPCellularFillType.PropertyChanged -= InfillPCellularFillType_PropertyChanged;

            _isDisposed = true;
        }
    }
}
