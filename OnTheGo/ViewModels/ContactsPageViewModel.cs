/*
 * Loads the device's contacts into a list, tracks the user's selection, and posts that selection
 * to the server. LoadContactsAsync checks permission, fills Contacts from the contact service or
 * with an empty array, clears IsLoading, and raises change notifications for the derived flags.
 * SubmitContactsAsync serializes SelectedContacts to JSON, posts it as a single form value, and
 * clears the RecipientGroup hash table on success. Since IsLoading starts true, ShowList and
 * ShowEmptyListLabel both stay false until the first load finishes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using OnTheGo.Models;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using BribeRa.Mobile.WebServices.Models;
using Xamarin.Forms;

namespace OnTheGo.ViewModels
{
    public class ContactsPageViewModel : OnTheGoWebServiceViewModel
    {
        private OnTheGo.Services.IContactService ContactService;

        public ObservableCollection<UserContact> Contacts { get; set; } = new ObservableCollection<UserContact>();
        public ObservableCollection<UserContact> SelectedContacts { get; set; } = new ObservableCollection<UserContact>();

        public ContactsPageViewModel() : base()
        {
            IsLoading = true;
            SelectedContacts.Clear();

            // Resolves the contact service through DependencyService. LoadContactsAsync calls it
            // whenever permission is granted, so it must resolve to an instance.
            ContactService = DependencyService.Get<OnTheGo.Services.IContactService>();
        }

        public async Task LoadContactsAsync()
        {
            // check if permission; without it the list is empty
            var result = await checkPermission() ? await ContactService.All() : new UserContact[0];
            Contacts.Clear();
            // A new collection replaces the old one. Views bound to the previous instance see the
            // change only through the Contacts notification raised below.
            Contacts = new ObservableCollection<UserContact>(result);

            IsLoading = false;

            OnPropertyChanged(nameof(ShowList));
            OnPropertyChanged(nameof(IsEmptyList));
            OnPropertyChanged(nameof(ShowEmptyListLabel));
            OnPropertyChanged(nameof(Contacts));
        }

        private async Task<bool> checkPermission()
        {
            // Only Android asks at run time. It checks the status first, requests permission only
            // if it is not granted, and uses the request's result when one is returned. Every
            // other platform returns true without asking.
            if ("Android".Equals(Device.RuntimePlatform))
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Contacts);
                if (status != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Contacts);
                    if (results.ContainsKey(Permission.Contacts))
                        status = results[Permission.Contacts];
                }
                return status == PermissionStatus.Granted;
            }
            return true;
        }

        public async Task<ListResponse<Recipient>> SubmitContactsAsync()
        {
            IsLoading = true;

            // The whole list of selected UserContact objects becomes one JSON string, sent under
            // the key "contacts".
            var serialized = JsonConvert.SerializeObject(this.SelectedContacts);

            KeyValuePair<string, string>[] values = new KeyValuePair<string, string>[]
                {
                    new KeyValuePair<string, string>("contacts", serialized),
                };

            var result = await PostList<Recipient>(GetContactsImportUrl(), values, nameof(SubmitContactsAsync));

            if (!result.Timeout && !result.IsError)
            {
                // The entry is cleared only when the post neither timed out nor failed. The result
                // is returned in every case so callers can inspect it.
                this.Database.ClearDataHashTable("RecipientGroup");
            }

            IsLoading = false;

            return result;
        }

        public bool ShowEmptyListLabel => !IsLoading && IsEmptyList();

        public bool ShowList => !IsLoading && !IsEmptyList();

        private bool IsEmptyList()
        {
            // A null Contacts counts as not empty, so in that case ShowList is true and the
            // empty-list label stays hidden.
            return Contacts != null && Contacts.Count == 0;
        }

    }
}
