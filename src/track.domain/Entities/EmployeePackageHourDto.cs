/*
 * A named string value tied to one employee, with no key property of its own.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class EmployeePackageHourDto
    {
        public Guid IdEmployees { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
