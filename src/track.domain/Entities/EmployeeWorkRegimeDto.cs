/*
 * A work regime starting at StartDate; EndDate is nullable, so it may be left null while StartDate
 * cannot.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class EmployeeWorkRegimeDto
    {
        public DateTime? EndDate { get; set; }
        public int NumberDays { get; set; }
        public int PeriodType { get; set; }
        public DateTime StartDate { get; set; }
    }
}
