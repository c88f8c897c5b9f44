using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class EmployeeSuperiorDto
    {
        public Guid IdEmployeesSuperior { get; set; }
        public Guid IdEmployees { get; set; }
        public int Level { get; set; }
        public string TypeOfLevel { get; set; }
    }
}
