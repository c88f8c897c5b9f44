using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class TaskManagementEmployeeOrMachineMovementDto
    {
        public bool Done { get; set; }
        public DateTime EndDate { get; set; }
        public Guid IdEmployees { get; set; }
        public Guid IdEmployeesThatFinished { get; set; }
        public Guid IdTaskManagementEmployeesOrMachinesMovements { get; set; }
        public bool OnBreak { get; set; }
        public DateTime UpdatedAt { get; set; }
    }
}
