/*
 * Holds one employee's identity and a map from date to Guid. The map starts empty and holds one
 * Guid per key. Two DateTimes differing only in time count as separate keys.
 */
using System;
using System.Collections.Generic;

namespace track.application.Dtos.Aggregates
{
    public class EmployeeProfileSchedulesDto
    {
        public Guid IdEmployees { get; set; }
        public int Number { get; set; }
        public string Name { get; set; }
        public Dictionary<DateTime, Guid> Schedule { get; set; } = new Dictionary<DateTime, Guid>();
    }
}
