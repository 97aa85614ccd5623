/*
 * Checks rules the app keeps below its pages: web requests made by the web-service view model,
 * JSON shapes of service models, ordering and equality of model objects, entry behaviours, the
 * entry dialog and value converters. The request tests sign in through TestPhone first, which
 * starts the local service and sets ONTHEGO_API_URL. Work that touches the view model or
 * Xamarin.Forms objects runs through Phone.Run. The model and converter tests need no phone and
 * call the types directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BribeRa.Mobile.Helpers.Behaviors;
using BribeRa.Mobile.Helpers.Converters;
using BribeRa.Mobile.Views;
using BribeRa.Mobile.WebServices.Models;
using Newtonsoft.Json;
using OnTheGo.Host;
using OnTheGo.Models;
using OnTheGo.Resources;
using OnTheGo.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace OnTheGo.Tests
{
    public class RequestTests
    {
        [Fact]
        public async System.Threading.Tasks.Task ListsAndErrorsComeBackAsResponses()
        {
            using var phone = new TestPhone().SignIn();
            var model = Phone.Run(() => new OnTheGoWebServiceViewModel());

            // GetList returns a response object instead of throwing, and on success Items holds
            // the parsed list.
            var templates = await Phone.Run(() => model.GetList<Template>(model.GetOpportunityTemplateListUrl()));
            // The service refuses to rename an unknown video id. The refusal comes back with
            // IsError set and with the service's status code and message.
            var refused = await Phone.Run(() => model.Post<UserVideo>(model.GetEditUserVideoUrl(4711),
                new[] { new KeyValuePair<string, string>("name", "Renamed") }));

            Assert.False(templates.IsError);
            Assert.NotEmpty(templates.Items);
            Assert.All(templates.Items, t => Assert.Equal(1025, t.CategoryId));
            Assert.True(refused.IsError);
            Assert.Equal((404, "Video 4711 was not found."), (refused.Code, refused.Message));
        }

        [Fact]
        public async System.Threading.Tasks.Task NoAnswerIsAConnectionErrorAndATimeout()
        {
            using var phone = new TestPhone().SignIn();
            var model = Phone.Run(() => new OnTheGoWebServiceViewModel());
            // The variable is set after the view model was built, so the address is read when the
            // URL is built or the request is made, not in the constructor. Nothing answers on this
            // port, so the request fails to connect.
            Environment.SetEnvironmentVariable("ONTHEGO_API_URL", "http://127.0.0.1:9");

            var contacts = await Phone.Run(() => model.GetList<RecipientsGroupJson>(model.GetContactsUrl()));

            // A connection failure is reported both as an error and as a timeout, with the app's
            // localized connection message rather than the exception text.
            Assert.True(contacts.IsError && contacts.Timeout);
            Assert.Equal(AppResources.ConnectionErrorMessage, contacts.Message);
        }
    }

    public class JsonShapeTests
    {
        [Fact]
        public void ServiceDatesAreReadAsUtc()
        {
            // created_at is written with a space between date and time and no zone marker, and it
            // is read as UTC.
            var video = JsonConvert.DeserializeObject<UserVideo>("{\"id\":5001,\"name\":\"Intro\",\"created_at\":\"2024-03-05 14:30:00\"}");

            Assert.Equal(new DateTime(2024, 3, 5, 14, 30, 0, DateTimeKind.Utc), video.Created);
            Assert.Equal(DateTimeKind.Utc, video.Created.Kind);
            // Serializing writes the same text format back, so a read-then-write round trip keeps
            // the service's value unchanged.
            Assert.Contains("\"created_at\":\"2024-03-05 14:30:00\"", JsonConvert.SerializeObject(video));
        }

        [Fact]
        public void MemberTypeAndAccountAreRead()
        {
            // User type "affiliate" makes IsAffiliate true and IsCustomer false, and the nested
            // account object maps to User.Account.
            var token = JsonConvert.DeserializeObject<AuthToken>(
                "{\"token\":\"t\",\"user\":{\"id\":1,\"account_number\":\"1001\",\"type\":\"affiliate\",\"account\":{\"id\":201,\"name\":\"Team\"}}}");

            Assert.True(token.User.IsAffiliate());
            Assert.False(token.User.IsCustomer());
            Assert.Equal(("1001", "Team"), (token.User.AccountNumber, token.User.Account.Name));
        }
    }

    public class ModelRulesTests
    {
        [Fact]
        public void MyTemplatesCategorySortsFirstAndChoicesCompareById()
        {
            var mine = new TemplateCategoryJson { CategoryId = -10000, Name = "My Templates" };
            var greetings = new TemplateCategoryJson { CategoryId = 1002, Name = "Greetings" };
            // Both starting orders are sorted, which proves that the comparison itself, not the
            // insertion order, puts the category with id -10000 first.
            foreach (var list in new[] { new List<TemplateCategoryJson> { mine, greetings }, new List<TemplateCategoryJson> { greetings, mine } })
            {
                list.Sort();
                Assert.Same(mine, list[0]);
            }

            var family = new ItemChoice { Id = 411, Name = "Family" };
            // Equality compares Id only, so the different Name is ignored. Null and objects of
            // another type are never equal.
            Assert.True(family.Equals(new ItemChoice { Id = 411, Name = "Family again" }));
            Assert.False(family.Equals(null));
            Assert.False(family.Equals("Family"));
        }

        [Fact]
        public void ClearedVideosNoLongerRaiseChanges()
        {
            var video = new SelectedVideo("Holiday", 0, "/holiday.mp4");
            // This collection raises CollectionChanged when a held item's state changes, not only
            // when items are added or removed.
            var videos = new TrulyObservableCollection<SelectedVideo> { video };
            var changes = 0;
            videos.CollectionChanged += (s, e) => changes++;

            video.SetVideoState(VideoState.PENDING);
            videos.Clear();
            video.SetVideoState(VideoState.UPLOADED);

            // There are two changes: one from setting PENDING on the held item and one from Clear.
            // Setting UPLOADED after Clear raises nothing, because the collection no longer
            // listens to removed items.
            Assert.Equal(2, changes);
        }
    }

    public class ViewRulesTests
    {
        [Fact]
        public void EmailEntryIsValidatedAndCut()
        {
            Phone.Init();
            Phone.Run(() =>
            {
                var entry = new Entry();
                var validator = new EmailValidatorBehavior();
                // MaxLengthBehavior is attached before the validator, and the cut is checked on
                // the entry's own Text property.
                entry.Behaviors.Add(new MaxLengthBehavior(20));
                entry.Behaviors.Add(validator);

                // An address with no dot in its domain part is invalid, and adding a suffix makes
                // it valid.
                entry.Text = "ann@example";
                Assert.False(validator.IsValid);
                entry.Text = "ann@example.com";
                Assert.True(validator.IsValid);
                entry.Text = "a-very-long-address@example.com";
                // The 31-character address is cut back to exactly 20 characters.
                Assert.Equal(20, entry.Text.Length);
            });
        }

        [Fact]
        public void EntryDialogRefusesEmptyTextUnlessAllowed()
        {
            Phone.Init();
            Phone.Run(() =>
            {
                var clicks = 0;
                var dialog = new EntryDialog { MaxLength = 5 };
                dialog.PositiveClick += (s, e) => clicks++;
                dialog.ShowDialog();

                // Whitespace-only text counts as empty, so the positive click is swallowed and the
                // dialog stays open.
                dialog.CurrentText = "  ";
                dialog.PositiveButton.SendClicked();
                Assert.Equal(0, clicks);
                Assert.True(dialog.IsVisible);

                // Once empty text is allowed, the same whitespace passes: the click handler runs
                // once and the dialog hides itself.
                dialog.AllowEmptyText = true;
                dialog.PositiveButton.SendClicked();
                Assert.Equal(1, clicks);
                Assert.False(dialog.IsVisible);

                // MaxLength 5 cuts longer text as it is set and keeps the first five characters.
                dialog.CurrentText = "123456789";
                Assert.Equal("12345", dialog.CurrentText);
            });
        }

        [Fact]
        public void ConvertersTurnValuesIntoVisibility()
        {
            var culture = CultureInfo.InvariantCulture;
            // Each converter is called directly with the invariant culture. NullValueConverter is
            // the inverse of NonNullValueConverter and gives false for a non-null value.
            Assert.Equal(false, new NegateBooleanConverter().Convert(true, typeof(bool), null, culture));
            Assert.Equal(true, new NonNullValueConverter().Convert(new object(), typeof(bool), null, culture));
            Assert.Equal(false, new NullValueConverter().Convert(new object(), typeof(bool), null, culture));
            // Whitespace-only input counts as empty and is replaced by the constructor's text,
            // while other strings pass through unchanged.
            Assert.Equal("Untitled", new ReplaceEmptyStringValueConverter("Untitled").Convert(" ", typeof(string), null, culture));
            Assert.Equal("Intro", new ReplaceEmptyStringValueConverter("Untitled").Convert("Intro", typeof(string), null, culture));
        }
    }
}
