/*
 * Pairs one employee id with one city id.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class EmployeeWorkCityDto
    {
        public Guid IdCity { get; set; }
        public Guid IdEmployee { get; set; }
    }
}
