using System.Collections.Generic;

namespace BribeRa.Mobile.Analytics.Service
{
    /// <summary>
    /// Implements GoogleAnalytics
    /// </summary>
    public interface IFirebaseAnalyticsService
    {
        /// <summary>
        /// Sets a user property; eventType is the property name, such as a FirebaseConstants value.
        /// </summary>
        void LogUserEvent(string eventType, string value);
        /// <summary>
        /// Logs an event with name
        /// </summary>
        /// <param name="eventName">Event name</param>
        /// <remarks>
        /// Event name cannot be empty or exceed 40 ASCII characters.
        /// </remarks>
        void LogEvent(string eventName);

        /// <summary>
        /// Logs an event with name and parameters
        /// </summary>
        /// <param name="eventName">Event name</param>
        /// <param name="parameters">Event parameters</param>
        /// /// <remarks>
        /// Event name cannot be empty or exceed 40 ASCII characters.
        /// Parameter KEY cannot be empty or exceed 40 ASCII characters.
        /// Parameter VALUE cannot exceed 100 ASCII characters.
        /// </remarks>
        void LogEvent(string eventName, Dictionary<string, string> parameters);

        /// <summary>
        /// Called by the Firebase tracker with the caller's values unchanged.
        /// </summary>
        void SetScreenName(string screenName, string screenClass);
        void SetUserId(string userId);
    }
}
