/*
 * Response holding grouped results as an observable collection of groupings, plus a `Hash` kept
 * with the data for caching.
 */
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using BribeRa.Mobile.Helpers.Models;
using BribeRa.Mobile.WebServices.Models;

namespace OnTheGo.Models
{
    public class GroupListResponse<K, T> : WebServiceError
    {
        public ObservableCollection<Grouping<K, T>> GroupList { get; set; } = new ObservableCollection<Grouping<K, T>>();

        //cachedata
        public string Hash;
    }
}
