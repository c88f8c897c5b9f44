/*
 * Holds one employee's row in the days-and-hours report: identity columns, a per-day breakdown,
 * and the minimum, worked and extra hour totals.
 */
using System;
using System.Collections.Generic;

namespace track.application.ReportViewModel
{
    public class DaysHoursReportViewModel
    {
        public System.Guid IdEmployee { get; set; }
        public int Number { get; set; }
        public String Name { get; set; } = String.Empty;
        public String Department { get; set; } = String.Empty;
        public String RhEmployeeNumber { get; set; } = String.Empty;
        /// <summary>
        /// Initialized empty so day entries can be appended directly. The three hour totals below
        /// are preformatted strings, not TimeSpans.
        /// </summary>
        public List<DaysHoursReportViewModelDaysViewModel> Days { get; set; } = new List<DaysHoursReportViewModelDaysViewModel>();
        public String MinWorkHours { get; set; } = String.Empty;
        public String TotalWorkHours { get; set; } = String.Empty;
        public String TotalExtraHours { get; set; } = String.Empty;

        public DaysHoursReportViewModel()
        {
        }
    }
}
