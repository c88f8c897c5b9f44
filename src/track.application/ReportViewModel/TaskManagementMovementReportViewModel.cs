/*
 * One flat row per item in a task-management movement report. It combines employee identity fields
 * with a Date, MtName, TaskName, Justification and DeviceName.
 */
using System;

namespace track.application.ReportViewModel
{
    public class TaskManagementMovementReportViewModel
    {
        public Guid IdEmployee { get; set; }

        public int Number { get; set; } = default!;

        public string Name { get; set; } = string.Empty;

        public string DepName { get; set; } = string.Empty;

        public string RhEmployeeNumber { get; set; } = string.Empty;

        /// <summary>
        /// Without an assignment, Date stays at DateTime.MinValue.
        /// </summary>
        public DateTime Date { get; set; } = default!;

        public string MtName { get; set; } = string.Empty;

        public string TaskName { get; set; } = string.Empty;

        public string Justification { get; set; } = string.Empty;

        public string DeviceName { get; set; } = string.Empty;
    }
}
