// Stand-in for the phone's device services, which the Android project of the app registers in
// DependencyService before App is built: the SQLite file, the culture, the app's version, the
// stored credentials, the address book, opening links, video thumbnails, and the network
// handler. They keep their files in the app's data folder (setting ONTHEGO_DATA_DIR).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using BribeRa.Mobile.WebServices.Models;
using Newtonsoft.Json;
using OnTheGo.Models;
using OnTheGo.Services;
using SQLite;
using Xamarin.Forms;

namespace OnTheGo.Host
{
    public static class DeviceServices
    {
        /// <summary>The app's private data folder.</summary>
        public static string DataFolder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("ONTHEGO_DATA_DIR");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "OnTheGo");
                }
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>Registers the services as the platform project does before App is built.</summary>
        public static void Register()
        {
            DependencyService.Register<IDatabase, Database>();
            DependencyService.Register<ILocalizeService, LocalizeService>();
            DependencyService.Register<IAppInfo, AppInfo>();
            DependencyService.Register<ICredentialsService, CredentialsService>();
            DependencyService.Register<IContactService, ContactService>();
            DependencyService.Register<INetworkService, NetworkService>();
            DependencyService.Register<IVideoService, VideoService>();
            DependencyService.RegisterSingleton<HttpMessageHandler>(new ApiHandler());
        }

        class Database : IDatabase
        {
            public SQLiteConnection GetConnection() => new SQLiteConnection(Path.Combine(DataFolder, "onthego.db3"));
        }

        class LocalizeService : ILocalizeService
        {
            public CultureInfo GetCurrentCultureInfo() => CultureInfo.CurrentUICulture;
        }

        class AppInfo : IAppInfo
        {
            public string AppName => "OnTheGo";
            public int Build => 1;
            public string Version => "1.0";
        }

        /// <summary>The phone's secure store, here a file.</summary>
        class CredentialsService : ICredentialsService
        {
            class Stored { public string Username, Password; }

            static string FilePath => Path.Combine(DataFolder, "credentials.json");

            static Stored Read() => File.Exists(FilePath) ? JsonConvert.DeserializeObject<Stored>(File.ReadAllText(FilePath)) : new Stored();

            static void Write(Stored stored) => File.WriteAllText(FilePath, JsonConvert.SerializeObject(stored));

            public string Username => Read().Username;
            public string Password => Read().Password;
            public void SaveCredentials(string userName, string password) => Write(new Stored { Username = userName, Password = password });
            public void DeleteCredentials() => File.Delete(FilePath);
            public void DeletePassword() => Write(new Stored { Username = Username });
            public bool DoCredentialsExist() => !string.IsNullOrWhiteSpace(Username);
        }

        /// <summary>The phone's address book: contacts.json in the data folder, else the one beside the host.</summary>
        class ContactService : IContactService
        {
            static List<UserContact> Read()
            {
                var file = Path.Combine(DataFolder, "contacts.json");
                if (!File.Exists(file)) file = Path.Combine(AppContext.BaseDirectory, "contacts.json");
                return JsonConvert.DeserializeObject<List<UserContact>>(File.ReadAllText(file));
            }

            public Task<IEnumerable<UserContact>> All() => Task.Run(() => (IEnumerable<UserContact>)Read());

            public UserContact Find(string searchString) => Read().FirstOrDefault(c =>
                (c.Name ?? "").Contains(searchString, StringComparison.OrdinalIgnoreCase) ||
                (c.Email ?? "").Contains(searchString, StringComparison.OrdinalIgnoreCase));
        }

        class NetworkService : INetworkService
        {
            public bool CanOpenUri(string uri) => Uri.TryCreate(uri, UriKind.Absolute, out _);
            public void OpenUri(string uri) => Phone.OpenedUris.Add(new Uri(uri));
        }

        /// <summary>Decoding a video frame is the device's; the thumbnail is the file the platform would write.</summary>
        class VideoService : IVideoService
        {
            public ImageSource GenerateThumbnail(string path) => ImageSource.FromFile(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), Path.GetFileNameWithoutExtension(path) + ".png"));

            public void UploadVideo(string url, SelectedVideo video, Member member) =>
                throw new NotSupportedException("The app uploads through its view model.");

            public void DeleteVideo(string path) => File.Delete(path);
        }

        /// <summary>
        /// The network: every request goes to the service stand-in at ONTHEGO_API_URL, keeping
        /// path and query; no other host is reached.
        /// </summary>
        public class ApiHandler : DelegatingHandler
        {
            static int inFlight;

            /// <summary>Requests sent and not answered yet.</summary>
            public static int InFlight => inFlight;

            public ApiHandler() : base(new HttpClientHandler()) { }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var api = Environment.GetEnvironmentVariable("ONTHEGO_API_URL");
                if (string.IsNullOrEmpty(api)) throw new HttpRequestException("No network: ONTHEGO_API_URL is not set");
                request.RequestUri = new Uri(new Uri(api), request.RequestUri.PathAndQuery);
                Interlocked.Increment(ref inFlight);
                try
                {
                    return await base.SendAsync(request, cancellationToken);
                }
                finally
                {
                    Interlocked.Decrement(ref inFlight);
                    Phone.Touch();
                }
            }
        }
    }
}
