/*
 * Pairs an employee's alert record with an alert record; both are null until assigned.
 */
using track.domain.Entities;

namespace track.application.Dtos.Aggregates
{
    public class EmployeeAlertWithAlertDto
    {
        public AlertDto Alert { get; set; }
        public EmployeeAlertDto EmployeeAlert { get; set; }
    }
}
