/*
 * Holds a date range whose end is stretched to the last second of its day, together with a display
 * text built from localized month names.
 */
using System;
using track.resources.Resources.Localization;
using track.application.Interfaces;

namespace track.application.Logic.Objects
{
    public class Week
    {
        private DateTime _startWeek;
        private DateTime _stopWeek;
        private string _weekText;

        /// <summary>
        /// Setting StartWeek or StopWeek later does not rebuild WeekIntervalText.
        /// </summary>
        public DateTime StartWeek
        {
            get { return _startWeek; }
            set { _startWeek = value; }
        }

        public DateTime StopWeek
        {
            get { return _stopWeek; }
            set { _stopWeek = value; }
        }

        public string WeekIntervalText { get { return _weekText; } set { _weekText = value; } }

        public Week(ILogicContext logic, DateTime startWeek, DateTime stopWeek)
        {
            _startWeek = startWeek.Date;
            // A stop at 14:00 on any day becomes 23:59:59 that same day, so the whole stop day
            // lies inside the range.
            _stopWeek = stopWeek.Date.AddDays(1).AddSeconds(-1);
            // Months is indexed from zero, hence Month - 1; the text puts the lowercased Resx.To
            // between the start day-month pair and the stop day-month pair.
            var month1 = logic.Parameters.Months[_startWeek.Month - 1].ToString();
            var month2 = logic.Parameters.Months[_stopWeek.Month - 1].ToString();
            _weekText = _startWeek.Day.ToString() + " " + month1 + " " + Resx.To.ToLower() + " " + _stopWeek.Day.ToString() + " " + month2;
        }
    }
}
