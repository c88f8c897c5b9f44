/*
 * Mirrors the employee task-management report but is keyed by task: per-task effective-hour totals
 * plus dated rows, linked only by IdTaskManagement. Neither list in the container has an
 * initializer, so both start null.
 */
using System;
using System.Collections.Generic;

namespace track.application.ReportViewModel
{
    public class TaskManagementReportViewModel
    {
        public List<TaskManagementReportTaskViewModel> TaskManagement { get; set; }

        public List<TaskManagementReportRowsViewModel> Rows { get; set; }
    }

    public class TaskManagementReportTaskViewModel
    {
        public Guid IdTaskManagement { get; set; }

        public string Name { get; set; } = string.Empty;

        public TimeSpan TotalEfectiveHours { get; set; } = TimeSpan.Zero;
    }


    public class TaskManagementReportRowsViewModel
    {
        public Guid IdTaskManagement { get; set; }

        /// <summary>
        /// Code is nullable, and default! leaves it null, so check it before formatting.
        /// </summary>
        public string? Code { get; set; } = default!;

        public string Name { get; set; }  = string.Empty;
       
        public DateTime Date { get; set; } = default!;

        public string EfectiveHours { get; set; } = string.Empty;

        /// <summary>
        /// The duration is split into separate hour and minute strings instead of being held as one
        /// formatted value.
        /// </summary>
        public string EfectiveMinutes { get; set; } = string.Empty;
        
        public string ExtraInfo { get; set; } = string.Empty;
    }
}
