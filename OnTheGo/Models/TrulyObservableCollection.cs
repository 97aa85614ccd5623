using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace OnTheGo.Models
{
    /// <summary>
    /// A collection that fires an event when any item is changed as well as when the collection is changed
    /// </summary>
    /// <typeparam name="T">the type of item contained in the collection</typeparam>
    public sealed class TrulyObservableCollection<T> : ObservableCollection<T>
	where T : INotifyPropertyChanged
    {
        public TrulyObservableCollection()
        {
            // Subscribing here means every added item gets its PropertyChanged hooked, including
            // items added by the other constructor.
            CollectionChanged += FullObservableCollectionCollectionChanged;
        }

        public TrulyObservableCollection(IEnumerable<T> pItems) : this()
        {
            foreach (var item in pItems)
            {
                this.Add(item);
            }
        }

        private void FullObservableCollectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Object item in e.NewItems)
                {
                    ((INotifyPropertyChanged)item).PropertyChanged += ItemPropertyChanged;
                }
            }
            // Unhooks removed items so they no longer raise events through this collection.
            if (e.OldItems != null)
            {
                foreach (Object item in e.OldItems)
                {
                    ((INotifyPropertyChanged)item).PropertyChanged -= ItemPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Clear raises Reset without OldItems, so the items are unhooked here first.
        /// </summary>
        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                item.PropertyChanged -= ItemPropertyChanged;
            }
            base.ClearItems();
        }

        /// <summary>
        /// Turns an item's property change into a Replace for that same item at its index, so bound
        /// lists refresh the row. For example, a change on the third item raises Replace at index
        /// 2.
        /// </summary>
        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, sender, sender, IndexOf((T)sender));

            this.OnCollectionChanged(args);
        }
    }
}
