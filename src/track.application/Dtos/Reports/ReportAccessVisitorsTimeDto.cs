/*
 * Holds one row of a visitor time report: entry and exit moments at a device and a preformatted
 * total time.
 */
using System;

namespace track.application.Dtos.Reports
{
    public sealed class ReportAccessVisitorsTimeDto
    {
        public int Number { get; set; }
        public Guid IdVisitors { get; set; } = Guid.Empty;
        public string Name { get; set; } = "";
        public string DeviceName { get; set; } = "";
        public DateTime EntryMovement { get; set; } = DateTime.Now;
        /// <summary>
        /// Though nullable, ExitMovement starts at the construction time, so it is null only when
        /// set so.
        /// </summary>
        public DateTime? ExitMovement { get; set; } = DateTime.Now;
        public string TotalTime { get; set; } = "";
        public ReportAccessVisitorsTimeDto() { }
    }
}
