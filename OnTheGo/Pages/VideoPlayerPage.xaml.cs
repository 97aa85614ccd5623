/*
 * Plays a video from a given URL on a titled page, starting playback whenever the page appears and
 * popping the page when the player raises its exit event.
 */
using Com.BribeRa.Mobile.Shared.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OnTheGo.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class VideoPlayerPage : ContentPage
	{
		string ContentUrl;

		public VideoPlayerPage(string title, string url)
		{
			InitializeComponent();
			
			ContentUrl = url;
			Title = title;

			VideoPlayer.ExitPlayer += (sender, args) => {
				Navigation.PopAsync();
			};

			VideoPlayer.UrlSource = ContentUrl;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// OnAppearing can run again when the page is revisited, so Start may be called more
			// than once.
			VideoPlayer.Start();
		}
	}
}
