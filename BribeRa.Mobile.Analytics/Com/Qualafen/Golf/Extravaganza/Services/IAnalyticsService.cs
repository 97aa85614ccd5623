using System.Collections.Generic;

namespace Com.Qualafen.Golf.Extravaganza.Services
{
    /// <summary>
    /// Implements GoogleAnalytics
    /// </summary>
    public interface IAnalyticsService
    {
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
        void LogEvent(string eventName, Dictionary<string, object> parameters);
    }
}
