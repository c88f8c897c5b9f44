/*
 * Holds one employee's row in the absenteeism report. Its days worked, minimum hours, absences,
 * faults and absenteeism rate are all stored as display strings.
 */
using System;

namespace track.application.ReportViewModel
{
    public class AbsenteeismReportViewModel
    {
        public System.Guid IdEmployee { get; set; }
        public int Number { get; set; }
        public String Name { get; set; } = String.Empty;
        public string Department { get; set; } = String.Empty;
        public String RhEmployeeNumber { get; set; } = String.Empty;
        /// <summary>
        /// These figures are strings that default to empty rather than numbers, so any arithmetic
        /// on them, such as the report totals, has to happen before they are formatted.
        /// </summary>
        public String DaysWork { get; set; } = String.Empty;
        public String MinWorkHours { get; set; } = String.Empty;
        public String Absences { get; set; } = String.Empty;
        public String TotalFaults { get; set; } = String.Empty;
        public String Absenteeism { get; set; } = String.Empty;

        public AbsenteeismReportViewModel()
        {
        }
    }
}
