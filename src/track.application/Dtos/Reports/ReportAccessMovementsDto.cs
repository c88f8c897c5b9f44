/*
 * Holds one row of a movement report with employee, department, time, device and direction.
 */
using track.domain.Helpers;
using System;

namespace track.application.Dtos.Reports
{
    public sealed class ReportAccessMovementsDto
    {
        public int Number { get; set; }
        /// <summary>
        /// Drops the time of day from Date, so 14:35 becomes midnight of the same day, letting rows
        /// be grouped by day.
        /// </summary>
        public DateTime Date2 => Date.Date;
        public Guid IdEmployees { get; set; } = Guid.Empty;
        public string Name { get; set; } = "";
        public string DepartmentName { get; set; } = "";
        public DateTime Date { get; set; } = DateTime.Now;
        public string DeviceName { get; set; } = "";
        public string MovimentDirection { get; set; } = "";
        public ReportAccessMovementsDto() { }
    }
}
