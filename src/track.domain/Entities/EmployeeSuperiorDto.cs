using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class EmployeeSuperiorDto
    {
        // The superior's employee id: one superior may lead many employees, so it is no key
        public Guid IdEmployeesSuperior { get; set; }
        public Guid IdEmployees { get; set; }
        public int Level { get; set; }
        public string TypeOfLevel { get; set; }
    }
}
