/*
 * Lets the user pick contacts from a list, narrow the list by search text and upload the picked
 * ones. One view model is bound to the page and holds both the full Contacts list and the
 * SelectedContacts collection. Tapping a row toggles that contact's IsSelected flag and keeps
 * SelectedContacts in step. The Done toolbar item submits SelectedContacts and, on success, clears
 * the collection and every flag. Contacts reload each time the page appears.
 */
using BribeRa.Mobile.Analytics;
using OnTheGo.Models;
using OnTheGo.Resources;
using OnTheGo.ViewModels;
using System;
using System.Linq;
using BribeRa.Mobile.WebServices.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OnTheGo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactsPage : ContentPage
    {
        /// <summary>
        /// Shared by binding, selection, filtering and upload for the page's whole lifetime.
        /// </summary>
        private ContactsPageViewModel _ViewModel = new ContactsPageViewModel();

        public ContactsPage()
        {
            InitializeComponent();

            // Set after InitializeComponent so the XAML bindings resolve against this view model.
            BindingContext = _ViewModel;

            setupDoneAction();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, not only the first, so coming back to the page reloads the
            // list.
            loadContacts();
        }

        private async void loadContacts()
        {
            // Load contacts
            await _ViewModel.LoadContactsAsync();
        }

        private void setupDoneAction()
        {
            // On Android the Done item gets an icon; elsewhere the icon is null, so only the text
            // shows.
            if (Device.RuntimePlatform.Equals(Device.Android))
            {
                ToolbarItems.Add(new ToolbarItem(AppResources.Done, "ic_done_white_24dp", () =>
                {
                    OnDoneClicked();
                }, ToolbarItemOrder.Primary, 0));
            }
            else
            {
                ToolbarItems.Add(new ToolbarItem(name: AppResources.Done, icon: null, activated: () =>
                {
                    OnDoneClicked();
                }, order: ToolbarItemOrder.Primary, priority: 0));
            }
        }

        public async void OnDoneClicked()
        {
            // An empty selection is rejected before any upload is attempted.
            if (_ViewModel.SelectedContacts.Count == 0)
            {
                App.Error(AppResources.ContactsUploadValidation);
            }
            else
            {
                // Upload contacts
                ListResponse<Recipient> response = await _ViewModel.SubmitContactsAsync();
                // On timeout, neither an error nor a success message is shown here, and the
                // selection is kept.
                if (!response.Timeout)
                {
                    if (response.IsError)
                    {
                        App.Error(response.Message);
                    }
                    else
                    {
                        App.Message(AppResources.ContactsUploaded);

                        // Clear the contacts lsit
                        _ViewModel.SelectedContacts.Clear();

                        // The flags are reset as well as the collection, so the row checkmarks and
                        // SelectedContacts stay in agreement.
                        foreach (UserContact contact in _ViewModel.Contacts)
                        {
                            contact.IsSelected = false;
                        }
                    } 
                }
            }
        }

        private void ItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            UserContact contact = args.SelectedItem as UserContact;
            if (contact == null) return;

            // The first tap selects a contact and a second tap on the same contact deselects it.
            contact.IsSelected = !contact.IsSelected;
            if (contact.IsSelected)
            {
                _ViewModel.SelectedContacts.Add(contact);
            }
            else
            {
                if (_ViewModel.SelectedContacts.Contains(contact))
                {
                    _ViewModel.SelectedContacts.Remove(contact);
                }
            }

            var lstView = (ListView)sender;
            // Resetting the selection lets the same row be tapped again and raise this event once
            // more.
            lstView.SelectedItem = null;
        }

        public void FilterContacts(object sender, EventArgs e)
        {
            if (sender != null && sender is SearchBar)
            {
                var searchBar = (SearchBar)sender;
                string filter = searchBar.Text;
                // Blank or whitespace-only text restores the full list.
                if (string.IsNullOrWhiteSpace(filter))
                {
                    ListContact.ItemsSource = _ViewModel.Contacts;
                }
                else
                {
                    // This is a case-insensitive substring match on Name or Email, and a null
                    // field is skipped. For example, "ann" matches the Name "Joanna". ItemsSource
                    // becomes a query over Contacts rather than the list itself.
                    ListContact.ItemsSource = _ViewModel.Contacts.Where(x => (x.Name != null && x.Name.ToLower().Contains(filter.ToLower())) || (x.Email != null && x.Email != null && x.Email.ToLower().Contains(filter.ToLower())));
                }
            }
        }
    }
}
