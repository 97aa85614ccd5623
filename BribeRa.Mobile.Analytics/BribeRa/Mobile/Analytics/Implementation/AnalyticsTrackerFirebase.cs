/*
 * Sends analytics calls to an injected IFirebaseAnalyticsService and, when a Logger delegate is
 * set, writes each call and its key:value pairs as text lines. Either collaborator can be null and
 * is checked before each use, so with both unset every method is a no-op.
 */
using System;
using System.Collections.Generic;
using BribeRa.Mobile.Analytics.Constants;
using BribeRa.Mobile.Analytics.Interface;
using BribeRa.Mobile.Analytics.Service;

namespace BribeRa.Mobile.Analytics.Implementation
{
    public class AnalyticsTrackerFirebase : IAnalyticsTracker
    {
        //https://firebase.google.com/docs/analytics/ios/start
        //https://firebase.google.com/docs/analytics/android/start
        public IFirebaseAnalyticsService FirebaseAnalytics;
        public Action<string> Logger { get; set; }

        public void Identify(string userId, Dictionary<string, string> values = null)
        {
            if (Logger != null)
            {
                Logger("Identify");
                logDictionary(values);
            }

            if (FirebaseAnalytics != null)
            {
                // userId is not forwarded to Firebase. Only the UserName and MobileOs entries of
                // values become LogUserEvent calls, each sent only when its key exists, so a null
                // dictionary or one without those keys sends nothing.
                if (values != null && values.ContainsKey(FirebaseConstants.UsernameUserProperty))
                {
                    FirebaseAnalytics.LogUserEvent(FirebaseConstants.UsernameUserProperty, values[FirebaseConstants.UsernameUserProperty]);
                }
                if (values != null && values.ContainsKey(FirebaseConstants.MobileOsUserProperty))
                {
                    FirebaseAnalytics.LogUserEvent(FirebaseConstants.MobileOsUserProperty, values[FirebaseConstants.MobileOsUserProperty]);
                }
            }
        }

        public void Track(string identifer, Dictionary<string, string> values = null)
        {
            if (Logger != null)
            {
                Logger(identifer);
                logDictionary(values);
            }

            if (FirebaseAnalytics != null)
            {
                // values is passed on as given, including null. The name and parameter length
                // limits described on IFirebaseAnalyticsService are not checked here.
                FirebaseAnalytics.LogEvent(identifer, values);
            }
        }

        /// <summary>
        /// The exception goes only to Logger and nothing reaches FirebaseAnalytics. e is
        /// dereferenced only inside the Logger branch, so a null e throws only when Logger is set.
        /// </summary>
        public void Report(string identifer, Exception e, Dictionary<string, string> values = null)
        {
            if (Logger != null)
            {
                Logger(identifer);
                Logger("ExceptionMessage" + e.Message);
                Logger("StackTrace" + e.StackTrace);
                logDictionary(values);
            }
        }

        public void JustLog(string identifer, Dictionary<string, string> values = null)
        {
            if (Logger != null)
            {
                Logger(identifer);
                logDictionary(values);
            }

        }

        /// <summary>
        /// Emits one Logger line per entry in the form key:value; for example {MobileOs: iOS} gives
        /// "MobileOs:iOS". A null dictionary logs nothing.
        /// </summary>
        private void logDictionary(Dictionary<string, string> values)
        {
            if (values != null)
            {
                foreach (var item in values)
                {
                    if (Logger != null)
                    {
                        Logger(item.Key + ":" + item.Value);
                    }
                }
            }
        }

        public void SetScreenName(string screen, string screenClass)
        {
            // Unlike Track, this method and SetUserId call the service before writing the log
            // line.
            if (FirebaseAnalytics != null)
            {
                FirebaseAnalytics.SetScreenName(screen, screenClass);
            }
            if (Logger != null)
            {
                Logger("screen: " + screen + "-" + screenClass);
            }
        }

        public void SetUserId(string userId)
        {
            if (FirebaseAnalytics != null)
            {
                FirebaseAnalytics.SetUserId(userId);
            }
            if (Logger != null)
            {
                Logger("UserId: " + userId);
            }
        }
    }
}
