/*
 * One row per employee for a vacation report: identity fields, twelve numbered grid columns and a
 * set of balance figures. Every balance figure, including Vacancies and Saldo, is a string
 * defaulting to "0", so it must be parsed before comparing or summing.
 */
using System;

namespace track.application.ReportViewModel
{
    public class VacationReportViewModel
    {
        public Guid IdEmployee { get; set; }

        public int Number { get; set; } = default!;

        public string Name { get; set; } = string.Empty;

        public string Department { get; set; } = string.Empty;

        public string RhEmployeeNumber { get; set; } = string.Empty;

        /// <summary>
        /// The type gives the twelve numbered columns no fixed meaning; whoever fills the row
        /// decides what each one holds.
        /// </summary>
        public string GridColumnEmployee1 { get; set; } = string.Empty;

        public string GridColumnEmployee2 { get; set; } = string.Empty;

        public string GridColumnEmployee3 { get; set; } = string.Empty;

        public string GridColumnEmployee4 { get; set; } = string.Empty;

        public string GridColumnEmployee5 { get; set; } = string.Empty;

        public string GridColumnEmployee6 { get; set; } = string.Empty;

        public string GridColumnEmployee7 { get; set; } = string.Empty;

        public string GridColumnEmployee8 { get; set; } = string.Empty;

        public string GridColumnEmployee9 { get; set; } = string.Empty;

        public string GridColumnEmployee10 { get; set; } = string.Empty;

        public string GridColumnEmployee11 { get; set; } = string.Empty;

        public string GridColumnEmployee12 { get; set; } = string.Empty;
        /// <summary>
        /// Unlike the grid columns, which default to empty, these figures default to "0", so an
        /// unset value still prints a number.
        /// </summary>
        public string Vacancies { get; set; } = "0";
        public string TotVacancies { get; set; } = "0";
        public string Saldo { get; set; } = "0";
        public string Enjoyed { get; set; } = "0";
        public string NotApproved { get; set; } = "0";
        public string Older { get; set; } = "0";
        public string AbsencesNextYear { get; set; } = "0";
    }
}
