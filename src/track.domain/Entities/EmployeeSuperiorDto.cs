using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class EmployeeSuperiorDto
    {
        public Guid IdEmployees { get; set; }
        public Guid IdEmployeesSuperior { get; set; }
        public int Level { get; set; }
        public string TypeOfLevel { get; set; }
    }
}
