/*
 * A span from StartDate to EndDate; nothing here checks that StartDate comes first.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class EmployeeNotAllowVacationDto
    {
        public DateTime EndDate { get; set; }
        public DateTime StartDate { get; set; }
    }
}
