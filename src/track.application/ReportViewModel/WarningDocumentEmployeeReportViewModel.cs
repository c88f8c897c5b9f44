/*
 * One row per employee document in a warning-document report, recording whether the document was
 * downloaded and read. DateDownload and DateReaded stay null until set. Nothing in the type ties
 * them to the Download and Readed flags, which default to false.
 */
using System;

namespace track.application.ReportViewModel
{
    public class WarningDocumentEmployeeReportViewModel
    {
        public Guid IdEmployee { get; set; }

        public int Number { get; set; }

        public string Name { get; set; } = string.Empty;

        public string Department { get; set; } = string.Empty;

        public string RhEmployeeNumber { get; set; } = string.Empty;

        public string Title { get; set; } = string.Empty;

        public string DocumentName { get; set; } = string.Empty;

        public bool Download { get; set; } = default!;

        public DateTime? DateDownload { get; set; } = default!;

        public bool Readed { get; set; } = default!;

        public DateTime? DateReaded { get; set; } = default!;
    }
}
