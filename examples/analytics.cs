// Example: the analytics library logs each event and hands it to App Center (here its stand-in).
// Run: dotnet run examples/analytics.cs
#:project ../BribeRa.Mobile.Analytics/BribeRa.Mobile.Analytics.csproj
using BribeRa.Mobile.Analytics.Helper;
using BribeRa.Mobile.Analytics.Provider;

AnalyticsProvider.InitializeAppCenterAnalytics(line => Console.WriteLine("log: " + line));
AnalyticsHelper.Track("VideoEmailSent", new Dictionary<string, string> { { "Videos", "2" } });
AnalyticsHelper.Report("UploadFailed", new IOException("disk full"));
foreach (var e in Microsoft.AppCenter.Analytics.Analytics.Events)
    Console.WriteLine($"App Center event: {e.Key} {string.Join(", ", e.Value.Select(v => v.Key + "=" + v.Value))}");
Console.WriteLine($"App Center errors: {Microsoft.AppCenter.Crashes.Crashes.Errors.Count}");
