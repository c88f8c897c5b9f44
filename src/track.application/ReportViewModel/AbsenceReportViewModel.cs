/*
 * Holds one employee's row in the absence report: identity and department columns, a list of
 * per-day entries, and totals that are kept as ready-to-print strings.
 */
using System;
using System.Collections.Generic;

namespace track.application.ReportViewModel
{
    public class AbsenceReportViewModel
    {
        public System.Guid IdEmployee { get; set; }
        public int Number { get; set; }
        public String Name { get; set; } = String.Empty;
        public String Department { get; set; } = String.Empty;
        public String RhEmployeeNumber { get; set; } = String.Empty;
        /// <summary>
        /// Starts as an empty list, so callers can add day entries without a null check.
        /// </summary>
        public List<AbsenceReportDaysViewModel> Days { get; set; } = new List<AbsenceReportDaysViewModel>();
        /// <summary>
        /// The totals are text rather than numbers. Vacancies defaults to "0" and both absence
        /// totals default to "00:00", so a row with nothing recorded still prints zeros.
        /// </summary>
        public String Vacancies { get; set; } = "0";
        public String InjustAbsences { get; set; } = "00:00";
        public String JustAbsences { get; set; } = "00:00";

        public AbsenceReportViewModel()
        {
        }
    }
}
