using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class ScheduleChangeDto
    {
        public DateTime? CreatedAt { get; set; }
        public DateTime Date { get; set; }
        public Guid IdEmployee { get; set; }
        public Guid IdScheduleAfter { get; set; }
        public Guid IdScheduleBefore { get; set; }
        public Guid IdSchedulesChange { get; set; }
        public int Status { get; set; }
    }
}
