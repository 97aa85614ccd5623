/*
 * Drives the composing page end to end through a test phone. The phone signs in against a test
 * service, taps and types on screen by text or automation name, and reads back the view model, the
 * database and what the service recorded. Shared helpers cover the common steps: picking a
 * template by category and title, putting a stored video straight into the selection, and typing
 * addresses in the recipient prompt. The tests cover template choice per member, sender edits,
 * recipients, drafts, sending, refusals, and which default a newly opened page starts from.
 */
using System;
using System.Linq;
using BribeRa.Mobile.WebServices.Models;
using Com.BribeRa.Mobile.Core.Date;
using Newtonsoft.Json;
using OnTheGo.Helpers;
using OnTheGo.Host;
using OnTheGo.Models;
using OnTheGo.Pages;
using OnTheGo.Resources;
using OnTheGo.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace OnTheGo.Tests
{
    /// <summary>Composing a video e-mail on the page shown after sign-in.</summary>
    public class ComposeTests
    {
        /// <summary>
        /// Taken from the page shown at the moment of the call, so it must be fetched again after
        /// the page is replaced.
        /// </summary>
        static VideoEmailPageViewModel Model(TestPhone phone) => (VideoEmailPageViewModel)phone.Shown<VideoEmailPage>().BindingContext;

        static string Text(string target) => Screen.Text(Screen.Find(target));

        /// <summary>
        /// Empty labels are dropped, so the array holds only texts with content.
        /// </summary>
        static string[] Texts() => Phone.Run(() => Screen.Items().Select(Screen.Text).Where(t => !string.IsNullOrEmpty(t)).ToArray());

        static void TapWhenShown(string text)
        {
            // Waits for the text before tapping, so the tap never lands before the row has loaded.
            TestPhone.Until(() => Texts().Contains(text), text + " is not shown");
            Screen.Tap(text);
        }

        /// <summary>
        /// Starts from the placeholder text, so this works only while no template has been chosen
        /// yet.
        /// </summary>
        static void ChooseTemplate(TestPhone phone, string row, string title)
        {
            Screen.Tap("Please select a template.");
            TapWhenShown(row);
            TapWhenShown(title);
            phone.Shown<VideoEmailPage>();
        }

        /// <summary>Member 1001's video 5001, as My Videos hands it on.</summary>
        static void AddVideo(TestPhone phone)
        {
            var video = new UserVideo { VideoId = 5001, Title = "Hello from Alice", FileName = "5001-hello.mp4" };
            var model = Model(phone);
            // The video is stored in the database as well as selected; position 0 assumes the
            // selection is still empty.
            Phone.Run(() =>
            {
                App.GetDatabase().SaveUserVideos(new[] { video });
                model.SelectedVideos.Add(new SelectedVideo(video, 0));
            });
        }

        static void TypeAddresses(string text)
        {
            Screen.Tap("RecipientLabel");
            // The recipient tap offers a choice, and answering with the typed-address option opens
            // the address prompt.
            Phone.Answer(AppResources.TypeEmail);
            Screen.Type("Enter e-mail addresses", text);
            Screen.Tap("OK");
            // Gives the page time to parse and show the addresses before anything is checked.
            Phone.WaitIdle(200);
        }

        /// <summary>
        /// Recipients are left out so each test adds its own; until then the send button stays
        /// disabled.
        /// </summary>
        static void FillForSend(TestPhone phone)
        {
            ChooseTemplate(phone, "Recruiting", "Join Our Team");
            AddVideo(phone);
            Screen.Type("SubjectEntry", "Hello");
            Screen.Type("MessageEditor", "See this");
        }

        [Fact]
        public void TemplateIsChosenFromTheCategories()
        {
            using var phone = new TestPhone().SignIn();

            Screen.Tap("Please select a template.");
            phone.Shown<TemplateSelectorPage>();
            // The default member sees the network marketing category, which the member in the next
            // test does not get.
            Assert.Contains("Network Marketing Success Templates", Texts());
            Screen.Tap("My Custom Templates");
            TestPhone.Until(() => Texts().Contains("Alice Team Photo"), "no custom templates");
            // Leaving and returning must not lose the custom templates already loaded.
            Phone.LeaveAndReturn();
            TestPhone.Until(() => Texts().Contains("Alice Team Photo"), "no custom templates after a return to the app");
            Screen.Back();
            TapWhenShown("Recruiting");
            TapWhenShown("Join Our Team");
            var model = Model(phone);

            // The category label joins the parent and subcategory names.
            Assert.Equal(("Opportunity - Recruiting", "Join Our Team"), (Text("LabelCategory"), Text("LabelTemplate")));
            Assert.Equal(3002, Phone.Run(() => model.SelectedTemplate.TemplateId));
            // While the stored hash holds, the categories come from the database, not the service.
            Environment.SetEnvironmentVariable("ONTHEGO_API_URL", "http://127.0.0.1:9");
            Screen.Tap("LabelTemplate");
            phone.Shown<TemplateSelectorPage>();
            Assert.Contains("Business Opportunity", Texts());
            // With the service address made unusable above, a missing error dialog shows that the
            // second list was read without a service call.
            Assert.Null(TestPhone.LastDialog);
        }

        [Fact]
        public void MlmTemplatesAreOnlyForAffiliates()
        {
            // Signs in as a different member, whose category list lacks the network marketing
            // entry.
            using var phone = new TestPhone().SignIn("1002", "pass1002");

            Screen.Tap("Please select a template.");
            phone.Shown<TemplateSelectorPage>();

            Assert.Contains("Product Templates", Texts());
            Assert.DoesNotContain("Network Marketing Success Templates", Texts());
        }

        [Fact]
        public void SenderIsEditedForThisEmail()
        {
            using var phone = new TestPhone().SignIn();
            var model = Model(phone);

            Screen.Tap("From Alice Example");
            phone.Shown<SenderPage>();
            Screen.Type("Display Name", "Ann Other");
            Screen.Type("Business Name", "Ann's Shop");
            Screen.Type("Phone Number", "555-0199");
            Screen.Type("E-mail", "ann@example.com");
            Screen.Type("Website", "http://ann.example.com");
            Screen.Back();
            phone.Shown<VideoEmailPage>();

            Assert.Equal("From Ann Other", Text("SenderLabel"));
            var email = Phone.Run(() => model.VideoEmail);
            // The name shows on the label, while business, phone, e-mail and website are kept on
            // this e-mail's VideoEmail.
            Assert.Equal(("Ann's Shop", "555-0199", "ann@example.com", "http://ann.example.com"),
                (email.SenderBusiness, email.SenderPhone, email.SenderEmail, email.SenderWebsite));
        }

        [Fact]
        public void RecipientsComeFromContactsAndTypedAddresses()
        {
            using var phone = new TestPhone().SignIn();
            var model = Model(phone);

            phone.OpenContactChooser();
            TapWhenShown("Family");
            Screen.Tap("Prospects");
            Screen.Tap("Show Contacts");
            Screen.Tap("Family");
            // Upper-case search text still finds the matching contact, and it filters out the
            // other prospect.
            Screen.Type("RecipientSearchBar", "GRACE@");
            Assert.DoesNotContain("Frank Prospect", Texts());
            Screen.Tap("Grace Prospect");
            Screen.Tap("Done");
            phone.Shown<VideoEmailPage>();
            // One invalid entry among six: a dialog names it and it is dropped, while the rest are
            // kept whether or not a space follows the comma.
            TypeAddresses("a@example.com, not an address, b@example.com,c@example.com,d@example.com,e@example.com");

            Assert.Equal(string.Format(AppResources.AdhocEmailInvalid, "not an address"), TestPhone.LastDialog.Message);
            // The five typed addresses are listed in full, then the first group, with the
            // remaining chosen contact counted as 1 more.
            Assert.Equal("To a@example.com, b@example.com, c@example.com, d@example.com, e@example.com, Family and 1 more", Text("RecipientLabel"));
            Assert.Equal(("Family", "Grace Prospect"), Phone.Run(() => (model.SelectedGroups.Single().GroupName, model.SelectedContacts.Single().Name)));
        }

        [Fact]
        public void ReopeningTheChoosersKeepsTheRecipients()
        {
            using var phone = new TestPhone().SignIn();
            // Taken first so the final check catches any unhandled error raised while the choosers
            // are reopened.
            var crashes = Phone.Run(() => Phone.Unhandled.Count);
            phone.OpenContactChooser();
            // Select All keeps one copy of a ticked group, so unticking it after hides it.
            TapWhenShown("Prospects");
            Screen.Tap("CheckboxSelectAll");
            Screen.Tap("Prospects");
            Screen.Tap("Show Contacts");
            Assert.DoesNotContain("Prospects", Texts());
            Screen.Tap("Family");
            Screen.Tap("Done");
            TypeAddresses("a@example.com, b@example.com");

            // Reopening the chooser and confirming with no changes must keep the group and the
            // typed addresses.
            phone.OpenContactChooser();
            Screen.Tap("Done");
            phone.Shown<VideoEmailPage>();
            Screen.Tap("RecipientLabel");
            Phone.Answer(AppResources.TypeEmail);
            // The address prompt comes back prefilled with the addresses typed earlier.
            Assert.Equal("a@example.com, b@example.com", Phone.Run(() => Screen.Items().OfType<Entry>().Last().Text));
            Screen.Tap("OK");
            Phone.WaitIdle(200);

            Assert.Equal("To a@example.com, b@example.com, Family", Text("RecipientLabel"));
            Assert.DoesNotContain(Phone.Run(() => Phone.Dialogs), d => d.Title == AppResources.Error);
            Assert.Equal(crashes, Phone.Run(() => Phone.Unhandled.Count));
        }

        [Fact]
        public void DraftIsSavedListedLoadedAndRemoved()
        {
            using var phone = new TestPhone().SignIn();
            // Outside UTC a stored local time would be shifted again when shown.
            TestPhone.SetTimeZone("America/New_York");
            // Taken before the saves; the listed creation time must match either this moment or
            // the moment of the check, whichever minute it falls in.
            var saved = DateTime.Now;
            var model = Model(phone);
            ChooseTemplate(phone, "Recruiting", "Join Our Team");
            AddVideo(phone);
            Screen.Type("SubjectEntry", "Hello");
            Screen.Type("MessageEditor", "See this");
            Screen.Type("DraftEntry", "Spring");
            Screen.Tap("CheckboxDefaultVideoEmail");
            Screen.Tap("SaveButton");
            // Each save is confirmed in an OK dialog.
            Phone.Answer(AppResources.Ok);
            Screen.Type("DraftEntry", "Summer");
            // The second tap unticks the box again, so only the first draft is the default.
            Screen.Tap("CheckboxDefaultVideoEmail");
            Screen.Tap("SaveButton");
            Phone.Answer(AppResources.Ok);

            var spring = Phone.Run(() => App.GetDatabase().RetrieveVideoEmails()).Single(e => e.Name == "Spring");
            Assert.Equal((3002, "Hello", "See this", "Alice Example", true), (spring.TemplateId, spring.Subject, spring.Message, spring.SenderName, spring.DefaultVideoEmailDraft));
            // SelectedVideoIds is a string, so this checks that the video id appears in it.
            Assert.Contains("5001", spring.SelectedVideoIds);

            // Subject and videos are changed so that loading the draft visibly restores them.
            Screen.Type("SubjectEntry", "Changed");
            Phone.Run(() => model.SelectedVideos.Clear());
            Screen.Tap("LoadButton");
            phone.Shown<VideoEmailDraftPage>();
            // Lists both drafts, with the default marked in its row.
            Assert.Equal(new[] { "Draft: Spring (Default)", "Draft: Summer" }, Texts().Where(l => l.StartsWith("Draft:")));
            var created = Texts().First(l => l.StartsWith("Created"));
            Assert.Contains(created, new[] { saved, DateTime.Now }.Select(d => string.Format(AppResources.Created, DateUtil.FormatDateTime(d, AppResources.Culture))));
            Screen.Tap("Draft: Spring");
            phone.Shown<VideoEmailPage>();
            Assert.Equal(("Hello", "Spring", "Join Our Team", 1), Phone.Run(() => (model.Subject, model.Name, model.SelectedTemplateName, model.SelectedVideos.Count)));

            Screen.Tap("LoadButton");
            phone.Shown<VideoEmailDraftPage>();
            // Removes the first listed draft, leaving only the second in the list and in the
            // database.
            Screen.Tap("Delete");
            Assert.Equal(new[] { "Draft: Summer" }, Texts().Where(l => l.StartsWith("Draft:")));
            Assert.Equal("Summer", Phone.Run(() => App.GetDatabase().RetrieveVideoEmails()).Single().Name);
            // A draft whose template is no longer stored loads without it, its videos kept.
            Phone.Run(() => App.GetDatabase().SaveTemplates(1025, 2502, new Template[0]));
            Screen.Tap("Draft: Summer");
            phone.Shown<VideoEmailPage>();
            Assert.Equal(("Summer", null, 1), Phone.Run(() => (model.Name, model.SelectedTemplate, model.SelectedVideos.Count)));
        }

        [Fact]
        public void CompleteEmailIsSentAndThePageResets()
        {
            using var phone = new TestPhone().SignIn();
            var model = Model(phone);
            FillForSend(phone);
            // Send stays disabled while there is no recipient.
            Assert.False(Phone.Run(() => Screen.Find("SendButton") is Button b && b.IsEnabled));
            TypeAddresses("carol@example.com");
            // Ticking this keeps the chosen template as the default after the send.
            Screen.Tap("CheckboxDefaultTemplate");

            Screen.Tap("SendButton");
            TestPhone.Until(() => TestPhone.LastDialog?.Message == AppResources.VideoEmailSubmitted, "no submitted message");

            // Reads what the test service recorded; Single asserts that exactly one e-mail was
            // sent.
            var sent = phone.ApiFile("outbox.json").Single();
            Assert.Equal(new[] { 5001 }, sent["videos"].ToObject<int[]>());
            Assert.Equal(new[] { "carol@example.com" }, sent["recipients"].ToObject<string[]>());
            Assert.Equal(("Hello", "Join Our Team", "Alice Example"), ((string)sent["subject"], (string)sent["template_parts"]["title"], (string)sent["sender"]["name"]));
            // After the send, the subject, the videos and the recipients are all cleared.
            Assert.Equal(("", 0, "To "), Phone.Run(() => (model.Subject ?? "", model.SelectedVideos.Count, Screen.Text(Screen.Find("RecipientLabel")))));
            Assert.Equal(3002, JsonConvert.DeserializeObject<Template>(Phone.Run(() => Settings.DefaultTemplate)).TemplateId);
            // The kept template is applied to the new e-mail.
            Assert.Equal("Join Our Team", Phone.Run(() => model.SelectedTemplateName));
        }

        [Fact]
        public void RefusedSendShowsTheServicesMessageAndKeepsTheEmail()
        {
            using var phone = new TestPhone().SignIn();
            var model = Model(phone);
            FillForSend(phone);
            // An id the test service does not know makes it refuse the send with its own message,
            // which Send passes on through ErrorMessage.
            Phone.Run(() => model.SelectedVideos.Single().Id = 4711);
            TypeAddresses("carol@example.com");

            Screen.Tap("SendButton");
            TestPhone.Until(() => TestPhone.LastDialog?.Message == "Video 4711 was not found.", "no error message");

            // Nothing was recorded, and the page keeps its subject and recipients.
            Assert.Null(phone.ApiFile("outbox.json"));
            Assert.Equal(("Hello", "To carol@example.com"), Phone.Run(() => (model.Subject, Screen.Text(Screen.Find("RecipientLabel")))));
        }

        [Fact]
        public void OpenedPageStartsFromTheDefaultDraftElseTheDefaultTemplate()
        {
            using var phone = new TestPhone().SignIn();
            Screen.Tap("From Alice Example");
            Screen.Type("Display Name", "Ann Other");
            Screen.Back();
            Screen.Type("SubjectEntry", "From the draft");
            Screen.Type("DraftEntry", "Spring");
            Screen.Tap("CheckboxDefaultVideoEmail");
            Screen.Tap("SaveButton");
            // A default template is stored as well, so the setting switched on decides which of
            // the two a new page starts from.
            var kept = new Template { CategoryId = 1025, SubCategoryId = 2501, TemplateId = 3001, Title = "Be Your Own Boss", CategoryName = "Opportunity" };
            Phone.Run(() => Settings.DefaultTemplate = JsonConvert.SerializeObject(kept));

            // Switches one setting on the settings page, opens the composer from the menu, and
            // waits until a new page replaces the previous one.
            VideoEmailPageViewModel Open(string setting)
            {
                var before = phone.Shown<VideoEmailPage>();
                Screen.Menu();
                Screen.Tap("Settings");
                phone.Shown<SettingsPage>();
                Screen.Tap(setting);
                Screen.Menu();
                Screen.Tap("Video E-mail");
                TestPhone.Until(() => Screen.Page is VideoEmailPage page && page != before, "no new e-mail page");
                return Model(phone);
            }

            var model = Open("DefaultDraft");
            Assert.Equal(("From the draft", "Spring"), Phone.Run(() => (model.Subject, model.Name)));
            // After a send the page starts again from the default draft, its sender included.
            FillForSend(phone);
            TypeAddresses("carol@example.com");
            Screen.Tap("SendButton");
            TestPhone.Until(() => TestPhone.LastDialog?.Message == AppResources.VideoEmailSubmitted, "no submitted message");
            // Waits for idle so the page finishes resetting before the sender label is read.
            Phone.WaitIdle();
            Assert.Equal("From Ann Other", Text("SenderLabel"));
            // Turning the template setting on turns the draft setting off.
            model = Open("DefaultTemplate");
            // The subject is null because the template path starts from an empty e-mail.
            Assert.Equal((null, "Be Your Own Boss"), Phone.Run(() => (model.Subject, model.SelectedTemplateName)));
        }
    }
}
