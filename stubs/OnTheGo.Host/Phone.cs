// Stand-in for the phone's platform part of Xamarin.Forms (what Forms.Init and the renderers do on
// Android): a main thread, Device.PlatformServices, the system resources, the answers to
// DisplayAlert / DisplayActionSheet, and the appearing / disappearing a phone raises when pages
// are shown. Nothing is drawn: the screen is the tree of Xamarin.Forms elements.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace OnTheGo.Host
{
    /// <summary>A dialog the app has shown: an alert or an action sheet.</summary>
    public class Dialog
    {
        public string Title, Message, Cancel, Accept, Destruction;
        public List<string> Buttons = new List<string>();
        public bool IsOpen => answer != null;
        internal Action<string> answer;

        public override string ToString() =>
            $"[{Title}] {Message} ({string.Join(" | ", new[] { Accept, Destruction }.Concat(Buttons).Append(Cancel).Where(b => !string.IsNullOrEmpty(b)))})";
    }

    public static class Phone
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static Thread mainThread;
        static readonly HashSet<Element> tracked = new HashSet<Element>();

        /// <summary>Every dialog shown since the start, oldest first.</summary>
        public static List<Dialog> Dialogs { get; } = new List<Dialog>();
        /// <summary>Exceptions nothing caught on the main thread (on a phone, each would end the app).</summary>
        public static List<Exception> Unhandled { get; } = new List<Exception>();
        /// <summary>Addresses the app asked the phone to open (browser).</summary>
        public static List<Uri> OpenedUris { get; } = new List<Uri>();
        /// <summary>Addresses the video players were started with (playing is the renderer's).</summary>
        public static List<string> PlayedUrls { get; } = new List<string>();

        /// <summary>Starts the main thread and installs the platform services, once per process.</summary>
        public static void Init()
        {
            lock (queue)
            {
                if (mainThread != null) return;
                var ready = new ManualResetEventSlim();
                mainThread = new Thread(() =>
                {
                    SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
                    ready.Set();
                    foreach (var action in queue.GetConsumingEnumerable())
                    {
                        try { action(); }
                        catch (Exception e) { Unhandled.Add(e); Console.Error.WriteLine("Unhandled on main thread: " + e); }
                        Touch();
                    }
                }) { IsBackground = true, Name = "Main" };
                mainThread.Start();
                ready.Wait();
            }
            Run(() =>
            {
                Device.PlatformServices = new PlatformServices();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Phone), Page.AlertSignalName, (page, a) =>
                    Show(new Dialog { Title = a.Title, Message = a.Message, Accept = a.Accept, Cancel = a.Cancel },
                        b => a.SetResult(b != null && b == a.Accept)));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(typeof(Phone), Page.ActionSheetSignalName, (page, a) =>
                    Show(new Dialog { Title = a.Title, Cancel = a.Cancel, Destruction = a.Destruction, Buttons = a.Buttons.ToList() },
                        b => a.SetResult(b ?? a.Cancel)));
            });
        }

        public static bool OnMainThread => Thread.CurrentThread == mainThread;

        /// <summary>Runs the action on the main thread and waits for it.</summary>
        public static void Run(Action action) => Run<object>(() => { action(); return null; });

        public static T Run<T>(Func<T> func)
        {
            if (OnMainThread) return func();
            var done = new TaskCompletionSource<T>();
            queue.Add(() =>
            {
                try { done.SetResult(func()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public static void Post(Action action) => queue.Add(action);

        /// <summary>Waits until the condition, read on the main thread, holds; false after the timeout.</summary>
        public static bool WaitUntil(Func<bool> condition, int timeoutMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!Run(condition))
            {
                if (DateTime.UtcNow > end) return false;
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Waits until the app has been quiet for a while: nothing queued on the main thread and
        /// no request under way.
        /// </summary>
        public static void WaitIdle(int quietMs = 700)
        {
            Touch();
            while (queue.Count > 0 || DeviceServices.ApiHandler.InFlight > 0 ||
                DateTime.UtcNow.Ticks - Interlocked.Read(ref lastActivity) < TimeSpan.FromMilliseconds(quietMs).Ticks)
            {
                Thread.Sleep(25);
            }
        }

        static long lastActivity;

        /// <summary>Notes that the app did something (ran on the main thread, got an answer).</summary>
        public static void Touch() => Interlocked.Exchange(ref lastActivity, DateTime.UtcNow.Ticks);

        static void Show(Dialog dialog, Action<string> answer)
        {
            dialog.answer = answer;
            Dialogs.Add(dialog);
        }

        /// <summary>Taps a button of the oldest open dialog that offers it; null dismisses it (back key).</summary>
        public static Dialog Answer(string button)
        {
            return Run(() =>
            {
                var dialog = Dialogs.FirstOrDefault(d => d.IsOpen && (button == null || d.Accept == button ||
                    d.Cancel == button || d.Destruction == button || d.Buttons.Contains(button)));
                if (dialog == null) throw new InvalidOperationException($"No open dialog offers \"{button}\"");
                var answer = dialog.answer;
                dialog.answer = null;
                answer(button);
                return dialog;
            });
        }

        /// <summary>Shows the application's main page as a phone does when the app starts.</summary>
        public static void Start(Application app)
        {
            Run(() =>
            {
                app.PropertyChanging += (s, e) => { if (e.PropertyName == "MainPage" && app.MainPage != null) Disappear(app.MainPage); };
                app.PropertyChanged += (s, e) => { if (e.PropertyName == "MainPage" && app.MainPage != null) Appear(app.MainPage); };
                app.DescendantAdded += (s, e) => Track(e.Element);
                app.SendStart();
                if (app.MainPage != null) Appear(app.MainPage);
            });
        }

        /// <summary>
        /// The home key, then back to the app: as Android does, the shown page disappears and the
        /// app sleeps, then it resumes and the page appears again.
        /// </summary>
        public static void LeaveAndReturn() => Run(() =>
        {
            var app = Application.Current;
            Disappear(app.MainPage);
            app.SendSleep();
            app.SendResume();
            Appear(app.MainPage);
        });

        /// <summary>The page the user sees: the current page of the containers, the detail of a master-detail page.</summary>
        public static Page CurrentPage(Page page)
        {
            while (true)
            {
                if (page is MasterDetailPage md) page = md.Detail;
                else if (page is IPageContainer<Page> container && container.CurrentPage != null) page = container.CurrentPage;
                else return page;
            }
        }

        static void Appear(Page page)
        {
            if (page == null) return;
            Track(page);
            page.IsPlatformEnabled = true; // a renderer now holds it: its pending alerts show
            page.SendAppearing();
            if (page is MasterDetailPage md)
            {
                Appear(md.Master);
                Appear(md.Detail);
            }
            else if (page is IPageContainer<Page> container) Appear(container.CurrentPage);
        }

        static void Disappear(Page page)
        {
            if (page == null) return;
            page.SendDisappearing();
            if (page is MasterDetailPage md)
            {
                Disappear(md.Master);
                Disappear(md.Detail);
            }
        }

        /// <summary>What a renderer does for each kind of container: page changes and scroll requests.</summary>
        static void Track(Element element)
        {
            if (!tracked.Add(element)) return;
            switch (element)
            {
                case MasterDetailPage md:
                    md.PropertyChanging += (s, e) => { if (e.PropertyName == "Detail" && md.Detail != null) Disappear(md.Detail); };
                    md.PropertyChanged += (s, e) => { if (e.PropertyName == "Detail") Appear(md.Detail); };
                    break;
                case NavigationPage nav:
                    nav.Pushed += (s, e) =>
                    {
                        var stack = nav.Navigation.NavigationStack;
                        if (stack.Count > 1) Disappear(stack[stack.Count - 2]);
                        Appear(e.Page);
                    };
                    nav.Popped += (s, e) => { Disappear(e.Page); Appear(nav.CurrentPage); };
                    nav.PoppedToRoot += (s, e) => Appear(nav.CurrentPage);
                    break;
                case TabbedPage tabs:
                    Page shown = null;
                    tabs.CurrentPageChanged += (s, e) => { Disappear(shown); Appear(shown = tabs.CurrentPage); };
                    tabs.Appearing += (s, e) => shown = tabs.CurrentPage;
                    break;
                case Com.BribeRa.Mobile.Shared.Controls.VideoPlayer player:
                    player.StartAction = () => PlayedUrls.Add(player.UrlSource);
                    break;
                case ScrollView scroll:
                    ((IScrollViewController)scroll).ScrollToRequested += (s, e) =>
                    {
                        ((IScrollViewController)scroll).SetScrolledPosition(e.ScrollX, e.ScrollY);
                        ((IScrollViewController)scroll).SendScrollFinished();
                    };
                    break;
            }
        }

        class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !OnMainThread;
            public string RuntimePlatform => Device.Android;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public void BeginInvokeOnMainThread(Action action) => queue.Add(action);
            public Ticker CreateTicker() => new TimerTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) =>
                Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

            /// <summary>Android's text sizes in device-independent units.</summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
                NamedSize.Body => 16, NamedSize.Caption => 12, NamedSize.Header => 96, NamedSize.Subtitle => 16,
                NamedSize.Title => 24, _ => 14
            };

            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
                throw new NotSupportedException("The phone stand-in loads no remote images: " + uri);
            public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStore();
            public void OpenUriAction(Uri uri) => OpenedUris.Add(uri);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => queue.Add(() => { if (!callback()) timer.Dispose(); }), null, interval, interval);
            }

            public void QuitApplication() { }
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest(new Size(Math.Min(100, widthConstraint), Math.Min(40, heightConstraint)));
        }

        /// <summary>The app's isolated storage (image cache): a folder in the app's data folder.</summary>
        class IsolatedStore : IIsolatedStorageFile
        {
            static string Full(string path) => Path.Combine(DeviceServices.DataFolder, "isolated", path);
            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        class TimerTicker : Ticker
        {
            Timer timer;
            protected override void EnableTimer() =>
                timer = new Timer(_ => queue.Add(() => SendSignals()), null, 16, 16);
            protected override void DisableTimer() => timer?.Dispose();
        }
    }
}
