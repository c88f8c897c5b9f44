/*
 * Pairs the absenteeism report rows with one totals object; both start non-null, so an empty
 * report gives no items and zero totals.
 */
using System;
using System.Collections.Generic;

namespace track.application.ReportViewModel
{
    public class AbsenteeismReportResult
    {
        public List<AbsenteeismReportViewModel> Items { get; set; } = new List<AbsenteeismReportViewModel>();
        public AbsenteeismTotalsDto Totals { get; set; } = new AbsenteeismTotalsDto();
    }

    public class AbsenteeismTotalsDto
    {
        /// <summary>
        /// The duration totals are TimeSpan sums starting at zero, while the percentage is
        /// preformatted text defaulting to "0%".
        /// </summary>
        public TimeSpan TotalMinHours { get; set; } = TimeSpan.Zero;
        public TimeSpan TotalAbsences { get; set; } = TimeSpan.Zero;
        public TimeSpan TotalFault { get; set; } = TimeSpan.Zero;
        public string TotalAbsenteeism { get; set; } = "0%";
    }
}
