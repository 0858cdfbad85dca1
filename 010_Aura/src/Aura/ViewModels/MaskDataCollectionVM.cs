/*
 * Mirrors an observable collection of MaskRuleExt models as an observable list of MaskDataVM
 * wrappers. The constructor wraps each existing model, then subscribes to the model collection and
 * replays adds, removes and moves on itself. SetProfile pushes the profile to every wrapper, and
 * new wrappers take the current one. After each change, every wrapper's Up and Down commands
 * re-query can-execute.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Aura.CORE;
using Aura.Managers.Model;
using Cyrinia.LM;
using Cyrinia.SettingsDB.Settings.Profile;
using static Unity.Interception.Utilities.EnumerableExtensions;

namespace Aura.ViewModels
{
    public class MaskDataCollectionVM : ObservableCollection<MaskDataVM>
    {
        private readonly LicenseManager _licenseManager;
        private readonly ModelManager _modelManager;
        private ProfileSettings _profile;

        public MaskDataCollectionVM(ObservableCollection<MaskRuleExt> models, ModelManager modelManager, ProfileSettings profile, LicenseManager licenseManager)
        {
            _modelManager = modelManager;
            _profile = profile;
            _licenseManager = licenseManager;
            Models = models;
            // Wrappers are added in the models' current order before subscribing, so this initial
            // fill never passes through the change handler.
            Models.ForEach(a => Add(new MaskDataVM(a, _modelManager, _profile, licenseManager)));

            Models.CollectionChanged += OnMaskDataCollectionChanged;
        }

        public ObservableCollection<MaskRuleExt> Models { get; private set; }

        public void SetProfile(ProfileSettings profile)
        {
            _profile = profile;
            foreach (var modelVM in this) modelVM.SetProfile(_profile);
        }

        private void OnMaskDataCollectionChanged(object
            sender, NotifyCollectionChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Reset:
                    Clear();
                    // After a Reset the handler unsubscribes, so later changes to Models are no
                    // longer mirrored.
                    Models.CollectionChanged -= OnMaskDataCollectionChanged;
                    break;

                case NotifyCollectionChangedAction.Add:
                    // The insert index comes from Priority, not NewStartingIndex: priority 1 goes
                    // to index 0, priority 3 to index 2. A priority below 1 or above Count+1 makes
                    // Insert throw ArgumentOutOfRangeException.
                    foreach (var newItem in args.NewItems.Cast<MaskRuleExt>())
                        Insert(newItem.Priority - 1, new MaskDataVM(newItem, _modelManager, _profile, _licenseManager));
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (var oldItem in args.OldItems.Cast<MaskRuleExt>())
                    {
                        // Single matches by model equality and throws if no wrapper, or more than
                        // one, matches.
                        var targetItem = this.Single(a => a.Model.Equals(oldItem));
                        Remove(targetItem);
                        targetItem.Dispose();
                    }

                    break;

                case NotifyCollectionChangedAction.Move:
                    // Moves one wrapper by the event's indices, which line up only while wrappers
                    // keep the models' order.
                    Move(args.OldStartingIndex, args.NewStartingIndex);
                    break;
            }

            // Runs after every action, including Reset and actions not handled above.
            UpdateCommands();
        }

        private void UpdateCommands()
        {
            foreach (var maskDataModelVM in this)
            {
                maskDataModelVM.UpCommand.RaiseCanExecuteChanged();
                maskDataModelVM.DownCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
