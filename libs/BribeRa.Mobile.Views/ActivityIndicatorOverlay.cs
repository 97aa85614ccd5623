using Xamarin.Forms;

namespace BribeRa.Mobile.Views
{
    /// <summary>
    /// Covers the area it is placed in with a dim layer and a running activity indicator in the
    /// middle. Callers show and hide it through IsVisible.
    /// </summary>
    public class ActivityIndicatorOverlay : ContentView
    {
        public ActivityIndicatorOverlay()
        {
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.4);

            Content = new ActivityIndicator
            {
                IsRunning = true,
                Color = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
        }
    }
}
