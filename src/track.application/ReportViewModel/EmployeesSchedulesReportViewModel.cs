/*
 * Holds one row of the schedules report: an employee with the schedule's name, hours, break, work
 * hours and effective days.
 */
using System;

namespace track.application.ReportViewModel
{
    public class EmployeesSchedulesReportViewModel
    {
        public System.Guid IdEmployee { get; set; }
        public int Number { get; set; }
        public String Name { get; set; } = String.Empty;
        public String Department { get; set; } = String.Empty;
        public String RhEmployeeNumber { get; set; } = String.Empty;
        public String ScheduleName { get; set; } = String.Empty;
        /// <summary>
        /// All schedule figures are strings defaulting to empty, so they arrive preformatted.
        /// </summary>
        public String ScheduleHours { get; set; } = String.Empty;
        public String ScheduleBreakHours { get; set; } = String.Empty;
        public String ScheduleWorkHours { get; set; } = String.Empty;
        public String ScheduleEfectiveDays { get; set; } = String.Empty;

        public EmployeesSchedulesReportViewModel()
        {
        }
    }
}
