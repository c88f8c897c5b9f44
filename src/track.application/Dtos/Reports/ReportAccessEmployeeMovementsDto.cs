/*
 * Holds one row of an employee movement report: who, which department, movement type and
 * direction, when, which device and where.
 */
using track.domain.Helpers;
using System;

namespace track.application.Dtos.Reports
{
    public sealed class ReportAccessEmployeeMovementsDto
    {
        public int Number { get; set; }
        public Guid IdEmployees { get; set; } = Guid.Empty;
        /// <summary>
        /// Strings start empty and Date starts at the construction time, so a new row has no nulls
        /// there.
        /// </summary>
        public string Name { get; set; } = "";
        public string DepartmentName { get; set; } = "";
        public string MovimentsType { get; set; } = "";
        public DateTime Date { get; set; } = DateTime.Now;
        public string DeviceName { get; set; } = "";
        public string MovimentDirection { get; set; } = "";
        public string Location { get; set; } = "";
        public ReportAccessEmployeeMovementsDto() { }
    }
}
