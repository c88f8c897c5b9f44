/*
 * Describes a monthly summary report: a date range, report-wide totals, and one entry per employee
 * with matching measures. Durations and day counts are stored as display strings with defaults
 * such as "0h 0min" and "0 dia(s)", so an employee with no data still shows a readable value. At
 * report level only TotalVacations and Absenteeism are numeric; the other totals are strings.
 */
using System;
using System.Collections.Generic;

namespace track.application.ReportViewModel
{
    public class MonthResumeReportViewModel
    {
        /// <summary>
        /// Starts as an empty list, so employees can be added without a null check.
        /// </summary>
        public List<MonthResumeWithExtraHoursEmployeeViewModel> Employees { get; set; } = new List<MonthResumeWithExtraHoursEmployeeViewModel>();

        public DateTime StartDate { get; set; } = default!;

        public DateTime EndDate { get; set; } = default!;

        public double TotalVacations { get; set; } = default!;

        public int Absenteeism { get; set; } = default!;

        public string TotalMinWorkHours { get; set; } = "0h 0min";

        public string TotalWorkHours { get; set; } = "0h 0min";

        public string TotalExtraHours { get; set; } = "0h 0min";

        public string TotalLate { get; set; } = "0h 0min";

        public string TotalUnjustifiedAbsences { get; set; } = "0h 0min";

        public string TotalJustifiedAbsences { get; set; } = "0h 0min";
    }

    public class MonthResumeWithExtraHoursEmployeeViewModel
    {
        public Guid IdEmployee { get; set; } = default!;

        public int Number { get; set; } = default!;

        public string Name { get; set; } = string.Empty;

        public string Department { get; set; } = string.Empty;

        public string RhEmployeeNumber { get; set; } = string.Empty;

        public string MinWorkHours { get; set; } = "0h 0min";

        public string TotalWorkHours { get; set; } = "0h 0min";

        public string TotalExtraHours { get; set; } = "0h 0min";

        public string TotalLate { get; set; } = "0h 0min";

        /// <summary>
        /// The defaults differ in unit text: DaysWork reads "0 dia(s)" while Holidays reads "0
        /// dias". The unit is part of the stored value, so these strings cannot be summed directly.
        /// </summary>
        public string DaysWork { get; set; } = "0 dia(s)";

        public string Holidays { get; set; } = "0 dias";

        public string InjustifiedAbsences { get; set; } = "0h 0min";

        public string JustifiedAbsences { get; set; } = "0h 0min";

        public string JustifyString { get; set; } = string.Empty;
 
        public string Observations { get; set; } = string.Empty;

        /// <summary>
        /// Count is a string defaulting to "0", not a number, so it must be parsed before any
        /// arithmetic.
        /// </summary>
        public string Count { get; set; } = "0";
    }
}
