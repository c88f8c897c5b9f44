/*
 * Holds one row of an evacuation report: employee, department, a type string, time and device.
 */
using System;

namespace track.application.Dtos.Reports
{
    public sealed class ReportAccessEvacuationDto
    {
        public int Number { get; set; }
        public Guid IdEmployees { get; set; } = Guid.Empty;
        public string Name { get; set; } = "";
        public string DepartmentName { get; set; } = "";
        public string type { get; set; } = "";
        /// <summary>
        /// Date defaults to the local time at construction, not to a missing value.
        /// </summary>
        public DateTime Date { get; set; } = DateTime.Now;
        public string DeviceName { get; set; } = "";
        public ReportAccessEvacuationDto() { }
    }
}
