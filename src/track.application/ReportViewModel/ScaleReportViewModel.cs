/*
 * One row per employee for a scale report, with identifying fields, a ProfileName and a period
 * running from DataInit to DataEnd.
 */
using System;

namespace track.application.ReportViewModel
{
    public class ScaleReportViewModel
    {
        public Guid IdEmployee { get; set; }

        public int Number { get; set; } = default!;

        /// <summary>
        /// DataInit and DataEnd have no initializer, so an unset value is DateTime.MinValue.
        /// </summary>
        public DateTime DataInit { get; set; }

        public DateTime DataEnd { get; set; }

        public string Name { get; set; } = string.Empty;

        public string Department { get; set; } = string.Empty;

        public string RhEmployeeNumber { get; set; } = string.Empty;

        public string ProfileName { get; set; } = string.Empty;
    }
}
