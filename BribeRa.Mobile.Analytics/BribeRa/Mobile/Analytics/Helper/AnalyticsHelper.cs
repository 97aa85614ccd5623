/*
 * Static entry point that forwards each analytics call to whichever IAnalyticsTracker is stored in
 * Tracker. Every method checks Tracker first and silently does nothing while it is null, so calls
 * made before a tracker is assigned are dropped rather than queued or thrown.
 */
using System;
using System.Collections.Generic;
using BribeRa.Mobile.Analytics.Interface;

namespace BribeRa.Mobile.Analytics.Helper
{
    public static class AnalyticsHelper
    {
        /// <summary>
        /// One tracker is shared by all callers. Each AnalyticsProvider initialize method
        /// overwrites it, so the last one called receives every later call.
        /// </summary>
        public static IAnalyticsTracker Tracker { get; set; }

        public static void Identify(string userId,Dictionary<string, string> values = null)
        {
            if (Tracker != null){
                Tracker.Identify(userId, values);
            }
        }

        public static void Track(string identifer, Dictionary<string, string> values = null)
        {
            if (Tracker != null)
            {
                Tracker.Track(identifer,values);
            }
		}


		public static void Report(string identifer, Exception e, Dictionary<string, string> values = null)
        {
            if (Tracker != null)
            {
                Tracker.Report(identifer, e, values);
            }
        }

        public static void JustLog(string identifer, Dictionary<string, string> values = null)
        {
            if (Tracker != null)
            {
                Tracker.JustLog(identifer, values);
            }
        }

        public static void SetUserId(string userId)
        {
            if (Tracker != null)
            {
                Tracker.SetUserId(userId);
            }
        }

        public static void SetScreenName(string screen, string screenClass)
        {
            if (Tracker != null)
            {
                Tracker.SetScreenName(screen,screenClass);
            }
        }
	}
}
