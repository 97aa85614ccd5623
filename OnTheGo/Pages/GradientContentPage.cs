using Xamarin.Forms;

namespace OnTheGo.Pages
{
    /// <summary>
    /// A content page whose background runs from StartColor to EndColor; the platform's renderer
    /// paints the gradient.
    /// </summary>
    public class GradientContentPage : ContentPage
    {
        public static readonly BindableProperty StartColorProperty =
            BindableProperty.Create(nameof(StartColor), typeof(Color), typeof(GradientContentPage), Color.Default);

        public static readonly BindableProperty EndColorProperty =
            BindableProperty.Create(nameof(EndColor), typeof(Color), typeof(GradientContentPage), Color.Default);

        public Color StartColor
        {
            get => (Color)GetValue(StartColorProperty);
            set => SetValue(StartColorProperty, value);
        }

        public Color EndColor
        {
            get => (Color)GetValue(EndColorProperty);
            set => SetValue(EndColorProperty, value);
        }
    }
}
