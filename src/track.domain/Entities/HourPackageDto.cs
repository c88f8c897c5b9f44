using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class HourPackageDto
    {
        public float Balance { get; set; }
        public DateTime Date { get; set; }
        public Guid IdEmployee { get; set; }
        public Guid IdHoursPackage { get; set; }
        public int Month { get; set; }
        public int Year { get; set; }
    }
}
