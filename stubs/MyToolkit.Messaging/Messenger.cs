// Stand-in for MyToolkit's Messenger (MyToolkit.Messaging): a process-wide messenger that hands a
// message to every action registered for its type. Only the members the GUI (010) calls:
// Default, Register<T>, Deregister<T>, Deregister and Send<T>.

namespace MyToolkit.Messaging
{
    public class Messenger
    {
        private readonly object _lock = new object();
        private readonly List<(object Recipient, Type Type, Delegate Action)> _actions = new();

        public static Messenger Default { get; } = new Messenger();

        /// <summary>Calls action with each message of type T sent from now on.</summary>
        public void Register<T>(object recipient, Action<T> action)
        {
            lock (_lock)
            {
                _actions.Add((recipient, typeof(T), action));
            }
        }

        /// <summary>Stops calling the action registered by the recipient for T.</summary>
        public void Deregister<T>(object recipient, Action<T> action)
        {
            lock (_lock)
            {
                _actions.RemoveAll(a => ReferenceEquals(a.Recipient, recipient) && a.Type == typeof(T) && a.Action.Equals(action));
            }
        }

        /// <summary>Stops calling every action the recipient registered.</summary>
        public void Deregister(object recipient)
        {
            lock (_lock)
            {
                _actions.RemoveAll(a => ReferenceEquals(a.Recipient, recipient));
            }
        }

        /// <summary>Hands the message to each action registered for its type (in the order they were registered).</summary>
        public T Send<T>(T message)
        {
            List<Action<T>> actions;
            lock (_lock)
            {
                actions = _actions.Where(a => a.Type == typeof(T)).Select(a => (Action<T>)a.Action).ToList();
            }
            foreach (Action<T> action in actions)
            {
                action(message);
            }
            return message;
        }
    }
}
