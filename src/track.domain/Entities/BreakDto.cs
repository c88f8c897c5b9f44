/*
 * A break tied to a schedule through IdSchedules and typed by the BreakType id. Its entry, exit
 * and the start and stop of each have both an Hour and an HourDate DateTime property. Duration is
 * a DateTime, with TimeSpan values held separately in TsDuration and TsInterval. Two flags cover
 * counting toward lunch-hour removal and processing of times and movements.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class BreakDto
    {
        [Key]
        public Guid IdBreaks { get; set; }
        public Guid BreakType { get; set; }
        public bool CountToRemoveLunchHour { get; set; }
        public DateTime Duration { get; set; }
        public DateTime EntryHour { get; set; }
        public DateTime EntryHourDate { get; set; }
        public DateTime ExitHour { get; set; }
        public DateTime ExitHourDate { get; set; }
        public Guid IdSchedules { get; set; }
        public bool ProccessTimeAndMovs { get; set; }
        public DateTime StartEntryHour { get; set; }
        public DateTime StartEntryHourDate { get; set; }
        public DateTime StartExitHour { get; set; }
        public DateTime StartExitHourDate { get; set; }
        public DateTime StopEntryHour { get; set; }
        public DateTime StopEntryHourDate { get; set; }
        public DateTime StopExitHour { get; set; }
        public DateTime StopExitHourDate { get; set; }
        public TimeSpan TsDuration { get; set; }
        public TimeSpan TsInterval { get; set; }
    }
}
