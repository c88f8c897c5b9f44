/*
 * One employee row of an extra-hours report, with per-day entries and a total already formatted as
 * text.
 */
using System;
using System.Collections.Generic;

namespace track.application.ReportViewModel
{
    public class ExtraHoursReportViewModel
    {
        /// <summary>
        /// Days starts as an empty list, so callers can add entries without creating the list
        /// first.
        /// </summary>
        public List<track.application.ReportViewModel.ExtraHoursReportViewModelDaysViewModel> Days { get; set; } = new List<track.application.ReportViewModel.ExtraHoursReportViewModelDaysViewModel>();
        public string Department { get; set; }
        public Guid IdEmployee { get; set; }
        public string Name { get; set; }
        public int Number { get; set; }
        public string RhEmployeeNumber { get; set; }
        public string TotalExtraHours { get; set; }
    }
}
