/*
 * Groups the meal-allowance report into a list of per-employee totals and a list of rows.
 */
using System;
using System.Collections.Generic;

namespace track.application.ReportViewModel
{
    public class MealAllowanceReportViewModel
    {
        /// <summary>
        /// Neither list has an initializer, so both are null until a caller assigns them.
        /// </summary>
        public List<MealAllowanceEmployeesReportViewModel> Employees { get; set; }
        public List<MealAllowanceRowsReportViewModel> Rows { get; set; }
    }


    public class MealAllowanceEmployeesReportViewModel
    {
        public System.Guid IdEmployee { get; set; }
        public int Number { get; set; }
        public String Name { get; set; } = String.Empty;
        public String DepName { get; set; } = String.Empty;
        public String RhEmployeeNumber { get; set; } = String.Empty;
        /// <summary>
        /// The discount and credit totals are whole-number counts.
        /// </summary>
        public int TotalDiscounts { get; set; }
        public int TotalCredit { get; set; }
    }

  
}
