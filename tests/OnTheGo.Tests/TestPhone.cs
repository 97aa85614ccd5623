/*
 * Sets up one simulated phone per test: a data folder for the app, a local HTTP service with its
 * own data folder, and the environment variables through which the app finds both. Start launches
 * the app, and SignIn types credentials and waits for the e-mail page. The wait helpers poll on
 * the main thread and add a description of the screen to their failure messages. Dispose stops the
 * service and restores the culture, time zone and permission answer that tests may change. Passing
 * an earlier phone's folders to the constructor lets a test act as the next start of the same app.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using OnTheGo.Api;
using OnTheGo.Host;
using Xamarin.Forms;
using Xunit;

namespace OnTheGo.Tests
{
    /// <summary>
    /// A phone with a fresh app data folder, talking to a fresh service stand-in; the app starts
    /// as the host starts it.
    /// </summary>
    public sealed class TestPhone : IDisposable
    {
        /// <summary>
        /// Dispose deletes neither folder, so a later TestPhone can reuse them.
        /// </summary>
        public readonly string PhoneData, ApiData;
        readonly WebApplication api;
        public App App;

        public TestPhone(string phoneData = null, string apiData = null)
        {
            // A temporary folder is created only when none is passed in.
            PhoneData = phoneData ?? Directory.CreateTempSubdirectory("onthego-phone").FullName;
            ApiData = apiData ?? Directory.CreateTempSubdirectory("onthego-api").FullName;
            // Port 0 lets the system pick a free port, and the chosen address is read back from
            // the running server.
            api = ApiServer.Start("http://127.0.0.1:0", ApiData);
            Environment.SetEnvironmentVariable("ONTHEGO_API_URL", ApiServer.Address(api));
            Environment.SetEnvironmentVariable("ONTHEGO_DATA_DIR", PhoneData);
            // Clearing the media folder hides any gallery set by an earlier test, so tests that
            // need a gallery must set it after this constructor.
            Environment.SetEnvironmentVariable("ONTHEGO_MEDIA_DIR", null);
            // Pages of an earlier app must not receive this app's messages.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Phone.Init();
            // Dialogs recorded before this phone are dropped, so LastDialog and Phone.Dialogs show
            // only this phone's dialogs.
            Phone.Run(() => Phone.Dialogs.Clear());
        }

        public static void SetCulture(string name) =>
            CultureInfo.DefaultThreadCurrentUICulture = name == null ? null : new CultureInfo(name);

        /// <summary>
        /// Captured once when the type is initialized, so every Dispose restores the zone the
        /// process started with.
        /// </summary>
        static readonly string PhoneZone = Environment.GetEnvironmentVariable("TZ");

        /// <summary>Sets the phone's time zone, until the phone is disposed.</summary>
        public static void SetTimeZone(string id)
        {
            Environment.SetEnvironmentVariable("TZ", id);
            // Cached zone data is cleared so the new TZ value takes effect.
            TimeZoneInfo.ClearCachedData();
        }

        public TestPhone Start()
        {
            App = PhoneApp.Start();
            // A short idle wait lets the first page settle before the test reads it.
            Phone.WaitIdle(300);
            return this;
        }

        public T Shown<T>() where T : Page
        {
            // Polls until a page of the given type is shown, and on failure the message includes
            // the screen description.
            Assert.True(Phone.WaitUntil(() => Screen.Page is T), $"{typeof(T).Name} is not shown:\n{Screen.Describe()}");
            Phone.WaitIdle(300);
            return (T)Screen.Page;
        }

        public TestPhone SignIn(string memberId = "1001", string password = "pass1001")
        {
            Start();
            Screen.Type("MemberId", memberId);
            Screen.Type("Password", password);
            Screen.Tap("LoginBtn");
            Shown<OnTheGo.Pages.VideoEmailPage>();
            return this;
        }

        /// <summary>Opens the contact chooser from the e-mail page's recipients.</summary>
        public void OpenContactChooser()
        {
            Screen.Tap("RecipientLabel");
            // Tapping the recipient label offers a choice, and answering with the
            // add-from-contacts text leads to the recipients page.
            Phone.Answer(OnTheGo.Resources.AppResources.AddFromContacts);
            Shown<OnTheGo.Pages.EmailRecipientsPage>();
        }

        /// <summary>Waits for the condition, read on the main thread.</summary>
        public static void Until(Func<bool> condition, string what) =>
            Assert.True(Phone.WaitUntil(condition), what + "\n" + Screen.Describe());

        public static Dialog LastDialog => Phone.Run(() => Phone.Dialogs.LastOrDefault());

        /// <summary>
        /// Gives null when the service has not written the file yet.
        /// </summary>
        public JToken ApiFile(string name) =>
            File.Exists(Path.Combine(ApiData, name)) ? JToken.Parse(File.ReadAllText(Path.Combine(ApiData, name))) : null;

        public void Dispose()
        {
            // Stopped synchronously, so this service is down before the next test starts.
            api.StopAsync().GetAwaiter().GetResult();
            SetCulture(null);
            SetTimeZone(PhoneZone);
            // Puts the permission answer back to Granted for the next test, whatever this test
            // set.
            if (Plugin.Permissions.CrossPermissions.Current.Answer != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                Plugin.Permissions.CrossPermissions.Current.Answer = Plugin.Permissions.Abstractions.PermissionStatus.Granted;
        }
    }
}
