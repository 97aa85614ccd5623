/*
 * Subclasses Entry without adding any members or behavior of its own.
 */
using Xamarin.Forms;

namespace Com.BribeRa.Mobile.Shared.Controls
{
    public class SelectAllEntry : Entry
    {
        public SelectAllEntry()
        {
        }
    }
}
