/*
 * Assigns a month schedule to a profile for one Month and Year pair.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class ProfileMonthScheduleDto
    {
        public Guid IdMonthSchedules { get; set; }
        public Guid IdProfile { get; set; }
        public int Month { get; set; }
        public int Year { get; set; }
    }
}
