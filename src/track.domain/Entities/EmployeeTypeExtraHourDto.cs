/*
 * Ties an employee to an extra-hour type for the window from StartTime to EndTime, with its code,
 * description, Factor and hour count.
 */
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
        public DateTime EndTime { get; set; }
        /// <summary>
        /// Decimal keeps factors such as 1.5 or 1.25 exact, which float would not.
        /// </summary>
        public decimal Factor { get; set; }
        public Guid IdEmployees { get; set; }
        public Guid IdTypeExtraHours { get; set; }
        public bool IsByPeriod { get; set; }
        public bool IsNew { get; set; }
        public int NumberHours { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime? UpdatedAt { get; set; }
    }
}
