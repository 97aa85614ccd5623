using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using BribeRa.Mobile.Analytics.Interface;

namespace BribeRa.Mobile.Analytics.Implementation
{
    /// <summary>
    /// The analytics tracker app center.
    /// </summary>
    public class AnalyticsTrackerAppCenter : IAnalyticsTracker
    {
        /// <summary>
        /// Gets or sets the logger.
        /// </summary>
        public Action<string> Logger { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalyticsTrackerAppCenter"/> class.
        /// </summary>
        public AnalyticsTrackerAppCenter()
        {
        }

        /// <summary>
        /// Identify the specified userId.
        /// </summary>
        /// <returns>The identify.</returns>
        /// <param name="userId">User identifier.</param>
        public void Identify(string userId, Dictionary<string, string> values = null)
        {
            // userId and values are only logged; nothing is sent to App Center.
            if (Logger != null)
            {
                Logger("Identify");
                logDictionary(values);
            }

        }

        /// <summary>
        /// Report the specified identifer, e.
        /// </summary>
        /// <returns>The report.</returns>
        /// <param name="identifer">Identifer.</param>
        /// <param name="e">E.</param>
        public void Report(string identifer, Exception e, Dictionary<string, string> values = null)
        {
            // A null e throws here when Logger is set, before Crashes.TrackError runs.
            if (Logger != null)
            {
                Logger(identifer);
                Logger("ExceptionMessage" + e.Message);
                Logger("StackTrace" + e.StackTrace);
                logDictionary(values);
            }
            // Runs whether or not Logger is set, so errors reach App Center without a debug
            // logger.
            Crashes.TrackError(e, values);
        }

        public void SetScreenName(string screen, string screenClass)
        {
            if (Logger != null)
            {
                Logger("screen: " + screen + "-" + screenClass);
            }

            // App Center has no screen call, so each screen becomes a "Screen" event; screenClass
            // is dropped.
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Screen", new Dictionary<string, string> { { "Name", screen } });
        }

        /// <summary>
        /// Only logs the id; App Center gets no user id from this tracker.
        /// </summary>
        public void SetUserId(string userId)
        {
            if (Logger != null)
            {
                Logger("UserId: " + userId);
            }
        }

        /// <summary>
        /// Track the specified identifer and values.
        /// </summary>
        /// <returns>The track.</returns>
        /// <param name="identifer">Identifer.</param>
        /// <param name="values">Values.</param>
        public void Track(string identifer, Dictionary<string, string> values = null)
        {
            if (Logger != null)
            {
                Logger(identifer);
                logDictionary(values);
            }
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(identifer, values);
        }


        /// <summary>
        /// Logs only; never sends anything to App Center.
        /// </summary>
        public void JustLog(string identifer, Dictionary<string, string> values = null)
        {
            if (Logger != null)
            {
                Logger(identifer);
                logDictionary(values);
            }

        }

        /// <summary>
        /// Writes one "key:value" line per entry; a null dictionary logs nothing.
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
    }
}
