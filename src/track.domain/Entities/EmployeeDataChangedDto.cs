/*
 * One change to an employee's data: the field Name with its old and new values as text, an
 * Approved flag, and nullable CreatedAt and DeletedAt times.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class EmployeeDataChangedDto
    {
        [Key]
        public Guid IdEmployeesDataChanged { get; set; }
        public bool Approved { get; set; }
        public DateTime? CreatedAt { get; set; }
        public DateTime? DeletedAt { get; set; }
        public Guid IdEmployees { get; set; }
        public string Name { get; set; }
        public string OldValue { get; set; }
        public string Value { get; set; }
    }
}
