/*
 * Per-employee limits over a dated period: allowed days as text, plus maximum and minimum
 * consecutive work days and maximum consecutive off days. EndDate may be null.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class AiEmployeeParameterDto
    {
        public string AllowedDays { get; set; }
        public DateTime? EndDate { get; set; }
        public Guid IdEmployee { get; set; }
        public int MaxConsecutiveOffDays { get; set; }
        public int MaxConsecutiveWorkDays { get; set; }
        public int MinConsecutiveWorkDays { get; set; }
        public DateTime StartDate { get; set; }
    }
}
