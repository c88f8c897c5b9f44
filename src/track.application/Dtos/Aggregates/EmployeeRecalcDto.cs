/*
 * Groups an employee with its department, parameter settings and schedule list. Every property is
 * initialized with default!, which silences warnings but leaves each null until assigned.
 */
using System.Collections.Generic;
using track.application.Dtos.Helpers;
using track.domain.Entities;

namespace track.application.Dtos.Aggregates
{
    public class EmployeeRecalcDto
    {
        public EmployeeDto Employee { get; set; } = default!;

        public DepartmentDto Department { get; set; } = default!;

        public EmployeeParameterSettings EmployeeParameters { get; set; } = default!;

        public List<ScheduleDto> ScheduleList { get; set; } = default!;
    }
}
