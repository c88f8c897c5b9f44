/*
 * A span from StartDate to EndDate for an employee, keyed by
 * IdTaskManagementEmployeesOrMachinesMovements, with Done and OnBreak flags, the finishing
 * employee and an update time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class TaskManagementEmployeeOrMachineMovementDto
    {
        public bool Done { get; set; }
        /// <summary>
        /// EndDate is not nullable; unset, it holds DateTime.MinValue.
        /// </summary>
        public DateTime EndDate { get; set; }
        public Guid IdEmployees { get; set; }
        public Guid IdEmployeesThatFinished { get; set; }
        [Key]
        public Guid IdTaskManagementEmployeesOrMachinesMovements { get; set; }
        public bool OnBreak { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime UpdatedAt { get; set; }
    }
}
