using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class EmployeeContingentDto
    {
        public int CalcValues { get; set; }
        public int DaysOrHours { get; set; }
        public DateTime EndDate { get; set; }
        public float FixedValue { get; set; }
        public Guid IdContingent { get; set; }
        public Guid IdEmployees { get; set; }
        public Guid IdEmployeesContingent { get; set; }
        public int Period { get; set; }
        public DateTime StartDate { get; set; }
    }
}
