/*
 * Describes a vacation rule over the years FirstYear to LastYear: a number of days to add, which
 * may be fractional, and two flags for one or two days per month of work.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class VacationConfigurationDto
    {
        public int FirstYear { get; set; }
        public int LastYear { get; set; }
        public float NumberDaysToAdd { get; set; }
        public bool OneDayForEachMonthOfWork { get; set; }
        public bool TwoDayForEachMonthOfWork { get; set; }
    }
}
