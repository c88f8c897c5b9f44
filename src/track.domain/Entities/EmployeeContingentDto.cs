/*
 * Assigns a contingent to an employee from StartDate to EndDate, with int Period, CalcValues and
 * DaysOrHours settings and a FixedValue.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class EmployeeContingentDto
    {
        [Key]
        public Guid IdEmployeesContingent { get; set; }
        public int CalcValues { get; set; }
        public int DaysOrHours { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>
        /// FixedValue is a float, so fractional amounts such as 1.5 are kept as they are.
        /// </summary>
        public float FixedValue { get; set; }
        public Guid IdContingent { get; set; }
        public Guid IdEmployees { get; set; }
        public int Period { get; set; }
        public DateTime StartDate { get; set; }
    }
}
