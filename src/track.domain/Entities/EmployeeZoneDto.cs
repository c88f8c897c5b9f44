/*
 * Pairs one employee id with one zone id.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class EmployeeZoneDto
    {
        public Guid IdEmployees { get; set; }
        public Guid IdZones { get; set; }
    }
}
