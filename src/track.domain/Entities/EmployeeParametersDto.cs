using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class EmployeeParametersDto
    {
        public bool RejectedMovementsOutsideScheduleCreateMovementOnSchedule { get; set; }
    }
}
