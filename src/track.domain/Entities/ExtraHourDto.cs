/*
 * A quantity of extra hours for an employee on a date, of one type and optionally of a per-country
 * type.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class ExtraHourDto
    {
        public DateTime Date { get; set; }
        public DateTime DateOfProccess { get; set; }
        public Guid IdEmployees { get; set; }
        public Guid IdTypeExtraHours { get; set; }
        public Guid? IdTypeExtraHoursByCountry { get; set; }
        public decimal Quantity { get; set; }
    }
}
