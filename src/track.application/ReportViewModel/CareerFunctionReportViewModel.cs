/*
 * One row of a career-function report: an employee's identity fields and department name, with a
 * function name and its start and end dates.
 */
using System;
using System.Collections.Generic;

namespace track.application.ReportViewModel
{
    public class CareerFunctionReportViewModel
    {
        public string CareerFunction { get; set; }
        public string DepName { get; set; }
        /// <summary>
        /// EndDate is a plain DateTime, so a period with no end cannot be null here.
        /// </summary>
        public DateTime EndDate { get; set; }
        public Guid IdEmployee { get; set; }
        public string Name { get; set; }
        public int Number { get; set; }
        public string RhEmployeeNumber { get; set; }
        public DateTime StartDate { get; set; }
    }
}
