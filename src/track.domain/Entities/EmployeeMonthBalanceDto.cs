using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class EmployeeMonthBalanceDto
    {
        public int Balance { get; set; }
        public Guid IdEmployees { get; set; }
        public int Month { get; set; }
        public int Year { get; set; }
    }
}
