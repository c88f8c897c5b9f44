/*
 * One dated meal-allowance report row for an employee. It holds schedule, effective and discount
 * values and the M1 to M4 columns, all as strings.
 */
using System;
using System.Collections.Generic;

namespace track.application.ReportViewModel
{
    public class MealAllowanceRowsReportViewModel
    {
        public DateTime Date { get; set; }
        public string Discounts { get; set; }
        public string Effective { get; set; }
        public Guid IdEmployee { get; set; }
        public string M1 { get; set; }
        public string M2 { get; set; }
        public string M3 { get; set; }
        public string M4 { get; set; }
        public string Schedule { get; set; }
    }
}
