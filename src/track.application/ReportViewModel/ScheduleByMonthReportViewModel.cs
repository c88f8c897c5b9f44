/*
 * Bundles a monthly schedule report: the year and month it covers, plus employee, reason and
 * schedule lists. Each list starts empty, so callers can add to it straight away.
 */
using System.Collections.Generic;

namespace track.application.ReportViewModel
{
    public class ScheduleByMonthReportViewModel
    {
        public int Year { get; set; } = default!;
        public int Month { get; set; } = default!;
        public List<ScheduleByMonthReportEmployeeViewModel> Employees { get; set; } = new List<ScheduleByMonthReportEmployeeViewModel>();
        public List<SchedulesReportReasonViewModel> Reasons { get; set; } = new List<SchedulesReportReasonViewModel>();
        public List<SchedulesReportScheduleViewModel> Schedules { get; set; } = new List<SchedulesReportScheduleViewModel>();
    }
}
