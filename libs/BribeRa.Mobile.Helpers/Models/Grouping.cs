using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BribeRa.Mobile.Helpers.Models
{
    /// <summary>
    /// One group of a grouped list: the items plus the Key the group header shows.
    /// </summary>
    public class Grouping<K, T> : ObservableCollection<T>
    {
        public K Key { get; }

        public Grouping(K key, IEnumerable<T> items) : base(items)
        {
            Key = key;
        }
    }
}
