/*
 * Assigns a schedule to an employee on one date.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class ScaleDto
    {
        public DateTime Date { get; set; }
        public Guid IdEmployees { get; set; }
        public Guid IdSchedules { get; set; }
    }
}
