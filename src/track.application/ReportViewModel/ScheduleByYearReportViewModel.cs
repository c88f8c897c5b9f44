/*
 * Yearly counterpart of the monthly schedule report. It drops Month and uses a year-level employee
 * type, but reuses the same reason and schedule item types.
 */
using System.Collections.Generic;

namespace track.application.ReportViewModel
{
    public class ScheduleByYearReportViewModel
    {
        public int Year { get; set; } = default!;
        public List<ScheduleByYearReportEmployeeViewModel> Employees { get; set; } = new List<ScheduleByYearReportEmployeeViewModel>();
        public List<SchedulesReportReasonViewModel> Reasons { get; set; } = new List<SchedulesReportReasonViewModel>();
        public List<SchedulesReportScheduleViewModel> Schedules { get; set; } = new List<SchedulesReportScheduleViewModel>(); 
    }
}
