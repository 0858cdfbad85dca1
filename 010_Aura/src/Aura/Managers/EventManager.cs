using System.ComponentModel;
using System.Windows;

namespace Aura.Managers
{
    /// <summary>
    /// Weak PropertyChanged subscriptions: a listener (a control) hears a value's changes without the value keeping it alive.
    /// </summary>
    public class EventManager : WeakEventManager
    {
        private static EventManager CurrentManager
        {
            get
            {
                var manager = (EventManager)GetCurrentManager(typeof(EventManager));
                if (manager == null)
                {
                    manager = new EventManager();
                    SetCurrentManager(typeof(EventManager), manager);
                }

                return manager;
            }
        }

        public static void AddListener(INotifyPropertyChanged source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(INotifyPropertyChanged source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(source, listener);
        }

        protected override void StartListening(object source)
        {
            ((INotifyPropertyChanged)source).PropertyChanged += OnPropertyChanged;
        }

        protected override void StopListening(object source)
        {
            ((INotifyPropertyChanged)source).PropertyChanged -= OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DeliverEvent(sender, e);
        }
    }
}
