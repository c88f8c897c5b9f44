/*
 * Holds one row of the absence-by-type report, linking an employee to an absence reason with its
 * day and time figures.
 */
using System;

namespace track.application.ReportViewModel
{
   public class AbsenceTypeReportViewModel
    {
        public Guid IdEmployee { get; set; }
        public int Number { get; set; }
        public String EmployeeName { get; set; } = String.Empty;
        public String Department { get; set; } = String.Empty;
        public String RhEmployeeNumber { get; set; } = String.Empty;
        public String Reason { get; set; } = String.Empty;
        /// <summary>
        /// Every figure here is a string that defaults to empty, including day counts and time, so
        /// values must be formatted before the row is filled.
        /// </summary>
        public String EntireDays { get; set; } = String.Empty;
        public String AbsenceDays { get; set; } = String.Empty;
        public String AbsenceTime { get; set; } = String.Empty;
        public String Days { get; set; } = String.Empty;

        public AbsenceTypeReportViewModel()
        {
        }
    }
}
