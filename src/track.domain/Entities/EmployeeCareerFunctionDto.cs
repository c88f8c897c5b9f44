/*
 * Assigns a career function to an employee between StartDate and EndDate, both required DateTime
 * values.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class EmployeeCareerFunctionDto
    {
        public DateTime EndDate { get; set; }
        public Guid IdCareerFunction { get; set; }
        public Guid IdEmployee { get; set; }
        public DateTime StartDate { get; set; }
    }
}
