/*
 * Builds a tracker of the chosen kind with the optional debug logger, installs it as
 * AnalyticsHelper.Tracker, and returns it. The returned instance and the static helper therefore
 * share one tracker.
 */
using System;
using BribeRa.Mobile.Analytics.Helper;
using BribeRa.Mobile.Analytics.Implementation;
using BribeRa.Mobile.Analytics.Interface;
using BribeRa.Mobile.Analytics.Service;

namespace BribeRa.Mobile.Analytics.Provider
{
    public class AnalyticsProvider
    {
        public static IAnalyticsTracker InitializeAppCenterAnalytics(Action<string> debugLogger = null)
        {
            var tracker = new AnalyticsTrackerAppCenter
            {
                Logger = debugLogger
            };

            AnalyticsHelper.Tracker = tracker;

            return tracker;
        }


        /// <summary>
        /// firebaseService may be null, in which case the tracker only logs. Calling either
        /// initialize method again replaces the helper's tracker.
        /// </summary>
        public static IAnalyticsTracker InitializeFirebaseAnalytics(IFirebaseAnalyticsService firebaseService, Action<string> debugLogger = null)
        {
            var tracker = new AnalyticsTrackerFirebase
            {
                FirebaseAnalytics = firebaseService,
                Logger = debugLogger
            };

            AnalyticsHelper.Tracker = tracker;

            return tracker;
        }
    }
}
