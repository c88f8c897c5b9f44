/*
 * A month and year pair, with display text for the month.
 */
using System;
using System.Collections.Generic;

namespace track.application.ReportViewModel
{
    public class SelectedMonthViewModel
    {
        public int Month { get; set; }
        public string MonthText { get; set; }
        public int Year { get; set; }
    }
}
