/*
 * A holiday for a city, with fixed and half-day flags, its Date also split into Day, Month and
 * Year ints.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class HolidayDto
    {
        public DateTime Date { get; set; }
        public int Day { get; set; }
        public bool Fixed { get; set; }
        public bool HalfDay { get; set; }
        public Guid HolidayCity { get; set; }
        public int Month { get; set; }
        public int Year { get; set; }
    }
}
