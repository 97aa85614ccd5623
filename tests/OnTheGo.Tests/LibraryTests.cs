/*
 * Exercises the theme and analytics libraries directly, without starting the app. The theme tests
 * build a theme's resource dictionary through Phone.Run after Phone.Init, then read colours and
 * styles back by key. The analytics tests install a tracker through AnalyticsProvider and call the
 * static AnalyticsHelper. They then read back what reached the log callback, the AppCenter
 * Analytics and Crashes records, or a recording Firebase service. AnalyticsHelper.Tracker is
 * static and shared, and the assembly-wide CollectionBehavior attribute turns off parallel test
 * runs, so one test's tracker cannot receive another test's calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BribeRa.Mobile.Analytics.Helper;
using BribeRa.Mobile.Analytics.Provider;
using BribeRa.Mobile.Analytics.Service;
using Com.BribeRa.Mobile.Theme;
using Com.BribeRa.Mobile.Theme.Models;
using Com.BribeRa.Mobile.Theme.Provider;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using OnTheGo.Host;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OnTheGo.Tests
{
    public class ThemeTests
    {
        [Fact]
        public void GreenThemeBuildsItsColoursAndStyles()
        {
            Phone.Init();
            // The returned dictionary is indexed by ThemeConstants keys, and its values are either
            // colours or Style objects, checked below by type.
            var theme = Phone.Run(() => ThemeProvider.GetTheme(ThemeType.BribeRaGreen).InitializeTheme());

            Assert.Equal(Color.FromHex("#24B3A6"), theme[ThemeConstants.PrimaryColorKey]);
            Assert.IsType<Style>(theme[ThemeConstants.PageFrameContentKey]);
            Assert.IsType<Style>(theme[ThemeConstants.ErrorTextKey]);
            // Android branch: frames without outline, with shadow.
            Assert.Equal(true, theme[ThemeConstants.FrameHasShadowKey]);
        }

        [Fact]
        public void DefaultThemeIsTheCorporateOne()
        {
            // The parameterless overload and ThemeType.Default must both resolve to the corporate
            // theme, so changing one path without the other fails here.
            Assert.IsType<BribeRaCorporateTheme>(ThemeProvider.GetTheme());
            Assert.IsType<BribeRaCorporateTheme>(ThemeProvider.GetTheme(ThemeType.Default));
        }
    }

    public class AnalyticsTests
    {
        /// <summary>
        /// Records every call as a short string, so the test can compare the exact order and
        /// arguments the Firebase tracker forwarded.
        /// </summary>
        class FirebaseService : IFirebaseAnalyticsService
        {
            public List<string> Calls = new List<string>();
            public void LogUserEvent(string eventType, string value) => Calls.Add($"user {eventType}={value}");
            public void LogEvent(string eventName) => Calls.Add("event " + eventName);
            /// <summary>
            /// A null dictionary prints as an empty count. That is why Track without properties is
            /// expected as "event Opened " with a trailing space.
            /// </summary>
            public void LogEvent(string eventName, Dictionary<string, string> parameters) =>
                Calls.Add($"event {eventName} {parameters?.Count}");
            public void SetScreenName(string screenName, string screenClass) => Calls.Add($"screen {screenName}/{screenClass}");
            public void SetUserId(string userId) => Calls.Add("id " + userId);
        }

        [Fact]
        public void AppCenterTrackerLogsAndHandsOnEventsAndErrors()
        {
            var log = new List<string>();
            // The log callback receives every line the tracker writes, including each property as
            // "key:value". It is the only place JustLog calls show up, since they never reach
            // AppCenter.
            AnalyticsProvider.InitializeAppCenterAnalytics(log.Add);

            AnalyticsHelper.Track("Sent", new Dictionary<string, string> { { "Count", "2" } });
            var error = new InvalidOperationException("broken");
            AnalyticsHelper.Report("Failed", error);
            AnalyticsHelper.JustLog("OnlyLogged");

            // The first four log lines show the order: event name, then each property, then the
            // report name, then the exception message prefixed with "ExceptionMessage" and no
            // separator.
            Assert.Equal(new[] { "Sent", "Count:2", "Failed", "ExceptionMessagebroken" }, log.Take(4));
            Assert.Contains("OnlyLogged", log);
            var sent = Analytics.Events.Last(e => e.Key == "Sent");
            Assert.Equal("2", sent.Value["Count"]);
            // JustLog only writes to the log, so no AppCenter event is recorded for it.
            Assert.DoesNotContain(Analytics.Events, e => e.Key == "OnlyLogged");
            // Report hands the same exception instance on to Crashes.
            Assert.Same(error, Crashes.Errors.Last().Key);
        }

        [Fact]
        public void FirebaseTrackerReachesTheCallersService()
        {
            var service = new FirebaseService();
            var log = new List<string>();
            AnalyticsProvider.InitializeFirebaseAnalytics(service, log.Add);

            // Only UserName and MobileOs become Firebase user properties, in that order. Other is
            // not forwarded to the service and appears in the log as "Other:x".
            AnalyticsHelper.Identify("1001", new Dictionary<string, string> { { "UserName", "ann" }, { "MobileOs", "Android" }, { "Other", "x" } });
            AnalyticsHelper.Track("Opened");
            AnalyticsHelper.SetScreenName("Login", "LoginPage");
            AnalyticsHelper.SetUserId("1001");

            Assert.Equal(new[] { "user UserName=ann", "user MobileOs=Android", "event Opened ", "screen Login/LoginPage", "id 1001" }, service.Calls);
            Assert.Contains("Other:x", log);
        }

        [Fact]
        public void WithoutTrackerEveryCallIsSilent()
        {
            // The count is taken first because earlier tests in the same process may already have
            // recorded events.
            var before = Analytics.Events.Count;
            // With no tracker, helper calls must return without throwing, including Report with a
            // null exception.
            AnalyticsHelper.Tracker = null;

            AnalyticsHelper.Track("Ignored");
            AnalyticsHelper.Report("Ignored", null);
            AnalyticsHelper.Identify("1");

            Assert.Equal(before, Analytics.Events.Count);
        }
    }
}
