using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Aura.CORE
{
    public static class ObservableCollectionExtensions
    {
        /// <summary>Adds the items one by one (each raises its own change).</summary>
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                collection.Add(item);
            }
        }
    }
}
