/*
 * Allocates a Percentage of an employee to a cost center from StartDate to EndDate, with Approved
 * and ManualChange flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class EmployeeCostCenterAllocationDto
    {
        [Key]
        public Guid IdEmployeesCostCenterAllocation { get; set; }
        public bool Approved { get; set; }
        public DateTime EndDate { get; set; }
        public Guid IdCostCenter { get; set; }
        public Guid IdEmployees { get; set; }
        public bool ManualChange { get; set; }
        /// <summary>
        /// Percentage is an int, so it cannot hold a fractional share.
        /// </summary>
        public int Percentage { get; set; }
        public DateTime StartDate { get; set; }
    }
}
