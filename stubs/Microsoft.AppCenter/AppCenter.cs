// Stand-in for the App Center SDK (Microsoft.AppCenter, .Analytics, .Crashes): the analytics
// service is not rebuilt. It sends nothing anywhere; it keeps what it is given so a caller can
// read it back.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static string AppSecret { get; private set; }
        public static List<Type> Services { get; } = new List<Type>();

        public static void Start(string appSecret, params Type[] services)
        {
            AppSecret = appSecret;
            Services.Clear();
            Services.AddRange(services);
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static List<KeyValuePair<string, IDictionary<string, string>>> Events { get; } =
            new List<KeyValuePair<string, IDictionary<string, string>>>();

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            lock (Events) Events.Add(new KeyValuePair<string, IDictionary<string, string>>(name, properties));
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static List<KeyValuePair<Exception, IDictionary<string, string>>> Errors { get; } =
            new List<KeyValuePair<Exception, IDictionary<string, string>>>();

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            lock (Errors) Errors.Add(new KeyValuePair<Exception, IDictionary<string, string>>(exception, properties));
        }
    }
}
