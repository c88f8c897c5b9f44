using System;

namespace track.application.Logic
{
    /// <summary>
    /// Holds the start and end dates for the current session.
    /// </summary>
    public static class AppDateRange
    {
        /// <summary>
        /// Static and process-wide; both start at the time the class is first used.
        /// </summary>
        public static DateTime StartDate { get; set; } = DateTime.Now;
        public static DateTime EndDate { get; set; } = DateTime.Now;
    }
}
