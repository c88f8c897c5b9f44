/*
 * An employee's salary Total on a date, held as a float rather than a decimal.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class EmployeeSalaryDto
    {
        public DateTime Date { get; set; }
        public Guid IdEmployee { get; set; }
        public float Total { get; set; }
    }
}
