/*
 * Drives the sign-in page, the menu and sign-out through TestPhone, tapping and typing on Screen
 * by element name or text and waiting for pages or messages to appear. Several tests pass one
 * test's phone data folder, and sometimes its service data folder, to a new TestPhone to act as
 * the app's next start. This is how saved tokens, saved credentials and their removal are checked.
 * Error checks read the ErrorTxt label only while it is visible.
 */
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using OnTheGo.Host;
using OnTheGo.Pages;
using OnTheGo.Resources;
using Xamarin.Forms;
using Xunit;

namespace OnTheGo.Tests
{
    public class SignInTests
    {
        /// <summary>
        /// Reads the label on the main thread and gives null when it is missing or hidden, so a
        /// hidden earlier message never matches.
        /// </summary>
        static string ErrorShown => Phone.Run(() => Screen.Page.FindByName<Label>("ErrorTxt") is Label l && l.IsVisible ? l.Text : null);

        [Fact]
        public void SignInOpensTheMainPageWithTheMembersMenu()
        {
            using var phone = new TestPhone().SignIn();

            // Sign-in leaves the member and a non-empty token on App.
            Assert.Equal(("1001", "Alice Example"), Phone.Run(() => (App.Member.AccountNumber, App.Member.Name)));
            Assert.False(string.IsNullOrEmpty(Phone.Run(() => App.Token.Token)));
            Screen.Menu();
            // The first two labels in the opened menu are the member's name and e-mail.
            Assert.Equal(new[] { "Alice Example", "alice@example.com" }, Screen.Items().OfType<Label>().Take(2).Select(Screen.Text));
        }

        [Fact]
        public void BlankFieldsAndWrongPasswordAreRefused()
        {
            using var phone = new TestPhone().Start();

            // A whitespace-only member id is refused on the page with the missing-or-invalid
            // message, and the short idle wait lets the label appear.
            Screen.Type("MemberId", "   ");
            Screen.Type("Password", "pass1001");
            Screen.Tap("LoginBtn");
            Phone.WaitIdle(300);
            Assert.Equal(AppResources.Error_Missing_Invalid, ErrorShown);

            Screen.Type("MemberId", "1001");
            Screen.Type("Password", "wrong");
            Screen.Tap("LoginBtn");
            // The wrong-password text comes from the service, so the test waits for it instead of
            // reading it at once, and the app stays on LoginPage.
            TestPhone.Until(() => ErrorShown == "Invalid member id or password.", "the service's message");
            Assert.IsType<LoginPage>(Screen.Page);
        }

        [Fact]
        public void NextStartSignsInWithTheSavedTokenOrCredentials()
        {
            string phoneData, apiData;
            // The first phone signs in and leaves both data folders behind for the next starts.
            using (var first = new TestPhone().SignIn())
            {
                (phoneData, apiData) = (first.PhoneData, first.ApiData);
            }

            using (var again = new TestPhone(phoneData, apiData).Start())
            {
                // With the saved token, the app opens the e-mail page without any typing.
                again.Shown<VideoEmailPage>();
                // With the token cleared, the next start still reaches the e-mail page, this time
                // through the saved credentials.
                Helpers.Settings.AuthToken = null;
            }

            using (var withCredentials = new TestPhone(phoneData, apiData).Start())
            {
                withCredentials.Shown<VideoEmailPage>();
            }
        }

        [Fact]
        public void RejectedTokenDropsTheSavedPassword()
        {
            string phoneData;
            using (var first = new TestPhone().SignIn())
            {
                phoneData = first.PhoneData;
            }

            // A service that has never issued this token.
            using var phone = new TestPhone(phoneData).Start();

            // Only the phone data is reused, so the new service has no record of the token. The
            // start-up sign-in is refused with the service's message.
            TestPhone.Until(() => ErrorShown == "Your session has expired.", "the rejected token's message");
            Assert.IsType<LoginPage>(Screen.Page);
            // After the refusal, the saved credentials file no longer holds the password.
            Assert.DoesNotContain("pass1001", File.ReadAllText(Path.Combine(phoneData, "credentials.json")));
        }

        [Fact]
        public void ForgottenPasswordIsSentForTheTypedMemberId()
        {
            using var phone = new TestPhone().Start();
            // The typed member id is copied into the reset dialog's entry when the link is tapped.
            Screen.Type("MemberId", "1002");

            Screen.Tap("Forgot Password?");
            Assert.Equal("1002", Phone.Run(() => ((BribeRa.Mobile.Views.EntryDialog)Screen.Page.FindByName("ResetPasswordDialog")).CurrentText));
            Screen.Tap("Send");

            TestPhone.Until(() => TestPhone.LastDialog?.Message == AppResources.PasswordSent, "the password-sent message");
            // The service records each reset request in password-resets.json, and the first
            // entry's uid is the member id that was sent.
            Assert.Equal("1002", (string)phone.ApiFile("password-resets.json")[0]["uid"]);
        }

        [Fact]
        public void MenuPutsEachPageInTheDetail()
        {
            using var phone = new TestPhone().SignIn();

            Screen.Menu();
            // Each menu entry replaces the detail page, and Shown waits for the page type before
            // its contents are read.
            Screen.Tap("My Info");
            phone.Shown<ContactInformationPage>();
            Assert.Equal("alice@example.com", Screen.Text(Screen.Find("Email")));

            Screen.Menu();
            Screen.Tap("Import Contacts");
            phone.Shown<ContactsPage>();
            // Contacts load after the page appears, so the test waits until a known contact's name
            // is listed.
            TestPhone.Until(() => Screen.Items().OfType<Label>().Any(l => l.Text == "Carol Diaz"), "the phone's contacts");

            Screen.Menu();
            Screen.Tap("Settings");
            phone.Shown<SettingsPage>();

            Screen.Menu();
            Screen.Tap("Video E-mail");
            phone.Shown<VideoEmailPage>();
        }

        [Fact]
        public void SignOutKeepsOnlyTheMemberIdWhenStayingSignedIn()
        {
            using var phone = new TestPhone().SignIn();

            Screen.Menu();
            Screen.Tap("Log Out");
            // Log Out asks for confirmation first, and answering OK signs out.
            Phone.Answer(AppResources.Ok);
            phone.Shown<LoginPage>();
            // Without Keep me logged in, sign-out keeps the member id in its field but clears the
            // password and App.Member.
            Assert.Equal("1001", Screen.Text(Screen.Find("MemberId")));
            Assert.True(string.IsNullOrEmpty(Screen.Text(Screen.Find("Password"))));
            Assert.Null(Phone.Run(() => App.Member));

            // After signing in with Keep me logged in ticked, the next sign-out clears the member
            // id as well and deletes the credentials file.
            Screen.Tap("Keep me logged in");
            Screen.Type("Password", "pass1001");
            Screen.Tap("LoginBtn");
            phone.Shown<VideoEmailPage>();
            Screen.Menu();
            Screen.Tap("Log Out");
            Phone.Answer(AppResources.Ok);
            phone.Shown<LoginPage>();
            Assert.True(string.IsNullOrEmpty(Screen.Text(Screen.Find("MemberId"))));
            Assert.False(File.Exists(Path.Combine(phone.PhoneData, "credentials.json")));
        }

        [Fact]
        public void RefusedTokenWhileSignedInEndsTheSession()
        {
            using var phone = new TestPhone().SignIn();
            // The service forgets its sessions.
            using (new TestPhone(phone.PhoneData)) { }
            // Each new TestPhone starts another service with an empty data folder and points
            // ONTHEGO_API_URL at it. The running app is not restarted, so its next request carries
            // a token this service never issued.
            using var restarted = new TestPhone(phone.PhoneData);

            // Tapping the template prompt triggers a request that the service refuses.
            Screen.Tap("Please select a template.");

            phone.Shown<LoginPage>();
            // The refusal returns the app to LoginPage and leaves the session-timeout dialog open.
            TestPhone.Until(() => Phone.Dialogs.Any(d => d.IsOpen && d.Message == AppResources.SessionTimeout), "the session-timeout message");
        }
    }
}
