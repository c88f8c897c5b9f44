/*
 * A manual whole-number balance adjustment for an employee on a date.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class HourPackageManualAdjustmentDto
    {
        public int Balance { get; set; }
        public DateTime Date { get; set; }
        public Guid IdEmployee { get; set; }
    }
}
