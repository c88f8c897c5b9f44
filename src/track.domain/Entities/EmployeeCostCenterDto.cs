/*
 * Links an employee to a cost center by their ids.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class EmployeeCostCenterDto
    {
        public Guid IdCostCenter { get; set; }
        public Guid IdEmployees { get; set; }
    }
}
