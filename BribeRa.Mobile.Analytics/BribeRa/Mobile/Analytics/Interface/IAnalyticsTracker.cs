using System;
using System.Collections.Generic;
using BribeRa.Mobile.Analytics.Interface;

namespace BribeRa.Mobile.Analytics.Interface
{
    /// <summary>
    /// The analytics tracker interface.
    /// </summary>
    public interface IAnalyticsTracker
    {
        /// <summary>
        /// Gets or sets the logger.
        /// </summary>
        Action<string> Logger { get; set; }

        /// <summary>
        /// Identify the specified userId.
        /// </summary>
        /// <returns>The identify.</returns>
        /// <param name="userId">User identifier.</param>
        void Identify(string userId, Dictionary<string, string> values = null);

        /// <summary>
        /// Track the specified identifer and values.
        /// </summary>
        /// <returns>The track.</returns>
        /// <param name="identifer">Identifer.</param>
        /// <param name="values">Values.</param>
        void Track(string identifer, Dictionary<string, string> values = null);

        /// <summary>
        /// Report the specified identifer, e.
        /// </summary>
        /// <returns>The report.</returns>
        /// <param name="identifer">Identifer.</param>
        /// <param name="e">E.</param>
        void Report(string identifer, Exception e, Dictionary<string, string> values = null);


        /// <summary>
        /// Writes to the tracker's Logger only and never reaches the remote service.
        /// </summary>
        void JustLog(string identifer, Dictionary<string, string> values = null);
        /// <summary>
        /// screenClass may be ignored by a tracker that has no matching concept.
        /// </summary>
        void SetScreenName(string screen, string screenClass);

        /// <summary>
        /// A tracker may only log the id without forwarding it.
        /// </summary>
        void SetUserId(string userId);
    }
}
