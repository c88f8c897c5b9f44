/*
 * A schedule change for an employee on a date, from IdScheduleBefore to IdScheduleAfter, with an
 * int status and nullable creation time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class ScheduleChangeDto
    {
        [Key]
        public Guid IdSchedulesChange { get; set; }
        public DateTime? CreatedAt { get; set; }
        public DateTime Date { get; set; }
        public Guid IdEmployee { get; set; }
        public Guid IdScheduleAfter { get; set; }
        public Guid IdScheduleBefore { get; set; }
        public int Status { get; set; }
    }
}
