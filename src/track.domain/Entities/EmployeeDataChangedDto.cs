using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class EmployeeDataChangedDto
    {
        public Guid IdEmployees { get; set; }
        public Guid IdEmployeesDataChanged { get; set; }
        public string Name { get; set; }
        public string OldValue { get; set; }
        public string Value { get; set; }
    }
}
