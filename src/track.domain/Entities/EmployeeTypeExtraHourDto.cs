using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class EmployeeTypeExtraHourDto
    {
        public string Code { get; set; }
        public DateTime? CreatedAt { get; set; }
        public DateTime? DeletedAt { get; set; }
        public string Description { get; set; }
        public string EndTime { get; set; }
        public int Factor { get; set; }
        public Guid IdEmployees { get; set; }
        public Guid IdTypeExtraHours { get; set; }
        public bool IsByPeriod { get; set; }
        public bool IsNew { get; set; }
        public int NumberHours { get; set; }
        public string StartTime { get; set; }
        public DateTime? UpdatedAt { get; set; }
    }
}
