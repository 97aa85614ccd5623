/*
 * End-to-end tests that use the signed-in app the way a user would. Each test opens a page from
 * the side menu, types and taps through Screen, and answers dialogs through Phone. It then checks
 * what the screen shows, what the service stored in its data.json, or what the phone kept in
 * settings.json. Each test builds its own TestPhone in a using block, and some change process-wide
 * state first: the service address, the permission answer or the culture.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using OnTheGo.Host;
using OnTheGo.Pages;
using OnTheGo.Resources;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xunit;

namespace OnTheGo.Tests
{
    public class AccountTests
    {
        /// <summary>
        /// The menu is opened first because Screen only finds menu entries while the master page is
        /// presented.
        /// </summary>
        static void Open(string menuEntry)
        {
            Screen.Menu();
            Screen.Tap(menuEntry);
        }

        /// <summary>
        /// Waits for an open dialog with exactly this message, then presses OK so that later steps
        /// read the page again rather than the dialog.
        /// </summary>
        static void Says(string message)
        {
            TestPhone.Until(() => Phone.Dialogs.Any(d => d.IsOpen && d.Message == message), "dialog: " + message);
            Phone.Answer(AppResources.Ok);
        }

        /// <summary>
        /// Label text in reading order, which also covers the menu's labels while it is open; a
        /// label with no plain text yields null.
        /// </summary>
        static string[] Labels() => Phone.Run(() => Screen.Items().OfType<Label>().Select(l => l.Text).ToArray());

        [Fact]
        public void MyInfoSavesUserAndAccountAndTheMenuFollows()
        {
            using var phone = new TestPhone().SignIn();
            Open("My Info");
            phone.Shown<ContactInformationPage>();
            Assert.False(Phone.Run(() => ((Entry)Screen.Find("FirstName")).IsEnabled));
            // The page has no toolbar item before any edit. It has none again after a successful
            // save, but one is left after a failed save.
            Assert.Empty(Screen.Items().OfType<ToolbarItem>());

            // An incomplete address is refused with a dialog, and nothing is saved.
            Screen.Type("Email", "alice@");
            Screen.Tap("Done");
            Says(AppResources.EmailInvalid);
            Screen.Type("Email", "alice@new.example.com");
            Screen.Type("PhoneNumber", "555-0199");
            Screen.Type("BusinessName", "Alice Inc");
            Screen.Tap("Done");
            Says(AppResources.InfoUpdated);

            // The first member in the service's data, with the account name nested under
            // "account".
            var member = phone.ApiFile("data.json")["members"][0];
            Assert.Equal(("alice@new.example.com", "555-0199", "Alice Inc"),
                ((string)member["email_address"], (string)member["phone_number"], (string)member["account"]["name"]));
            Assert.Empty(Screen.Items().OfType<ToolbarItem>());
            // Reopening the menu shows the new address, so the menu reads the saved user again.
            Screen.Menu();
            Assert.Contains("alice@new.example.com", Labels());
        }

        [Fact]
        public void MyInfoShowsTheServiceErrorAndKeepsDone()
        {
            using var phone = new TestPhone().SignIn();
            Open("My Info");
            phone.Shown<ContactInformationPage>();
            // Points the app at an address where the save is expected to fail to connect.
            Environment.SetEnvironmentVariable("ONTHEGO_API_URL", "http://127.0.0.1:9");

            Screen.Type("PhoneNumber", "555-0199");
            Screen.Tap("Done");

            // Two dialogs come in this order: the connection error, then the failed update.
            Says(AppResources.ConnectionErrorMessage);
            Says(AppResources.InfoUpdatedFailed);
            Assert.Single(Screen.Items().OfType<ToolbarItem>());
        }

        [Fact]
        public void ImportedContactsShowInTheRecipientsListNextTime()
        {
            using var phone = new TestPhone().SignIn();
            phone.OpenContactChooser();
            Assert.DoesNotContain("Imported", Labels());

            // Refused, the page stops loading; allowed in the phone's settings, the contacts come on return.
            CrossPermissions.Current.Answer = PermissionStatus.Denied;
            Open("Import Contacts");
            phone.Shown<ContactsPage>();
            // Waits until the loading overlay is gone, which is what a refusal leads to.
            TestPhone.Until(() => !Screen.Items().OfType<BribeRa.Mobile.Views.ActivityIndicatorOverlay>().Any(), "the page is still loading");
            CrossPermissions.Current.Answer = PermissionStatus.Granted;
            // Leaving and returning makes the page ask again, and this time the answer is Granted.
            Phone.LeaveAndReturn();
            TestPhone.Until(() => Labels().Contains("Grace Hill"), "the phone's contacts are listed");
            Assert.Contains(Permission.Contacts, CrossPermissions.Current.RequestedPermissions);
            Screen.Tap("Done");
            // Done with no contact selected is refused.
            Says(AppResources.ContactsUploadValidation);
            // The search ignores case and matches the address. "EXAMPLE.COM" keeps Carol and Dan
            // but not Erin, whose address is at example.net.
            Screen.Type("ContactSearchBar", "EXAMPLE.COM");
            Assert.Equal(new[] { "Carol Diaz", "carol.diaz@example.com", "Dan Evans", "dan.evans@example.com" }, Labels());
            // The selection survives the next search: Carol and Erin are both uploaded.
            Screen.Tap("Carol Diaz");
            Screen.Type("ContactSearchBar", "fox");
            Screen.Tap("Erin Fox");
            Screen.Tap("Done");
            Says(AppResources.ContactsUploaded);

            Open("Video E-mail");
            phone.Shown<VideoEmailPage>();
            phone.OpenContactChooser();
            Assert.Contains("Imported", Labels());
            // The service files the new "Imported" group under the "1" key of contact_groups.
            var imported = phone.ApiFile("data.json")["contact_groups"]["1"].Single(g => (string)g["name"] == "Imported");
            Assert.Equal(new[] { "carol.diaz@example.com", "erin.fox@example.net" }, imported["contacts"].Select(c => (string)c["email_address"]));
        }

        [Fact]
        public void SettingsAreKeptAndDraftAndTemplateExcludeEachOther()
        {
            using var phone = new TestPhone().SignIn();
            Open("Settings");
            phone.Shown<SettingsPage>();
            // The file is read again on each call, so every check sees what the last tap wrote.
            JObject Kept() => JObject.Parse(File.ReadAllText(Path.Combine(phone.PhoneData, "settings.json")));

            // Turning one default on turns the other off; both values are written to the file.
            Screen.Tap("DefaultDraft");
            Assert.Equal((true, false), ((bool)Kept()["UseDefaultDraft_key"], (bool)Kept()["UseDefaultTemplate_key"]));
            Screen.Tap("DefaultTemplate");
            Assert.Equal((false, true), ((bool)Kept()["UseDefaultDraft_key"], (bool)Kept()["UseDefaultTemplate_key"]));
            // After one tap this is stored as false.
            Screen.Tap("SaveToAlbum");
            Assert.False((bool)Kept()["SaveNewVideoToAlbum_key"]);
            Assert.Contains("Version 1", Labels());

            Screen.Tap("Privacy Policy");
            var policy = phone.Shown<PrivacyPolicyPage>();
            Assert.Equal(PrivacyPolicyPage.PolicyUrl, Phone.Run(() => ((UrlWebViewSource)((WebView)policy.Content).Source).Url));
        }

        [Fact]
        public void VersionLineShowsTheBuildOnAGermanPhone()
        {
            // The culture is set before the phone is built, so the menu reads "Einstellungen" and
            // the version line is still found.
            TestPhone.SetCulture("de-DE");
            using var phone = new TestPhone().SignIn();
            Open("Einstellungen");
            phone.Shown<SettingsPage>();

            Assert.Contains("Version 1", Labels());
        }

        [Fact]
        public void WebViewMessageShowsTheAddressInTheDetail()
        {
            using var phone = new TestPhone().SignIn();

            // Sent from the test as the sender; the app is expected to show the web page in the
            // detail.
            Phone.Run(() => MessagingCenter.Send<object, string>(this, "SetMainWebView", "https://www.example.com/news"));

            phone.Shown<WebViewPage>();
            Assert.Equal("https://www.example.com/news",
                Phone.Run(() => ((UrlWebViewSource)Screen.Items().OfType<WebView>().Single().Source).Url));
        }
    }
}
