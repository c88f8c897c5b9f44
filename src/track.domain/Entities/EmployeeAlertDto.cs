using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class EmployeeAlertDto
    {
        public Guid IdEmployeesAlerts { get; set; }
    }
}
