/*
 * An employee's whole-number Balance for one Month and Year pair, stored as a row with its own
 * Guid key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class EmployeeMonthBalanceDto
    {
        [Key]
        public Guid IdEmployeeMonthBalance { get; set; }
        public int Balance { get; set; }
        public Guid IdEmployees { get; set; }
        public int Month { get; set; }
        public int Year { get; set; }
    }
}
