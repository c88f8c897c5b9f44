/*
 * Links an employee to a profile from DataInit to DataEnd; both dates are plain DateTime, never
 * null.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class EmployeeProfileDto
    {
        public DateTime DataEnd { get; set; }
        public DateTime DataInit { get; set; }
        public Guid IdEmployee { get; set; }
        public Guid IdProfile { get; set; }
    }
}
