/*
 * Carries one absence-report day cell: its day number and weekday, the text shown, and its
 * background and foreground colours as strings.
 */
using System;
using System.Collections.Generic;

namespace track.application.ReportViewModel
{
    public class AbsenceReportDaysViewModel
    {
        public string BackgroundColor { get; set; }
        public int Day { get; set; }
        public DayOfWeek DayOfWeek { get; set; }
        public string ForegroundColor { get; set; }
        public string Value { get; set; }
    }
}
