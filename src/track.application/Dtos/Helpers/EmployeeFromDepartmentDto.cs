/*
 * Flat employee row whose members all start as Guid.Empty, 0 or string.Empty, so an unfilled
 * instance holds no null strings.
 */
using System;

namespace track.application.Dtos.Helpers
{
    public class EmployeeFromDepartmentDto
    {
        public Guid IdEmployees { get; set; } = Guid.Empty;
        public int Number { get; set; } = 0;
        public string Name { get; set; } = string.Empty;
        public string DepartmentName { get; set; } = string.Empty;
    }
}
