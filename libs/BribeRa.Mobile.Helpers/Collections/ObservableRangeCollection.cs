/*
 * An ObservableCollection under its own name; it adds no members of its own.
 */
using System.Collections.ObjectModel;

namespace BribeRa.Mobile.Helpers.Collections
{
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
    }
}
