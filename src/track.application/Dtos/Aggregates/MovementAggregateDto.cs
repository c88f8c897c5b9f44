/*
 * Groups a movement with its employee, device, department, movement type, user and zone records;
 * each stays null until assigned.
 */
using track.domain.Entities;

namespace track.application.Dtos.Aggregates
{
    public class MovementAggregateDto
    {
        public EmployeeDto Employee { get; set; }
        public MovementDto Movement { get; set; }
        public DeviceDto Device { get; set; }
        public DepartmentDto Department { get; set; }
        public MovimentTypeDto MovimentType { get; set; }
        public UserDto User { get; set; }
        public ZoneDto Zone { get; set; }
    }
}
