using System;
using System.Collections.Generic;
using System.Linq;
using OnTheGo.ViewModels;
using OnTheGo.Models;
using System.Collections.ObjectModel;
using BribeRa.Mobile.WebServices.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using OnTheGo.Resources;
using BribeRa.Mobile.Views;

namespace OnTheGo.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EmailRecipientsPage : ContentPage
	{
		private EmailRecipientsViewModel _ViewModel;

		/// <summary>
		/// Initializes a new instance of the <see cref="EmailRecipientsPage"/> class.
		/// </summary>
		/// <param name="groupFilter"> The group filter.</param>
		/// <param name="groups"> The groups.</param>
		/// <param name="contacts"> The contacts.</param>
		public EmailRecipientsPage(ObservableCollection<ItemChoice> groupFilter,
			ObservableCollection<RecipientsGroup> groups, ObservableCollection<Recipient> contacts)
		{
			InitializeComponent();

			// The view model is bound before loading starts, so IsLoading and the list bindings
			// update while contacts arrive.
			_ViewModel = new EmailRecipientsViewModel(groupFilter, groups, contacts);
			this.BindingContext = _ViewModel;
			this.loadContacts();
		}

		/// <summary>
		/// Setup the top toolbar Done button action.
		/// </summary>
		private void setupDoneAction()
		{
			// Android shows an icon for Done, while other platforms show the text only. The return
			// stops a second Done item from being added.
			if ("Android".Equals(Device.RuntimePlatform))
			{
				ToolbarItems.Add(new ToolbarItem(AppResources.Done, "ic_done_white_24dp", () =>
				{
					DoneClicked();
				}, ToolbarItemOrder.Primary));

				return;
			}

			ToolbarItems.Add(new ToolbarItem(AppResources.Done, null, () =>
			{
				DoneClicked();
			}, ToolbarItemOrder.Primary));
		}

		/// <summary>
		/// Remove and action from toolbar.
		/// </summary>
		private void removeDoneAction()
		{
			// Clear removes every toolbar item, not just Done. This relies on Done being the only
			// item the page adds.
			ToolbarItems.Clear();
		}

		/// <summary>
		/// Load contacts from a webservice end point and populate default groups, groups and contacts. 
		/// In addition - if a single group is loaded, immediately show the filtered contact list.
		/// </summary>
		private async void loadContacts()
		{
			// Load failures come back as a returned error rather than an exception and are shown
			// to the user.
			var error = await this._ViewModel.LoadContacts();
			if (error != null)
			{
				App.Error(error.Message);
			}
			else if(this._ViewModel.HasSingleGroup() || this._ViewModel.HasSelectedContacts())
			{
				// The Done button is added here only when the group chooser is skipped. Otherwise
				// ShowContacts adds it, and ChangeGroups clears it, so only one Done item exists
				// at a time.
				this.setupDoneAction();
				this._ViewModel.ShowGroupChooser = false;
			}
		}

		/// <summary>
		/// Top right 'Done' button clicked.
		/// </summary>
		private void DoneClicked()
		{
			this.Navigation.PopAsync(); //back to contacts view
		}

		/// <summary>
		/// A recipient from the filtered list was selected.
		/// </summary>
		/// <param name="sender">The list view.</param>
		/// <param name="args">The item selected - Recipient object.</param>
		private void ItemSelected(object sender, SelectedItemChangedEventArgs args)
		{
			// This also handles the null raised after SelectedItem is reset below.
			if (!(args.SelectedItem is Recipient item))
			{
				return;
			}

			//mark/unmark the recipient and add/remove add it to the list of selected recipients
			item.IsSelected = !item.IsSelected;
			// The Contains checks keep RecipiantsSelected free of duplicates and make removal a
			// no-op when the item was never added.
			if (item.IsSelected && !this._ViewModel.RecipiantsSelected.Contains(item))
			{
				this._ViewModel.RecipiantsSelected.Add(item);
			}
			else if (!item.IsSelected && this._ViewModel.RecipiantsSelected.Contains(item))
			{
				this._ViewModel.RecipiantsSelected.Remove(item);
			}
			(sender as ListView).SelectedItem = null;
		}

		/// <summary>
		/// Group heading was clicked. Toggle the general group.
		/// </summary>
		/// <param name="sender"> The general group.</param>
		/// <param name="e">The args associated with the clicked event.</param>
		public void GroupHeaderTemplateClicked(object sender, EventArgs e)
		{
			var view = sender as StackLayout;
			if (view != null)
			{
				var checkbox = view.FindByName<BribeRa.Mobile.Views.CheckBox>("GroupCheckbox");
				// The header tap toggles the checkbox in the same header cell, so the tap and the
				// checkbox act alike.
				checkbox.Toggle();
			}
		}

		/// <summary>
		/// Mark groups as selected. Then add or remove them from the selected groups list.
		/// </summary>
		/// <param name="sender"> The general group. </param>
		public void GroupIsSelectedChanged(BribeRa.Mobile.Views.CheckBox sender)
		{
			//get the selected group
			var group = this._ViewModel.Contacts.FirstOrDefault(p => p.GroupName == (string)sender.Data);
			// A header whose GroupName matches no contact group changes neither selection list.
			if (group != null)
			{
				//select
				if (sender.IsSelected && !this._ViewModel.GroupsSelected.Contains(group))
				{
					//add to selected group list
					this._ViewModel.GroupsSelected.Add(group);

					//remove same contacts in this group if they are selected.
					var itemToBeRemoved = new List<Recipient>();
					// Matches are collected first and removed afterwards, because removing from
					// RecipiantsSelected while enumerating it would throw.
					foreach(var personSelected in this._ViewModel.RecipiantsSelected)
					{
						if (personSelected.GroupId == group.GroupId)
						{
							itemToBeRemoved.Add(personSelected);
						}
					}
					foreach(var itemRemoved in itemToBeRemoved)
					{
						this._ViewModel.RecipiantsSelected.Remove(itemRemoved);
					}
				}
				//deselect
				else if(!sender.IsSelected && this._ViewModel.GroupsSelected.Contains(group))
				{
					//remove fromselected group list
					this._ViewModel.GroupsSelected.Remove(group);
				}
			}

			//make all the individual contacts in that group selected
			foreach (var recipient in group ?? new RecipientsGroup())
			{
				// Every contact row in the group mirrors the group checkbox, so ticking a group
				// highlights all its members.
				recipient.IsSelected = sender.IsSelected;
			}
		}

		/// <summary>
		/// Show the group contacts' list.
		/// </summary>
		/// <param name="sender">The button clicked.</param>
		/// <param name="e">Args associated with the event.</param>
		private void ShowContacts(object sender, EventArgs e)
		{
			// At least one group must be chosen as a filter before the contact list can be shown.
			if(this._ViewModel.SelectedGroupFilter.Count == 0)
			{
				App.Message(AppResources.ChangeGroupValidation);
				return;
			}

			this._ViewModel.ShowContactList(true);
			this.setupDoneAction();
		}

		/// <summary>
		/// Change the groups used as the filter.
		/// </summary>
		/// <param name="sender">The button pushed.</param>
		/// <param name="e">Args associated with the event.</param>
		private void ChangeGroups(object sender, EventArgs e)
		{
			this._ViewModel.ShowContactList(false);
			this.removeDoneAction();
		}

		/// <summary>
		/// Select all groups.
		/// </summary>
		/// <param name="sender">The view causing the event.</param>
		/// <param name="e">Args associated with the event.</param>
		private void SelectAllGroups(object sender, EventArgs e)
		{
			this.CheckboxSelectAll.Toggle();
		}

		/// <summary>
		/// Tell the view model to select all groups.
		/// </summary>
		/// <param name="sender">The check box whose state changed.</param>
		private void SelectAllChanged(BribeRa.Mobile.Views.CheckBox sender)
		{
			this._ViewModel.SelectAllGroups(this.CheckboxSelectAll.IsSelected);
		}

		/// <summary>
		/// Select a group for the filter.
		/// </summary>
		/// <param name="sender">The group list view.</param>
		/// <param name="args">Args associated with the event.</param>
		private void GroupFilterSelected(object sender, SelectedItemChangedEventArgs args)
		{
			// SelectedItem is null when the selection is cleared in code, and that event must not
			// toggle anything.
			if(!(args.SelectedItem is ItemChoice item))
			{
				return;
			}

			item.IsSelected = !item.IsSelected;
			if(item.IsSelected)
			{
				this._ViewModel.SelectedGroupFilter.Add(item);
			}
			else
			{
				this._ViewModel.SelectedGroupFilter.Remove(item);
			}
			// Clearing the selection lets the same row be tapped again to toggle it back. The
			// resulting null selection is ignored by the pattern check above.
			this.GroupsListView.SelectedItem = null;
		}

		public void FilterContacts(object sender, EventArgs e)
		{
			if(sender is SearchBar)
			{
				var text = (sender as SearchBar).Text;
				if (text != null)
				{
					// Surrounding spaces are ignored in the search. A null text is passed through
					// unchanged.
					text = text.Trim();
				}
				this._ViewModel.FilterContacts(text);
			}
			
		}
	}
}
