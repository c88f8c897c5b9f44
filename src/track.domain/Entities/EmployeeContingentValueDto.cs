/*
 * The used and balance figures, in days and in hours as floats, for an employee's contingent from
 * StartDate to EndDate. Each row links both to the contingent and to the employee's contingent
 * assignment.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class EmployeeContingentValueDto
    {
        [Key]
        public Guid IdEmployeesContingentValues { get; set; }
        public float BalanceDays { get; set; }
        public float BalanceHours { get; set; }
        public DateTime EndDate { get; set; }
        public Guid IdContingent { get; set; }
        public Guid IdEmployees { get; set; }
        public Guid IdEmployeesContingent { get; set; }
        public DateTime StartDate { get; set; }
        public float UsedDays { get; set; }
        public float UsedHours { get; set; }
    }
}
