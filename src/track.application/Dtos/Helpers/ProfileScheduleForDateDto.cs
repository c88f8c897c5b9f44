/*
 * Pairs a profile Guid with a schedule Guid; both start as Guid.Empty.
 */
using System;

namespace track.application.Dtos.Helpers
{
    public class ProfileScheduleForDateDto
    {
        public Guid IdProfile { get; set; }
        public Guid IdSchedule { get; set; }
    }
}
