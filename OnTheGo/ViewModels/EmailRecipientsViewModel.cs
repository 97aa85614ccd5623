/*
 * Loads email recipient groups, from the local database when its stored hash says the cache is
 * usable and otherwise from the web service, and turns them into a group chooser list (Groups) and
 * a recipient list (Contacts). LoadContacts must run first: it fills Contacts, Groups and
 * MasterList and clears IsLoading. ShowContactList then switches between the chooser and the
 * recipients of the groups in SelectedGroupFilter, and FilterContacts searches within MasterList.
 * The selection collections passed to the constructor are kept by reference and used to mark
 * groups and recipients as selected; SelectedGroupFilter is also added to and cleared here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using OnTheGo.Models;
using BribeRa.Mobile.Analytics.Helper;
using BribeRa.Mobile.WebServices.Models;

namespace OnTheGo.ViewModels
{
    public class EmailRecipientsViewModel : OnTheGoWebServiceViewModel
    {
        private ObservableCollection<RecipientsGroup> contacts = new ObservableCollection<RecipientsGroup>();
        private ObservableCollection<ItemChoice> groups = new ObservableCollection<ItemChoice>();
        /// <summary>
        /// Unfiltered groups for the current list; FilterContacts filters from it and restores
        /// Contacts from it, so a search never loses groups.
        /// </summary>
        private ObservableCollection<RecipientsGroup> MasterList;
        /// <summary>
        /// Requested chooser state only; the ShowGroupChooser getter also requires loading to be
        /// done and at least one group.
        /// </summary>
        private bool showGroupChooser = true;
        /// <summary>
        /// True while FilterContacts has a non-blank search, which keeps IsEmptyList false so a
        /// search with no hits shows an empty list instead of the empty-list label.
        /// </summary>
        private bool isFiltering;

        public ObservableCollection<RecipientsGroup> Contacts
        {
            get => contacts;
            private set
            {
                contacts = value;
                OnPropertyChanged("Contacts");
                OnPropertyChanged("ShowEmptyListLabel");
                OnPropertyChanged("ShowList");
            }
        }

        public ObservableCollection<RecipientsGroup> GroupsSelected;

        public ObservableCollection<Recipient> RecipiantsSelected;

        public ObservableCollection<ItemChoice> Groups
        {
            get => groups;
            private set
            {
                groups = value;
                OnPropertyChanged("Groups");
                OnPropertyChanged("ShowEmptyListLabel");
                OnPropertyChanged("ShowList");
            }
        }

        public ObservableCollection<ItemChoice> SelectedGroupFilter;

        public bool ShowEmptyListLabel
        {
            // Both this and ShowList are false while IsLoading is true; ShowList is also false
            // while the chooser is showing.
            get => !IsLoading && IsEmptyList();
            private set { }
        }

        public bool ShowList
        {
            get => !IsLoading && !IsEmptyList() && !ShowGroupChooser;
            private set { }
        }

        public bool CanChangeGroups
        {
            get => ShowList && !HasSingleGroup();
        }

        private bool IsEmptyList() => Contacts != null && Contacts.Count == 0 && !isFiltering;

        public bool ShowGroupChooser
        {
            // With Groups empty the chooser stays hidden even though showGroupChooser defaults to
            // true.
            get => showGroupChooser && !IsLoading && Groups.Count > 0;
            set
            {
                showGroupChooser = value;
                OnPropertyChanged("ShowGroupChooser");
                OnPropertyChanged("ShowList");
                OnPropertyChanged("CanChangeGroups");
            }
        }

        /// <summary>
        /// IsLoading starts true so neither the empty label nor the list shows before LoadContacts
        /// finishes.
        /// </summary>
        public EmailRecipientsViewModel(ObservableCollection<ItemChoice> groupFilter,
            ObservableCollection<RecipientsGroup> groups, ObservableCollection<Recipient> contacts)
        {
            IsLoading = true;
            SelectedGroupFilter = groupFilter;
            GroupsSelected = groups;
            RecipiantsSelected = contacts;
        }


        public async Task<WebServiceError> LoadContacts()
        {
            // A true result means the cached recipient groups can be used; a null result from the
            // database below still falls back to the web service.
            bool useDatabase = Database.CheckDatabaseHash(table: "RecipientGroup");

            ListResponse<RecipientsGroupJson> response = null;

            if (useDatabase)
            {
                AnalyticsHelper.JustLog("UsingDatabaseForEmailRecipients");
                response = new ListResponse<RecipientsGroupJson>();

                var items = Database.RetrieveEmailRecipients();
                if (items != null)
                {
                    foreach (var group in items)
                    {
                        response.Items.Add(group);
                    }
                }
                else
                {
                    useDatabase = false;
                }

                items?.Clear();
                items = null;
            }

            if(!useDatabase) {
                AnalyticsHelper.JustLog("UsingWebserviceForEmailRecipients");
                // Successful web results are written to the database, and the hash is set at the
                // end of the success branch, so the next call can read the cache.
                response = await GetList<RecipientsGroupJson>(GetContactsUrl(), action: "LoadContacts");

                if (!response.IsError)
                {
                    Database.SaveEmailRecipients(response.Items);
                }
            }

            if (!response.IsError)
            {
                // Ids of the groups chosen as a filter; when the caller already has selected
                // recipients or groups, only these groups go into Contacts.
                var filterGroupIds = SelectedGroupFilter.Select(x => x.Id).ToList();

                foreach (var group in response.Items)
                {
                    var recipientsGroup = new RecipientsGroup { GroupId = group.GroupId, GroupName = group.GroupName };
                    // Contains relies on RecipientsGroup equality, so a freshly built group
                    // matches a previously selected one only through that comparison.
                    recipientsGroup.IsSelected = GroupsSelected.Contains(recipientsGroup);
                    if (group.Items != null)
                    {
                        foreach (var item in group.Items)
                        {
                            // A recipient is marked selected when its whole group is selected or
                            // it appears in RecipiantsSelected itself.
                            item.IsSelected = recipientsGroup.IsSelected || RecipiantsSelected.Contains(item);
                        }

                        foreach (var item in group.Items.OrderBy(i => i))
                        {
                            recipientsGroup.Add(item);
                        }
                    }

                    // Groups with no recipients are dropped from both lists. Every non-empty group
                    // becomes a chooser entry, even when it is left out of Contacts.
                    if (recipientsGroup.Count > 0)
                    {
                        if (!HasSelectedContacts() || filterGroupIds.Contains(recipientsGroup.GroupId))
                        {
                            Contacts.Add(recipientsGroup);
                        }

                        var choice = new ItemChoice { Id = group.GroupId, Name = group.GroupName };
                        choice.IsSelected = SelectedGroupFilter.Contains(choice);
                        // Added through the field, so no change notification is raised yet; Groups
                        // is replaced by a sorted copy after the loop.
                        groups.Add(choice);
                    }
                }

                Database.SetDatabaseHash("RecipientGroup");
            }
            else
            {
                var error = new WebServiceError();
                error.Code = response.Code;
                error.Message = response.Message;
                AnalyticsHelper.JustLog("EmailRecipientsLoadContactsWebserviceError", new Dictionary<string, string> { { "Message", response.Message } });

                // On failure the error goes back to the caller with loading cleared; on success
                // the method returns null.
                IsLoading = false;
                OnPropertyChanged("ShowEmptyListLabel");
                OnPropertyChanged("ShowList");
                return error;
            }

            // Sorting uses the item types' own ordering, and MasterList takes a copy of the sorted
            // list so later searches start from it.
            Contacts = new ObservableCollection<RecipientsGroup>(Contacts.OrderBy(i => i));
            MasterList = new ObservableCollection<RecipientsGroup>(Contacts);
            Groups = new ObservableCollection<ItemChoice>(groups.OrderBy(i => i));

            // With exactly one group and no filter chosen, that group is selected automatically,
            // which fits CanChangeGroups being false in this case.
            if (HasSingleGroup() && SelectedGroupFilter.Count == 0)
            {
                SelectedGroupFilter.Add(groups.ElementAt(0));
            }

            IsLoading = false;
            OnPropertyChanged("ShowEmptyListLabel");
            OnPropertyChanged("ShowList");
            OnPropertyChanged("ShowGroupChooser");
            OnPropertyChanged("CanChangeGroups");
            return null;
        }

        public bool HasSingleGroup()
        {
            return Groups.Count == 1;
        }

        public bool HasSelectedContacts()
        {
            return RecipiantsSelected.Count > 0 || GroupsSelected.Count > 0;
        }

        /// <summary>
        /// Passing true rebuilds MasterList from the database, keeping only groups in
        /// SelectedGroupFilter, and shows them with the chooser hidden; passing false empties the
        /// list and shows the chooser again. Selection flags are applied the same way as in
        /// LoadContacts.
        /// </summary>
        public void ShowContactList(bool value)
        {
            if (value)
            {
                MasterList = new ObservableCollection<RecipientsGroup>();
                var items = Database.RetrieveEmailRecipients();

                var filterGroupIds = SelectedGroupFilter.Select(x => x.Id).ToList();

                foreach (var group in items.Where(x => filterGroupIds.Contains(x.GroupId)))
                {
                    var recipientsGroup = new RecipientsGroup { GroupId = group.GroupId, GroupName = group.GroupName };
                    recipientsGroup.IsSelected = GroupsSelected.Contains(recipientsGroup);
                    if (group.Items != null)
                    {
                        foreach (var item in group.Items)
                        {
                            item.IsSelected = recipientsGroup.IsSelected || RecipiantsSelected.Contains(item);
                        }


                        foreach (var item in group.Items.OrderBy(i => i))
                        {
                            recipientsGroup.Add(item);
                        }
                    }

                    if (recipientsGroup.Count > 0)
                    {
                        MasterList.Add(recipientsGroup);
                    }

                }

                Contacts = new ObservableCollection<RecipientsGroup>(MasterList.OrderBy(i => i));
            }
            else
            {
                // Clears through the field, so the Contacts setter and its notifications are not
                // used here; MasterList is a separate collection and keeps its groups.
                contacts.Clear();
            }

            // The ShowGroupChooser setter raises the ShowGroupChooser and ShowList notifications
            // as well.
            ShowGroupChooser = !value;
            OnPropertyChanged("CanChangeGroups");
        }

        /// <summary>
        /// Sets the IsSelected flag of every chooser entry, then either adds the entries missing
        /// from SelectedGroupFilter, so none is added twice, or clears the filter when value is
        /// false.
        /// </summary>
        public void SelectAllGroups(bool value)
        {
            foreach (var item in Groups)
            {
                item.IsSelected = value;
            }

            if (value)
            {
                foreach (var item in Groups.Where(g => !SelectedGroupFilter.Contains(g)))
                {
                    SelectedGroupFilter.Add(item);
                }
            }
            else
            {
                SelectedGroupFilter.Clear();
            }

            OnPropertyChanged("AllGroupsSelected");
        }

        public void FilterContacts(string filter)
        {
            // A null, empty or whitespace filter restores the full MasterList.
            isFiltering = !string.IsNullOrWhiteSpace(filter);
            if (string.IsNullOrWhiteSpace(filter))
            {
                Contacts.Clear();
                Contacts = new ObservableCollection<RecipientsGroup>(MasterList);
                return;
            }

            var lowerFilter = filter.ToLower();
            // Case is ignored by lowering both sides: the filter "Ann" becomes "ann" and keeps any
            // group where a recipient's name such as "Joanna" or an email contains that text.
            var list = new List<RecipientsGroup>(MasterList.Where(contactGroup => contactGroup.Contacts.Any(contact => contact.Name.ToLower().Contains(lowerFilter) || contact.Email.ToLower().Contains(lowerFilter))));
            var newList = new ObservableCollection<RecipientsGroup>();

            foreach (var item in list)
            {
                // Each matching group is cloned before Filter runs, so the groups in MasterList
                // keep all their recipients.
                var filteredGroup = item.Clone();
                filteredGroup.Filter(lowerFilter);
                newList.Add(filteredGroup);
            }

            list.Clear();
            Contacts = new ObservableCollection<RecipientsGroup>(newList);
        }
    }
}
