/*
 * Holds one row of the salary report: an employee, a date and a total amount.
 */
using System;

namespace track.application.ReportViewModel
{
    public class EmployeeSalaryReportViewModel
    {
        /// <summary>
        /// Named IdEmployees (plural), unlike IdEmployee in the sibling report rows; mapping code
        /// must use this exact name.
        /// </summary>
        public System.Guid IdEmployees { get; set; }
        public int Number { get; set; }
        public String Name { get; set; } = String.Empty;
        public String DepName { get; set; } = String.Empty;
        public String RhEmployeeNumber { get; set; } = String.Empty;
        public DateTime Date { get; set; }
        /// <summary>
        /// Stored as float.
        /// </summary>
        public float Total { get; set; }

        public EmployeeSalaryReportViewModel()
        {
        }
    }
}
