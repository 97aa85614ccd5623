/*
 * Covers choosing, uploading, renaming, deleting and playing videos from the e-mail page's
 * selection screen. Each test signs in and may point ONTHEGO_MEDIA_DIR at a temporary gallery
 * holding one video file. It then opens the selection through OpenSelection, which also returns
 * the view model's live Videos collection. Actions go through Screen taps and the title dialog.
 * Results are checked in the collection and on screen, in the service's data.json and uploads
 * folder, and in the app's local database.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using OnTheGo.Host;
using OnTheGo.Models;
using OnTheGo.Pages;
using OnTheGo.Resources;
using OnTheGo.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace OnTheGo.Tests
{
    public class VideoTests
    {
        /// <summary>A gallery holding one video of the given size (sparse: nothing is written).</summary>
        static string Gallery(long size = 4096)
        {
            var folder = Directory.CreateTempSubdirectory("onthego-media").FullName;
            // Only the file's length is set, and the upload test later compares the uploaded
            // file's size with it.
            using (var file = File.Create(Path.Combine(folder, "holiday.mp4"))) file.SetLength(size);
            // TestPhone's constructor clears this variable, so Gallery must be called after the
            // phone is created.
            Environment.SetEnvironmentVariable("ONTHEGO_MEDIA_DIR", folder);
            return folder;
        }

        static ObservableCollection<SelectedVideo> OpenSelection(TestPhone phone)
        {
            Screen.Tap("Selected videos");
            var page = phone.Shown<VideoSelectorPage>();
            // The collection is read from the page's binding context, so later assertions see
            // uploads and removals as they happen.
            return Phone.Run(() => ((SelectedVideoViewModel)page.BindingContext).Videos);
        }

        /// <summary>Types the title into the open title dialog and confirms; gives the suggested title.</summary>
        static string ConfirmTitle(string title)
        {
            TestPhone.Until(() => Screen.Items().OfType<Entry>().Any(), "the title dialog is open");
            // The single entry holds the suggested title, and that current text is what
            // Screen.Type is given to find the entry.
            var suggested = Phone.Run(() => Screen.Items().OfType<Entry>().Single().Text);
            Screen.Type(suggested, title);
            Screen.Tap("OK");
            return suggested;
        }

        static string[] Titles() => Phone.Run(() => Screen.Items().OfType<Label>().Select(Screen.Text)
            .Where(t => !string.IsNullOrEmpty(t) && !t.StartsWith("Created")).ToArray());

        static void WaitUntilDone(SelectedVideo video) =>
            TestPhone.Until(() => !video.NeedsUpload() && !video.IsPendingUpload(), "the upload is done");

        [Fact]
        public void VideoFromThePhoneUploadsAtOnce()
        {
            using var phone = new TestPhone().SignIn();
            Gallery();
            var videos = OpenSelection(phone);

            Screen.Tap("ButtonMyVideos");
            // The first video's suggested title is Video 1, and the typed title replaces it.
            Assert.Equal("Video 1", ConfirmTitle("Holiday"));
            var video = Phone.Run(() => videos.Single());
            WaitUntilDone(video);
            Phone.WaitIdle();

            Assert.True(video.IsUploaded());
            Assert.Empty(Screen.Items().OfType<ActivityIndicator>());
            // After the upload, the row shows the Edit image instead of a busy indicator.
            Assert.IsType<FFImageLoading.Forms.CachedImage>(Screen.Find("Edit"));
            // The service keeps user videos under key "1" in data.json. The uploaded file's size
            // matches the 4096 bytes set in the gallery.
            var stored = phone.ApiFile("data.json")["user_videos"]["1"].Single(v => (int)v["id"] == video.Id);
            Assert.Equal("Holiday", (string)stored["name"]);
            Assert.Equal(4096, new FileInfo(Path.Combine(phone.ApiData, "uploads", (string)stored["file_name"])).Length);
            Assert.Equal("Holiday", Phone.Run(() => App.GetDatabase().RetrieveUserVideo(video.Id)).Title);
        }

        [Fact]
        public void TooLargeOrRefusedUploadsShowTheErrorMark()
        {
            using var phone = new TestPhone().SignIn();
            Gallery(0);
            var videos = OpenSelection(phone);
            var big = Path.Combine(phone.PhoneData, "big.mp4");
            // The file is one byte over MaxVideoSize.
            using (var file = File.Create(big)) file.SetLength(OnTheGo.Constants.Video.MaxVideoSize + 1);

            Screen.Tap("ButtonMyVideos");
            ConfirmTitle("Empty");
            WaitUntilDone(Phone.Run(() => videos[0]));
            // The large video is added straight to the collection, and the wait below shows that
            // this alone starts its upload.
            Phone.Run(() => videos.Add(new SelectedVideo("Big", 1, big)));
            WaitUntilDone(videos[1]);
            Phone.WaitIdle();

            // The zero-length gallery video ends in an upload error without the too-large flag,
            // while the oversized file gets both.
            Assert.True(videos[0].IsUploadError() && !videos[0].VideoTooLarge);
            Assert.True(videos[1].IsUploadError() && videos[1].VideoTooLarge);
            // Neither file reaches the service's uploads folder.
            Assert.Empty(Directory.GetFiles(Path.Combine(phone.ApiData, "uploads")));
            // Error marks are found by their image name. Tapping each one shows its own message:
            // the generic failure for the first and the size message for the large file.
            var marks = Phone.Run(() => Screen.Items().OfType<Image>().Where(i => Screen.Text(i) == "ic_report_red_24dp").ToList());
            Assert.Equal(2, marks.Count);
            Phone.Run(() => Screen.Tap(marks[0]));
            Assert.Equal(AppResources.UploadFailed, TestPhone.LastDialog.Message);
            Phone.Answer(AppResources.Ok);
            Phone.Run(() => Screen.Tap(marks[1]));
            Assert.Equal(AppResources.VideoTooLarge, TestPhone.LastDialog.Message);
            Phone.Answer(AppResources.Ok);
            // The e-mail page shows the refusal made before the upload's first await, not the upload.
            Screen.Tap("Done");
            phone.Shown<VideoEmailPage>();
            // Both failed videos still count in the e-mail page's total.
            Assert.Contains(string.Format(AppResources.VideoCount, 2), Phone.Run(() => Screen.Items().Select(Screen.Text).ToList()));
            // The e-mail page shows the error indicator and no busy indicator.
            Assert.Empty(Screen.Items().OfType<ActivityIndicator>());
            Assert.NotNull(Screen.Find("UploadErrorIndicator"));
        }

        [Fact]
        public void RecordingUploadsAndHonoursSaveToAlbum()
        {
            using var phone = new TestPhone().SignIn();
            var gallery = Gallery();
            var videos = OpenSelection(phone);

            Screen.Tap("ButtonMakeNewVideo");
            ConfirmTitle("Take one");
            // SaveNewVideoToAlbum is turned off before the second recording, so only the first
            // recording is copied into the gallery folder.
            Phone.Run(() => OnTheGo.Helpers.Settings.SaveNewVideoToAlbum = false);
            Screen.Tap("ButtonMakeNewVideo");
            // The second recording's suggestion counts on from the first.
            Assert.Equal("Video 2", ConfirmTitle("Take two"));
            TestPhone.Until(() => videos.All(v => v.IsUploaded()), "both recordings upload");

            Assert.Equal(new[] { "Take one", "Take two" }, videos.Select(v => v.DisplayName));
            Assert.Equal(new[] { "Take one", "Take two" },
                phone.ApiFile("data.json")["user_videos"]["1"].Where(v => (int)v["id"] > 5100).Select(v => (string)v["name"]));
            var album = Directory.GetFiles(gallery).Select(Path.GetFileName).Where(f => f != "holiday.mp4");
            // The gallery gains exactly one file besides holiday.mp4, named by the VID_ digit
            // pattern.
            Assert.Matches(@"^VID_\d{8}_\d{6}_\d{3}\.mp4$", Assert.Single(album));
        }

        [Fact]
        public void MyVideosAndCompanyVideosJoinTheSelection()
        {
            using var phone = new TestPhone().SignIn();
            var videos = OpenSelection(phone);

            // This button opens a tabbed list of existing videos, and the member's own tab is
            // shown first.
            Screen.Tap("ButtonFusionProVideos");
            phone.Shown<MyVideosPage>();
            TestPhone.Until(() => Titles().Contains("Hello from Alice"), "my videos are listed");
            Assert.Equal(new[] { "My Product Demo", "Hello from Alice" }, Titles());
            Screen.Tap("Hello from Alice");
            phone.Shown<VideoSelectorPage>();
            Screen.Tap("ButtonFusionProVideos");
            phone.Shown<MyVideosPage>();
            // Tapping the tab title switches to the company videos.
            Screen.Tap(AppResources.FusionProVideos);
            TestPhone.Until(() => Titles().Contains("Vitamins 101"), "company videos are listed");
            Assert.Equal(new[] { "Company Overview", "Our Story", "Welcome to the Company", "Product Training", "Clean Home Kit Demo", "Vitamins 101" }, Titles());
            Screen.Tap("Vitamins 101");
            phone.Shown<VideoSelectorPage>();

            // Each pick returns to the selector and adds one entry with its own id and video type,
            // in pick order.
            Assert.Equal(new[] { (5001, VideoType.USER), (9003, VideoType.FUSION) }, videos.Select(v => (v.Id, v.VideoType)));
            Assert.Equal(new[] { "Hello from Alice", "Vitamins 101" }, Titles());
            // User and company thumbnails come from different base paths.
            Assert.Equal(new[] { "http://cdn.example.com/thumbs/1/5001.png", "http://cdn.example.com/corporate/thumbs/9003.png" },
                Phone.Run(() => Screen.Items().OfType<Image>().Select(i => (i.Source as UriImageSource)?.Uri?.ToString()).Where(u => u != null).ToArray()));
        }

        [Fact]
        public void CustomerSeesOnlyHisOwnVideos()
        {
            using var phone = new TestPhone().SignIn("1002", "pass1002");
            OpenSelection(phone);

            Screen.Tap("ButtonFusionProVideos");
            var page = phone.Shown<MyVideosPage>();
            TestPhone.Until(() => Titles().Any(), "his videos are listed");

            Assert.Equal(new[] { "Fresh Bread Today" }, Titles());
            // The tabbed page has a single child, so this member is offered only his own list.
            Assert.Single(Phone.Run(() => ((TabbedPage)page.Parent).Children));
        }

        [Fact]
        public void SelectedVideoIsRenamedAndRemovedAndTheLimitHolds()
        {
            using var phone = new TestPhone().SignIn();
            Gallery();
            var videos = OpenSelection(phone);
            Screen.Tap("ButtonMyVideos");
            ConfirmTitle("Holiday");
            var video = Phone.Run(() => videos.Single());
            TestPhone.Until(() => video.IsUploaded(), "the video uploads");

            // Edit reopens the title dialog with the current title as the suggestion. The new
            // title is then saved both to the service and to the local database.
            Screen.Tap("Edit");
            Assert.Equal("Holiday", ConfirmTitle("Beach"));
            Phone.WaitIdle();

            Assert.Equal(new[] { "Beach" }, Titles());
            Assert.Equal("Beach", (string)phone.ApiFile("data.json")["user_videos"]["1"].Single(v => (int)v["id"] == video.Id)["name"]);
            Assert.Equal("Beach", Phone.Run(() => App.GetDatabase().RetrieveUserVideo(video.Id)).Title);
            // Delete on the selector removes the entry from the selection and leaves the None
            // placeholder.
            Screen.Tap("Delete");
            Assert.Empty(videos);
            Assert.Equal(new[] { AppResources.None }, Titles());

            Phone.Run(() =>
            {
                // With 25 entries the record button is disabled, and one Delete enables it again,
                // so 25 is where the limit holds.
                for (var i = 0; i < 25; i++) videos.Add(new SelectedVideo(new UserVideo { VideoId = 5001, Title = "Hello" }, i));
            });
            Assert.False(Phone.Run(() => ((Button)Screen.Find("ButtonMakeNewVideo")).IsEnabled));
            Screen.Tap("Delete");
            Assert.True(Phone.Run(() => ((Button)Screen.Find("ButtonMakeNewVideo")).IsEnabled));
        }

        [Fact]
        public void DeletedVideoIsGoneEverywhere()
        {
            using var phone = new TestPhone().SignIn();
            OpenSelection(phone);
            Screen.Tap("ButtonFusionProVideos");
            phone.Shown<MyVideosPage>();
            TestPhone.Until(() => Titles().Contains("My Product Demo"), "my videos are listed");

            // Delete on this page asks for confirmation, naming the video's title, before anything
            // is removed.
            Screen.Tap("Delete");
            Assert.Equal("Are you sure you want to delete \"My Product Demo\"?", TestPhone.LastDialog.Message);
            Phone.Answer(AppResources.Yes);
            Phone.WaitIdle();

            Assert.Equal(new[] { "Hello from Alice" }, Titles());
            // After Yes, the video is gone from the list, the service's data and the local
            // database, while the other video stays.
            Assert.Equal(new[] { 5001 }, phone.ApiFile("data.json")["user_videos"]["1"].Select(v => (int)v["id"]));
            Assert.Null(Phone.Run(() => App.GetDatabase().RetrieveUserVideo(5002)));
            Assert.NotNull(Phone.Run(() => App.GetDatabase().RetrieveUserVideo(5001)));
        }

        [Fact]
        public void PlayOpensThePlayerAndStartsIt()
        {
            using var phone = new TestPhone().SignIn();
            OpenSelection(phone);
            Screen.Tap("ButtonFusionProVideos");
            phone.Shown<MyVideosPage>();
            TestPhone.Until(() => Titles().Contains("My Product Demo"), "my videos are listed");

            // Tapping the thumbnail placeholder opens the player titled with the video's name.
            Screen.Tap("Placeholder");
            var player = phone.Shown<VideoPlayerPage>();

            Assert.Equal("My Product Demo", Phone.Run(() => player.Title));
            // Screen.Describe reports the player's source and that it is playing.
            Assert.Contains("(video http://users.example.com/1/5002-product-demo.mp4, playing)", Screen.Describe());
        }
    }
}
