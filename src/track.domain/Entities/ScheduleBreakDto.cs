/*
 * Pairs one schedule id with one break id.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class ScheduleBreakDto
    {
        public Guid IdBreaks { get; set; }
        public Guid IdSchedules { get; set; }
    }
}
