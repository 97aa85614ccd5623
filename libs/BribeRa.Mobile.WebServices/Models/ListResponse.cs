using System.Collections.ObjectModel;

namespace BribeRa.Mobile.WebServices.Models
{
    /// <summary>
    /// A list answer. Items starts empty, so callers can add to it directly.
    /// </summary>
    public class ListResponse<T> : WebServiceError
    {
        public ObservableCollection<T> Items { get; set; } = new ObservableCollection<T>();

        /// <summary>
        /// True when the call got no answer in time.
        /// </summary>
        public bool Timeout { get; set; }
    }
}
