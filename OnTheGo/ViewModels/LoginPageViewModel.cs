/*
 * Backs the login screen: the constructor fills Username and Password from stored credentials
 * obtained through Xamarin's DependencyService, and Login posts the account number and password to
 * the auth-token endpoint. A successful login puts the token and member on App, saves the token in
 * Settings, identifies the user for analytics and, when KeepLoggedIn is on, stores the
 * credentials. CheckAuthTokenStatus checks a saved token and returns the member, or clears the
 * token and returns null. Failures are shown through ErrorMsg, whose setter also refreshes
 * ErrorMsgIsVisible.
 */
using System.Threading.Tasks;
using OnTheGo.Helpers;
using OnTheGo.Models;
using OnTheGo.Services;
using BribeRa.Mobile.Analytics.Helper;
using BribeRa.Mobile.WebServices.Models;
using Xamarin.Forms;

namespace OnTheGo.ViewModels
{
    public class LoginPageViewModel : OnTheGoWebServiceViewModel
    {
        private string username;
        private string password;
        private string errorMsg;
        private bool keepLoggedIn = Settings.KeepLoggedIn;
        ICredentialsService CredentialService;

        public string Username
        {
            get => username;
            set
            {
                if (username != value)
                {
                    username = value;
                    OnPropertyChanged("Username");
                }
            }
        }

        public string Password
        {
            get => password;
            set
            {
                if (password != value)
                {
                    password = value;
                    OnPropertyChanged("Password");
                }
            }
        }

        public string ErrorMsg
        {
            get => errorMsg;
            set
            {
                if (errorMsg != value)
                {
                    errorMsg = value;
                    OnPropertyChanged("ErrorMsg");
                    OnPropertyChanged("ErrorMsgIsVisible");
                }
            }
        }

        public bool ErrorMsgIsVisible
        {
            get => !string.IsNullOrWhiteSpace(errorMsg);
        }

        public bool KeepLoggedIn
        {
            get => keepLoggedIn;
            set
            {
                if (keepLoggedIn != value)
                {
                    // Writes the persisted setting as well, which Login reads directly instead of
                    // this field.
                    keepLoggedIn = Settings.KeepLoggedIn = value;
                    OnPropertyChanged("KeepLoggedIn");
                }
            }
        }

        public LoginPageViewModel()
        {
            CredentialService = DependencyService.Get<ICredentialsService>();
            // Only fills the fields when credentials were saved earlier, which Login does when
            // KeepLoggedIn is set.
            if (CredentialService.DoCredentialsExist())
            {
                Password = CredentialService.Password;
                Username = CredentialService.Username;
            }
        }

        public async Task Login(string accountNumber, string passwordArg)
        {
            // Form values for the token request; the token lifetime is requested as a fixed
            // one-month timeout.
            var values = new[]
            {
                new System.Collections.Generic.KeyValuePair<string, string>("accountNumber", accountNumber),
                new System.Collections.Generic.KeyValuePair<string, string>("password", passwordArg),
                new System.Collections.Generic.KeyValuePair<string, string>("timeout","1 month")
            };

            // Runs before the request, so it happens whether or not the login succeeds.
            Database.ClearDataHash();

            var response = await Post<AuthToken>("https://api.vendor-cloud.example/auth-token", values, action: "Login");
            if (!response.IsError)
            {
                App.Token = response;
                App.Member = response.User;
                Settings.AuthToken = response.Token;
                // The member Id is turned into a string by concatenation, and a null AccountNumber
                // is sent as an empty string.
                AnalyticsHelper.Identify(App.Member.AccountNumber, new System.Collections.Generic.Dictionary<string, string>{
                        { "Id", App.Member.Id + "" },
                        { "MemberId", App.Member.AccountNumber ?? "" },
                        { "Idiom", Device.Idiom.ToString()},
                        { "OS", Device.RuntimePlatform},
                    });

                if (Settings.KeepLoggedIn)
                {
                    AnalyticsHelper.JustLog("SaveCredentials");
                    // Saves the Username and Password property values, not the method arguments.
                    CredentialService.SaveCredentials(username, password);
                }
            }
            else
            {
                AnalyticsHelper.JustLog("AuthTokenError", new System.Collections.Generic.Dictionary<string, string>{
                    {"Message", response.Message },
                });
                // Setting ErrorMsg makes ErrorMsgIsVisible true whenever the message is not blank.
                ErrorMsg = response.Message;
            }
        }

        public async Task<Member> CheckAuthTokenStatus()
        {
            AnalyticsHelper.JustLog("CheckingAuthTokenStatus");
            // Without a saved token no request is made and the method logs and returns null.
            if (!string.IsNullOrWhiteSpace(Settings.AuthToken))
            {
                var member = await Get<Member>($"https://api.vendor-cloud.example/auth-token/{Settings.AuthToken}", action: "CheckAuthTokenStatus");
                if (!member.IsError)
                {
                    AnalyticsHelper.JustLog("AuthTokenValid");
                    Database.ClearDataHash();
                    return member;
                }
                
                // An invalid token is cleared and the stored password deleted, then control falls
                // through to the final log and null return.
                AnalyticsHelper.JustLog("AuthTokenInvalid:" + member.Message);
                Settings.AuthToken = null;
                CredentialService.DeletePassword();
                ErrorMsg = member.Message;
            }

            AnalyticsHelper.JustLog("AuthTokenInvalid");
            Settings.AuthToken = null;
            return null;
        }

        public async Task ResetPassword(string idArg)
        {
            var values = new[]
            {
                new System.Collections.Generic.KeyValuePair<string, string>("uid", idArg)
            };
            // IsLoading is true only while the reset request is pending.
            IsLoading = true;

            var response = await Post<WebServiceError>("https://ssl.vendor-site.example/secure/app/login/_pwd.asp", values, action: "ResetPassword");
            IsLoading = false;
        }
    }
}
