/*
 * Keeps the running app's session state (build number, signed-in member and auth token) in static
 * properties that forward to fields on the current App instance. The constructor starts analytics
 * and crash reporting, creates the local database, sets the resource culture, reads the native
 * build number, loads the theme and shows the login page. The login page gets Login as a callback,
 * which switches to the main page only once Member is set. Logout clears the session state and
 * stored credentials, then rebuilds the login page.
 */
using System;
using OnTheGo.Database;
using OnTheGo.Helpers;
using OnTheGo.Pages;
using OnTheGo.Resources;
using OnTheGo.Services;
using BribeRa.Mobile.Analytics.Helper;
using BribeRa.Mobile.Analytics.Provider;
using BribeRa.Mobile.WebServices.Models;
using Xamarin.Forms;
using Com.BribeRa.OnTheGo.Theme;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Settings.Abstractions;

namespace OnTheGo
{
	public partial class App : Application
	{
		private int version;
		public static string ApplicationName => "fog";

		/// <summary>
		/// These static accessors cast Application.Current to App, so they throw if the current
		/// application is not an App instance.
		/// </summary>
		public static int Version
		{
			get => ((App)Application.Current).version;
			set => ((App)Application.Current).version = value;
		}

		private Member member { get; set; }

		public static Member Member
		{
			get { return ((App)Application.Current).member; }
			set { ((App)Application.Current).member = value; }
		}

		private AuthToken token { get; set; }

		public static AuthToken Token
		{
			get { return ((App)Application.Current).token; }
			set { ((App)Application.Current).token = value; }
		}

		public static OnTheGoDatabase GetDatabase()
		{
			var app = (App)Current;

			return app.Database;
		}

		public OnTheGoDatabase Database { get; set; }

		public App()
		{
			InitializeComponent();

			AppCenter.Start("android=<android-app-secret>;ios=<ios-app-secret>", typeof(Analytics), typeof(Crashes));

			//initialize AppCenter Analytics
			AnalyticsProvider.InitializeAppCenterAnalytics();

			Database = new OnTheGoDatabase();

			// set culture for base app resource file.
			AppResources.Culture = DependencyService.Get<ILocalizeService>().GetCurrentCultureInfo();

			// Get the version from native project.
			version = DependencyService.Get<IAppInfo>().Build;

			// This replaces the whole resource dictionary, so any resources declared in App.xaml
			// are no longer reachable afterwards.
			Application.Current.Resources = ThemeHelper.InitializeTheme();

			buildLoginPage();
		}

		protected override void OnStart()
		{
			// Handle when your app starts
		}

		protected override void OnSleep()
		{
			// Handle when your app sleeps
		}

		protected override void OnResume()
		{
			// Handle when your app resumes
		}

		/// <summary>
		/// Each alert helper shows on whatever page is MainPage at that moment and does not await
		/// the returned task.
		/// </summary>
		public static void Alert(string message)
		{
			((App)Current).MainPage.DisplayAlert(AppResources.Alert, message, AppResources.Ok);
		}

		public static void Notification(string message)
		{
			((App)Current).MainPage.DisplayAlert(AppResources.Notification, message, AppResources.Ok);
		}

		public static void Error(string message)
		{
			((App)Current).MainPage.DisplayAlert(AppResources.Error, message, AppResources.Ok);
		}

		public static void Message(string message)
		{
			((App)Current).MainPage.DisplayAlert("", message, AppResources.Ok);
		}

		public void Logout(bool timeout = false)
		{
			// These static setters clear the fields of the current App instance through
			// Application.Current.
			Member = null;
			Token = null;

			OnTheGo.Helpers.Settings.AuthToken = null;

			var svc = DependencyService.Get<ICredentialsService>();

            // With KeepLoggedIn set, only the password is deleted and the other stored credentials
            // stay; otherwise all credentials are removed.
            if (OnTheGo.Helpers.Settings.KeepLoggedIn) {
                svc.DeletePassword();
            } else {
                svc.DeleteCredentials();
            }

			//Send Analytics
			AnalyticsHelper.JustLog("LogoutComplete");

			buildLoginPage(timeout);
		}

		/// <summary>
		/// If Member is still null when the login page calls back, the login page stays on screen.
		/// </summary>
		void Login()
		{
			if (Member != null)
			{
				MainPage = new MainPage();
			}
		}

		void buildLoginPage(bool timeout = false)
		{
			MainPage = new LoginPage(Login, timeout);
		}
	}
}
