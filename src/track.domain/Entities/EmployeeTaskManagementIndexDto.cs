/*
 * An index type code with its double value, carrying no employee or task id.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class EmployeeTaskManagementIndexDto
    {
        public int TaskManagementIndexType { get; set; }
        public double TaskManagementIndexValue { get; set; }
    }
}
