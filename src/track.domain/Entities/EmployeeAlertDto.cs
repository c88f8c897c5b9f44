/*
 * Links an employee to an alert. Its key, IdEmployeesAlerts, has the same name as a field on the
 * alert email and SMS records.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class EmployeeAlertDto
    {
        [Key]
        public Guid IdEmployeesAlerts { get; set; }
        public Guid IdAlerts { get; set; }
        public Guid IdEmployees { get; set; }
    }
}
