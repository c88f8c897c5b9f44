/*
 * A named string value per employee, stored as a row keyed by IdEmployeesParameters, so rows are
 * told apart by that key, not by IdEmployees.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class EmployeeParameterDto
    {
        [Key]
        public Guid IdEmployeesParameters { get; set; }
        public Guid IdEmployees { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
