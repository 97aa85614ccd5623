/*
 * Displays the privacy policy by loading the fixed policy address into a web view that fills the
 * page, with its title taken from the localized resources.
 */
using OnTheGo.Resources;
using Xamarin.Forms;

namespace OnTheGo.Pages
{
    /// <summary>
    /// Shows the service's privacy policy.
    /// </summary>
    public class PrivacyPolicyPage : ContentPage
    {
        public const string PolicyUrl = "https://www.service.example/privacy-policy";

        public PrivacyPolicyPage()
        {
            Title = AppResources.SettingsPolicy;
            Content = new WebView { Source = new UrlWebViewSource { Url = PolicyUrl } };
        }
    }
}
