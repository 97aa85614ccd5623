/*
 * Runs the side menu page: it binds a view model, fills the profile image, name and email from it,
 * and preselects the first item of the first menu group. A tapped item is routed by the first
 * field it sets: Logout asks for confirmation, other views and web sources are broadcast through
 * MessagingCenter, and external URLs open on the device. A MemberInfoUpdated message refreshes the
 * email label.
 */
using FFImageLoading.Forms;
using System;
using System.Linq;
using Xamarin.Forms;
using Com.BribeRa.Mobile.Shared.Controls;
using OnTheGo.Services;
using OnTheGo.ViewModels;
using OnTheGo.Models;
using BribeRa.Mobile.Analytics.Helper;

namespace OnTheGo.Pages
{
	public partial class MainMenuPage : ContentPage
	{
		MainMenuPageViewModel _ViewModel = new MainMenuPageViewModel();

		public MainMenuPage()
		{
            InitializeComponent();

			BindingContext = _ViewModel;

            MenuListView.ItemTapped += MenuListView_ItemTapped;

			//Subscribe to Messages
			MessagingCenter.Subscribe<Object, String>(this, "MemberInfoUpdated", (sender, args) =>
			{
				LabelEmail.Text = _ViewModel.Email;
			});

			// Hide / set values
			if (!string.IsNullOrWhiteSpace(_ViewModel.ProfileImage))
			{
				ProfileImage.Source = _ViewModel.ProfileImage;
			}
			LabelName.Text = _ViewModel.Name;
			LabelEmail.Text = _ViewModel.Email;
            // MenuItems holds groups of items, so this takes the first item of the first group; it
            // throws if there are no groups or the first group is empty.
            MenuListView.SelectedItem = _ViewModel.MenuItems.ElementAt(0).ElementAt(0);
		}

		private void MenuListView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			var selectedItem = e.Item as MainMenuItemModel;

			// The checks run in order and the first match wins, so an item that sets both View and
			// ExternalURL only changes the main view.
			if (nameof(Logout).Equals(selectedItem.View))
			{
				Logout();
			}
			else if (!string.IsNullOrWhiteSpace(selectedItem.View))
			{
				MessagingCenter.Send<Object, string>(this, "SetMainView", selectedItem.View);
			}
			else if (!string.IsNullOrWhiteSpace(selectedItem.ExternalURL))
			{
				// Try OpenUri.
				var service = DependencyService.Get<INetworkService>();
				// When the platform service cannot open the URL, Device.OpenUri is used instead.
				if (service.CanOpenUri(selectedItem.ExternalURL))
				{
					service.OpenUri(selectedItem.ExternalURL);
				}
				else
				{
					Device.OpenUri(new Uri(selectedItem.ExternalURL));
				}
			}
			else if (!string.IsNullOrWhiteSpace(selectedItem.WebViewSource))
			{
				MessagingCenter.Send<Object, string>(this, "SetMainWebView", selectedItem.WebViewSource);
			}
		}

		void OnVideoEmailClicked(object sender, EventArgs e)
		{
			// Clearing the selection leaves no menu item highlighted while the video email page is
			// shown.
			MenuListView.SelectedItem = null;
			MessagingCenter.Send<Object, string>(this, "SetMainView", "VideoEmailPage");
		}

		private async void Logout()
		{
			AnalyticsHelper.JustLog("LogoutButtonClicked");
			bool result = await DisplayAlert("", OnTheGo.Resources.AppResources.LogoutMessage, OnTheGo.Resources.AppResources.Ok, OnTheGo.Resources.AppResources.Cancel);
			if (result)
			{
				AnalyticsHelper.JustLog("LogoutDialogConfirmed");
				((App)App.Current).Logout(false);
			}
		}
    }
}
