/*
 * Shows a list of videos and lets the user pick one, with the page title and, on iOS only, its
 * icon bound from the binding context. On first appearance it reads the context's Type as a
 * VideoTab and loads either grouped fusion videos or a flat list of user videos through
 * MyVideosViewModel. Each loader sets the cell template and tap handler, then switches between the
 * list, the spinner and the empty-state layout. Tapping an item logs it, passes it to the view
 * model's SelectVideo and pops the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using OnTheGo.Models;
using OnTheGo.ViewModels;
using Xamarin.Forms;
using BribeRa.Mobile.Analytics.Helper;
using OnTheGo.Resources;

namespace OnTheGo.Pages
{
    public partial class MyVideosPage : ContentPage
    {
        /// <summary>
        /// Built from the constructor argument; both loaders and DeleteVideo call into it.
        /// </summary>
        MyVideosViewModel ViewModel;
        /// <summary>
        /// Set before loading, so that appearing again, such as after returning from the player
        /// page, neither reloads nor attaches another ItemTapped handler.
        /// </summary>
        private bool isLoaded;
        public MyVideosPage(ObservableCollection<SelectedVideo> VideosArg)
		{
			InitializeComponent();
			AnalyticsHelper.JustLog("MyVideosLoading");

			this.SetBinding(TitleProperty, "Name");
			if (Device.iOS.Equals(Device.RuntimePlatform))
			{
				this.SetBinding(IconProperty, "Icon");
			}

			ViewModel = new MyVideosViewModel(VideosArg);
			BindingContext = ViewModel;

			AnalyticsHelper.JustLog("MyVideosLoaded");
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			if (!isLoaded)
			{
				isLoaded = true;
				var tab = (VideoTab)BindingContext;
				switch (tab.Type)
				{
					case VideoType.FUSION:
						loadFusionProVideos();
						break;
					case VideoType.USER:
						loadUserVideos();
						break;
				}
			}
		}

		private void PlayVideo(IVideoCellItem video)
		{
			Navigation.PushAsync(new VideoPlayerPage(video.GetTitle(), video.GetUrl()));
		}

		async void loadFusionProVideos()
		{
			var fusionProVideos = await ViewModel.GetFusionProVideos();
			// The second callback is null here, while the user list passes DeleteVideo.
			ListMyVideos.ItemTemplate = new DataTemplate(() =>
			{
				return new Cells.VideoCell(PlayVideo, null);
			});

			// Grouping is on because the source is GroupList, a list of groups rather than single
			// videos.
			ListMyVideos.IsGroupingEnabled = true;
			ListMyVideos.ItemsSource = fusionProVideos.GroupList;
			ListMyVideos.HasUnevenRows = true;
			setRowHeight();

			ListMyVideos.ItemTapped += (object sender, ItemTappedEventArgs e) =>
			{
				var video = (FusionProVideo)e.Item;

				AnalyticsHelper.JustLog("FusionVideoAdded", new Dictionary<string, string>() {
					{ "Id", "" + video.VideoId },
					{ "Category", video.CategoryName },
					{ "Title", video.Title },
					{ "Filename", video.FileName }
				});

				ViewModel.SelectVideo(video);
				// Clearing the selection lets the same row be tapped again.
				ListMyVideos.SelectedItem = null;
				Navigation.PopAsync();
			};

			// An error is reported, but the list is still set up, so GroupList is read below.
			if (fusionProVideos.IsError)
			{
				App.Error(fusionProVideos.Message);
			}

			// With zero groups the list is hidden and the empty-state layout is shown instead.
			ListMyVideos.IsVisible = fusionProVideos.GroupList.Count > 0;
			ActivityIndicatorLayout.IsVisible = false;
			EmptyListLayout.IsVisible = !ListMyVideos.IsVisible;
		}

		async void loadUserVideos()
		{
			var userVideos = await ViewModel.GetUserVideos();

			ListMyVideos.ItemTemplate = new DataTemplate(() =>
			{
				return new Cells.VideoCell(PlayVideo, DeleteVideo);
			});

			ListMyVideos.IsGroupingEnabled = false;
			ListMyVideos.ItemsSource = userVideos.Items;
			ListMyVideos.HasUnevenRows = true;
			setRowHeight();

			ListMyVideos.ItemTapped += (object sender, ItemTappedEventArgs e) =>
			{
				var video = (UserVideo)e.Item;

				AnalyticsHelper.JustLog("UserVideoAdded", new Dictionary<string, string>() {
					{ "Id", "" + video.VideoId },
					{ "Title", video.Title },
					{ "Filename", video.FileName }
				});

				ViewModel.SelectVideo(video);
				ListMyVideos.SelectedItem = null;
				Navigation.PopAsync();
			};

			if (userVideos.IsError)
			{
				App.Error(userVideos.Message);
			}

			ListMyVideos.IsVisible = userVideos.Items.Count > 0;
			ActivityIndicatorLayout.IsVisible = false;
			EmptyListLayout.IsVisible = !ListMyVideos.IsVisible;
		}

		private void setRowHeight()
		{
			if (Device.iOS.Equals(Device.RuntimePlatform))
			{
				// On iOS every row gets a fixed height of 75, even though HasUnevenRows is set to
				// true.
				ListMyVideos.RowHeight = 75;
			}
		}

		private async void DeleteVideo(int id, string title)
		{
			// The video is deleted only when the user answers Yes; its title is formatted into the
			// message.
			if (await this.DisplayAlert(AppResources.DeleteVideoTitle, String.Format(AppResources.DeleteVideoMessage, title), AppResources.Yes, AppResources.No))
			{
				var error = await ViewModel.DeleteUserVideo(id);
				if (error.IsError)
				{
					App.Error(error.Message);
				}
			}
		}
	}

	/// <summary>
	/// Holds the video type, name and icon that the page's title and icon bindings read.
	/// </summary>
	public class VideoTab
    {
        public VideoType Type { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }

        public VideoTab(VideoType type, string name, string icon)
        {
            Type = type;
            Name = name;
            Icon = icon;
        }
    }
}
