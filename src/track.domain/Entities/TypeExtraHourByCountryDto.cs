/*
 * Holds one extra-hour type's settings for a single country, linked by IdCountry and
 * IdTypeExtraHours: its code, description, factor and hour count. The three timestamps are
 * nullable, so a row may have no creation, update or deletion time.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class TypeExtraHourByCountryDto
    {
        public string Code { get; set; }
        public DateTime? CreatedAt { get; set; }
        public DateTime? DeletedAt { get; set; }
        public string Description { get; set; }
        public decimal Factor { get; set; }
        public Guid IdCountry { get; set; }
        public Guid IdTypeExtraHours { get; set; }
        public Guid? IdTypeExtraHoursByCountry { get; set; }
        public int NumberHours { get; set; }
        public DateTime? UpdatedAt { get; set; }
    }
}
