/*
 * One employee row of a vacation summary. It has identity and department fields plus the vacation
 * figures (expected, approved, enjoyed, older, total and balance) and absences for this year and
 * the next.
 */
using System;
using System.Collections.Generic;

namespace track.application.ReportViewModel
{
    public class VacationResumeReportViewModel
    {
        /// <summary>
        /// Every figure here is a string, so values arrive already formatted and must be parsed
        /// before any arithmetic.
        /// </summary>
        public string AbsencesNextYear { get; set; }
        public string AbsencesYear { get; set; }
        public string Approved { get; set; }
        public string Balance { get; set; }
        public string Department { get; set; }
        public string Enjoyed { get; set; }
        public string Expected { get; set; }
        public Guid IdEmployee { get; set; }
        public string Name { get; set; }
        public int Number { get; set; }
        public string Older { get; set; }
        public string RhEmployeeNumber { get; set; }
        public string Total { get; set; }
    }
}
