/*
 * Groups per-employee effective-hour totals with per-day movement rows for an employee
 * task-management report. The container holds two separate lists, and a day row relates to a total
 * only through a matching IdEmployee value. Each day row carries five entry/exit pairs as strings,
 * so times must be formatted before they are stored.
 */
using System;
using System.Collections.Generic;

namespace track.application.ReportViewModel
{
    public class EmployeeTaskManagementReportViewModel
    {
        /// <summary>
        /// Neither list has an initializer, so both TaskManagement and Rows are null until
        /// assigned; check them before iterating.
        /// </summary>
        public List<EmployeeTaskManagementReportTaskViewModel> TaskManagement { get; set; }

        public List<EmployeeTaskManagementReportRowsViewModel> Rows { get; set; }
    }

    public class EmployeeTaskManagementReportTaskViewModel
    {
        public Guid IdEmployee { get; set; }

        public int Number { get; set; } = default!;

        public string Name { get; set; } = string.Empty;

        public string DepName { get; set; } = string.Empty;

        public string RhEmployeeNumber { get; set; } = string.Empty;

        /// <summary>
        /// Kept as a TimeSpan, unlike the string EfectiveHours on each row, so durations can be
        /// added up before formatting; it starts at zero.
        /// </summary>
        public TimeSpan TotalEfectiveHours { get; set; } = TimeSpan.Zero;
    }


    public class EmployeeTaskManagementReportRowsViewModel
    {
        public Guid IdEmployee { get; set; }

        public DateTime Date { get; set; } = default!;

        public string WeekDayName { get; set; } = string.Empty;

        public string MovEntry1 { get; set; } = string.Empty;

        public string MovExit1 { get; set; } = string.Empty;

        public string MovEntry2 { get; set; } = string.Empty;

        public string MovExit2 { get; set; } = string.Empty;

        public string MovEntry3 { get; set; } = string.Empty;

        public string MovExit3 { get; set; } = string.Empty;

        public string MovEntry4 { get; set; } = string.Empty;

        public string MovExit4 { get; set; } = string.Empty;

        public string MovEntry5 { get; set; } = string.Empty;

        public string MovExit5 { get; set; } = string.Empty;

        public string EfectiveHours { get; set; } = string.Empty;

        public string ExtraInfo { get; set; } = string.Empty;
    }
}
