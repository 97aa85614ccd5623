/*
 * Page showing a web view that loads the URL passed to its constructor; a null or blank URL leaves
 * the web view's source untouched.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OnTheGo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewPage : ContentPage
    {
        public string Source { get; set; }

        public WebViewPage(string sourse = null)
        {
            Source = sourse;
            // Must run before `MainWebView` is used below, since it builds the page's controls.
            InitializeComponent();

            NavigationPage.SetTitleIcon(this, "bribera_nav_logo");

            if (!string.IsNullOrWhiteSpace(Source))
            {
                MainWebView.Source = new UrlWebViewSource { Url = Source };
            }
        }
    }
}
