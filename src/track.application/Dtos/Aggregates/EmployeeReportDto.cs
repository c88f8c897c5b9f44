using System;

namespace track.application.Dtos.Aggregates
{
    public class EmployeeReportDto
    {
        /// <summary>
        /// Gets or sets the unique identifier for the employee.
        /// </summary>
        public Guid IdEmployees { get; set; }

        /// <summary>
        /// Gets or sets the unique identifier for the department.
        /// </summary>
        public Guid IdDepartment { get; set; }

        /// <summary>
        /// Gets or sets the number of the employee.
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// Gets or sets the name of the employee.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the RH employee number of the employee.
        /// </summary>
        public string RhEmployeeNumber { get; set; }

        /// <summary>
        /// Gets or sets the name of the department of the employee.
        /// </summary>
        public string DepartmentName { get; set; }
    }
}
