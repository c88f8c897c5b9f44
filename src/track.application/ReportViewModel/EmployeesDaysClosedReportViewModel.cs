/*
 * One row per employee and date that says whether that day is closed, with the employee's identity
 * fields and department name.
 */
using System;
using System.Collections.Generic;

namespace track.application.ReportViewModel
{
    public class EmployeesDaysClosedReportViewModel
    {
        public bool Closed { get; set; }
        public DateTime Date { get; set; }
        public string Department { get; set; }
        public Guid IdEmployee { get; set; }
        public string Name { get; set; }
        public int Number { get; set; }
        public string RhEmployeeNumber { get; set; }
    }
}
