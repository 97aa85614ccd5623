/*
 * Signs a member in, either automatically when the app is set to keep them logged in and
 * credentials are stored on the device, or manually from the member ID and password fields. Both
 * paths go through the page's view model. Success is reported only by raising LoginResult, which
 * the constructor wires to the caller's handler. The automatic check runs every time the page
 * appears: it tries a saved auth token first, then falls back to the stored username and password.
 * A reset-password dialog is prefilled with the typed member ID and sends the request through the
 * view model when confirmed.
 */
using System;
using System.Collections.Generic;
using Com.BribeRa.OnTheGo.Theme;
using OnTheGo.Helpers;
using OnTheGo.Resources;
using OnTheGo.Services;
using OnTheGo.ViewModels;
using BribeRa.Mobile.Analytics.Helper;
using BribeRa.Mobile.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OnTheGo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : GradientContentPage
    {
        /// <summary>
        /// Raised with no arguments once a login succeeds; the page itself does not navigate away.
        /// </summary>
        public event Action LoginResult;

        private ICredentialsService CredentialService;

        /// <summary>
        /// Created with the page and set as its binding context, so ErrorMsg values set here reach
        /// the bound UI.
        /// </summary>
        private LoginPageViewModel _ViewModel = new LoginPageViewModel();

        /// <summary>
        /// Initializes a new instance of the <see cref="OnTheGo.Pages.LoginPage"/> class.
        /// </summary>
        /// <param name="loginHandler">Login handler.</param>
        public LoginPage(Action loginHandler, bool timeout = false)
        {
            InitializeComponent();

            AnalyticsHelper.JustLog("LoginPageInitializing");

            CredentialService = DependencyService.Get<ICredentialsService>();

            StartColor = ThemeHelper.Theme.LoginGradientEnd;
            EndColor = ThemeHelper.Theme.LoginGradientStart;

            BindingContext = _ViewModel;

            // Subscribing here means the caller's handler runs on every successful login path,
            // manual or automatic.
            LoginResult += loginHandler;
            NavigationPage.SetHasNavigationBar(this, false);

            // The button is enabled only when both fields are non-empty; each handler checks its
            // own new text plus the other field's current text.
            MemberId.TextChanged += (sender, e) =>
            {
                toggleLogin((e.NewTextValue.Length > 0 && hasPassword()));
            };

            Password.TextChanged += (sender, e) =>
            {
                toggleLogin((e.NewTextValue.Length > 0 && hasUsername()));
            };

            // Pressing return in the password field submits exactly as clicking the login button
            // does.
            Password.Completed += (sender, e) =>
            {
                OnLoginButtonClicked(sender, e);
            };

            ResetPasswordDialog.PositiveClick += (sender, e) =>
            {
                ResetPassword();
            };

            // Surfaces an error that the view model's Member already carries when the page is
            // built.
            if (_ViewModel.Member != null && _ViewModel.Member.IsError)
            {
                AnalyticsHelper.JustLog("LoginPageShowingError", 
                                        new Dictionary<string, string> { { "Error", _ViewModel.Member.Message } });
                
                _ViewModel.ErrorMsg = _ViewModel.Member.Message;
            }

            if (timeout)
            {
                App.Message(AppResources.SessionTimeout);
            }

            CopyrightLbl.Text = String.Format(AppResources.Copyright, DateTime.Now.Year);

            AnalyticsHelper.JustLog("LoginPageInitialized");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so coming back to this page can sign in again without any
            // input.
            CheckLogin();
        }

        protected override void OnDisappearing()
        {
            ActivityIndicator.IsVisible = false;

            base.OnDisappearing();
        }

        void KeepMeLoggedInGestureRecognizer(object sender, EventArgs args)
        {
            CheckboxKeepLoggedin.Toggle();
        }

        async void OnLoginButtonClicked(object sender, EventArgs e)
        {
            // Whitespace-only input counts as missing here, although the button-enable check
            // accepts any non-empty text.
            if (String.IsNullOrWhiteSpace(MemberId.Text) || String.IsNullOrWhiteSpace(Password.Text))
            {
                _ViewModel.ErrorMsg = AppResources.Error_Missing_Invalid;
            }
            else
            {
                AnalyticsHelper.JustLog("LoginButtonClicked");

                _ViewModel.ErrorMsg = "";
                ActivityIndicator.IsVisible = true;

                await _ViewModel.Login(MemberId.Text, Password.Text);

                ActivityIndicator.IsVisible = false;

                // A non-null Token after Login is the only sign of success; otherwise the page
                // stays as it is.
                if (_ViewModel.Token != null)
                {
                    LoginResult();
                }
            }
        }

        async void OnResetPasswordButtonClicked(object sender, EventArgs e)
        {
            AnalyticsHelper.JustLog("ResetPasswordButtonClicked");

            ResetPasswordDialog.CurrentText = MemberId.Text;
            ResetPasswordDialog.ShowDialog();
        }

		async void CheckLogin()
		{
            AnalyticsHelper.JustLog("CheckingDeviceForCredentials");
            
		    // First branch reuses a saved token: a non-null status result becomes App.Member, and
		    // the saved token string becomes App.Token.
		    if (Settings.KeepLoggedIn && CredentialService.DoCredentialsExist() && !String.IsNullOrWhiteSpace(Settings.AuthToken))
			{
                ActivityIndicator.IsVisible = true;

                AnalyticsHelper.JustLog("CheckingExistingAuthToken");
                var result = await _ViewModel.CheckAuthTokenStatus();

                if (result != null)
                {
                    App.Member = result;
                    App.Token = new BribeRa.Mobile.WebServices.Models.AuthToken() { Token = Settings.AuthToken };
                    LoginResult();   
                }

                ActivityIndicator.IsVisible = false;
			}
			else if (Settings.KeepLoggedIn && CredentialService.DoCredentialsExist())
			{
                ActivityIndicator.IsVisible = true;
                AnalyticsHelper.JustLog("CredentialsExist");

                if (!String.IsNullOrWhiteSpace(CredentialService.Password))
                {
                    await _ViewModel.Login(CredentialService.Username, CredentialService.Password);

                    if (_ViewModel.Token != null)
                    {
                        AnalyticsHelper.JustLog("CredentialsSavedLoginSuccess");
                        // On success the activity indicator is left visible here; OnDisappearing
                        // hides it when the page goes away.
                        LoginResult();
                    }
                    else
                    {
                        AnalyticsHelper.JustLog("CredentialsSavedLoginFailed");
                        ActivityIndicator.IsVisible = false;
                    }
                }
                else
                {
                    ActivityIndicator.IsVisible = false;
                }
			}
		}

        private async void ResetPassword()
        {
            ActivityIndicator.IsVisible = true;

            // The dialog's current text, prefilled with the member ID, is the value sent; the
            // confirmation message follows once the call returns, without checking its result.
            await _ViewModel.ResetPassword(ResetPasswordDialog.CurrentText);

            ActivityIndicator.IsVisible = false;

            App.Message(AppResources.PasswordSent);
        }

        /// <summary>
        /// Unlike the check in OnLoginButtonClicked, these helpers accept whitespace-only text.
        /// </summary>
        private bool hasUsername()
        {
            return MemberId.Text != null && MemberId.Text.Length > 0;
        }

        private bool hasPassword()
        {
            return Password.Text != null && Password.Text.Length > 0;
        }

        private void toggleLogin(bool value)
        {
            LoginBtn.IsEnabled = value;
        }
    }
}
