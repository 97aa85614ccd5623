/*
 * Checks what a fresh start leaves behind and how the app's local database keeps drafts and cache
 * hashes. The start tests inspect the login page, the AppCenter services, the database file in the
 * phone data folder and the application resources. The database tests sign in first, then write
 * and read through App.GetDatabase inside Phone.Run.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.AppCenter;
using OnTheGo.Host;
using OnTheGo.Models;
using OnTheGo.Pages;
using Xamarin.Forms;
using Xunit;

namespace OnTheGo.Tests
{
    public class StartTests
    {
        [Fact]
        public void AppStartsOnTheSignInPage()
        {
            using var phone = new TestPhone().Start();

            phone.Shown<LoginPage>();
            Assert.Equal($"© {DateTime.Now.Year} Video E-mail Service. All rights reserved.", Screen.Text(Screen.Find("CopyrightLbl")));
            Assert.Equal("Log In", Screen.Text(Screen.Find("LoginBtn")));
            // Starting the app registers AppCenter Analytics among its services.
            Assert.Contains(typeof(Microsoft.AppCenter.Analytics.Analytics), AppCenter.Services);
            Assert.True(File.Exists(Path.Combine(phone.PhoneData, "onthego.db3")));
            Assert.Equal(1, Phone.Run(() => App.Version));
            Assert.Equal(Color.FromHex("#353B4A"), Phone.Run(() => Application.Current.Resources["PrimaryColor"]));
        }

        [Fact]
        public void GermanPhoneShowsGermanTexts()
        {
            // Sets the default UI culture before the app starts. TestPhone.Dispose resets it, so
            // later tests see the default texts again.
            TestPhone.SetCulture("de-DE");
            using var phone = new TestPhone().Start();

            phone.Shown<LoginPage>();
            Assert.Equal("Anmelden", Screen.Text(Screen.Find("LoginBtn")));
            // The first label on the sign-in page is the member id caption.
            Assert.Equal("Mitgliedsnummer", Screen.Text(Screen.Items().OfType<Label>().First()));
        }

        [Fact]
        public void DraftComesBackWithItsTemplateAndVideos()
        {
            using var phone = new TestPhone().SignIn();
            var database = App.GetDatabase();
            var template = new Template { TemplateId = 3001, Title = "Be Your Own Boss", CategoryName = "Opportunity" };
            var userVideo = new UserVideo { VideoId = 5001, Title = "Intro", FileName = "intro.mp4" };
            var companyVideo = new FusionProVideo { VideoId = 9001, Title = "Welcome", FileName = "welcome.mp4" };
            Phone.Run(() =>
            {
                // The template and both videos are stored separately, and the draft itself is
                // saved through its table model.
                database.SaveTemplates(1025, 2501, new[] { template });
                database.SaveUserVideos(new[] { userVideo });
                database.SaveFusionProVideos(new[] { companyVideo });
                var email = new VideoEmail { Template = template, Name = "Spring", Subject = "Hello", Message = "See this", SenderName = "Alice" };
                // The company video is added first with index 1, then the user video with index 0.
                // Reading the draft back orders them by that index, giving 5001 before 9001.
                email.Videos.Add(new SelectedVideo(companyVideo, 1));
                email.Videos.Add(new SelectedVideo(userVideo, 0));
                database.SaveVideoEmail(email.ToTableModel());
            });

            var draft = Phone.Run(() => database.RetrieveVideoEmail(database.RetrieveVideoEmailDrafts().Single().Id));

            Assert.Equal(("Spring", "Hello", "See this", "Alice"), (draft.Name, draft.Subject, draft.Message, draft.SenderName));
            Assert.Equal(3001, draft.Template.TemplateId);
            Assert.Equal(new[] { 5001, 9001 }, draft.Videos.Select(v => v.Id));
        }

        [Fact]
        public void CacheHashesAreKeptPerMember()
        {
            using var phone = new TestPhone().SignIn();
            var database = App.GetDatabase();
            var member = Phone.Run(() => App.Member);
            Phone.Run(() => database.SetDatabaseHash("Template", "1025-2501"));

            // A hash matches only the exact value set for its key.
            Assert.True(Phone.Run(() => database.CheckDatabaseHash("Template", "1025-2501")));
            Assert.False(Phone.Run(() => database.CheckDatabaseHash("Template", "1009-0")));
            // Switching App.Member to another account number makes the same key and value miss, so
            // hashes are kept per member. The original member is put back afterwards.
            Phone.Run(() => App.Member = new BribeRa.Mobile.WebServices.Models.Member { AccountNumber = "1002" });
            Assert.False(Phone.Run(() => database.CheckDatabaseHash("Template", "1025-2501")));
            Phone.Run(() => App.Member = member);
        }
    }
}
