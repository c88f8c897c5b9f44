/*
 * Repeat settings for a run: a date and time, a day of month, a once-per-month flag, a repeat
 * count, and the days, time and duration to repeat, kept as strings.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class CloudServiceDto
    {
        public DateTime Date { get; set; }
        public int DayOfMonth { get; set; }
        public string DaysToRepeat { get; set; }
        public bool OneTimePerMonth { get; set; }
        public int Repeat { get; set; }
        public string RepeatDuration { get; set; }
        public bool RepeatTime { get; set; }
        public string Time { get; set; }
        public string TimeToRepeat { get; set; }
    }
}
