/*
 * Builds the app's menu-and-detail shell and swaps its detail area when MessagingCenter messages
 * arrive. A "SetMainWebView" message carries a URL and shows it in a web page. A "SetMainView"
 * message carries a page name and shows the matching page. Each new detail page is wrapped in a
 * NavigationPage colored from the current theme.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

using Com.BribeRa.OnTheGo.Theme;

namespace OnTheGo.Pages
{
    public partial class MainPage : MasterDetailPage
    {
        public MainPage()
        {
            InitializeComponent();

            MessagingCenter.Subscribe<object, string>(this, "SetMainWebView", (sender, url) => {
                IsPresented = false;
                // The web view replaces the detail straight away, without the platform delay that
                // named pages go through.
                Detail = new NavigationPage(new WebViewPage(url)) { BarBackgroundColor = ThemeHelper.Theme.PrimaryColor, BarTextColor = Color.White };
            });

            MessagingCenter.Subscribe<object, string>(this, "SetMainView", (sender, view) => {
                // A name outside these four cases falls through the switch, so the menu stays open
                // and the detail is unchanged.
                switch (view)
                {
                    case "VideoEmailPage":
                        IsPresented = false;
                        changeDetailPage(new Action(() => {
                            Detail = new NavigationPage(new VideoEmailPage()) { BarBackgroundColor = ThemeHelper.Theme.PrimaryColor, BarTextColor = Color.White };
                        }));
                        break;
                    case "ContactInformationPage":
                        IsPresented = false;
                        changeDetailPage(new Action(() => {
                            Detail = new NavigationPage(new ContactInformationPage()) { BarBackgroundColor = ThemeHelper.Theme.PrimaryColor, BarTextColor = Color.White };
                        }));
                        break;
                    case "ContactsPage":
                        IsPresented = false;
                        changeDetailPage(new Action(() => {
                            Detail = new NavigationPage(new ContactsPage()) { BarBackgroundColor = ThemeHelper.Theme.PrimaryColor, BarTextColor = Color.White };
                        }));
                        break;
                    case "SettingsPage":
                        IsPresented = false;
                        changeDetailPage(new Action(() => {
                            Detail = new NavigationPage(new SettingsPage()) { BarBackgroundColor = ThemeHelper.Theme.PrimaryColor, BarTextColor = Color.White };
                        }));
                        break;
                }
            });

            // The first detail page goes through the same delayed path, so on Android it appears
            // about half a second after construction.
            changeDetailPage(new Action(() => {
                Detail = new NavigationPage(new VideoEmailPage()) { BarBackgroundColor = ThemeHelper.Theme.PrimaryColor, BarTextColor = Color.White };
            }));
        }

        void changeDetailPage(Action action)
        {
            Device.OnPlatform(iOS: new Action(() => {
                action();
            }), Android: new Action(async () => {
                await Task.Delay(500);
                action();
            }));
        }
    }
}
