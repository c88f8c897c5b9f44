/*
 * Links an employee to a schedule over a period whose StartDate is required and whose EndDate may
 * be null.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class AiEmployeeAllowedScheduleDto
    {
        public DateTime? EndDate { get; set; }
        public Guid IdEmployee { get; set; }
        public Guid IdSchedule { get; set; }
        public DateTime StartDate { get; set; }
    }
}
