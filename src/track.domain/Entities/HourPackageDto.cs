/*
 * An employee's hour-package balance for a Month and Year, keyed by IdHoursPackage; Balance is a
 * float, so it can hold fractions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class HourPackageDto
    {
        [Key]
        public Guid IdHoursPackage { get; set; }
        public float Balance { get; set; }
        public DateTime Date { get; set; }
        public Guid IdEmployee { get; set; }
        public int Month { get; set; }
        public int Year { get; set; }
    }
}
